/*
 * Draws a text label as an XML-backed ShapeItem named "TextShape", placed on a white box that is
 * half-transparent when Transparent is set. Position and font size are stored unscaled. Draw
 * caches the measured pixel size, and HitTest and DrawDraging use that cached size.
 */
namespace SiteSurveyReportMaker.ReportDocument
{
	public class TextShape : ShapeItem
	{
		/// <summary>
		/// Pixel size measured by the last Draw at that call's mag. It stays 0 until the first
		/// Draw.
		/// </summary>
		private float DrawWidth = 0, DrawHeight = 0;
		/// <param name="mag">倍率</param>
		public TextShape(System.Xml.XmlDocument doc,string Text="",float X = 0, float Y = 0, float fontSize=10, string color="White",bool transparent= true,float mag = 0f) : base("TextShape", doc)
		{
			// Attributes are written only when X, Y and mag are all non-zero. Otherwise the
			// getters below fall back to their defaults.
			if (X != 0 && Y != 0 && mag != 0f)
			{
				SetAttributeHelper("Text", Text);
				SetAttributeHelper("X", X / mag);
				SetAttributeHelper("Y", Y / mag);
				SetAttributeHelper("FontSize", fontSize);
				SetAttributeHelper("FontColor", color);
				SetAttributeHelper("Transparent" ,transparent);

			}
		}

		public override void Draw(System.Drawing.Graphics g, float mag)
		{
			var font = new System.Drawing.Font("MS ゴシック", FontSize * mag);
			var sF = new System.Drawing.StringFormat();
			// Measurement wraps at 1000 pixels, so long text grows taller rather than wider than
			// that.
			var sz = g.MeasureString(Text, font, 1000, sF);

			// Gives alpha 128 for a transparent background and 255 for an opaque one.
			var alpha = 128 + (Transparent? 0:127);

			var brs = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(alpha , System.Drawing.Color.White));

			DrawWidth = sz.Width;
			DrawHeight = sz.Height;

			g.FillRectangle(brs, X * mag, Y * mag, sz.Width, sz.Height);
			g.DrawString(Text, font, new System.Drawing.SolidBrush( FontColor), X * mag, Y * mag);

			if (Selected)
			{
				g.DrawRectangle(System.Drawing.Pens.Gold, X * mag, Y * mag, sz.Width, sz.Height);
			}
		}

		public string Text => GetAttributeHelper<string>("Text", "");
		public float FontSize => GetAttributeHelper<float>("FontSize", 10);

		public System.Drawing.Color FontColor => GetAttributeHelper<System.Drawing.Color>("FontColor", System.Drawing.Color.White);
		public float X => GetAttributeHelper<float>("X", 0);
		public float Y => GetAttributeHelper<float>("Y", 0);

		public bool Transparent
		{
			get
			{
				return GetAttributeHelper<bool>("Transparent", true);
			}
		}


		/// <summary>
		/// Tests the click against the box cached by the last Draw, so the result depends on Draw
		/// having run at the current mag.
		/// </summary>
		public override bool HitTest(float _X, float _Y, float mag)
		{
			if (X * mag > _X) return false;
			if (Y * mag > _Y) return false;
			if (X * mag + DrawWidth < _X) return false;
			if (Y * mag + DrawHeight < _Y) return false;

			_selectOffset = new System.Drawing.PointF(X * mag - _X, Y * mag - _Y);
			return true;
		}

		public override void DrawDraging(System.Drawing.Graphics g, System.Drawing.PointF mousePoint, float mag)
		{

			// Draws no preview while the grab offset is (0,0).
			if (!_selectOffset.IsEmpty)
				g.DrawRectangle(System.Drawing.Pens.Gold, mousePoint.X + _selectOffset.X, mousePoint.Y + _selectOffset.Y, DrawWidth, DrawHeight);
		}

		public override void MoveTo(System.Drawing.PointF mousePoint, float mag)
		{
			// Only the top-left corner moves. The size is measured again on the next Draw.
			SetAttributeHelper("X", (mousePoint.X + _selectOffset.X) / mag);
			SetAttributeHelper("Y", (mousePoint.Y + _selectOffset.Y) / mag);
		}
	}
}
