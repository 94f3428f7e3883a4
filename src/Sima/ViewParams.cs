/*
 * Holds the SIMA view state as static fields shared across the program: the picture box and scroll
 * bars, the scale and magnification, the origin and the drawn extent. SetOrigin and SetScale store
 * the new value and then tell each registered scroll bar to refresh.
 */
using System.Windows.Forms;

namespace SiteSurveyReportMaker.Sima
{
    public static class ViewParams
    {
        public static PictureBox PBOX = null;
        public static HScrollBarEX HScroll = null;
        public static VScrollBarEX VScroll = null;
        public static double Mag = 0.0;

        public static long ViewScale = 1000;
        public static double GOX = 0.0;
        public static double GOY = 0.0;
        public static double MinY { get; set; }=0.0;
        public static double MaxY { get; set; } = 0.0; 
        public static double MinX { get; set; } = 0.0; 
        public static double MaxX { get; set; } = 0.0; 
        public static double CenterX { get { return (MinX+MaxX)/2.0; } }
        public static double CenterY { get { return (MinY+MaxY)/2.0; } }
        /// <summary>
        /// The cast truncates toward zero, so -3.7 becomes -3 and 3.7 becomes 3.
        /// </summary>
        public static int IntMinY { get { return (int)MinY; } }
        public static int IntMaxY { get { return (int)MaxY; } }
        public static int IntMinX { get { return (int)MinX; } }
        public static int IntMaxX { get { return (int)MaxX; } }

        public static void SetOrigin(double gx, double gy)
        {
            GOX = gx;
            GOY = gy;
            if (HScroll != null)
                HScroll.ChangeOrignValue();
            if (VScroll != null)
                VScroll.ChangeOrignValue();
        }
        public static void SetScale(long scale)
        {
            ViewScale = scale;
            // Mag is derived from the scale alone: ViewScale 1000 gives 3.77952 and 500 gives
            // 7.55904; it stays 0.0 until SetScale is first called.
            Mag = 3.77952 / (ViewScale/ 1000.0);
            if (HScroll != null)
                HScroll.ChangeScaleValue();
            if (VScroll != null)
                VScroll.ChangeScaleValue();
        }
    }
}
