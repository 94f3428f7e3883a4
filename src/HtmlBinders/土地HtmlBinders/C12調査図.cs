/*
 * Fills body 12Body2 with one row, 512pt high, whose 31-column cell holds a drop target for the
 * land's 調査図 image.
 */
using SiteSurveyReportMaker.ReportDocument;
using System.Windows.Forms;
using SiteSurveyReportMaker.TargetObject;

namespace SiteSurveyReportMaker.HtmlBinders.土地HtmlBinders
{
	public class C12調査図 : TableEelement
	{
		protected Land _land;

		public C12調査図(Land land, HtmlDocument doc) : base(doc, "12Body2")
		{
			_land = land;

			InitBody();
		}

		public void InitBody()
		{
			ActiveKey = "12Body2";
			ActiveBody.Clear();
			var tr18 = ActiveBody.NewRow("height:512.0pt");
			var t18 = tr18.CreateCell("ClassName:xblank", "Colspan:31", "tx-align:CenterMiddle");
			new PictureDropableImage(t18.Element, _land, "調査図", 499, 457, "調査図をドロップしてください。");
			ActiveBody.AllRowSet();
		}
	}
}
