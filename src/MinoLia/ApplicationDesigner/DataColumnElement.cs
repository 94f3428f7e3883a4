/*
 * Builds a DataColumnEx from a DataColumn element's attributes, for TableDef to add to its
 * DataTable. Attributes are collected first and applied afterwards, and the Class attribute
 * decides the mode. With a class, the owner document's SetClassColumn supplies a Type that is kept
 * in ObjectClass, and Expression and ToStringFormat are stored as plain strings. Without a class,
 * Expression becomes the DataColumn's own computed expression. DataColumnEx carries these extra
 * settings alongside the standard column members.
 */
using System;
using System.Data;
using System.Xml;

namespace MinoLia.ApplicationDesigner
{
    public class DataColumnElement : XmlElement
    {

        public DataColumnElement(XmlDocument doc) : base("", "DataColumn", "", doc)
        {
        }

        public DataColumn CreateDataColumn()
        {
            DataColumnEx dc = new DataColumnEx();

            string mstrClass = "";
            string mstrType = "";
            string mstrExp = "";
            string mstrToStringFormat = "";

            // Attribute order does not matter here, because values are only collected at this
            // stage; unknown attribute names are ignored.
            foreach (XmlAttribute item in Attributes)
            {
                switch (item.Name)
                {
                case "Name":
                    dc.ColumnName = item.Value;
                    break;
                case "Type":
                    mstrType = item.Value;
                    break;
                case "Class":
                    mstrClass = item.Value;
                    break;
                case "Expression":
                    mstrExp = item.Value;
                    break;
                case "Namespace":
                    dc.Namespace = item.Value;
                    break;
                case "ToStringFormat":
                    mstrToStringFormat = item.Value;
                    break;
                default:
                    break;
                }
            }

            if (mstrClass.Length>0)
            {
                var document = OwnerDocument as CAppDesignerBase;
                dc.ObjectClass = document.SetClassColumn(mstrClass);
                // Only Int32 and Decimal are mapped. Any other Type value leaves DataType at the
                // DataColumn default of string, and TypeCode stays TypeCode.Empty.
                switch (mstrType)
                {
                    case "Int32":
                        dc.DataType = typeof(int);
                        dc.TypeCode = TypeCode.Int32;
                        break;
                    case "Decimal":
                        dc.DataType = typeof(Decimal);
                        dc.TypeCode = TypeCode.Decimal;
                        break;
                }

                if(mstrExp.Length>0)
                {
                    // Stored in ObjExpression rather than Expression, so the DataTable does not
                    // evaluate it.
                    dc.ObjExpression = mstrExp;
                }

                if(mstrToStringFormat.Length > 0)
                {
                    dc.ToStringFormat = mstrToStringFormat;
                }
            }
            else
            {
                switch (mstrType)
                {
                    case "Int32":
                        dc.DataType = typeof(int);
                        break;
                    case "Decimal":
                        dc.DataType = typeof(decimal);
                        break;
                }

                if (mstrExp.Length > 0)
                {
                    // A real DataColumn expression makes the DataTable compute this column from
                    // other columns.
                    dc.Expression = mstrExp;
                }
            }
            
            return dc;
        }
    }
}

namespace MinoLia.ApplicationDesigner
{
    public class DataColumnEx : DataColumn
    {
        private TypeCode typeCode;
        private System.Type objectClass;

        private string objExpression;
        /// <summary>
        /// Set to true by any assignment to ObjectClass, including null, and never reset.
        /// </summary>
        private bool isUserObjectType = false;

        /// <summary>
        /// Stays empty unless a class column supplies ToStringFormat.
        /// </summary>
        private string toStringFormnat = "";


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataColumnEx()
        {
        }

        /// <summary>
        /// ユーザー型がクラスの場合
        /// </summary>
        public bool IsUserObjectType => isUserObjectType;

        public TypeCode TypeCode {
            get {
                return typeCode;
            }
            set {
                typeCode = value;
            }
        }

        public System.Type ObjectClass {
            set {
                objectClass = value;
                isUserObjectType = true;
            }
            get {
                return objectClass;
            }
        }

        public string ToStringFormat {
            get {
                return toStringFormnat;
            }
            set {
                toStringFormnat = value;
            }
        }


        public string ObjExpression {
            get {
                return objExpression;
            }
            set {
                objExpression = value;
            }
        }
    }
}
