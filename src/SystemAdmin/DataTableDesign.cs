/*
 * Turns an XML table design into both a DataTable schema and DataGridView columns. A
 * DataTableDesign element holds ColumnDesign children whose Name, Type, Text, Visible and combo
 * attributes drive both builders. CreateTable maps each type name to a column data type, while
 * SetDataGridView maps the same name to a grid column kind, so one design serves both. Both walk
 * the child nodes in document order, so column order follows the XML.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using MinoLia.Windows;
using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker.SystemAdmin
{
    public class DataTableDesign:ItemBase
    {
        public DataTableDesign(XmlDocument doc):base("DataTableDesign", doc)
        {
        }
        /// <summary>
        /// The design name serves as the key; it is null when there is no Name attribute.
        /// </summary>
        public override object GetKey()
        {
            return DesignName;
        }
        public string DesignName
        {
            get { return GetAttributeHelper<string>("Name",null); }
            set { SetAttributeHelper("Name",value); }
        }
        /// <summary>
        /// Only ColumnDesign children become columns and other child nodes are skipped; with no
        /// such children the table has no columns.
        /// </summary>
        public DataTable CreateTable(string TableName)
        {
            DataTable dt = new DataTable(TableName);
            foreach (XmlNode cx in ChildNodes)
            {
                if (cx is ColumnDesign cd)
                    dt.Columns.Add(new DesignedDataColumn(cd));
            }
            return dt;
        }
        public class DesignedDataColumn:DataColumn
        {
            public DesignedDataColumn() { } // DataView.ToTable が列を複製するときに使う
            /// <summary>
            /// A type name outside the five handled here, such as "LongText", leaves DataType at
            /// the DataColumn default, which is string.
            /// </summary>
            public DesignedDataColumn(ColumnDesign cd)
            {
                ColumnName = cd.GetAttributeHelper<string>("Name",null);
                string colType = cd.GetAttributeHelper<string>("Type", null);
                switch (colType)
                {
                    case "Guid":
                        DataType = typeof(System.Guid);
                        break;
                    case "String":
                        DataType = typeof(string);
                        break;
                    case "Decimal":
                        DataType = typeof(decimal);
                        break;
                    case "Integer":
                        DataType = typeof(int);
                        break;
                    case "Boolean":
                        DataType = typeof(bool);
                        break;
                }
                // With no Expression attribute the column stays an ordinary stored column; when
                // one is present the column becomes computed, and DataTable evaluates it against
                // the other columns.
                string Exp = cd.GetAttributeHelper<string>("Expression", null);
                if (Exp != null)
                    Expression = Exp;
            }
        }
        /// <summary>
        /// Clears the grid's columns first, so calling this again does not duplicate them. Each
        /// grid column binds by DataPropertyName to the same Name that CreateTable uses, so a table
        /// built by CreateTable can serve as the grid's data source.
        /// </summary>
        public void SetDataGridView(DataGridView dg)
        {
            dg.Columns.Clear();
            DataGridViewColumn dgc = null;
            foreach (XmlNode cx in ChildNodes)
            {
                if (cx is ColumnDesign cd)
                {
                    // Reset for each column, so a column whose type matches no case, or a String
                    // combo column without ComboItems, is skipped instead of adding the previous
                    // column again.
                    dgc = null;
                    switch (cd.GetAttributeHelper<string>("Type",null))
                    {
                        case "Guid":
                            dgc = new DataGridViewTextBoxColumn()
                            {
                                Name = cd.ColumnDesignName,
                                DataPropertyName = cd.ColumnDesignName,
                                HeaderText = cd.HeaderText,
                                Visible = cd.Visible
                            };
                            break;
                        // LongText matters only to the grid: the data column stays string, and the
                        // grid wraps its text.
                        case "LongText":
                            dgc = new DataGridViewTextBoxColumn()
                            {
                                Name = cd.ColumnDesignName,
                                DataPropertyName = cd.ColumnDesignName,
                                HeaderText = cd.HeaderText,
                                Visible = cd.Visible
                            };
                            dgc.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
                            break;
                        case "String":
                            // The ComboBox attribute selects a combo column whose items come from
                            // the ComboItems attribute; with ComboBox but no ComboItems the column
                            // is left out of the grid.
                            if (cd.HasAttribute("ComboBox"))
                            {
                                if (cd.HasAttribute("ComboItems"))
                                {
                                    dgc = new DGVComboBoxColumnEx()
                                    {
                                        Name = cd.ColumnDesignName,
                                        ComboStringItems = cd.GetAttributeHelper<string>("ComboItems", null),
                                        DataPropertyName = cd.ColumnDesignName,
                                        HeaderText = cd.HeaderText,
                                        Visible = cd.Visible
                                    };
                                }
                            }
                            else
                            {
                                dgc = new DataGridViewAutoCompleteTextBoxColumn()
                                {
                                    Name = cd.ColumnDesignName,
                                    DataPropertyName = cd.ColumnDesignName,
                                    HeaderText = cd.HeaderText,
                                    Visible = cd.Visible
                                };
                            }
                            break;
                        // Decimal and Integer get the same autocomplete text column as plain
                        // strings; only the DataColumn type built by CreateTable differs.
                        case "Decimal":
                            dgc = new DataGridViewAutoCompleteTextBoxColumn()
                            {
                                Name = cd.ColumnDesignName,
                                DataPropertyName = cd.ColumnDesignName,
                                HeaderText = cd.HeaderText,
                                Visible = cd.Visible
                            };
                            break;
                        case "Integer":
                            dgc = new DataGridViewAutoCompleteTextBoxColumn()
                            {
                                Name = cd.ColumnDesignName,
                                DataPropertyName = cd.ColumnDesignName,
                                HeaderText = cd.HeaderText,
                                Visible = cd.Visible
                            };
                            break;
                        case "Boolean":
                            dgc = new DataGridViewCheckBoxColumn()
                            {
                                Name = cd.ColumnDesignName,
                                DataPropertyName = cd.ColumnDesignName,
                                HeaderText = cd.HeaderText,
                                Visible = cd.Visible
                            };
                            break;
                        // A fixed three-item list is the combo source, so cell values are expected
                        // to be one of those three strings; CreateTable does not map this type, so
                        // its data column is string.
                        case "有無":
                            List<string> source = new List<string>();

                            source.AddRange(new string[] { "未", "有", "無" });

                            dgc = new DataGridViewComboBoxColumn()
                            {
                                Name = cd.ColumnDesignName,
                                DataSource = source,
                                DataPropertyName = cd.ColumnDesignName,
                                HeaderText = cd.HeaderText,
                                Visible = cd.Visible
                            };
                            break;
                    }
                    if (dgc != null)
                        dg.Columns.Add(dgc);
                }
            }
        }
    }
    /// <summary>
    /// Holds one column definition as XML attributes; Visible defaults to true when the attribute
    /// is absent, and TypeName is read-only.
    /// </summary>
    public class ColumnDesign : ItemBase
    {
        public ColumnDesign(XmlDocument doc) : base("ColumnDesign", doc) { }
        public override object GetKey()
        {
            return ColumnDesignName;
        }
        public string ColumnDesignName
        {
            get { return GetAttributeHelper<string>("Name", null); }
            set { SetAttributeHelper("Name", value); }
        }
        public string TypeName
        {
            get { return GetAttributeHelper<string>("Type", null); }
        }
        public string HeaderText
        {
            get { return GetAttributeHelper<string>("Text", null); }
            set { SetAttributeHelper("Text", value); }
        }
        public bool Visible
        {
            get { return GetAttributeHelper<bool>("Visible", true); }
            set { SetAttributeHelper("Visible", value); }
        }
    }
}
