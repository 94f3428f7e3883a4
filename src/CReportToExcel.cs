using static SiteSurveyReportMaker.SysAD;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace SiteSurveyReportMaker
{
    using System.Collections.Generic;
    using SiteSurveyReportMaker.TargetObject;

    public partial class CReportToExcel : CDataToExcel
    {
        int ICnt = 0;
        int docNo = 0;
        /// <summary>
        /// 段落文
        /// </summary>
        Dictionary<List<int>, List<string>> dic;
        bool bAttachment = false;
        List<ReportDocument.StructurePoint> _structurePointIDList;

        public CReportToExcel(CLand cLand, string sFileName)
            : base(sFileName)
        {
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
                panelImport.SetValue("土地実地調査書(" + mvarLand.地番 + ")を出力中です。", 0, 12);
                //ヘッダー
                excelSheet.PageSetup.RightHeader = string.Format(mvarLand.整理番号 + ":" + mvarLand.地番);
                //現況地形図
                SetTable01();
                panelImport.Increment(1);
                //交通手段
                SetTable02();
                panelImport.Increment(1);
                //区域区分
                SetTable03();
                panelImport.Increment(1);
                //市街化区域区分
                SetTable04();
                panelImport.Increment(1);
                //都市計画法
                SetTable05();
                panelImport.Increment(1);
                //用途
                SetTable06();
                panelImport.Increment(1);
                //土地利用状況
                SetTable07();
                panelImport.Increment(1);
                //付近の状況
                SetTable08();
                panelImport.Increment(1);
                //法令制限
                SetTable09();
                panelImport.Increment(1);
                //道路
                SetTable10();
                panelImport.Increment(1);
                //履歴
                SetTable11();
                panelImport.Increment(1);
                //鑑定説明文
                SetTable12();
                panelImport.Increment(1);
                SaveAndOpen("土地実地調査書(" + mvarLand.地番 + ").xlsx");
                panelImport.Clear();
            }
        }

    }
}
