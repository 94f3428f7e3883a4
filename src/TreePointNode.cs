/*
 * Tree node for a structure point, named "P" plus the point ID and captioned with the point's
 * name. Its context menu acts on the point's base point: it can clear the relation of the distant
 * and close photos, set or clear the distant photo's direction, and open the land report scrolled
 * to this point. The base point is captured in TargetBasePoint each time the menu opens, and the
 * handlers use that captured value.
 */
using MinoLia;
using System;
using System.Windows.Forms;
using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker
{
    public class TreePointNode : TreeNodeEx
    {
        private StructurePoint _point;
        public StructurePoint Point { get { return _point; } }
        protected SiteSurveyReportMaker.ReportDocument.PointBase TargetBasePoint;
        public TreePointNode(StructurePoint point)
        {
            _point = point;
            Name = string.Format("P{0}", _point.ID);
            Text = _point.StructurePointName;
        }
        public override void ShowMenu(System.Drawing.Point location)
        {
            TargetBasePoint = Point.BasePoint;
            ContextMenuStrip cmenu = new ContextMenuStrip();
            // Items that need the distant photo are enabled only when 遠景ID has a value; the
            // close-photo item likewise depends on 近景ID.
            cmenu.Items.Add("遠景画像を解除する", null, Clear遠景画像).Enabled = TargetBasePoint.遠景ID.HasValue;
            var menu = cmenu.Items.Add("遠景方位を設定する", null) as ToolStripMenuItem;
            menu.Enabled = TargetBasePoint.遠景ID.HasValue;
            // 写真方向 is the bearing of the shooting direction in degrees clockwise from north, in
            // 45-degree steps: south to north is 0, west to east 90, north to south 180, east to
            // west 270; 解除する stores -1.
            menu.DropDownItems.Add("南 → 北に設定", null, (sender, e) => TargetBasePoint.写真方向 = 0).Enabled = TargetBasePoint.遠景ID.HasValue;
            menu.DropDownItems.Add("南西→北東に設定", null, (sender, e) => TargetBasePoint.写真方向 = 45).Enabled = TargetBasePoint.遠景ID.HasValue;
            menu.DropDownItems.Add("西 → 東に設定", null, (sender, e) => TargetBasePoint.写真方向 = 90).Enabled = TargetBasePoint.遠景ID.HasValue;
            menu.DropDownItems.Add("北西→南東に設定", null, (sender, e) => TargetBasePoint.写真方向 = 135).Enabled = TargetBasePoint.遠景ID.HasValue;
            menu.DropDownItems.Add(" 北 → 南 に設定", null, (sender, e) => TargetBasePoint.写真方向 = 180).Enabled = TargetBasePoint.遠景ID.HasValue;
            menu.DropDownItems.Add("北東→南西に設定", null, (sender, e) => TargetBasePoint.写真方向 = 225).Enabled = TargetBasePoint.遠景ID.HasValue;
            menu.DropDownItems.Add(" 東 → 西 に設定", null, (sender, e) => TargetBasePoint.写真方向 = 270).Enabled = TargetBasePoint.遠景ID.HasValue;
            menu.DropDownItems.Add("南東→北西に設定", null, (sender, e) => TargetBasePoint.写真方向 = 315).Enabled = TargetBasePoint.遠景ID.HasValue;
            menu.DropDownItems.Add(new ToolStripSeparator());
            menu.DropDownItems.Add("解除する", null, (sender, e) => TargetBasePoint.写真方向 = -1).Enabled = TargetBasePoint.遠景ID.HasValue;

            cmenu.Items.Add("近景画像を解除する", null, Clear近景画像).Enabled = TargetBasePoint.近景ID.HasValue;
            cmenu.Items.Add(new ToolStripSeparator());
            cmenu.Items.Add("実地調査書を表示する", null, View実地調査書);
            cmenu.Show(TreeView, location);
        }
        protected void Clear遠景画像(object sender, EventArgs e)
        {
            // Clears the relation of the photo with that ID, then refreshes the tree.
            if (TargetBasePoint.遠景ID.HasValue)
                SysAD.PhotoData.GetPhoto(TargetBasePoint.遠景ID.Value).RelationClear();
            TreeView.Refresh();
        }
        protected void Clear近景画像(object sender, EventArgs e)
        {
            if (TargetBasePoint.近景ID.HasValue)
                SysAD.PhotoData.GetPhoto(TargetBasePoint.近景ID.Value).RelationClear();
            TreeView.Refresh();
        }
        protected void View実地調査書(object sender, EventArgs e)
        {
            TreeLotNode parent;
            // Does nothing unless the parent node is a lot node whose 対象地 is set.
            if ((parent = this.Parent as TreeLotNode) == null)
                return;
            if (parent.Lot.対象地 == null)
                return;
            // Selects the lot's target land, then looks up the report page of PageEdit and scrolls
            // its browser to the element whose ID is this point's ID, if the page has such an
            // element.
            SysAD.Info.SelectedLand = SysAD.Document.Lands.GetLand(parent.Lot.対象地.ID);
            var pageEdit = SysAD.Pages.GetPage("PageEdit") as PageEdit;
            var report = pageEdit.SubPages["実地調査書"] as SubPageReport;
            var browser = report.Brs;
            var doc = browser.Document;
            var element = doc?.GetElementById(string.Format("{0}", _point.ID));
            if (element != null)
                element.ScrollIntoView(true);
        }
    }

}
