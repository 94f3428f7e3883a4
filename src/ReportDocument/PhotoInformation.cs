/*
 * Typed root element that CPhotoData.CreateElement returns for PhotoInformation.
 */
namespace SiteSurveyReportMaker.ReportDocument
{
    public class PhotoInformation : ItemBase
    {
        public PhotoInformation(System.Xml.XmlDocument doc):base("PhotoInformation",doc)
        {

        }
    }
}
