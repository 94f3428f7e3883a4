/*
 * Lets the user edit the multi-column sort of a DataGridViewEx in a grid of column header and 昇順
 * or 降順, one row per sort key. The constructor fills this grid from the target's SortBuilder and
 * offers only visible, data-bound columns. The form opens at the cursor with a size of 300x200.
 * ClickOK, called by the base form, rebuilds the SortBuilder from the rows in order and applies
 * its string to the target's BindingSource or DataView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace MinoLia.Windows
{
    /// <summary>
    /// 複数列の並び順を指定するフォーム（表の設定）
    /// </summary>
    public class SortForm : FilterFormBase
    {
        protected DataGridView _grid;                   //!< 並び順の一覧（上の行ほど優先）
        protected List<DataGridViewColumn> _columns;    //!< 並び替えに使える列

        /// <summary>
        /// フォーム生成
        /// </summary>
        /// <param name="targetDGV">並び替えを行う対象のDataGridView</param>
        public SortForm(DataGridViewEx targetDGV) : base(targetDGV, targetDGV.Columns[0])
        {
            // Hidden columns and columns with an empty DataPropertyName are left out, so only the
            // rest can be chosen.
            _columns = targetDGV.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible && c.DataPropertyName != "").ToList();

            var columnName = new DataGridViewComboBoxColumn { HeaderText = "カラム名", FlatStyle = FlatStyle.Flat, AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill };
            columnName.Items.AddRange(_columns.Select(c => c.HeaderText).ToArray());
            var order = new DataGridViewComboBoxColumn { HeaderText = "並び順", FlatStyle = FlatStyle.Flat };
            order.Items.AddRange("昇順", "降順");

            _grid = new DataGridView { Dock = DockStyle.Fill, RowHeadersWidth = 24 };
            _grid.Columns.AddRange(columnName, order);

            //現在の並び順を表示する
            foreach (System.Data.DataRow r in targetDGV.SortBuilder.Rows)
                _grid.Rows.Add(targetDGV.Columns[(int)r["Index"]].HeaderText, r["並び順"]);

            // The grid becomes the base form's content control and reuses the base's mouse enter
            // and leave handlers.
            _ctrl = _grid;
            ContentControls.Add(_grid);
            _grid.MouseEnter += FilterForm_MouseEnter;
            _grid.MouseLeave += _ctrl_MouseLeave;
            this.Load += SortForm_Load;
        }

        /// <summary>
        /// フォームロード時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SortForm_Load(object sender, EventArgs e)
        {
            //マウス位置にフォームの左上を合わせる
            Location = new System.Drawing.Point(Cursor.Position.X, Cursor.Position.Y);
            //規定のサイズ
            Width = 300;
            Height = 200;
        }

        /// <summary>
        /// OKボタン押下時処理(基底クラスからコールされる)
        /// </summary>
        public override void ClickOK()
        {
            _grid.EndEdit();   // 選んだばかりの並び順がまだ編集中のことがある
            SortBuilder sortBuilder = _dgv.SortBuilder;
            // The keys are rebuilt from scratch each time, in grid order, so the top row becomes
            // the first key.
            sortBuilder.Rows.Clear();
            foreach (DataGridViewRow row in _grid.Rows)
            {
                // Rows are matched to columns by header text; a blank or unknown header gives
                // null.
                DataGridViewColumn column = _columns.FirstOrDefault(c => c.HeaderText == row.Cells[0].Value as string);
                //列が未指定、または同じ列が既にある行は飛ばす
                if (column == null || sortBuilder.Rows.Find(column.Index) != null) continue;
                // Anything but 降順, including an empty cell, sorts ascending.
                sortBuilder.AddNew(column, row.Cells[1].Value as string == "降順" ? SortOrder.Descending : SortOrder.Ascending);
            }

            // Other kinds of data source get no sort, but the grid is still repainted.
            if (_dgv.DataSource is BindingSource bindingSource)
                bindingSource.Sort = sortBuilder.ToString();
            else if (_dgv.DataSource is System.Data.DataView dataView)
                dataView.Sort = sortBuilder.ToString();
            _dgv.Invalidate();
        }
    }
}
