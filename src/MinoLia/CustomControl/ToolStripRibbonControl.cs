/*
 * Hosts an owner-drawn TabCtrl of RibbonPages inside a ToolStrip and stretches it over the strip's
 * free width. Selecting a tab is vetoed when the page's CanSelectAndOpen is false. After a
 * selection or a double-click, SelectViewPage reports the page and its PageBase. SetActiveRibbon
 * selects a page by key and expands the ribbon only if that page has controls. TabCtrl collapses
 * to a 22-pixel tab row or expands to 163 pixels.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using MinoLia.CustomControl.Ribbon;
using FenvaRa;
using System.Drawing;

namespace MinoLia.CustomControl
{
    public class ToolStripRibbonControl : ToolStripControlHost
    {
        protected TabCtrl mvarBody;
        /// <summary>
        /// Handlers receive the ribbon name, a command string and the page's PageBase, and use them
        /// to show the matching view.
        /// </summary>
        public event SelectViewPageEventHandler SelectViewPage;

        /// <summary>
        /// Called with empty strings, it turns off visual styles for the tab control, so its look
        /// comes from TabCtrl.OnPaint.
        /// </summary>
        [DllImport("uxtheme.dll", EntryPoint = "SetWindowTheme")]
        private static extern int SetWindowTheme(IntPtr hwnd, string subAppName, string subIdList);

        /// <summary>
        /// Only this constructor wires the handlers; a subclass using the protected constructor
        /// gets none of them.
        /// </summary>
        public ToolStripRibbonControl() : this(new TabCtrl())
        {
            mvarBody.Selected += MvarBody_Selected;
            mvarBody.Selecting += MvarBody_Selecting;
            mvarBody.MouseDoubleClick += MvarBody_MouseDoubleClick;
        }

        private void MvarBody_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (this.mvarBody.SelectedTab is RibbonPage r)
            {
                // Like Selected, this passes the tab's Text as the command.
                SelectViewPage?.Invoke(this, new SelectViewPageEventArgs(r.Name, r.Text, r.ParentPage));
            }
        }

        public TabCtrl Body => mvarBody;
        protected ToolStripRibbonControl(TabCtrl body) : base(body)
        {
            mvarBody = body;

            // Reading Handle creates the window before it is themed.
            try { SetWindowTheme(mvarBody.Handle, "", ""); }
            catch (DllNotFoundException) { }  // uxtheme.dll のない環境（Mono）
        }
		public RibbonPage SelectedRibbon
		{
			get {return mvarBody.SelectedTab as RibbonPage;}
			set {mvarBody.SelectedTab = value;}
		}

        public void SetActiveRibbon(string Key)
		{
            // TabPageCollection looks up keys by each page's Name.
            if (this.TabPages.ContainsKey(Key))
			{
                var _tp = this.TabPages[Key];
                if (_tp is RibbonPage _rp)
                    {
                    this.SelectedRibbon = _rp;
                    // A page without command controls collapses the ribbon to its tab row.
                    this.Expanded = _rp.HasCommandButton;
                    
                    // Here both the name and the command are the page Name. When the selected tab
                    // changes, Selected has already fired, so handlers hear of it twice.
                    SelectViewPage?.Invoke(this, new SelectViewPageEventArgs(_rp.Name, _rp.Name, _rp.ViewPage));
                }
            }
        }

        public bool Expanded {
            get => ((TabCtrl)this.Control).Expanded;
            set => ((TabCtrl)this.Control).Expanded = value;
        }
        public System.Windows.Forms.TabControl.TabPageCollection TabPages => mvarBody.TabPages;

        private void MvarBody_Selected(object sender, TabControlEventArgs e)
        {
            if (this.mvarBody.SelectedTab is RibbonPage r)
            {
                try
                {
                    // Exceptions thrown by handlers are shown through MsgBox.Show rather than
                    // escaping the tab control's event.
                    SelectViewPage?.Invoke(this, new SelectViewPageEventArgs(r.Name, r.Text, r.ParentPage));
                }
                catch (Exception ex)
                {
                    MsgBox.Show(ex, "");
                }
            }
        }

        private void MvarBody_Selecting(object sender, TabControlCancelEventArgs e)
        {
            if (e.TabPage is RibbonPage r)
                e.Cancel = !r.CanSelectAndOpen;


        }

        /// <summary>
        /// Uses the same width sharing as ToolStripSpringDragPanel but counts only
        /// ToolStripRibbonControl items. Any spring panel on the same strip is treated as a
        /// fixed-width item.
        /// </summary>
        public override Size GetPreferredSize(Size constrainingSize)
        {
            if (this.IsOnOverflow || this.Owner.Orientation == Orientation.Vertical)
                return this.DefaultSize;

            int width = this.Owner.DisplayRectangle.Width;
            if (this.Owner.OverflowButton.Visible)
            {
                width = width - this.Owner.OverflowButton.Width - this.Owner.OverflowButton.Margin.Horizontal;
            }

            int spirngboxCount = 0;
            foreach (ToolStripItem item in this.Owner.Items)
            {
                if (item.IsOnOverflow) continue;

                if (item is ToolStripRibbonControl)
                {
                    spirngboxCount++;
                    width -= item.Margin.Horizontal;
                }
                else
                {
                    width = width - item.Width - item.Margin.Horizontal;
                }
            }

            if (spirngboxCount > 1)
                width = width / spirngboxCount;

            if (width < 10)
                width = 10;

            var preferredSize = base.GetPreferredSize(constrainingSize);
            preferredSize.Width = width;
            return preferredSize;
        }
        #region

        public delegate void SelectViewPageEventHandler(object sednder, SelectViewPageEventArgs e);
        public class SelectViewPageEventArgs : EventArgs
		{
			public string Command;
            public string RibbonName;
			public PageBase ViewPage;
            
            /// <summary>
            /// The second argument becomes Command, so callers choose what to pass as the command.
            /// </summary>
            public SelectViewPageEventArgs(string ribbonName, string commander, PageBase pViewPage)
			{
				Command = commander;
				ViewPage = pViewPage;
                RibbonName = ribbonName;
			}
		}
        #endregion----------------------------------

        public class TabCtrl : TabControl
        {
            /// <summary>
            /// The height saved at collapse. Expanded reads false only when mvarExpanded is false
            /// and this is nonzero.
            /// </summary>
            private int beforeHeight = 0;
            private bool mvarExpanded = true;
            
            public TabCtrl()
            {
                // UserPaint hands all drawing to OnPaint below.
                this.SetStyle(ControlStyles.UserPaint, true);
                this.DoubleBuffered = true;
                this.ResizeRedraw = true;
                this.Click += TabCtrl_Click;
                SizeMode = TabSizeMode.Fixed;
                ItemSize = new Size(96, 19);
                Appearance = TabAppearance.Normal;
                Multiline = false;
            }

            private void TabCtrl_Click(object sender, EventArgs e)
            {
                // Clicking while collapsed re-expands only when the selected page has a view.
                if (!Expanded)
                {
                    if (this.SelectedTab is RibbonPage r)
                    {
                        if (r.HasView) Expanded = true;
                    }
                }
            }

            public bool Expanded
            {
                get => !(!mvarExpanded && (beforeHeight != 0));
				set{
					bool bExpand = true;
                    mvarExpanded = value;
					if( mvarExpanded == bExpand )
					{
						// Expanding always sets a fixed 163 pixels; beforeHeight only feeds the
						// getter.
						this.Height = 163;
						if( SelectedTab != null) SelectedTab.Refresh();
						return;
					}
				beforeHeight = this.Height;
				// 22 pixels leaves just the 19-pixel tab row visible.
				this.Height = 22;
				}
            }


            protected override void OnPaint(PaintEventArgs e)
            {
                try 
                {
                    base.OnPaint(e);

                    e.Graphics.FillRectangle(SystemBrushes.Control, this.ClientRectangle);
                    if (TabPages.Count == 0) return;

                    var thisTab = TabPages[this.SelectedIndex];
                    // The frame rectangle is enlarged by 2 pixels up and left and by 3 pixels down
                    // and right around the selected page.
                    var thisRect = new Rectangle(thisTab.Bounds.X - 2, thisTab.Bounds.Y - 2, thisTab.Bounds.Width + 5, thisTab.Bounds.Height + 5);
                    if (TabRenderer.IsSupported) TabRenderer.DrawTabPage(e.Graphics, thisRect);

                    for (int i = 0; i < this.TabPages.Count; i++)
                    {
                        thisTab = TabPages[i];
                        Rectangle tabRect = this.GetTabRect(i);

                        System.Windows.Forms.VisualStyles.TabItemState state;
                        if (!this.Enabled) { state = System.Windows.Forms.VisualStyles.TabItemState.Disabled; }
                        else if (this.SelectedIndex == i) { state = System.Windows.Forms.VisualStyles.TabItemState.Selected; }
                        else { state = System.Windows.Forms.VisualStyles.TabItemState.Normal; }

                        // draw additional part...
                        if (this.SelectedIndex == i)
                        {
                            // The selected tab is enlarged toward the page side so that it joins
                            // the page frame.
                            if (this.Alignment == TabAlignment.Top)
                            {
                                tabRect.Height += 1;
                            }
                            else if (this.Alignment == TabAlignment.Bottom)
                            {
                                tabRect.Y -= 2;
                                tabRect.Height += 2;
                            }
                            else if (this.Alignment == TabAlignment.Left)
                            {
                                tabRect.Width += 1;
                            }
                            else if (this.Alignment == TabAlignment.Right)
                            {
                                tabRect.X -= 2;
                                tabRect.Width += 2;
                            }
                        }
                        Size texsize;
                        // For left or right tabs, width and height are swapped for the text
                        // bitmap.
                        if (Alignment == TabAlignment.Left || Alignment == TabAlignment.Right)
                            texsize = new Size(tabRect.Height, tabRect.Width);
                        else texsize = tabRect.Size;

                        string name = thisTab.Text;
                        // Zero-sized tabs are skipped, since a Bitmap cannot have a zero
                        // dimension.
                        if (texsize.Width <= 0 || texsize.Height <= 0) continue;
                        // Draw string
                        Bitmap bmp = new Bitmap(texsize.Width,texsize.Height);
                        Graphics gx = Graphics.FromImage(bmp);

                        if (state == System.Windows.Forms.VisualStyles.TabItemState.Selected)
                        {
                            StringFormat sf = new StringFormat();
                            sf.Alignment = StringAlignment.Center;
                            sf.LineAlignment = StringAlignment.Center;
                            var grdRect = new Rectangle(0, 0, texsize.Width, texsize.Height);
                            // The selected tab is navy with white centred text and an orange line
                            // across the top.
                            gx.FillRectangle(Brushes.Navy, grdRect);
                            gx.DrawString(thisTab.Text, thisTab.Font, Brushes.White, grdRect, sf);
                            gx.DrawRectangle(Pens.Orange, new Rectangle(0, 0, bmp.Width, 1));

                            sf.Dispose();
                        }
                        else{
                            StringFormat sf = new StringFormat();
                            sf.Alignment = StringAlignment.Center;
                            sf.LineAlignment = StringAlignment.Center;
                            var grdRect = new Rectangle(0, 0, texsize.Width, texsize.Height);
                            // Unselected tabs are white with black centred text.
                            gx.FillRectangle(Brushes.White, grdRect);
                            gx.DrawString(thisTab.Text, thisTab.Font, Brushes.Black, grdRect, sf);
                        }
                        gx.Dispose();
                        e.Graphics.DrawImage(bmp, tabRect.X, tabRect.Y, bmp.Width, bmp.Height);
                        bmp.Dispose();
                    }
                }
                catch (Exception ex) { MsgBox.DebugShow(ex, ""); }
            }
        }

    }
}
