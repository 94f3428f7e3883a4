/*
 * Builds the その他必要な事項 row of body 07Body2, with a heading cell, a text area bound to the land's
 * AnotherNecessaryItem and a ▼ button that opens a template dialog. Choosing a template with OK
 * writes the result into both the shown text and the bound item.
 */
using System;
using SiteSurveyReportMaker.ReportDocument;
using SiteSurveyReportMaker.TargetObject;
using System.Windows.Forms;
using SiteSurveyReportMaker.Windows;
using MinoLia;

namespace SiteSurveyReportMaker.HtmlBinders.土地HtmlBinders
{
	public class C07現地の状況 : TableEelement
	{
		private Land _land;
		private AnotherNecessaryItem _anotherNecessaryItem;
		
		protected InputTextArea textA;

		public C07現地の状況(Land land, HtmlDocument doc) : base(doc, "07Body2")
		{
            _land = land;
			// This is cached before InitBody runs because the text area and TemplateInput both use
			// it.
			_anotherNecessaryItem = _land.AnotherNecessaryItem;
			InitBody();
		}

		public void InitBody()
		{
			ActiveKey = "07Body2";
			// Clearing first lets InitBody start from an empty body each time it is called.
			ActiveBody.Clear();
			var tr9 = ActiveBody.NewRow("height:32pt");
			tr9.CreateCell("ClassName:xHeading02","Colspan:4","InnerText:その他\n必要な事項","tx-align:CenterMiddle");
			var td = tr9.CreateCell("Colspan:26","tx-align:CenterMiddle");
			// This is kept in a field so TemplateInput can read the current text and overwrite it.
			textA = new InputTextArea(td.Element, _anotherNecessaryItem); 

			var e = tr9.CreateCell("Border:L,R","tx-align:LeftTop").Element;
			var eb = _document.CreateElement("button");
			eb.InnerText = "▼";
			eb.Style = "width:100%;font-size:9px;height:100%";
			eb.Click += TemplateInput;
			e.AppendChild(eb);
			ActiveBody.AllRowSet();
		}

		private void TemplateInput(object sender, HtmlElementEventArgs e)
		{
			try
			{
				// The dialog opens with the current text, and the land comes from
				// SysAD.Info.SelectedLand rather than _land.
				var win = new frmDocumentTemplate()
				{
					ActiveText = textA.Element.InnerText,
					SelectedLand = SysAD.Info.SelectedLand.Land,
					TemplatePath = "土地実地調査書/K07現地の状況/その他必要な事項"
				};
				if (win.ShowDialog() == DialogResult.OK)
				{
					// Both are set: the element for what is shown, the item for the stored data.
					this.textA.Element.InnerText = win.ResultString;
					_anotherNecessaryItem.InnerText = win.ResultString;
				}
			}
			catch (Exception ex)
			{
				// Exceptions here are shown through MsgBox.DebugShow instead of leaving the click
				// handler.
				MsgBox.DebugShow(ex, "");
			}
		}
    }
}
