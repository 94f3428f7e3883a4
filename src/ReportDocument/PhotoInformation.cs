namespace SiteSurveyReportMaker.ReportDocument
{
    public class PhotoInformation : MinoLia.XmlExtension.ItemBase
    {
        public PhotoInformation(System.Xml.XmlDocument doc):base("PhotoInformation",doc)
        {

        }
    }
}
