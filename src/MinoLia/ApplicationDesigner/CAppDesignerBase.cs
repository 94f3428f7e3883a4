/*
 * Turns a loaded XML layout into typed designer nodes, and holds the DataSet and network adapter
 * those nodes share. Because CreateElement is overridden, every element the document builds comes
 * back as the matching designer class, including elements created while loading XML. Code
 * elsewhere can therefore cast nodes it finds by tag name. Forms, Dataset and GridDesigns each
 * return the first such element under the root. DataColumnElement calls SetClassColumn back on
 * this document when a column names a class.
 */
using System;
using System.Data;
using System.Xml;

namespace MinoLia.ApplicationDesigner
{
    public abstract class CAppDesignerBase : XmlDocument
    {
        
        /// <summary>
        /// Created on first read and then reused, so every element that reaches the DataSet through
        /// its owner document works on the same instance.
        /// </summary>
        protected DataSet mvarDSet;
        public DataSet DSet
        {
            get
            {
                if (mvarDSet == null)
                    mvarDSet = new DataSet();
                return mvarDSet;
            }
        }

        public abstract void LoadTable();
        /// <summary>
        /// Subclasses resolve a Class attribute value to a Type, and DataColumnElement stores the
        /// result in DataColumnEx.ObjectClass.
        /// </summary>
        public abstract Type SetClassColumn(string className);


        public override XmlElement CreateElement(string prefix, string localName, string namespaceURI)
        {
            // Matching uses the local name only. Prefix and namespace are passed on only for
            // unknown names, which fall back to a plain XmlElement.
            switch (localName) {

                case "DataSet":
                    return new DataSetElement(this);
                case "DataColumn":
                    return new DataColumnElement(this);
                case "ComboElement":
                    return new ComboElement(this);
                case "Group":
                    return new GroupElement(this);
                case "DateElement":
                    return new DateElement(this);
                case "DataGridElement":
                    return new DataGridElement(this);
                case "Form":
                    return new FormElement(this);
                case "Forms":
                    return new FormDefCollection(this);
                case "Table":
                    return new TableDef(this);
                case "Tables":
                    return new TableDefCollection(this);
                case "TextElement":
                    return new TextElement(this);
                case "GridDesigns":
                    return new GridDesignCollection(localName, this);
                case "GridDesign":
                    return new GridDesign(localName,this);
                case "GridColumn":
                    return new GridColumnElement(this);
                case "Relation":
                    return new DataRelationElement(this);
                case "Relations":
                    return new DataRelationDefCollection(this);
                default:
                    return base.CreateElement(prefix, localName, namespaceURI);

            }
        }

        protected MinoLia.NetworkIO.NetAdapter dBManConnector;

        public MinoLia.NetworkIO.NetAdapter DBConnector {
            get
            {
                return dBManConnector;
            }
        }

        /// <summary>
        /// Takes the first Forms element anywhere below the root. XmlNodeList returns null for a
        /// missing index, so the result is null when no such element exists.
        /// </summary>
        public FormDefCollection Forms {
            get {
                return (FormDefCollection)DocumentElement.GetElementsByTagName("Forms")[0];
            }
        }

        public DataSetElement Dataset
        {
            get
            {
                return (DataSetElement)DocumentElement.GetElementsByTagName("DataSet")[0];
            }
        }

        public GridDesignCollection GridDesigns
        {
            get
            {
                return (GridDesignCollection)DocumentElement.GetElementsByTagName("GridDesigns")[0];
            }
        }

    }
}
