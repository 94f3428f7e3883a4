/*
 * Holds one line segment scaled down by a magnification when built, and draws it with a 5-wide pen
 * in either its normal or its selected color, depending on Selected.
 */
using System.Windows.Forms;
using System.Drawing;

namespace SiteSurveyReportMaker.Sima
{
    public class GLine
    {
        protected float _x1;
        protected float _y1;
        protected float _x2;
        protected float _y2;
        protected Color _normal;
        protected Color _select;
        public bool Selected = false;

        public GLine(float X1, float Y1, float X2, float Y2, Color Normal, Color Select, float _mag)
        {
            _normal = Normal;
            _select = Select;

            // The endpoints are swapped as pairs when needed, so _x1 is never greater than _x2;
            // for example (10,0)-(4,2) is stored as (4,2)-(10,0), each divided by _mag.
            if (X2 >= X1)
            {
                _x1 = X1 / _mag;
                _x2 = X2 / _mag;
                _y1 = Y1 / _mag;
                _y2 = Y2 / _mag;
            }
            else
            {
                _x1 = X2 / _mag;
                _x2 = X1 / _mag;
                _y1 = Y2 / _mag;
                _y2 = Y1 / _mag;
            }
        }

        public void Draw(Graphics g, float mag = 1)
        {
            //補助線　太さ指定
            Pen p;
            if (Selected == true)
            {
                p = new Pen(_select, 5);

            }
            else
            {
                p = new Pen(_normal, 5);
            }
            g.DrawLine(p, _x1, _y1, _x2, _y2);
        }

    }
}
