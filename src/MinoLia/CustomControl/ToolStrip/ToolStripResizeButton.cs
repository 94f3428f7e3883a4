/*
 * Toggles the owning form between maximized and normal. On first paint, the button hooks the
 * form's Resize so that mvarMaximize and the icon follow the window state. Clicks then choose
 * Normal or Maximized from that flag.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using FenvaRa;

namespace MinoLia.CustomControl.ToolStrip
{
	public class ToolStripResizeButton :ToolStripButton
	{
		bool mvarMaximize =false;
		bool mvarAttach = false;

        public ToolStripResizeButton() : base()
		{
			this.AutoSize = false;
			this.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.Image = Common.ResourceManager.GetObject("Window_MaximumSize") as Image;
			this.ImageTransparentColor = Color.Magenta;
			this.Size = new Size(46,22);
			this.ToolTipText = "最大化/元に戻す";
			this.Paint += ToolStripResizeButton_Paint;
			this.Click += CallClick;
		}

		private void ToolStripResizeButton_Paint(object sender, PaintEventArgs e)
		{
			// The form is reached through the parent ToolStrip, which may not be set at
			// construction. mvarAttach keeps the handler from being subscribed again.
			if(mvarAttach==false )
				if(this.Parent is System.Windows.Forms.ToolStrip p)
					if(p.FindForm() is Form frm)
			{
				frm.Resize += Frm_Resize;
				// Runs once right away so the icon matches a form that is already maximized.
				Frm_Resize(frm, new EventArgs());
				mvarAttach = true;
			}
		}

		private void CallClick(object sender, EventArgs e)
		{
			if(this.Parent is System.Windows.Forms.ToolStrip p)
				if(p.FindForm() is Form frm)
					if(mvarMaximize)
						frm.WindowState = FormWindowState.Normal;
					else
						frm.WindowState = FormWindowState.Maximized;
		}

		private void Frm_Resize(object sender, EventArgs e)
		{
			if(sender is Form frm)
				switch(frm.WindowState)
				{
					case FormWindowState.Maximized:
					mvarMaximize =true;
					this.Image = Common.ResourceManager.GetObject("Window_NormalSize") as Image;
					break;
					// Normal and Minimized both count as not maximized.
					default:
					mvarMaximize =false;
					this.Image = Common.ResourceManager.GetObject("Window_MaximumSize") as Image;
					break;
				}
		}

	}

}
