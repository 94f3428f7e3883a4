/*
 * Right-aligned drop-down that lists the twelve report sections of the page shown in a WebBrowser,
 * plus show-all and hide-all entries. Each section item can jump to the section's element
 * "NNTable" and, through its check mark, show or hide the element "NNTableInside", where NN is the
 * two-digit section number. _btnClick is set by a left-button press and makes Mnu_Click skip its
 * scroll, leaving that press to Mnu_MouseUp; both handlers clear it.
 */
using System;
using System.Windows.Forms;

namespace SiteSurveyReportMaker
{
    public class ReportViewButton : ToolStripDropDownButton
    {
        protected WebBrowser _brs;
        protected ToolStripMenuItem _k7;
        /// <summary>
        /// Exposes the section 07 item, found by its name while the items are built.
        /// </summary>
        public ToolStripMenuItem K7 { get { return _k7; } }
        protected bool _btnClick = false;

        public ReportViewButton(WebBrowser brs)
        {
            this._brs = brs;
            this.Alignment = ToolStripItemAlignment.Right;
            this.Text = "表示項目(F4)";
            foreach (var a in new string[] { "01 登記の目的", "02 調査した土地", "03 所有権登記名義人等", "04 登記原因及びその日付",
                "05 調査資料・証言・事実等", "06 資料・証言・事実等の分析", "07 現地の状況","08 地域区分・精度区分",
                            "09 筆界位置の計測","10 補足・特記事項","11 画像情報", "12 調査図"})
            {
                ToolStripMenuItem mnu = new ToolStripMenuItem(a) { CheckState = CheckState.Checked };
                mnu.Click += Mnu_Click;
                mnu.MouseDown += Mnu_MouseDown;
                mnu.MouseUp += Mnu_MouseUp;
                // The first two characters already hold the two-digit number, so names run P01 to
                // P12; MnuX_MouseUp finds items by these names.
                mnu.Name = string.Format("P{0:D2}", a.Substring(0, 2));
                if (mnu.Name.StartsWith("P07"))
                    _k7 = mnu;
                this.DropDownItems.Add(mnu);
            }
            this.DropDownItems.Add(new ToolStripSeparator());
            foreach (var a in new string[] { "全て表示", "全て非表示", })
            {
                ToolStripMenuItem mnu = new ToolStripMenuItem() { Text = a };
                this.DropDownItems.Add(mnu);
                mnu.MouseUp += MnuX_MouseUp;
            }
            this.DropDownClosed += ReportViewButton_DropDownClosed;
        }

        public void AddPointMnu(string PointName)
        {

        }

        private void ReportViewButton_DropDownClosed(object sender, EventArgs e)
        {
            // Returns keyboard focus to the browser after the menu closes.
            this._brs.Focus();
        }

        private void Mnu_MouseDown(object sender, MouseEventArgs e)
        {
            _btnClick = e.Button == MouseButtons.Left;
        }

        // メニュークリック
        private void Mnu_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem mnu;
            // Scrolls only when the click did not come from a left-button press, for example a
            // keyboard activation of the item.
            if (!_btnClick && (mnu = sender as ToolStripMenuItem) != null)
            {
                string no = mnu.Text.Substring(0, 2);
                var doc = _brs.Document;
                var elm = doc?.GetElementById(string.Format("{0:D2}Table", no));
                if (elm != null)
                {
                    elm.ScrollIntoView(true);
                }
            }
            _btnClick = false;
        }

        // 全て表示、非表示
        private void MnuX_MouseUp(object sender, MouseEventArgs e)
        {
            string x;
            if (sender is ToolStripMenuItem mnu && (x = mnu.Text) != null)
            {
                var doc = _brs.Document;
                // Sets each section item P01 to P12 to the same check state and applies it to the
                // matching NNTableInside element; with no document the element is null, which
                // HtmlElementHelper ignores.
                for (int i = 1; i < 13; i++)
                {
                    ToolStripMenuItem t;
                    if ((t = this.DropDownItems[string.Format("P{0:D2}", i)] as ToolStripMenuItem) != null)
                    {
                        t.Checked = (x == "全て表示");
                        new HtmlElementHelper(doc?.GetElementById(string.Format("{0:D2}TableInside", i))) {
                            Visible = t.Checked
                        };
                    }
                }
            }
        }

        // 個別のステータス変更
        private void Mnu_MouseUp(object sender, MouseEventArgs e)
        {
            ToolStripMenuItem mnu;
            if ((mnu = sender as ToolStripMenuItem) != null)
            {
                string no = mnu.Text.Substring(0, 2);
                var doc = _brs.Document;
                // A press within the item's height from its left end toggles the section, anything
                // further right scrolls to it: with an item height of 22, e.X 10 toggles and e.X
                // 80 scrolls.
                if (e.X <= mnu.Height)
                {
                    mnu.Checked = !mnu.Checked;
                    new HtmlElementHelper(doc?.GetElementById(string.Format("{0:D2}TableInside", no)))
                    {
                        Visible = mnu.Checked
                    };
                    // Reopens the drop-down after a toggle so further sections can be toggled.
                    this.ShowDropDown();
                }
                else
                {
                    var elm = doc?.GetElementById(string.Format("{0:D2}Table", no));
                    if (elm != null)
                    {
                        elm.ScrollIntoView(true);
                    }
                }
            }
            _btnClick = false;
        }
    }
}
