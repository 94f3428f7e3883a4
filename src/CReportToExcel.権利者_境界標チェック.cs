/*
 * Returns Excel cell text with checkbox glyphs toggled: each overload compares a value with a
 * label, then marks that label's box ■ on a match or clears it to □ otherwise, without writing the
 * cell.
 */
using System;

using System.Windows.Forms;

using System.Data.SqlTypes;


using SiteSurveyReportMaker.ReportDocument;
using SiteSurveyReportMaker.TargetObject;

namespace SiteSurveyReportMaker
{
    public partial class CReportToExcel : CDataToExcel
    {
        private string SetBoolean(CPerson targetperson, string sName, int rowno, int colno, string sKey ="True")
        {
            // A missing attribute gives an empty string, which never equals the default key
            // "True", so the box is cleared.
            string result = targetperson.Element.GetAttributeHelper<string>(sName, "");
            //本人の利害関係、現況利用者はどれか1つだけ
            if(result == sKey )
            {
                // Replace changes every "□True" in the text, e.g. "□True □False" becomes "■True
                // □False".
                return excelCell[rowno, colno].Value.Replace("□" + sKey, "■" + sKey );
            }
            else
            {
                return excelCell[rowno, colno].Value.Replace("■" + sKey, "□" + sKey  );
            }
            
        }

        private string SetBoolean( PointSIMA pt, string sName, int rowno, int colno)
        {
            //境界標の状態(復元、新設)はどちらか1つ
            string result = pt.境界標の状態;
            if(result == sName)
            {
                return excelCell[rowno, colno].Value.Replace("□" + sName, "■" + sName );
            }
            else
            {
                return excelCell[rowno, colno].Value.Replace("■" + sName, "□" + sName );
            }
        }
    }
}
