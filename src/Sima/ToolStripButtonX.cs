/*
 * Tool-strip button carrying an integer mouse mode, with constants naming five SIMA view modes;
 * ToolStripGroup reads Mode to decide which buttons are checked.
 */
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
        /// <summary>
        /// The property and this public field share one value.
        /// </summary>
        public int _mode = 0;

        /// <summary>
        /// SIMA表示のマウスモード
        /// </summary>
        public static class MODE
        {
            public const int HAND_SELECT = 0;
            public const int POINT_SELECT = 1;
            public const int ZOOM_INOUT = 2;
            public const int TURN_PHOT = 3;
            public const int AREA_POINT_SELECT = 4;
        }

        public ToolStripButtonX()
        { }
    }
}
