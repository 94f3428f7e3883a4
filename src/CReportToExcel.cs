/*
 * Builds the land site survey report in an Excel sheet for one land record. The constructor stores
 * the record, and OutPutToExcel fills twelve report sections in a fixed order, advances a progress
 * panel after each, then saves and opens the workbook. Sections share the fields below, such as
 * the row offset ICnt, so their call order matters.
 */
using static SiteSurveyReportMaker.SysAD;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace SiteSurveyReportMaker
{
    using System.Collections.Generic;
    using SiteSurveyReportMaker.TargetObject;

    public partial class CReportToExcel : CDataToExcel
    {
        /// <summary>
        /// Running count of rows added to the sheet through repeated blocks. SetTable06 adds to it
        /// for each inserted block and subtracts one for each deleted row, so row numbers computed
        /// from it stay in step with the sheet.
        /// </summary>
        int ICnt = 0;
        int docNo = 0;
        /// <summary>
        /// 段落文
        /// </summary>
        Dictionary<List<int>, List<string>> dic;
        bool b別紙07削除 = false;
        List<ReportDocument.StructurePoint> _structurePointIDList;

        public CReportToExcel(CLand cLand, string sFileName)
            : base(sFileName)
        {
            // OutPutToExcel does nothing while this is null.
            mvarLand = cLand;
        }
        /// <summary>
        /// 土地実地調査書出力
        /// </summary>
        public override void OutPutToExcel()
        {
            if (mvarLand != null)
            {
                Pages.Files.PanelImport panelImport = Info.ProgressPanel;
                panelImport.Clear();
                // The 12 passed here matches the twelve Increment(1) calls below, one per section.
                panelImport.SetValue("土地実地調査書(" + mvarLand.地番 + ")を出力中です。", 0, 12);
                //ヘッダー
                excelSheet.PageSetup.RightHeader = string.Format(mvarLand.整理番号 + ":" + mvarLand.地番);
                //物件概要
                SetTable01();
                panelImport.Increment(1);
                //対象土地及び隣接地
                SetTable02();
                panelImport.Increment(1);
                //登記名義人等
                SetTable03();
                panelImport.Increment(1);
                //登記原因及びその日付
                SetTable04();
                panelImport.Increment(1);
                //資料等
                SetTable05();
                panelImport.Increment(1);
                //資料の内容
                SetTable06();
                panelImport.Increment(1);
                //現地の状況（境界標）
                SetTable07();
                panelImport.Increment(1);
                //地域区分・精度区分
                SetTable08();
                panelImport.Increment(1);
                //基準点測量
                SetTable09();
                panelImport.Increment(1);
                //付記事項
                SetTable10();
                panelImport.Increment(1);
                //写真
                SetTable11();
                panelImport.Increment(1);
                //調査図
                SetTable12();
                panelImport.Increment(1);
                // The 地番 in the file name gives each land record its own workbook. The panel is
                // cleared only after saving.
                SaveAndOpen("土地実地調査書(" + mvarLand.地番 + ").xlsx");
                panelImport.Clear();
            }
        }

    }
}
