/*
 * An ItemBase node named Notices on the given XmlDocument, adding no members.
 */
using System.Xml;

namespace SiteSurveyReportMaker.ReportDocument
{
    public class Notices : ItemBase
    {
        public Notices(XmlDocument doc)
            : base("Notices", doc)
        {
        }
    }
}
