/*
 * Typed collection and item classes that CDocument.CreateElement returns for the
 * InvestigationDatas and InvestigationData element names.
 */
using MinoLia.XmlExtension;
using System.Xml;

namespace SiteSurveyReportMaker.ReportDocument
{
    public class InvestigationDatas : ItemCollectionBase
    {
        public InvestigationDatas(XmlDocument doc):base("InvestigationDatas",doc)
        {

        }
    }

    public class InvestigationData : ItemBase
    {
        public InvestigationData(XmlDocument doc):base("InvestigationData", doc)
        {

        }
    }
}
