/*
 * Hosts a Panel in a ToolStrip that stretches over the strip's leftover width and works as a drag
 * handle for the form. A left drag moves the form, and a double-click toggles between maximized
 * and normal. GetPreferredSize shares the remaining width equally among all such panels on the
 * strip.
 */
using System.Windows.Forms;
using System.Drawing;

namespace MinoLia.CustomControl.ToolStrip
{
	public class ToolStripSpringDragPanel :ToolStripControlHost
	{
		private Panel mvarBody;

		public ToolStripSpringDragPanel() : this(new Panel())
		{
		}

		public ToolStripSpringDragPanel(Panel body) : base(body)
		{
			mvarBody = body;
			mvarBody.MouseDown += CallMouseDown;
			mvarBody.MouseMove += CallMouseMove;
			mvarBody.MouseDoubleClick += CallMouseDoubleClick;
		}

		private void CallMouseDoubleClick(object sender, MouseEventArgs e)
		{
			if(this.Parent is System.Windows.Forms.ToolStrip p)
				if(p.FindForm() is Form frm)
					switch(frm.WindowState)
					{
						case FormWindowState.Maximized:
						frm.WindowState = FormWindowState.Normal;
						break;
						default:
						frm.WindowState = FormWindowState.Maximized;
						break;
					}
		}

		/// <summary>
		/// The point where the left button went down, in panel coordinates. It is never cleared, so
		/// moves rely on the left-button test.
		/// </summary>
		private Point? mvarPoint;
		private void CallMouseMove(object sender, MouseEventArgs e)
		{
			if(mvarPoint != null && (e.Button & MouseButtons.Left) == MouseButtons.Left)
				if(this.Parent.FindForm() is Form frm)
			{
				// Shifts the form by the pointer's offset from the grab point. Example: grabbed at
				// (10,5) and moved to (14,5), the form moves 4 pixels right. The panel moves with
				// the form, so the pointer stays on the grab point.
				frm.Left += e.X - ((Point)mvarPoint).X;
				frm.Top += e.Y - ((Point)mvarPoint).Y;
			}
		}

		private void CallMouseDown(object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left ) mvarPoint = new Point(e.X, e.Y);
		}

		public override Size GetPreferredSize(Size constrainingSize)
		{
			// On overflow or in a vertical strip, no stretching is done.
			if(this.IsOnOverflow || this.Owner.Orientation == Orientation.Vertical)
				return this.DefaultSize;

			int width = this.Owner.DisplayRectangle.Width;
			if(this.Owner.OverflowButton.Visible )
			{
				width = width - this.Owner.OverflowButton.Width - this.Owner.OverflowButton.Margin.Horizontal;
			}

			// Example: a 500-pixel strip with no overflow, items 100 and 60 wide with 2-pixel
			// margins, and two spring panels with no margin gives 500-102-62=336, so each panel
			// gets 168.
			int spirngboxCount=0;
			foreach(ToolStripItem item in this.Owner.Items)
			{
				if(item.IsOnOverflow) continue;

				if(item is ToolStripSpringDragPanel )
				{
					spirngboxCount++;
					width -= item.Margin.Horizontal;
				}
				else
				{
					width = width - item.Width - item.Margin.Horizontal;
				}
			}

			if(spirngboxCount>1)
				width = width/spirngboxCount;

			// Never narrower than 10 pixels, even when fixed items use up the strip.
			if(width<10)
				width = 10;

			var preferredSize = base.GetPreferredSize(constrainingSize);
			preferredSize.Width = width;
			return preferredSize;
		}
	}

}
