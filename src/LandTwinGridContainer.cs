/*
 * Extends a twin-grid container for the land list with a toolbar holding copy and delete buttons,
 * a button that widens or halves the main splitter, and three check boxes that show or hide groups
 * of survey columns. Any check box change calls SetColumnVisible, which walks every grid column by
 * DataPropertyName and sets visibility and header colour from the current check states. Copy and
 * delete change Document.Lands.Table directly and then call GridView.Update, rather than adding or
 * removing grid rows. The size button connects to the main form's splitter on its first paint and
 * keeps its arrow text in step with the splitter position.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using static SiteSurveyReportMaker.SysAD;
using System.Collections.Generic;

namespace SiteSurveyReportMaker
{
    public class LandTwinGridContainer : TwinGridContainer
    {
        // 指定列表示切り替え用チェックボックス
        private ToolStripCheckBox _check地域精度区分;
        private ToolStripCheckBox _check基準点測量;
        private ToolStripCheckBox _check一筆測量;
        public LandTwinGridContainer() : base()
        {
            this.Name = "LandListContainer";
            ToolStripButton TSBtnCopy = new ToolStripButton { Text = "選択行のコピー" };
            ToolStripButton TSBtnDelete = new ToolStripButton { Text = "選択行の削除" };
            ToolStripSizeChangeButton TBBig = new ToolStripSizeChangeButton(ToolStripItemAlignment.Right);
            _check地域精度区分 = new ToolStripCheckBox { Alignment = ToolStripItemAlignment.Right, Text = "地域精度区分" };
            _check地域精度区分.SelectedChanged += _check地域精度区分_Click;   // Mono はチェックボックスを押しても Click を出さない
            _check基準点測量 = new ToolStripCheckBox { Alignment = ToolStripItemAlignment.Right, Text = "基準点測量" };
            _check基準点測量.SelectedChanged += _check基準点測量_Click;   // Mono はチェックボックスを押しても Click を出さない
            _check一筆測量 = new ToolStripCheckBox { Alignment = ToolStripItemAlignment.Right, Text = "一筆測量" };
            _check一筆測量.SelectedChanged += _check一筆測量_Click;   // Mono はチェックボックスを押しても Click を出さない
            // Mono ではフォントを設定し直さないとチェックボックスの文字が描かれない
            _check地域精度区分.Font = _check基準点測量.Font = _check一筆測量.Font = Control.DefaultFont;

            TSBtnCopy.Click += TSBtnCopy_Click;
            TSBtnDelete.Click += TSBtnDelete_Click;

            // Right-aligned items are laid out from the right edge in the order added, so the size
            // button sits outermost and the check boxes read 地域精度区分, 基準点測量, 一筆測量 from left to
            // right.
            ToolBar.Items.AddRange(new ToolStripItem[] { TSBtnCopy, TSBtnDelete, TBBig, _check一筆測量, _check基準点測量, _check地域精度区分 });
        }

        #region チェックボックス制御
        /// <summary>
        /// All three handlers rebuild visibility from all three check boxes, not just the sender,
        /// so the result does not depend on the order of toggles.
        /// </summary>
        private void _check基準点測量_Click(object sender, EventArgs e)
        {
            SetColumnVisible();
        }


        private void _check地域精度区分_Click(object sender, EventArgs e)
        {
            SetColumnVisible();
        }

        private void _check一筆測量_Click(object sender, EventArgs e)
        {
            SetColumnVisible();
        }

        /// <summary>
        /// チェック状況に応じて表示列を変更する
        /// </summary>
        public void SetColumnVisible()
        {
            // Public so it can be called again after the columns are rebuilt, because it reapplies
            // all state on each pass. For example, with only 基準点測量 checked, the six pink columns
            // show and the blue and green ones hide.
            foreach (DataGridViewColumn c in GridView.Columns)
            {
                switch (c.DataPropertyName)
                {
                    case ("ID"): c.Visible = false; break;
                    // These cases set nothing, so the column keeps whatever Visible value it
                    // already has; they are not forced visible.
                    case ("整理番号"): break;     //常に表示
                    case ("大字"): break;     //常に表示
                    case ("小字"): break;     //常に表示
                    case ("地番"): break;     //常に表示
                    case ("地目"): break;     //常に表示
                    case ("登記面積"): break;     //常に表示
                    case ("現況地目"): break;       //常に表示
                    case ("現況面積"): break;      //常に表示
                    case ("用地面積"): break;       //常に表示
                    case ("残地面積"): break;   //常に表示
                    case ("利用状況"): break;    //常に表示
                    case ("全買収"): break;    //常に表示
                    case ("相続の有無"): break;    //常に表示
                    case ("抵当権"): break;    //常に表示
                    case ("根抵当権"): break;    //常に表示
                    case ("地積測量図作成年月日"): break;     //常に表示
                    case ("地積測量図求積方法"): break;     //常に表示
                    case ("地積測量図整合性内容"): break;     //常に表示
                    case ("Remarks"): break;      //常に表示
                    case ("地域区分"):
                    case ("精度区分"):
                        // The header colour is reset on every call, and each colour marks the
                        // group its check box controls.
                        c.HeaderCell.Style.BackColor = Color.LightBlue;
                        c.Visible = _check地域精度区分.Checked;
                        break;
                    case ("測地系"): 
                    case ("基準点使用機器"): 
                    case ("基準点観測方法TS"): 
                    case ("基準点観測方法GNSS"): 
                    case ("基準点観測開始日"):
                    case ("基準点観測終了日"):
                        c.HeaderCell.Style.BackColor = Color.LightPink;
                        c.Visible = _check基準点測量.Checked;
                        break;
                    case ("一筆測量使用機器"):
                    case ("一筆測量観測開始日"):
                    case ("一筆測量観測終了日"):
                        c.HeaderCell.Style.BackColor = Color.LightGreen;
                        c.Visible = _check一筆測量.Checked;
                        break;

                    // An unlisted column is left untouched, and its name is written to the console
                    // in the form of a ready-made case line.
                    default:
                        Console.WriteLine("case \"" + c.DataPropertyName + "\": break;");
                        break;

                }
            }
        }
        #endregion

        #region 編集関数

        private void TSBtnCopy_Click(object sender, EventArgs e)
        {
            // Only the "複製" type fills the new row; any other sType makes AddNewLand add nothing.
            AddNewLand("複製");
        }
        private void AddNewLand(string sType)
        {
            // データセットのDataTableへのレコード挿入に直接データグリッドを操作するのではなく、
            // データセットのDataTableへのデータ追加とデータグリッドの更新UPdateを行う。

            // Copy（選択レコードのコピー）の場合IDは必ず変更して新規扱いにすること

            // 新規IDを獲得するたびの遅延を補うフラグ
            bool f = false;
            // NewRow only creates a row with the table's schema. It stays detached unless f is
            // set, so when there is no current row nothing is added.
            System.Data.DataRow dr = Document.Lands.Table.NewRow();
            switch (sType)
            {
                case ("複製"):
                    // 選択行の複写（ID以外）
                    if (GridView.CurrentRow == null) break;
                    // Values are copied by column Name, so every grid column Name must exist in
                    // Lands.Table or the indexer throws. Table columns with no grid column keep
                    // their defaults.
                    foreach (DataGridViewColumn c in GridView.Columns)
                    {
                        if (c.Name == "ID")
                        {
                            // A new Guid is needed because the delete handler finds rows by ID and
                            // takes the first match, so a shared ID would remove the wrong row.
                            dr["ID"] = Guid.NewGuid();
                        }
                        else
                        {
                            dr[c.Name] = GridView.CurrentRow.Cells[c.Name].Value;
                        }
                    }
                    f = true;
                    break;
                default:
                    break;
            }
            if (f)
            {
                Document.Lands.Table.Rows.Add(dr);
                // The row goes into the table, not the grid; Update only repaints the grid's
                // invalidated areas.
                GridView.Update();
            }
        }

        private void TSBtnDelete_Click(object sender, EventArgs e)
        {
            // 選択行をデータテーブルから削除し、データグリッドビューアップデート
            System.Data.DataRow dr;
            bool fl = false;
            foreach (DataGridViewRow r in GridView.SelectedRows)
            {
                // The grid's new-row placeholder has no table row behind it, so it is skipped.
                if (!r.IsNewRow)
                {
                    // データセットの指定行削除でデータセットも変更されたというフラグを立てる。
                    fl = true;
                    if (fl)
                    {
                        // The row is found with a DataTable.Select filter built from the cell's ID
                        // text, for example "[ID] = '<guid>'". If no row matches, the [0] index
                        // throws.
                        dr = Document.Lands.Table.Select($"[ID] = '{r.Cells["ID"].Value.ToString()}'")[0];
                        Document.Lands.Table.Rows.Remove(dr);
                    }
                }
            }
            GridView.Update();
            // The message appears only if at least one real (non-new) row was selected.
            if (fl)
            {
                MinoLia.MsgBox.Show("選択行の削除を行いました。", "");
            }
        }
        #endregion

    }

    #region サイズ切り替えボタンClass
    /// <summary>
    /// A toolbar button that switches the main form's splitter between full width and half width.
    /// Its arrow text shows which move the next click makes.
    /// </summary>
    public class ToolStripSizeChangeButton : ToolStripButton
    {
        public SplitContainer _sc;
        public ToolStripSizeChangeButton(ToolStripItemAlignment alignment) : base()
        {
            this.Click += TBBig_Click;
            this.Alignment = alignment;
            this.Paint += ToolStripSizeChangeButton_Paint;
        }

        /// <summary>
        /// Runs its setup only while _sc is null, so SplitterMoved is hooked once. Example: with
        /// width 1000 and splitter width 4, a distance of 996 shows "←" and 500 shows "→".
        /// </summary>
        private void ToolStripSizeChangeButton_Paint(object sender,PaintEventArgs e)
        {
            if (_sc == null)
            {
                _sc = SysAD.MainForm.MainSplitter;
                _sc.SplitterMoved += SC_SplitterMoved;
                if (_sc.SplitterDistance < _sc.ClientSize.Width - _sc.SplitterWidth)
                    this.Text = "→";
                else
                    this.Text = "←";

            }
        }

        /// <summary>
        /// Reads _sc.SplitterWidth, so it needs a prior paint to have set _sc. Left alignment does
        /// nothing. With width 1000 and splitter width 4, "→" sets the distance to 996 and "←" sets
        /// it to 498. Setting the distance raises SplitterMoved, which updates the text.
        /// </summary>
        private void TBBig_Click(object sender,EventArgs e)
        {
            switch (this.Alignment)
            {
                case ToolStripItemAlignment.Left:
                    break;
                case ToolStripItemAlignment.Right:
                    if (this.Text == "→")
                        SysAD.MainForm.MainSplitter.SplitterDistance = SysAD.MainForm.MainSplitter.ClientSize.Width - _sc.SplitterWidth;
                    else
                        SysAD.MainForm.MainSplitter.SplitterDistance = (SysAD.MainForm.MainSplitter.ClientSize.Width - _sc.SplitterWidth) / 2;
                    break;
            }
        }

        /// <summary>
        /// Recomputes the arrow after every move, including drags by the user, using the same rule
        /// as the first paint.
        /// </summary>
        private void SC_SplitterMoved(object sender, SplitterEventArgs e)
        {
            switch (this.Alignment)
            {
                case ToolStripItemAlignment.Left:
                case ToolStripItemAlignment.Right:
                    if (_sc.SplitterDistance < _sc.ClientSize.Width - _sc.SplitterWidth)
                        this.Text = "→";
                    else
                        this.Text = "←";
                    break;
            }
        }
    }
    #endregion

}
