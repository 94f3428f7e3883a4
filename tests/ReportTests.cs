/*
 * Drives the document-template dialog, the template store and the lot list through the running
 * application, then checks the results in the site's saved XML files. Most tests start from
 * CreateSiteWithLand, a site holding one selected land whose 地番 is 100-1, and do all UI work
 * inside App.Run. Dialog handling is armed with OnDialog before ShowDialog is called, because
 * ShowDialog blocks until the polling timer finds and closes the form. The last test checks only
 * how a survey-map binder orders its 地番.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using SiteSurveyReportMaker.ReportDocument;
using SiteSurveyReportMaker.SystemAdmin;
using SiteSurveyReportMaker.Windows;
using Xunit;

namespace SiteSurveyReportMaker.Tests
{
    /// <summary>
    /// 文書テンプレート（frmDocumentTemplate / CTemplateData）と、筆リストの「選択点に確認の状況を設定」
    /// </summary>
    public class ReportTests
    {
        /// <summary>
        /// Template path shared by the first and third tests; the first test also uses it as an
        /// XPath under TemplateCollection in TemplateData.XML.
        /// </summary>
        const string 確認Path = "土地実地調査書/K07現地の状況/確認の状況";

        /// <summary>
        /// 現場を作り、地番 100-1 の土地を選択する
        /// </summary>
        static string CreateSiteWithLand()
        {
            // The folder is created first and the land is added afterwards inside App.Run; the
            // folder path is returned so callers can read the saved files.
            string site = App.CreateSite(App.TempDir());
            App.Run(() =>
            {
                var land = new Land(SysAD.Document) { };
                land.SetAttribute("ID", Guid.NewGuid().ToString());
                land.SetAttribute("地番", "100-1");
                SysAD.Document.Lands.AppendChild(land);
                // The land is looked up again by ID after appending it, and the template dialog
                // later takes its Land from this selection.
                SysAD.Info.SelectedLand = SysAD.Document.Lands.GetLand(land.ID);
            });
            return site;
        }

        /// <summary>
        /// 種類 T のダイアログが開いたら一度だけ act を実行する（UIスレッドのタイマー）
        /// </summary>
        static IDisposable OnDialog<T>(Action<T> act) where T : Form
        {
            // The timer is created inside App.Run and handed back through it as IDisposable, so a
            // using block disposes it and stops the polling if the dialog never appears.
            return App.Run(() =>
            {
                var timer = new Timer { Interval = 300 };
                timer.Tick += (s, e) =>
                {
                    // Polls every 300 ms for the first visible form of type T; ticks before the
                    // dialog shows return without doing anything.
                    var f = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible);
                    if (f == null) return;
                    // Stopped before act runs, so a handler that closes the form, or one that runs
                    // longer than the interval, is not entered a second time.
                    timer.Stop();
                    act(f);
                };
                timer.Start();
                return (IDisposable)timer;
            });
        }

        /// <summary>
        /// First throws when no ToolStrip item has that Name, so a missing control fails the test
        /// at this lookup.
        /// </summary>
        static ToolStripItem ToolButton(Form f, string name) =>
            f.Controls.OfType<ToolStrip>().SelectMany(t => t.Items.Cast<ToolStripItem>()).First(i => i.Name == name);

        /// <summary>
        /// Buttons are matched by caption, and only inside FlowLayoutPanels placed directly on the
        /// form.
        /// </summary>
        static Button Button(Form f, string text) =>
            f.Controls.OfType<FlowLayoutPanel>().SelectMany(p => p.Controls.OfType<Button>()).First(b => b.Text == text);

        [Fact]
        public void 現場テンプレートに追加した文が次回も表示され当該地番が置き換わる()
        {
            string site = CreateSiteWithLand();

            // 1回目: 編集欄の文を現場テンプレートに追加して閉じる
            using (OnDialog<frmDocumentTemplate>(f => { ToolButton(f, "BtnAddSite").PerformClick(); Button(f, "キャンセル").PerformClick(); }))
                App.Run(() =>
                {
                    // ActiveText holds the {当該地番} placeholder; the XPath check below expects
                    // BtnAddSite to store it unchanged, so the replacement happens only when a
                    // template is picked.
                    using (var form = new frmDocumentTemplate { ActiveText = "{当該地番}の境界標を確認した", SelectedLand = SysAD.Info.SelectedLand.Land, TemplatePath = 確認Path })
                        form.ShowDialog();
                });
            var saved = new XmlDocument();
            // Read from disk after the dialog has closed, so the add must have been written out,
            // not only kept in memory.
            saved.Load(Path.Combine(site, "SystemFiles", "TemplateData.XML"));
            Assert.Equal("{当該地番}の境界標を確認した", saved.SelectSingleNode("TemplateCollection/" + 確認Path + "/Template").InnerText);

            // 2回目: 現場テンプレートの欄を選んで「テンプレートを選択」→ OK
            string result = null;
            using (OnDialog<frmDocumentTemplate>(f =>
            {
                // Walks SplitContainer Panel2 to the TemplateContainer panel; Single asserts that
                // exactly one site template is shown, the one saved in the first round.
                var box = f.Controls.OfType<SplitContainer>().First().Panel2.Controls.OfType<TemplateContainer>().First().Panel.Controls.OfType<RichTextBox>().Single();
                // Focused before BtnSelect is pressed; the expected result is this box's text with
                // the placeholder replaced by the selected land's 地番, so {当該地番}の境界標を確認した becomes
                // 100-1の境界標を確認した.
                box.Focus();
                ToolButton(f, "BtnSelect").PerformClick();
                Button(f, "OK").PerformClick();
            }))
                App.Run(() =>
                {
                    using (var form = new frmDocumentTemplate { ActiveText = "", SelectedLand = SysAD.Info.SelectedLand.Land, TemplatePath = 確認Path })
                        if (form.ShowDialog() == DialogResult.OK) result = form.ResultString;
                });
            Assert.Equal("100-1の境界標を確認した", result);
        }

        [Fact]
        public void テンプレートの追加と削除は同じ経路で読み書きされる()
        {
            string site = CreateSiteWithLand();
            App.Run(() =>
            {
                // Each CTemplateData is built fresh from the site folder, so the second and third
                // instances see only what the previous one stored.
                var data = new CTemplateData(TemlateType.Site, site);
                data.AddTemplate("土地実地調査書/K10補足特記事項", "特記なし");
                data.AddTemplate("土地実地調査書/K10補足特記事項", "特記なし");   // 同じ文は一度だけ

                var again = new CTemplateData(TemlateType.Site, site);
                // TemplatePanelInit fills TemplateContainer with one RichTextBox per stored
                // sentence under the path; a single entry shows the duplicate add was not kept.
                again.TemplatePanelInit("現場", "土地実地調査書/K10補足特記事項");
                Assert.Equal(new[] { "特記なし" }, again.TemplateContainer.Panel.Controls.OfType<RichTextBox>().Select(r => r.Text));

                // Removed through the same path string used to add it; a third instance then
                // confirms the removal reached the stored data.
                again.RemoveTemplate("土地実地調査書/K10補足特記事項", "特記なし");
                var third = new CTemplateData(TemlateType.Site, site);
                third.TemplatePanelInit("現場", "土地実地調査書/K10補足特記事項");
                Assert.Empty(third.TemplateContainer.Panel.Controls);
            });
        }

        [Fact]
        public void 筆リストの選択点に確認の状況を設定するとチェックした点だけに入る()
        {
            string site = CreateSiteWithLand();
            TreeView tree = null;
            App.Run(() =>
            {
                var doc = SysAD.Document;
                // One lot with three structure points K1 to K3, each paired with a PointSIMA at x
                // = 10, 20 and 30; the lot is appended only after its Structure element is filled.
                var lot = new Lot(doc, "D00", "1", "100-1", "1");
                for (int i = 1; i <= 3; i++)
                {
                    doc.Points.AppendChild(new PointSIMA(doc, "A01", i.ToString(), "K" + i, (i * 10).ToString(), "0"));
                    lot.GetElementsByTagName("Structure")[0].AppendChild(new StructurePoint(doc, "B01", i.ToString(), "K" + i, i.ToString()));
                }
                doc.Lots.AppendChild(lot);
                // Init rebuilds the tree from the document; point nodes sit two levels below the
                // top nodes, hence the two SelectMany steps.
                SysAD.Info.LotListContainer.LotList.Init();
                tree = SysAD.Info.LotListContainer.LotList;
                var points = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).SelectMany(n => n.Nodes.Cast<TreeNode>()).OfType<TreePointNode>().ToArray();
                Assert.Equal(3, points.Length);
                // Checking only the first and third points makes the expected attribute array read
                // set, empty, set.
                points[0].Checked = true;
                points[2].Checked = true;
            });

            // The dialog opened by the menu item has a single TextBox; the handler types the
            // sentence and presses OK.
            using (OnDialog<frmDocumentTemplate>(f => { f.Controls.OfType<TextBox>().Single().Text = "境界標を確認した"; Button(f, "OK").PerformClick(); }))
                App.Run(() =>
                {
                    var menu = SysAD.Info.LotListContainer.TopToolStripPanel.Controls.OfType<ToolStrip>().SelectMany(t => t.Items.OfType<ToolStripDropDownItem>())
                        .SelectMany(d => d.DropDownItems.Cast<ToolStripItem>()).First(i => i.Text == "選択点に確認の状況を設定");
                    menu.PerformClick();
                    // Saved explicitly so that Data.XML on disk holds the change before it is read
                    // outside App.Run.
                    SysAD.Document.SaveDocument(site);
                });

            var data = new XmlDocument();
            data.Load(Path.Combine(site, "SystemFiles", "Data.XML"));
            // GetAttribute returns an empty string for an unset attribute, so the unchecked middle
            // point appears as "" instead of being skipped.
            var states = data.SelectNodes("//Lot/Structure/StructurePoint").Cast<XmlElement>().Select(e => e.GetAttribute("確認の状況")).ToArray();
            Assert.Equal(new[] { "境界標を確認した", "", "境界標を確認した" }, states);
        }

        [Fact]
        public void 地積測量図の地番は親番が枝番の前に並ぶ()
        {
            using (App.AnswerDialogs())
                App.Run(() =>
                {
                    // Built with 5-1 and then given 5 through Add; Item4 of Value(1) must still
                    // list the parent number first, as 5、5-1.
                    var 図 = new HtmlBinders.土地HtmlBinders.C地積測量図("", "", "", "5-1");
                    図.Add("5");
                    Assert.Equal("5、5-1", ((Tuple<int, string, string, string, string>)図.Value(1)).Item4);
                });
        }
    }
}
