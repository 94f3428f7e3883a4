/*
 * An ItemBase node named AnotherNecessaryItem, built on the given XmlDocument.
 */
using System.Xml;

namespace SiteSurveyReportMaker.ReportDocument
{
    public class AnotherNecessaryItem : ItemBase
    {
        public AnotherNecessaryItem(XmlDocument doc)
            : base("AnotherNecessaryItem", doc)
        {
        }
    }
}
