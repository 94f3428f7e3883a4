/*
 * Shows the survey lots and points of the current document as an interactive map inside a picture
 * box. A toolbar picks the mouse tool: lot select, point select, box zoom, photo-direction turn or
 * area point select. Mouse handlers turn pixels into map coordinates with DotToMapPosition and
 * back with CalcPointXY, both driven by the shared origin GOX/GOY and the magnification in
 * ViewParams; the panning, zooming and centring code only moves that origin or scale and then
 * repaints. Selection lives both in this control's ID lists and in SysAD.Info, whose
 * property-change event feeds back into the lists and the view. A context menu deletes a lot,
 * drops points no lot uses, or writes everything as a Shift_JIS SIMA file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker.Sima
{
    /// <summary>
    /// Map view built on a ToolStripContainer: the toolbar sits in the top panel, and the picture
    /// box and both scroll bars sit in the content panel.
    /// </summary>
    public class SIMAControl : ToolStripContainer
    {
        /// <summary>
        /// Drawing surface; every mouse coordinate in the handlers is relative to this box, and its
        /// size defines the visible map area.
        /// </summary>
        protected PictureBox          p1;
        /// <summary>
        /// Toolbar group whose Mode is read by every mouse handler to decide which tool the press,
        /// move or release belongs to.
        /// </summary>
        protected ToolStripGroup      tss;

        /// <summary>
        /// IDs of lots picked by clicking in hand-select mode; a non-empty list also enables the
        /// red highlight pass in DrawLots.
        /// </summary>
        protected List<long> LotSelectList;
        /// <summary>
        /// IDs of lots drawn in green as neighbours of the lot chosen through SelectedLand.
        /// </summary>
        protected List<long> LotAdjacentList;
        /// <summary>
        /// IDs of points drawn with a red ring and red name; filled by point selection, area
        /// selection or a SelectedPoint change.
        /// </summary>
        protected List<long> PointSelectList;

        /// <summary>
        /// Scroll bars are only placed and sized here and handed to ViewParams; their values are
        /// not read in this class.
        /// </summary>
        protected HScrollBarEX _hScrollBar;
        protected VScrollBarEX _vScrollBar;

        /// <summary>
        /// Map position of the last mouse press, or of the spot where a drag crossed the pan
        /// threshold; a release pans by the distance from here.
        /// </summary>
        protected float fMouseX = 0;
        protected float fMouseY = 0;
        /// <summary>
        /// Updated together with the origin whenever the view is centred or panned.
        /// </summary>
        protected float fCenterX = 0;
        protected float fCenterY = 0;
        /// <summary>
        /// Picture box size recorded by SetViewCalcOrigin or P1_Resize; zero means no layout has
        /// been computed yet, which blocks P1_Resize and SetViewLotAutoScale.
        /// </summary>
        protected int nViewWidth = 0;
        protected int nViewHeight = 0;

        /// <summary>
        /// Lot chosen through SysAD.Info.SelectedLand; drawn in cyan and used to auto-fit the view.
        /// Zero means none, since hit tests treat only positive IDs as lots.
        /// </summary>
        protected long lLotSelectID = 0;
        /// <summary>
        /// Point last selected in this control or already centred on; compared with the new
        /// SelectedPoint so the view only jumps to a point it is not on yet.
        /// </summary>
        protected long lLastSelPointID = 0;
        /// <summary>
        /// Lot whose name label may be dragged; a press on that label while this is set starts a
        /// label move.
        /// </summary>
        protected long lNameSelectID = 0;

        /// <summary>
        /// True while a hand or point drag has passed the pan threshold; the next release pans
        /// instead of selecting.
        /// </summary>
        protected bool bScrool = false;
        /// <summary>
        /// True between pressing on the selected lot's label and releasing; the release then moves
        /// the label instead of selecting.
        /// </summary>
        protected bool bNameSet = false;

        /// <summary>
        /// Rubber-band lines in pixel coordinates for the zoom square or the area rectangle;
        /// painted on top of the map and cleared on release.
        /// </summary>
        private List<GLine> Zlines;
        /// <summary>
        /// Lot name rectangles in pixels, cleared and rebuilt on every paint, so name hit tests
        /// always use the layout of the last paint.
        /// </summary>
        private List<GRectangle> rcLotNames;

        /// <summary>
        /// Pixel where the zoom drag began; zero in both means no zoom drag is in progress.
        /// </summary>
        private float fZoomStartX = 0;
        private float fZoomStartY = 0;

        /// <summary>
        /// Photo direction in degrees being set in turn mode, always snapped down to a multiple of
        /// 45 by P1_MouseMove.
        /// </summary>
        private float fTurnAngle = 0;

        /// <summary>
        /// Pixel where the area-select drag began; zero in both means no drag is in progress.
        /// </summary>
        private float fAreaStartX = 0;
        private float fAreaStartY = 0;

        /// <summary>
        /// Map position of the point whose photo direction is being turned; X equal to 0 is taken
        /// to mean no point is active.
        /// </summary>
        private PointF ptSetPhot;

        /// <summary>
        /// Set only by SetViewOrign.
        /// </summary>
        double _MinX, _MaxX;


        public SIMAControl()
        {

            // The control fills its parent; the picture box itself stays undocked because
            // SIMAControl_Resize sizes it by hand to leave room for the scroll bars.
            Dock = DockStyle.Fill;
            Margin = new Padding(0);

            // Picture box is registered with the main form and with ViewParams so other code can
            // reach the drawing surface.
            p1 = new PictureBox()
            {
                BackColor = Color.Black,
                Dock = DockStyle.None,
            };

            // シマボックスのオーナーフォーム
            SysAD.MainForm.SimaBox = p1;

            // ビューパラメータにシマボックスを設定
            ViewParams.PBOX = p1;

            // Scroll bars start at zero and are added to the content panel beside the picture box.
            _hScrollBar = new HScrollBarEX() { Value = 0 };
            _vScrollBar = new VScrollBarEX() { Value = 0 };

            (ContentPanel).Controls.AddRange(new Control[] {
                p1,_hScrollBar,_vScrollBar
            });

            // 表示領域の場外想定で格納
            (ContentPanel).Resize += SIMAControl_Resize;

            // 描画パレットとして格納
            p1.Paint += P1_Paint;


            // マウスホイールイベント
            SysAD.MainForm.SimaMouseWheel += P1_MouseWheel;

            // マウス移動
            p1.MouseMove += P1_MouseMove;

            // マウス左クリック-UP
            p1.MouseUp += P1_MouseUp;

            // マウス左クリック-DOWN
            p1.MouseDown += P1_MouseDown;

            // Hidden grip and Stretch make the toolbar span the full width of the top panel.
            tss = new ToolStripGroup()
            {
                GripStyle = ToolStripGripStyle.Hidden,
                Stretch = true
            };
            // Buttons carry 32 px images but are drawn at 24 px.
            tss.ImageScalingSize = new Size(24, 24);

            (TopToolStripPanel).Controls.Add(tss);


            // Hand select starts checked, so a new control begins in lot-select mode.
            var tbHSel = new ToolStripButtonX()
            {
                Mode = ToolStripButtonX.MODE.HAND_SELECT,                
                Checked = true,
                DisplayStyle = ToolStripItemDisplayStyle.Image,
                Image = SSRM.SelectLand_32x,
                CheckOnClick = true,
            };
            var tbPSel = new ToolStripButtonX()
            {
                Mode = ToolStripButtonX.MODE.POINT_SELECT,
                Checked = false,
                DisplayStyle = ToolStripItemDisplayStyle.Image,
                Image = SSRM.SelectPoint_32x,
                CheckOnClick = true,
            };

            var tbZoomIO = new ToolStripButtonX()
            {
                Mode = ToolStripButtonX.MODE.ZOOM_INOUT,
                Checked = false,
                DisplayStyle = ToolStripItemDisplayStyle.Image,
                Image = SSRM.ZoomInOut_32x,
                CheckOnClick = true,
            };
            var tbTurnSel = new ToolStripButtonX()
            {
                Mode = ToolStripButtonX.MODE.TURN_PHOT,
                Checked = false,
                DisplayStyle = ToolStripItemDisplayStyle.Image,
                Image = SSRM.CameraTurn_32x,
                CheckOnClick = true,
            };
            // Area select reuses the point-select image.
            var tbAreaSel = new ToolStripButtonX()
            {
                Mode = ToolStripButtonX.MODE.AREA_POINT_SELECT,
                Checked = false,
                DisplayStyle = ToolStripItemDisplayStyle.Image,
                Image = SSRM.SelectPoint_32x,
                CheckOnClick = true,
            };

            // Only three buttons get click handlers, each clearing the selection that does not
            // belong to the new tool; zoom and area select just switch tss.Mode.
            tbHSel.Click += CallTbHSelClick;
            tbPSel.Click += CallTbPSelClick;
            tbTurnSel.Click += CallTbTSelClick;

            // ツールストリップの格納
            tss.AddItems(new ToolStripItem[] {
                 tbHSel,
                 new ToolStripSeparator(), 
                 tbPSel,
                 tbZoomIO,
                 tbTurnSel,
                 tbAreaSel,
            });

            // Lists are created before the Info subscription below, since
            // Infomation_PropertyChanged writes to them as soon as a property changes.
            LotSelectList    = new List<long>();
            LotAdjacentList  = new List<long>();
            PointSelectList  = new List<long>();
            
            Zlines = new List<GLine>();
            rcLotNames = new List<GRectangle>();

            // From here on, selection changes made anywhere in the application reach this control
            // through Infomation_PropertyChanged.
            SysAD.Info.PropertyChanged += Infomation_PropertyChanged;

            ViewParams.HScroll = _hScrollBar;
            ViewParams.VScroll = _vScrollBar;

            // Right-click menu on the map offering lot delete, point cleanup and SIMA export.
            var menu = new ContextMenuStrip();
            menu.Items.AddRange(new ToolStripItem[]
            {
                new ToolStripMenuItem(
                    "削除",
                    null,
                    DelLot)
                {
                    ShortcutKeys = Keys.RButton 
                                   | Keys.MButton
                                   | Keys.Back
                                   | Keys.Space
                                   | Keys.Control

                },
                new ToolStripMenuItem(
                    "最適化",
                    null,
                    DataOptimisation),
                   new ToolStripMenuItem(
                    "SIMA出力",
                    null,
                    SaveSIMA),
            });
            // Menu is attached to the picture box, so it opens only over the map area.
            p1.ContextMenuStrip = menu;
        }

        /// <summary>
        /// Mono では子コントロールが再描画されないので、図面も描き直す
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            p1.Refresh();
        }

        /// <summary>
        /// Builds the whole SIMA text first and writes it only if the user confirms a file name, so
        /// cancelling the dialog writes nothing.
        /// </summary>
        private void SaveSIMA(object sender, EventArgs e)
        {
            StringBuilder sb = new StringBuilder();


            // A00 opens the coordinate block; each PointSIMA becomes an A01 line with ID, name, X
            // and Y to three decimals and a fixed 0.
            sb.AppendLine("A00,,");
            foreach (XmlNode xn in SysAD.Document.Points)
            {
                if (xn is PointSIMA pnt)
                {
                    sb.AppendLine($"A01,{pnt.ID},{pnt.BaseName},{pnt.X:F3},{pnt.Y:F3},0,");
                }
            }

            // A99 closes the coordinate block; lot blocks follow as D00 header, one B01 line per
            // structure point, and D99.
            sb.AppendLine("A99,,");

            foreach (XmlNode xn in SysAD.Document.Lots)
            {
                if (xn is Lot l)
                {
                    sb.AppendLine($"D00,{l.ID},{l.LotName},{l.IsClose},");
                    // Only the first Structure element of each lot is exported; the lookup assumes
                    // every lot has one.
                    var l2 = l.GetElementsByTagName("Structure");
                    foreach (XmlNode xn2 in l2[0].SelectNodes("StructurePoint"))
                    {
                        if (xn2 is StructurePoint sp)
                            sb.AppendLine($"B01,{sp.ID},{sp.StructurePointName},,,");
                    }
                    sb.AppendLine("D99,");
                }
            }
            using (SaveFileDialog dlg = new SaveFileDialog
            {
                Filter = "SIMA (*.sim)|*.sim;*.SIM",
            })
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // Existing files are overwritten, since the append flag is false, and the text
                    // is encoded as Shift_JIS.
                    var ts = new System.IO.StreamWriter(dlg.FileName, false, Encoding.GetEncoding("shift_jis"));
                    ts.Write(sb.ToString());
                    ts.Close();
                }
            }
        }

        /// <summary>
        /// Removes every PointSIMA whose ID is not used by any StructurePoint anywhere in the
        /// document, then notifies listeners and repaints.
        /// </summary>
        private void DataOptimisation(object sender, EventArgs e)
        {
            // Nodes to remove are collected first because removing them inside the first loop
            // would change the child list being enumerated.
            List<XmlNode> dels = new List<XmlNode>();
            foreach (XmlNode n in SysAD.Document.Points)
            {
                if (n is PointSIMA sp)
                {
                    // XPath match on the numeric ID attribute across the whole document; a count
                    // of zero means no lot references this point.
                    if (SysAD.Document.SelectNodes($"//StructurePoint[@ID={sp.ID}]").Count == 0)
                    {
                        dels.Add(n);
                    }
                }
            }
            foreach (var n in dels)
            {
                SysAD.Document.Points.RemoveChild(n);
            }
            // Raises the Points change so other views that list points refresh too.
            SysAD.Document.OnPropertyChanged("Points");
            p1.Refresh();
        }

        /// <summary>
        /// Deletes the lot in SysAD.Info.SelectedLot after a yes/no confirmation and resets every
        /// lot selection that could still point at it.
        /// </summary>
        private void DelLot(object sender, EventArgs e)
        {
            if (SysAD.Info.SelectedLot != null)
            {
                if (SysAD.Info.SelectedLot is Lot l)
                {
                    if (MinoLia.MsgBox.Show($"{l.LotName}を削除しますか", "図形から削除", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        SysAD.Document.Lots.RemoveChild(l);
                        // Selection state is cleared in the same step so the next paint and the
                        // next label drag cannot refer to the removed lot.
                        SysAD.Info.SelectedLot = null; LotSelectList.Clear(); lNameSelectID = 0;
                        // Repaints the map and rebuilds the lot list so both reflect the removal.
                        p1.Refresh(); SysAD.Info.LotListContainer.LotList.Init();
                    }
                }
            }
        }

        /// <summary>
        /// Resets all selection, drag and zoom state for a newly loaded document and fits the view
        /// to all lots.
        /// </summary>
        public void InitSimaCotrol()
        {
            // New list objects are created rather than cleared.
            LotSelectList    = new List<long>();
            LotAdjacentList  = new List<long>();
            PointSelectList  = new List<long>();
            
            Zlines = new List<GLine>();
            rcLotNames = new List<GRectangle>();


            lLotSelectID = 0;
            lLastSelPointID = 0;
            lNameSelectID = 0;

            bScrool = false;

            fZoomStartX = 0;
            fZoomStartY = 0;

            fAreaStartX = 0;
            fAreaStartY = 0;

            fTurnAngle = 0;

            // Order matters: SetViewCalcOrigin computes the origin, name positions and nViewWidth;
            // the scale is then fixed at 1000, and the view is recentred afterwards because
            // SetViewCenter's origin depends on the magnification just set.
            SetViewCalcOrigin(0);
            ViewParams.SetScale(1000);
            SetViewCenter((float)ViewParams.CenterX, (float)ViewParams.CenterY);
            Refresh();
        }

        /// <summary>
        /// Lays out the content panel by hand: 17 px scroll bars along the bottom and right, and
        /// the picture box filling the rest.
        /// </summary>
        private void SIMAControl_Resize(object sender, EventArgs e)
        {
            Panel p = sender as Panel;
            // Example: an 817 x 617 panel gives an 800 x 600 picture box, a horizontal bar at y
            // 600 and a vertical bar at x 800.
            int iw = p.ClientSize.Width - 17;
            int ih = p.ClientSize.Height - 17;
            _hScrollBar.SetBounds(0, ih, iw, 17);
            _vScrollBar.SetBounds(iw, 0, 17, ih);

            p1.Width = iw;
            p1.Height = ih;
        }
        /// <summary>
        /// Keeps the map point at the middle of the picture box fixed when the box changes size, by
        /// shifting the origin by how far that middle point moved in map units.
        /// </summary>
        private void P1_Resize(object sender, EventArgs e)
        {
            // Skipped until SetViewCalcOrigin has recorded a previous size.
            if (nViewWidth != 0 && nViewHeight != 0)
            {
                PointF ptw = DotToMapPosition(nViewWidth / 2, nViewHeight / 2); // 変更前状態の画面サイズ中央を実座標
                PointF pto = DotToMapPosition(p1.Width / 2, p1.Height / 2);     // 変更後状態の画面サイズ中央を実座標
                // Example: at Mag 2, widening the box from 800 to 1000 px moves the middle 100 px
                // right, so Y grows by 50 and the origin's Y is reduced by 50 to compensate.
                PointF ptm = new PointF(pto.X - ptw.X, pto.Y - ptw.Y);          // 実座標の変更量を測定

                ViewParams.SetOrigin(ViewParams.GOX - ptm.X, ViewParams.GOY - ptm.Y);   // 変更量を原点座標に適用
                fCenterX -= ptm.X;
                fCenterY -= ptm.Y;

                nViewWidth = p1.Width;
                nViewHeight = p1.Height;

                // After the shift, a lot chosen through SelectedLand is refitted to the new size.
                CurrentLandIDViewCenter();
                this.Refresh();
            }
        }
        /// <summary>
        /// Copies the given bounds into ViewParams and keeps the X bounds locally.
        /// </summary>
        public void SetViewOrign(double MinY, double MaxY, double MinX, double MaxX)
        {
            ViewParams.MinY = MinY;
            ViewParams.MaxY = MaxY;
            ViewParams.MinX = MinX;
            ViewParams.MaxX = MaxX;

            _MinX = MinX;
            _MaxX = MaxX;
        }

        /// <summary>
        /// Mirrors SysAD.Info selection changes into this control's lists and view, and repaints
        /// for the display toggles.
        /// </summary>
        private void Infomation_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SelectedPoint":
                    // The point list always ends up holding at most the single selected point,
                    // dropping any area selection.
                    PointSelectList.Clear();
                    if (SysAD.Info.SelectedPoint != null)
                    {
                        PointSelectList.Add(SysAD.Info.SelectedPoint.ID);
                        // Points selected by clicking here set lLastSelPointID first, so this test
                        // stops the view jumping to a point the user just clicked; selections from
                        // elsewhere are centred.
                        if (lLastSelPointID != SysAD.Info.SelectedPoint.ID)
                        {
                            TargetObject.CPoint tPoint = TargetObject.CPoint.Collection.GetPointByID(SysAD.Info.SelectedPoint.ID);
                            SetViewCenter((float)tPoint.X, (float)tPoint.Y);
                            lLastSelPointID = SysAD.Info.SelectedPoint.ID;

                            // Also becomes the anchor for turn mode, so choosing a point elsewhere
                            // lets the photo direction be set without clicking it first.
                            ptSetPhot = new PointF((float)SysAD.Info.SelectedPoint.X, (float)SysAD.Info.SelectedPoint.Y);
                        }
                    }
                    this.Refresh();
                    break;
                case "SelectedLand":
                    if (SysAD.Info.SelectedLand != null)
                    {
                        // When the land is linked to a Lot, its ID and stored neighbour list are
                        // used directly.
                        if (SysAD.Info.SelectedLand.Land.画地 is Lot ln)
                        {
                            lLotSelectID = ln.ID;
                            LotAdjacentList = SetLotAdjacentListToLand(lLotSelectID);
                        }
                        else
                        {
                            // Otherwise neighbours are cleared and the lot is found by matching
                            // the land's 地番 to a lot name; 0 means no match.
                            LotAdjacentList = new List<long>();
                            lLotSelectID = SearchLandIDToLotID(SysAD.Info.SelectedLand.ID);
                        }
                        PointF ptLot = GetLotIDToNameLocation(lLotSelectID);
                        // Only a found lot is zoomed to, starting from its name position.
                        if (lLotSelectID > 0) SetViewLotAutoScale(ptLot.X, ptLot.Y, lLotSelectID);
                        Refresh();
                    }
                    break;
                // Each of these display toggles is read during painting, so a repaint is all they
                // need.
                case "地番を表示する":
                case "点名を表示する":
                case "面積を表示する":
                case "地目を表示する":
                case "名前を表示する":
                case "写真方向表示":
                case "選択筆に絞る":
                case "点記号を表示する":
                case "求積地を表示する":
                case "対象地に絞る":
                    this.Refresh();
                    break;
                default:
                    break;

            }
        }




        /// <summary>
        /// Finishes the current mouse gesture: completes a pan if one is active, otherwise applies
        /// the click or drag for the active tool.
        /// </summary>
        private void P1_MouseUp(object sender, MouseEventArgs e)
        {
            PointF ptMap = DotToMapPosition(e.X, e.Y);

            // A pan uses the map distance from the press or threshold point to the release point;
            // panning takes priority over every tool.
            if (bScrool)
            {
                PointF ptf = new PointF(ptMap.X - fMouseX, ptMap.Y - fMouseY);
                // Moving the origin by that distance against the drag direction makes the content
                // follow the mouse.
                ViewParams.SetOrigin(ViewParams.GOX - ptf.X, ViewParams.GOY - ptf.Y);
                fCenterX -= ptf.X;
                fCenterY -= ptf.Y;
                this.Refresh();
                bScrool = false;
                return;
            }
            switch (tss.Mode)
            {
                case ToolStripButtonX.MODE.HAND_SELECT:
                    // Release after pressing on the selected lot's label drops the label at the
                    // release point instead of selecting.
                    if (bNameSet)
                    {
                        SetLotNameLocation(lNameSelectID, ptMap.X, ptMap.Y);
                        bNameSet = false;
                        this.Refresh();
                        return;
                    }
                    // A new click always starts from no selected lots, clearing both the
                    // IsSelected flags and the list.
                    LotSelectClear(); LotSelectList.Clear();
                    // Name labels are tested before lot outlines, so clicking a label selects its
                    // lot even where polygons overlap.
                    lNameSelectID = HitTestLotNameArea(e.X, e.Y);
                    if (lNameSelectID > 0)
                    {
                        LotSelectSetID(lNameSelectID);
                    }
                    else
                    {
                        LotSelectList = HitTestLots(ptMap.X, ptMap.Y);
                    }
                    // Only a single hit becomes SysAD.Info.SelectedLot; the lot ID is kept so a
                    // following press on its label can drag it.
                    if (LotSelectList.Count == 1)
                    {
                        SysAD.Info.SelectedLot = SysAD.Document.Lots[LotSelectList[0]];
                        lNameSelectID = LotSelectList[0];
                    }
                    else
                        SysAD.Info.SelectedLot = null;
                    this.Refresh();
                    break;
                case ToolStripButtonX.MODE.POINT_SELECT:
                    // A click only selects when exactly one point lies within the 4 px box;
                    // overlapping points need zooming in first.
                    List<long> ids = HitTestPoints(ptMap.X, ptMap.Y);
                    if (ids.Count == 1)
                    {
                        // Set before SelectedPoint so the property-change handler does not
                        // recentre the view on the clicked point.
                        lLastSelPointID = ids[0];
                        SysAD.Info.SelectedPoint = TargetObject.CPoint.Collection.GetPointByID(ids[0]);
                    }
                    this.Refresh();
                    break;
                // Zoom box: the drag from the press pixel defines a square centred on it, and the
                // scale is chosen so that square fills the view.
                case ToolStripButtonX.MODE.ZOOM_INOUT:
                    float wHalf = Math.Abs(fZoomStartX - e.X) * 2;
                    float hHalf = Math.Abs(fZoomStartY - e.Y) * 2;
                    float zsc = 0;
                    // The longer side decides the factor. Example: an 800 px wide box dragged 100
                    // px sideways gives wHalf 200, zsc 4, and scale 1000 becomes 250.
                    if (wHalf > hHalf)
                    {
                        zsc = p1.Width / wHalf;
                    }
                    else
                    {
                        zsc = p1.Height / hHalf;
                    }
                    // The view is centred on the press point first; a click without drag gives an
                    // infinite zsc, so zSc is 0 and only this recentring happens.
                    PointF zCenter = DotToMapPosition((long)fZoomStartX, (long)fZoomStartY);
                    SetViewCenter(zCenter.X, zCenter.Y);
                    long zSc = (long)(ViewParams.ViewScale / zsc);
                    if (zSc > 0)
                    {
                        ViewParams.SetScale(zSc);
                        // Recentred again because the origin for a given centre depends on the new
                        // magnification.
                        SetViewCenter(zCenter.X, zCenter.Y);
                    }
                    fZoomStartX = 0;
                    fZoomStartY = 0;
                    Zlines.Clear();
                    this.Refresh();
                    break;
                // Turn mode uses two clicks: the first picks a photographed point as anchor, the
                // second, within 1.5 map units of it, stores fTurnAngle as the point's photo
                // direction.
                case ToolStripButtonX.MODE.TURN_PHOT:

                    // The commit branch is reached once PointSelectList holds an entry, which
                    // Infomation_PropertyChanged adds when SelectedPoint becomes non-null.
                    if (PointSelectList.Count == 0)
                    {
                        // No anchor yet, so the click must hit exactly one point that has at least
                        // one photo.
                        if (ptSetPhot.X == 0)
                        {
                            var ls = HitTestPoints(ptMap.X, ptMap.Y);
                            if (ls.Count == 1)
                            {
                                var tPoint = TargetObject.CPoint.Collection.GetPointByID(ls[0]);
                                if (tPoint.写真状態 != TargetObject.CPoint.enum写真状態.無し)
                                {
                                    lLastSelPointID = ls[0];
                                    SysAD.Info.SelectedPoint = TargetObject.CPoint.Collection.GetPointByID(ls[0]);
                                    ptSetPhot = new PointF((float)SysAD.Info.SelectedPoint.X,
                                        (float)SysAD.Info.SelectedPoint.Y);
                                    this.Refresh();
                                }
                                else
                                {
                                    MinoLia.MsgBox.ErrorMessage("写真が登録されている点を選択してください",
                                        "エラー", MessageBoxButtons.OK);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Clicks farther than 1.5 map units from the anchor are ignored, leaving
                        // the turn active.
                        if (ptSetPhot.X != 0)
                        {
                            TargetObject.CPoint tPoint = TargetObject.CPoint.Collection.GetPointByID(lLastSelPointID);
                            if (tPoint.写真状態 != TargetObject.CPoint.enum写真状態.無し)
                            {
                                var distance = GetDistanceXY(ptSetPhot, ptMap);
                                if (distance <= 1.5)
                                {
                                    tPoint.写真方向 = fTurnAngle;
                                    // Clears the anchor and both selections so the next click
                                    // starts a new turn.
                                    ptSetPhot = new PointF(0, 0);
                                    SysAD.Info.SelectedPoint = null;
                                    PointSelectList.Clear();
                                    this.Refresh();
                                }
                            }
                        }
                    }
                    break;

                // Area select replaces the point selection with all points inside the dragged
                // rectangle, converted from the press pixel and the release position.
                case ToolStripButtonX.MODE.AREA_POINT_SELECT:
                    var ptWork = DotToMapPosition((long)fAreaStartX, (long)fAreaStartY);
                    var p = HitAreaPoints(ptWork.X, ptWork.Y, ptMap.X, ptMap.Y);

                    PointSelectList = p;
                    fAreaStartX = 0;
                    fAreaStartY = 0;
                    Zlines.Clear();
                    this.Refresh();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Starts a gesture: focuses the map, stores the map position for pan detection and records
        /// start pixels for the drag tools.
        /// </summary>
        private void P1_MouseDown(object sender, MouseEventArgs e)
        {
            // Gives the picture box focus.
            p1.Select();

            PointF ptMap = DotToMapPosition(e.X, e.Y);

            fMouseX = ptMap.X;
            fMouseY = ptMap.Y;

            switch (tss.Mode)
            {
                case ToolStripButtonX.MODE.HAND_SELECT:
                    // A press on the label of the lot selected by the last click arms a label
                    // move; any other press leaves normal selection to the release.
                    if (lNameSelectID != 0)
                    {
                        long lotID = HitTestLotNameArea(e.X, e.Y);
                        if (lNameSelectID == lotID)
                        {
                            bNameSet = true;
                        }
                    }
                    break;
                case ToolStripButtonX.MODE.ZOOM_INOUT:
                    this.fZoomStartX = e.X;
                    this.fZoomStartY = e.Y;
                    break;
                case ToolStripButtonX.MODE.AREA_POINT_SELECT:
                    fAreaStartX = e.X;
                    fAreaStartY = e.Y;
                    break;
                default:
                    break;

            }
        }

        /// <summary>
        /// Tracks drags: starts panning after a small movement in the select modes, updates the
        /// rubber band in zoom and area modes, and updates the snapped angle in turn mode.
        /// </summary>
        private void P1_MouseMove(object sender, MouseEventArgs e)
        {
            PointF ptMap = DotToMapPosition(e.X, e.Y);

            switch (tss.Mode)
            {
                case ToolStripButtonX.MODE.HAND_SELECT:
                    if (bNameSet)
                    {
                        // A label drag is cancelled when the left button is no longer down, so the
                        // release then selects normally.
                        if (e.Button != MouseButtons.Left || e.Delta != 0)
                        {
                            bNameSet = false;
                        }
                    }
                    else
                    {
                        // Panning starts only after the pointer moves more than 5 px (5/Mag map
                        // units) from the press; the pan measured on release starts from this
                        // point.
                        if (e.Button == System.Windows.Forms.MouseButtons.Left
                            && e.Delta == 0 && !bScrool && !bNameSet
                            && (Math.Abs(fMouseX - ptMap.X) > 5 / ViewParams.Mag || Math.Abs(fMouseY - ptMap.Y) > 5 / ViewParams.Mag))
                        {
                            fMouseX = ptMap.X;
                            fMouseY = ptMap.Y;
                            bScrool = true;
                        }
                    }

                    break;

                case ToolStripButtonX.MODE.POINT_SELECT:
                    if (e.Button == System.Windows.Forms.MouseButtons.Left
                        && e.Delta == 0 && !bScrool
                        && (Math.Abs(fMouseX - ptMap.X) > 5 / ViewParams.Mag || Math.Abs(fMouseY - ptMap.Y) > 5 / ViewParams.Mag))
                    {
                        fMouseX = ptMap.X;
                        fMouseY = ptMap.Y;
                        bScrool = true;
                    }
                    break;
                case ToolStripButtonX.MODE.ZOOM_INOUT:
                    if (e.Button == MouseButtons.Left
                        && e.Delta == 0 && !bScrool
                        && (Math.Abs(fMouseX - ptMap.X) > 0 || Math.Abs(fMouseY - ptMap.Y) > 0))
                    {
                        // Draws a square of half-side max(dx, dy) centred on the press pixel,
                        // previewing the area the zoom will fit to the view.
                        if (fZoomStartX != 0 && fZoomStartY != 0)
                        {
                            Zlines.Clear();
                            var xl = Math.Abs(fZoomStartX - e.X);
                            var yl = Math.Abs(fZoomStartY - e.Y);
                            // Example: a drag 30 px right and 50 px down from (200, 200) draws the
                            // square from (150, 150) to (250, 250).
                            var zl = xl < yl ? yl : xl;

                            Zlines.Add(new GLine(fZoomStartX - zl, fZoomStartY - zl,
                                fZoomStartX + zl, fZoomStartY - zl, Color.Green, Color.LightGreen, 1));
                            Zlines.Add(new GLine(fZoomStartX + zl, fZoomStartY - zl,
                                fZoomStartX + zl, fZoomStartY + zl, Color.Green, Color.LightGreen, 1));
                            Zlines.Add(new GLine(fZoomStartX + zl, fZoomStartY + zl,
                                fZoomStartX - zl, fZoomStartY + zl, Color.Green, Color.LightGreen, 1));
                            Zlines.Add(new GLine(fZoomStartX - zl, fZoomStartY + zl,
                                fZoomStartX - zl, fZoomStartY - zl, Color.Green, Color.LightGreen, 1));
                            this.Refresh();
                        }

                    }
                    break;
                case ToolStripButtonX.MODE.TURN_PHOT:

                    // The angle follows the pointer without a button held, but only while it stays
                    // within 1.5 map units of the anchor.
                    if (e.Delta == 0 && !bScrool
                        && (Math.Abs(fMouseX - ptMap.X) > 0 || Math.Abs(fMouseY - ptMap.Y) > 0))
                    {
                        if (SysAD.Info.SelectedPoint != null && ptSetPhot.X != 0)
                        {
                            var distance = GetDistanceXY(ptSetPhot, ptMap);
                            if (distance <= 1.5)
                            {
                                // Bearing from the pointer to the anchor in degrees, measured from
                                // the map X axis toward Y.
                                fTurnAngle = (float)GetAngleBetweenXY(ptMap, ptSetPhot);
                                // Snaps down to a multiple of 45 by truncation. Example: 100
                                // degrees becomes 90 and 44 becomes 0.
                                fTurnAngle = (long)(fTurnAngle / 45f) * 45;
                                this.Refresh();
                            }
                        }
                    }
                    break;
                case ToolStripButtonX.MODE.AREA_POINT_SELECT:
                    if (e.Button == MouseButtons.Left
                        && e.Delta == 0 && !bScrool
                        && (Math.Abs(fMouseX - ptMap.X) > 0 || Math.Abs(fMouseY - ptMap.Y) > 0))
                    {
                        if (fAreaStartX != 0 && fAreaStartY != 0)
                        {
                            Zlines.Clear();

                            // Rectangle corners come from the press pixel and the current pointer,
                            // so the box can be dragged in any direction.
                            Zlines.Add(new GLine(fAreaStartX, fAreaStartY,
                                e.X, fAreaStartY, Color.Magenta, Color.Red, 1));
                            Zlines.Add(new GLine(e.X, fAreaStartY,
                                e.X, e.Y, Color.Magenta, Color.Red, 1));
                            Zlines.Add(new GLine(fAreaStartX, e.Y,
                                e.X, e.Y, Color.Magenta, Color.Red, 1));
                            Zlines.Add(new GLine(fAreaStartX, fAreaStartY,
                                fAreaStartX, e.Y, Color.Magenta, Color.Red, 1));
                            this.Refresh();
                        }
                    }
                    break;
                default:
                    break;

            }
        }

        /// <summary>
        /// Switching to hand select drops the point selection so only lot selection remains
        /// visible.
        /// </summary>
        private void CallTbHSelClick(object sender, EventArgs e)
        {
            SysAD.Info.SelectedPoint = null;
            PointSelectList.Clear();
            this.Refresh();
        }

        /// <summary>
        /// Switching to point select drops the lot selection, including IsSelected flags on the
        /// lots.
        /// </summary>
        private void CallTbPSelClick(object sender, EventArgs e)
        {
            SysAD.Info.SelectedLot = null;
            LotSelectList.Clear();
            LotSelectClear();
            this.Refresh();
        }

        /// <summary>
        /// Switching to turn mode clears the anchor and point selection and turns on
        /// photo-direction display so existing directions are visible.
        /// </summary>
        private void CallTbTSelClick(object sender, EventArgs e)
        {
            SysAD.Info.SelectedPoint = null;
            PointSelectList.Clear();
            ptSetPhot.X = 0;

            SysAD.Info["写真方向表示"] = true;
            this.Refresh();
        }

        /// <summary>
        /// Finds the lot belonging to a land by matching the land's 地番 attribute to a lot name;
        /// returns 0 when the land or a matching lot is missing.
        /// </summary>
        public long SearchLandIDToLotID(Guid LandID)
        {
            long lotID = 0;
            foreach (XmlNode xn in SysAD.Document.Lands.ChildNodes)
            {
                if (xn is Land ll)
                {
                    if (ll.ID == LandID)
                    {
                        foreach (XmlNode xn2 in SysAD.Document.Lots.ChildNodes)
                        {
                            if (xn2 is Lot l2)
                            {
                                if (l2.LotName == ll.GetAttributeHelper<string>("地番", null))
                                {
                                    lotID = l2.ID;
                                    // Ends only the lot search; the outer loop goes on, so a later
                                    // land with the same ID would overwrite the result.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return lotID;
        }

        /// <summary>
        /// Clears IsSelected on every lot; DrawLots uses that flag for the red highlight.
        /// </summary>
        public void LotSelectClear()
        {
            foreach (XmlNode xn in SysAD.Document.Lots.ChildNodes)
            {
                if (xn is Lot l)
                {
                    l.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Marks the first lot with the given ID as selected and adds it to LotSelectList; an
        /// unknown ID changes nothing.
        /// </summary>
        public void LotSelectSetID(long LotID)
        {
            foreach (XmlNode xn in SysAD.Document.Lots.ChildNodes)
            {
                if (xn is Lot l)
                {
                    if (l.ID == LotID)
                    {
                        l.IsSelected = true;
                        LotSelectList.Add(l.ID);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Stores a new label position in map coordinates on the first lot with the given ID.
        /// </summary>
        public void SetLotNameLocation(long LotID, float X, float Y)
        {
            foreach (XmlNode xn in SysAD.Document.Lots.ChildNodes)
            {
                if (xn is Lot l)
                {
                    if (l.ID == LotID)
                    {
                        l.NameLocation = new PointF(X, Y);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the ID of the first name rectangle from the last paint that contains the pixel,
        /// or 0 when none does.
        /// </summary>
        public long HitTestLotNameArea(int px, int py)
        {
            long lotID = 0;
            foreach (GRectangle rc in rcLotNames)
            {
                lotID = rc.CheckHitLotID(px, py);
                if (lotID > 0) return lotID;
            }
            return 0;
        }


        /// <summary>
        /// Returns at most one lot: the first closed lot, other than a 求積地 lot, whose outline
        /// contains the map point.
        /// </summary>
        public List<long> HitTestLots(float fx, float fy)
        {
            List<long> lids = new List<long>();
            foreach (XmlNode xn in SysAD.Document.Lots.ChildNodes)
            {
                if (xn is Lot l)
                {
                    if (l.IsClose == 1 && l.LotType != LotType.求積地)
                    {
                        // IsSelected is written for each lot tested until the first hit, so the
                        // hit lot is drawn red on the next paint.
                        l.IsSelected = CheckPointFsToXY(fx, fy, l.StructurePointList);
                        if (l.IsSelected)
                        {
                            lids.Add(l.ID);
                            break;
                        }
                    }

                }
            }
            return lids;
        }

        /// <summary>
        /// Reads the numeric ID attributes of the lot's 隣接地 nodes; entries whose ID does not parse
        /// are skipped. The lot ID must exist in Lots.
        /// </summary>
        public List<long> SetLotAdjacentListToLand(long LotID)
        {
            List<long> lids = new List<long>();
            foreach (XmlNode xn in SysAD.Document.Lots[LotID].隣接地NodeList)
            {
                if (xn is XmlElement ll)
                    if (long.TryParse(ll.GetAttribute("ID"), out long l))
                        lids.Add(l);
            }
            return lids;
        }

        /// <summary>
        /// Finds unselected lots that share a point with the given lot: first the base point IDs of
        /// that lot, then lots whose structure point IDs match. A lot appears once per shared
        /// point.
        /// </summary>
        public List<long> SetLotAdjacentListToPoint(long LotID)
        {
            List<long> lids = new List<long>();
            List<long> mptids = new List<long>();

            foreach (XmlNode xn in SysAD.Document.Lots.ChildNodes)
            {
                if (xn is Lot l)
                {
                    if (l.ID == LotID)
                    {
                        foreach (XmlNode xn2 in l.PointList)
                        {
                            if (xn2 is StructurePoint spt)
                            {
                                if (spt.BasePoint is PointSIMA p)
                                    mptids.Add(p.ID);
                            }
                        }
                    }
                }
            }
            foreach (XmlNode xn in SysAD.Document.Lots.ChildNodes)
            {
                if (xn is Lot l)
                {
                    if (!l.IsSelected)
                    {
                        foreach (XmlNode xn2 in l.PointList)
                        {
                            if (xn2 is StructurePoint spt)
                            {
                                if (mptids.Exists(p => p == spt.ID))
                                    lids.Add(l.ID);
                            }
                        }
                    }
                }
            }

            return lids;
        }

        /// <summary>
        /// Returns every point whose ±4 px box (4/Mag map units) contains the map position; callers
        /// act only on exactly one hit.
        /// </summary>
        public List<long> HitTestPoints(float fx, float fy)
        {
            List<long> lids = new List<long>();
            bool bHit = false;
            PointF ptOffset = new PointF(0, 0);
            // Example: at Mag 2 the box extends 2 map units each way from the point.
            ptOffset.X = (float)(4 / ViewParams.Mag);
            ptOffset.Y = (float)(4 / ViewParams.Mag);
            foreach (XmlNode xn in SysAD.Document.Points)
            {
                if (xn is PointSIMA sptSIMA)
                {
                    PointF[] pfs = new PointF[4];
                    pfs[0].X = sptSIMA.FX - ptOffset.X;
                    pfs[0].Y = sptSIMA.FY - ptOffset.Y;
                    pfs[1].X = sptSIMA.FX - ptOffset.X;
                    pfs[1].Y = sptSIMA.FY + ptOffset.Y;
                    pfs[2].X = sptSIMA.FX + ptOffset.X;
                    pfs[2].Y = sptSIMA.FY + ptOffset.Y;
                    pfs[3].X = sptSIMA.FX + ptOffset.X;
                    pfs[3].Y = sptSIMA.FY - ptOffset.Y;
                    bHit = CheckPointFsToXY(fx, fy, pfs);
                    if (bHit)
                    {
                        lids.Add(sptSIMA.ID);
                    }
                }

            }
            return lids;
        }

        /// <summary>
        /// Returns every point inside the map rectangle between the two corners, widened by 4 px on
        /// each side so points on the border are caught.
        /// </summary>
        public List<long> HitAreaPoints(float x1, float y1, float x2, float y2)
        {
            List<long> lids = new List<long>();
            bool bHit = false;
            PointF ptOffset = new PointF(0, 0);
            ptOffset.X = (float)(4 / ViewParams.Mag);
            ptOffset.Y = (float)(4 / ViewParams.Mag);

            PointF[] pfs = new PointF[4];
            pfs[0].X = x1 - ptOffset.X;
            pfs[0].Y = y1 - ptOffset.Y;
            pfs[1].X = x1 - ptOffset.X;
            pfs[1].Y = y2 + ptOffset.Y;
            pfs[2].X = x2 + ptOffset.X;
            pfs[2].Y = y2 + ptOffset.Y;
            pfs[3].X = x2 + ptOffset.X;
            pfs[3].Y = y1 - ptOffset.Y;
            foreach (XmlNode xn in SysAD.Document.Points)
            {
                if (xn is PointSIMA sptSIMA)
                {
                    bHit = CheckPointFsToXY(sptSIMA.FX, sptSIMA.FY, pfs);
                    if (bHit)
                    {
                        lids.Add(sptSIMA.ID);
                    }
                }

            }
            return lids;
        }

        /// <summary>
        /// Zooms one step of the scale table around the cursor, keeping the map point under the
        /// cursor in place.
        /// </summary>
        private void P1_MouseWheel(object sender, MouseEventArgs e)
        {
            PointF ptMap = DotToMapPosition(e.X, e.Y);
            // Pixel offset from the box middle to the cursor, reused after the scale change.
            int ofx = p1.Width / 2 - e.X;
            int ofy = p1.Height / 2 - e.Y;

            long scale = 0;
            // Wheel down zooms out to a larger scale number and wheel up zooms in; 0 means the end
            // of the table, with nothing changed.
            if (e.Delta < 0)
            {
                scale = GetZoomScale(true);
            }
            else
            {
                scale = GetZoomScale(false);
            }

            if (scale > 0)
            {
                ViewParams.SetScale(scale);

                // Putting the cursor point in the middle and then centring on the point at the
                // mirrored offset moves the cursor point back under the cursor at the new scale.
                SetViewCenter(ptMap.X, ptMap.Y);
                PointF ptF = DotToMapPosition(p1.Width / 2 + ofx, p1.Height / 2 + ofy);
                SetViewCenter(ptF.X, ptF.Y);
                p1.Refresh();
            }
            // The pan reference is refreshed because the map position under the cursor may have
            // changed.
            ptMap = DotToMapPosition(e.X, e.Y);
            fMouseX = ptMap.X;
            fMouseY = ptMap.Y;
        }

        protected CDocument XDoc => SysAD.Document;

        /// <summary>
        /// Paint order: lots and points, then the rubber band, then the turn-mode circle and arrow,
        /// so later layers cover earlier ones.
        /// </summary>
        private void P1_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            DrawLots(g);
            foreach (GLine gl in Zlines)
            {
                gl.Draw(g);
            }
            DrawSetPhotArrow(g);

        }

        /// <summary>
        /// 写真方向の表示
        /// </summary>
        /// <param name="g"></param>
        private void DrawSetPhotArrow(Graphics g)
        {
            // Drawn only in turn mode while an anchor point exists.
            if (tss.Mode == ToolStripButtonX.MODE.TURN_PHOT
                && SysAD.Info.SelectedPoint != null && ptSetPhot.X != 0)
            {
                // Corners lie 1.5 map units from the anchor along the diagonals, so pS is the
                // top-left and pE the bottom-right of the circle's box, giving a radius of about
                // 1.06 map units.
                PointF
                    ptS = GetAnglePoint(ptSetPhot, -45, 1.5);
                PointF
                    ptE = GetAnglePoint(ptSetPhot, 45 * 3, 1.5);
                Point
                    pS = CalcPointXY(ptS);
                Point
                    pE = CalcPointXY(ptE);

                Pen pn = new Pen(Color.Yellow, 1);
                Rectangle rcR = new Rectangle(pS.X, pS.Y, pE.X - pS.X + 1, pE.Y - pS.Y + 1);
                g.DrawArc(pn, rcR, 0, 360);

                // The arrow sits on the side opposite fTurnAngle, 0.2 to 0.1 units from the point,
                // pointing toward it.
                PointF
                    ptArrowS = GetAnglePoint(ptSetPhot, fTurnAngle - 180, 0.2);
                PointF
                    ptArrowE = GetAnglePoint(ptSetPhot, fTurnAngle - 180, 0.1);

                DrawPhotoArrow(g, ptArrowS, ptArrowE, fTurnAngle, Color.Red);

                pn.Dispose();
            }
        }

        /// <summary>
        /// Draws every visible lot outline, point marker, label and text line, then overdraws
        /// neighbour lots in green, the SelectedLand lot in cyan and clicked lots in red.
        /// </summary>
        private void DrawLots(Graphics g)
        {

            // A zero magnification means the view was never set up, so origin and layout are
            // computed here before any coordinate conversion divides by it.
            if (ViewParams.Mag == 0)
            {
                SetViewCalcOrigin(0);
                SIMAControl_Resize(this.ContentPanel, new EventArgs());
            }

            PointF ptDraw = new Point(0, 0);
            Pen pen_Line = new Pen(Color.White, 1);
            Pen pen_Rev = new Pen(Color.Gray, 1);
            Pen pen_Sel = new Pen(Color.Yellow, 1);
            Pen pen_Dot = new Pen(Color.Red, 2);
            SolidBrush brushN = new SolidBrush(Color.White);
            SolidBrush brushNR = new SolidBrush(Color.Red);

            // Name rectangles are rebuilt below from this paint's positions.
            rcLotNames.Clear();

            foreach (XmlNode xn in XDoc.Lots.ChildNodes)
            {
                if (xn is Lot lt)
                {
                    // Hidden lots, 求積地 lots when they are switched off, and lots without 対象地 when
                    // the view is limited to target land are skipped entirely.
                    if (lt.LotType == LotType.非表示
                        || (lt.LotType == LotType.求積地 && !(bool)SysAD.Info["求積地を表示する"])
                        || (lt.対象地 == null && (bool)SysAD.Info["対象地に絞る"]))
                    {
                        continue;
                    }

                    Point[] pts = CalcViewPointList(lt.StructurePointList, lt.IsClose);
                    if (pts.Length != 0)
                        g.DrawLines(pen_Line, pts);

                    foreach (XmlNode xn2 in lt.PointList)
                    {
                        if (xn2 is StructurePoint spt)
                        {
                            long lpt = spt.ID;
                            TargetObject.CPoint tpt = TargetObject.CPoint.Collection.GetPointByID(lpt);
                            Point ptWork = CalcPointXY(spt.PointXY);
                            String wtpt = spt.StructurePointName;
                            Point ptWorkN = ptWork;
                            // Point names are drawn one font size above the marker.
                            ptWorkN.Y -= (int)this.Font.Size;
                            // Markers are drawn only for points strictly inside the picture box
                            // and only when point symbols are switched on.
                            if (ptWork.X > 0 && ptWork.Y > 0
                                && ptWork.X < p1.Width && ptWork.Y < p1.Height
                                &&(bool)SysAD.Info["点記号を表示する"])
                            {
                                // With 選択筆に絞る on, markers appear only on the SelectedLand lot or
                                // on clicked lots; otherwise on all lots.
                                if (((bool)SysAD.Info["選択筆に絞る"] &&
                                    (lLotSelectID == lt.ID || lt.IsSelected)) ||
                                    !((bool)SysAD.Info["選択筆に絞る"]))
                                {
                                    Rectangle rc = new Rectangle(ptWork.X - 4, ptWork.Y - 4, 8, 8);
                                    // Photo state picks the fill: a full disc with ★, the left
                                    // half with 遠, or the right half with 近; GDI+ angles run
                                    // clockwise from the right, so 90..270 is the left half.
                                    switch (tpt.写真状態)
                                    {
                                        case TargetObject.CPoint.enum写真状態.無し:
                                            break;
                                        case TargetObject.CPoint.enum写真状態.全てあり:
                                            g.FillPie(Brushes.Cyan, rc, 0, 360);
                                            wtpt = wtpt + "★";
                                            break;
                                        case TargetObject.CPoint.enum写真状態.遠景あり:
                                            g.FillPie(Brushes.Cyan, rc, 90, 180);
                                            wtpt = wtpt + "遠";
                                            break;
                                        case TargetObject.CPoint.enum写真状態.近景あり:
                                            g.FillPie(Brushes.Cyan, rc, 270, 180);
                                            wtpt = wtpt + "近";
                                            break;
                                        default:
                                            break;
                                    }

                                    // Selected points get a red ring, all others a grey one.
                                    if (PointSelectList.Exists(p => p == spt.ID))
                                    { g.DrawArc(pen_Dot, rc, 0, 360); }
                                    else
                                    { g.DrawArc(pen_Rev, rc, 0, 360); }

                                    if ((bool)SysAD.Info["点名を表示する"])
                                    {
                                        if (PointSelectList.Exists(p => p == spt.ID))
                                            g.DrawString(wtpt, this.Font, brushNR, ptWorkN);
                                        else g.DrawString(wtpt, this.Font, brushN, ptWorkN);

                                    }

                                    if ((bool)SysAD.Info["写真方向表示"])
                                    {
                                        switch (tpt.写真状態)
                                        {
                                            case TargetObject.CPoint.enum写真状態.無し:
                                                break;
                                            default:
                                                // A direction of -1 or less means none is set, so no
                                                // arrow is drawn.
                                                if (tpt.写真方向 > -1)
                                                {
                                                    PointF
                                                        ptS = GetAnglePoint(spt.PointXY, tpt.写真方向 - 180, 0.2);
                                                    PointF
                                                        ptE = GetAnglePoint(spt.PointXY, tpt.写真方向 - 180, 0.1);

                                                    DrawPhotoArrow(g, ptS, ptE, tpt.写真方向, Color.Yellow);
                                                }
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Drawing the label also records its rectangle, padded by 4 px, which
                    // HitTestLotNameArea and the label drag rely on.
                    if ((bool)SysAD.Info["地番を表示する"])
                    {
                        if (!lt.NameLocation.IsEmpty)
                        {
                            ptDraw = CalcPointXY(lt.NameLocation);
                            g.DrawString(lt.LotName, this.Font, brushN, ptDraw);
                            SizeF sp = g.MeasureString(lt.LotName, this.Font);
                            rcLotNames.Add(new GRectangle(lt.ID, ptDraw.X - 4, ptDraw.Y - 4, sp.Width + 4, sp.Height + 4));
                        }
                    }
                    // 面積・地目・名前（権利者）を地番の下に１行ずつ
                    if (!lt.NameLocation.IsEmpty)
                    {
                        var land = lt.対象地;
                        ptDraw = CalcPointXY(lt.NameLocation);
                        // Each line is drawn only if its text is not empty, and Y is advanced
                        // before drawing, so the first line falls under the lot name and missing
                        // lines leave no gaps.
                        foreach (var s in new string[] {
                            (bool)SysAD.Info["面積を表示する"] && lt.IsClose == 1 ? string.Format("{0:F2}㎡", CalcArea(lt.StructurePointList)) : null,
                            (bool)SysAD.Info["地目を表示する"] ? land?.地目 : null,
                            (bool)SysAD.Info["名前を表示する"] && land != null ? string.Join(",", land.SelectNodes("RightsRelationalPersons/RightsHolderInfo").OfType<RightsHolderInfo>().Select(h => h.Person?.氏名)) : null })
                            if (!string.IsNullOrEmpty(s)) g.DrawString(s, this.Font, brushN, ptDraw.X, ptDraw.Y += this.Font.Height);
                    }
                }
            }
            pen_Line.Dispose();
            pen_Rev.Dispose();
            pen_Sel.Dispose();
            brushN.Dispose();
            brushNR.Dispose();

            // Neighbour lots are redrawn in green over the white outlines.
            if (LotAdjacentList.Count > 0)
            {
                SolidBrush brushA = new SolidBrush(Color.Green);
                Pen penA = new Pen(Color.Green, 1);

                foreach (XmlNode xn in XDoc.Lots.ChildNodes)
                {
                    if (xn is Lot l)
                    {
                        if (LotAdjacentList.Exists(p => p == l.ID))
                        {
                            Point[] pts = CalcViewPointList(l.StructurePointList, l.IsClose);
                            g.DrawLines(penA, pts);
                            ptDraw = CalcPointXY(l.NameLocation);
                            g.DrawString(l.LotName, this.Font, brushA, ptDraw);
                        }
                    }
                }
                penA.Dispose();
                brushA.Dispose();
            }

            // The SelectedLand lot is redrawn in cyan.
            if (lLotSelectID > 0)
            {
                foreach (XmlNode xn in XDoc.Lots.ChildNodes)
                {
                    if (xn is Lot l)
                    {
                        if (lLotSelectID == l.ID)
                        {
                            Point[] pts = CalcViewPointList(l.StructurePointList, l.IsClose);
                            SolidBrush brushAs = new SolidBrush(Color.Cyan);
                            Pen penAs = new Pen(Color.Cyan, 1);
                            g.DrawLines(penAs, pts);
                            ptDraw = CalcPointXY(l.NameLocation);
                            g.DrawString(l.LotName, this.Font, brushAs, ptDraw);
                            penAs.Dispose();
                            brushAs.Dispose();
                        }
                    }
                }
            }
            // Clicked lots are drawn last in red with a box around the name, so they stay visible
            // over the cyan and green layers.
            if (LotSelectList.Count > 0 || lLotSelectID > 0)
            {
                foreach (XmlNode xn in XDoc.Lots.ChildNodes)
                {
                    if (xn is Lot l)
                    {
                        if (l.IsSelected)
                        {
                            Point[] pts = CalcViewPointList(l.StructurePointList, l.IsClose);
                            SolidBrush brushL = new SolidBrush(Color.Red);
                            Pen penL = new Pen(Color.Red, 1);
                            g.DrawLines(penL, pts);
                            ptDraw = CalcPointXY(l.NameLocation);
                            g.DrawString(l.LotName, this.Font, brushL, ptDraw);
                            var s = g.MeasureString(l.LotName, this.Font);
                            g.DrawRectangle(penL, ptDraw.X - 4, ptDraw.Y - 4, s.Width + 4, s.Height + 4);
                            penL.Dispose();
                            brushL.Dispose();
                        }
                    }
                }
            }

        }


        /// <summary>
        /// Fills a triangular arrowhead with its tip at ptEnd, opening back toward ptStart; all
        /// coordinates are map units, converted to pixels only at the end.
        /// </summary>
        private void DrawPhotoArrow(Graphics g, PointF ptStart, PointF ptEnd, double dlAngle, Color DrawColor)
        {
            double x = 0;
            double y = 0;
            double yy = 0;

            // Arrowhead length and width grow with magnification until the length reaches 0.9,
            // after which they stay at 0.9 and 0.4.
            double PhoDist = 0.1 * ViewParams.Mag;
            double PhoDist2 = 0.05 * ViewParams.Mag;

            if (PhoDist > 0.9)
            {
                PhoDist = 0.9;
                PhoDist2 = 0.4;
            }

            PointF ptPhotoStart = ptStart;
            PointF ptPhotoEnd = ptEnd;

            PointF[] ptphoAdd = new PointF[3]; ;

            Point[] XYs;

            // x is the distance from the tip to each base corner and yy the half-angle at the tip.
            // Example: Mag 5 gives length 0.5, width 0.25, x about 0.515 and yy about 14 degrees.
            x = Math.Sqrt(Math.Pow(PhoDist, 2) + Math.Pow(PhoDist2, 2) / 4);
            // Direction from the tip back to the tail; the base corners lie at that direction plus
            // and minus yy.
            y = Math.Atan2(ptPhotoStart.Y - ptPhotoEnd.Y, ptPhotoStart.X - ptPhotoEnd.X);
            yy = Math.Atan2(PhoDist2 / 2, PhoDist);
            ptphoAdd[0].X = ptPhotoEnd.X;
            ptphoAdd[0].Y = ptPhotoEnd.Y;
            ptphoAdd[1].X = (float)((ptPhotoEnd.X) + x * Math.Cos(y + yy));
            ptphoAdd[1].Y = (float)((ptPhotoEnd.Y) + x * Math.Sin(y + yy));
            ptphoAdd[2].X = (float)((ptPhotoEnd.X) + x * Math.Cos(y - yy));
            ptphoAdd[2].Y = (float)((ptPhotoEnd.Y) + x * Math.Sin(y - yy));

            // Passed as open because FillPolygon closes the shape itself.
            XYs = CalcViewPointList(ptphoAdd, 0);

            SolidBrush brushA = new SolidBrush(DrawColor);

            g.FillPolygon(brushA, XYs, FillMode.Winding);
        }

        /// <summary>
        /// Returns the point Len map units from ptF at Deg degrees, measured from the X axis toward
        /// Y as in GetAngleXY.
        /// </summary>
        public PointF GetAnglePoint(PointF ptF, double Deg, double Len)
        {
            PointF retpoint = new PointF();
            // Math.Atan(1) * 4 is pi, used to convert degrees to radians.
            double tt = Math.Atan(1) * 4;
            double d1 = Deg * (tt / 180);

            retpoint.X = (float)(ptF.X + (Len * Math.Cos(d1)));
            retpoint.Y = (float)(ptF.Y + (Len * Math.Sin(d1)));
            return retpoint;
        }

        /// <summary>
        /// Straight-line distance in map units.
        /// </summary>
        public double GetDistanceXY(PointF pt1, PointF pt2)
        {
            double retDouble;

            retDouble = Math.Sqrt(((pt1.X - pt2.X) * (pt1.X - pt2.X)) + ((pt1.Y - pt2.Y) * (pt1.Y - pt2.Y)));
            return retDouble;
        }

        /// <summary>
        /// Angle in radians from pt1 to pt2, in the range 0 to just under 2π, measured from the X
        /// axis toward Y; returns -1 when the two points coincide.
        /// </summary>
        public double GetAngleXY(PointF pt1, PointF pt2)
        {
            double dlx, dly;
            double dlPai = Math.Atan(1) * 4;
            dlx = (double)pt2.X - (double)pt1.X;
            dly = (double)pt2.Y - (double)pt1.Y;
            // Axis-aligned cases are handled apart from the quadrant formulas, which divide by
            // dlx.
            if (dlx == 0)
            {
                if (dly == 0) return -1;
                if (dly > 0)
                {
                    return Math.Atan(1) * 2;
                }
                else if (dly < 0)
                {
                    return Math.Atan(1) * 6;
                }
            }
            else if (dly == 0)
            {
                if (dlx == 0) return -1;
                if (dlx > 0)
                {
                    return 0;
                }
                else if (dlx < 0)
                {
                    return Math.Atan(1) * 4;
                }
            }
            else
            {
                // Example: dlx 1 and dly 1 give π/4; dlx -1 and dly 1 give 3π/4.
                if (dlx > 0 && dly > 0)
                {
                    return Math.Atan(dly / dlx);
                }
                else if (dlx < 0 && dly > 0)
                {
                    return dlPai - Math.Atan(dly / (-dlx));
                }
                else if (dlx < 0 && dly < 0)
                {
                    return dlPai + Math.Atan(dly / dlx);
                }
                else if (dlx > 0 && dly < 0)
                {
                    return (dlPai * 2) - Math.Atan(-dly / dlx);
                }

            }


            return -1;
        }

        /// <summary>
        /// Converts GetAngleXY to degrees, keeping -1 for coincident points; an angle of exactly 0
        /// stays 0.
        /// </summary>
        public double GetAngleBetweenXY(PointF pt1, PointF pt2)
        {
            double dlPai = Math.Atan(1) * 4;
            double dlAngle = 0;

            dlAngle = GetAngleXY(pt1, pt2);
            if (dlAngle == -1) return -1;
            if (dlAngle < 0) dlAngle = dlPai * 2 + dlAngle;
            if (dlAngle > 0) dlAngle = (180 / dlPai) * dlAngle;
            return dlAngle;
        }

        /// <summary>
        /// Returns the stored label position of the first lot with the ID, or an empty point when
        /// the lot is not found.
        /// </summary>
        public PointF GetLotIDToNameLocation(long LotID)
        {
            PointF retPoint = new PointF();
            foreach (XmlNode xn in XDoc.Lots.ChildNodes)
            {
                if (xn is Lot l)
                {
                    if (l.ID == LotID)
                    {
                        retPoint = l.NameLocation;
                        break;
                    }
                }
            }
            return retPoint;
        }

        /// <summary>
        /// Converts map points to pixels; with nClose 1 the first point is appended again so
        /// DrawLines closes the outline, which requires a non-empty array.
        /// </summary>
        public Point[] CalcViewPointList(PointF[] PointFs, int nClose)
        {
            List<Point> ptVs = new List<Point>();
            foreach (PointF ptF in PointFs)
            {
                Point ptWork = CalcPointXY(ptF);
                ptVs.Add(ptWork);
            }
            if (nClose == 1)
            {
                Point ptTemp = CalcPointXY(PointFs[0]);
                ptVs.Add(ptTemp);
            }

            return ptVs.ToArray();
        }

        /// <summary>
        /// Area centroid of a polygon: each edge contributes a triangle part (S2) and a strip part
        /// (S2xx) with their centroids, and the summed moments are divided by the summed signed
        /// area.
        /// </summary>
        public PointF CalcGravityXY(PointF[] PointFs)
        {

            PointF ptG = new PointF(0, 0);

            int i = 0;
            int j = 0;
            int n = 0;

            double Pxg = 0;
            double Pyg = 0;
            double S = 0;
            double Sx = 0;
            double Sy = 0;
            double S2 = 0;
            double S2x = 0;
            double S2y = 0;
            double S2xx = 0;
            double S2yy = 0;
            double S2xx2 = 0;
            double S2yy2 = 0;
            double S2xx3 = 0;
            double S2yy3 = 0;


            n = PointFs.Count();
            for (i = 0; i < n; i++)
            {
                // Wrapping j to 0 treats the last vertex as joined to the first, so the polygon
                // need not repeat its start point.
                j = (i + 1) % n;
                Sx = PointFs[j].Y - PointFs[i].Y;
                Sy = PointFs[j].X - PointFs[i].X;
                S2 = Sy * Sx / 2;
                S2xx = Sy * PointFs[i].Y;
                S2yy = Sx * PointFs[i].X;
                S2xx2 = PointFs[j].X - Sy / 3;
                S2yy2 = PointFs[j].Y - Sx / 3;
                S2xx3 = PointFs[j].X - Sy / 2;
                S2yy3 = PointFs[j].Y - Sx / 2;
                Pxg = Pxg + S2 * S2xx2 + S2xx * S2xx3;
                Pyg = Pyg + S2 * S2yy2 + S2yy * S2yy3;
                S = S + S2 + S2xx;
            }

            Pxg = Pxg / S;
            // Dividing by -S gives the second coordinate the same sign as the first despite the
            // opposite orientation of its moment.
            Pyg = Pyg / (-S);

            ptG.X = (float)Pxg;
            ptG.Y = (float)Pyg;
            return ptG;
        }

        /// <summary>
        /// 座標法による面積（㎡）
        /// </summary>
        public double CalcArea(PointF[] PointFs)
        {
            // Shoelace formula over the closed ring. Example: the square (0,0), (0,10), (10,10),
            // (10,0) gives |S| = 200 and an area of 100.
            double S = 0;
            for (int i = 0; i < PointFs.Length; i++)
                S += (double)PointFs[i].X * PointFs[(i + 1) % PointFs.Length].Y - (double)PointFs[(i + 1) % PointFs.Length].X * PointFs[i].Y;
            return Math.Abs(S) / 2;
        }

        /// <summary>
        /// Point-in-polygon test by winding number: counts signed crossings of polygon edges on the
        /// side of the test point with larger X, and reports inside when the count is not zero.
        /// </summary>
        public bool CheckPointFsToXY(float fx, float fy, PointF[] PointFs)
        {
            int i = 0;
            int ncross = 0;
            PointF[] pt = PointFs;
            int max = pt.Length;
            PointF t0;
            PointF t1;
            PointF w;
            bool seg0;
            bool seg1;
            // An empty polygon contains nothing.
            if (max == 0) return false;

            //始点
            t0 = pt[0];
            // seg flags whether the vertex has X at or beyond the test point; lseg flags whether
            // its Y is at or above it.
            seg0 = fx <= t0.X;
            bool lseg0 = fy <= t0.Y;
            for (i = 1; i < max + 1; i++)
            {
                t1 = pt[i % max];
                seg1 = fx <= t1.X;
                bool lseg1 = fy <= t1.Y;

                // Only edges whose ends lie on opposite sides of the test Y can cross the ray.
                if (lseg0 != lseg1)
                {
                    if (seg0 == seg1)
                    {
                        // Both ends beyond the test point means the crossing is certain; the sign
                        // follows the edge direction in Y.
                        if (seg0 == true)
                        {
                            ncross += lseg0 == true ? -1 : 1;
                        }
                    }
                    else
                    {
                        // Ends on both sides of the test X need the exact X where the edge meets
                        // the test Y.
                        if (fx <= t0.X + (t1.X - t0.X) * (fy - t0.Y) / (t1.Y - t0.Y))
                        {
                            ncross += lseg0 == true ? -1 : 1;
                        }
                    }
                }
                t0 = t1;
                seg0 = seg1;
                lseg0 = lseg1;
            }
            if (ncross != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Map to pixel: map Y grows to the right and map X grows upward. Example: GOX 1000, GOY
        /// 500, Mag 2 turns map (990, 510) into pixel (20, 20).
        /// </summary>
        public Point CalcPointXY(PointF ptXY)
        {
            Point retPointXY = new Point(0, 0);
            retPointXY.X = (int)(-(ViewParams.GOY - ptXY.Y) * ViewParams.Mag);
            retPointXY.Y = (int)(-(ptXY.X - ViewParams.GOX) * ViewParams.Mag);
            return retPointXY;
        }

        /// <summary>
        /// Inverse of CalcPointXY: pixel row gives map X down from GOX and pixel column gives map Y
        /// right from GOY. Example: pixel (20, 20) gives back (990, 510).
        /// </summary>
        public PointF DotToMapPosition(long x, long y)
        {
            PointF ptMap = new PointF(0, 0);
            ptMap.X = (float)(-(-ViewParams.GOX + (y / ViewParams.Mag)));
            ptMap.Y = (float)((x / ViewParams.Mag) + ViewParams.GOY);
            return ptMap;
        }

        /// <summary>
        /// Returns the neighbouring entry of a fixed scale table, the next larger when bSmall is
        /// true and the next smaller otherwise, or 0 past either end.
        /// </summary>
        public long GetZoomScale(bool bSmall)
        {

            long[] lScales = new long[]{
                200000,150000,125000,100000,
                75000,50000,25000,10000,
                9000,8000,7000,6000,5000,4000,3000,2000,1000,
                900,800,700,600,500,400,300,200,100,50,30,20,10,5,1};

            // Example for ViewScale 1000: zooming out finds 1000 and returns 2000, and zooming in
            // finds 1000 and returns 900.
            if (bSmall)
                for (long ti = 1; ti < 32; ti++)
                {
                    if (lScales[ti] <= ViewParams.ViewScale + 1)
                    {
                        return lScales[ti - 1];
                    }
                }
            else
                for (long ti = 0; ti < 31; ti++)
                {
                    if (lScales[ti] < ViewParams.ViewScale + 1)
                    {
                        return lScales[ti + 1];
                    }
                }
            return 0;
        }

        /// <summary>
        /// Sets the origin so the map point (x, y) lands in the middle of the picture box. Example:
        /// an 800 x 600 box at Mag 2 puts GOX at x + 150 and GOY at y - 200.
        /// </summary>
        public void SetViewCenter(float x, float y)
        {
            double xh = (p1.Height / 2d / ViewParams.Mag);
            double nowX = x + xh;
            double xw = (p1.Width / 2d) / ViewParams.Mag;
            double nowY = y - xw;
            ViewParams.SetOrigin(nowX, nowY);
            fCenterX = (float)nowX;
            fCenterY = (float)nowY;
        }
        /// <summary>
        /// Refits the view to the SelectedLand lot, if any, starting from its label position.
        /// </summary>
        public void CurrentLandIDViewCenter()
        {
            if (lLotSelectID > 0)
            {
                PointF pf = GetLotIDToNameLocation(lLotSelectID);
                SetViewLotAutoScale(pf.X, pf.Y, lLotSelectID);
            }
        }
        /// <summary>
        /// Centres on (x, y) and raises the scale from 10 in steps of 10 until every structure
        /// point of the lot lies inside the visible area or the scale reaches 50000.
        /// </summary>
        public void SetViewLotAutoScale(float x, float y, long LotID)
        {
            // Needs a set-up view: a zero magnification or no recorded width ends the call without
            // changes.
            if (ViewParams.Mag == 0) return;
            if (nViewWidth == 0) return;

            long lSc = 10;
            bool bOutMap = true;
            ViewParams.SetScale(lSc);
            SetViewCenter(x, y);
            foreach (XmlNode xn in XDoc.Lots.ChildNodes)
            {
                if (xn is Lot l)
                {
                    if (l.ID == LotID)
                    {
                        PointF[] pfs = new PointF[4];
                        do
                        {
                            bOutMap = false;

                            // Visible area recomputed in map coordinates from the box corners
                            // after each scale step.
                            pfs[0] = DotToMapPosition(0, 0);
                            pfs[1] = DotToMapPosition(p1.Width, 0);
                            pfs[2] = DotToMapPosition(p1.Width, p1.Height);
                            pfs[3] = DotToMapPosition(0, p1.Height);
                            

                            foreach (PointF pt in l.StructurePointList)
                            {
                                
                                if (!CheckPointFsToXY(pt.X, pt.Y, pfs))
                                {
                                    bOutMap = true;
                                    break;
                                }
                                
                            }
                            
                            if (bOutMap)
                            {
                                if (lSc < 50000)
                                {
                                    lSc = lSc + 10;
                                    ViewParams.SetScale(lSc);
                                    SetViewCenter(x, y);
                                }
                                else
                                    break;
                            }

                        } while (bOutMap);
                        break;
                    }
                }
            }
        }
        public void SetViewCalcOrigin(long LotID)
        {
            // Finds the extent of the given lot, or of all lots when LotID is 0, and centres the
            // view on it; also gives each lot without a label position a default one.
            double dlMinX = 0;
            double dlMinY = 0;
            double dlMaxX = 0;
            double dlMaxY = 0;

            foreach (XmlNode xn in SysAD.Document.Lots.ChildNodes)
            {
                if (xn is Lot l)
                {
                    PointF pt = new PointF(0, 0);
                    PointF pt2 = new PointF(0, 0);
                    // A value of 0 marks an extent as unset, so a coordinate of exactly 0 is
                    // treated as not yet seen.
                    if (l.ID == LotID || LotID == 0)
                    {
                        PointF[] pts = l.StructurePointList;
                        foreach (PointF p in pts)
                        {
                            // As written, dlMaxY and dlMaxX track the largest and smallest X, and
                            // dlMinY and dlMinX the smallest and largest Y.
                            if (dlMaxY == 0 || dlMaxY < p.X) dlMaxY = p.X;
                            if (dlMinY == 0 || dlMinY > p.Y) dlMinY = p.Y;
                            if (dlMaxX == 0 || dlMaxX > p.X) dlMaxX = p.X;
                            if (dlMinX == 0 || dlMinX < p.Y) dlMinX = p.Y;

                            if (pt.X == 0 || pt.X < p.X) pt.X = p.X;
                            if (pt.Y == 0 || pt.Y > p.Y) pt.Y = p.Y;
                            if (pt2.X == 0 || pt2.X > p.X) pt2.X = p.X;
                            if (pt2.Y == 0 || pt2.Y < p.Y) pt2.Y = p.Y;
                        }
                        // A label at (0, 0) is treated as unset and placed at the middle of the
                        // lot's extent, or at its centroid when that middle lies outside the
                        // outline.
                        if (l.NameLocation.X == 0 && l.NameLocation.Y == 0)
                        {
                            l.NameLocation = new PointF((pt.X + pt2.X) / 2, (pt.Y + pt2.Y) / 2);
                            if (!CheckPointFsToXY(l.NameLocation.X, l.NameLocation.Y, pts))
                            {
                                l.NameLocation = CalcGravityXY(pts);
                            }
                        }

                    }
                }
            }

            // The centre of the extent becomes the origin first and seeds the pan and centre
            // fields.
            ViewParams.SetOrigin((dlMaxY + dlMaxX) / 2, (dlMinY + dlMinX) / 2);
            fMouseX = (float)ViewParams.GOX;
            fMouseY = (float)ViewParams.GOY;
            fCenterX = (float)ViewParams.GOX;
            fCenterY = (float)ViewParams.GOY;
            // Recording the box size here is what lets P1_Resize and SetViewLotAutoScale run
            // later.
            nViewWidth = p1.Width;
            nViewHeight = p1.Height;

            ViewParams.SetScale(ViewParams.ViewScale);
            // The scale is reapplied unchanged, then the view is centred so the middle of the
            // extent is in the middle of the box.
            SetViewCenter((float)((dlMaxY + dlMaxX) / 2), (float)((dlMinY + dlMinX) / 2));   // 全体の中央を画面の中央に
        }
    }
}
