/*
 * Provides a ribbon page base that shows the trial-mode background image, plus a dictionary of
 * TabControlEX controls by name that also records where a mouse drag started.
 */
using MinoLia.CustomControl.Ribbon;
using System.Collections.Generic;
using SiteSurveyReportMaker.Properties;

namespace SiteSurveyReportMaker
{
    public abstract class RibbonPageEX : RibbonPage
    {
        public RibbonPageEX()
        {
            if (SysAD.TrialMode) ContentPanel.BackgroundImage = SSRM.試用版;
        }
    }

    public class TabControlCollection : Dictionary<string, TabControlEX>
    {

        /// <summary>
        /// True from SetupDragTarget until ClearDragTarget, while a drag box is recorded.
        /// </summary>
        public bool HasDragRect => dragBoxFromMouseDown != System.Drawing.Rectangle.Empty;

        public bool Contains(int X,int Y)
        {
            return false;
        }
        public void ClearDragTarget()
        {
            dragBoxFromMouseDown = System.Drawing.Rectangle.Empty;
            _mouseDownPointX = 0;
            _mouseDownPointY = 0;
        }
        /// <summary>
        /// Records a box of twice the system drag size centred on the press point. For a 4×4 drag
        /// size at (100, 50), the box starts at (96, 46) and is 8×8.
        /// </summary>
        public void SetupDragTarget(int x,int y)
        {
            var dragSize = System.Windows.Forms.SystemInformation.DragSize;
            dragBoxFromMouseDown = new System.Drawing.Rectangle(x - dragSize.Width, y - dragSize.Height, dragSize.Width * 2, dragSize.Height * 2);
            MouseDownPointX = x;
            MouseDownPointY = y;
        }

        /// <summary>
        /// The point stored by SetupDragTarget, or (0, 0) after ClearDragTarget.
        /// </summary>
        public System.Drawing.Point MousePoint => new System.Drawing.Point(_mouseDownPointX, _mouseDownPointY);

        private int _mouseDownPointX = 0;
        private int _mouseDownPointY = 0;

        public int MouseDownPointX { get => _mouseDownPointX; set => _mouseDownPointX = value; }
        public int MouseDownPointY { get => _mouseDownPointY; set => _mouseDownPointY = value; }

        System.Drawing.Rectangle dragBoxFromMouseDown = System.Drawing.Rectangle.Empty;

    }
}
