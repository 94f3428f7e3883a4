/*
 * Tests creating, opening, editing, undoing and saving a site through the files page, the title
 * bar and the property panels, checking both the in-memory document and the Data.XML text on disk.
 * Files and TitleButton reach the page and the title-bar items by name. DataXml reads the file as
 * raw text, so attribute changes can be matched as substrings or the whole file compared. Some
 * tests write Data.XML by hand to start from a known document, or from a folder that does not hold
 * a site.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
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
            // Controls.Find searches all descendants, so the nested title bar is found; items are
            // then taken by Name.
            var bar = App.Form.Controls.Find("TitleBarStrip", true).OfType<ToolStrip>().First();
            return bar.Items[name];
        }

        static string DataXml(string site) => File.ReadAllText(Path.Combine(site, "SystemFiles", "Data.XML"));

        [Fact]
        public void 新規で現場フォルダを作って開き最近の一覧に載せる()
        {
            string parent = App.TempDir();
            string site = App.CreateSite(parent, "新規現場", "R6-010");

            // Given a name and a number, CreateSite places the site in a folder named Site under
            // the parent; a second call with the same values gets Site(1).
            Assert.Equal(Path.Combine(parent, "Site"), site);
            Assert.True(File.Exists(Path.Combine(site, "SystemFiles", "Data.XML")));
            Assert.True(File.Exists(Path.Combine(site, "SystemFiles", "TemplateData.XML")));
            Assert.True(File.Exists(Path.Combine(site, "Photos", "PhotoData.xml")));
            App.Run(() =>
            {
                Assert.Equal("新規現場", SysAD.Document.Information.名称);
                Assert.Equal("土地実地調査書", SysAD.MainRibbon.SelectedRibbon.Name);
                // Exactly one History entry in the recent list must point at this folder, and it
                // must carry the document's ID.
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
                // The TextBoxes are used by position: indices 0, 2 and 3 are the three fields the
                // button depends on, and index 1 is left untouched.
                var panel = (PanelAddNew)Files.list.GetPanel("新規");
                var boxes = panel.Controls.OfType<TextBox>().ToArray();
                var done = panel.Controls.OfType<Button>().First(b => b.Text == "作成開始");
                boxes[0].Text = "/tmp";
                boxes[2].Text = "";
                boxes[3].Text = "x";
                // Emptying any one required field disables the button, and filling all three
                // enables it.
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
            // The folder is deleted after the site was created and opened, and ReLoad must leave
            // it out of the list.
            Directory.Delete(gone, true);
            App.Run(() =>
            {
                var panel = (PanelOpenSiteDirectory)Files.list.GetPanel("開く");
                panel.ReLoad();
                var list = panel.Controls.OfType<ListView>().First();
                // The second column of each row holds the folder path.
                var paths = list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray();
                Assert.Contains(a, paths);
                Assert.DoesNotContain(gone, paths);

                // Opening by path replaces the current document.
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
                // The panel is shown first, then its first TextBox, the site name, is edited, and
                // the document's 名称 changes at once, before any save.
                Files.list.SetItemVisible("情報");
                var info = (PanelInfomation)Files.list.GetPanel("情報");
                var name = info.Controls.OfType<TextBox>().First();
                Assert.Equal("元の名前", name.Text);
                name.Text = "新しい名前";
                Assert.Equal("新しい名前", SysAD.Document.Information.名称);

                Files.list.SetItemVisible("保存");
                ((PanelSave)Files.list.GetPanel("保存")).Controls.OfType<Button>().First(x => x.Text == "保存").PerformClick();
            });
            // Checked as text in Data.XML; the site is then reloaded, and the recent-list entry
            // must carry the new name too.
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
            // Raw text captured before any edit; after undo and save, the file must match it
            // exactly.
            string before = DataXml(site);
            App.Run(() =>
            {
                // Undo is disabled on a freshly created site and becomes enabled after one
                // property change.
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

        [Fact]
        public void 新規の項目名はパネルの文字の高さで描かれる()
        {
            App.Run(() =>
            {
                var panel = (PanelAddNew)Files.list.GetPanel("新規");
                // Only fixed-size labels are checked, because auto-sized ones take their height
                // from the text.
                var labels = panel.Controls.OfType<Label>().Where(l => !l.AutoSize).ToArray();
                Assert.Contains("フォルダ作成場所", labels.Select(l => l.Text));
                Assert.All(labels, l => Assert.True(l.Height >= l.Font.Height, l.Text));   // Mono は低いラベルを描かない
            });
        }

        [Fact]
        public void 開けない現場を開いても開いている現場のまま保存できる()
        {
            string a = App.CreateSite(App.TempDir(), "現場A");
            // Three folders: site a, which is valid; a site deleted after being listed; and a
            // folder whose Data.XML is plain text.
            string gone = App.CreateSite(App.TempDir(), "消える現場");
            string notSite = App.TempDir();
            Directory.CreateDirectory(Path.Combine(notSite, "SystemFiles"));
            File.WriteAllText(Path.Combine(notSite, "SystemFiles", "Data.XML"), "現場ではない");
            using (App.AnswerDialogs())
                App.Run(() =>
                {
                    SysAD.LoadSiteDocument(a);
                    SysAD.MainRibbon.SetActiveRibbon("RibbonFile1");
                    var panel = (PanelOpenSiteDirectory)Files.list.GetPanel("開く");
                    panel.ReLoad();
                    // Deleted after ReLoad, so the stale entry is still in the list and can be
                    // clicked.
                    Directory.Delete(gone, true);
                    // 最近の一覧で消えた現場を二度クリックする
                    var list = panel.Controls.OfType<ListView>().First();
                    var item = list.Items.Cast<ListViewItem>().First(i => i.SubItems[1].Text == gone);
                    item.Selected = true;
                    var click = new MouseEventArgs(MouseButtons.Left, 1, 100, item.Bounds.Top + item.Bounds.Height / 2, 0);
                    // OnMouseClick is protected, so it is invoked twice through reflection at the
                    // vertical middle of the item; afterwards the file ribbon must still be
                    // selected.
                    var onClick = typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance);
                    onClick.Invoke(list, new object[] { click });
                    onClick.Invoke(list, new object[] { click });
                    Assert.Equal("RibbonFile1", SysAD.MainRibbon.SelectedRibbon.Name);
                    // Data.XML が現場の文書でない
                    Assert.ThrowsAny<Exception>(() => SysAD.LoadSiteDocument(notSite));

                    // After both failed opens the document is still site A, so saving writes a's
                    // Data.XML and leaves the non-site file as written.
                    Assert.Equal("現場A", SysAD.Document.Information.名称);
                    SysAD.Document.Information.工事番号 = "R6-999";
                    TitleButton("SaveButton1").PerformClick();
                });
            Assert.Contains("工事番号=\"R6-999\"", DataXml(a));
            Assert.Equal("現場ではない", File.ReadAllText(Path.Combine(notSite, "SystemFiles", "Data.XML")));
        }

        [Fact]
        public void 元に戻すと一覧と情報と詳細情報の表示も一回の編集ずつ戻る()
        {
            string site = Path.Combine(App.TempDir(), "Site");
            Directory.CreateDirectory(Path.Combine(site, "SystemFiles"));
            // Hand-written document: one land with only ID and 整理番号, and one person with an
            // address; it has no 地番 and no 備考.
            File.WriteAllText(Path.Combine(site, "SystemFiles", "Data.XML"), "<SiteInformation 名称=\"現場\" 年号=\"令和\">" +
                "<Lands><Land ID=\"fc2d654a-8766-4b05-85ee-af168be23f1a\" 整理番号=\"8\" /></Lands>" +
                "<Persons><Person ID=\"ca5aef90-409f-4e35-9161-2648de691087\" 氏名=\"山田太郎\" 住所=\"東町1\" /></Persons><Points /><Lots /></SiteInformation>");
            App.Run(() => SysAD.LoadSiteDocument(site));
            App.Run(() =>
            {
                var undo = TitleButton("UndoButton1");
                var land = SysAD.Document.Lands.Table.Rows[0];
                SysAD.Info.SelectedLand = SysAD.Document.Lands.GetLand((Guid)land["ID"]);
                var prop = App.Form.Controls.Find("プロパティ", true).OfType<SideTools.SideToolPropery>().First();
                // The 地番 box is the first TextBox after the property-panel control whose text is
                // 地番.
                var 地番 = prop.ContentPanel.Controls[0].Controls.Cast<Control>().SkipWhile(c => c.Text != "地番").OfType<TextBox>().First();

                land["整理番号"] = "9";   // 初めての編集は数値の列の既定値も書く
                undo.PerformClick();
                Assert.Equal("8", land["整理番号"]);
                // Editing the row updates the property-panel box, and one undo clears both,
                // because the original land had no 地番.
                land["地番"] = "200-5";
                Assert.Equal("200-5", 地番.Text);
                undo.PerformClick();
                Assert.Equal("", land["地番"].ToString());
                Assert.Equal("", 地番.Text);

                var person = SysAD.Document.Persons.Table.Rows[0];
                person["住所"] = "";   // 属性を消す
                undo.PerformClick();
                Assert.Equal("東町1", person["住所"]);

                Files.list.SetItemVisible("情報");
                var 備考 = ((PanelInfomation)Files.list.GetPanel("情報")).Controls.OfType<TextBox>().Last();
                備考.Text = "境界確認済";
                // Each undo reverts exactly one edit, so after four edits and four undos no
                // history remains.
                undo.PerformClick();
                Assert.Equal("", 備考.Text);

                Assert.False(SysAD.Document.HasHistory);
                TitleButton("SaveButton1").PerformClick();
            });
            var x = new XmlDocument();
            x.LoadXml(DataXml(site));
            // After all the undos, the saved Land must have exactly ID and 整理番号 in that order,
            // with 整理番号 back at 8, the address restored and no 備考 attribute on the root.
            Assert.Equal(new[] { "ID", "整理番号" }, x.SelectSingleNode("//Land").Attributes.Cast<XmlAttribute>().Select(at => at.Name));
            Assert.Equal("8", ((XmlElement)x.SelectSingleNode("//Land")).GetAttribute("整理番号"));
            Assert.Equal("東町1", ((XmlElement)x.SelectSingleNode("//Person")).GetAttribute("住所"));
            Assert.False(x.DocumentElement.HasAttribute("備考"));
        }
    }
}
