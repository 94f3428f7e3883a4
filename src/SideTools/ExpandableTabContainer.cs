/*
 * Abstract tool-strip container whose default width is clamped so it never drops below 300.
 */
using System.Windows.Forms;

namespace SiteSurveyReportMaker.SideTools
{
    public abstract class ExpandableTabContainer : ToolStripContainer
    {
        public virtual int DefaultWidth
        {
            get { return _defaultWidth; }
            set
            {
                _defaultWidth = (value >= 300) ? value : 300;
            }
        }
        protected int _defaultWidth = 300;
    }
}
