/*
 * Tool strip that acts as a radio group for ToolStripButtonX items. Clicking one stores its Mode
 * as the group mode, checks every button with that mode and unchecks the rest. Only items added
 * through AddItems get the click handler.
 */
using System;
using System.Windows.Forms;

namespace SiteSurveyReportMaker.Sima
{
    public class ToolStripGroup : ToolStrip
    {
        public int Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }
        public int _mode = 0;

        public ToolStripGroup()
        {}

        /// <summary>
        /// ToolStripItemを追加する。ToolStripButtonXは表示状態を制御する。
        /// </summary>
        /// <param name="Items"></param>
        public void AddItems(params ToolStripItem[] Items)
        {
            foreach (ToolStripItem item in Items)
            {
                this.Items.Add(item);

                var tsb = item as ToolStripButtonX;
                if (tsb != null)
                {
                    // Plain ToolStripItems are added without a handler, so they never change the
                    // group mode.
                    tsb.Click += Btn_Click;
                }
            }
        }
        private void Btn_Click(object sender, EventArgs e)
        {
            var tsb = sender as ToolStripButtonX;
            if (tsb != null)
            {
                _mode = tsb.Mode;
                foreach (ToolStripItem item in Items)
                {
                    var tsbtn = item as ToolStripButtonX;
                    if (tsbtn != null)
                    {
                        // Matching is by Mode rather than by sender, so two buttons sharing a mode
                        // are checked together.
                        if (tsbtn.Mode == _mode) tsbtn.Checked = true;
                        else tsbtn.Checked = false;
                    }
                }
            }
        }
    }
}
