/*
 * A tab control whose pages can be dragged between instances of itself, onto a host panel, or
 * outside the main window into a new popup form. A mouse press records a drag origin in the shared
 * SysAD.TabCtrlCollection, and moving past it starts a Move drag that carries the TabPageBase
 * itself. The control that receives the drop re-adds the page, and the page's previous control
 * then reselects a tab. Selection is filtered so that a CanSelectPage never becomes selected
 * unless the ClickCanselectedTab handler allows it, and the names of the last two selected tabs
 * are kept.
 */
namespace SiteSurveyReportMaker
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using SiteSurveyReportMaker.SideTools;
    using SiteSurveyReportMaker.Windows;

    public class TabControlEX : TabControl
    {
        /// <summary>
        /// Holds the names of the two most recently left tabs, oldest in slot 0; it is filled in
        /// the Selecting handler.
        /// </summary>
        protected string[] beforeTabName = null;
        /// <summary>
        /// Set when a drag starts so that OnQueryContinueDrag knows which page to move into a
        /// popup; it is cleared after that move.
        /// </summary>
        protected TabPage dragingPage = null;
        /// <summary>
        /// When true, an ImageList is built and the Selected handler switches each tab's icon
        /// between index 0 (unselected) and index 1 (selected).
        /// </summary>
        protected bool _icon = false;
        public TabControlEX(string name, bool bIcon = false)
        {
            _icon = bIcon;
            AllowDrop = true;

            Name = name;
            beforeTabName = new string[] { "", "" };
            if (_icon)
            {
                // The insertion order gives the image indexes: UnSelectItem is 0 and SelectItem is
                // 1, matching the ImageIndex values set elsewhere.
                ImageList = new System.Windows.Forms.ImageList() { ImageSize = new System.Drawing.Size(16, 16) };

                ImageList.Images.Add(SSRM.UnSelectItem);
                ImageList.Images.Add(SSRM.SelectItem);
            }

            this.Selecting += new TabControlCancelEventHandler(TabControlEX_Selecting);
            this.Selected += new TabControlEventHandler(TabControlEX_Selected);
            this.MouseDown += new MouseEventHandler(TabControlEX_MouseDown);
            this.DragDrop += new DragEventHandler(TabControlEX_DragDrop);
            this.DragEnter += new DragEventHandler(TabControlEX_DragEnter);
            this.DragOver += new DragEventHandler(TabControlEX_DragOver);
            this.ParentChanged += new EventHandler(TabControlEX_ParentChanged);
            // Registers the control under its name in the shared collection, which also holds the
            // drag-origin state used by the mouse handlers.
            SysAD.TabCtrlCollection.Add(name, this);

        }

        /// <summary>
        /// When the control is placed in a Panel, the panel is made a drop target too, so a page
        /// dropped on empty panel space is moved into this control.
        /// </summary>
        void TabControlEX_ParentChanged(object sender, System.EventArgs e)
        {
            Panel pnl = this.Parent as Panel;
            if (pnl != null)
            {
                pnl.BackColor = System.Drawing.Color.DarkGray;
                pnl.AllowDrop = true;
                pnl.DragOver += new DragEventHandler(Pnl_DragOver);
                pnl.DragDrop += new DragEventHandler(Pnl_DragDrop);
            }
        }

        void Pnl_DragDrop(object sender, DragEventArgs e)
        {
            // Every data format offered is tried, because the page only has to be retrievable as a
            // TabPageBase under one of them.
            string[] formats = e.Data.GetFormats();
            foreach (string format in formats)
            {
                TabPageBase page = e.Data.GetData(format) as TabPageBase;
                if (page != null)
                {
                    if (page.Parent != this)
                    {
                        // The old parent is read before Add, because adding the page to this
                        // collection reparents it and Parent then points here.
                        TabControlEX eX = page.Parent as TabControlEX;
                        this.TabPages.Add(page);
                        eX.RefreshEX();
                    }
                    SysAD.TabCtrlCollection.ClearDragTarget();
                }
            }
        }

        /// <summary>
        /// Accepts the drag as Move only if some format yields a TabPageBase; otherwise the effect
        /// is left unchanged.
        /// </summary>
        void Pnl_DragOver(object sender, DragEventArgs e)
        {
            string[] formats = e.Data.GetFormats();
            foreach (string format in formats)
            {
                TabPageBase page = e.Data.GetData(format) as TabPageBase;
                if (page != null)
                {
                    e.Effect = DragDropEffects.Move;
                    break;
                }
            }
        }

        void TabControlEX_DragOver(object sender, DragEventArgs e)
        {
            string[] formats = e.Data.GetFormats();
            foreach (string format in formats)
            {
                TabPageBase page = e.Data.GetData(format) as TabPageBase;
                if (page != null)
                {
                    e.Effect = DragDropEffects.Move;
                    break;
                }
            }
        }

        void TabControlEX_DragEnter(object sender, DragEventArgs e)
        {
            string[] formats = e.Data.GetFormats();
            foreach (string format in formats)
            {
                TabPageBase page = e.Data.GetData(format) as TabPageBase;
                if (page != null)
                {
                    e.Effect = DragDropEffects.Move;
                    break;
                }
            }
        }
        /// <summary>
        /// If nothing is selected, this selects the first page that is not a CanSelectPage and
        /// returns without calling Refresh. If every page is a CanSelectPage, or there are none, it
        /// only repaints.
        /// </summary>
        public void RefreshEX()
        {
            if (this.SelectedTab == null)
            {
                foreach (TabPage page in TabPages)
                {
                    if (page is CanSelectPage)
                    { }
                    else
                    {
                        this.SelectedTab = page;
                        return;
                    }
                }
            }
            this.Refresh();
        }

        void TabControlEX_DragDrop(object sender, DragEventArgs e)
        {
            string[] formats = e.Data.GetFormats();
            foreach (string format in formats)
            {
                TabPageBase page = e.Data.GetData(format) as TabPageBase;
                if (page != null)
                {
                    // Dropping a page on its own control changes nothing except clearing the drag
                    // origin.
                    if (page.Parent != this)
                    {
                        TabControlEX eX = page.Parent as TabControlEX;
                        this.TabPages.Add(page);
                        eX.RefreshEX();
                    }
                    SysAD.TabCtrlCollection.ClearDragTarget();
                }
            }
        }

        void TabControlEX_MouseDown(object sender, MouseEventArgs e)
        {
            SysAD.TabCtrlCollection.ClearDragTarget();
            // Any press first clears the old origin. Only a single left click records a new one,
            // so double-clicks and other buttons never start a drag.
            if (e.Button != MouseButtons.Left || e.Clicks >= 2) return;
            SysAD.TabCtrlCollection.SetupDragTarget(e.X, e.Y);
        }

        void TabControlEX_Selected(object sender, TabControlEventArgs e)
        {
            if (this._icon)
            {
                foreach (TabPage tp in TabPages)
                {
                    try
                    {
                        // Index 1 is the selected icon and index 0 the unselected one, so exactly
                        // the newly selected page shows the selected icon.
                        tp.ImageIndex = (tp == e.TabPage) ? 1 : 0;
                    }
                    catch
                    { }
                }

            }

            TabPageBase tpb = e.TabPage as TabPageBase;
            // Gives the page a hook on every selection. TabPageBase.Active does nothing unless a
            // subclass overrides it.
            if (tpb != null) tpb.Active();
        }

        public void AddSideTool(ISideTool sideTool)
        {
            // ImageIndex 0 starts the page with the unselected icon. The cast on the next line
            // requires every side tool to be a Control.
            TabPageBase tp = new TabPageBase(sideTool.Text) { Name = sideTool.Name, ImageIndex = 0 };
            tp.Controls.Add((Control)sideTool);
            this.TabPages.Add(tp);
        }

        public class ClickCanselectedTabArgs : EventArgs
        {
            private TabPage _selectedTab = null;
            public ClickCanselectedTabArgs(TabPage selectedTab)
            {
                this.SelectedTab = selectedTab;
            }

            public TabPage SelectedTab
            {
                get { return this._selectedTab; }
                set { this._selectedTab = value; }
            }
        }



        /// <summary>
        /// Returning true cancels the selection of the clicked CanSelectPage, and returning false
        /// lets it go through.
        /// </summary>
        public delegate bool ClickCanselectedTabHandler(object sender, ClickCanselectedTabArgs e);
        public event ClickCanselectedTabHandler ClickCanselectedTab;
        void TabControlEX_Selecting(object sender, TabControlCancelEventArgs e)
        {
            if (e.TabPage is CanSelectPage)
            {
                // With no subscriber the result is null and the selection is cancelled. With
                // several subscribers, only the value returned by the last one counts.
                bool? cancel = ClickCanselectedTab?.Invoke(this, new ClickCanselectedTabArgs(e.TabPage));
                if (cancel != null) e.Cancel = (bool)cancel;
                else e.Cancel = true;
            }
            else
            {
                TabPageBase _base = e.TabPage as TabPageBase;
                if (_base != null)
                {
                    if (this.SelectedTab != null)
                    {
                        // Shifts the history. For example, it starts with both slots empty;
                        // leaving tab A gives A and empty; leaving B gives A and B; leaving C
                        // gives B and C.
                        if (beforeTabName[0].Length == 0) beforeTabName[0] = this.SelectedTab.Name;
                        else if (beforeTabName[1].Length == 0) beforeTabName[1] = this.SelectedTab.Name;
                        else
                        {
                            beforeTabName[0] = beforeTabName[1];
                            beforeTabName[1] = this.SelectedTab.Name;
                        }
                    }
                }
            }
        }

        public string SelectedKey
        {
            get
            {
                // Returns an empty string when no tab is selected.
                return SelectedTab != null ? this.SelectedTab.Name : "";
            }
            set
            {
                // A key matching no page clears the selection. Otherwise the first page whose Name
                // equals the value is selected.
                if (TabPages.ContainsKey(value) == true)
                {
                    foreach (TabPage page in this.TabPages)
                    {
                        if (page.Name == value)
                        {
                            this.SelectedTab = page;
                            return;
                        }
                    }
                }
                else
                    this.SelectedTab = null;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // A drag starts only with the left button held, a recorded origin, and the pointer
            // moved outside the region the collection reports for that origin.
            if (e.Button == MouseButtons.Left &&
                SysAD.TabCtrlCollection.HasDragRect &&
                !SysAD.TabCtrlCollection.Contains(e.X, e.Y))

            {
                if (this.TabCount < 1) return;

                // The tab is found from the stored press point rather than the current pointer, so
                // the drag carries the tab that was pressed.
                System.Drawing.Point pt = SysAD.TabCtrlCollection.MousePoint;
                TabPage page = GetTabPageByTab(pt);
                if (page is CanSelectPage) return;
                if (page != null)
                {
                    dragingPage = page;
                    // The page object itself is the drag data, which is what the drop handlers
                    // look for as a TabPageBase.
                    base.DoDragDrop(page, DragDropEffects.Move);
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            SysAD.TabCtrlCollection.ClearDragTarget();
        }

        protected override void OnQueryContinueDrag(QueryContinueDragEventArgs e)
        {
            switch (e.Action)
            {
                case DragAction.Drop:
                    // A drop is handled here only when the cursor is outside the main form's
                    // client area. Drops inside the window are left to the DragDrop handlers.
                    Point pt = SysAD.MainForm.PointToClient(Cursor.Position);
                    if (!SysAD.MainForm.ClientRectangle.Contains(pt))
                    {
                        if (this.dragingPage != null)
                        {
                            // BeforeControl is read before the page moves, so it records this
                            // control as the page's original container.
                            frmPopup frm = new frmPopup() { BeforeControl = (TabControl)this.dragingPage.Parent };
                            // The popup's tab control is emptied so that it holds only the dragged
                            // page.
                            frm.TabMain.TabPages.Clear();
                            frm.TabMain.TabPages.Add(this.dragingPage);
                            // Runs after the page has left, so this control can pick another
                            // selection.
                            this.RefreshEX();
                            frm.Show();
                            frm.Location = Cursor.Position;
                            this.dragingPage = null;
                        }
                    }
                    break;
                case DragAction.Cancel:
                    break;
                case DragAction.Continue:
                    break;
            }
            base.OnQueryContinueDrag(e);
        }

        /// <summary>
        /// Returns the first tab whose header rectangle contains the point, or null if the point is
        /// not on any header.
        /// </summary>
        private TabPage GetTabPageByTab(Point pt)
        {
            TabPage page = null;
            for (int i = 0; i < TabPages.Count; i++)
            {
                if (this.GetTabRect(i).Contains(pt))
                {
                    page = TabPages[i];
                    break;
                }
            }
            return page;
        }

        private int FindIndex(TabPage page)
        {
            for (int i = 0; i < TabPages.Count; i++)
            {
                if (TabPages[i] == page) return i;
            }
            return -1;
        }
    }

    public class TabPageBase : TabPage
    {
        public TabPageBase() : base() { }
        public TabPageBase(string text) : base(text) { }

        /// <summary>
        /// Called by TabControlEX each time this page becomes selected.
        /// </summary>
        public virtual void Active() { }

        /// <summary>
        /// The base implementation ignores the command and returns null.
        /// </summary>
        public virtual object DoCommand(string Command, params object[] Param)
        {
            return null;
        }

        public Control Content
        {
            get
            {
                // Gives the first child control, or null when the page is empty.
                return this.Controls.Count > 0 ? this.Controls[0] : null;
            }
            set
            {
                this.Controls.Add(value);
            }
        }
    }

    /// <summary>
    /// A page that TabControlEX never selects directly. Clicking it raises ClickCanselectedTab
    /// instead, and it cannot be dragged or auto-selected.
    /// </summary>
    public class CanSelectPage : TabPageBase
    {
        public CanSelectPage() : base() { }
    }

}
