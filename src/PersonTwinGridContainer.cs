/*
 * Container that adds a person-editing toolbar above the person grid: a name box and buttons to
 * add, copy and delete. Add and copy build a new row for the Persons table of the current document
 * and append it. Delete removes the selected rows' persons from that table, asking first when the
 * document still has rights-holder entries that refer to them. Every change is made on
 * SysAD.Document.Persons.Table and is followed by GridView.Update.
 */
using MinoLia;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace SiteSurveyReportMaker
{
    public class PersonTwinGridContainer : TwinGridContainer
    {
        private ToolStripTextBox TSTxtName;

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PersonTwinGridContainer()
        {
            this.Name = "PersonListContainer";
            TSTxtName = new ToolStripTextBox();
            TSTxtName.TextBox.MinimumSize = new System.Drawing.Size(100, 0);   // Mono では幅が文字数で決まり、空だと見えない
            ToolStripButton tSBtnAdd = new ToolStripButton() { Text = "追加" };
            ToolStripButton tSBtnCopy = new ToolStripButton() { Text = "選択行のコピー" };
            ToolStripButton tSBtnDelete = new ToolStripButton() { Text = "選択行の削除" };
            tSBtnAdd.Click += TSBtnAdd_Click;
            tSBtnCopy.Click += TSBtnCopy_Click;
            tSBtnDelete.Click += TSBtnDelete_Click;
            ToolBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                                                new ToolStripLabel("氏名"),
                                                TSTxtName,
                                                tSBtnAdd,
                                                tSBtnCopy,
                                                tSBtnDelete
            });
        }

        #endregion

        #region イベント処理

        // "新規追加"を押したとき
        private void TSBtnAdd_Click(object sender, EventArgs e)
        {
            AddNewPerson("新規追加");
        }

        // "選択場の複製"を押したとき
        private void TSBtnCopy_Click(object sender, EventArgs e)
        {
            AddNewPerson("複製");
        }

        /// <summary>
        /// sType is one of the two labels passed by the button handlers; any other value, or a copy
        /// with no current row, leaves fChanged false and adds nothing.
        /// </summary>
        private void AddNewPerson(string sType)
        {
            bool fChanged = false;
            DataRow rowNew = SysAD.Document.Persons.Table.NewRow();
            switch (sType)
            {
                default:
                    break;
                case "新規追加":
                    rowNew["ID"] = Guid.NewGuid();
                    // The new person's name is whatever is typed in the toolbar box, which may be
                    // empty.
                    rowNew["氏名"] = TSTxtName.Text;
                    fChanged = true;
                    break;
                case "複製":
                    if (this.GridView.CurrentRow != null)
                    {
                        // Copies the current row column by column; each grid column name outside
                        // the three special cases must also be a column of the Persons table,
                        // since it is used as the DataRow index.
                        foreach (DataGridViewColumn column in this.GridView.Columns)
                        {
                            switch (column.Name)
                            {
                                case "ID":
                                    rowNew["ID"] = Guid.NewGuid();
                                    break;
                                case "No":          // 新規行で採番済み
                                case "ComboView":   // 式の列は書き込めない
                                    break;
                                default:
                                    rowNew[column.Name] = GridView.CurrentRow.Cells[column.Name].Value;
                                    break;
                            }
                        }
                        fChanged = true;
                    }
                    break;
            }
            if (fChanged)
            {
                SysAD.Document.Persons.Table.Rows.Add(rowNew);
                GridView.Update();
            }
        }

        // "選択行の削除"を押したとき
        private void TSBtnDelete_Click(object sender, EventArgs e)
        {
            bool f = false;
            foreach (DataGridViewRow r in this.GridView.SelectedRows)
            {
                if (!r.IsNewRow)
                {
                    bool fDelete = false;
                    // Looks for RightsHolderInfo nodes whose ID attribute equals this row's ID in
                    // lower case; any match counts as related land and triggers a Yes/No
                    // confirmation.
                    XmlNodeList list = SysAD.Document.SelectNodes("//RightsHolderInfo[@ID='" + r.Cells["ID"].Value.ToString().ToLower() + "']");
                    if (list.Count > 0)
                    {
                        if (MsgBox.Show("関連農地が存在します。本当に削除しますか？", "", MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            fDelete = true;
                        }
                    }
                    else
                    {
                        fDelete = true;
                    }
                    if (fDelete)
                    {
                        // Removes the first table row whose ID matches the grid row's ID.
                        DataRow[] rows = SysAD.Document.Persons.Table.Select(string.Format("[ID] = '{0}'", r.Cells["ID"].Value.ToString()));                       
                        SysAD.Document.Persons.Table.Rows.Remove(rows[0]);
                        f = true;
                    }
                }
            }
            GridView.Update();
            // The confirmation message appears once, and only if at least one row was removed.
            if (f)
            {
                MsgBox.Show("選択行の削除を行いました。", "");
            }
        }
        #endregion
    }
}
