/*
 * Wraps a tr element and builds table cells in it. Each CreateCell overload creates a td, applies
 * style directives through TableCell or HtmlGlowableTableCell, places any given content inside and
 * appends the cell to the row at once. It also builds unattached text inputs and buttons for
 * callers to put into cells.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker.HtmlBinders
{
    public class TableRow : HtmlElementWrapper
    {
        protected ItemBase _target;
        public TableRow(HtmlElement row, HtmlDocument doc):base(row, doc)
        {
        }
        /// <summary>
        /// Applies the same height-only filter as TBody.NewRow; for example, ("height:18pt",
        /// "width:5cm") keeps only "height:18pt". Any ";;" left by entries ending in ";" is
        /// collapsed.
        /// </summary>
        public TableRow(HtmlDocument doc, params string[] styles) : base(doc.CreateElement("tr"), doc)
        {
            if (styles.Length > 0)
            {
                List<string> styleList = new List<string>();
                foreach (var style in styles)
                {
                    switch (style.Split(':')[0].ToLower())
                    {
                        case "height":
                            break;
                        default:
                            continue;
                    }
                    styleList.Add(style);
                }
                _body.Style = string.Join(";", styleList.ToArray()).Replace(";;", ";");
            }
        }

        public void AppendCell(HtmlGlowableTableCell cell)
        {
            AppendChild(cell);
        }
        /// <summary>
        /// Write-only: assigning an array appends each cell's element to the row in array order.
        /// </summary>
        public NewCell[] AppendCells
        {
            set {
                foreach(NewCell cell in value)
                {
                    AppendChild(cell.Element);
                }
            }
        }

        public TableCell CreateCell(params (string,string)[] styles)
        {
            HtmlElement td = CreateElement("td");
            // The styles are applied to the td before it is appended.
            TableCell cell = new TableCell(td, _doc, styles);
            AppendChild(td);
            return cell;
        }

        public TableCell CreateCell(params string[] styles)
        {
            HtmlElement td = Document.CreateElement("td");
            TableCell cell = new TableCell(td, _doc, styles);
            AppendChild(td);
            return cell;
        }
        public TableCell CreateCell(HtmlInputCtrl inputCtrl, params string[] styles)
        {
            HtmlElement td = Document.CreateElement("td");
            TableCell cell = new TableCell(td, _doc, styles);
            // The control's Body goes inside the td, and the control is also registered in
            // SysAD.土地実地HtmlWrapper.
            td.AppendChild(inputCtrl.Body);
            AppendChild(td);
            SysAD.土地実地HtmlWrapper.Add(inputCtrl);
            return cell;
        }

        public HtmlGlowableTableCell CreateCell(params Tuple<string,string>[] parameter)
        {
            HtmlGlowableTableCell tableCell = new HtmlGlowableTableCell(_doc.CreateElement("TD"), _doc);
            tableCell.InitElement(parameter);
            AppendChild(tableCell);
            return tableCell;
        }



        public TableCell CreateCell(HtmlElement elm1, params string[] styles)
        {
            HtmlElement td = CreateElement("td");
            TableCell cell = new TableCell(td, _doc, styles);
            cell.Element.AppendChild(elm1);
            AppendChild(td);
            return cell;
        }

        public ItemBase Target { get => _target; set => _target = value; }

        /// <summary>
        /// Creates a text input holding the given value but does not append it; passing it to
        /// CreateCell(HtmlElement, ...) places it in a cell.
        /// </summary>
        public HtmlElement CreateInputText(string Value,string style = "")
        {
            HtmlElement input = CreateElement("input");
            input.SetAttribute("type", "text");
            input.SetAttribute("value", Value);
            if (style.Length > 0) input.Style = style;
            return input;
        }
        /// <summary>
        /// Button counterpart of CreateInputText, also left unattached.
        /// </summary>
        public HtmlElement CreateInputButton(string Value, string style = "")
        {
            HtmlElement input = CreateElement("input");
            input.SetAttribute("type", "button");
            input.SetAttribute("value", Value);
            if (style.Length > 0) input.Style = style;
            return input;
        }


    }
}
