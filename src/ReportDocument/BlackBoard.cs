/*
 * Stores a filled blackboard rectangle as attributes of an XML-backed ShapeItem named
 * "BlackBoard". Coordinates are kept unscaled: they are divided by the magnification on creation
 * or move and multiplied by it for drawing and hit testing.
 */
namespace SiteSurveyReportMaker.ReportDocument
{
	public class BlackBoard : ShapeItem
	{
		public BlackBoard(System.Xml.XmlDocument doc) : base("BlackBoard" , doc)
		{
		}

		/// <summary>
		/// Each axis is sorted on its own so that X1 &lt;= X2 and Y1 &lt;= Y2. For example, corners
		/// (100,80) and (20,40) at mag 2 are stored as X 10..50 and Y 20..40.
		/// </summary>
		public BlackBoard(System.Xml.XmlDocument doc , float X1 , float Y1 , float X2 , float Y2, float mag) : base("BlackBoard" , doc)
		{
			if(X1 > X2)
			{
				SetAttributeHelper("X1", X2 / mag);
				SetAttributeHelper("X2", X1 / mag);
			}
			else
			{
				SetAttributeHelper("X1", X1 / mag);
				SetAttributeHelper("X2", X2 / mag);
			}
			if (Y1 > Y2)
			{
				SetAttributeHelper("Y1", Y2 / mag);
				SetAttributeHelper("Y2", Y1 / mag);
			}
			else
			{
				SetAttributeHelper("Y1", Y1 / mag);
				SetAttributeHelper("Y2", Y2 / mag);
			}
		}

		protected float _x1 => GetAttributeHelper<float>("X1", 0);
		protected float _x2 => GetAttributeHelper<float>("X2", 0);
		protected float _y1 => GetAttributeHelper<float>("Y1", 0);
		protected float _y2 => GetAttributeHelper<float>("Y2", 0);

		/// <summary>
		/// Inclusive bounds test against the stored corners, which relies on the constructor's
		/// ordering. A hit records the offset from the grab point to the top-left corner for later
		/// dragging.
		/// </summary>
		public override bool HitTest(float X, float Y , float mag)
		{
			if (_x1 * mag > X) return false;
			if (_y1 * mag > Y) return false;
			if (_x2 * mag < X) return false;
			if (_y2 * mag < Y) return false;

			_selectOffset = new System.Drawing.PointF(Left * mag - X, Top * mag - Y);
			return true;
		}

		public float Width => _x2 - _x1;
		public float Height => _y2 - _y1;
		public float Left => _x1 <= _x2 ? _x1 : _x2;
		public float Right => _x1 >= _x2 ? _x1 : _x2;
		public float Top => _y1 <= _y2 ? _y1 : _y2;
		public float Bottom => _y1 >= _y2 ? _y1 : _y2;

		public override void Draw(System.Drawing.Graphics g , float mag)
		{

			System.Drawing.Brush brs;
			if (Selected)
				brs = new System.Drawing.SolidBrush(System.Drawing.Color.Green);
			else
				brs = new System.Drawing.SolidBrush(System.Drawing.Color.DarkGreen);
			g.FillRectangle(brs, _x1 * mag, _y1 * mag, Width * mag, Height * mag);
			// Draws a white inner border inset 10 unscaled units on every side, which is why 20 is
			// taken off the width and height.
			g.DrawRectangle(new System.Drawing.Pen(System.Drawing.Color.White), (_x1 + 10) * mag, (_y1 + 10) * mag, (Width - 20) * mag, (Height - 20) * mag);
		}

		public override void DrawDraging(System.Drawing.Graphics g, System.Drawing.PointF mousePoint,float mag)
		{
			var pen = new System.Drawing.Pen(System.Drawing.Brushes.Yellow){DashStyle = System.Drawing.Drawing2D.DashStyle.Dash};
			float x1=0 , y1=0;
			if(_y2>_y1)
			{
				x1 = mousePoint.X + _selectOffset.X;
				y1 = mousePoint.Y + _selectOffset.Y;
			}
			else
			{
				x1 = mousePoint.X + _selectOffset.X;
				y1 = mousePoint.Y + _selectOffset.Y;
			}

			g.DrawRectangle(pen, x1, y1, Width * mag, Height * mag);
			pen.Dispose();
		}

		/// <summary>
		/// The new top-left corner is the mouse position plus the grab offset, divided by mag, and
		/// the size is kept. For example, a grab offset of (-6,-4) and a mouse at (46,24) with mag
		/// 2 give a top-left of (20,10).
		/// </summary>
		public override void MoveTo(System.Drawing.PointF mousePoint,float mag)
		{
			float _X1=0, _Y1=0, _X2 =0 , _Y2=0;
			if (_y2 > _y1)
			{
				_X1 = (mousePoint.X + _selectOffset.X)/mag;
				_Y1 = (mousePoint.Y + _selectOffset.Y)/mag;
				_X2 = _X1 + Right - Left;
				_Y2 = _Y1 + Bottom- Top;
			}
			else
			{
				_X1 = (mousePoint.X + _selectOffset.X)/mag;
				_Y2 = (mousePoint.Y + _selectOffset.Y)/mag;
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
