/*
 * Wraps a WinForms CheckBox so it can sit on a ToolStrip, exposing its Checked state and
 * re-raising its CheckedChanged event as SelectedChanged with the host as sender. The subscribe
 * override wires the handler when the host attaches a control, and the unsubscribe override
 * removes it when the control is detached.
 */
using System;
using System.Windows.Forms;

namespace SiteSurveyReportMaker
{
    internal class ToolStripCheckBox : ToolStripControlHost
    {
        public ToolStripCheckBox()
             : base(new CheckBox())
        {
        }

        public CheckBox  CheckBox
        {
            get { return (CheckBox)Control; }
        }

        public bool Checked
        {
            get { return CheckBox.Checked; }
            set { CheckBox.Checked = value; }
        }

        protected override void OnSubscribeControlEvents(Control control)
        {
            base.OnSubscribeControlEvents(control);

            // Add event handler
            CheckBox checkbox = (CheckBox)control;
            checkbox.CheckedChanged += new EventHandler(CheckBox_SelectedChanged);
        }

        protected override void OnUnsubscribeControlEvents(Control control)
        {
            base.OnUnsubscribeControlEvents(control);

            // Remove event handler
            CheckBox checkbox = (CheckBox)control;
            // Removal works with a new delegate because delegates for the same method and target
            // compare equal.
            checkbox.CheckedChanged -= new EventHandler(CheckBox_SelectedChanged);
        }

        /// <summary>
        /// Raised when the check state changes.
        /// </summary>
        public event EventHandler SelectedChanged;

        private void CheckBox_SelectedChanged(object sender, EventArgs e)
        {
          
                if (SelectedChanged != null)
                {
                    SelectedChanged(this, e);
                }
        }
    }
}
