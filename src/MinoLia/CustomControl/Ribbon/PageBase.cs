/*
 * PageBase is a panel that fills its parent; subclasses must supply Active and InitDocumentData
 * and may override DoCommand, which returns null by default. ParentContainer walks up the control
 * chain to the nearest SplitContainer. RibbonGroupPanel lays out a set of controls top-down in a
 * flow panel, with a caption label along the bottom and a one-pixel gray divider on the right. Its
 * width starts as an estimate taken from the controls and is then reset after each layout of the
 * flow panel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace MinoLia.CustomControl.Ribbon
{
	public abstract class PageBase : Panel
	{
		public PageBase()
		{
			this.Dock = DockStyle.Fill;
		}

		public ToolStripRibbonControl ParentCtrl
		{
			get
			{
				return null;
			}
		}

        virtual public object DoCommand(string Command, params object[] Param)
        {
            return null;
        }

        public abstract void Active(string Command = "");
        public abstract void InitDocumentData();

        public SplitContainer ParentContainer
		{
			get{
				Control targetctrl = this.Parent;
				if(targetctrl != null)
				{
				// The loop stops at the first SplitContainer or at the top of the chain, so the
				// cast yields null when there is no SplitContainer.
				while(targetctrl != null && !(targetctrl is SplitContainer))
					targetctrl = targetctrl.Parent;
				return targetctrl as SplitContainer;
				}
				return null;
			}
		}

    }

    public class RibbonGroupPanel : Panel {
        Label label;
        FlowLayoutPanel panel;
        public RibbonGroupPanel(string GroupText = "", params Control[] controls) : base() {

            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.BackColor = Color.Transparent;
            panel = new FlowPanel() {
                Dock = DockStyle.Fill,
                FlowDirection = FlowDirection.TopDown,
                Padding = new Padding(8, 0, 8, 0)
            };
            label = new Label() {
                BackColor = Color.Transparent,
                Dock = DockStyle.Bottom,
                TextAlign = System.Drawing.ContentAlignment.MiddleCenter
            };

            Controls.AddRange(
                new Control[] {
                    panel,
                    label,
                    new PictureBox() { BackColor = Color.Gray, BorderStyle = BorderStyle.None, Dock = DockStyle.Right, Width = 1 }
                }
            );
            if (GroupText.Length > 0)
                label.Text = GroupText;
            this.Height += label.Height;
			// Width tracks the largest Right seen plus 8 of padding. For example, controls with
			// Right 40 and then 90 give 48 and then 98.
			int width = 0;
            foreach (Control ctrl in controls) {
				panel.Controls.Add(ctrl);
				if(ctrl.Right>width)
					width = ctrl.Right + 8;

			}
            this.Width = width;

            // After each layout, the width is replaced by the flow panel's preferred width for its
            // current height plus one pixel, the width of the divider.
            panel.Layout += Panel_SizeChanged;
        }

        private void Panel_SizeChanged(object sender, EventArgs e)
        {
            Width = panel.GetPreferredSize(new Size(0, panel.Height)).Width + 1;
        }

        /// <summary>
        /// Hides Control.Text so that the group caption is stored in the bottom label.
        /// </summary>
        public string Text
        {
            get => label.Text;
            set => label.Text = value;
        }
    }

    public class FlowPanel : FlowLayoutPanel
    {
        public FlowPanel():base()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }
    }
}
