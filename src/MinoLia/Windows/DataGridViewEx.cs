/*
 * Extends the WinForms DataGridView with its own header sort glyphs and click-to-sort, clipboard
 * copy and paste of tab-separated text, clearing cells with Delete or Backspace, and export of the
 * visible columns to an Excel workbook over COM late binding. The constructor wires each behaviour
 * to a grid event. Sort state lives in _sortBuilder: header clicks rewrite it and push its string
 * form into the bound BindingSource or DataView Sort, the Sorted event resets it to the grid's own
 * sort, and CellPainting reads it back to draw ▲, ▼ or ◇ in each header. Paste and export reach
 * the bound data through DataSource, expecting a DataTable, a DataView or a BindingSource over a
 * DataView.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace MinoLia.Windows
{
    public class DataGridViewEx : DataGridView
    {
        /// <summary>
        /// Font for the 8-point sort glyphs in column headers, created once per grid and shared by
        /// every header paint.
        /// </summary>
        protected Font F8 = new Font("ＭＳ Ｐゴシック", 8F);

        protected DataGridViewColumn dragColumn;

        public DataGridViewEx() : base()
        {
            // EditingControlShowing makes DGVComboBoxColumnEx editors typeable, and CellValidating
            // adds any typed value to that column's list, so combo cells accept free text.
            EditingControlShowing += Columns_EditingControlShowing;
            CellValidating += Columns_CellValidating;

            SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;

            //ソート初期化
            _sortBuilder = new SortBuilder(this);

            // Left clicks on the 16-pixel glyph square sort by that column, right clicks on it
            // open the sort dialog, and right clicks elsewhere on a header open a filter dialog.
            ColumnHeaderMouseClick += DataGridViewEx_ColumnHeaderMouseClick;

            CellPainting += DataGridViewEx_CellPainting;
            DataSourceChanged += DataGridViewEx_DataSourceChanged;
            KeyDown += DataGridViewEx_KeyDown;
            Sorted += DataGridViewEx_Sorted;
            ColumnAdded += DataGridViewEx_ColumnAdded;
        }

        private void DataGridViewEx_ColumnAdded(object sender, DataGridViewColumnEventArgs e)
        {
            // Programmatic mode stops the built-in header-click sort, so rows are reordered only
            // through DataGridViewEx_ColumnHeaderMouseClick or explicit Sort calls.
            e.Column.SortMode = DataGridViewColumnSortMode.Programmatic;
        }

        private void DataGridViewEx_Sorted(object sender, EventArgs e)
        {
            //デフォルトのソートが無効
            _sortBuilder.Rows.Clear();
            // Replaces everything _sortBuilder held with the single column and direction the grid
            // now reports, so the header glyphs match a sort done through the grid's own Sort
            // call.
            _sortBuilder.AddNew(SortedColumn, SortOrder);
        }

        private void DataGridViewEx_KeyDown(object sender, KeyEventArgs e)
        {
            DataGridView dataGridView = sender as DataGridView;
            // c and r are only used in the Delete branch, which first checks that CurrentCell is
            // not null.
            int c = dataGridView.CurrentCellAddress.X;
            int r = dataGridView.CurrentCellAddress.Y;
            if (e.Control && e.KeyCode == Keys.V)
            {
                //貼り付け
                PasteKey_Click(sender, e);
            }
            else if (e.Control && e.KeyCode == Keys.C)
            {
                //コピー
                CopyKey_Click(sender, e);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
            {
                //読み取り専用でなければクリアする
                if(dataGridView.CurrentCell?.ReadOnly == false)
                {
                    // DBNull rather than null is written so a DataTable-bound cell is cleared;
                    // with no current cell the ?. test is not false, so nothing happens.
                    dataGridView[c, r].Value = Convert.DBNull;
                }
            }
        }

        //コピー（KeyDown より前で受ける。Mono は Ctrl+C でもセルの編集を始めて編集用の TextBox にもコピーさせ、その後は外のプログラムの文字が貼り付けられなくなる）
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Only exactly Ctrl+C is taken here; Ctrl+Shift+C and every other key go to the base
            // processing unchanged.
            if (keyData != (Keys.Control | Keys.C)) return base.ProcessCmdKey(ref msg, keyData);
            // With a TextBox editor open, only its selected text is copied and an empty selection
            // leaves the clipboard untouched; combo or other editors fall through to the
            // whole-selection copy.
            if (IsCurrentCellInEditMode && EditingControl is TextBoxBase tb) { if (tb.SelectionLength > 0) Clipboard.SetDataObject(tb.SelectedText); }   // 編集中は選んだ文字を文字列で
            else CopyKey_Click(this, EventArgs.Empty);
            // Returning true marks the key as handled, so Ctrl+C reaches neither KeyDown nor the
            // editing control.
            return true;
        }

        private void DataGridViewEx_DataSourceChanged(object sender, EventArgs e)
        {
            //Name属性をDataPropertyNameで初期化する　nullにならないように
            foreach (DataGridViewColumn c in Columns)
            {
                // Columns whose Name is null are left alone; every other column is renamed to its
                // DataPropertyName, so column names match the bound field names after each
                // rebinding.
                if (c.Name is object)
                {
                    if (c.Name != c.DataPropertyName)
                    {
                        c.Name = c.DataPropertyName;
                    }
                }
            }
        }
        private void DataGridViewEx_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // ヘッダー描画
            if (e.ColumnIndex > -1 && e.RowIndex == -1 &&
                (e.PaintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
            {
                // The background is filled first, then the grid draws every other part (text,
                // borders) on top of it.
                e.Graphics.FillRectangle(new SolidBrush(ColumnHeadersDefaultCellStyle.BackColor), e.CellBounds);

                e.Paint(e.ClipBounds, e.PaintParts & ~DataGridViewPaintParts.Background);
                // Blanks a 16×16 square at the header's right edge, 4 pixels down, so the glyph
                // does not overlap header text; a column 100 pixels wide starting at X=50 gets the
                // square at X=134.
                e.Graphics.FillRectangle(new SolidBrush(ColumnHeadersDefaultCellStyle.BackColor), new Rectangle(new Point(e.CellBounds.X + Columns[e.ColumnIndex].Width - 16, 4), new Size(16, 16)));

                // Finds this column's entry in _sortBuilder by its Index field; only the first
                // match decides the glyph.
                DataRow[] d = _sortBuilder.Select(string.Format("[Index]={0}", e.ColumnIndex));
                if (d.Length > 0)
                    switch (d[0]["並び順"].ToString())
                    {
                        // ▲ is drawn for 昇順 and ▼ for any other 並び順 value; columns with no entry
                        // get a grey ◇.
                        case "昇順":
                            e.Graphics.DrawString("▲", F8, Brushes.Navy, new Point(e.CellBounds.X + Columns[e.ColumnIndex].Width - 16, 8));
                            break;
                        default:
                            e.Graphics.DrawString("▼", F8, Brushes.Navy, new Point(e.CellBounds.X + Columns[e.ColumnIndex].Width - 16, 8));
                            break;
                    }
                else
                {
                    e.Graphics.DrawString("◇", F8, Brushes.DarkGray, new Point(e.CellBounds.X + Columns[e.ColumnIndex].Width - 16, 8));
                }

                // Redraws the outline in GridColor, shifted one pixel left over the boundary with
                // the previous header, and Handled keeps the default header painting from drawing
                // over all this.
                e.Graphics.DrawRectangle(new Pen(GridColor), new Rectangle(new Point(e.CellBounds.X - 1, e.CellBounds.Y), new Size(e.CellBounds.Width, e.CellBounds.Height)));
                e.Handled = true;
            }
        }
        protected SortBuilder _sortBuilder;
        /// <summary>
        /// Read-only property: callers share the same object that drives the glyphs and Sort
        /// strings and can change its contents but not replace it.
        /// </summary>
        public SortBuilder SortBuilder
        {
            get
            {
                return _sortBuilder;
            }
        }

        private void DataGridViewEx_Click(object sender, EventArgs e)
        {
            // Requires a current cell; selects its whole row.
            CurrentCell.OwningRow.Selected = true;
        }

        /// <summary>
        /// A new menu is built on every call, so the paste item's Enabled state reflects whether
        /// the clipboard holds text at the moment the menu opens.
        /// </summary>
        public virtual void CellRightClick(Point location)
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add("エクセル出力").Click += ExcelOutPut_Click;
            menu.Items.Add("コピー", null, CopyKey_Click);
            menu.Items.Add("ペースト", null, PasteKey_Click).Enabled = Clipboard.ContainsText();
            menu.Show(this, location);
        }

        protected void PasteKey_Click(object sender, EventArgs e)
        {
            if (Clipboard.ContainsText())
            {
                DataTable table = null;

                // table stays null for any other kind of DataSource; every cell write below then
                // throws inside the try and is skipped.
                if (DataSource is BindingSource)
                {
                    if (((BindingSource)DataSource).List is DataView)
                    {
                        table = ((DataView)((BindingSource)DataSource).List).Table;
                    }
                }
                else if (DataSource is DataView)
                {
                    table = ((DataView)DataSource).Table;
                }
                else if (DataSource is DataTable)
                {
                    table = DataSource as DataTable;
                }
                string s = Clipboard.GetText().Replace("\r\n", "\n");   // 表計算ソフトは行を CRLF で区切り、最後の行の後にも付ける
                // One trailing newline is dropped so a copied block "a\tb\n1\t2\n" splits into
                // exactly two lines instead of a third empty one.
                string[] lines = (s.EndsWith("\n") ? s.Remove(s.Length - 1) : s).Split('\n');
                int iRow = 0;
                foreach (string line in lines)
                {
                    // Values are placed from the current cell, one column right per tab-separated
                    // value and one row down per line.
                    string[] lineDatas = line.Split('\t');
                    int iCol = 0;
                    foreach (string lineData in lineDatas)
                    {
                        try
                        {
                            string dataPropertyName = Columns[CurrentCell.ColumnIndex + iCol].DataPropertyName;
                            // The bound column's DataType picks the conversion: Guid columns get a
                            // parsed Guid and keep their old value when the text does not parse,
                            // others get the raw string; any exception, such as a missing column
                            // or failed conversion, skips only that value.
                            DataColumn c = table.Columns[dataPropertyName];
                            switch (c.DataType.FullName)
                            {
                                case "System.Guid":
                                    if (Guid.TryParse(lineData, out Guid r))
                                    {
                                        this[CurrentCell.ColumnIndex + iCol, CurrentRow.Index + iRow].Value = r;
                                    }
                                    break;
                                default:
                                    this[CurrentCell.ColumnIndex + iCol, CurrentRow.Index + iRow].Value = lineData;
                                    break;
                            }
                        }
                        catch
                        {

                        }
                        iCol++;
                        // Pasting stops at the last column and row: three values per line pasted
                        // at column 8 of a 10-column grid fill columns 8 and 9 and drop the third.
                        if ((CurrentCell.ColumnIndex + iCol) >= Columns.Count) break;
                    }
                    iRow++;
                    if ((CurrentRow.Index + iRow) >= Rows.Count) break;
                }
            }
            else if (Clipboard.ContainsData("System.Guid"))
            {
                object guid = Clipboard.GetData("System.Guid");
            }
        }

        protected void CopyKey_Click(object sender, EventArgs e)
        {
            // A null current value gives a null type name and takes the default branch; a Guid is
            // copied alone as its string, anything else as the text of the grid's selected cells.
            switch (CurrentCell.Value?.GetType().FullName)
            {
                case "System.Guid":
                    Clipboard.SetDataObject(CurrentCell.Value.ToString());
                    break;
                default:
                    Clipboard.SetDataObject(GetClipboardContent().GetText());   // 文字列だけ置く（Mono は置いた DataObject の形式の名前で外の文字を逆シリアル化しようとして落ちる）
                    break;
            }
        }
        public void ExcelOutPut_Click(object sender, EventArgs e)
        {
            // Columns come from dt, a copy of the current view, while the exported values are read
            // from the grid itself by row index.
            Exec(DataViewSource.ToTable(), Columns);
        }

        private string Exec(DataTable dt, DataGridViewColumnCollection columns)
        {
            dynamic excel = null;
            dynamic wkbks = null;
            dynamic wkbk = null;
            dynamic wsp = null;
            dynamic cs = null;
            dynamic cse = null;
            dynamic csStart = null;
            dynamic csEnd = null;

            // colDic and header are keyed by DataPropertyName and o maps DisplayIndex to column
            // Index, so columns are written in on-screen order; two visible columns bound to one
            // field share the later one's header text.
            Dictionary<string, bool> colDic = new Dictionary<string, bool>();
            SortedDictionary<int, int> o = new SortedDictionary<int, int>();
            SortedDictionary<string, string> header = new SortedDictionary<string, string>();

            #region 出力する順番で並び替え
            foreach (DataGridViewColumn col in columns)
            {
                if (col.Visible)
                {
                    o.Add(col.DisplayIndex, col.Index);
                    colDic[col.DataPropertyName] = col.Visible;
                    header[col.DataPropertyName] = col.HeaderText;
                }
            }
            #endregion
            string r = "";
            try
            {// Excelを起動する
                // Every member below is late-bound through dynamic and resolved at run time; each
                // COM object is kept in its own variable so finally can release it.
                excel = new Excel.Application(); // Excel の代わり（stubs/Excel）

                // ワークブックを追加する
                wkbks = excel.Workbooks;
                wkbk = wkbks.Add();

                // 1枚目のワークシートを取得する
                wsp = wkbk.WorkSheets(1);

                // セルを取得する
                cs = wsp.Cells;

                // One column-shaped buffer of dt.Rows.Count rows is refilled for each exported
                // column and written with a single Range assignment instead of one call per cell.
                object[,] array = new object[dt.Rows.Count, 1];

                // sheetNo is the worksheet row, 1 for the header and 2 onward for data; colNo
                // advances only when a column is actually written.
                int sheetNo = 1;
                int colNo = 1;
                foreach (int i in o.Values)
                {
                    sheetNo = 1;
                    //headerは一つしかない
                    var dataPropertyName = columns[i].DataPropertyName;
                    DataColumn col = dt.Columns[dataPropertyName];
                    // A visible column whose field is not in dt is skipped without using up a
                    // worksheet column.
                    if (col != null && colDic.ContainsKey(col.ColumnName) && colDic[col.ColumnName])   // 表に無い列（DataPropertyName の無い列）は出さない
                    {
                        cs[sheetNo, colNo].value2 = header[dataPropertyName];
                        sheetNo++;

                        #region 値を配列に格納
                        for (int j = 0; j <= dt.Rows.Count - 1; j++)
                        {
                            // FormattedValue of grid row j is taken, so the output follows the
                            // grid's row order and formatting; the grid must have at least
                            // dt.Rows.Count rows.
                            array[j, 0] = this[i, j].FormattedValue;
                        }

                        // セルにデータを書き込む
                        csStart = cs[sheetNo, colNo];
                        // With 5 data rows the range runs from row 2 to row 6 of column colNo,
                        // matching the 5×1 array.
                        csEnd = cs[sheetNo + (dt.Rows.Count - 1), colNo];
                        cse = wsp.Range(csStart, csEnd);
                        // String columns get the text format "@" so values such as leading-zero
                        // codes stay text, DateTime columns get a date format, and other types
                        // keep the default.
                        switch (Type.GetTypeCode(col.DataType))
                        {
                            case TypeCode.String:
                                cse.NumberFormatLocal = "@";
                                break;
                            case TypeCode.DateTime:
                                cse.NumberFormatLocal = "yyyy/mm/dd";
                                break;
                        }
                        cse.value2 = array;
                        colNo++;
                        #endregion
                    }
                }
                // 列幅を自動調整する
                cs.EntireColumn.AutoFit();

                // 罫線を表示する
                cse = wsp.UsedRange;
                // UsedRange covers the header and all written data, so every exported cell gets a
                // continuous border.
                cse.Borders.LineStyle = 1;
                // On success Excel stays open and visible; finally releases only the COM
                // references, not the application.
                excel.Visible = true;
                r = "エクセルを作成しました。";
            }
            catch (Exception ex)
            {
                // On failure Excel is quit without save prompts, the error is shown, then rethrown
                // to the caller.
                if (excel != null)
                {
                    excel.DisplayAlerts = false;
                    excel.Quit();
                }
                MsgBox.DebugShow(ex, "");
                r = "エクセルを作成しました。";
                throw;
            }
            finally
            {
                // 開始セルを解放する
                if (csStart != null && System.Runtime.InteropServices.Marshal.IsComObject(csStart)) System.Runtime.InteropServices.Marshal.ReleaseComObject(csStart);

                // 終了セルを解放する
                if (csEnd != null && System.Runtime.InteropServices.Marshal.IsComObject(csEnd)) System.Runtime.InteropServices.Marshal.ReleaseComObject(csEnd);

                // 範囲を解放する
                if (cse != null && System.Runtime.InteropServices.Marshal.IsComObject(cse)) System.Runtime.InteropServices.Marshal.ReleaseComObject(cse);

                // セルを解放する
                if (cs != null && System.Runtime.InteropServices.Marshal.IsComObject(cs)) System.Runtime.InteropServices.Marshal.ReleaseComObject(cs);

                // ワークシートを解放する
                if (wsp != null && System.Runtime.InteropServices.Marshal.IsComObject(wsp)) System.Runtime.InteropServices.Marshal.ReleaseComObject(wsp);

                // ワークブックを解放する
                if (wkbk != null && System.Runtime.InteropServices.Marshal.IsComObject(wkbk)) System.Runtime.InteropServices.Marshal.ReleaseComObject(wkbk);

                // ワークブックコレクションを解放する
                if (wkbks != null && System.Runtime.InteropServices.Marshal.IsComObject(wkbks)) System.Runtime.InteropServices.Marshal.ReleaseComObject(wkbks);

                // Excelを解放する
                if (excel != null && System.Runtime.InteropServices.Marshal.IsComObject(excel)) System.Runtime.InteropServices.Marshal.ReleaseComObject(excel);

                // Excelプロセスを開放する
                System.GC.Collect();
            }
            return r;
        }

        private void DataGridViewEx_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            //ヘッダーの位置を取得する
            DataGridViewColumnHeaderCell cbCellPlus = Columns[e.ColumnIndex].HeaderCell;

            // The same 16×16 glyph square as in CellPainting, centred vertically on the header
            // content: content 20 high at Y=2 gives Y=2+10-8=4; left clicks outside it do nothing.
            Rectangle rect = new Rectangle(
              new Point(cbCellPlus.ContentBounds.Location.X + Columns[e.ColumnIndex].Width - 16, cbCellPlus.ContentBounds.Location.Y + (cbCellPlus.ContentBounds.Height / 2) - 8),
              new Size(16, 16)
              );

            switch (e.Button)
            {
                case MouseButtons.Left:
                    if (rect.Contains(e.Location))
                    {
                        // A column already in _sortBuilder flips direction, 昇順 becoming descending
                        // and anything else ascending; a column without an entry starts ascending,
                        // and any other sort columns are dropped.
                        DataRow[] d = _sortBuilder.Select(string.Format("[Index]={0}", e.ColumnIndex));
                        if (d.Length > 0)
                        {
                            DataRow r = d[0];
                            if (r != null)
                            {
                                var sg = r["並び順"].ToString();
                                // sg is read before Rows.Clear because clearing removes the row it
                                // came from.
                                _sortBuilder.Rows.Clear();
                                switch (sg)
                                {
                                    case "昇順":
                                        _sortBuilder.AddNew(Columns[e.ColumnIndex], SortOrder.Descending);
                                        break;
                                    default:
                                        _sortBuilder.AddNew(Columns[e.ColumnIndex], SortOrder.Ascending);
                                        break;
                                }
                                // The new order reaches the data as _sortBuilder's string; a
                                // DataTable bound directly gets no Sort, so only the glyph
                                // changes.
                                if (DataSource is BindingSource)
                                {
                                    ((BindingSource)DataSource).Sort = _sortBuilder.ToString();
                                }
                                else if (DataSource is DataView)
                                {
                                    ((DataView)DataSource).Sort = _sortBuilder.ToString();
                                }
                            }
                        }
                        else
                        {
                            _sortBuilder.Rows.Clear();
                            _sortBuilder.AddNew(Columns[e.ColumnIndex], SortOrder.Ascending);

                            if (DataSource is BindingSource)
                            {
                                ((BindingSource)DataSource).Sort = _sortBuilder.ToString();
                            }
                            else if (DataSource is DataView)
                            {
                                ((DataView)DataSource).Sort = _sortBuilder.ToString();
                            }
                        }
                    }
                    break;
                case MouseButtons.Right:
                    if (rect.Contains(e.Location))
                    {
                        // Right clicks on the glyph open SortForm on this grid; its dialog result
                        // is not used here.
                        using (SortForm form = new SortForm(this))
                        {
                            if (form.ShowDialog("表の設定") == DialogResult.OK)
                            { }
                        }
                    }
                    else
                    {
                        // Other header right clicks choose the filter dialog by the column's cell
                        // type name: CalendarCell columns get FilterFormDateTime and all others
                        // FilterFormSelect.
                        switch (Columns[e.ColumnIndex].CellType.FullName)
                        {
                            case "TallaFen.IXMLForms.CalendarCell":
                                using (FilterFormDateTime form = new FilterFormDateTime(this, Columns[e.ColumnIndex]))
                                {
                                    if (form.ShowDialog("絞り込みの設定") == DialogResult.OK)
                                    {
                                        form.Close();
                                    }
                                }
                                break;
                            default:
                                using (FilterFormSelect form = new FilterFormSelect(this, Columns[e.ColumnIndex]))
                                {
                                    if (form.ShowDialog("絞り込みの設定") == DialogResult.OK)
                                    {
                                        form.Close();
                                    }
                                }
                                break;
                        }
                    }
                    break;
            }
        }

        public DataView DataViewSource
        {
            get
            {
                // A BindingSource yields its List only when that is a DataView, otherwise null; a
                // bare DataTable gets a new unsorted, unfiltered view on each read.
                if (DataSource is BindingSource)
                    return ((BindingSource)DataSource).List as DataView;   // DataTable ならその DefaultView
                else if (DataSource is DataTable)
                    return new DataView((DataTable)DataSource);
                else
                    return DataSource as DataView;
            }
            set
            {
                // Binding the view directly raises DataSourceChanged, which renames the columns.
                DataSource = value;
            }
        }
        /// <summary>
        /// 入力内容がドロップダウンリスト内に無い場合、入力可能なコンボはnNameがつくはず
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Columns_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (Columns[e.ColumnIndex] is DGVComboBoxColumnEx)
            {
                DGVComboBoxColumnEx c = (DGVComboBoxColumnEx)Columns[e.ColumnIndex];
                // Text typed into a DGVComboBoxColumnEx cell that is not among its Items is
                // appended to ComboStringItems and then written back into the cell until the
                // cell's value reads the same as text.
                if (c.Items.Contains(e.FormattedValue) == false)
                {
                    // With ComboStringItems "A,B" and typed text X the result is "A,B,X".
                    c.ComboStringItems += ("," + e.FormattedValue);
                }

                //ここでセルの内容を強制的に書き換えないといけないが、
                //書き換えても直してくれないで書き換わってしまい、バリデーションが発生する
                //よってバリデーションが発生しない状態になるまで入力する
                while (Convert.ToString(this[e.ColumnIndex, e.RowIndex].Value) != Convert.ToString(e.FormattedValue))   // 表から読む値は書いた物と別の物・別の型になるので文字で比べる
                    this[e.ColumnIndex, e.RowIndex].Value = e.FormattedValue;
            }
        }

        /// <summary>
        /// データグリッドビューの編集ルール
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Columns_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (e.Control is DataGridViewComboBoxEditingControl)
            {
                DataGridView dataGridView = (DataGridView)sender;

                //基本マスターにないEditタイプ
                if (CurrentCell.OwningColumn is DGVComboBoxColumnEx)
                {
                    //ここ開始後処理を入れると落ちる
                    DataGridViewComboBoxEditingControl combo = (DataGridViewComboBoxEditingControl)e.Control;
                    // DropDown style lets the user type text that is not in the list, which
                    // Columns_CellValidating then adds to the column.
                    combo.DropDownStyle = ComboBoxStyle.DropDown;
                }
            }
        }
    }
}
