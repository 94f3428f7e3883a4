/*
 * Base for the borderless popup dialogs that narrow a DataGridViewEx grid by one column. The
 * constructor builds a ToolStripContainer with OK and Cancel buttons on its bottom strip. Derived
 * classes put their input control into ContentControls, assign it to _ctrl, and implement ClickOK,
 * which the OK button calls before the dialog closes with DialogResult.OK. Mouse capture lets a
 * click outside the form dismiss it: when the pointer leaves the form's bounds, Capturing turns
 * on, so the next click still reaches FilterForm_MouseDown, which cancels if that click lies
 * outside. Escape also cancels, and moving the form pulls its right and bottom edges back inside
 * the screen's working area.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MinoLia.Windows
{
    /// <summary>
    /// 表示するデータを絞り込むフィルタ指定フォームの基底クラス
    /// </summary>
    public abstract class FilterFormBase : Form
    {
        /// <summary>
        /// Grid whose data source the derived ClickOK implementations rewrite; kept from the
        /// constructor argument.
        /// </summary>
        protected DataGridViewEx _dgv;                  //!< この絞り込みフォームが対象とするDataGridView
        protected ToolStripContainer TC;                //!< コンテンツ配置用のツールストリップコンテナ
        protected ToolStrip TB;                         //!< ボタンツールストリップ
        /// <summary>
        /// Must be set by the derived constructor before Capturing is ever assigned, because the
        /// Capturing setter dereferences it to enable or disable it.
        /// </summary>
        protected Control _ctrl;                        //!< フォーム内容となるコントロール（キャプチャ・リリース用）

        /// <summary>
        /// Called from BtnOK_Click before capture is released and the dialog closes;
        /// implementations apply the chosen condition to the grid's data source, or leave it
        /// unchanged when the input is not usable.
        /// </summary>
        public abstract void ClickOK();                 //!< OKボタン押下時処理（派生クラスで実装する必要あり）

        /// <summary>
        /// Copied from the column's DataPropertyName; derived classes wrap it in square brackets
        /// inside filter expressions, e.g. [Price].
        /// </summary>
        protected string _dataPropertyName = "";        //!< 絞り込む対象列

        /// <summary>
        /// フォーム生成
        /// </summary>
        /// <param name="targetDGV">絞り込みを行う対象のDataGridView</param>
        /// <param name="column">絞り込みを行う対象の列</param>
        public FilterFormBase(DataGridViewEx targetDGV, DataGridViewColumn column)
        {
            _dgv = targetDGV;
            _dataPropertyName = column.DataPropertyName;
            TC = new ToolStripContainer { Dock = DockStyle.Fill };
            TB = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, Stretch = true };
            ToolStripButton BtnOK = new ToolStripButton() { Text = "設定", Alignment = ToolStripItemAlignment.Right };
            ToolStripButton BtnCancel = new ToolStripButton() { Text = "キャンセル", Alignment = ToolStripItemAlignment.Right };
            BtnOK.Click += BtnOK_Click;
            BtnCancel.Click += BtnCancel_Click;
            TB.Items.AddRange(new ToolStripItem[] { BtnCancel, BtnOK });
            TC.BottomToolStripPanel.Controls.Add(TB);
            Controls.Add(TC);
            // Leaving the container while the pointer is still over the form keeps capture off;
            // only a pointer fully outside the form's screen bounds turns it on.
            TC.MouseLeave += TC_MouseLeave;
            this.MouseDown += FilterForm_MouseDown;
            this.MouseLeave += FilterForm_MouseLeave;
            this.MouseEnter += FilterForm_MouseEnter;
            // KeyPreview routes key events to the form before the focused child, so Escape cancels
            // even while the list or the pickers have focus.
            this.KeyPreview = true;
            this.LocationChanged += FilterFormBase_LocationChanged;
            this.PreviewKeyDown += FilterForm_PreviewKeyDown;
            this.KeyDown += FilterForm_KeyDown;
            this.FormBorderStyle = FormBorderStyle.None;
        }

        /// <summary>
        /// フォーム配置先が変わったら右下を元に戻す
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilterFormBase_LocationChanged(object sender, EventArgs e)
        {
            // Working area of the screen holding the top-left corner. Example: working-area right
            // edge 1920, Left 1800 and Width 300 give Right 2100, so Left becomes 1620; the move
            // raises this event again, which then finds the form inside and changes nothing. A
            // form starting left of or above the area is not moved.
            Rectangle r = Screen.GetWorkingArea(this.Location);
            if (r.Right < this.Right )
                this.Left = r.Right - this.Width;
            if (r.Bottom < this.Bottom)
                this.Top = r.Bottom - this.Height;
        }

        /// <summary>
        /// OKボタン押下時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnOK_Click(object sender, EventArgs e)
        {
            // ClickOK runs first, so the filter is applied while the form is still open; capture
            // is then released, so the closing dialog does not keep holding the mouse.
            ClickOK();
            this.Capturing = false;
            // Hide で閉じると Mono では呼び出し元のウィンドウが無効のまま残るので DialogResult で閉じる
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// キャンセルボタン押下時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            // Releasing capture also re-enables _ctrl; assigning DialogResult on a modal form
            // closes it.
            Capturing = false;
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// ツールストリップコンテナ上でマウスが外れた時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TC_MouseLeave(object sender, EventArgs e)
        {
            //現在のマウス位置がフォーム上部であれば何もしない
            if (!this.Bounds.Contains(new Point(Cursor.Position.X, Cursor.Position.Y)))
                Capturing = true;
        }

        /// <summary>
        /// ツールストリップコンテナ配下の各コントロール上でマウスが外れた時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void _ctrl_MouseLeave(object sender, EventArgs e)
        {
            //現在のマウス位置がフォーム上部であれば何もしない
            if (!this.Bounds.Contains(new Point(Cursor.Position.X, Cursor.Position.Y)))
                Capturing = true;
        }

        /// <summary>
        /// フォームのコントロール群
        /// </summary>
        public Control.ControlCollection ContentControls
        {
            // Derived constructors add their content control here, in the area above the bottom
            // button strip.
            get { return TC.ContentPanel.Controls; }
        }
        
        /// <summary>
        /// フォーム表示
        /// </summary>
        /// <param name="Title"></param>
        /// <returns></returns>
        public DialogResult ShowDialog(string Title)
        {
            //フォームのタイトルを設定する
            Text = Title;
            //フォーム表示をコールして処理終了を返す
            return base.ShowDialog();
        }

        /// <summary>
        /// フォーム上でマウスが移動した時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void FilterForm_MouseEnter(object sender, EventArgs e)
        {
            //フォーム面上にマウスがあるのでキャプチャを止める
            Capturing = false;
        }

        /// <summary>
        /// フォーム上でマウスが外れた時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void FilterForm_MouseLeave(object sender, EventArgs e)
        {
            //フォーム上部のボタン配置や指定用パネル領域には干渉しないようにする
            if (!this.Bounds.Contains(new Point(Cursor.Position.X, Cursor.Position.Y)))
                //それ以外の場合はキャプチャ状態にする
                Capturing = true;
        }

        /// <summary>
        /// フォーム上でキーが押された時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilterForm_KeyDown(object sender, KeyEventArgs e)
        {
            // Any key other than Escape is ignored here and passes on to the focused control.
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
        /// フォーム上でマウスダウンイベントが起こった時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void FilterForm_MouseDown(object sender, MouseEventArgs e)
        {
            //キャプチャ状態で、フォーム外をクリックしたらLeave状態に戻し、フォームから抜ける
            if (Capturing && !this.Bounds.Contains(PointToScreen(e.Location)))
            {
                // Reached only while capturing and only when the click, converted from client to
                // screen coordinates, falls outside Bounds; a click inside the form leaves capture
                // on.
                Capturing = false;
                DialogResult = DialogResult.Cancel;
            }                
        }

        /// <summary>
        /// フォームのキャプチャエリア
        /// </summary>
        public bool Capturing
        {
            // Reads the form's real mouse capture, so capture lost by other means also reads as
            // false.
            get { return this.Capture;  }
            set {
                // The content control is disabled while the form holds capture and is enabled
                // again when capture is released.
                _ctrl.Enabled = !value;
                this.Capture = value;
            }
        }
    }
}
