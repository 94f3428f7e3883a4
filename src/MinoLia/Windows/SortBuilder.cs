/*
 * Records a grid's multi-column sort as a DataTable with one row per column and renders it as a
 * sort string. AddNew stores the column's Index, Name and a direction label. ToString maps each
 * Index back to the grid column's DataPropertyName and appends DESC for descending, giving for
 * example Name,Date DESC in row order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace MinoLia.Windows
{
    public class SortBuilder : System.Data.DataTable
    {
        private DataGridView dgv;
        public SortBuilder(DataGridView DGV) : base("SortTable")
        {
            dgv = DGV;
            Columns.Add("Index", typeof(int));
            Columns.Add("カラム名", typeof(string));
            Columns.Add("並び順", typeof(string));
            // Index is the primary key, so adding the same column twice makes Rows.Add throw
            // ConstraintException.
            PrimaryKey = new System.Data.DataColumn[] { Columns["Index"] };
            Columns["Index"].ReadOnly = true;
        }

        public void AddNew(DataGridViewColumn column , SortOrder order)
        {
            System.Data.DataRow dataRow= this.NewRow();
            dataRow["Index"] = column.Index;
            dataRow["カラム名"] = column.Name;
            switch( order)
            {
                case SortOrder.Ascending:
                    dataRow["並び順"] = "昇順";
                    break;
                // Any order other than Ascending, SortOrder.None included, is stored as
                // descending.
                default:
                    dataRow["並び順"] = "降順";
                    break;
            }
            Rows.Add(dataRow);
        }

        public override string ToString()
        {
            List<string> list = new List<string>();
            foreach(System.Data.DataRow dataRow in Rows)
            {
                string dataPropertyName = dgv.Columns[(int)dataRow["Index"]].DataPropertyName;
                list.Add(dataPropertyName + (dataRow["並び順"].ToString()=="降順" ? " DESC" : ""));
            }
            return string.Join("," ,list.ToArray());
        }

    }
}
