namespace SiteSurveyReportMaker
{
    /// <summary>
    /// 共通のリボンページ
    /// </summary>
    public abstract class CommonRibbonPage : RibbonPageEX
    {
    }
}
