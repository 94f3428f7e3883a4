/*
 * Adds a close button for a title-bar-like ToolStrip: a fixed 46x22 image button whose click
 * closes the form owning its parent ToolStrip, and does nothing when it is not on a ToolStrip
 * inside a form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FenvaRa;

namespace MinoLia.CustomControl.ToolStrip
{
	public class ToolStripCloseButton :ToolStripButton
	{
        public ToolStripCloseButton() : base()
		{
			this.AutoSize = false;
			this.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.Image = Common.ResourceManager.GetObject("Close_16x") as Image;
			this.ImageTransparentColor = Color.Magenta;
			this.Size = new Size(46,22);
			this.ToolTipText = "閉じる";
			this.Click += ClickCloseButton;
		}
		private void ClickCloseButton(object sender, EventArgs e)
		{
			if(this.Parent is System.Windows.Forms.ToolStrip p)
				if(p.FindForm() is Form frm)frm.Close();
		}
	}

}
