/*
 * Fills body 11Body with a photo table of two side-by-side panels, 現況 and 立会. Each panel has a
 * drop target image, a shooting-date cell and a remarks text box, all tied to attributes of the
 * land. The rows are built in order: pictures, then dates, then remarks. ColSpan and AStyle build
 * name and value pairs that are passed to 日付Cell as extra parameters.
 */
using System;
using SiteSurveyReportMaker.ReportDocument;
using System.Windows.Forms;
using SiteSurveyReportMaker.TargetObject;

namespace SiteSurveyReportMaker.HtmlBinders.土地HtmlBinders
{
	public class C11画像情報 : TableEelement
	{
		private Land _land;
		protected RegistrationCause _registrationCause;

		public C11画像情報(Land land, HtmlDocument doc) : base(doc,"11Body")
		{
			_land = land;
			_registrationCause = _land.RegistrationCause;
			InitBody();
		}

		public void InitBody()
		{
			ActiveKey = "11Body";
			ActiveBody.Clear();
			var tr17 = ActiveBody.NewRow("height:128.25pt");
			// RowSpan:3 makes this gray heading cover the picture, date and remark rows, so tr18
			// and tr19 begin with their label cells instead.
			tr17.CreateCell("background:#BFBFBF","font-size:10.0pt","Colspan:2","RowSpan:3","Border:t,r,b","InnerText:現況写真","tx-align:CenterMiddle");
			var t17 = tr17.CreateCell("ClassName:xblank","Colspan:14","Border:t,r","tx-align:CenterMiddle");
			new PictureDropableImage(t17.Element, _land, "現況", 214, 150, "現況写真をドロップしてください。");

			tr17.CreateCell("background:#BFBFBF","font-size:10.0pt","Colspan:2","RowSpan:3","Border:t,r,b","InnerText:立会写真","tx-align:CenterMiddle");
			var t18 = tr17.CreateCell("ClassName:xblank","Colspan:13","Border:t,r","tx-align:CenterMiddle");
			new PictureDropableImage(t18.Element, _land, "立会", 214, 150, "立会写真をドロップしてください。");

			var tr18 = ActiveBody.NewRow("height:14.25pt");
			tr18.CreateCell("ClassName:xblank","Colspan:5","InnerText:　　撮影年月日","tx-align:LeftMiddle");
			// 日付Cell.SetValue stores the chosen date in the land's 現況撮影日 attribute as long date
			// text. Its 9 columns plus the 5-column label match the 14-column picture cell above.
			tr18.AppendChild(new 日付Cell(_land , "現況撮影日", _document, ColSpan("9"), AStyle("white-space: nowrap;height:17.25pt")).Element);

			tr18.CreateCell("ClassName:xblank","Colspan:5","InnerText:　　撮影年月日","tx-align:LeftMiddle");
			// The 5 + 8 columns here match the 13-column 立会 picture cell.
			tr18.AppendChild(new 日付Cell(_land, "立会撮影日", _document, ColSpan("8"), AStyle("white-space: nowrap;height:17.25pt")).Element);

			var tr19 = ActiveBody.NewRow("height:14.25pt");
			tr19.CreateCell("ClassName:xblank","Colspan:5","Border:b","InnerText:　　備　　　考","tx-align:LeftMiddle");
			tr19.CreateCell(new HtmlTextBox(_document,_land,"現況備考"),"ClassName:xblank","Colspan:9","Border:b,r","tx-align:LeftMiddle");

			tr19.CreateCell("ClassName:xblank","Colspan:5","Border:b","InnerText:　　備　　　考","tx-align:LeftMiddle");
			tr19.CreateCell(new HtmlTextBox(_document,_land,"立会備考"),"ClassName:xblank","Colspan:9","Border:b,r","tx-align:LeftMiddle");
			ActiveBody.AllRowSet();
		}

		/// <summary>
		/// The pair goes into 日付Cell's params array, which 日付CellBase forwards to InitElement.
		/// </summary>
		protected Tuple<string,string> ColSpan(string _style)
		{
			return new Tuple<string, string>("ColSpan", _style);
		}
		protected Tuple<string, string> AStyle(string _style)
		{
			return new Tuple<string, string>("Style",_style);
		}
	}
}
