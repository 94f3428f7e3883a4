/*
 * Stores a straight line as an XML-backed ShapeItem named "GLine", together with its normal and
 * selected colours and dash style. Coordinates are kept unscaled and multiplied by the
 * magnification for drawing and hit testing. HitTest records a grab offset, which DrawDraging and
 * MoveTo use to preview and then apply a drag.
 */
namespace SiteSurveyReportMaker.ReportDocument
{
	public class LineShape : ShapeItem
	{
		public LineShape(System.Xml.XmlDocument doc) : base("GLine" , doc)
		{
		}

		/// <summary>
		/// Endpoints are swapped as a pair so that X1 &lt;= X2 while the segment stays the same. Y1
		/// may still be greater than Y2, as in a line that rises to the right.
		/// </summary>
		public LineShape(System.Xml.XmlDocument doc,float X1, float Y1, float X2, float Y2 , System.Drawing.Color Normal , System.Drawing.Color Select , System.Drawing.Drawing2D.DashStyle dashStyle , float _mag) : base("GLine",doc)
		{
			this.Normal = Normal;
			this.Select = Select;
			if(X2>=X1)
			{
				SetAttributeHelper("X1", X1/_mag);
				SetAttributeHelper("X2", X2/_mag);
				SetAttributeHelper("Y1", Y1/_mag);
				SetAttributeHelper("Y2", Y2/_mag);
			}
			else
			{
				SetAttributeHelper("X1", X2/_mag);
				SetAttributeHelper("X2", X1/_mag);
				SetAttributeHelper("Y1", Y2/_mag);
				SetAttributeHelper("Y2", Y1/_mag);
			}

			SetAttributeHelper("DashStyle", dashStyle);
		}

		protected float _x1 => GetAttributeHelper<float>("X1" , 0);
		protected float _x2 => GetAttributeHelper<float>("X2", 0);
		protected float _y1 => GetAttributeHelper<float>("Y1", 0);
		protected float _y2 => GetAttributeHelper<float>("Y2", 0);
		protected System.Drawing.Color Normal
		{
			get
			{
				var c = GetAttributeHelper<string>("Normal", "0.0.0.0").Split('.');
				return System.Drawing.Color.FromArgb(byte.Parse(c[0]) , byte.Parse(c[1]) , byte.Parse(c[2]) , byte.Parse(c[3]));
			}
			set
			{
				var c = string.Format("{0}.{1}.{2}.{3}" , value.A ,value.R , value.G , value.B);
				SetAttributeHelper("Normal", c);
			}
		}
		protected System.Drawing.Color Select
		{
			get
			{
				var c = GetAttributeHelper<string>("Select", "0.0.0.0").Split('.');
				return System.Drawing.Color.FromArgb(byte.Parse(c[0]), byte.Parse(c[1]), byte.Parse(c[2]), byte.Parse(c[3]));
			}
			set
			{
				var c = string.Format("{0}.{1}.{2}.{3}", value.A, value.R, value.G, value.B);
				SetAttributeHelper("Select", c);
			}
		}
		protected System.Drawing.Drawing2D.DashStyle DashStyle => GetAttributeHelper<System.Drawing.Drawing2D.DashStyle>("DashStyle", System.Drawing.Drawing2D.DashStyle.Solid);


		/// <summary>
		/// Rejects points outside the bounding box first. Vertical and horizontal lines are then
		/// accepted within one pixel. Otherwise the expected Y rise at the click's X distance from
		/// the first endpoint is compared with the actual rise.
		/// </summary>
		public override bool HitTest(float X, float Y, float mag)
		{
			if (Left * mag > X) return false;
			if (Top * mag > Y) return false;
			if (Right * mag < X) return false;
			if (Bottom * mag < Y) return false;
			if (_x1 == _x2 && System.Math.Abs(X - _x1*mag) < 1) return true;
			if (_y1 == _y2 && System.Math.Abs(Y - _y1 * mag) < 1) return true;
			var L = X - _x1 * mag;
			if (L != 0)
			{
				float x;
				if (_y2 >= _y1)
				{
					// Expected rise equals slope times L. For a line from (0,0) to (10,10) at mag
					// 1, a click at (5,6) gives L=5 and x=5; since |5-6| is under 2, it counts as
					// a hit.
					x = (_y2 * mag - _y1 * mag) / (_x2 * mag - _x1 * mag) * L;
				}
				else
				{
					x = (_y1 * mag - _y2 * mag) / (_x1 * mag - _x2 * mag) * L;
				}

				if (System.Math.Abs(x - (Y - _y1 * mag))*mag < 2)
				{
					_selectOffset = new System.Drawing.PointF(Left*mag - X, Top*mag - Y);
					return true;
				}
			}
			else
			{
				// A click exactly at the first endpoint's X is accepted without a slope check.
				_selectOffset = new System.Drawing.PointF(Left * mag - X, Top * mag - Y);
				return true;
			}
			return false;
		}

		public override void Draw(System.Drawing.Graphics g, float mag)
		{
			System.Drawing.Pen pen;
			if (Selected)
				pen = new System.Drawing.Pen(Select, 5);
			else
				pen = new System.Drawing.Pen(Normal, 5);
			pen.DashStyle = DashStyle;
			g.DrawLine(pen, _x1 * mag, _y1 * mag , _x2 * mag, _y2 * mag);
		}

		public float Left => _x1 <= _x2 ? _x1 : _x2;
		public float Right => _x1 >= _x2 ? _x1 : _x2;
		public float Top => _y1 <= _y2 ? _y1 : _y2;
		public float Bottom => _y1 >= _y2 ? _y1 : _y2;

		public override void DrawDraging(System.Drawing.Graphics g, System.Drawing.PointF mousePoint,float mag)
		{
			var pen = new System.Drawing.Pen(Select, 5) { DashStyle = DashStyle};
			float x1 = 0, y1 = 0,x2=0,y2=0;
			if (_y2 > _y1)
			{
				x1 = mousePoint.X + _selectOffset.X;
				y1 = mousePoint.Y + _selectOffset.Y;
				x2 = x1 + (Right - Left)*mag;
				y2 = y1 + (Bottom - Top)*mag;
			}
			else
			{
				x1 = mousePoint.X + _selectOffset.X;
				y2 = mousePoint.Y + _selectOffset.Y;
				x2 = x1 + (Right - Left)*mag;
				y1 = y2 + (Bottom - Top)*mag;
			}

			g.DrawLine(pen , x1 , y1 ,x2 ,y2);
		}

		public override void MoveTo(System.Drawing.PointF mousePoint,float mag)
		{
			float _X1 = 0, _Y1 = 0, _X2 = 0, _Y2 = 0;
			// When Y1 is the top, the new Y1 is the dragged top. Otherwise Y2 takes the top and Y1
			// is placed one height below it, so the line keeps its direction.
			if (_y2 > _y1)
			{
				_X1 = (mousePoint.X + _selectOffset.X) / mag;
				_Y1 = (mousePoint.Y + _selectOffset.Y) / mag;
				_X2 = _X1 + Right - Left;
				_Y2 = _Y1 + Bottom - Top;
			}
			else
			{
				_X1 = (mousePoint.X + _selectOffset.X) / mag;
				_Y2 = (mousePoint.Y + _selectOffset.Y) / mag;
				_X2 = _X1 + Right - Left;
				_Y1 = _Y2 + Bottom - Top;
			}
			SetAttributeHelper("X1", _X1);
			SetAttributeHelper("Y1", _Y1);
			SetAttributeHelper("X2", _X2);
			SetAttributeHelper("Y2", _Y2);
		}
	}
}
