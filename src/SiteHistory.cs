/*
 * Root element type of the recent-folder history document, created by CUsedList.CreateElement. It
 * supplies no key.
 */
using System.Xml;
namespace SiteSurveyReportMaker
{
    public class SiteHistory : ReportDocument.ItemBase
    {
        public SiteHistory(XmlDocument doc) : base("SiteHistory", doc) { }
        public override object GetKey()
        {
            return null;
        }
    }
}
