using System;
using System.Windows.Forms;
using System.Data;
using System.ComponentModel;

namespace SiteSurveyReportMaker
{
    public class LandList : TwinGridBase
    {
        // ************ コンストラクタ **********************
        public LandList()
        {
            // Without this, header colours set on the columns are replaced by the visual style.
            EnableHeadersVisualStyles = false;
            // On .NET both this event and the MouseClick handler can fire for one click. The
            // second call finds the land already selected and does nothing.
            RowHeaderMouseClick += LandList_RowHeaderMouseClick;
            // Mono は行ヘッダのクリックで RowHeaderMouseClick を出さない
            MouseClick += (s, e) => { var h = HitTest(e.X, e.Y); if (h.Type == DataGridViewHitTestType.RowHeader) LandList_RowHeaderMouseClick(s, new DataGridViewCellMouseEventArgs(-1, h.RowIndex, e.X, e.Y, e)); };
            NewRowNeeded += LandList_NewRowNeeded;
            SysAD.Info.PropertyChanged += Info_PropertyChanged;
            // Mono は選択を広げる前に CurrentCellChanged を出すので、選択が済んでから埋める
            CurrentCellChanged += (s, e) => { if (IsHandleCreated) BeginInvoke((EventHandler)LandList_CurrentCellChanged, s, e); };
        }

        // Mono は行が変わると選択を解いてしまう（OnListPositionChanged）ので、Shift＋矢印ではそれまでの選択を戻す
        protected override bool ProcessDataGridViewKey(KeyEventArgs e)
        {
            // The selection is copied before base processing because on Mono that processing can
            // clear it.
            var cells = new DataGridViewCell[SelectedCells.Count];
            SelectedCells.CopyTo(cells, 0);
            bool r = base.ProcessDataGridViewKey(e);
            if (e.Shift && Type.GetType("Mono.Runtime") != null)
                foreach (var c in cells) if (c.RowIndex >= 0) c.Selected = true;
            return r;
        }

        private void LandList_CurrentCellChanged(object sender,EventArgs e)
        {
            // Holding Alt suppresses the fill-down.
            if ((ModifierKeys & Keys.Alt) != Keys.Alt)
            {
                // 選択セルをスキャンして、列が同じで行が異なるか判定し該当範囲ならば
                // 1行目の値（文字列を含む）を下記セルにコピー
                var (minc, maxc, minr, maxr) = (Columns.Count, -1, Rows.Count, -1);
                // The bounds start inverted, so with no selected cells minc stays above maxc and
                // nothing is filled.
                foreach (DataGridViewCell c in SelectedCells)
                {
                    if (minc > c.ColumnIndex) minc = c.ColumnIndex;
                    if (maxc < c.ColumnIndex) maxc = c.ColumnIndex;
                    if (minr > c.RowIndex) minr = c.RowIndex;
                    if (maxr < c.RowIndex) maxr = c.RowIndex;
                }
                // Fill-down runs only when the selection lies in one column and spans two or more
                // rows. Example: selecting column 3 from row 2 to row 5 copies row 2's value into
                // rows 3 to 5, including any unselected rows in between.
                if (minc == maxc && maxr - minr > 0)
                {
                    object newVal = null;
                    for (int r = minr; r <= maxr; r++)
                    {
                        var c = this[minc, r];
                        if (newVal == null) {
                            var v = this[c.ColumnIndex, c.RowIndex].Value;
                            // An empty top cell stops the fill with nothing changed.
                            if (v == null) return;
                            newVal = v;
                        }
                        this[c.ColumnIndex, c.RowIndex].Value = newVal;
                    }
                }

            }
        }

        private void LandList_RowHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // 土地を選択したら、選択インスタンスにその土地を設定する。（Mono では行ヘッダのクリックで CurrentCell が動かないので e.RowIndex の行）
            if (e.RowIndex >= 0) {
                if (Rows[e.RowIndex].DataBoundItem is DataRowView drv) {
                    var targetLand = TargetObject.CLand.LandDictionary.GetLandByID((Guid)drv["ID"]);
                    if (targetLand != SysAD.Infomation.SelectedLand)
                        SysAD.Infomation.SelectedLand = targetLand;
                }
            }
        }

        private void Info_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case ("SelectedLand"):
                    if (SysAD.Info.SelectedLand != null)
                    {
                        // The grid moves only when the current row shows a different land, and not
                        // at all while there is no current cell.
                        if (CurrentCell != null && !SysAD.Info.SelectedLand.ID.Equals(Rows[CurrentCell.RowIndex].Cells["ID"].Value))
                        {
                            foreach (DataGridViewRow r in Rows)
                            {
                                if (SysAD.Info.SelectedLand.ID.Equals(r.Cells["ID"].Value))
                                {
                                    try
                                    {
                                        // Focuses column 2 of the matching row; failures of this
                                        // assignment are swallowed.
                                        CurrentCell = r.Cells[2];
                                    }
                                    catch { };
                                    break;
                                }
                            }
                            
                        }
                    }
                    else
                    {
                        // 未選択（条件不明）なのでデータグリッド上の現選択セルをストップする
                        CurrentCell = null;
                    }
                    break;
                default:
                    break;

            }
        }

        private void LandList_NewRowNeeded(object sender, DataGridViewRowEventArgs e)
        {
            // 新規行のIDを設定しておく関数。
            e.Row.Cells["ID"].Value = Guid.NewGuid();
        }

        private void CallCurrentCellChanged(object sender,EventArgs e)
        {
            if (CurrentCell != null)
            {
                if (CurrentCell.OwningRow.DataBoundItem is DataRowView drv)
                {
                    var targetLand = TargetObject.CLand.LandDictionary.GetLandByID((Guid)drv["ID"]);
                    if (targetLand != SysAD.Infomation.SelectedLand)
                        SysAD.Infomation.SelectedLand = targetLand;
                }
            }
        }

        public ReportDocument.Land SelectLand
        {
            // Throws on null. When several rows share the ID, the last one becomes current. A
            // column named 地番 is required.
            set {
                foreach(DataGridViewRow r in Rows)
                {
                    if (value.ID.Equals(r.Cells["ID"].Value))
                    {
                        this.CurrentCell = r.Cells["地番"];
                    }
                }
            }
        }
    }
}
