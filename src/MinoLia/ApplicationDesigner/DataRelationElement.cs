/*
 * Reads Relation elements and adds the DataRelation each one describes to a DataSet.
 * SetRelationConfig resolves the ParentColumn and ChildColumn attributes, written as Table.Column,
 * against columns already in the DataSet. A relation is created only when a name and both columns
 * were found.
 */
using System.Collections.Generic;
using System.Data;
using System.Xml;

namespace MinoLia.ApplicationDesigner
{
    /// <summary>
    /// DataSet用のテーブルリレーション設定クラス
    /// </summary>
    public class DataRelationDefCollection : XmlElement
    {
        public DataRelationDefCollection(XmlDocument doc) : base("", "Relations", "", doc)
        {
        }
    }

    public class DataRelationElement : XmlElement
    {
        public DataRelationElement(XmlDocument doc) : base("", "Relation", "", doc)
        {
        }

        /// <summary>
        /// WinFormのデザイン時に定義されたデーター側のテーブル関連性
        /// 新規のDataRelation生成メソッド
        /// </summary>
        /// <param name="DSet"></param>
        public void SetRelationConfig(DataSet DSet)
        {
            string mstrName = "";
            List<DataColumn> colParent = new List<DataColumn>();
            List<DataColumn> colChild = new List<DataColumn>();
            bool mbExist = false;

            foreach (XmlAttribute item in Attributes)
            {
                switch (item.Name)
                {
                    case "Name":
                        mstrName = item.Value;
                        break;
                    case "ParentColumn":
                        // Exactly one dot is accepted: Orders.ID gives table Orders and column ID,
                        // while a value with two dots splits into three parts and is skipped. A
                        // missing table or column is also skipped without any error.
                        var parentColumnNames = item.Value.Split('.');
                        if (parentColumnNames.Length == 2)
                        {
                            if (DSet.Tables.Contains(parentColumnNames[0])
                                && DSet.Tables[parentColumnNames[0]].Columns.Contains(parentColumnNames[1]))
                                colParent.Add(DSet.Tables[parentColumnNames[0]].Columns[parentColumnNames[1]]);
                        }
                        break;
                    case "ChildColumn":
                        var childColumnNames = item.Value.Split('.');
                        if (childColumnNames.Length == 2)
                        {
                            if (DSet.Tables.Contains(childColumnNames[0])
                                && DSet.Tables[childColumnNames[0]].Columns.Contains(childColumnNames[1]))
                                colChild.Add(DSet.Tables[childColumnNames[0]].Columns[childColumnNames[1]]);
                        }
                        break;
                    case "Constrain":
                        // Becomes the DataRelation createConstraints argument; an unparsable value
                        // keeps false.
                        if (bool.TryParse(item.Value, out bool b))
                            mbExist = b;
                        break;
                    default:
                        break;
                }
            }

            // XML allows each attribute name only once per element, so each list holds at most one
            // column. Relations.Add throws when the relation name is already used in the DataSet.
            if (mstrName.Length > 0 && colParent.Count>0 && colChild.Count>0)
            {
                DataRelation newRelation = new DataRelation(mstrName, colParent.ToArray(), colChild.ToArray(), mbExist);
                DSet.Relations.Add(newRelation);
            }
        }
    }
}
