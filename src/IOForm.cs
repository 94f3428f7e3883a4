/*
 * Form that reads an Excel sheet into a grid and imports its rows, in the free (type 1) or fixed
 * (type 2) layout. Read passes the type, the header row number and the header toggle to
 * CImportExcel.ReadExcel, shows the returned table and lets CImportExcel set up the grid columns.
 * Double-clicking a column header edits that column's header text, which holds the column mapping.
 * Import commits pending edits, hands every row with the grid's columns to ImportStart, and then
 * closes the form.
 */
using System;
using System.Data;
using System.Windows.Forms;
using MinoLia;

namespace SiteSurveyReportMaker
{
    /// <summary>
    /// Excelインポート画面（1:自由フォーム 2:固定フォーム）
    /// </summary>
    public class IOForm : Form
    {
        private readonly int mvarType;
        private readonly CImportExcel mvarExcel = new CImportExcel();
        private readonly DataGridView pGrid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false };
        //ヘッダー行の指定（行番号 0 のときは列名を「フィールドN」にして1行目からデータ）
        private readonly ToolStripButton TSBtnHeader = new ToolStripButton("ヘッダー行を指定") { CheckOnClick = true };
        private readonly ToolStripTextBox TSTextRow = new ToolStripTextBox { Text = "0" };

        public IOForm(int nType)
        {
            mvarType = nType;
            // Any type other than 1 is titled as the fixed form.
            Text = "Excelインポート（" + (nType == 1 ? "自由" : "固定") + "フォーム）";
            Size = new System.Drawing.Size(800, 500);
            ToolStrip TStrip = new ToolStrip();
            TStrip.Items.Add("読込", null, TSBtnRead_Click);
            TStrip.Items.Add(TSBtnHeader);
            TStrip.Items.Add(new ToolStripLabel("行番号"));
            TStrip.Items.Add(TSTextRow);
            TStrip.Items.Add("インポート", null, TSBtnImport_Click);
            //列見出しのダブルクリックで対応（列 => 土:列 / 人:列）を編集
            //（Mono の DataGridView は ColumnHeaderMouseDoubleClick を起こさないので MouseDoubleClick で見出しを調べる）
            pGrid.MouseDoubleClick += (s, e) =>
            {
                DataGridView.HitTestInfo hit = pGrid.HitTest(e.X, e.Y);
                // Double-clicks on cells, row headers or empty space are ignored.
                if (hit.Type != DataGridViewHitTestType.ColumnHeader) return;
                DataGridViewColumn col = pGrid.Columns[hit.ColumnIndex];
                string s対応 = Microsoft.VisualBasic.Interaction.InputBox("列の対応（列 => 土:列 / 人:列）", "列の対応", col.HeaderText);
                // InputBox returns an empty string on cancel, so cancelling or clearing the box
                // keeps the old header text.
                if (s対応 != "") col.HeaderText = s対応;
            };
            Controls.Add(pGrid);
            Controls.Add(TStrip);
        }

        private void TSBtnRead_Click(object sender, EventArgs e)
        {
            // The row number goes to ReadExcel as typed, still as text.
            DataTable tbl = mvarExcel.ReadExcel((mvarType, TSTextRow.Text, TSBtnHeader.Checked));
            // A null result leaves the grid showing whatever it had before.
            if (tbl == null) return;
            pGrid.DataSource = tbl;
            // Called after binding, once the grid has generated its columns from the table.
            mvarExcel.SetGridProperty(pGrid, mvarType);
        }

        private void TSBtnImport_Click(object sender, EventArgs e)
        {
            // Pressing Import before any table has been read does nothing.
            if (!(pGrid.DataSource is DataTable tbl)) return;
            pGrid.EndEdit();
            foreach (DataRow row in tbl.Rows) mvarExcel.ImportStart(row, pGrid.Columns);
            MsgBox.Show("インポートが終了しました。", "");
            Close();
        }
    }
}
