/*
 * Requires implementers to expose a read-only TargetName string.
 */
namespace SiteSurveyReportMaker
{
    public interface ITargetObject
    {
        string TargetName { get; }
    }
}
