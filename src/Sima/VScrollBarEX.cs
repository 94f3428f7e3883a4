/*
 * Vertical scrollbar that keeps ViewParams.GOX in step with its thumb, using the same three modes
 * as the horizontal bar for the other axis. On resize, ChangeScaleValue compares the visible
 * height in model units with the MinX–MaxX span, picks a mode, sets Maximum and LargeChange, and
 * calls ChangeOrignValue to place the thumb from GOX. User scrolling goes through ValueChanged,
 * which recomputes GOX and repaints. In mode 2, Value counts down from IntMaxX.
 */
using System;
using System.Windows.Forms;

namespace SiteSurveyReportMaker.Sima
{
    public class VScrollBarEX : VScrollBar
    {
        /// <summary>
        /// Starting at -1 makes ValueChanged ignore every change until ChangeScaleValue has chosen
        /// a mode.
        /// </summary>
        protected int SCMode = -1; // ChangeScaleValue で決定される変更モード
                                   //0：サイズ合致
                                   //1：サイズ超過（ビューを左下方向へ移動可能）
                                   //2：サイズ不足（Maximum＞ビューサイズ）、

        protected double ViewHeight = 0;//可視高さHeight
        private bool _changing = false;//変更中に再入しないためのフラグ

        public VScrollBarEX()
        {
            this.Resize += VScrollBarEX_Resize;
            this.ValueChanged += VScrollBarEX_ValueChanged;
        }
        private void VScrollBarEX_ValueChanged(object sender, EventArgs e)
        {
            switch (SCMode)
            {
                case 1:
                    if (!_changing) //内部からの変更では発火しない
                    {
                        // CenterX 500, Value 20 and LargeChange 100 give GOX 500 + (20 + 50) =
                        // 570.
                        ViewParams.GOX = ViewParams.CenterX + (this.Value + this.LargeChange / 2);
                        ViewParams.PBOX.Refresh();
                    }
                    break;
                case 2:
                    if (!_changing) //内部からの変更では発火しない
                    {
                        // Value 0 puts GOX at IntMaxX and larger values lower it: IntMaxX 900 with
                        // Value 30 gives 870.
                        ViewParams.GOX = ViewParams.IntMaxX - this.Value;
                        ViewParams.PBOX.Refresh();
                    }
                    break;
                default: //0はしない
                    break;
            }
        }
        private void VScrollBarEX_Resize(object sender, EventArgs e)
        {
            ChangeScaleValue();
        }

        /// <summary>
        /// モードと最大・最小値を設定する。表示状態に依存する
        /// </summary>
        public void ChangeScaleValue()
        {
            //SIMAView

            if (ViewParams.Mag == 0) return;
            // Client height in pixels divided by Mag gives model units: 600 px at Mag 3 is 200.
            ViewHeight = ((double)ViewParams.PBOX.ClientSize.Height / ViewParams.Mag); //to m
            var ModelHeight = ViewParams.MaxX - ViewParams.MinX;

            // A zero-height model leaves the mode and ranges unchanged.
            if (ModelHeight == 0) return;
            
            if (ViewHeight == ModelHeight)
            {
                SCMode = 0;
                this.LargeChange = (int)ModelHeight;
            }
            else if (ViewHeight > ModelHeight)
            {
                //スクロール位置の開放
                _changing = true;

                this.Value = 0;
                // The range spans the view and the thumb spans the model; the int casts drop
                // fractions.
                this.Maximum = (int)ViewHeight;
                this.LargeChange = (int)ModelHeight;

                SCMode = 1;

                ChangeOrignValue();

            }
            else if ((ModelHeight > ViewHeight) && (ViewHeight >0))
            {
                //スクロール位置の開放
                _changing = true;
               
                this.Value = 0;
                // The range spans the model and the thumb spans the view: a model of 500 and a
                // view of 200 give Maximum 500 and LargeChange 200.
                this.Maximum = (int)ModelHeight;
                this.LargeChange = (int)(ViewHeight);

                SCMode = 2;

                ChangeOrignValue();
                
            }

        }

        /// <summary>
        /// 画面原点に位置する矩形を形成する矩形の左上座標
        /// </summary>
        public void ChangeOrignValue()
        {
            // The flag stays up for the whole method and is cleared at its end, which also ends
            // the guard raised in ChangeScaleValue.
            _changing = true;
            switch (SCMode)
            {
                case 1: //ModleHeight<ViewHeight
                    // This inverts the mode-1 ValueChanged formula: GOX 570, CenterX 500 and
                    // LargeChange 100 give 20.
                    int iPV = (int)(ViewParams.GOX - ViewParams.CenterX) - this.LargeChange / 2;
                    if (iPV < 0)
                    {
                        iPV = 0;
                        // A negative position clamps to 0 and GOX is reset to match. Here the half
                        // is integer division, so a LargeChange of 101 adds 50.
                        ViewParams.GOX = ViewParams.CenterX + this.LargeChange / 2;
                    }
                    // ScrollBar.Value throws outside Minimum..Maximum, so the position is capped
                    // first.
                    if (iPV > this.Maximum) iPV = this.Maximum;
                    this.Value = iPV;
                    break;

                case 2: //ViewHeight<ModelHeight
                    // This inverts the mode-2 formula: IntMaxX 900 and GOX 870 give Value 30.
                    var iPV2 = ViewParams.IntMaxX - (int)ViewParams.GOX;
                    if (iPV2 < 0) 
                    {
                        iPV2 = 0;
                    }
                    if (iPV2 > this.Maximum) iPV2 = this.Maximum;
                    this.Value = iPV2;
                    break;

                default: //変更させず
                    break;
            }
            _changing = false;
        }
    }
}
