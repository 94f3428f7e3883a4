/*
 * Looks up an optional photo ID through PhotoData and returns that photo's image path, or the
 * given default path when the ID is null or the lookup returns null.
 */
using System;


using static SiteSurveyReportMaker.SysAD;


namespace SiteSurveyReportMaker {
    public partial class CReportToExcel : CDataToExcel {
        private string GetImagePath(Guid? gID,string defaultPath) {
            if (gID.HasValue) {
                ReportDocument.Photo ph = PhotoData.GetPhoto( gID.Value);
                if (ph != null) return ph.GetImagePath();
                else return defaultPath;
            }
            else return defaultPath;
        }
    }
}
