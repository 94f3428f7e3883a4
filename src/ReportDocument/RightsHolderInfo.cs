/*
 * A rights holder entry links a Person by Guid ID and records a share, 持分, written as
 * "numerator/denominator". The Person is found by searching the whole owner document for a Person
 * element with the same ID. 名称 is formatted from that Person, and 分子 and 分母 are parsed from the
 * share.
 */
using System;
using System.Xml;
using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker.ReportDocument
{
    public class RightsHolderInfo : CanUndoItemBase
    {
        public RightsHolderInfo(XmlDocument doc)
            : base("RightsHolderInfo", doc)
        {

        }
        /// <summary>
        /// ID and share are written with plain SetAttribute.
        /// </summary>
        public RightsHolderInfo(Guid nID, string s持分, XmlDocument doc)
            :base("RightsHolderInfo", doc)
        {
            SetAttribute("ID", nID.ToString());
            SetAttribute("持分", s持分);
        }
        public Person Person
        {
            get
            {
                try
                {
                    // Exactly one matching Person is required; zero or several matches give null.
                    // An XPath error is printed to the console and also gives null.
                    XmlNodeList nodeList = OwnerDocument.SelectNodes(string.Format("//Person[@ID='{0}']", ID));
                    if (nodeList.Count == 1) return nodeList[0] as Person;
                    return null;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    return null;
                }
            }
        }
        public Guid ID
        {
            get { return GetAttributeHelper<Guid>("ID"); }
            set { SetAttribute("ID", value.ToString()); }
        }
        public string 持分
        {
            get { return GetAttributeHelper("持分", ""); }
            set { SetAttributeHelper("持分", value); }
        }
        public string 名称
        {
            get
            {
                if (Person == null) return "";
                // The number is zero-padded to four digits, so No 7 gives "0007:" followed by 氏名.
                return string.Format("{0:D4}:{1}", Person.No, Person.氏名);
            }
        }
        public int 分子
        {
            get
            {
                // A slash must come after at least one character. "1/3" gives 1, while "/3", "3"
                // or "a/3" give 0.
                if (持分.IndexOf("/") > 0)
                {
                    string[] ar = 持分.Split('/');
                    int nWork;
                    if (int.TryParse(ar[0], out nWork)) return nWork;
                    else return 0;
                }
                else return 0;
            }
        }
        public int 分母
        {
            get
            {
                // Same split as 分子. "1/3" gives 3, and a missing or unparsable denominator gives
                // 1.
                if (持分.IndexOf("/") > 0)
                {
                    string[] ar = 持分.Split('/');
                    int nWork;
                    if (int.TryParse(ar[1], out nWork)) return nWork;
                    else return 1;
                }
                else return 1;
            }
        }
        public void SetHtmlElement(System.Windows.Forms.HtmlElement element)
        {

        }
        
        #region ItemBase メンバ

        public override object GetKey()
        {
            // Returned as a nullable Guid, so an entry without an ID gives null.
            return GetAttributeHelper<Guid?>("ID");
        }

        #endregion
    }
}
