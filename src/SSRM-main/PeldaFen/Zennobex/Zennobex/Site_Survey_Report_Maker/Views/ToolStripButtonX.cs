using System.Windows.Forms;

namespace SiteSurveyReportMaker.Sima
{
    public class ToolStripButtonX : ToolStripButton
    {
        public int Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }
        public int _mode = 0;

        public ToolStripButtonX()
        { }
    }
}
