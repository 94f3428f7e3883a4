/*
 * Creates one DataGridView column from a GridColumn element and adds it to the grid. Attributes
 * are applied in document order, and that order matters. DisplayType creates and adds the column
 * at once, and BASICALL only takes effect when it comes after a combolist DisplayType. The
 * remaining settings are collected and applied at the end, and the shared ref counter fixes each
 * column's display position.
 */
using System.Windows.Forms;
using System.Xml;

namespace MinoLia.ApplicationDesigner
{
    public class GridColumnElement : XmlElement
    {
        public GridColumnElement(XmlDocument doc) : base("", "GridColumn", "", doc)
        {
        }

        public DataGridViewColumn CreateGridColumn(DataGridView grid, ref int nIndex, DataGridViewColumnSortMode defaultSortMode)
        {
            DataGridViewColumn mvarColumn = null;
            string mstrName = "";
            string mstrHeaderText = "";
            string mstrFormat = "";
            // -1 means there was no usable Width attribute, so the grid's default width is kept.
            int nWidth = -1;
            bool mbFrozen = false;
            bool mbReadOnly = false;
            bool mbVisibale = true;
            // Every column takes the design's sort mode; there is no per-column attribute for it.
            DataGridViewColumnSortMode columnSortMode = defaultSortMode;

            foreach (XmlAttribute item in Attributes)
            {
                switch (item.Name)
                {
                    case "DataPropertyName":
                        mstrName = item.Value;
                        break;
                    case "DisplayType":
                        switch (item.Value.ToLower())
                        {
                            case "string":
                                mvarColumn = new DataGridViewTextBoxColumn();
                                break;
                            case "decimal":
                                mvarColumn = new DataGridViewTextBoxColumn();
                                mvarColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                                // Empty decimal cells display 0.0, right aligned.
                                mvarColumn.DefaultCellStyle.NullValue = "0.0";
                                break;
                            case "combolist":
                                mvarColumn = new DataGridViewComboBoxColumn();
                                break;
                        }
                        grid.Columns.Add(mvarColumn);
                        break;
                    case "Format":
                        mstrFormat = item.Value;
                        break;
                    case "BASICALL":
                        if(mvarColumn is DataGridViewComboBoxColumn c)
                        {
                            c.DisplayStyleForCurrentCellOnly = true;
                            var document = (CAppDesignerBase)OwnerDocument;
                            // Lists the M_BASICALL rows whose Class equals the attribute value,
                            // sorted by ID; each cell stores ID and shows the 名称 column. Quotes
                            // are doubled, so a'b filters on 'a''b'.
                            c.DataSource = new System.Data.DataView(document.DSet.Tables["M_BASICALL"], string.Format("[Class]='{0}'", item.Value.Replace("'", "''")),"ID", System.Data.DataViewRowState.CurrentRows);
                            c.ValueMember = "ID";
                            c.DisplayMember = "名称";
                        }
                        break;
                    case "HeaderText":
                        mstrHeaderText = item.Value;
                        break;
                    case "ReadOnly":
                        if (bool.TryParse(item.Value, out bool bReadOnly))
                            mbReadOnly = bReadOnly;
                        break;
                    case "Frozen":
                        if (bool.TryParse(item.Value, out bool bFrozen))
                            mbFrozen = bFrozen;
                        break;
                    case "Width":
                        if (int.TryParse(item.Value, out int nwidth))
                            nWidth = nwidth;
                        break;
                    case "Visible":
                        if (bool.TryParse(item.Value, out bool bVisibale))
                            mbVisibale = bVisibale;
                        break;
                }
            }

            if (mvarColumn == null) //DisplayTypeが無い列は文字列の列にする
                grid.Columns.Add(mvarColumn = new DataGridViewTextBoxColumn());
            mvarColumn.Frozen = mbFrozen;
            mvarColumn.DataPropertyName = mstrName;
            mvarColumn.HeaderText = mstrHeaderText;
            // Columns get display positions in the order they are built. With nIndex at 3 on
            // entry, this column shows fourth and the caller's counter becomes 4.
            mvarColumn.DisplayIndex = nIndex;
            mvarColumn.SortMode = columnSortMode;
            mvarColumn.ReadOnly = mbReadOnly;
            mvarColumn.Visible = mbVisibale;
            if (mstrFormat.Length > 0)
                mvarColumn.DefaultCellStyle.Format = mstrFormat;
            if (nWidth > -1)
            {
                // A requested width below the column's current minimum first lowers the minimum to
                // 2. For example, with a minimum of 10 and Width 3, the minimum becomes 2 and the
                // width 3.
                if (nWidth < mvarColumn.MinimumWidth)
                    mvarColumn.MinimumWidth = 2;
                mvarColumn.Width = nWidth;
            }
            nIndex++;

            return mvarColumn;
        }
    }
}
