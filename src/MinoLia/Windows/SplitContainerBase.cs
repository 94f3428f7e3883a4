/*
 * Extends a split container with a 12-pixel splitter that, in vertical orientation, shows three
 * small images at its middle. Clicking the upper image collapses Panel1 toward its minimum size,
 * and clicking the lower image pushes the splitter to the right edge. After each move, the size of
 * the fixed panel is recorded so SplitterSetOrign can restore it later. Helper properties place a
 * fill-docked content control, or side containers docked toward the splitter, in each panel.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace MinoLia.Windows
{
	public class SplitContainerBase : SplitContainer
	{
		public SplitContainerBase()
		{
			this.SplitterWidth = 12;
			this.SplitterMoved += SplitContainerBase_SplitterMoved;
			this.Paint += SplitContainerBase_Paint;
			this.MouseHover += SplitContainerBase_MouseHover;
			this.MouseClick += SplitContainerBase_MouseClick;
		}

		void SplitContainerBase_MouseClick(object sender, MouseEventArgs e)
		{
			// The hit box matches the upper image, drawn at SplitterDistance+1 and height/2-28.
			// For example, with distance 200 and height 400, the box covers x 201–207 and y
			// 172–187.
			Rectangle l_R = new Rectangle(this.SplitterDistance + 1, ClientSize.Height / 2 - 28, 7, 16);
			if (l_R.Contains(e.Location))
			{
				// The new distance is Panel1's minimum size plus 40 pixels, so a minimum of 0
				// leaves a 40-pixel Panel1.
				this.SplitterDistance = this.Panel1MinSize + 40;
			}
			else
			{
				// This box matches the lower image, at height/2+12.
				l_R = new Rectangle(this.SplitterDistance + 1, ClientSize.Height / 2 + 12, 7, 16);
				if (l_R.Contains(e.Location))
					this.SplitterDistance = this.ClientSize.Width - this.SplitterWidth;
			}
		}

		void SplitContainerBase_MouseHover(object sender, EventArgs e)
		{
			// Hover draws on a fresh Graphics, so the images are repainted outside a Paint event.
			DrawSub(this.CreateGraphics());
		}

		private void SplitContainerBase_Paint(object sender, PaintEventArgs e)
		{
			DrawSub(e.Graphics);
		}

		private void DrawSub(Graphics g)
		{
			// Only vertical orientation draws anything. The three images sit 20 pixels apart
			// vertically, at -28, -8 and +12 from the middle of the client height.
			switch (this.Orientation)
			{
				case System.Windows.Forms.Orientation.Horizontal:
					break;
				case System.Windows.Forms.Orientation.Vertical:
					g.DrawImage((System.Drawing.Image)FenvaRa.Common.ResourceManager.GetObject("SplitterVMoveLeft"), SplitterDistance + 1, ClientSize.Height / 2 - 28);
					g.DrawImage((System.Drawing.Image)FenvaRa.Common.ResourceManager.GetObject("SplitterVMid"), SplitterDistance + 1, ClientSize.Height / 2 - 8);
					g.DrawImage((System.Drawing.Image)FenvaRa.Common.ResourceManager.GetObject("SplitterVMoveRight"), SplitterDistance + 1, ClientSize.Height / 2 + 12);

					break;
				default:
					break;
			}
		}

		/// <summary>
		/// This holds the fixed panel's width in pixels and is null when no panel is fixed or
		/// nothing has been recorded yet.
		/// </summary>
		private int? _FirstFixedPanelSize = null;
		private void SplitContainerBase_SplitterMoved(object sender, SplitterEventArgs e)
		{
			switch (this.FixedPanel)
			{
				case System.Windows.Forms.FixedPanel.Panel1:
					_FirstFixedPanelSize = this.SplitterDistance;
					break;
				case System.Windows.Forms.FixedPanel.Panel2:
					// Panel2's size is measured from the right edge: with width 800 and distance
					// 600, the recorded size is 200.
					_FirstFixedPanelSize = ClientSize.Width - this.SplitterDistance;
					break;
				default:
					_FirstFixedPanelSize = null;
					break;
			}
		}

		/// <summary>
		/// The getter reports 0 when nothing is recorded, and the setter lets a caller seed the
		/// size before any move.
		/// </summary>
		public int FirstFixedPanelSize { get { return _FirstFixedPanelSize.HasValue ? _FirstFixedPanelSize.Value : 0; } set { _FirstFixedPanelSize = value; } }

		/// <summary>
		/// This restores the recorded size: with Panel2 fixed, width 900 and a stored 200, the
		/// distance becomes 700. Nothing happens when no size is stored or no panel is fixed, and
		/// exceptions from out-of-range distances are ignored.
		/// </summary>
		public void SplitterSetOrign()
		{
			if (_FirstFixedPanelSize.HasValue)
			{
				try
				{
					switch (this.FixedPanel)
					{
						case System.Windows.Forms.FixedPanel.Panel1:
							this.SplitterDistance = _FirstFixedPanelSize.Value;
							break;
						case System.Windows.Forms.FixedPanel.Panel2:
							this.SplitterDistance = ClientSize.Width - _FirstFixedPanelSize.Value;
							break;
					}
				}
				catch { }
			}
		}
		public Control Panel1Contents
		{
			get { return this.Panel1.Controls.Count > 0 ? this.Panel1.Controls[0] : null; }
			set
			{
				// Panel1's setter replaces everything already in the panel. Panel2's setter only
				// adds, so its getter returns whichever control is at index 0.
				this.Panel1.Controls.Clear();
				value.Dock = DockStyle.Fill;
				this.Panel1.Controls.Add(value);
			}
		}

		public Control Panel2Contents
		{
			get { return this.Panel2.Controls.Count > 0 ? this.Panel2.Controls[0] : null; }
			set
			{
				value.Dock = DockStyle.Fill;
				this.Panel2.Controls.Add(value);
			}
		}

		public IPanelSideContainer Panel1RightSideContents
		{
			get
			{
				// The getter returns the first control in Panel1 that implements
				// IPanelSideContainer and is docked right.
				foreach (Control itm in this.Panel1.Controls)
				{
					var l_Result = itm as IPanelSideContainer;
					if (l_Result != null)
						if (itm.Dock == DockStyle.Right)
							return l_Result;
				}
				return null;
			}
			set
			{
				value.Dock = DockStyle.Right;
				// Setting this back-reference lets the side container reach the splitter it sits
				// in.
				value.ParentSplitter = this;
				this.Panel1.Controls.Add(value as Control);
			}
		}

		public IPanelSideContainer Panel2LeftSideContents
		{
			get
			{
				// This is the mirror of Panel1RightSideContents: the first IPanelSideContainer in
				// Panel2 that is docked left.
				foreach (Control itm in this.Panel2.Controls)
				{
					var l_Result = itm as IPanelSideContainer;
					if (l_Result != null)
						if (itm.Dock == DockStyle.Left)
							return l_Result;
				}
				return null;
			}
			set
			{
				value.Dock = DockStyle.Left;
				value.ParentSplitter = this;
				this.Panel2.Controls.Add(value as Control);
			}
		}
	}
}
