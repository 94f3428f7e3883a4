/*
 * Checks what the main form registers at startup and how the ribbon lays out and behaves, working
 * on the UI thread through App.Run. The first test pins page lookup, the ribbon tab names and
 * their order, the side-tool tabs and the sub-pages of PageEdit. The layout tests walk every
 * ribbon tab and control, hit-testing corners and measuring captions with the tab control's own
 * Graphics. The last test reads only App properties and so runs without App.Run.
 */
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MinoLia.CustomControl.Ribbon;
using Xunit;

namespace SiteSurveyReportMaker.Tests
{
    public class ShellTests
    {
        [Fact]
        public void 起動するとページとリボンとサイドツールが登録される()
        {
            App.Run(() =>
            {
                Assert.Same(App.Form, SysAD.MainForm);
                // GetPage returns null for an unknown name instead of throwing, which the third
                // lookup relies on.
                Assert.NotNull(SysAD.Pages.GetPage("PageFiles"));
                Assert.IsType<PageEdit>(SysAD.Pages.GetPage("PageEdit"));
                Assert.Null(SysAD.Pages.GetPage("無い"));

                var ribbons = App.Form.RibbonCtrl.TabPages.Cast<TabPage>().Select(t => t.Name).ToArray();
                // Only the first four tab names are fixed in order; SIMA must appear somewhere,
                // and the total is exactly six.
                Assert.Equal(new[] { "RibbonFile1", "土地一覧", "土地実地調査書", "立会証明書" }, ribbons.Take(4));
                Assert.Contains("SIMA", ribbons);
                Assert.Equal(6, ribbons.Length);

                var tools = SysAD.SideToolTab.TabPages.Cast<TabPage>().Select(t => t.Name).ToArray();
                Assert.Equal(new[] { "PhotoView", "プロパティ", "RightsRelation" }, tools);

                // The PageEdit sub-page collection is the same object SysAD.Info exposes, so
                // either reference reaches the report, certificate and SIMA sub-pages.
                var sub = ((PageEdit)SysAD.Pages["PageEdit"]).SubPages;
                Assert.Same(sub, SysAD.Info.SubPages);
                Assert.IsType<SubPageReport>(sub["実地調査書"]);
                Assert.IsType<SubPageWitnessCertificate>(sub["立会証明書"]);
                Assert.IsType<Sima.SubPageSIMA>(sub["SIMA"]);
                Assert.Null(sub["写真加工"].Parent);   // 写真加工は使うまで隠れている
                Assert.Null(sub["土地リスト"]);
            });
        }

        [Fact]
        public void リボンのどのページもボタンと欄とチェックが全部見えて押せる()
        {
            App.CreateSite(App.TempDir());
            App.Run(() =>
            {
                var body = App.Form.RibbonCtrl.Body;
                foreach (TabPage page in body.TabPages)
                {
                    // Selecting the tab and pumping messages lets its controls be laid out before
                    // their positions are measured.
                    body.SelectedTab = page;
                    Application.DoEvents();
                    foreach (Control c in All(page).Where(c => c is RibbonButton || c is RibbonTextBox || c is CheckBox))
                    {
                        // 右下の角を押すと、そのコントロール（か中の欄）に当たる。文字は切れない
                        Point corner = c.PointToScreen(new Point(c.Width - 2, c.Height - 2));
                        // Starting at the page, GetChildAtPoint is applied repeatedly to reach the
                        // deepest control under the point two pixels inside the bottom-right
                        // corner; a hit on the control itself or on a direct child, such as an
                        // inner edit box, passes.
                        Control hit = page;
                        while (hit.GetChildAtPoint(hit.PointToClient(corner)) is Control next) hit = next;
                        Assert.True(hit == c || hit.Parent == c, page.Text + " " + c.Text + " " + hit);
                        // Text boxes are exempt from the width check; for the other controls, a
                        // width below PreferredSize would cut off the caption.
                        if (!(c is RibbonTextBox)) Assert.True(c.Width >= c.PreferredSize.Width, page.Text + " " + c.Text);
                    }
                }
            });
        }

        /// <summary>
        /// Depth-first, pre-order sequence of every descendant of c, excluding c itself.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

        [Fact]
        public void 出力の後で畳まれたリボンはタブを押すと開く()
        {
            App.CreateSite(App.TempDir());
            App.Run(() =>
            {
                var body = App.Form.RibbonCtrl.Body;
                // The property is read only for its effect; the body height is then asserted as
                // 22, and as 163 after the click.
                _ = SysAD.Info.ProgressPanel;   // Excel出力・SIMA読込の進み具合。リボンはファイルに切り替わって畳まれる
                Assert.Equal(22, body.Height);
                // タブを押すと、そのタブが選ばれてから Click が来る
                body.SelectedTab = body.TabPages["土地実地調査書"];
                // OnClick is protected, so it is invoked through reflection; the tab is selected
                // first to match the order of a real click.
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(body, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
                Assert.Equal(163, body.Height);
            });
        }

        [Fact]
        public void タブの見出しは一行で全部見える()
        {
            App.Run(() =>
            {
                var body = App.Form.RibbonCtrl.Body;
                using (var g = body.CreateGraphics())
                    for (int i = 0; i < body.TabCount; i++)
                    {
                        // Each caption is measured with its own page's font and must fit within
                        // the rectangle the tab control gives that tab.
                        SizeF size = g.MeasureString(body.TabPages[i].Text, body.TabPages[i].Font);
                        Assert.True(size.Width <= body.GetTabRect(i).Width, body.TabPages[i].Text + " " + size.Width + " > " + body.GetTabRect(i).Width);
                    }
            });
        }

        [Fact]
        public void 現場を開いていなければファイル以外のタブは開かない()
        {
            // Reads App state only and expects RibbonFile1 as the ribbon available while no site
            // is open.
            Assert.NotNull(App.Form);
            Assert.Equal("RibbonFile1", App.RibbonWithoutSite);
        }
    }
}
