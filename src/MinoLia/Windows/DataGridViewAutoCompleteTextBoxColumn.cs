/*
 * Gives a grid text column's editing text box suggest-and-append completion, drawn from the
 * distinct non-empty strings already in that column. When the column is attached to a grid, it
 * hooks three grid events after unhooking them from any grid it was attached to before. One shared
 * string collection is rebuilt from every row when the data source changes. It gains one entry
 * when a cell in this column gets a new string, and is filled lazily when an editor opens while it
 * is still empty. That same collection instance is handed to each editing text box of this column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace MinoLia.Windows
{
    /// <summary>
    /// 继承 <see cref="System.Windows.Forms.DataGridViewColumn"/>，实现自动后选功能的列。
    /// </summary>
    public class DataGridViewAutoCompleteTextBoxColumn : DataGridViewTextBoxColumn
    {
        /// <summary>
        /// 自动后选数据源。
        /// </summary>
        protected AutoCompleteStringCollection autoCompleteSource;

        /// <summary>
        /// イベントを付けた表（列が外されたらそこから外す）。
        /// </summary>
        private DataGridView eventDataGridView;

        /// <summary>
        /// 建构子。
        /// </summary>
        public DataGridViewAutoCompleteTextBoxColumn()
        {
            // Created once for the column's lifetime; the handlers clear and refill it but never
            // replace it, so a text box already holding it sees later additions.
            this.autoCompleteSource = new AutoCompleteStringCollection();
        }

        #region Override Method

        /// <summary>
        /// 绑定控件相关事件处理函数。
        /// </summary>
        protected override void OnDataGridViewChanged()
        {
            base.OnDataGridViewChanged();

            // 前の表に付けたイベントを外す。
            if (this.eventDataGridView != null)
            {
                // Removing new delegates over the same instance methods works because delegates
                // compare equal by target and method, so a column moved between grids stops
                // hearing the old grid.
                this.eventDataGridView.EditingControlShowing -= new DataGridViewEditingControlShowingEventHandler(DataGridView_EditingControlShowing);
                this.eventDataGridView.DataSourceChanged -= new EventHandler(DataGridView_DataSourceChanged);
                this.eventDataGridView.CellValueChanged -= new DataGridViewCellEventHandler(DataGridView_CellValueChanged);
            }
            // Remembers the grid just hooked, or null when the column was removed, so the next
            // call knows what to unhook.
            this.eventDataGridView = this.DataGridView;

            // 绑定控件相关事件。
            if (this.DataGridView != null)
            {
                this.DataGridView.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(DataGridView_EditingControlShowing);
                this.DataGridView.DataSourceChanged += new EventHandler(DataGridView_DataSourceChanged);
                this.DataGridView.CellValueChanged += new DataGridViewCellEventHandler(DataGridView_CellValueChanged);
            }
        }

        private void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dataGridView = (DataGridView)sender;
            // Only string values are collected: the as cast turns null, DBNull or any non-string
            // value into null, which is skipped like empty strings and duplicates.
            if (dataGridView.Columns[e.ColumnIndex].Name == this.Name)
            {
                // 收集唯一数据。
                string item = dataGridView[e.ColumnIndex, e.RowIndex].Value as string;
                if (!string.IsNullOrEmpty(item) && !this.autoCompleteSource.Contains(item))
                {
                    this.autoCompleteSource.Add(item);
                }
            }
        }

        private void DataGridView_DataSourceChanged(object sender, EventArgs e)
        {
            DataGridView dataGridView = (DataGridView)sender;

            // 清空已经存在的自动后选数据。
            this.autoCompleteSource.Clear();
            // Rescans every row of the new data, so the suggestions reflect only the current
            // source; cells that are not non-empty strings add nothing.
            foreach (DataGridViewRow dataGridViewRow in dataGridView.Rows)
            {
                // 取得自动后选数据源。
                string item = dataGridViewRow.Cells[this.Index].Value as string;

                // 收集唯一数据。
                if (!string.IsNullOrEmpty(item) && !this.autoCompleteSource.Contains(item))
                {
                    this.autoCompleteSource.Add(item);
                }
            }
        }

        private void DataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            DataGridView dataGridView = (DataGridView)sender;
            if (e.Control is TextBox)
            {
                TextBox textBox = (TextBox)e.Control;
                // The grid raises this event for every column's editor, so only an edit in this
                // column gets these completion settings.
                if (dataGridView.CurrentCell.OwningColumn == this)
                {
                    // Lazy fill: if the collection is still empty, for example because the last
                    // data-source scan found no strings, the rows are scanned now, deduplicated in
                    // a local list and added in one AddRange call.
                    if (this.autoCompleteSource.Count == 0)
                    {
                        // 创建自动后选数据。
                        List<string> source = new List<string>();
                        foreach (DataGridViewRow dataGridViewRow in dataGridView.Rows)
                        {
                            // 取得自动后选数据源。
                            string item = dataGridViewRow.Cells[this.Index].Value as string;

                            // 收集唯一数据。
                            if (!string.IsNullOrEmpty(item) && !source.Contains(item))
                            {
                                source.Add(item);
                            }
                        }

                        // 批次添加自动后选数据。
                        this.autoCompleteSource.AddRange(source.ToArray());
                    }
                    // SuggestAppend both shows the drop-down list and completes the typed text
                    // inline, using the custom source set next.
                    textBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                    textBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
                    textBox.AutoCompleteCustomSource = this.autoCompleteSource;
                }
            }
        }

        #endregion
    }
}
