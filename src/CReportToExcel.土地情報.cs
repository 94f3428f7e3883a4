/*
 * Writes one parcel's register data into a fixed row of the report sheet, placing each field at a
 * fixed column offset from colno. Checkbox cells are updated in place by swapping filled and empty
 * box characters in their existing text, so those cells must already hold the box template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SiteSurveyReportMaker.TargetObject;

namespace SiteSurveyReportMaker
{
    /// <summary>
    /// EXCEL出力処理クラス
    /// </summary>
    public partial class CReportToExcel : CDataToExcel
    {
        private void SetLandInfo(CLand targetland, int rowno, int colno, 農地区分 n)
        {
            // Only 対象地 and 隣接地 write a marker; any other 農地区分 leaves the colno cell untouched.
            switch (n)
            {
                case 農地区分.対象地:
                    excelCell[rowno, colno] = 1;
                    break;
                case 農地区分.隣接地:
                    excelCell[rowno, colno] = "―";
                    break;
            }
            // 小字 gets the 字 prefix only when non-empty, e.g. 大字 A with 小字 B gives A字B, with empty
            // 小字 just A.
            excelCell[rowno, colno + 4] = string.Format("{0}{1}", targetland.大字, targetland.小字 == "" ? "" :  "字" + targetland.小字);
            // The leading apostrophe makes Excel keep the parcel number as text.
            excelCell[rowno, colno + 16] = "'" + Get地番(targetland.地番);
            excelCell[rowno, colno + 20] = targetland.地目;
            List<string> args = SetArea(targetland.Land.GetAttributeHelper<double>("登記面積", 0));
            // When SetArea returns no parts or more than two, both area cells are blanked.
            switch (args.Count)
            {
                case 1:
                    excelCell[rowno, colno + 24] = args[0];
                    excelCell[rowno, colno + 27] = "";
                    break;
                case 2:
                    excelCell[rowno, colno + 24] = args[0];
                    excelCell[rowno, colno + 27] = args[1];
                    break;
                default:
                    excelCell[rowno, colno + 24] = "";
                    excelCell[rowno, colno + 27] = "";
                    break;
            }
            // Only row 19 reflects 第三者の権利; each Replace turns the box showing the opposite state
            // into the wanted one, e.g. true turns □有 into ■有 and ■無 into □無. Other rows have
            // every filled box cleared.
            if (rowno == 19)
            {
                excelCell[rowno, colno + 28] = excelCell[rowno, colno + 28].Value.Replace(
                    targetland.Land.第三者の権利 ? "□有" : "■有", targetland.Land.第三者の権利 ? "■有" : "□有");
                excelCell[rowno, colno + 28] = excelCell[rowno, colno + 28].Value.Replace(
                    targetland.Land.第三者の権利 ? "■無" : "□無", targetland.Land.第三者の権利 ? "□無" : "■無");
            }
            else excelCell[rowno, colno + 28] = excelCell[rowno, colno + 28].Value.Replace("■", "□");
            excelCell[rowno, colno + 32] = targetland.利用状況;
            // The survey map counts as present when 作成年月日 and 求積方法 joined are non-empty; if both
            // are empty, 無 is checked and 有 cleared.
            excelCell[rowno, colno + 36] = excelCell[rowno, colno + 36].Value.Replace(
                    targetland.Land.地積測量図作成年月日 + targetland.Land.地積測量図求積方法 == "" ? "■有" : "□有",
                    targetland.Land.地積測量図作成年月日 + targetland.Land.地積測量図求積方法 == "" ? "□有" : "■有");
            excelCell[rowno, colno + 36] = excelCell[rowno, colno + 36].Value.Replace(
                    targetland.Land.地積測量図作成年月日 + targetland.Land.地積測量図求積方法 == "" ? "□無" : "■無",
                    targetland.Land.地積測量図作成年月日 + targetland.Land.地積測量図求積方法 == "" ? "■無" : "□無");
        }
    }
}
