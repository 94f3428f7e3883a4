/*
 * Flow layout panel that keeps its original colours for title labels and uses a 120-pixel label
 * width. It stores these before switching its own background to ControlDark.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MinoLia.ApplicationDesigner
{
    public class FlowPanel : FlowLayoutPanel
    {
        public Color LabelBackColor;
        public Color LabelForeColor;
        public int LabelWidth;

        public FlowPanel()
        {
            LabelBackColor = BackColor;
            LabelForeColor = ForeColor;
            LabelWidth = 120;
            BackColor = SystemColors.ControlDark;
        }
    }
}
