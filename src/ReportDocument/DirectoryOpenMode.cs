/*
 * Neither member has an explicit value, so Create is 0 and Open is 1.
 */
namespace SiteSurveyReportMaker.ReportDocument
{
    public enum DirectoryOpenMode
    {
        Create,
        Open
    }
}
