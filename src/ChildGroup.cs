/*
 * Panel that shows a caption label docked at the top over a flow-layout area filling the rest, and
 * children added through Controls go into the flow area instead of the panel itself. While it has
 * a parent, it follows that parent's SizeChanged event and sets its own height to the parent's
 * client height.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SiteSurveyReportMaker
{
    public class ChildGroup : Panel
    {
        private Label mvarTitle;
        private FlowLayoutPanel mvarInner;
        private Control mvarParent;
        private ChildGroup()
        {
            mvarTitle = new Label() { Dock = DockStyle.Top };
            mvarInner = new FlowLayoutPanel() { Dock = DockStyle.Fill };
            base.Controls.AddRange(new Control[] { mvarTitle, mvarInner });
            this.ParentChanged += CallParentChanged;
        }
        public new Control.ControlCollection Controls { get { return mvarInner.Controls; } }
        private void CallParentChanged(object sender, EventArgs e)
        {
            if (mvarParent != null) mvarParent.SizeChanged -= CallSizeChanged;
            mvarParent = this.Parent;
            if (mvarParent != null) mvarParent.SizeChanged += CallSizeChanged;
        }
        private void CallSizeChanged(object sender, EventArgs e)
        {
            this.Height = this.Parent.ClientRectangle.Height;
        }
        public new string Text 
        {
            get { return null; }
            set { mvarTitle.Text = value; }
        }
    }
}
