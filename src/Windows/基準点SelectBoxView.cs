/*
 * Offers the document's control points in a three-column list and returns the chosen point name.
 * Show rebuilds the list on every call and preselects the row whose name equals the current one.
 * Double-click or Enter on a selected row closes the form with OK.
 */
using System.Windows.Forms;
using System.Xml;
using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker.Windows
{
    /// <summary>
    /// 基準点（Detail/ControlPoints）の一覧から一つを選択するフォーム
    /// </summary>
    public class 基準点SelectBoxView : Form
    {
        protected ListView _list;

        public 基準点SelectBoxView()
        {
            Text = "基準点の選択";
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };
            _list.Columns.Add("点名", 200);
            _list.Columns.Add("種別", 200);
            _list.Columns.Add("標識", 200);
            // On a modal form, setting DialogResult closes it. Requiring a selected row keeps a
            // click on empty space from confirming.
            _list.DoubleClick += (s, e) => { if (_list.SelectedItems.Count > 0) DialogResult = DialogResult.OK; };
            _list.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter && _list.SelectedItems.Count > 0) DialogResult = DialogResult.OK; };
            Controls.Add(_list);
        }

        /// <summary>
        /// 基準点一覧を表示し、選択された点名を返す
        /// </summary>
        /// <param name="owner">親ウインドウ</param>
        /// <param name="oldName">現在の点名（選択状態で表示）</param>
        /// <param name="name">選択された点名</param>
        public DialogResult Show(IWin32Window owner, string oldName, out string name)
        {
            _list.Items.Clear();
            // Child nodes that are not ControlPoint are skipped.
            foreach (XmlNode node in SysAD.Document.Detail.ControlPoints.ChildNodes)
            {
                if (node is ControlPoint cp)
                {
                    // Missing attributes read as "", so a point without Name matches an empty
                    // oldName.
                    var item = _list.Items.Add(cp.GetAttributeHelper<string>("Name", ""));
                    item.SubItems.Add(cp.GetAttributeHelper<string>("Kind", ""));
                    item.SubItems.Add(cp.GetAttributeHelper<string>("Material", ""));
                    item.Selected = item.Text == oldName;
                }
            }
            var result = ShowDialog(owner);
            // Cancel, closing the window, or OK with no row selected keeps the old name. For
            // example, oldName "T1" with Cancel gives name "T1" and result Cancel.
            name = result == DialogResult.OK && _list.SelectedItems.Count > 0 ? _list.SelectedItems[0].Text : oldName;
            return result;
        }
    }
}
