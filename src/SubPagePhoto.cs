/*
 * Tab page with no content of its own beyond TabPageBase.
 */
using System.Windows.Forms;
using MinoLia;

namespace SiteSurveyReportMaker
{
    public class SubPagePhoto : TabPageBase
    {
        public SubPagePhoto()
            : base()
        {
        }
    }
}
