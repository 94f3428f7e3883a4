/*
 * Container for Table definitions. Items is its live child node list, including any text or
 * comment nodes.
 */
using System.Xml;

namespace MinoLia.ApplicationDesigner
{
    public class TableDefCollection :XmlElement
    {
        public TableDefCollection(XmlDocument doc) : base("", "Tables", "", doc)
        {
        }

        public XmlNodeList Items {
            get{
                return ChildNodes;
            }
        }
    }
}
