/*
 * Builds the main window from side tools, the lot list slider, the land and person grids, the view
 * pages and the ribbon tabs, and binds the Save and Undo buttons to SysAD.Info flags.
 * InitDocumentSetting must run after a site is opened: it binds both grids to the current
 * document's tables and hooks the tables' row events. The window also filters application
 * messages. Mouse moves drag the waiting photo preview beside the cursor, and wheel turns over
 * SimaBox are raised as SimaMouseWheel. On closing, the window disposes the tool strip hosted
 * controls of itself, of the view pages and of the sub pages.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MinoLia.Foundation.Forms;
using SiteSurveyReportMaker.Pages.Files;
using SiteSurveyReportMaker.Pages.LandRegister;
using SiteSurveyReportMaker.Pages.Photo;
using SiteSurveyReportMaker.ReportDocument;
using SiteSurveyReportMaker.SideTools;
using SiteSurveyReportMaker.Sima;

namespace SiteSurveyReportMaker
{
    /// <summary>
    /// メインウィンドウ
    /// </summary>
    [ComVisible(true)]
    public class MainForm : MinoLia.Windows.WindowBase, IMainForm, IMessageFilter
    {
        protected LandTwinGridContainer _landContainer;
        protected PersonTwinGridContainer _personContainer;
        protected LandList _landList;
        protected PersonList _personList;
        protected Photo _selectedPicture;
        protected PictureBox _simaBox;

        /// <summary>
        /// 配置待ちの写真（SelectedPicture）をカーソルの横に表示する
        /// </summary>
        public PictureBox SelectedPictureBox;

        /// <summary>
        /// SelectedPictureBoxの大きさの係数
        /// </summary>
        public int SelectedPictureBoxScale = 10;

        /// <summary>
        /// SIMA表示の上で回されたマウスホイール（SimaBoxのクライアント座標）
        /// </summary>
        public event MouseEventHandler SimaMouseWheel;

        public MainForm() : base()
        {
            // This is set before anything else in the constructor, so SysAD.MainForm already
            // points here while the pages and ribbons below are built.
            SysAD.MainForm = this;
            FormBorderStyle = FormBorderStyle.None;
            Size = new Size(1280, 800);
            Title = "現地調査書作成";

            // The box stays hidden until SelectedPicture is set; Zoom fits the 160x120 copy into
            // whatever size PreFilterMessage gives the box.
            SelectedPictureBox = new PictureBox() { Visible = false, BorderStyle = BorderStyle.FixedSingle, SizeMode = PictureBoxSizeMode.Zoom };
            Controls.Add(SelectedPictureBox);

            // サイドツール
            SysAD.SideToolTab = new TabControlEX("SideTools", true);
            SysAD.SideToolTab.AddSideTool(new SideToolPhotoView(new SideToolFolderTools()));
            SysAD.SideToolTab.AddSideTool(new SideToolPropery());
            SysAD.SideToolTab.AddSideTool(new SideToolRightsRelation());
            BaseSplitter.Panel2Contents = SysAD.SideToolTab;

            // 筆一覧のサイドスライダー
            SysAD.Info.SideTabControl = new SideTabControl();
            SysAD.Info.SideTabControl.Add(SysAD.Info.LotListContainer, "筆一覧");
            BaseSplitter.Panel1RightSideContents = SysAD.Info.SideTabControl;

            // 土地一覧と関係者一覧
            _landContainer = new LandTwinGridContainer() { GridView = _landList = new LandList() };
            // Each grid is also kept in a field, so InitDocumentSetting and the Undo button can
            // reach it without going through its container.
            _personContainer = new PersonTwinGridContainer() { GridView = _personList = new PersonList() };
            var listSplitter = new SplitContainer() { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            listSplitter.Panel1.Controls.Add(_landContainer);
            listSplitter.Panel2.Controls.Add(_personContainer);
            MainSplitter.Panel1.Controls.Add(listSplitter);

            // ビューページ（リボンより先に作る）
            SysAD.Pages["PageFiles"] = new PageFiles();
            SysAD.Pages["PageEdit"] = new PageEdit();

            // リボン（RibbonFileを先頭に）
            RibbonCtrl.TabPages.AddRange(new TabPage[] {
                new RibbonFile(),
                new RibbonLandRegister(),
                new RibbonReport(),
                new Ribbon立会証明書() { Name = "立会証明書" },
                new RibbonPhoto(),
                new RibbonSIMA()
            });

            // Does nothing while no document is open.
            SaveBtn.Click += (s, e) => SysAD.Document?.SaveDocument();
            UndoBtn.Click += (s, e) => { _landList.EndRowEdit(); _personList.EndRowEdit(); SysAD.Document?.Undo(); };   // 入力中の値は確定して戻す（入力中の行が消えると Mono は落ちる）
            SaveBtn.DataBindings.Add("Enabled", SysAD.Info, "DocumentIsChanged");
            UndoBtn.DataBindings.Add("Enabled", SysAD.Info, "DocumentHasHistory");

            // The ribbon is refitted whenever its body changes size, as well as when the window
            // does.
            RibbonCtrl.Body.SizeChanged += (s, e) => FitRibbon();
            // Removed again in DisposeOnClose.
            Application.AddMessageFilter(this);
        }

        public string Title
        {
            get { return Text; }
            set
            {
                Text = value;
                ((Form)this).Text = value;
            }
        }

        /// <summary>
        /// 現場を開いた後の設定
        /// </summary>
        public void InitDocumentSetting()
        {
            CDocument doc = SysAD.Document;
            // The title is the site name, a dash, then the document directory as returned by
            // Combine.
            Title = string.Format("{0} - {1}", doc.Information.名称, SysAD.Info.DocumentDirectory.Combine(new string[] { "" }));

            // 列は最初の一度だけ作る（作り直すと外した自動補完列のイベントが残り、次の現場で落ちる）
            if (_landList.Columns.Count == 0) SysAD.Info.DataDesigns.GetTableDesign("土地一覧").SetDataGridView(_landList);
            // 土地の表は LoadSiteDocument の最後（SetTableData）で埋まるので、埋まってから結び付ける
            //（Mono の DataGridView は結び付けた後に足された行で空の新規行を作ってしまう）
            BeginInvoke((Action)(() =>
            {
                // 一覧は自分の DataView で（既定の DataView には実地調査書の土地の選択が結び付いていて、Mono ではその選択より上の行が消えると
                // そこで例外になり、同じ DataView の一覧には行が消えたことが届かない）
                _landList.DataSource = new BindingSource(new System.Data.DataView(doc.Lands.Table), null);
                doc.Lands.Table.RowChanged += doc.Lands.OnRowChanged;
                doc.Lands.Table.RowDeleting += doc.Lands.OnRowDeleting;
                doc.Lands.Table.TableNewRow += doc.Lands.OnTableNewRow;
                doc.Lands.Table.TableNewRow += (s, e) => e.Row["ID"] = Guid.NewGuid();   // Mono では NewRowNeeded が来ないので新規行のIDをここで振る
                _landContainer.SetColumnVisible();
            }));

            if (_personList.Columns.Count == 0) SysAD.Info.DataDesigns.GetTableDesign("関係者一覧").SetDataGridView(_personList);
            // Unlike the land list, the person list uses the table's DefaultView and is bound
            // straight away.
            _personList.DataSource = new BindingSource(doc.Persons.Table.DefaultView, null);
            doc.Persons.Table.RowChanged += doc.Persons.OnRowChanged;
            doc.Persons.Table.RowDeleting += doc.Persons.OnRowDeleting;
            doc.Persons.Table.TableNewRow += doc.Persons.OnTableNewRow;
            // Compute returns DBNull on an empty table, which "as int?" turns into null and then
            // 0, so the first person gets No 1. With Nos 1, 2 and 5 the next is 6.
            doc.Persons.Table.TableNewRow += (s, e) => { e.Row["ID"] = Guid.NewGuid(); e.Row["No"] = (doc.Persons.Table.Compute("Max(No)", "") as int? ?? 0) + 1; };   // 一番大きい No の次（削除の後でも重ならない）

            BaseSplitter.Panel2Collapsed = false;
            // For example, a splitter 1280 pixels wide puts the divider at 960.
            BaseSplitter.SplitterDistance = BaseSplitter.Width - 320;  // サイドツールの幅
            MainSplitter.Panel1Collapsed = false;
        }

        /// <summary>
        /// リボンの選択に合わせて関連するサイドツールを開く
        /// </summary>
        protected override void SelectViewPage(object sender, MinoLia.CustomControl.ToolStripRibbonControl.SelectViewPageEventArgs e)
        {
            // The base handling runs first, then the current ribbon is published to SysAD.Info. A
            // ribbon with a null or empty RelationPage leaves the side tool tab as it is.
            base.SelectViewPage(sender, e);
            SysAD.Info.SelectedRibbon = RibbonCtrl.SelectedRibbon;
            if (!string.IsNullOrEmpty(RibbonCtrl.SelectedRibbon?.RelationPage))
                SysAD.SideToolTab.SelectedKey = RibbonCtrl.SelectedRibbon.RelationPage;
        }

        /// <summary>
        /// 配置待ちの写真。設定するとSelectedPictureBoxに表示し、nullで消す
        /// </summary>
        public Photo SelectedPicture
        {
            get { return _selectedPicture; }
            set
            {
                _selectedPicture = value;
                // The previous preview is disposed before it is replaced, so each change frees the
                // old bitmap.
                SelectedPictureBox.Image?.Dispose();
                SelectedPictureBox.Image = null;
                if (value != null && System.IO.File.Exists(value.OriginalPath))
                {
                    // Copying into a new 160x120 Bitmap and disposing the loaded image releases
                    // the file, which Image.FromFile keeps locked while that image lives.
                    using (Image img = Image.FromFile(value.OriginalPath))
                        SelectedPictureBox.Image = new Bitmap(img, 160, 120);
                }
                // A photo whose file is missing still shows the box, only empty.
                SelectedPictureBox.Visible = value != null;
                if (SelectedPictureBox.Visible) SelectedPictureBox.BringToFront();
            }
        }

        public PictureBox SimaBox
        {
            get { return _simaBox; }
            set { _simaBox = value; }
        }

        /// <summary>
        /// Runs for every message of the application thread; returning true swallows the message,
        /// and false passes it on.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            const int WM_MOUSEMOVE = 0x0200;
            const int WM_MOUSEWHEEL = 0x020A;
            switch (m.Msg)
            {
                case WM_MOUSEMOVE:
                    if (SelectedPictureBox.Visible)
                    {
                        // The size comes from SelectedPictureBoxScale at a 4:3 ratio; the default
                        // of 10 gives 80x60.
                        SelectedPictureBox.Size = new Size(SelectedPictureBoxScale * 8, SelectedPictureBoxScale * 6);
                        // The box sits 16 pixels right of and below the cursor, in this form's
                        // client coordinates.
                        SelectedPictureBox.Location = PointToClient(Cursor.Position) + new Size(16, 16);
                    }
                    break;
                case WM_MOUSEWHEEL:
                    // Acts only when SimaBox is set and visible and SimaMouseWheel has a handler.
                    if (_simaBox != null && _simaBox.Visible && SimaMouseWheel != null)
                    {
                        Point pt = _simaBox.PointToClient(Cursor.Position);
                        // The cursor position, not the message's target window, decides whether
                        // the wheel belongs to SimaBox.
                        if (_simaBox.ClientRectangle.Contains(pt))
                        {
                            // The high word of WParam is the signed wheel delta: one notch forward
                            // gives 120, and one back gives -120.
                            int delta = (short)((long)m.WParam >> 16);
                            SimaMouseWheel(_simaBox, new MouseEventArgs(MouseButtons.None, 0, pt.X, pt.Y, delta));
                            // Swallowed so the control that would have received the wheel message
                            // does not act on it too.
                            return true;
                        }
                    }
                    break;
            }
            return false;
        }

        // Mono はツールストリップに載せたリボンの大きさを変えないので、ウィンドウの幅とリボンの高さに合わせる
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            FitRibbon();
        }

        protected void FitRibbon()
        {
            if (RibbonCtrl == null) return;
            RibbonCtrl.AutoSize = false;
            // The body is 16 pixels narrower than the client area, and the tool strip is 4 pixels
            // taller than the body.
            RibbonCtrl.Body.Width = ClientSize.Width - 16;
            RibbonCtrl.Size = RibbonCtrl.Body.Size;
            toolStripMain.AutoSize = false;
            toolStripMain.Size = new Size(ClientSize.Width, RibbonCtrl.Body.Height + 4);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            DisposeOnClose();
            base.OnFormClosed(e);
        }

        // Mono の Application.Exit は FormClosing だけを起こし FormClosed を起こさないので、ここでも後始末をする
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Runs only for an exit call that was not cancelled; an ordinary close leaves the
            // cleanup to OnFormClosed.
            if (!e.Cancel && e.CloseReason == CloseReason.ApplicationExitCall) DisposeOnClose();
        }

        // 表示していないビューページとサブページはコントロールの木から外れているので、それぞれ破棄する
        protected void DisposeOnClose()
        {
            Application.RemoveMessageFilter(this);
            DisposeHostedControls(this);
            // The window's own tree, each view page and each sub page are walked one after
            // another.
            foreach (Control page in SysAD.Pages.Values) DisposeHostedControls(page);
            foreach (Control page in SysAD.Info.SubPages.Values) DisposeHostedControls(page);
        }

        // Mono はツールストリップに載せたコントロールを破棄せず、終了時のファイナライザで落ちるので、閉じるときに破棄する
        protected static void DisposeHostedControls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                if (c is ToolStrip ts) DisposeHostedItems(ts.Items);
                // Recurses into every child, ToolStrips included, so strips nested at any depth
                // are reached.
                DisposeHostedControls(c);
            }
        }

        protected static void DisposeHostedItems(ToolStripItemCollection items)
        {
            // Copied to an array first, because disposing a ToolStripItem removes it from its
            // owner's collection while the loop runs.
            foreach (ToolStripItem item in items.Cast<ToolStripItem>().ToArray())
            {
                // Drop-down items are searched first; only ToolStripControlHost items, which wrap
                // a control, are disposed.
                if (item is ToolStripDropDownItem dd) DisposeHostedItems(dd.DropDownItems);
                if (item is ToolStripControlHost) item.Dispose();
            }
        }
    }
}
