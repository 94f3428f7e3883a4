/*
 * Writes the related-documents table of the site survey report into the Excel sheet for a land
 * element, row by row, through SetRelatedDocument. The table has fixed rows for registry-office
 * and government-office documents and for other facts. Each of its four blocks of up to five
 * numbered "その他" or "証言" entries grows by inserting sheet rows. ICnt carries the count of inserted
 * rows, so it shifts the start row of this table and is raised for every row added here.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.VisualBasic;

namespace SiteSurveyReportMaker
{
    public partial class CReportToExcel : CDataToExcel
    {
        private void SetTable05()
        {
            // Starts each call with an empty dictionary. Its List<int> keys compare by reference,
            // not by content.
            dic = new Dictionary<List<int>, List<string>>();

            // Nothing is written unless the element is a ReportDocument.Land.
            if(mvarLand.Element is ReportDocument.Land tLand)
            {
                docNo = 1;
                // The table's base row 56 is shifted down by rows already inserted, e.g. ICnt = 2
                // gives row 58.
                int row = 56 + ICnt;
                SetRelatedDocument(tLand, 1, "登記所資料", "土地登記記録", row, 6);
                SetRelatedDocument(tLand, 1, "登記所資料", "土地閉鎖登記", row + 1, 6);
                SetRelatedDocument(tLand, 1, "登記所資料", "建物登記記録", row + 2, 6);
                SetRelatedDocument(tLand, 1, "登記所資料", "建物閉鎖記録", row + 3, 6);
                SetRelatedDocument(tLand, 2, "登記所資料", "地図", row + 4, 6);
                SetRelatedDocument(tLand, 2, "登記所資料", "地図に準ずる図面", row + 5, 6);
                SetRelatedDocument(tLand, 1, "登記所資料", "閉鎖地図及び閉鎖地図に準ずる図面", row + 6, 6);
                SetRelatedDocument(tLand, 0, "登記所資料", "地積測量図土地所在図", row + 7, 6);
                SetRelatedDocument(tLand, 1, "登記所資料", "筆界特定関係資料等", row + 8, 6);
                SetRelatedDocument(tLand, 1, "登記所資料", "旧土地台帳", row + 9, 6);
                SetRelatedDocument(tLand, 1, "登記所資料", "旧土地台帳附属地図", row + 10, 6);
                SetRelatedDocument(tLand, 1, "登記所資料", "基準点成果", row + 11, 6);
                

                // SetRelatedDocument returns a bool here. A true result lets the next numbered
                // entry get a freshly inserted row.
                var blnInsert = true;
                for (int i = 1; i <= 5; i++)
                {
                    // The first entry uses the template row already in the sheet, so only entries
                    // 2 to 5 can insert.
                    if(i != 1 && blnInsert == true)
                    {
                        //その他行の行挿入
                        var cell = excelSheet.Range[string.Format("{0}:{1}", row + 13, row + 13)];
                        // Copy followed by Insert on the same range puts a copy of row row+13
                        // above it and pushes the rest of the sheet down. Raising row by one then
                        // makes row+12 point at the new row. Example: row 56 fills row 68;
                        // inserting at 69 sets row to 57, so entry 2 goes to row 69.
                        cell.Copy();
                        cell.Insert();
                        ICnt += 1;
                        row += 1;
                    }

                    // The digit is converted to full-width before it is appended to the label,
                    // e.g. その他２. Once a call returns false, row stops advancing, so the remaining
                    // entries are passed the same row.
                    blnInsert = SetRelatedDocument(tLand, 2, "登記所資料", "その他" + Strings.StrConv(i.ToString(), VbStrConv.Wide), row + 12, 6);
                    // Each entry row gets a hairline border across columns F to AO.
                    ExcelDrowBorder(string.Format("F{0}:AO{0}", row + 12), CDataToExcel.BorderWeight.Hairine);
                }

                // These offsets assume the earlier inserts have already raised row. That keeps the
                // fixed rows aligned below the expanded block.
                SetRelatedDocument(tLand, 1, "官公署等資料", "台帳申告書写し", row + 14, 6);
                SetRelatedDocument(tLand, 1, "官公署等資料", "地籍図等", row + 15, 6);
                SetRelatedDocument(tLand, 1, "官公署等資料", "国土調査等関係資料", row + 16, 6);
                SetRelatedDocument(tLand, 1, "官公署等資料", "道路台帳", row + 17, 6);
                SetRelatedDocument(tLand, 1, "官公署等資料", "道路台帳附属地図", row + 18, 6);
                SetRelatedDocument(tLand, 1, "官公署等資料", "道路境界確定図等", row + 19, 6);
                SetRelatedDocument(tLand, 1, "官公署等資料", "法定外公共物確定協議書等", row + 20, 6);
                SetRelatedDocument(tLand, 1, "官公署等資料", "公共用地払下げ図面等", row + 21, 6);
                SetRelatedDocument(tLand, 1, "官公署等資料", "河川法の適用河川境界承認図等", row + 22, 6);
                SetRelatedDocument(tLand, 1, "官公署等資料", "換地確定図", row + 23, 6);
                SetRelatedDocument(tLand, 1, "官公署等資料", "戦災復興区画整理図", row + 24, 6);
                SetRelatedDocument(tLand, 1, "官公署等資料", "空中写真", row + 25, 6);
                SetRelatedDocument(tLand, 1, "官公署等資料", "農業委員会の許可書等", row + 26, 6);
                SetRelatedDocument(tLand, 1, "官公署等資料", "基準点成果", row + 27, 6);

                blnInsert = true;
                for (int i = 1; i <= 5; i++)
                {
                    if(i != 1 && blnInsert == true)
                    {
                        //その他行の行挿入
                        var cell = excelSheet.Range[string.Format("{0}:{1}", row + 29, row + 29)];
                        cell.Copy();
                        cell.Insert();
                        ICnt += 1;
                        row += 1;
                    }

                    blnInsert = SetRelatedDocument(tLand, 2, "官公署等資料", "その他" + Strings.StrConv(i.ToString(), VbStrConv.Wide), row + 28, 6);
                    ExcelDrowBorder(string.Format("F{0}:AO{0}", row + 28), CDataToExcel.BorderWeight.Hairine);
                }

                SetRelatedDocument(tLand, 1, "その他の事実等", "地形地物", row + 30, 6);
                SetRelatedDocument(tLand, 1, "その他の事実等", "工作物", row + 31, 6);
                SetRelatedDocument(tLand, 1, "その他の事実等", "筆界確認書", row + 32, 6);
                SetRelatedDocument(tLand, 1, "その他の事実等", "売渡図面", row + 33, 6);
                SetRelatedDocument(tLand, 1, "その他の事実等", "承諾書", row + 34, 6);

                // n tracks the last testimony row on its own, because this block inserts below it
                // rather than above the following row.
                var n = row + 35;
                blnInsert = true;
                for (int i = 1; i <= 5; i++)
                {
                    if(i != 1 && blnInsert == true)
                    {
                        //その他行の行挿入
                        var cell = excelSheet.Range[string.Format("{0}:{1}", n, n)];
                        // Copies the just-filled testimony row and inserts it at n+1, so each new
                        // row is a copy of the previous entry row. Example: row 56 gives n = 91;
                        // entry 2 then goes to the new row 92.
                        cell.Copy();
                        cell = excelSheet.Range[string.Format("{0}:{1}", n + 1, n + 1)];
                        cell.Insert();
                        ICnt += 1;
                        row += 1;
                        n += 1;
                    }

                    // row+35 and n stay equal, since both rise together on each insert.
                    blnInsert = SetRelatedDocument(tLand, 3, "その他の事実等", "証言その" + Strings.StrConv(i.ToString(), VbStrConv.Wide), row + 35, 6);
                    ExcelDrowBorder(string.Format("F{0}:AO{0}", row + 35), CDataToExcel.BorderWeight.Hairine);
                }

                blnInsert = true;
                for (int i = 1; i <= 5; i++)
                {
                    if(i != 1 && blnInsert == true)
                    {
                        //その他行の行挿入
                        var cell = excelSheet.Range[string.Format("{0}:{1}", row + 37, row + 37)];
                        cell.Copy();
                        cell.Insert();
                        ICnt += 1;
                        row += 1;
                    }

                    blnInsert = SetRelatedDocument(tLand, 2, "その他の事実等", "その他" + Strings.StrConv(i.ToString(), VbStrConv.Wide), row + 36, 6);
                    ExcelDrowBorder(string.Format("F{0}:AO{0}", row + 36), CDataToExcel.BorderWeight.Hairine);
                }
            }
        }
    }
}
