using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using SiteSurveyReportMaker.Pages.Files;
using Xunit;

namespace SiteSurveyReportMaker.Tests
{
    public class SiteTests
    {
        static PageFiles Files => (PageFiles)SysAD.Pages["PageFiles"];

        static ToolStripItem TitleButton(string name)
        {
            var bar = App.Form.Controls.Find("TitleBarStrip", true).OfType<ToolStrip>().First();
            return bar.Items[name];
        }

        static string DataXml(string site) => File.ReadAllText(Path.Combine(site, "SystemFiles", "Data.XML"));

        [Fact]
        public void 新規で現場フォルダを作って開き最近の一覧に載せる()
        {
            string parent = App.TempDir();
            string site = App.CreateSite(parent, "新規現場", "R6-010");

            Assert.Equal(Path.Combine(parent, "Site"), site);
            Assert.True(File.Exists(Path.Combine(site, "SystemFiles", "Data.XML")));
            Assert.True(File.Exists(Path.Combine(site, "SystemFiles", "TemplateData.XML")));
            Assert.True(File.Exists(Path.Combine(site, "Photos", "PhotoData.xml")));
            App.Run(() =>
            {
                Assert.Equal("新規現場", SysAD.Document.Information.名称);
                Assert.Equal("土地実地調査書", SysAD.MainRibbon.SelectedRibbon.Name);
                var history = SysAD.Info.UsedList.SelectNodes("//History[@DirectoryPath=\"" + site + "\"]");
                Assert.Equal(1, history.Count);
                Assert.Equal(SysAD.Document.ID.ToString(), ((XmlElement)history[0]).GetAttribute("ID"));
            });

            // 同じ名前のフォルダは (1) を付けて作る
            Assert.Equal(Path.Combine(parent, "Site(1)"), App.CreateSite(parent, "新規現場", "R6-010"));
        }

        [Fact]
        public void 作成開始は場所と現場名称とフォルダ名称がそろうまで押せない()
        {
            App.Run(() =>
            {
                var panel = (PanelAddNew)Files.list.GetPanel("新規");
                var boxes = panel.Controls.OfType<TextBox>().ToArray();
                var done = panel.Controls.OfType<Button>().First(b => b.Text == "作成開始");
                boxes[0].Text = "/tmp";
                boxes[2].Text = "";
                boxes[3].Text = "x";
                Assert.False(done.Enabled);
                boxes[2].Text = "名称";
                Assert.True(done.Enabled);
                boxes[3].Text = "";
                Assert.False(done.Enabled);
            });
        }

        [Fact]
        public void 開くの一覧から現場を開き無いフォルダは出さない()
        {
            string a = App.CreateSite(App.TempDir(), "現場A");
            string b = App.CreateSite(App.TempDir(), "現場B");
            string gone = App.CreateSite(App.TempDir(), "消える現場");
            Directory.Delete(gone, true);
            App.Run(() =>
            {
                var panel = (PanelOpenSiteDirectory)Files.list.GetPanel("開く");
                panel.ReLoad();
                var list = panel.Controls.OfType<ListView>().First();
                var paths = list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray();
                Assert.Contains(a, paths);
                Assert.DoesNotContain(gone, paths);

                SysAD.LoadSiteDocument(a);
                Assert.Equal("現場A", SysAD.Document.Information.名称);
            });
        }

        [Fact]
        public void 情報で現場名を変えて保存すると開き直しても残る()
        {
            string site = App.CreateSite(App.TempDir(), "元の名前");
            App.Run(() =>
            {
                Files.list.SetItemVisible("情報");
                var info = (PanelInfomation)Files.list.GetPanel("情報");
                var name = info.Controls.OfType<TextBox>().First();
                Assert.Equal("元の名前", name.Text);
                name.Text = "新しい名前";
                Assert.Equal("新しい名前", SysAD.Document.Information.名称);

                Files.list.SetItemVisible("保存");
                ((PanelSave)Files.list.GetPanel("保存")).Controls.OfType<Button>().First(x => x.Text == "保存").PerformClick();
            });
            Assert.Contains("名称=\"新しい名前\"", DataXml(site));
            App.Run(() =>
            {
                SysAD.LoadSiteDocument(site);
                Assert.Equal("新しい名前", SysAD.Document.Information.名称);
                Assert.Equal("新しい名前", ((XmlElement)SysAD.Info.UsedList.SelectSingleNode("//History[@DirectoryPath=\"" + site + "\"]")).GetAttribute("名称"));
            });
        }

        [Fact]
        public void タイトルバーの元に戻すと保存でData_XMLは編集前のまま()
        {
            string site = App.CreateSite(App.TempDir());
            string before = DataXml(site);
            App.Run(() =>
            {
                Assert.False(TitleButton("UndoButton1").Enabled);
                SysAD.Document.Information.工事番号 = "変更";
                Assert.True(TitleButton("UndoButton1").Enabled);
                Assert.True(TitleButton("SaveButton1").Enabled);
                TitleButton("UndoButton1").PerformClick();
                Assert.False(TitleButton("UndoButton1").Enabled);
                TitleButton("SaveButton1").PerformClick();
            });
            Assert.Equal(before, DataXml(site));
        }
    }
}
