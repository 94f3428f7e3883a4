/*
 * Implementers expose, read-only, the PointBase they refer to.
 */
namespace SiteSurveyReportMaker.ReportDocument
{
    public interface IPointRef
    {
        PointBase BasePoint { get; }
    }
}
