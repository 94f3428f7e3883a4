/*
 * Checklist filter popup: lists the values a column can take, lets the user tick some, and on OK
 * turns the ticks into an IN (...) condition on the grid's data source. For a text column, the
 * list holds every distinct non-empty value in the whole table, sorted and preceded by a <空白>
 * entry; entries present in the currently visible rows start ticked. For a combo column, the list
 * holds the rows of the combo's lookup DataView whose key occurs in the table column, shown by
 * DisplayMember, for Guid and Int32 keys only. ClickOK reads CheckedItems, quotes or converts each
 * by column type, and adds Or [col] Is Null when <空白> is ticked.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace MinoLia.Windows
{

    /// <summary>
    /// 選択肢から絞り込み種類を指定するフィルタ指定フォームクラス
    /// </summary>
    public class FilterFormSelect : FilterFormBase
    {
        protected CheckedListBox _checkedListBox;    //!< フィルター選択肢表示用リストボックス
        /// <summary>
        /// Set only on the text-column path, from the grid's DataViewSource; the sort choice below
        /// reads its column type.
        /// </summary>
        protected DataTable _table;                  //!< この絞り込みフォームの対象テーブル
        /// <summary>
        /// Holds the combo column's ValueMember, which ClickOK uses to pull the key out of a ticked
        /// DataRowView.
        /// </summary>
        protected string valueMember = "";           //!< この絞り込みフォームのValueMemberがコンボボックスカラムである場合の、指値カラム

        /// <summary>
        /// フォーム生成
        /// </summary>
        /// <param name="targetDGV">絞り込みを行う対象のDataGridView</param>
        /// <param name="column">絞り込みを行う対象の列</param>
        public FilterFormSelect(DataGridViewEx targetDGV, DataGridViewColumn column) :base (targetDGV ,column)
        {
            //絞り込みフォームであることと、キー周りの状態設定
            KeyPreview = true;
            // Subscribed in addition to the base class's own key handlers; each one only turns
            // Escape into Cancel.
            this.PreviewKeyDown += FilterForm_PreviewKeyDown;
            this.KeyDown += FilterForm_KeyDown;
            this.FormBorderStyle = FormBorderStyle.None;

            //全選択・全解除ボタン設定
            ToolStripButton BtnAllSelect = new ToolStripButton() { Text = "全選択" };
            ToolStripButton BtnAllClear = new ToolStripButton() { Text = "全解除" };
            BtnAllSelect.Click += BtnAllSelect_Click;
            BtnAllClear.Click += BtnAllClear_Click;
            // Added after the base OK and Cancel buttons; these keep the default left alignment,
            // so they sit at the other end of the strip.
            TB.Items.AddRange(new ToolStripItem[] { BtnAllSelect, BtnAllClear });

            //選択肢コントロール設定
            _checkedListBox = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
            // Assigned before any capture change, since Capturing disables and re-enables _ctrl.
            _ctrl = _checkedListBox;
            ContentControls.Add(_checkedListBox);

            //対象DGVアイテムの型で選択肢を設定する
            //テキストボックスの場合は、重複を削除した上で、値の全パターンを選択肢として表示する
            if (column is DataGridViewTextBoxColumn)
            {
                //すでに表示されている末尾からの追加順の項目リスト
                List<object> items = new List<object>();
                // Values present in the currently visible (filtered) rows; used only to decide
                // which entries start ticked.
                List<string> filteredItems = new List<string>();

                // Set when any visible row has an empty value, DBNull included, since its text
                // form is empty; it decides whether <空白> starts ticked.
                bool blankMember = false;           //!< 空白含みの場合にtrue
                
                if (_dgv.DataViewSource is DataView dataView)
                {
                    // This pass walks only the rows the view shows, so values hidden by the
                    // current filter start unticked.
                    foreach (DataRowView rv in dataView)
                    {
                        string v = rv[column.DataPropertyName].ToString();
                        if ( v.Length > 0 && !items.Contains(v))
                        {
                            //フィルターされた項目に追加する
                            filteredItems.Add(v);
                        }
                        else if (v.Length == 0)
                            blankMember = true;
                    }

                    _table = dataView.Table;
                    // The second pass walks all rows of the underlying table, ignoring the view's
                    // filter, so values hidden earlier still appear as choices and can be ticked
                    // again.
                    foreach (DataRow r in _table.Rows)
                    {
                        string v = r[column.DataPropertyName].ToString();
                        if (v.Length > 0 && !items.Contains(v))
                        {
                            items.Add(v);
                        }
                    }
                }

                // Items are strings even for numeric columns, so the default comparison would put
                // "10" before "9"; Int32 columns use IntSort instead.
                switch (_table.Columns[column.DataPropertyName].DataType.FullName)
                {
                    case "System.Int32":
                        items.Sort(new IntSort());
                        break;
                    default:
                        items.Sort();
                        break;
                }

                //未選択フラグの項目は最上部に追加する
                _checkedListBox.Items.Add("<空白>" ,blankMember );
                //チェックボックス追加
                foreach (string s in items) {
                    // Each value starts ticked if it appeared among the visible rows, so reopening
                    // the popup shows the filter currently in effect.
                    _checkedListBox.Items.Add(s, filteredItems.Contains(s));
                }
            }
            //コンボボックスの場合は、リンクしているテーブルを元に、
            //その時点で必要な分のマスタ情報のみ表示する
            else if (column is DataGridViewComboBoxColumn comboColumn)
            {
                //コンボボックスの表示とValueMemberを反映
                _checkedListBox.DisplayMember = comboColumn.DisplayMember;
                // DisplayMember makes the list show the lookup text, while ClickOK reads the key
                // through valueMember.
                _checkedListBox.ValueMember = comboColumn.ValueMember;
                valueMember = comboColumn.ValueMember;
                if (_dgv.DataViewSource is DataView dataView)
                {
                    //Guidによる検索を行う場合
                    switch (dataView.Table.Columns[column.DataPropertyName].DataType.FullName)
                    {
                        // Collects each distinct Guid stored in the column across all table rows;
                        // DBNull cells fail the pattern match and are skipped.
                        case "System.Guid":
                            List<Guid> findGuid = new List<Guid>();
                            foreach (DataRow dr in dataView.Table.Rows)
                            {
                                if (dr[column.DataPropertyName] is Guid searchValue)
                                {
                                    if (!findGuid.Contains(searchValue))
                                        findGuid.Add(searchValue);
                                }
                            }
                            if (comboColumn.DataSource is DataView sourceView)
                            {
                                foreach(DataRowView rv in sourceView)
                                {
                                    // Lookup rows with a null key are skipped; the others are kept
                                    // only if their key, reparsed from its text, appears in the
                                    // table column, so the list shows only referenced entries,
                                    // none ticked at first.
                                    if (!Convert.IsDBNull(rv[valueMember]) && findGuid.Contains(Guid.Parse(rv[valueMember].ToString())))
                                        _checkedListBox.Items.Add(rv);
                                }
                            }
                            break;
                        // Same as the Guid case for integer keys, compared after int.Parse.
                        case "System.Int32":
                            List<int> findInt = new List<int>();
                            foreach (DataRow dr in dataView.Table.Rows)
                            {
                                if (dr[column.DataPropertyName] is int searchValue)
                                {
                                    if (!findInt.Contains(searchValue))
                                        findInt.Add(searchValue);
                                }
                            }
                            if (comboColumn.DataSource is DataView sourceView2)
                            {
                                foreach(DataRowView rv in sourceView2)
                                {
                                    if (!Convert.IsDBNull(rv[valueMember]) && findInt.Contains(int.Parse(rv[valueMember].ToString())))
                                        _checkedListBox.Items.Add(rv);
                                }
                            }
                            break;
                        // Other key types leave the list empty, and the combo path never adds a
                        // <空白> entry.
                        default:
                            break;
                    }
                }
            }
            // Enter and leave events on the list drive capture the same way as the base form's own
            // handlers.
            _checkedListBox.MouseEnter += FilterForm_MouseEnter;
            _checkedListBox.MouseLeave += FilterForm_MouseLeave;
            // Placement and size are applied at Load, after construction.
            this.Load += FilterForm_Load;
        }

        /// <summary>
        /// OKボタン押下時処理(基底クラスからコールされる)
        /// </summary>
        public override void ClickOK()
        {
            //データソースがBindingSourceであるかどうか
            if (_dgv.DataSource is BindingSource bindingSource)
            {
                //指定した条件の一覧文字列リスト
                List<string> conditionList = new List<string>();

                //空白選択時の条件文
                string whereOrIsNull = "";

                // Ticked entries are either DataRowView lookup rows from the combo path or plain
                // strings from the text path; each becomes one element of the IN list or, for
                // <空白>, the Is Null clause.
                foreach(object o in _checkedListBox.CheckedItems)
                {
                    if (o is DataRowView row)
                    {
                        //データ型に応じて条件文の文字列を生成する
                        switch(_dgv.DataViewSource.Table.Columns[_dataPropertyName].DataType.FullName)
                        {
                            case "System.String":
                                conditionList.Add(string.Format("'{0}'", o));
                                break;
                            // Guid keys are written as Convert('…','System.Guid'), so the
                            // expression compares them as Guid rather than as text.
                            case "System.Guid":
                                conditionList.Add(string.Format( "Convert('{0}','System.Guid')", row[valueMember]));
                                break;
                            // Int32 keys are written unquoted, so they compare as numbers.
                            case "System.Int32":
                                conditionList.Add(string.Format("{0}", row[valueMember]));
                                break;
                        }
                    }
                    else
                    {
                        // <空白> maps to an Is Null clause joined by Or, not to an element of the IN
                        // list.
                        if (o.ToString() == "<空白>")
                            whereOrIsNull = string.Format("[{0}] Is Null", _dataPropertyName);
                        else
                        {
                            //データ型に応じて条件文の文字列を生成する
                            switch (_dgv.DataViewSource.Table.Columns[_dataPropertyName].DataType.FullName)
                            {
                                // String values leave the switch and take the quoted form below;
                                // single quotes are doubled because the expression uses them as
                                // string delimiters. Example: O'Neil becomes 'O''Neil'.
                                case "System.String":
                                    break;
                                case "System.Int32":
                                case "System.Decimal":
                                    // Invariant culture keeps the decimal point as a dot, which
                                    // the expression parser expects; continue skips the quoted
                                    // form below.
                                    conditionList.Add(Convert.ToString(o, System.Globalization.CultureInfo.InvariantCulture));   // 数値の列は数値で（小数点は . ）
                                    continue;
                                default:
                                    // Values of any other column type are dropped from the
                                    // condition.
                                    continue;
                            }
                            conditionList.Add(string.Format("'{0}'", o.ToString().Replace("'", "''")));
                        }
                    }
                }

                //条件が追加された場合
                if (conditionList.Count > 0)
                {
                    // Example: ticking O'Neil and <空白> on a String column Name gives [Name] IN
                    // ('O''Neil') Or [Name] Is Null. The three cases build the same text; other
                    // column types leave Filter unchanged.
                    switch (_dgv.DataViewSource.Table.Columns[_dataPropertyName].DataType.FullName)
                    {
                        case "System.String":
                            bindingSource.Filter =
                            string.Concat(
                                "[", _dataPropertyName, "] IN (", string.Join(",", conditionList.ToArray()), ")",
                                ((whereOrIsNull == "") ? "" : " Or "),
                                whereOrIsNull);
                            break;

                        case "System.Guid":
                            bindingSource.Filter =
                            string.Concat(
                                "[", _dataPropertyName, "] IN (", string.Join(",", conditionList.ToArray()), ")",
                                ((whereOrIsNull == "") ? "" : " Or "),
                                whereOrIsNull);
                            break;

                        case "System.Int32":
                        case "System.Decimal":
                            bindingSource.Filter =
                            string.Concat(
                                "[", _dataPropertyName, "] IN (", string.Join(",", conditionList.ToArray()), ")",
                                ((whereOrIsNull == "") ? "" : " Or "),
                                whereOrIsNull);
                            break;
                    }
                }
                else if (whereOrIsNull != "")
                {
                    // With only <空白> ticked, only null rows remain; with nothing ticked at all,
                    // Filter is left as it was.
                    bindingSource.Filter = whereOrIsNull;
                }
            }
            //フィルターがBindingSourceではない場合(基本的に表示することはないと思われる)
            else if (_dgv.DataSource is DataView dataView)
            {
                // Same construction for a grid bound straight to a DataView, using that view's
                // table for the column type.
                List<string> conditionList = new List<string>();
                string whereOrIsNull = "";   //空白選択時の条件文
                foreach (object n in _checkedListBox.CheckedItems)
                {
                    if (n.ToString() == "<空白>")
                        whereOrIsNull = string.Format("[{0}] Is Null", _dataPropertyName);
                    else
                    switch (dataView.Table.Columns[_dataPropertyName].DataType.FullName)
                    {
                        case "System.String":
                            conditionList.Add("'" + n.ToString().Replace("'", "''") + "'");
                            break;
                        case "System.Guid":
                            // Lookup rows contribute their ValueMember key; a plain item is used
                            // as it is.
                            conditionList.Add(string.Format("Convert('{0}','System.Guid')", n is DataRowView row ? row[valueMember] : n));
                            break;
                        case "System.Int32":
                        case "System.Decimal":
                            conditionList.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", n is DataRowView row2 ? row2[valueMember] : n));
                            break;
                    }
                }

                if (conditionList.Count > 0)
                {
                    // Replaces the existing RowFilter rather than adding to it.
                    dataView.RowFilter =
                        "[" + _dataPropertyName + "] IN (" + string.Join(",", conditionList.ToArray()) + ")" + ((whereOrIsNull == "") ? "" : " Or " + whereOrIsNull);
                }
                else if (whereOrIsNull != "")
                {
                    dataView.RowFilter = whereOrIsNull;
                }

            }
        }

        /// <summary>
        /// フォーム上の選択肢を全解除する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnAllClear_Click(object sender, EventArgs e)
        {
            for(int i = 0 ; i < _checkedListBox.Items.Count; i ++)
            {
                // Covers every entry, <空白> included, so after select-all CheckedItems returns all
                // of them on OK.
                _checkedListBox.SetItemChecked(i, false);
            }
        }

        /// <summary>
        /// フォーム上の選択肢を全選択する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnAllSelect_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < _checkedListBox.Items.Count; i++)
            {
                _checkedListBox.SetItemChecked(i, true);
            }
        }

        /// <summary>
        /// フォーム上でキーが押された時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilterForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// フォーム上でキーが押された時(非推奨)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilterForm_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// フォームロード時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilterForm_Load(object sender, EventArgs e)
        {
            //マウス位置にフォームの左上を合わせる
            Location = new System.Drawing.Point(Cursor.Position.X, Cursor.Position.Y);
            //規定のサイズ
            Width = 300;
            Height = 200;
        }
    }
}
