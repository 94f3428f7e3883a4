/*
 * Base classes for paired grids shown in split panes. TwinGridBase is a virtual-mode DataGridView
 * variant that allows adding and deleting rows, routes right-clicks to CellRightClick and
 * suppresses data errors. On Mono only, when bound through a BindingSource over a DataView, it
 * changes how new rows are started and how row edits are committed. TwinGridContainer places a
 * grid under a toolbar; releasing the mouse on bare toolbar space moves the enclosing
 * SplitContainer's splitter so this pane fills the space and the other shrinks to about a
 * toolbar's height.
 */
using System.Data;
using System.Windows.Forms;

using MinoLia.Windows;
using MinoLia;


namespace SiteSurveyReportMaker
{
    #region TwinGridBase:Base
    public abstract class TwinGridBase : DataGridViewEx
    {
        public TwinGridBase():base()
        {
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            RowTemplate.Height = 21;
            AllowUserToAddRows = true;
            AllowUserToDeleteRows = true;
            VirtualMode=true;            
            Dock = DockStyle.Fill;
            // Having any DataError handler stops DataGridView's default error dialog; the empty
            // handler below therefore drops bad values without a message.
            this.DataError += TwinGridBase_DataError;
            this.CellMouseDown += TwinGridBase_CellMouseDown;
        }

        void TwinGridBase_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
                this.CellRightClick(PointToClient(Cursor.Position));   // e.Location はセル内の座標
        }

        void TwinGridBase_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            
        }

        // Mono は新規行に入った時点でここへ来て、編集中の行を外して AddNew するので行が崩れる（空の行が確定する・範囲外で落ちる）。
        // Mono では新規行に入っただけでは何もせず、そこで入力が始まったときに表へ直接一行足して（IDは表の TableNewRow で振る）、その行の同じ列で入力する
        protected override void OnUserAddedRow(DataGridViewRowEventArgs e)
        {
            // Outside Mono, or when not bound to a BindingSource over a DataView, the standard
            // behaviour applies.
            if (System.Type.GetType("Mono.Runtime") == null || !(DataSource is BindingSource bs && bs.DataSource is DataView dv))
            {
                base.OnUserAddedRow(e);
                return;
            }
            if (CurrentCellAddress.Y != NewRowIndex)   // 行の位置が表の最後の行に戻され、現在のセルもそこへ動いたとき
                CurrentCell = Rows[NewRowIndex].Cells[System.Math.Max(CurrentCellAddress.X, 0)];
        }

        protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
        {
            if (System.Type.GetType("Mono.Runtime") == null || !(DataSource is BindingSource bs && bs.DataSource is DataView dv) || e.RowIndex != NewRowIndex)
            {
                base.OnCellBeginEdit(e);
                return;
            }
            // Adds the row straight to the table, cancels editing of the placeholder new row, then
            // finds the grid row bound to that DataRow and resumes editing there in the same
            // column.
            DataRow row = dv.Table.NewRow();
            dv.Table.Rows.Add(row);
            e.Cancel = true;
            foreach (DataGridViewRow r in Rows)
                if ((r.DataBoundItem as DataRowView)?.Row == row)
                {
                    CurrentCell = r.Cells[e.ColumnIndex];
                    BeginEdit(true);   // 打たれたキーはこのセルの編集へ渡る
                    return;
                }
            dv.Table.Rows.Remove(row);   // 絞り込みで見えない行は足さない
        }

        // Mono は行の編集を始めずにセルの値を入れるので、絞り込みから外れた行が編集中に消えて落ちる（DetachEditingControl）。
        // また移り先を決めてから行を確定するので、消えた行の分だけ移り先が表の外を指して落ちる（CurrencyManager.Current）。
        // .NET と同じく値は行の編集として入れ、キー・クリック・表を離れる前に確定する（絞り込みから外れた行はここで消える）
        protected override bool ProcessDataGridViewKey(KeyEventArgs e)
        {
            // PageUp through Down spans PageUp, PageDown, End, Home and the four arrow keys
            // (values 33 to 40).
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Tab || (e.KeyCode >= Keys.PageUp && e.KeyCode <= Keys.Down)) EndRowEdit();   // 移るキー
            return base.ProcessDataGridViewKey(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            EndRowEdit();
            base.OnMouseDown(e);
        }

        protected override void OnLeave(System.EventArgs e)
        {
            EndRowEdit();
            base.OnLeave(e);
        }

        public void EndRowEdit()
        {
            // Does nothing outside Mono, when no cell is being edited, or when the current row is
            // not a DataRowView.
            if (System.Type.GetType("Mono.Runtime") == null || !IsCurrentCellInEditMode || !(CurrentRow.DataBoundItem is DataRowView view)) return;
            view.BeginEdit();
            // Wrapping the cell commit in the DataRowView's BeginEdit and EndEdit makes it one row
            // edit, committed only when the grid's EndEdit succeeds.
            if (EndEdit()) view.EndEdit();
            if (CurrentCell != null) SetCurrentCellAddressCore(CurrentCell.ColumnIndex, CurrentCell.RowIndex, false, false, false);   // 消えた行の分だけ詰まった位置にする
        }

        public new object DataSource
        {
            get { return base.DataSource; }
            set 
            {
                base.DataSource = value; 
            }
        }

        public new System.Data.DataView Source
        {
            // Reading this requires DataSource to be a DataView or null.
            get { return (System.Data.DataView)this.DataSource; }
            set { this.DataSource = value; }
        }
    }
    #endregion

    #region TwinGridContainer:Base
    public abstract class TwinGridContainer : ToolStripContainer
    {
        protected ToolStrip ToolBar = new ToolStrip() { GripStyle = ToolStripGripStyle.Hidden, Stretch = true };
        /// <summary>
        /// Set by ItemClicked so the following MouseUp knows the release landed on an item and
        /// skips the resize; cleared after every MouseUp.
        /// </summary>
        protected bool _itemClick = false;

        public TwinGridContainer()
        {
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TopToolStripPanel.Controls.Add(ToolBar);

            ToolBar.ItemClicked += ToolBar_ItemClicked;
            ToolBar.MouseUp += ToolBar_MouseUp;
        }

        void ToolBar_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!_itemClick)
            {
                if (this.Parent is SplitterPanel sp)
                {
                    if (sp.Parent is SplitContainer spr)
                    {
                        if (spr.Panel1 == sp)
                        {
                            // Uses heights, so it assumes the splitter is horizontal. In Panel1
                            // this pane gets everything but a toolbar's height; in Panel2 the
                            // other pane shrinks to that height.
                            spr.SplitterDistance = spr.ClientSize.Height - ((ToolStrip)sender).Height;
                        }
                        else if (spr.Panel2 == sp)
                        {
                            spr.SplitterDistance = ((ToolStrip)sender).Height;
                        }
                    }
                }
            }
            _itemClick = false;

        }

        void ToolBar_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            _itemClick = true;
        }

        public DataGridView GridView
        {
            // Returns the grid only while ContentPanel holds exactly one control; the setter adds
            // rather than replaces, so a second assignment makes the getter return null.
            get { return ContentPanel.Controls.Count == 1 ? (DataGridView)ContentPanel.Controls[0] : null; }
            set { ContentPanel.Controls.Add(value); }
        }
    }
    #endregion
}
