/*
 * An ItemBase node named RelatedDocument with two string attributes, 作成年月日 and 求積法. Each reads as
 * empty when missing and is written through SetAttributeHelper.
 */
using System.Xml;
using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker.ReportDocument
{
    public class RelatedDocument : ItemBase
    {
        public RelatedDocument(XmlDocument doc)
            : base("RelatedDocument", doc)
        {
        }

        public string 作成年月日
        {
            get { return GetAttributeHelper("作成年月日", ""); }
            set { SetAttributeHelper("作成年月日", value); }
        }
        public string 求積法
        {
            get { return GetAttributeHelper("求積法", ""); }
            set { SetAttributeHelper("求積法", value); }
        }
    }
}
