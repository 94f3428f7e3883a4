/*
 * Container element for Form definitions. Items is the live child node list, so it can also
 * contain text or comment nodes.
 */
using System.Xml;

namespace MinoLia.ApplicationDesigner
{
    public class FormDefCollection : XmlElement
    {
        public FormDefCollection(XmlDocument doc) : base("", "Forms", "", doc)
        {
        }

        public XmlNodeList Items {
            get{
                return ChildNodes;
            }
        }
    }
}
