/*
 * Values leave gaps: Fit, Large and Explorer follow Witness implicitly as 22, 23 and 24.
 */
namespace SiteSurveyReportMaker.Pages.Photo
{
    public enum ViewMode
    {
        FileSelect = 0,
        PointView = 10,
        Witness = 21,
        Fit,
        Large,
        Explorer
    }
}
