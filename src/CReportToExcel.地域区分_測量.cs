/*
 * Writes two tables of a site survey sheet into excelCell: SetTable08 fills two column-8 cells
 * offset by ICnt from mvarLand, and SetTable09 runs five steps in fixed order, sharing one
 * dictionary between B and C.
 */
using Microsoft.VisualBasic;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace SiteSurveyReportMaker
{
    /// <summary>
    /// 帳票出力（現地調査票）
    /// </summary>
    public partial class CReportToExcel : CDataToExcel
    {
        #region "表８"
        /// <summary>
        /// 現地調査票　表８を作成
        /// </summary>
        private void SetTable08()
        {
            // エクセルオブジェクトに値をセット
            excelCell[117 + ICnt, 8] = SetBoolean(mvarLand, "地域区分", 117 + ICnt, 8, "市街地地域", "市街地地域"); // 市街地
            // All three calls assign the same cell (row 117 when ICnt is 0), so it keeps only the
            // last call's result.
            excelCell[117 + ICnt, 8] = SetBoolean(mvarLand, "地域区分", 117 + ICnt, 8, "村落_農耕地域", "村落・農耕地域"); // 村落・農耕
            excelCell[117 + ICnt, 8] = SetBoolean(mvarLand, "地域区分", 117 + ICnt, 8, "山林_原野地域", "山林・原野地域"); // 山林・原野

            // Row 118 + ICnt repeats this pattern: seven calls on one cell, the last result
            // remaining.
            excelCell[118 + ICnt, 8] = SetBoolean(mvarLand, "精度区分", 118 + ICnt, 8, "甲1", "甲１"); // 精度区分 甲１
            excelCell[118 + ICnt, 8] = SetBoolean(mvarLand, "精度区分", 118 + ICnt, 8, "甲2", "甲２"); // 精度区分 甲２
            excelCell[118 + ICnt, 8] = SetBoolean(mvarLand, "精度区分", 118 + ICnt, 8, "甲3", "甲３"); // 精度区分 甲３
            excelCell[118 + ICnt, 8] = SetBoolean(mvarLand, "精度区分", 118 + ICnt, 8, "乙1", "乙１"); // 精度区分 乙１
            excelCell[118 + ICnt, 8] = SetBoolean(mvarLand, "精度区分", 118 + ICnt, 8, "乙2", "乙２"); // 精度区分 乙２
            excelCell[118 + ICnt, 8] = SetBoolean(mvarLand, "精度区分", 118 + ICnt, 8, "乙3", "乙３"); // 精度区分 乙３
            excelCell[118 + ICnt, 8] = SetBoolean(mvarLand, "精度区分", 118 + ICnt, 8, "なし", "なし"); // 精度区分 なし
        }
        #endregion

        #region "表９"
        /// <summary>
        /// 現地調査票　表９を作成
        /// </summary>
        private void SetTable09()
        {
            // List<string> keys use reference equality, so lookups only match the same list
            // instance.
            Dictionary<List<string>, List<string>> dicPicPath = new Dictionary<List<string>, List<string>>();
            SetTable09A();
            // B and C share this dictionary, so C sees whatever B leaves in it.
            SetTable09B(dicPicPath);
            SetTable09C(dicPicPath);
            SetTable09D();
            SetTable09E();
        }
        #endregion


    }

}
