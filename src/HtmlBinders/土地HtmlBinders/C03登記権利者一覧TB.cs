/*
 * Gives each person in personList a tbody appended inside 03TableInside2, then fills it through
 * C03登記権利者TB. Ids run tbody03x1, tbody03x2 and so on, in dictionary enumeration order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using MinoLia;

using SiteSurveyReportMaker.ReportDocument;

using static SiteSurveyReportMaker.SysAD;

namespace SiteSurveyReportMaker.HtmlBinders.土地HtmlBinders
{
    /// <summary>
    /// 03申請人目録
    /// </summary>
    public class C03登記権利者一覧TB : TableEelement
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="doc">document</param>
        /// <param name="personList">Documentに記載のある不動産申請人のリスト</param>
        public C03登記権利者一覧TB(HtmlDocument doc, Dictionary<Tuple<Guid, string>, CRelation> personList) : base(doc)
        {
            // One failure stops the remaining persons, and the error goes to MsgBox.DebugShow.
            try
            {
                HtmlElement top = doc.GetElementById("03TableInside2");
                int count = 1;

                //登記権利者一覧分回す
                foreach (var crelation in personList.Values)
                {
                    var newElement = doc.CreateElement("tbody");
                    // The id is set and the tbody appended before C03登記権利者TB is built, because
                    // that class receives only doc and this id, not the element.
                    newElement.Id = $"tbody03x{count}";
                    count++;
                    top.AppendChild(newElement);
                    new C03登記権利者TB(doc, newElement.Id, crelation, 0);
                }
            }
            catch (Exception e) { MsgBox.DebugShow(e); }
        }
    }
}
