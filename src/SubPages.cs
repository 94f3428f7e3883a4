/*
 * Keeps every registered sub-page by key, while only some of them sit in the host tab control. A
 * page shows as a tab only while its Parent is set. SetVisible adds a page to the host or removes
 * it without losing its registration.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace SiteSurveyReportMaker
{
    /// <summary>
    /// PageEditのサブページの一覧
    /// </summary>
    public class SubPages : Dictionary<string, TabPageBase>
    {
        protected TabControl _host;

        public SubPages(TabControl host)
        {
            _host = host;
        }

        /// <summary>
        /// キーのサブページを返す。無ければnull
        /// </summary>
        public new TabPageBase this[string key]
        {
            // This indexer hides the base one with new, so a missing key gives null here. Calls
            // through a Dictionary-typed reference still reach the throwing base indexer.
            get { return TryGetValue(key, out TabPageBase page) ? page : null; }
        }

        /// <summary>
        /// サブページを登録する
        /// </summary>
        public void Add(string key, TabPageBase page, bool visible = true)
        {
            page.Name = key;
            page.Text = key;
            // A duplicate key throws here from Dictionary.Add, after Name and Text have already
            // been changed.
            base.Add(key, page);
            if (visible) _host.TabPages.Add(page);
        }

        /// <summary>
        /// サブページを表示（選択）、または非表示にする
        /// </summary>
        public void SetVisible(string key, bool visible)
        {
            TabPageBase page = this[key];
            if (page == null) return;
            if (visible)
            {
                // A hidden page is appended to the end of the host's tabs and then selected
                // through its Parent.
                if (page.Parent == null) _host.TabPages.Add(page);
                ((TabControl)page.Parent).SelectedTab = page;
            }
            else if (page.Parent is TabControl tab)
            {
                if (tab.SelectedTab == page) tab.SelectedIndex = 0;  // Mono は選択中のタブを外すと例外になる
                tab.TabPages.Remove(page);
            }
        }
    }
}
