/*
 * Fills the reference-point photo and parcel-survey sections of an Excel report sheet. SetTable09C
 * writes one row block of paired pictures and captions per dictionary entry, inserting a copied
 * three-row block for each entry after the first and raising the shared offset ICnt by 3.
 * SetTable09D then writes cells shifted by that same offset, so its rows follow the number of
 * inserted blocks.
 */
using System;
using System.Collections.Generic;

namespace SiteSurveyReportMaker
{
  public partial class CReportToExcel : CDataToExcel
  {
        private void SetTable09C(Dictionary<List<string>, List<string>> dicPicPath)
        {
            int nCnt = 1;
            foreach (KeyValuePair<List<string>, List<string>> kvPair in dicPicPath)
            {
                // The first entry fills the template rows already on the sheet; each later entry
                // copies and inserts rows 138–140 (plus offset) first, so the third entry lands 6
                // rows below the first.
                if (nCnt != 1)
                {
                    excelSheet.Range[string.Format($"{138 + ICnt}:{140 + ICnt}")].Copy();//指定行をコピー
                    excelSheet.Range[string.Format($"{138 + ICnt}:{140 + ICnt}")].Insert();//挿入
                    ICnt += 3;
                }
                // Each list needs at least four items: index 1 is the picture path, and indexes 2
                // and 3 are the two caption cells.
                SetPicture(kvPair.Key[1], 135 + ICnt, 6);
                SetPicture(kvPair.Value[1], 135 + ICnt, 26);  
                excelCell[136 + ICnt, 10] = kvPair.Key[2];
                excelCell[137 + ICnt, 10] = kvPair.Key[3];
                excelCell[136 + ICnt, 30] = kvPair.Value[2];
                excelCell[137 + ICnt, 30] = kvPair.Value[3];
                nCnt++;
            }
            string ReferencePointSurveyInfo = mvarLand.Land.ReferencePointSurveyInfo.InnerText;//基準点測量情報
            excelCell[141 + ICnt, 8] = ReferencePointSurveyInfo;
        }
        private void SetTable09D()
        {
            //測量機器
            excelCell[143 + ICnt, 8] = SetBooleanPSI(mvarLand, "使用機器", 143 + ICnt, 8, 
                new string[] { "TS", "GNSS", "その他" });
            string strInstrument = mvarLand.Land.ParcelSurveyInfo.GetAttributeHelper<string>("使用機器","").Trim();
            string strInstrumentApply = mvarLand.Land.ParcelSurveyInfo.GetAttributeHelper<string>("使用機器適用", "");
            // Only "その他" shows the applied text in brackets; other choices or empty text get blank
            // bracket placeholders.
            if (strInstrument == "その他")
                if (strInstrumentApply != "")
                    excelCell[143 + ICnt, 18] = "（　" + strInstrumentApply + "　）";
                else
                    excelCell[143 + ICnt, 18] = "（\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000）";
            else
                excelCell[143 + ICnt, 18] = "（\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000）";

            string strStart = mvarLand.Land.ParcelSurveyInfo.GetAttributeHelper<string>("観測開始日", "");
            string strEnd = mvarLand.Land.ParcelSurveyInfo.GetAttributeHelper<string>("観測終了日", "");
            // A missing date falls back to a blank year-month-day template.
            excelCell[144 + ICnt, 8] = (strStart != "") ? CnvDateTime(strStart) : "　　　年　月　日";
            excelCell[144 + ICnt, 17] = (strEnd != "") ? CnvDateTime(strEnd) : "　　　年　月　日";
        }
    }
}
