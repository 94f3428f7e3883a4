/*
 * Fills the property summary part of the report sheet: the creation date, a fixed 1, and two
 * checkbox cells built up from land attributes through successive SetBoolean calls.
 */
using System;
using System.Linq;

namespace SiteSurveyReportMaker
{
    public partial class CReportToExcel : CDataToExcel
    {
        private void SetTable01()
        {
            SetDateTime(excelCell, 5, 3, false);   //作成年月日

            // 物件概要
            excelCell[14, 2]  = 1;

            // Each call gets this cell's own coordinates and its result is written back to it, so
            // all ten calls act in turn on the one text cell (14,6).
            excelCell[14, 6] = SetBoolean(mvarLand, "表題", 14, 6, "True", "");      // 新規登録
            excelCell[14, 6] = SetBoolean(mvarLand, "分筆", 14, 6, "True", "");      // 分　筆
            excelCell[14, 6] = SetBoolean(mvarLand, "合筆", 14, 6, "True", "");      // 合　筆
            excelCell[14, 6] = SetBoolean(mvarLand, "所在", 14, 6, "True", "");      // 変　更
            excelCell[14, 6] = SetBoolean(mvarLand, "_地目", 14, 6, "True", "");      // 地　目
            excelCell[14, 6] = SetBoolean(mvarLand, "地積", 14, 6, "True", "");      // 地　積
            excelCell[14, 6] = SetBoolean(mvarLand, "地図訂正", 14, 6, "True", "");  // 地図(13条図）訂正
            excelCell[14, 6] = SetBoolean(mvarLand, "地積測量図訂正", 14, 6, "True", "");  // 地積測量図訂正
            excelCell[14, 6] = SetBoolean(mvarLand, "土地所在図訂正", 14, 6, "True", "");  // 土地所在図訂正
            excelCell[14, 6] = SetBoolean(mvarLand, "その他", 14, 6, "True", "");          // その他

            string wkValue = mvarLand.Land.GetAttributeHelper<string>("登記目的_その他", "");

            if (wkValue != "")
            {
                // The replacement only happens while the cell still holds this exact blank
                // placeholder with full-width spaces; otherwise the value is not written.
                excelCell[14, 6] = excelCell[14, 6].Value.Replace("その他（　　　　　　　　　　）", "その他（　" + wkValue + "　）");
            }

            // If no ■ appears after the calls above, 分筆 is set through the other overload.
            if (!excelCell[14, 6].Value.Contains("■"))
            {
                excelCell[14, 6] = SetBoolean("分筆", 14, 6);
            }

            excelCell[14, 38] = SetBoolean(mvarLand, "変更", 14, 38, "True", "");        // 変　更
            excelCell[14, 38] = SetBoolean(mvarLand, "更生", 14, 38, "True", "");            // 更　正
        }

    }
}
