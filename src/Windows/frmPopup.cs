/*
 * A small window that hosts tab pages in its own TabControl. On closing, it moves every page back
 * into BeforeControl, which the code that opens the window must set.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SiteSurveyReportMaker.Windows
{
    /// <summary>
    /// ウィンドウの外にドラッグされたタブページを表示する小窓
    /// </summary>
    public class frmPopup : Form
    {
        public TabControl TabMain;
        public TabControl BeforeControl;

        public frmPopup()
        {
            TabMain = new TabControl() { Dock = DockStyle.Fill };
            Controls.Add(TabMain);
            Size = new Size(400, 600);
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
        }

        // 閉じるときはタブページを元のタブコントロールに戻す
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Index 0 is taken each time because adding a page to another TabControl removes it
            // from this one. If BeforeControl is null while pages remain, this line throws.
            while (TabMain.TabPages.Count > 0)
                BeforeControl.TabPages.Add(TabMain.TabPages[0]);
            base.OnFormClosing(e);
        }
    }
}
