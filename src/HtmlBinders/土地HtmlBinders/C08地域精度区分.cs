/*
 * Builds three table rows and inserts them after the element passed as before. The first two rows
 * hold the 地域区分 radio group with a caption under each choice, and the third holds the seven-choice
 * 精度区分 group. Each group's inputs are registered with an HtmlXmlAttributeBindingRadio tied to
 * land, and both binders are added to elementHandler. Cells go into rowList through CreateCell and
 * NewRow2, and the rows are inserted only after all of them are built.
 */
using SiteSurveyReportMaker.ReportDocument;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SiteSurveyReportMaker.HtmlBinders.土地HtmlBinders
{
	public class C08地域精度区分 : ReportTableMultiRow
	{
		public C08地域精度区分(List<object> elementHandler, ItemBase land, HtmlElement before) : base(elementHandler, before, null)
		{
			_thisElement.Style = "height:18.0pt";
			// The binder's Key becomes the name attribute shared by the group's inputs, and a
			// shared name is what makes HTML radios mutually exclusive.
			var radiobinder = new HtmlXmlAttributeBindingRadio(land, "地域区分", "地域区分");
			elementHandler.Add(radiobinder);

			// This heading has rowspan 2, so the caption row below starts without a heading cell.
			// The first row adds up to 4+4+4+2+5+2+5+5 = 31 columns.
			CreateCell(null, "ClassName:xHeading02", "Colspan:4", "rowspan:2", "Border:b,r", "InnerText:地域区分", "tx-align:CenterMiddle");
			CreateCell(null, "ClassName:xCellInside F09", "Colspan:4", "Border:t", "tx-align:CenterMiddle");
			AddRadio(radiobinder, 4, "市街地地域","市街地地域");

			CreateCell(null, "ClassName:xCellInside F09", "Colspan:2", "Border:t", "tx-align:CenterMiddle");
			AddRadio(radiobinder, 5, "村落_農耕地域","村落・農耕地域");

			CreateCell(null, "ClassName:xCellInside F09", "Colspan:2", "Border:t", "tx-align:CenterMiddle");
			AddRadio(radiobinder, 5, "山林_原野地域","山林・原野地域");

			CreateCell(null, "ClassName:xCellInside F09", "Colspan:5", "Border:t", "tx-align:CenterMiddle");

			// The caption row adds up to 5+3+3+4+4+3+5 = 27 columns, plus the 4 taken by the
			// spanning heading.
			NewRow2("height:18.0pt");
			CreateCell(null, "ClassName:xCellInside F09", "Colspan:5", "Border:b", "tx-align:CenterMiddle");
			CreateCell(null, "ClassName:xCellInside F09", "Colspan:3", "Border:b", "InnerText:（甲2まで）", "tx-align:CenterMiddle");
			CreateCell(null, "ClassName:xCellInside F09", "Colspan:3", "Border:b", "tx-align:CenterMiddle");

			CreateCell(null, "ClassName:xCellInside F09", "Colspan:4", "Border:b", "InnerText:　　（乙1まで）", "tx-align:CenterMiddle");
			CreateCell(null, "ClassName:xCellInside F09", "Colspan:4", "Border:b", "tx-align:CenterMiddle");
			CreateCell(null, "ClassName:xCellInside F09", "Colspan:3", "Border:b", "InnerText:（乙3まで）", "tx-align:CenterMiddle");

			CreateCell(null, "ClassName:xCellInside F09", "Colspan:5", "Border:b", "tx-align:CenterMiddle");


			NewRow2("height:36.0pt");
			CreateCell(null, "ClassName:xHeading02", "Colspan:4", "tx-align:CenterMiddle").SetMultiLineText("地図等の\\精度区分");
			var radiobinder2 = new HtmlXmlAttributeBindingRadio(land, "精度区分", "精度区分Radio");
			// display:flex lays the seven input and label pairs out in one line inside a single
			// 27-column cell.
			var td = CreateCell(null, "ClassName:xCellInside F09", "Colspan:27", "tx-align:CenterMiddle", "display:flex");
			// Each choice's text is also the input's value, so choosing 乙1 gives the value "乙1".
			foreach(var str in new string[] {"甲1","甲2","甲3","乙1","乙2","乙3","なし"})
			{
				var input = _document.CreateElement("input");
				input.SetAttribute("type", "radio");
				input.SetAttribute("name", radiobinder2.Key);
				input.SetAttribute("value", str);
				td.Element.AppendChild(input);

				var span = _document.CreateElement("span");
				span.InnerText = str + "　";
				td.Element.AppendChild(span);

				// Every input must be registered with the binder, or that choice would not be
				// tracked.
				radiobinder2.SetRadio(input);
			}
			elementHandler.Add(radiobinder2);

			// Moving before to each inserted row keeps rowList order. If every row went after the
			// original element, they would come out reversed.
			foreach (var tr in rowList)
			{
				before.InsertAdjacentElement(HtmlElementInsertionOrientation.AfterEnd, tr);
				before = tr;
			}
		}

		/// <summary>
		/// Uses Column table columns: one cell holds the radio input, and a label cell spans the
		/// rest. For example, Column 5 gives a 1-column input cell and a Colspan:4 label.
		/// </summary>
		protected void AddRadio(HtmlXmlAttributeBindingRadio binder,int Column,string sValue, string sText)
		{
			var td1 = CreateCell(null, "ClassName:xCellInside F09", "Border:t", "tx-align:RightMiddle");
			var input1 = _document.CreateElement("input");
			input1.SetAttribute("type", "radio");
			input1.SetAttribute("name", binder.Key);
			input1.SetAttribute("value", sValue);
			td1.Element.AppendChild(input1);

			var td = CreateCell(null, "ClassName:xCellInside F09", $"Colspan:{Column-1}", "Border:t", "tx-align:CenterMiddle");
			var div = _document.CreateElement("div");
			div.InnerText = sText;
			td.Element.AppendChild(div);

			binder.SetRadio(input1);
		}
	}
}
