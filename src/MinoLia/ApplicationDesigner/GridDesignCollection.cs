/*
 * Container for GridDesign elements whose tag name is passed in; Items exposes its live child node
 * list.
 */
using System.Xml;

namespace MinoLia.ApplicationDesigner
{
    public class GridDesignCollection :XmlElement
    {
        public GridDesignCollection(string localName, XmlDocument doc)
            :base("",localName,"",doc)
        { }

        public XmlNodeList Items {
            get
            {
                return ChildNodes;
            }
        }
    }
}
