/*
 * Fills one land parcel's Excel rows, offset by ICnt: the area row writes registered area, current
 * area, their difference and a tolerance from GetTolerance, then marks one checkbox in the
 * judgment cell, while SetTable10 copies the parcel's notice text into a lower row.
 */
using System;
using System.Windows.Forms;
namespace SiteSurveyReportMaker
{
    /// <summary>
    /// データからExcelへの入力クラス
    /// </summary>
    public partial class CReportToExcel : CDataToExcel
    {
        private void SetTable09E()
        {
            //登記面積
            double dbToukiMensaki = this.mvarLand.Land.GetAttributeHelper<double>("登記面積", 0);
            // 現況面積
            double dbGenkyoMensaki = this.mvarLand.Land.GetAttributeHelper<double>("現況面積", 0M);
            // 差異面積
            double dbSaiMensaki = dbToukiMensaki - dbGenkyoMensaki;
            // 公簿取得時効判定指針」から、許容誤差の範囲内であるか 
            double dbKouboTolerance = this.GetTolerance(this.mvarLand, dbToukiMensaki);
            // The leading apostrophe makes Excel store the parcel number as text.
            this.excelCell[147 + ICnt, 8] = "'" + this.mvarLand.地番;
            this.excelCell[147 + ICnt, 12] = dbToukiMensaki;
            this.excelCell[147 + ICnt, 18] = dbGenkyoMensaki;
            this.excelCell[147 + ICnt, 24] = dbSaiMensaki;
            //許容誤差を切り捨てて差異面積と比較する
            double dbSaiTolerance = Math.Truncate(dbKouboTolerance * 1000) / 1000;
            // The tolerance is truncated to three decimals, e.g. 0.12345 becomes 0.123.
            this.excelCell[147 + ICnt, 30] = dbSaiTolerance;

            // Only a strict comparison marks a box: if the difference equals the tolerance,
            // neither replacement runs and the cell stays unchanged.
            if (dbSaiTolerance > Math.Abs(dbSaiMensaki))
            {
                this.excelCell[147 + ICnt, 36] = this.excelCell[147 + ICnt, 36].Value.Replace("□否", "■否");

            }
            else if (Math.Abs(dbSaiMensaki) > dbSaiTolerance)
            {
                this.excelCell[147 + ICnt, 36] = this.excelCell[147 + ICnt, 36].Value.Replace("□要", "■要");
            }
        }

        /// <summary>
        /// 付記事項設置
        /// </summary>
        private void SetTable10()
        {
            this.excelCell[151 + ICnt, 2] = this.mvarLand.Land.Notices.InnerText;
        }
    }
}
