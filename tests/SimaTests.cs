/*
 * Exercises SIMA import and export, the ribbon display settings and the lot list, using a
 * Shift_JIS sample that defines six points and three lots. NewSite creates a site with the given
 * 地番 lands and writes the file. OpenSima issues the open command while Dialogs answers each modal
 * in turn: first the undo-history confirmation when history exists, then the file dialog.
 * Assertions read the document through Doc and LotByName, and the lot tree through SysAD.Info,
 * once each command has run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using SiteSurveyReportMaker.ReportDocument;
using MinoLia.CustomControl.Ribbon;
using SiteSurveyReportMaker.Sima;
using Xunit;

namespace SiteSurveyReportMaker.Tests
{
    /// <summary>
    /// SIMA：読込、表示の設定、出力、筆一覧に追加、筆リストの一括設定
    /// </summary>
    public class SimaTests
    {
        // model.md §0.5 の見本（100-1A は 100-1 の求積地）
        const string Sample =
            "G00,01,サンプル現場,\r\nZ00,座標ﾃﾞｰﾀ,\r\nA00,\r\n" +
            "A01,1,K1,-35000.000,12000.000,0.000,\r\nA01,2,K2,-35000.000,12020.000,0.000,\r\n" +
            "A01,3,K3,-35015.000,12020.000,0.000,\r\nA01,4,K4,-35015.000,12000.000,0.000,\r\n" +
            "A01,5,K5,-35000.000,12040.000,0.000,\r\nA01,6,K6,-35015.000,12040.000,0.000,\r\n" +
            "A99,\r\nZ00,区画ﾃﾞｰﾀ,\r\n" +
            "D00,1,100-1,1,\r\nB01,1,K1,\r\nB01,2,K2,\r\nB01,3,K3,\r\nB01,4,K4,\r\nD99,\r\n" +
            "D00,2,100-2,1,\r\nB01,2,K2,\r\nB01,5,K5,\r\nB01,6,K6,\r\nB01,3,K3,\r\nD99,\r\n" +
            "D00,3,100-1A,1,\r\nB01,1,K1,\r\nB01,2,K2,\r\nB01,3,K3,\r\nD99,\r\n";

        static CDocument Doc => SysAD.Document;
        /// <summary>
        /// The cast throws if the SIMA tab is not a RibbonSIMA, so a wrongly registered tab fails
        /// at first use.
        /// </summary>
        static RibbonSIMA Ribbon => (RibbonSIMA)SysAD.MainRibbon.TabPages["SIMA"];
        /// <summary>
        /// Reaches the SIMA drawing control through the PageEdit sub-pages; several tests then find
        /// its PictureBox with All.
        /// </summary>
        static SIMAControl View => ((SubPageSIMA)((PageEdit)SysAD.Pages.GetPage("PageEdit")).SubPages["SIMA"]).SimaCtrl;
        /// <summary>
        /// Single throws when no lot, or more than one lot, carries the name.
        /// </summary>
        static Lot LotByName(string name) => Doc.Lots.ChildNodes.OfType<Lot>().Single(l => l.LotName == name);

        static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

        /// <summary>
        /// 開いたモーダルを順に steps で処理する（足りない分は OK で閉じる）。開いた数を opened に数える
        /// </summary>
        static IDisposable Dialogs(List<string> opened, params Action<Form>[] steps)
        {
            // The step index is shared across ticks, so steps are applied one per opened modal, in
            // the order the modals appear, whatever dialog each one is.
            int n = 0;
            return App.Run(() =>
            {
                var timer = new Timer() { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    // The open-form list is copied with ToArray because closing a form inside the
                    // loop changes Application.OpenForms.
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                        if (f != App.Form && f.Visible && f.Modal)
                        {
                            // Each handled modal is recorded by its caption; nothing is recorded
                            // when opened is null.
                            opened?.Add(f.Text);
                            // Once the steps run out, any further modal is closed with OK, so an
                            // extra dialog does not stall the test.
                            if (n < steps.Length) steps[n++](f);
                            else { f.DialogResult = DialogResult.OK; f.Close(); }
                        }
                };
                timer.Start();
                return (IDisposable)timer;
            });
        }
        // ファイルダイアログにパスを入れて決定する
        static Action<Form> FileName(string path) => f =>
        {
            // Targets the first editable combo box, the path field of the file dialog, then
            // presses the form's AcceptButton; the cast fails if AcceptButton is not a Button.
            All(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            ((Button)f.AcceptButton).PerformClick();
        };
        // 入力ダイアログに文字を入れて OK
        static Action<Form> Input(string text) => f =>
        {
            // Types into the first TextBox found anywhere in the dialog.
            All(f).OfType<TextBox>().First().Text = text;
            ((Button)f.AcceptButton).PerformClick();
        };
        /// <summary>
        /// The result is set before Close, so ShowDialog returns r.
        /// </summary>
        static Action<Form> Answer(DialogResult r) => f => { f.DialogResult = r; f.Close(); };

        /// <summary>
        /// 土地（地番）を持つ現場を作り、SIMAファイル（Shift_JIS）を書いてパスを返す
        /// </summary>
        static string NewSite(string sima, params string[] 地番)
        {
            string dir = App.TempDir();
            App.Run(() =>
            {   // 「新規」パネルが見えていないと「作成開始」が押せない
                SysAD.MainRibbon.SetActiveRibbon("RibbonFile1");
                ((Pages.Files.PageFiles)SysAD.Pages["PageFiles"]).list.SetItemVisible("新規");
            });
            App.CreateSite(dir);
            App.Run(() =>
            {
                foreach (var s in 地番)
                {
                    // Each 地番 becomes a new row in the land table with a fresh Guid ID; the import
                    // tests expect lots to be matched to these rows by 地番.
                    var row = Doc.Lands.Table.NewRow();
                    row["ID"] = Guid.NewGuid();
                    row["地番"] = s;
                    Doc.Lands.Table.Rows.Add(row);
                }
            });
            string path = Path.Combine(dir, "sample.sim");   // 小文字の拡張子
            // Written in Shift_JIS, the same encoding the export test uses to read its output
            // back.
            File.WriteAllText(path, sima, Encoding.GetEncoding("shift_jis"));
            return path;
        }

        static void OpenSima(string path)
        {
            var before = new Action<Form>[0];
            // When the document has undo history, opening first asks for confirmation, so Yes is
            // queued ahead of the file-name step to keep the steps in line with the dialogs.
            if (App.Run(() => Doc.HasHistory)) before = new[] { Answer(DialogResult.Yes) };    // 元に戻せなくなる確認
            using (Dialogs(null, before.Concat(new[] { FileName(path) }).ToArray()))
                App.Run(() => Ribbon.DoCommand(All(Ribbon).OfType<RibbonButton>().First(b => b.Text.EndsWith("SIMAﾌｧｲﾙを開く")), EventArgs.Empty));
        }

        [Fact]
        public void SIMAファイルを開くと筆と点が地番で土地に結び付く()
        {
            string path = NewSite(Sample, "100-1", "100-2");
            OpenSima(path);
            App.Run(() =>
            {
                // The sample has six A01 points and three D00 lots.
                Assert.Equal(6, Doc.Points.ChildNodes.OfType<PointSIMA>().Count());
                Assert.Equal(3, Doc.Lots.ChildNodes.OfType<Lot>().Count());
                var land1 = (Land)Doc.SelectSingleNode("//Land[@地番='100-1']");
                // 100-1 matches a land and becomes 対象地; 100-1A is its 求積地 and shares its LandID;
                // 100-2 has a land in this site but is still expected as その他.
                Assert.Equal(LotType.対象地, LotByName("100-1").LotType);
                Assert.Equal(LotType.求積地, LotByName("100-1A").LotType);
                Assert.Equal(land1.ID, LotByName("100-1A").LandID);
                Assert.Equal(LotType.その他, LotByName("100-2").LotType);
                // The land's 画地 is the same lot object that LotByName returns.
                Assert.Same(LotByName("100-1"), land1.画地);
                // 点を共有する閉じた筆は隣接地
                Assert.Contains(LotByName("100-1").隣接地NodeList.Cast<XmlElement>(), e => e.GetAttribute("ID") == "2");
                // 筆リストが作り直される
                var root = SysAD.Info.LotListContainer.LotList.Nodes[0];
                // Top-level lot nodes follow file order rather than name order, and 100-1 has four
                // point children, one per B01 line of its lot.
                Assert.Equal(new[] { "100-1", "100-2", "100-1A" }, root.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal(4, root.Nodes[0].Nodes.Count);
            });
        }

        [Fact]
        public void 履歴があるとき読込を断れば何も変わらない()
        {
            string path = NewSite(Sample, "100-1");
            App.Run(() => Doc.Information.名称 = "変更");  // 元に戻せる履歴を作る
            Assert.True(App.Run(() => Doc.HasHistory));
            var opened = new List<string>();
            // Only one step is queued, No to the confirmation; a single recorded dialog and zero
            // lots show that the file dialog never opened and nothing was imported.
            using (Dialogs(opened, Answer(DialogResult.No)))
                App.Run(() => Ribbon.DoCommand(All(Ribbon).OfType<RibbonButton>().First(b => b.Text.EndsWith("SIMAﾌｧｲﾙを開く")), EventArgs.Empty));
            Assert.Single(opened);
            Assert.Equal(0, App.Run(() => Doc.Lots.ChildNodes.Count));
        }

        [Fact]
        public void 接頭と接尾で求積地と残地を見分ける()
        {
            // Three points and four lots over the same triangle, named so that each rule is hit
            // once: exact 地番, prefix Q, suffix B, and a number with no land.
            string sima = "A00,\r\nA01,1,K1,0,0,0,\r\nA01,2,K2,0,10,0,\r\nA01,3,K3,10,10,0,\r\nA99,\r\n" +
                "D00,1,5-3,1,\r\nB01,1,K1,\r\nB01,2,K2,\r\nB01,3,K3,\r\nD99,\r\n" +
                "D00,2,Q5-3,1,\r\nB01,1,K1,\r\nB01,2,K2,\r\nB01,3,K3,\r\nD99,\r\n" +
                "D00,3,5-3B,1,\r\nB01,1,K1,\r\nB01,2,K2,\r\nB01,3,K3,\r\nD99,\r\n" +
                "D00,4,9-9,1,\r\nB01,1,K1,\r\nB01,2,K2,\r\nB01,3,K3,\r\nD99,\r\n";
            string path = NewSite(sima, "5-3");
            // Set before opening so the test can check that import keeps both settings and applies
            // 初期杭種類 to the new points.
            App.Run(() => { SysAD.Info.求積地接頭 = "Q"; SysAD.Info.初期杭種類 = "金属標"; });
            OpenSima(path);
            App.Run(() =>
            {
                Assert.Equal(LotType.対象地, LotByName("5-3").LotType);
                Assert.Equal(LotType.求積地, LotByName("Q5-3").LotType);
                Assert.Equal(LotType.残地, LotByName("5-3B").LotType);
                Assert.Null(LotByName("9-9").LandID);         // 土地の無い筆は結び付かない
                Assert.Equal("Q", SysAD.Info.求積地接頭);       // 設定は読込で消えない
                Assert.Equal("金属標", SysAD.Info.初期杭種類);
                Assert.Equal("金属標", Doc.Points.GetPointSIMA(1).境界標);
            });
        }

        [Fact]
        public void SIMA出力を読み込み直すと同じ筆と点になる()
        {
            string path = NewSite(Sample, "100-1", "100-2");
            OpenSima(path);
            // Exported next to the source file through the SIMA出力 item in the PictureBox context
            // menu.
            string outPath = Path.Combine(Path.GetDirectoryName(path), "out.sim");
            using (Dialogs(null, FileName(outPath)))
                App.Run(() => All(View).OfType<PictureBox>().First().ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == "SIMA出力").PerformClick());
            // The third lot keeps its number and name in the exported D00 line.
            Assert.Contains("D00,3,100-1A,1,", File.ReadAllText(outPath, Encoding.GetEncoding("shift_jis")));
            // The snapshot joins each lot's ID, name, type and structure points, then each point's
            // ID, name and coordinates, so any difference after re-import changes the string.
            Func<string> snapshot = () => string.Join("|", Doc.Lots.ChildNodes.OfType<Lot>().Select(l =>
                $"{l.ID},{l.LotName},{l.LotType},{string.Join(",", l.StructurePointList)}"))
                + string.Join("|", Doc.Points.ChildNodes.OfType<PointSIMA>().Select(p => $"{p.ID},{p.BaseName},{p.X},{p.Y}"));
            string before = App.Run(snapshot);
            // OpenSima checks HasHistory and queues Yes whenever the confirmation will appear
            // before the file dialog.
            OpenSima(outPath);
            Assert.Equal(before, App.Run(snapshot));
        }

        [Fact]
        public void 筆一覧に追加で土地が増え既にある地番は聞き直す()
        {
            string path = NewSite(Sample, "100-1");
            OpenSima(path);
            var opened = new List<string>();
            // Steps in order: enter 100-1, which already has a land; accept the notice; then enter
            // 100-2.
            using (Dialogs(opened, Input("100-1"), Answer(DialogResult.OK), Input("100-2")))
                App.Run(() =>
                {
                    // The command is run with 100-2 selected, and the assertions then expect the
                    // new land to be linked to that lot.
                    SysAD.Info.SelectedLot = LotByName("100-2");
                    Ribbon.DoCommand(All(Ribbon).OfType<RibbonButton>().First(b => b.Text == "筆一覧に追加"), EventArgs.Empty);
                });
            Assert.Equal(3, opened.Count);  // 入力 → 使用済みの知らせ → 入力し直し
            App.Run(() =>
            {
                var land = (Land)Doc.SelectSingleNode("//Land[@地番='100-2']");
                Assert.NotNull(land);
                // The link runs both ways: LandID on the lot and 画地 on the land.
                Assert.Equal(land.ID, LotByName("100-2").LandID);
                Assert.Same(LotByName("100-2"), land.画地);
            });
        }

        [Fact]
        public void 表示のチェックはInfoの値と連動する()
        {
            App.Run(() =>
            {
                // Checkbox and SysAD.Info indexer stay in sync in both directions: changing the
                // box updates the value, and setting the value updates the box.
                var box = All(Ribbon).OfType<CheckBox>().First(c => c.Text == "対象地に絞る");
                box.Checked = true;
                Assert.True((bool)SysAD.Info["対象地に絞る"]);
                box.Checked = false;
                Assert.False((bool)SysAD.Info["対象地に絞る"]);
                SysAD.Info["写真方向表示"] = true;
                Assert.True(All(Ribbon).OfType<CheckBox>().First(c => c.Text == "写真方向表示").Checked);
                // Set back to false so the shared setting is left as it was before the test.
                SysAD.Info["写真方向表示"] = false;
            });
        }

        [Fact]
        public void 面積は座標法で求める()
        {
            // The K1 to K4 rectangle of the sample is 15 along x and 20 along y, so the coordinate
            // method gives 15 × 20 = 300, checked to six decimal places.
            var pts = new[] { new System.Drawing.PointF(-35000, 12000), new System.Drawing.PointF(-35000, 12020),
                new System.Drawing.PointF(-35015, 12020), new System.Drawing.PointF(-35015, 12000) };
            Assert.Equal(300.0, App.Run(() => View.CalcArea(pts)), 6);
        }

        [Fact]
        public void 筆リストでチェックした点に杭種と状態を設定する()
        {
            string path = NewSite(Sample, "100-1", "100-2");
            OpenSima(path);
            App.Run(() =>
            {
                var container = SysAD.Info.LotListContainer;
                // The first lot under the root is 100-1; its first two point nodes are K1 and K2,
                // which are SIMA points 1 and 2.
                var lot1 = container.LotList.Nodes[0].Nodes[0];
                lot1.Nodes[0].Checked = true;   // K1
                lot1.Nodes[1].Checked = true;   // K2
                var menu = container.TopToolStripPanel.Controls.OfType<ToolStrip>().First()
                    .Items.OfType<ToolStripDropDownButton>().First(b => b.Text == "選択メニュー");
                // The first combo holds the stake kind and the second the state; each is set
                // before its own menu item is pressed.
                var combos = menu.DropDownItems.OfType<ToolStripComboBox>().ToArray();
                combos[0].Text = "金属標";
                menu.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "選択点に杭種を設定").PerformClick();
                combos[1].Text = "既存";
                menu.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "選択点に状態を設定").PerformClick();

                Assert.Equal("金属標", Doc.Points.GetPointSIMA(1).境界標);
                Assert.Equal("既存", Doc.Points.GetPointSIMA(2).境界標の状態);
                Assert.Equal("木杭", Doc.Points.GetPointSIMA(3).境界標);     // チェックしていない点は初期杭種類のまま
                Assert.Equal("新設", Doc.Points.GetPointSIMA(3).境界標の状態);
            });
        }

        [Fact]
        public void 筆リストの検索は括弧も文字のまま探し_星は何文字にも合う()
        {
            string path = NewSite(Sample, "100-1", "100-2");
            OpenSima(path);
            App.Run(() =>
            {
                var list = SysAD.Info.LotListContainer.LotList;
                var items = SysAD.Info.LotListContainer.TopToolStripPanel.Controls.OfType<ToolStrip>().First().Items;
                var select = items.OfType<ToolStripDropDownButton>().First().DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "検索条件で選択");
                // The search button is pressed with text containing a bare parenthesis before the
                // * pattern is tried, so that search must complete.
                items.OfType<ToolStripTextBox>().First().Text = "100-1(";
                items.OfType<ToolStripButton>().First(b => b.Text == "検索").PerformClick();
                select.PerformClick();
                // With * matching any run of characters, 100-1* covers 100-1 and 100-1A but not
                // 100-2; GetAllNode flattens the tree, so the assertion sees checked nodes at
                // every level.
                items.OfType<ToolStripTextBox>().First().Text = "100-1*";
                select.PerformClick();
                Assert.Equal(new[] { "100-1", "100-1A" }, list.GetAllNode(list.Nodes).Cast<TreeNode>().Where(n => n.Checked).Select(n => n.Text));
            });
        }

        [Fact]
        public void 手で選ぶで筆の名前を続けて押すと押した筆が選ばれる()
        {
            string path = NewSite(Sample, "100-1", "100-2");
            OpenSima(path);
            App.Run(() =>
            {
                var box = All(View).OfType<PictureBox>().First();
                box.DrawToBitmap(new System.Drawing.Bitmap(box.Width, box.Height), box.ClientRectangle);   // 名前の位置が決まる
                foreach (var name in new[] { "100-1", "100-2" })
                {
                    long id = LotByName(name).ID;
                    // Scans pixels in row-major order, with index i mapping to x = i % width and y
                    // = i / width; for a width of 400, i = 805 is (5, 2). First throws if no pixel
                    // falls in the lot's name area.
                    var xy = Enumerable.Range(0, box.Width * box.Height).First(i => View.HitTestLotNameArea(i % box.Width, i / box.Width) == id);
                    // The private mouse-up handler is invoked through reflection at the found
                    // pixel, once per name in turn, and each click must switch the selection.
                    typeof(SIMAControl).GetMethod("P1_MouseUp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(View, new object[] { box, new MouseEventArgs(MouseButtons.Left, 1, xy % box.Width, xy / box.Width, 0) });
                    Assert.Same(LotByName(name), SysAD.Info.SelectedLot);
                }
            });
        }
    }
}
