/*
 * Side tools expose a settable Name string and a settable Text string.
 */
namespace SiteSurveyReportMaker.SideTools
{
    public interface ISideTool
    {
        string Name { get; set; }
        string Text { get; set; }
    }
}
