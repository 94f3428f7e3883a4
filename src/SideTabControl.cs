/*
 * A side panel whose left strip holds one vertical label per pane. Clicking a label expands that
 * pane beside the strip, or collapses back to the strip if that pane is already open. At most one
 * pane is open at a time, tracked in _current. The control's own width is set to the strip width
 * plus the open pane's DefaultWidth.
 */
using System.Windows.Forms;
using MinoLia.Windows;
using SiteSurveyReportMaker.SideTools;

namespace SiteSurveyReportMaker
{
    /// <summary>
    /// 縦タブで開閉するサイドスライダー
    /// </summary>
    public class SideTabControl : Panel, IPanelSideContainer
    {
        protected FlowLayoutPanel _tabStrip;
        /// <summary>
        /// The open pane, or null when only the tab strip shows.
        /// </summary>
        protected ExpandableTabContainer _current;

        public SplitContainer ParentSplitter { get; set; }

        public SideTabControl()
        {
            _tabStrip = new FlowLayoutPanel()
            {
                Dock = DockStyle.Left,
                FlowDirection = FlowDirection.TopDown,
                Width = 24
            };
            Controls.Add(_tabStrip);
            // Starts collapsed, showing only the 24-pixel strip.
            Width = _tabStrip.Width;
        }

        /// <summary>
        /// ペインとそのタブを加える
        /// </summary>
        public void Add(ExpandableTabContainer pane, string title)
        {
            pane.Dock = DockStyle.Fill;
            pane.Visible = false;
            Controls.Add(pane);
            // Bringing the Fill-docked pane to the front makes it lay out after the Left-docked
            // strip, so it fills the remaining space instead of covering the strip.
            pane.BringToFront();
            // 縦書きのタブ（一文字ずつ改行する）
            var tab = new Label() { Text = string.Join("\n", title.ToCharArray()), BorderStyle = BorderStyle.FixedSingle, Cursor = Cursors.Hand };
            // One text line per character plus 6 pixels: a 4-character title with a 12-pixel font
            // gives 4 × 12 + 6 = 54.
            tab.Size = new System.Drawing.Size(20, tab.Font.Height * title.Length + 6);
            // The handler captures this pane, so a second click on its label collapses it.
            tab.Click += (s, e) => { if (_current == pane) Collapse(); else Expand(pane); };
            _tabStrip.Controls.Add(tab);
        }

        /// <summary>
        /// タブだけに畳む
        /// </summary>
        public void Collapse()
        {
            if (_current != null) _current.Visible = false;
            _current = null;
            Width = _tabStrip.Width;
        }

        /// <summary>
        /// ペインを既定の幅で開く
        /// </summary>
        public void Expand(ExpandableTabContainer pane)
        {
            // Collapsing first hides any other open pane and resets the width before this one is
            // shown.
            Collapse();
            _current = pane;
            pane.Visible = true;
            Width = _tabStrip.Width + pane.DefaultWidth;
        }
    }
}
