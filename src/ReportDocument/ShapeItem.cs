/*
 * Base for drawable photo annotations. Subclasses draw themselves scaled by a magnification,
 * hit-test points and follow drags. The selection flag and the grab offset live only in memory,
 * not in XML attributes.
 */
using System.Drawing;
using System.Xml;
using MinoLia.XmlExtension;

namespace SiteSurveyReportMaker.ReportDocument
{
    public abstract class ShapeItem : ItemBase
    {
        /// <summary>
        /// mag is the same factor CreatePaintImage passes, so shapes scale with the rendered image.
        /// </summary>
        public abstract void Draw(System.Drawing.Graphics g,float mag);
        public abstract bool HitTest(float X, float Y, float mag);
        public bool Selected {  get { return _selected; }  set { _selected = value;  } }
        protected bool _selected = false;

        public abstract void DrawDraging(Graphics g, PointF mousePoint, float mag);
        public abstract void MoveTo(PointF mousePoint, float mag);

        /// <summary>
        /// Kept for drag handling; this class only stores it.
        /// </summary>
        protected PointF _selectOffset = new PointF();
        public PointF SelectOffset { get { return _selectOffset; } set { _selectOffset = value; } }

        public ShapeItem(string localname, XmlDocument doc) : base(localname, doc) { }
    }
}
