/*
 * A WinForms photo annotation editor. A toolbar picks a drawing mode, and mouse events on a
 * zoomable picture box add, select, move or erase line, text and blackboard shapes, which are
 * stored as XML child nodes of a Photo. A Paint handler redraws those shapes over the image.
 * ToolStripGroup holds the state the handlers share: the current mode, the pending start point,
 * the text size and color, and the picture box to refresh. Its SetMode keeps the checked state of
 * the mode buttons in step. SetPicture must load a photo first: Paint draws nothing until then,
 * and the mouse handlers read _photo directly.
 */
using FenvaRa.Windows.Dialog;
using SiteSurveyReportMaker.ReportDocument;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace SiteSurveyReportMaker.SideTools
{
    /// <summary>
    /// Editor control with the toolbar in the top panel and, in the content area, a scrollable
    /// black panel that holds the picture box.
    /// </summary>
    public class SideToolPictureEditer : ToolStripContainer
    {
        /// <summary>
        /// 拡大縮小率
        /// </summary>
        public float Mag
        {
            get { return _mag; }
            set
            {
                _mag = value;
                // The box size comes from the stored image size, so setting Mag before SetPicture
                // gives a 0×0 box. For example, a 4000×3000 image at Mag 0.25 becomes 1000×750.
                pct.Width = (int)(gwidth * _mag);
                pct.Height = (int)(gheight * _mag);
            }
        }
        /// <summary>
        /// Current zoom, passed with on-screen mouse coordinates to each shape's constructor,
        /// HitTest, MoveTo, DrawDraging and Draw.
        /// </summary>
        protected float _mag = 1;
        PictureBox pct;
        protected ToolStripGroup tss;
        /// <summary>
        /// Dash style for new lines, set from the line-shape menu. Solid matches the menu entry
        /// that starts checked.
        /// </summary>
        protected DashStyle _dashStyle = DashStyle.Solid;
        private ToolStripCheckBox chk透明;
        /// <summary>
        /// Photo being edited; it stays null until SetPicture runs.
        /// </summary>
        protected Photo _photo;
        /// <summary>
        /// 表示画像のサイズを保持
        /// </summary>
        int gwidth = 0, gheight = 0;
        /// <summary>
        /// 文字の拡大率を保持
        /// </summary>
        public float FontMag = 1;
        /// <summary>
        /// Builds every toolbar item and the picture box and wires their events. tss.Pict must be
        /// assigned before any mode change, because SetMode refreshes that picture box.
        /// </summary>
        public SideToolPictureEditer() : base()
        {
            tss = new ToolStripGroup()
            {
                GripStyle = ToolStripGripStyle.Hidden,
                Stretch = true,
            };
            TopToolStripPanel.Controls.Add(tss);
            ToolStripButtonX tssCursor = new ToolStripButtonX()
            {
                Mode = PhotoEditerMouseMode.Select,
                BackColor = Color.DarkGray,
                DisplayStyle = ToolStripItemDisplayStyle.Image,
                Image = SSRM.Cursor_16x,
                CheckOnClick = true
            };
            ToolStripDropDownX tssT = new ToolStripDropDownX()
            {
                Mode = PhotoEditerMouseMode.TextInput,
                ForeColor = Color.Black,
                BackColor = SystemColors.ButtonShadow,
                Text = "T"
            };
            // Text menu of 3 colors × 7 sizes = 21 entries, each labelled like "24pt Red" by
            // AddItem. Every size is two digits, which the click handler relies on when it reads
            // the size.
            foreach (Color cl in new[] { Color.White,Color.Blue, Color.Red })
            {
                foreach (int i in new[] { 10,12,16,24,32,48,72 })
                {
                    tssT.AddItem(i, cl);
                }
            }
            // The text tool's mode is set only from this item-click handler. AddItems also wires
            // its Click to Btn_Click, but Btn_Click acts only on ToolStripButtonX.
            tssT.DropDownItemClicked += TssT_DropDownItemClicked;
            ToolStripButtonX tssPenWhite = new ToolStripButtonX()
            {
                Mode = PhotoEditerMouseMode.penWhite,
                ForeColor = Color.White,
                BackColor = Color.DarkGray,
                DisplayStyle = ToolStripItemDisplayStyle.Text,
                Text = "/",
                CheckOnClick = true
            };
            ToolStripButtonX tssPenRed = new ToolStripButtonX()
            {
                Mode = PhotoEditerMouseMode.penRed,
                ForeColor = Color.Red,
                BackColor = Color.DarkGray,
                DisplayStyle = ToolStripItemDisplayStyle.Text,
                Text = "/",
                CheckOnClick = true
            };
            ToolStripButtonX tssPenBlue = new ToolStripButtonX()
            {
                Mode = PhotoEditerMouseMode.penBlue,
                ForeColor = Color.Blue,
                BackColor = Color.DarkGray,
                DisplayStyle = ToolStripItemDisplayStyle.Text,
                Text = "/",
                CheckOnClick = true
            };
            ToolStripButtonX tssPenYellow = new ToolStripButtonX()
            {
                Mode = PhotoEditerMouseMode.penYellow,
                ForeColor = Color.Yellow,
                BackColor = Color.DarkGray,
                DisplayStyle = ToolStripItemDisplayStyle.Text,
                Text = "/",
                CheckOnClick = true,
            };
            ToolStripButtonX tssboard = new ToolStripButtonX
            {
                Mode = PhotoEditerMouseMode.BlackBoard,
                ForeColor = Color.Green,
                BackColor = Color.DarkGray,
                DisplayStyle = ToolStripItemDisplayStyle.Text,
                Text = "■",
                CheckOnClick = true,
            };
            ToolStripButtonX tssEraser = new ToolStripButtonX()
            {
                Mode = PhotoEditerMouseMode.Eraser,
                BackColor = Color.DarkGray,
                DisplayStyle = ToolStripItemDisplayStyle.Image,
                Image = SSRM.Eraser_16x,
                CheckOnClick = true
            };
            ToolStripDropDownButton tssL = new ToolStripDropDownButton()
            {
                Font = new Font("MS ゴシック", 10),
                Text = "線形状",
            };
            // Add(string) on a drop-down collection returns a ToolStripMenuItem. The solid entry
            // starts checked to match _dashStyle, and each entry's Tag holds the DashStyle the
            // handler reads back.
            if (tssL.DropDownItems.Add("──────────") is ToolStripMenuItem item1)
            {
                item1.Checked = true;
                item1.Tag = DashStyle.Solid;
            }
            tssL.DropDownItems.Add("─ ─ ─ ─ ─ ─ ─").Tag = DashStyle.Dash;
            tssL.DropDownItems.Add("── - ── - ── ").Tag = DashStyle.DashDot;
            tssL.DropDownItemClicked += TssL_DropDownItemClicked;
            ToolStripDropDownButton DBtn = new ToolStripDropDownButton()
            {
                Text = "拡大率"
            };
            DBtn.DropDownItemClicked += DBtn_DropDownItemClicked;
            // Zoom labels, which DBtn_DropDownItemClicked matches by exact text, so renaming one
            // here needs the same change there.
            DBtn.DropDownItems.Add("／8");
            DBtn.DropDownItems.Add("／4");
            DBtn.DropDownItems.Add("／2");
            DBtn.DropDownItems.Add("×1");
            DBtn.DropDownItems.Add("×2");
            DBtn.DropDownItems.Add("×4");
            // Read when a text shape is created, so new text gets a transparent background by
            // default.
            chk透明 = new ToolStripCheckBox()
            {
                Text = "文字の背景を透過する",
                Checked = true
            };
            Panel pnl = new Panel()
            {
                BackColor = Color.Black,
                Dock = DockStyle.Fill,
                AutoScroll = true,
            };
            // Starts at 480×300 with StretchImage; SetPicture resizes it and switches to Zoom.
            pct = new PictureBox()
            {
                BorderStyle = BorderStyle.FixedSingle,
                Width = 480,
                Height = 300,
                SizeMode = PictureBoxSizeMode.StretchImage,
            };
            tss.Pict = pct;
            tssCursor.Tag = pct;
            pnl.Controls.Add(pct);
            ToolStripButton tssAcceptBTN = new ToolStripButton()
            {
                Alignment = ToolStripItemAlignment.Right,
                Text = "保存して閉じる",
            };
            tssAcceptBTN.Click += AcceptBTN_Click;
            ToolStripButton tssCloseBtn = new ToolStripButton()
            {
                Alignment = ToolStripItemAlignment.Right,
                Text = "×",
            };
            tssCloseBtn.Click += CloseBtn_Click;
            ContentPanel.Controls.Add(pnl);
            // Only the ToolStripButtonX and ToolStripDropDownX items passed here get mode
            // switching. The close and save buttons go straight into Items, so they only run their
            // own click handlers.
            tss.AddItems(
                tssCursor,
                tssT,
                tssPenWhite,
                tssPenRed,
                tssPenBlue,
                tssPenYellow,
                tssboard,
                tssEraser,
                chk透明,
                new ToolStripSeparator(),
                tssL,
                new ToolStripSeparator(),
                DBtn);
            tss.Items.Add(tssCloseBtn);
            tss.Items.Add(tssAcceptBTN);
            //描く準備
            pct.MouseDown += Pct_MouseDown;
            pct.MouseUp += Pct_MouseUp;
            pct.MouseMove += Pct_MouseMove;
            // This needs keyboard focus, which Pct_MouseMove gives the picture box.
            pct.PreviewKeyDown += Pct_PreviewKeyDown;
            //表示させる
            pct.Paint += Pct_Paint;
        }

        /// <summary>
        /// Radio-style choice: the clicked entry becomes checked and its Tag becomes the dash style
        /// for lines drawn afterwards, while every other entry is unchecked. The foreach casts each
        /// entry to ToolStripMenuItem, so only menu items may be added to this menu.
        /// </summary>
        private void TssL_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (sender is ToolStripDropDownButton btn)
            {
                foreach (ToolStripMenuItem menuItem in btn.DropDownItems)
                {
                    if (menuItem == e.ClickedItem)
                    {
                        menuItem.Checked = true;
                        _dashStyle = (DashStyle)menuItem.Tag;
                    }
                    else menuItem.Checked = false;
                }
            }
        }
        private void TssT_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (sender is ToolStripDropDownX btn)
            {
                // For "24pt Red", the split gives "24pt" and "Red", and the first two characters
                // give 24. That size is scaled by FontMag (6.25 for a 4000-pixel-wide photo,
                // giving 150), and "Red" is kept as the color name. SetMode then enters text mode
                // and checks this drop-down.
                string[] item = e.ClickedItem.Text.Split(' ');
                float size = float.Parse(item[0].Substring(0, 2));
                tss.FontSize = size * FontMag;
                tss.FontColor = item[1];
                tss.SetMode(btn.Mode);
            }
        }
        /// <summary>
        /// Unlike the × button, this saves the photo data and calls CreatePaintImage on the edited
        /// photo before raising Close.
        /// </summary>
        private void AcceptBTN_Click(object sender, EventArgs e)
        {
            SysAD.PhotoData.SaveDocument("");
            _photo.CreatePaintImage();
            Close?.Invoke(this, new EventArgs());
        }
        private void DBtn_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Only these six labels change the zoom; any other text leaves Mag as it was. Each
            // assignment resizes the picture box through the Mag setter.
            switch (e.ClickedItem.Text)
            {
                case "／8": Mag = 0.125f; break;
                case "／4": Mag = 0.25f; break;
                case "／2": Mag = 0.5f; break;
                case "×1": Mag = 1f; break;
                case "×2": Mag = 2f; break;
                case "×4": Mag = 4f; break;
            }
        }
        /// <summary>
        /// 選択中の線をDeleteキーで削除
        /// </summary>
        private void Pct_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode != Keys.Delete) return;
            // Only lines are checked here, and the first selected one is removed. Returning right
            // after RemoveChild keeps the foreach from going on over the child list it just
            // changed.
            foreach (XmlNode n in _photo.Lines.ChildNodes)
            {
                if (n is LineShape line && line.Selected)
                {
                    _photo.Lines.RemoveChild(line);
                    pct.Refresh();
                    return;
                }
            }
        }
        /// <summary>
        /// Raised by the × button without saving, and by the save button after saving.
        /// </summary>
        public event EventHandler Close;
        private void CloseBtn_Click(object sender, EventArgs e)
        {
            Close?.Invoke(this, new EventArgs());
        }
        /// <summary>
        /// 線引きのペン
        /// </summary>
        private Pen UsedPen
        {
            get
            {
                // Pen for the rubber-band preview in Pct_MouseMove. Each pen mode maps to its
                // color and any other mode falls back to red. The colors of committed lines are
                // chosen in Pct_MouseUp, not here.
                switch (tss.Mode)
                {
                    case PhotoEditerMouseMode.penWhite: return Pens.White;
                    case PhotoEditerMouseMode.penBlue: return Pens.Blue;
                    case PhotoEditerMouseMode.penRed: return Pens.Red;
                    case PhotoEditerMouseMode.penYellow: return Pens.Yellow;
                    default: return Pens.Red;
                }
            }
        }
        /// <summary>
        /// 写真のIDを似て写真を取得
        /// </summary>
        /// <param name="ID">写真ID</param>
        public void SetPicture(Guid ID)
        {
            pct.WaitOnLoad = false;
            _photo = SysAD.PhotoData.GetPhoto(ID);
            var ms = new MemoryStream(File.ReadAllBytes(_photo.OriginalPath)); // 画像が使い続けるので閉じない
            // The image is decoded from bytes already read fully into memory, so the image does
            // not keep the file on disk open.
            Image image = Image.FromStream(ms);
            gwidth = image.Width;
            gheight = image.Height;
            // Text scale relative to a 640-pixel-wide base. A 1280-wide photo gives FontMag 2, so
            // a 12pt pick becomes 24.
            FontMag = image.Width / 640f;
            Mag = 1;
            // Halves the zoom until the scaled width fits the content panel. A 4000-wide image in
            // a 1000-wide panel goes 1 → 0.5 → 0.25 and stops at 0.25, since 1000 is not less than
            // 1000. Mag only shrinks here, so narrower images show at ×1.
            while (ContentPanel.ClientSize.Width < gwidth * Mag)
            {
                Mag /= 2;
            }
            pct.Width = (int)(gwidth * Mag);
            pct.Height = (int)(gheight * Mag);
            pct.SizeMode = PictureBoxSizeMode.Zoom;
            pct.Image = image;
            // Clears any start point left from the previous photo, so the first press starts
            // fresh.
            tss.StartPoint = null;
        }
        private void Pct_MouseUp(object sender, MouseEventArgs e)
        {
            // A mouse release commits the action of the current mode. The left button acts per
            // mode, and the right button only ends a pen chain.
            switch (e.Button)
            {
                case MouseButtons.Left:
                    switch (tss.Mode)
                    {
                        // The text goes at the point pressed in Pct_MouseDown, not at the release
                        // point, and the dialog opens at the cursor's screen position. On OK, a
                        // TextShape is appended with the current font size, color, transparency
                        // checkbox and zoom.
                        case PhotoEditerMouseMode.TextInput:
                            InputTextDialog dialog = new InputTextDialog()
                            {
                                StartPosition = System.Windows.Forms.FormStartPosition.Manual,
                            };
                            dialog.Location = System.Windows.Forms.Cursor.Position;
                            if (dialog.ShowDialog("文字列を入力してください。", "文字の配置","", ImeMode.NoControl) == DialogResult.OK)
                            {
                                string str = dialog.Result;
                                _photo.Texts.AppendChild(new TextShape(_photo.OwnerDocument, str, tss.StartPoint.Value.X, tss.StartPoint.Value.Y, tss.FontSize, tss.FontColor, chk透明.Checked,_mag));
                                tss.StartPoint = null;
                                Refresh();
                            }
                            break;
                        case PhotoEditerMouseMode.penBlue:
                        case PhotoEditerMouseMode.penRed:
                        case PhotoEditerMouseMode.penYellow:
                        case PhotoEditerMouseMode.penWhite:
                            // Pen lines chain: the release point becomes the next start, so
                            // successive clicks draw connected segments until a right-click or a
                            // mode change clears StartPoint. Each color also passes a second,
                            // paired color to LineShape.
                            if (tss.StartPoint != null && tss.StartPoint!=null)
                            {
                                switch (tss.Mode)
                                {
                                    case PhotoEditerMouseMode.penWhite:
                                        _photo.Lines.AppendChild(new LineShape(SysAD.PhotoData, tss.StartPoint.Value.X, tss.StartPoint.Value.Y, e.Location.X, e.Location.Y, Color.White, Color.LightPink,_dashStyle,_mag));
                                        break;
                                    case PhotoEditerMouseMode.penBlue:
                                        _photo.Lines.AppendChild(new LineShape(SysAD.PhotoData, tss.StartPoint.Value.X, tss.StartPoint.Value.Y, e.Location.X, e.Location.Y, Color.Blue, Color.Cyan,_dashStyle,_mag));
                                        break;
                                    case PhotoEditerMouseMode.penRed:
                                        _photo.Lines.AppendChild(new LineShape(SysAD.PhotoData, tss.StartPoint.Value.X, tss.StartPoint.Value.Y, e.Location.X, e.Location.Y, Color.Red, Color.LightPink,_dashStyle,_mag));
                                        break;
                                    case PhotoEditerMouseMode.penYellow:
                                        _photo.Lines.AppendChild(new LineShape(SysAD.PhotoData, tss.StartPoint.Value.X, tss.StartPoint.Value.Y, e.Location.X, e.Location.Y, Color.Yellow, Color.Gold,_dashStyle,_mag));
                                        break;
                                }
                                tss.StartPoint = new Point?(e.Location);
                                Refresh();
                            }
                            break;
                        // A blackboard spans from the press point to the release point. StartPoint
                        // is cleared so each board needs a new drag.
                        case PhotoEditerMouseMode.BlackBoard:
                            if (tss.StartPoint != null && tss.StartPoint != null)
                            {
                                _photo.BlackBoards.AppendChild(new BlackBoard(SysAD.PhotoData, tss.StartPoint.Value.X, tss.StartPoint.Value.Y, e.Location.X, e.Location.Y,_mag));
                                tss.StartPoint = null;
                                Refresh();
                            }
                            break;
                        case PhotoEditerMouseMode.Select:
                            // With a shape selected, releasing on it keeps it selected. Releasing
                            // elsewhere moves it there through MoveTo, deselects it and redraws.
                            if (selectedItem != null)
                            {
                                if (selectedItem.HitTest(e.Location.X,e.Location.Y,_mag))
                                {
                                    
                                }
                                else
                                {
                                    selectedItem.MoveTo(e.Location,_mag);
                                    selectedItem.Selected = false;
                                    selectedItem = null;
                                    Refresh();
                                }
                            }
                            else
                            {
                                // With nothing selected, lines are tested first, then texts, then
                                // blackboards, and the first hit becomes selectedItem. Where
                                // shapes overlap, a line wins over text and text wins over a
                                // board.
                                foreach (var item in _photo.Lines.ChildNodes)
                                {
                                    if (item is LineShape line && line.HitTest(e.Location.X, e.Location.Y,_mag))
                                    {
                                        selectedItem = line;
                                        line.Selected = true;
                                        pct.Refresh();
                                        return;
                                    }
                                }
                                foreach (var item in _photo.Texts.ChildNodes)
                                {
                                    if (item is TextShape line && line.HitTest(e.Location.X, e.Location.Y,_mag))
                                    {
                                        selectedItem = line;
                                        line.Selected = true;
                                        pct.Refresh();
                                        return;
                                    }
                                }
                                foreach(var item in _photo.BlackBoards.ChildNodes)
                                {
                                    if (item is BlackBoard line && line.HitTest(e.Location.X,e.Location.Y,_mag))
                                    {
                                        selectedItem = line;
                                        line.Selected = true;
                                        pct.Refresh();
                                        return;
                                    }
                                }
                                pct.Refresh();
                            }
                            break;
                        case PhotoEditerMouseMode.Eraser:
                            // The eraser tests texts, then lines, then boards, and removes only
                            // the first hit per click. Returning right after RemoveChild keeps the
                            // loop off the changed child list, and StartPoint is cleared because
                            // Pct_MouseDown set it.
                            foreach (var item in _photo.Texts.ChildNodes)
                            {
                                if (item is TextShape text && text.HitTest(e.Location.X, e.Location.Y,_mag))
                                {
                                    _photo.Texts.RemoveChild(text);
                                    pct.Refresh();
                                    tss.StartPoint = null;
                                    return;
                                }
                            }
                            foreach (var item in _photo.Lines.ChildNodes)
                            {
                                if (item is LineShape line && line.HitTest(e.Location.X, e.Location.Y,_mag))
                                {
                                    _photo.Lines.RemoveChild(line);
                                    pct.Refresh();
                                    tss.StartPoint = null;
                                    return;
                                }
                            }
                            foreach (var item in _photo.BlackBoards.ChildNodes)
                            {
                                if (item is BlackBoard board && board.HitTest(e.Location.X,e.Location.Y,_mag))
                                {
                                    _photo.BlackBoards.RemoveChild(board);
                                    pct.Refresh();
                                    tss.StartPoint = null;
                                    return;
                                }
                            }
                            pct.Refresh();
                            break;
                    }
                    break;
                // A right-click in a pen mode ends the current chain without adding a segment;
                // other modes ignore it.
                case MouseButtons.Right:
                    switch (tss.Mode)
                    {
                        case PhotoEditerMouseMode.penBlue:
                        case PhotoEditerMouseMode.penRed:
                        case PhotoEditerMouseMode.penYellow:
                        case PhotoEditerMouseMode.penWhite:
                            tss.StartPoint = null;
                            break;
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 線を描いている時の線 を消したり書いたり
        /// </summary>
        private void Pct_MouseMove(object sender, MouseEventArgs e)
        {
            // Focusing the picture box on every move lets Pct_PreviewKeyDown receive the Delete
            // key.
            pct.Focus();
            switch (tss.Mode)
            {
                case PhotoEditerMouseMode.Select:
                    if (selectedItem != null)
                    {
                        // Refresh first repaints the committed shapes, then this temporary
                        // Graphics draws the selected shape dragged to the cursor. The next
                        // refresh wipes the preview, so it is never stored.
                        using (Graphics Gr = pct.CreateGraphics())
                        {
                            pct.Refresh();
                            selectedItem.DrawDraging(Gr, e.Location,_mag);
                        }
                    }
                    break;
                case PhotoEditerMouseMode.penBlue:
                case PhotoEditerMouseMode.penRed:
                case PhotoEditerMouseMode.penYellow:
                case PhotoEditerMouseMode.penWhite:
                    // Rubber-band line from StartPoint to the cursor in UsedPen, shown only once a
                    // start point exists. Like the drag preview, it disappears on the next
                    // refresh.
                    if (tss.StartPoint.HasValue)
                    {
                        using (Graphics Gr = pct.CreateGraphics())
                        {
                            pct.Refresh();
                            Gr.DrawLine(UsedPen, tss.StartPoint.Value, new PointF(e.X, e.Y));
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// 画像の表示と書かれた線を表示する
        /// </summary>
        private void Pct_Paint(object sender, PaintEventArgs e)
        {
            if (_photo == null) return;
            Graphics Gr = e.Graphics;
            // Draw order is blackboards, then lines, then texts, so texts sit above lines and
            // lines above boards. PictureBox has already drawn the image before raising Paint.
            foreach (XmlNode n in _photo.BlackBoards.ChildNodes)
            {
                if (n is BlackBoard brd) brd.Draw(Gr,_mag);
            }
            //線
            foreach (XmlNode n in _photo.Lines.ChildNodes)
            {
                if (n is LineShape line) line.Draw(Gr,_mag);
            }
            //備考
            foreach (XmlNode n in _photo.Texts.ChildNodes)
            {
                if (n is TextShape text) text.Draw(Gr,_mag);
            }
        }
        /// <summary>
        /// 線を選んだ時の起点を設定
        /// </summary>
        private void Pct_MouseDown(object sender, MouseEventArgs e)
        {
            // Only a left press with no pending start point sets one. While a pen chain is active
            // the press leaves the start alone, so the chain continues from the last release
            // point.
            if (tss.StartPoint.HasValue) { }
            else
            {
                if (e.Button == MouseButtons.Left)
                {
                    tss.StartPoint = e.Location;
                }
            }
        }
        /// <summary>
        /// Shape picked in Select mode; set and cleared in Pct_MouseUp and read in Pct_MouseMove
        /// for the drag preview.
        /// </summary>
        protected ShapeItem selectedItem = null;
    }
    /// <summary>
    /// Toolbar that also carries the editor state its handlers share: mode, pending start point,
    /// text size and color, and the picture box to refresh.
    /// </summary>
    public class ToolStripGroup : ToolStrip
    {
        public PhotoEditerMouseMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }
        public Point? StartPoint
        {
            get { return _pt; }
            set { _pt = value; }
        }
        /// <summary>
        /// None of the editor's mouse-up or mouse-move cases handles SetLine, so nothing is drawn
        /// until a tool is picked.
        /// </summary>
        protected PhotoEditerMouseMode _mode = PhotoEditerMouseMode.SetLine;
        /// <summary>
        /// Holds the size already scaled by FontMag when set from the text menu; 10 until then.
        /// </summary>
        protected float _fontSize = 10;
        protected Point? _pt = null;
        /// <summary>
        /// Stays null until an entry in the text menu sets it, together with the size, just before
        /// entering text mode.
        /// </summary>
        protected string _fontColor;
        protected PictureBox _pict;
        public float FontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; }
        }
        public string FontColor
        {
            get { return _fontColor; }
            set { _fontColor = value; }
        }
        public PictureBox Pict
        {
            get { return _pict; }
            set { _pict = value; }
        }
        public ToolStripGroup() : base()
        { }
        /// <summary>
        /// モードを変更するボタンを配置する
        /// </summary>
        /// <param name="Items">配置したいアイテム</param>
        public void AddItems(params ToolStripItem[] Items)
        {
            // Each item is added, and only ToolStripButtonX and ToolStripDropDownX get their Click
            // wired to mode switching.
            foreach (ToolStripItem tsi in Items)
            {
                this.Items.Add(tsi);
                if (tsi is ToolStripButtonX btn) btn.Click += Btn_Click;
                else if (tsi is ToolStripDropDownX ddn) ddn.Click += Btn_Click;
            }
        }
        private void Btn_Click(object sender, EventArgs e)
        {
            // Only ToolStripButtonX senders switch mode here. Clicks on the text drop-down fall
            // through and are handled by its item-click event instead.
            if (sender is ToolStripButtonX btn) SetMode(btn.Mode);
        }
        /// <summary>
        /// 描写モードを変更
        /// </summary>
        /// <param name="mode"></param>
        public void SetMode(PhotoEditerMouseMode mode)
        {
            // Needs Pict to be set. Refresh wipes any preview drawn straight on screen, and
            // clearing StartPoint keeps a half-finished line or board from carrying into the new
            // mode. The loop then checks only the IBtnG items whose Mode equals the new mode and
            // unchecks the rest, overriding CheckOnClick toggles.
            _mode = mode;
            _pict.Refresh();
            StartPoint = null;
            foreach (ToolStripItem item in Items)//ツールストリップアイテムコレクションの各アイテムに対して
            {
                if (item is IBtnG btng)//キャストができたら
                {
                    if (btng.Mode == _mode)//IGのモードがmodeと同じとき
                    {
                        btng.Checked = true;
                    }
                    else
                        btng.Checked = false;
                }
            }
        }
    }
    /// <summary>
    /// Toolbar button carrying the mode it selects. Its IBtnG.Checked forwards to the button's own
    /// Checked.
    /// </summary>
    public class ToolStripButtonX : ToolStripButton, IBtnG
    {
        public PhotoEditerMouseMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }
        public PhotoEditerMouseMode _mode = PhotoEditerMouseMode.Select;
        public ToolStripButtonX()
        {
        }
        bool IBtnG.Checked { get => Checked; set => Checked = value; }
    }
    /// <summary>
    /// Drop-down carrying a mode. Its checked state lives in its back color: ButtonFace when
    /// checked, ButtonShadow otherwise.
    /// </summary>
    public class ToolStripDropDownX : ToolStripDropDownButton, IBtnG
    {
        public PhotoEditerMouseMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }
        public PhotoEditerMouseMode _mode = PhotoEditerMouseMode.Select;

        public bool Checked
        {
            get { return BackColor == SystemColors.ButtonFace; }
            set { BackColor = (value) ? SystemColors.ButtonFace : SystemColors.ButtonShadow; }
        }
        public ToolStripDropDownX()
        {
        }
        /// <summary>
        /// Adds one menu entry labelled "{size}pt {color name}", for example "16pt Blue", the
        /// format TssT_DropDownItemClicked parses back.
        /// </summary>
        public ToolStripItem AddItem(int nSize,Color color)
        {
            ToolStripMenuItem ret = new ToolStripMenuItem()
            {
                ForeColor = color,
                BackColor = ToBackColor(color),
                Text = string.Format("{0}pt {1}", nSize,color.Name)
            };
            DropDownItems.Add(ret);
            return ret;
        }
        public Color ToBackColor(Color Source)
        {
            // Brightness weighted 0.299 R + 0.587 G + 0.114 B. White gives 255 and gets a black
            // background. Red gives 76.2 and Blue 29.1, and both get a white one, which keeps each
            // label readable.
            float f = ((Source.R * 299) + (Source.G * 587) + (Source.B * 114)) / 1000f;
            if (f > 127.5f) return Color.Black;
            return Color.White;
        }
    }
}
