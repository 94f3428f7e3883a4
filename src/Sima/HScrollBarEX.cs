/*
 * Horizontal scrollbar that keeps ViewParams.GOY in step with its thumb. On resize,
 * ChangeScaleValue compares the visible width in model units with the MinY–MaxY span, picks a
 * mode, sets Maximum and LargeChange, and calls ChangeOrignValue to place the thumb from GOY. User
 * scrolling runs the other way through ValueChanged, which rewrites GOY and repaints. _changing
 * blocks that path during internal updates.
 */
using System;
using System.Windows.Forms;

namespace SiteSurveyReportMaker.Sima
{
    public class HScrollBarEX : HScrollBar
    {
        /// <summary>
        /// Starting at -1 makes ValueChanged ignore every change until ChangeScaleValue has chosen
        /// a mode.
        /// </summary>
        protected int SCMode = -1; // ChangeScaleValue で決定される変更モード
                                   //0：サイズ合致
                                   //1：サイズ超過（ビューを左下方向へ移動可能）
                                   //2：サイズ不足（Maximum＞ビューサイズ）、

        protected double ViewWidth = 0;//可視幅Width
        private bool _changing = false;//変更中に再入しないためのフラグ

        public HScrollBarEX()
        {
            this.Resize += HScrollBarEX_Resize;
            this.ValueChanged += HScrollBarEX_ValueChanged;
        }

        private void HScrollBarEX_ValueChanged(object sender, EventArgs e)
        {
            switch (SCMode)
            {
                case 1:
                    if (!_changing) //内部からの変更では発火しない
                    {
                        // CenterY 500, Value 20 and LargeChange 100 give GOY 500 - (20 + 50) =
                        // 430.
                        ViewParams.GOY = ViewParams.CenterY - (this.Value + this.LargeChange / 2);
                        ViewParams.PBOX.Refresh();
                    }
                    break; 
                case 2:
                    if (!_changing) //内部からの変更では発火しない
                    {
                        // Value 0 puts GOY at IntMinY, and each step moves it up by one.
                        ViewParams.GOY = this.Value + ViewParams.IntMinY;
                        ViewParams.PBOX.Refresh();
                    }
                    break;
                default: //0はしない
                    break;
            }
        }

        private void HScrollBarEX_Resize(object sender, EventArgs e)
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
            // Pixels divided by Mag give model units: 800 px at Mag 4 is 200.
            ViewWidth = ((double)ViewParams.PBOX.ClientSize.Width / ViewParams.Mag); //to m
            var ModelWidth = ViewParams.MaxY - ViewParams.MinY;

            if (ModelWidth == 0) return;

            if (ViewWidth == ModelWidth)
            {
                SCMode = 0;
                this.LargeChange = (int)ModelWidth;
            }
            else if (ViewWidth > ModelWidth)
            {
                //スクロール位置の開放
                _changing = true;

                this.Value = 0;
                // The range spans the view and the thumb spans the model: a view of 200 and a
                // model of 150 give Maximum 200 and LargeChange 150.
                this.Maximum = (int)ViewWidth;
                this.LargeChange = (int)ModelWidth;

                SCMode = 1;

                ChangeOrignValue();

            }
            else if ((ModelWidth > ViewWidth) && (ViewWidth > 0))
            {
                //スクロール位置の開放
                _changing = true;

                this.Value = 0;
                this.Maximum = (int)ModelWidth;
                this.LargeChange = (int)(ViewWidth);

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
                case 1: //ModleWidth<ViewWidth
                    // This inverts the mode-1 ValueChanged formula: CenterY 500, GOY 430 and
                    // LargeChange 100 give 20.
                    int iPV = (int)(ViewParams.CenterY - ViewParams.GOY) - this.LargeChange / 2;
                    // A negative position clamps to 0, and GOY is moved so the view matches that
                    // thumb position.
                    if (iPV < 0)
                    {
                        iPV = 0;
                        ViewParams.GOY = ViewParams.CenterY - (this.LargeChange / 2.0);
                    }
                    // ScrollBar.Value throws outside Minimum..Maximum, so the position is capped
                    // first.
                    if (iPV > this.Maximum) iPV = this.Maximum;
                    this.Value = iPV;
                    break;

                case 2: //ViewWidth<ModelWidth
                    // GOY 130 with IntMinY 100 gives Value 30.
                    var iPV2 = (int)ViewParams.GOY - ViewParams.IntMinY;
                    if (iPV2 < 0) iPV2 = 0;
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
