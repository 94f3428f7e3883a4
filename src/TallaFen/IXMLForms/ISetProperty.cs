/*
 * Declares a settable Enabled flag and a SetProperty method that takes an XmlAttribute and returns
 * a bool.
 */
using System.Xml;

namespace TallaFen.IXMLForms
{
    public interface ISetProperty
    {
        bool Enabled { get; set; }

        bool SetProperty(XmlAttribute Attribute);
    }
}
