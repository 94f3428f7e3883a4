/*
 * Chains one C03登記権利者 per personList entry, starting from the element with id 03End. Each entry's
 * Element becomes the anchor handed to the next, so entries follow dictionary enumeration order.
 */
namespace SiteSurveyReportMaker.HtmlBinders.土地HtmlBinders
{
    using System.Collections.Generic;
    using System.Windows.Forms;
    using MinoLia;
    using ReportDocument;
    /// <summary>
    /// 03申請人目録
    /// </summary>
    public class C03登記権利者一覧 : TableEelement
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="ElementHandlers"></param>
        /// <param name="doc">document</param>
        /// <param name="personList">Documentに記載のある不動産申請人のリスト</param>
        public C03登記権利者一覧(List<object> ElementHandlers, HtmlDocument doc, Dictionary<System.Tuple<System.Guid, string>, CRelation> personList) : base(doc)
        {
            // With an empty personList nothing is built.
            HtmlElement top = doc.GetElementById("03End");
            //登記権利者一覧分回す
            foreach (var crelation in personList.Values)
            {
                top = new C03登記権利者(ElementHandlers, top, crelation, 0).Element;
            }
        }
    }
}
