/*
 * Date-range filter popup: two date pickers seeded from the target column's data and, on OK, a
 * range condition written into the grid's source. The constructor scans every row visible in the
 * grid's DataView, whether bound directly or through a BindingSource. It parses each cell of the
 * column as a date to find the earliest and latest values, then lays out labelled start and end
 * pickers and hands the panel to the base class as _ctrl. ClickOK builds an inclusive
 * [col]>=#start# AND [col]<=#end# expression and assigns it to BindingSource.Filter or
 * DataView.RowFilter, whichever the grid uses.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace MinoLia.Windows
{

    /// <summary>
    /// 日付期間指定から絞り込み種類を指定するフィルタ指定フォームクラス
    /// </summary>
    public class FilterFormDateTime : FilterFormBase
    {
        protected DateTimePickerEx _startDate;          //!< 開始年月日入力用のDateTimePicker
        protected DateTimePickerEx _endDate;            //!< 終了年月日入力用のDateTimePicker
        protected System.Data.DataTable _table;         //!< この絞り込みフォームの対象テーブル
        
        /// <summary>
        /// フォーム生成
        /// </summary>
        /// <param name="targetDGV">絞り込みを行う対象のDataGridView</param>
        /// <param name="column">絞り込みを行う対象の列</param>
        public FilterFormDateTime(DataGridViewEx targetDGV, DataGridViewColumn column) : base (targetDGV,column)
        {
            //パネルに配置するスタック方式の入れ物を用意する
            FlowLayoutPanel flowLayout = new FlowLayoutPanel { Dock = DockStyle.Fill };
            //DateTimePickerしか配置しないので、2つだけあらかじめ追加しておく
            _startDate = new DateTimePickerEx();
            _endDate = new DateTimePickerEx();
            //スタック方式に対して、ラベルとDateTimePickerを交互に追加する
            flowLayout.Controls.Add( new Label { Text = "開始" });
            flowLayout.Controls.Add(_startDate);
            flowLayout.Controls.Add(new Label { Text = "終了" });
            flowLayout.Controls.Add(_endDate);

            //対象のデータソースがBindingSourceで、参照元がDataView（DataTableならそのDefaultView）の場合して、年月日の最小値・最大値を計算する
            if (targetDGV.DataSource is BindingSource b &&
                b.List  is DataView dataView)
            {
                // The minimum starts at the current time, so only values earlier than now lower
                // it. Example: if every parsed value lies after now, the start picker shows now
                // and the end picker the latest value; if no cell parses, both pickers show now.
                DateTime? minDate = DateTime.Now;
                DateTime? maxDate = null;
                foreach( DataRowView rv in dataView)
                {
                    DateTime buffer;
                    // Each cell is turned into text and reparsed, so DateTime columns and
                    // date-like strings both count; DBNull gives an empty string, fails to parse
                    // and is skipped.
                    if ( DateTime.TryParse( rv[column.DataPropertyName].ToString() , out buffer))
                    {
                        if (minDate > buffer)
                            minDate = buffer;
                        if (maxDate == null || maxDate < buffer)
                            maxDate = buffer;
                    }
                }
                _startDate.Value = minDate;
                if (maxDate == null)
                    _endDate.Value = minDate.Value;
                else
                    _endDate.Value = maxDate.Value;
            }
            //対象のデータソースがDataViewの場合
            else if (targetDGV.DataSource is DataView dataView2)
            {
                // Same scan as above for a grid bound straight to a DataView; any other DataSource
                // leaves both pickers at their defaults.
                DateTime? minDate = DateTime.Now;
                DateTime? maxDate = null;
                foreach (DataRowView rv in dataView2)
                {
                    DateTime buffer;
                    if (DateTime.TryParse(rv[column.DataPropertyName].ToString(), out buffer))
                    {
                        if (minDate > buffer)
                            minDate = buffer;
                        if (maxDate == null || maxDate < buffer)
                            maxDate = buffer;
                    }
                }
                _startDate.Value = minDate;
                if (maxDate == null)
                    _endDate.Value = minDate.Value;
                else
                    _endDate.Value = maxDate.Value;
            }
      
            // The panel, not each picker, is what Capturing disables; disabling the container also
            // disables the pickers inside it.
            _ctrl = flowLayout;
            ContentControls.Add(flowLayout);
            // Entering the panel turns capture off, and leaving the form's bounds turns it on, the
            // same as the base form's own handlers.
            flowLayout.MouseEnter += FilterForm_MouseEnter;
            flowLayout.MouseLeave += FilterForm_MouseLeave;
            // Placement happens at Load, after the constructor, so the popup opens with its
            // top-left corner at the pointer; setting Location also runs the base working-area
            // check.
            this.Load += FilterForm_Load;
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

        /// <summary>
        /// OKボタン押下時処理(基底クラスからコールされる)
        /// </summary>
        public override void ClickOK()
        {
            if (_dgv.DataSource is BindingSource bindingSource)
            {
                // Nothing changes unless both picker values parse as dates and end is strictly
                // after start; equal values keep the previous filter. The comparison uses the full
                // date and time, so both ends are inclusive down to the time of day.
                DateTime sDate, eDate;
                //開始日時と終了日時が日付の値と認められれば実行する(しない場合は処理破棄)
                if (DateTime.TryParse(_startDate.Value.ToString(), out sDate) &&
                DateTime.TryParse(_endDate.Value.ToString(), out eDate) &&
                eDate > sDate)
                {
                    string filter = string.Format(System.Globalization.CultureInfo.InvariantCulture, "[{0}]>=#{1}# AND [{2}]<=#{3}#",   // #～# の日付は今のカルチャでなくインバリアントで読まれる
                        _dataPropertyName, sDate, _dataPropertyName, eDate);
                    // Replaces any existing filter on the BindingSource instead of combining with
                    // it.
                    bindingSource.Filter = filter;
                }
            }
            //フィルターがBindingSourceではない場合(基本的に表示することはないと思われる)
            else if (_dgv.DataSource is DataView dataView)
            {
                DateTime sDate, eDate;
                //開始日時と終了日時が日付の値と認められれば実行する(しない場合は処理破棄)
                if( DateTime.TryParse(_startDate.Value.ToString() ,out sDate) &&
                    DateTime.TryParse(_endDate.Value.ToString(), out eDate ) &&
                    eDate > sDate)
                {
                    string filter = string.Format(System.Globalization.CultureInfo.InvariantCulture, "[{0}]>=#{1}# AND [{2}]<=#{3}#",   // #～# の日付は今のカルチャでなくインバリアントで読まれる
                        _dataPropertyName, sDate, _dataPropertyName, eDate);
                    // Same expression applied to a grid bound to a DataView, again replacing its
                    // RowFilter.
                    dataView.RowFilter = filter;
                }
            }
        }
    }
}
