/*
 * Adds the columns described under a Table element to the DataSet table of the same Name, which
 * must already exist. SubColumnSetting descends through ColumnGroup elements, so nested groups
 * yield one flat column list; other element names are ignored.
 */
using System.Xml;

namespace MinoLia.ApplicationDesigner
{
    public class TableDef : XmlElement
    {
        public TableDef(XmlDocument doc) : base("", "Table", "", doc)
        {
        }

        public void TableConfig(System.Data.DataSet DSet)
        {
            System.Data.DataTable table = DSet.Tables[Attributes["Name"].Value];
            SubColumnSetting(table, this);
        }

        private void SubColumnSetting(System.Data.DataTable TBL, System.Xml.XmlNode ParentNode)
        {
            foreach (XmlNode item in ParentNode.ChildNodes) {
                switch (item.Name)
                {
                    case "ColumnGroup":
                        SubColumnSetting(TBL, item);
                        break;
                    case "DataColumn":
                        DataColumnElement dce = (DataColumnElement)item;
                        TBL.Columns.Add(dce.CreateDataColumn());
                        break;
                }
            }
        }
    }
}
