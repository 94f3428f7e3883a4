/*
 * Builds the two-row 登記目的 block in the 01Body section for one land. The block has a number cell
 * spanning both rows, then checkboxes and one text box, each bound to the land under its key. The
 * body is cleared, the rows are added, and AllRowSet runs at the end. Any exception is shown
 * through MsgBox instead of propagating.
 */
using System;

using System.Windows.Forms;

using MinoLia;

using SiteSurveyReportMaker.ReportDocument;

using static SiteSurveyReportMaker.SysAD;

namespace SiteSurveyReportMaker.HtmlBinders.土地HtmlBinders
{
    public class C01登記目的 : TableEelement
    {
        public C01登記目的(HtmlDocument doc, Land land, int TargetNo) : base(doc, "01Body")
        {
            ActiveKey = "01Body";
            ActiveBody.Clear();
            try
            {
                //目的行
                TableRow newRow = ActiveBody.NewRow("height:17.25pt");
                // Rowspan 2 makes this number cell also fill the first column of the second row,
                // so the second row needs one column fewer of its own.
                newRow.AppendCells =
                    new[] { new NewCell(newRow.Element, "ClassName:xCellInside F09", "Rowspan:2", "Border:r", $"InnerText:{TargetNo}", "tx-align:CenterMiddle") };

                //1行目
                string[] titleNames = { "表題", "分筆", "合筆", "所在", "_地目", "地積" ,"地図訂正"};
                // Each name is passed once as is and once with underscores removed, so "_地目" gives
                // "地目" as the last argument.
                foreach (var item in titleNames)
                    newRow.CreateCell(new HtmlCheckBox(_document, land, item, item.Replace("_", "")), "ClassName:xCellInside F09", "Colspan:3", "tx-align:CenterMiddle", "display:flex");


                // Empty spacer cell with a right border. Row width is 1 + 7×3 + 2 + 4 = 28
                // columns.
                newRow.CreateCell("ClassName:xCellInside F09", "Colspan:2", "Border:r", "tx-align:CenterMiddle", "display:flex");
                newRow.CreateCell(new HtmlCheckBox(_document, land, "変更", "変更"), "ClassName:xCellInside F09", "Colspan:4", "tx-align:CenterMiddle", "display:flex");


                //2行目
                TableRow secoundRow = ActiveBody.NewRow("height:18.0pt");

                string[] titleNames2 = { "地積測量図訂正", "土地所在図訂正" };
                // Row two is 6+6+3+8+4 = 27 columns plus the number cell from above, matching row
                // one's 28. Keep the spans in step if cells change.
                foreach (var item in titleNames2)
                    secoundRow.CreateCell(new HtmlCheckBox(_document, land, item, item), "ClassName:xCellInside F09", "Colspan:6", "tx-align:CenterMiddle", "display:flex");

                secoundRow.CreateCell(new HtmlCheckBox(_document, land, "その他", "その他"), "ClassName:xCellInside F09", "Colspan:3", "tx-align:CenterMiddle", "display:flex");
                secoundRow.CreateCell(new HtmlTextBox(_document, land, "登記目的_その他"), "ClassName:xCellInside F09", "Colspan:8", "Border:r", "tx-align:CenterMiddle", "display:flex");



                secoundRow.CreateCell(new HtmlCheckBox(_document, land, "更正", "更正"), "ClassName:xCellInside F09", "Colspan:4", "tx-align:CenterMiddle", "display:flex");

                ActiveBody.AllRowSet();
            }
            catch (Exception e) { MsgBox.Show(e, ""); }
        }

        /// <summary>
        /// Adds the box as a cell of line with the given settings and returns that same box typed
        /// as object.
        /// </summary>
        object NewLine(TableRow line, HtmlCheckBox box, params string[] paramX)
        {
            line.CreateCell(box, paramX);
            return box;
        }
    }
}
