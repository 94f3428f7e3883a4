/*
 * Lot categories with explicit values running from 0 through 4.
 */
namespace SiteSurveyReportMaker.ReportDocument
{
    public enum LotType
    {
        対象地 = 0,
        求積地 = 1,
        残地 = 2,
        その他 = 3,
        非表示=4
    }
}
