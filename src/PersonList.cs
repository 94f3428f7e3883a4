/*
 * Person grid that fills in ID and No for rows the user starts, and publishes the person under the
 * current cell as the selected person.
 */
using MinoLia;
using System;
using System.Data;
using System.Windows.Forms;

namespace SiteSurveyReportMaker
{
    public class PersonList : TwinGridBase
    {
        #region コンストラクタ

        public PersonList()
        {
            this.NewRowNeeded += PersonList_NewRowNeeded;
            this.CurrentCellChanged += PersonList_CurrentCellChanged;
        }

        private void PersonList_CurrentCellChanged(object sender, EventArgs e)
        {
            DataRowView rowView;
            if (this.CurrentCell != null && (rowView = this.CurrentCell.OwningRow.DataBoundItem as DataRowView) != null)
            {
                // Looks up the person by the bound row's ID column, so only rows backed by a
                // DataRowView change the selection.
                SysAD.Infomation.SelectedPerson = TargetObject.CPerson.Collection.GetPersonByID((Guid)rowView["ID"]);
            }
        }

        #endregion

        #region イベント処理

        //新規に行にセットするセルを編集する処理
        private void PersonList_NewRowNeeded(object sender, DataGridViewRowEventArgs e)
        {
            e.Row.Cells["ID"].Value = Guid.NewGuid();
            e.Row.Cells["No"].Value = e.Row.DataGridView.Rows.Count;
        }

        #endregion
    }
}
