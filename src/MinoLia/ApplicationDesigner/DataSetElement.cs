/*
 * Applies the DataSet section of the layout to the owner document's shared DataSet, reaching it
 * through the Tables and Relations child elements.
 */
using System.Xml;

namespace MinoLia.ApplicationDesigner
{
    public class DataSetElement : XmlElement
    {

        public DataSetElement(XmlDocument doc) : base("", "DataSet", "", doc)
        {
        }

        public TableDefCollection Tables {
            get{
                return (TableDefCollection)GetElementsByTagName("Tables")[0];
            }
        }

        public DataRelationDefCollection Relations {
            get{
                return (DataRelationDefCollection)GetElementsByTagName("Relations")[0];
            }
        }

        /// <summary>
        /// ファイルの情報をもとにDataSetを完成させる。
        /// </summary>
        public void SetDataSetConfig()
        {
            System.Data.DataSet DSet = ((CAppDesignerBase)OwnerDocument).DSet;
            if (DSet != null)
            {
                // Relations are built before any TableDef adds columns, so a relation can only
                // link columns that were already in the DataSet before this call.
                foreach (XmlNode item in Relations)
                {
                    if (item is DataRelationElement child) {
                        child.SetRelationConfig(DSet);
                    }
                }

                foreach (XmlNode item in Tables) {
                    if (item is TableDef child) {
                        child.TableConfig(DSet);
                    }
                }
            }
        }
    }
}
