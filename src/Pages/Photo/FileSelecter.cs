/*
 * Shows one folder's subfolders and JPEG photos as a list, and lets the user pick, rename, release
 * and drag photos. DirectoryChange fills the list. It runs when SysAD.Info reports a new
 * SelectedPictureDirectory or when the refresh button is clicked. Clicking a photo loads it into
 * the photo viewer and stores it as SysAD.Info.SelectedPicture, while clicking a folder stores a
 * new PictureDirectoryNode for it. Every item is owner-drawn, and photo thumbnails are cached on
 * demand in the shared SysAD.Info image lists, keyed by each photo's original path.
 * SysAD.Document.UsedPhotoID decides whether a photo may be renamed or only released.
 */
using MinoLia;
using SiteSurveyReportMaker.ReportDocument;
using SiteSurveyReportMaker.TargetObject;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SiteSurveyReportMaker.Pages.Photo
{
    /// <summary>
    /// A ListView that owns the photo viewer control and the toolbar buttons wired to it. The host
    /// must assign Progress before any folder is loaded, because DirectoryChange writes to it
    /// directly.
    /// </summary>
    public class FileSelecter : ListView
    {
        /// <summary> 写真表示コントローラー </summary>
        protected SideToolsPictureFileViewer photoViewer;

        /// <summary>
        /// Shown while DirectoryChange adds items and hidden again when it finishes.
        /// </summary>
        private ToolStripProgressBar _progress;

        /// <summary>
        /// The view buttons are assigned from outside through their properties, and each setter
        /// attaches the Click handler that changes View or reloads the list.
        /// </summary>
        protected ToolStripButton _largeViewButton;

        protected ToolStripButton _smallViewButton;

        protected ToolStripButton _detailViewButton;

        protected ToolStripButton _refreshButton;

        /// <summary> 現在表示しているディレクトリ </summary>
        private string _activeDirectory;

        /// <summary> ドラッグを開始した座標 </summary>
        private Point? pMouse = null;

        /// <summary> フォルダ選択コントロールの作成 </summary>
        public FileSelecter()
        {
            // Starts with large icons and accepts drops; the DragEnter and DragOver handlers
            // decide which drag effect is offered.
            Dock = DockStyle.Fill;
            View = View.LargeIcon;
            AllowDrop = true;

            // With OwnerDraw on, items, sub-items and column headers are painted only through the
            // three Draw handlers attached below.
            OwnerDraw = true;

            Groups.Add("設定無し", "設定無し");
            Groups.Add("設定有り", "設定有り");

            // These column headers are shown when View is Details.
            Columns.Add("名称");
            Columns.Add("保存日");

            // The list uses the same ImageList objects as SysAD.Info, so thumbnails that the draw
            // handler adds to those lists become available here by key.
            LargeImageList = SysAD.Info.LargeImages.Body;
            SmallImageList = SysAD.Info.SmallImages.Body;

            /* 写真ビューワーを作成 */
            photoViewer = new SideToolsPictureFileViewer();

            /* プロパティの変更を登録 */
            SysAD.Info.PropertyChanged += Info_PropertyChanged;
            // MouseDown clears the drag start point that MouseMove records, so each press begins a
            // new drag measurement.
            MouseDown += ListItemMouseDown;
            MouseMove += FileSelecter_MouseMove;
            MouseEnter += FileSelecter_MouseEnter;
            MouseLeave += FileSelecter_MouseLeave;
            KeyDown += FileSelecter_KeyDown;
            DragEnter += FileSelecter_DragEnter;
            DragOver += FileSelecter_DragOver;
            // DrawItem does the custom painting for folders and photos; the other two Draw
            // handlers fall back to default painting.
            DrawItem += FileSelecter_DrawItem;
            DrawSubItem += FileSelecter_DrawSubItem;
            DrawColumnHeader += FileSelecter_DrawColumnHeader;
        }

        /// <summary>
        /// Only data in the file-drop format gets the Copy effect, and any other data is refused
        /// with None.
        /// </summary>
        private void FileSelecter_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Applies the same rule as DragOver, at the moment the drag first enters the list.
        /// </summary>
        private void FileSelecter_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void FileSelecter_MouseEnter(object sender, EventArgs e)
        {
            // While the pointer is over the list the main form's SelectedPictureBoxScale is 14,
            // and MouseLeave sets it back to 10; both handlers act only when SelectedPictureBox is
            // visible.
            if (SysAD.MainForm.SelectedPictureBox.Visible) SysAD.MainForm.SelectedPictureBoxScale = 14;
        }

        private void FileSelecter_MouseLeave(object sender, EventArgs e)
        {
            if (SysAD.MainForm.SelectedPictureBox.Visible) SysAD.MainForm.SelectedPictureBoxScale = 10;
        }

        private void FileSelecter_KeyDown(object sender, KeyEventArgs e)
        {
            // F2 opens the rename dialog only when exactly one item is selected, it is a photo,
            // and the document does not use its ID. This matches when the context menu's rename
            // entry is enabled. Cancelling the dialog leaves the name unchanged.
            if (SelectedItems.Count == 1 && SelectedItems[0] is PhotoItem pItem && e.KeyCode == Keys.F2 && !SysAD.Document.UsedPhotoID(pItem.Photo.ID))
            {
                var Inp = new FenvaRa.Windows.Dialog.InputTextDialog();
                var Picture = pItem.Photo;
                if (Inp.ShowDialog("新しいファイル名を入力してください。", "名前の変更", Picture.FileName, ImeMode.NoControl) == DialogResult.OK)
                {
                    Picture.Rename(Inp.Result);
                }
            }
        }

        /// <summary> ラベル変更が完了した時 </summary>
        private void FileSelecter_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            // 写真オブジェクトの場合はファイル名を変更
            if (Items[e.Item] is PhotoItem pItem)
            {
                // Any exception from setting FileName is caught and ignored, so the edit ends
                // without a message.
                try
                {
                    pItem.Photo.FileName = e.Label;
                }
                catch { }
            }
        }

        /// <summary> ラベル編集を開始する時 </summary>
        private void FileSelecter_BeforeLabelEdit(object sender, LabelEditEventArgs e)
        {
            // フォルダオブジェクトの場合は編集不可
            if (Items[e.Item] is DirectoryItem dItem) e.CancelEdit = true;

            else if (Items[e.Item] is PhotoItem pItem)
            {
            }
        }

        private void FileSelecter_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            // Headers and sub-items use the default painting; only DrawItem paints its own
            // content.
            e.DrawDefault = true;
        }

        private void FileSelecter_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            e.DrawDefault = true;
        }

        /// <summary> 項目の書き出し描写 </summary>
        private void FileSelecter_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            // アイテム：フォルダ
            if (e.Item is DirectoryItem dItem)
            {
                // バックグラウンドを描写する
                e.Graphics.FillRectangle(Brushes.White, e.Bounds);

                // Folder icons come from the small list in Details and SmallIcon views and from
                // the large list in LargeIcon, always under the "Folder" key that ImageListEx
                // adds. Text is offset from the item's top-left corner: bounds at (100, 200) put
                // large-icon text at (121, 371) and small-icon text at (167, 210).
                switch (View)
                {
                    case View.Details:
                        // アイコンを描写する
                        e.Graphics.DrawImage(SysAD.Info.SmallImages.Images["Folder"], new Point(e.Bounds.X, e.Bounds.Y));
                        // テキストを描写する
                        e.Graphics.DrawString(e.Item.Text, Font, Brushes.Black, e.Bounds.X + 67, e.Bounds.Y + 10);
                        break;
                    case View.SmallIcon:
                        // アイコンを描写する
                        e.Graphics.DrawImage(SysAD.Info.SmallImages.Images["Folder"], new Point(e.Bounds.X, e.Bounds.Y));
                        // テキストを描写する
                        e.Graphics.DrawString(e.Item.Text, Font, Brushes.Black, e.Bounds.X + 67, e.Bounds.Y + 10);
                        break;
                    case View.LargeIcon:
                        // アイコンを描写する
                        e.Graphics.DrawImage(SysAD.Info.LargeImages.Images["Folder"], new Point(e.Bounds.X, e.Bounds.Y));
                        // テキストを描写する
                        e.Graphics.DrawString(e.Item.Text, Font, Brushes.Black, e.Bounds.X + 21, e.Bounds.Y + 171);
                        break;
                    // In List view the default text drawing is used, so no folder icon is drawn.
                    case View.List:
                        e.DrawText();
                        break;
                    default:
                        break;
                }
            }

            // アイテム：写真
            if (e.Item is PhotoItem pItem)
            {
                // Each view first adds the photo's thumbnail to the matching image list if its
                // OriginalPath is not yet a key. The first paint of an item therefore reads the
                // file, and later paints reuse the cached image.
                switch (View)
                {
                    case View.Details:
                        try
                        {
                            // サムネイルが無い場合は登録する
                            if (!SysAD.Info.SmallImages.Images.ContainsKey(pItem.Photo.OriginalPath)) SysAD.Info.SmallImages.Add(pItem.Photo.OriginalPath);

                            // The focused fill is painted after the hot fill, so an item that is
                            // both hot and focused ends up Aqua.
                            if ((e.State & ListViewItemStates.Hot) == ListViewItemStates.Hot)
                                // ホット状態の背景色
                                e.Graphics.FillRectangle(Brushes.AliceBlue, e.Bounds);

                            if ((e.State & ListViewItemStates.Focused) == ListViewItemStates.Focused)
                                // フォーカス時の背景色
                                e.Graphics.FillRectangle(Brushes.Aqua, e.Bounds);
                            // サムネイルを描写する
                            e.Graphics.DrawImage(SysAD.Info.SmallImages.Images[pItem.Photo.OriginalPath], new Point(e.Bounds.X, e.Bounds.Y));
                            // ファイル名を描写する
                            e.DrawDefault = true;

                            // Selected photos also get a focus rectangle around their bounds.
                            if ((e.State & ListViewItemStates.Selected) == ListViewItemStates.Selected) e.DrawFocusRectangle();
                        }
                        catch (Exception ex)
                        {
                            // A failure, such as a file that cannot be read while caching its
                            // thumbnail, is passed to MsgBox.DebugShow, and the rest of that item
                            // is not drawn.
                            MsgBox.DebugShow(ex);
                        }
                        break;
                    // SmallIcon draws the thumbnail and name with the small list, at the same text
                    // offset as folders, and without a selection rectangle.
                    case View.SmallIcon:
                        try
                        {
                            // サムネイルが無い場合は登録する
                            if (!SysAD.Info.SmallImages.Images.ContainsKey(pItem.Photo.OriginalPath)) SysAD.Info.SmallImages.Add(pItem.Photo.OriginalPath);

                            if ((e.State & ListViewItemStates.Hot) == ListViewItemStates.Hot)
                                // ホット状態の背景色
                                e.Graphics.FillRectangle(Brushes.AliceBlue, e.Bounds);

                            if ((e.State & ListViewItemStates.Focused) == ListViewItemStates.Focused)
                                // フォーカス時の背景色
                                e.Graphics.FillRectangle(Brushes.Aqua, e.Bounds);

                            // サムネイルを描写する
                            e.Graphics.DrawImage(SysAD.Info.SmallImages.Images[pItem.Photo.OriginalPath], new Point(e.Bounds.X, e.Bounds.Y));
                            // ファイル名を描写する
                            e.Graphics.DrawString(e.Item.Text, Font, Brushes.Black, e.Bounds.X + 67, e.Bounds.Y + 10);
                        }
                        catch (Exception ex)
                        {
                            MsgBox.DebugShow(ex);
                        }
                        break;
                    // LargeIcon caches into the large list, so a photo shown in both icon sizes is
                    // stored once in each list under the same path key.
                    case View.LargeIcon:
                        try
                        {
                            // サムネイルが無い場合は登録する
                            if (!SysAD.Info.LargeImages.Images.ContainsKey(pItem.Photo.OriginalPath)) SysAD.Info.LargeImages.Add(pItem.Photo.OriginalPath);

                            if ((e.State & ListViewItemStates.Hot) == ListViewItemStates.Hot)
                                // ホット状態の背景色
                                e.Graphics.FillRectangle(Brushes.AliceBlue, e.Bounds);

                            if ((e.State & ListViewItemStates.Focused) == ListViewItemStates.Focused)
                                // フォーカス時の背景色
                                e.Graphics.FillRectangle(Brushes.Aqua, e.Bounds);

                            // サムネイルを描写する
                            e.Graphics.DrawImage(SysAD.Info.LargeImages.Images[pItem.Photo.OriginalPath], new Point(e.Bounds.X, e.Bounds.Y));
                            // ファイル名を描写する
                            e.Graphics.DrawString(e.Item.Text, Font, Brushes.Black, e.Bounds.X + 21, e.Bounds.Y + 171);
                            // アイテム選択時の枠線を引く処理
                            if ((e.State & ListViewItemStates.Selected) == ListViewItemStates.Selected) e.DrawFocusRectangle();
                        }
                        catch (Exception ex)
                        {
                            MsgBox.DebugShow(ex);
                        }
                        break;
                    // In List view this handler draws nothing for photo items.
                    case View.List:
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>「プロパティの変更」を処理します</summary>
        private void Info_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only SelectedPictureDirectory changes are handled. When it becomes null the current
            // list is kept, whereas the refresh button clears it in that case.
            switch (e.PropertyName)
            {
                case "SelectedPictureDirectory":
                    if (SysAD.Info.SelectedPictureDirectory != null) DirectoryChange(SysAD.Info.SelectedPictureDirectory.Info);
                    break;
            }
        }

        /// <summary> フォルダ読み込みのプログレスコントローラー </summary>
        public ToolStripProgressBar Progress { get => _progress; set => _progress = value; }

        /// <summary> 大きいアイコンボタン </summary>
        public ToolStripButton LargeViewButton
        {
            get => _largeViewButton;
            set
            {
                _largeViewButton = value;
                // The setter attaches the handler to whatever button is assigned, so the value
                // must not be null.
                _largeViewButton.Click += _largeViewButton_Click;
            }
        }

        private void _largeViewButton_Click(object sender, EventArgs e)
        {
            View = View.LargeIcon;
        }

        /// <summary> 小さいアイコンボタン </summary>
        public ToolStripButton SmallViewButton
        {
            get => _smallViewButton;
            set
            {
                _smallViewButton = value;
                _smallViewButton.Click += _smallViewButton_Click;
            }
        }

        private void _smallViewButton_Click(object sender, EventArgs e)
        {
            View = View.SmallIcon;
        }

        public ToolStripButton DetailViewButton
        {
            get => _detailViewButton;
            set
            {
                _detailViewButton = value;
                _detailViewButton.Click += _detailViewButton_Click;
            }
        }

        public ToolStripButton RefreshButton
        {
            get => _refreshButton;
            set
            {
                _refreshButton = value;
                _refreshButton.Click += _refreshButton_Click;
            }
        }

        private void _refreshButton_Click(object sender, EventArgs e)
        {
            // Refresh reads the selected folder from disk again, or empties the list when no
            // folder is selected.
            if (SysAD.Info.SelectedPictureDirectory != null) DirectoryChange(SysAD.Info.SelectedPictureDirectory.Info);
            else Items.Clear();
        }

        private void _detailViewButton_Click(object sender, EventArgs e)
        {
            View = View.Details;
        }

        // 写真のドラッグを開始
        private void FileSelecter_MouseMove(object sender, MouseEventArgs e)
        {
            // Any exception from hit testing or from starting the drag is caught and ignored.
            try
            {
                ListViewHitTestInfo test = this.HitTest(e.Location);

                if (test.Item != null && e.Button == MouseButtons.Left)
                {
                    // The first move with the left button over an item records the start point. A
                    // later move that differs from it by more than 10 pixels horizontally starts
                    // the drag: start X 50 and current X 61 give 11, which is enough. Vertical
                    // movement alone never starts a drag.
                    if (pMouse != null)
                    {
                        // ある程度動いたらファイルドラッグで動作させる
                        if (System.Math.Abs(((Point)pMouse).X - e.Location.X) > 10)
                        {
                            // The ListViewItem itself is the drag data, offered with the Link
                            // effect.
                            DoDragDrop(test.Item, DragDropEffects.Link);
                        }
                    }
                    else
                    {
                        pMouse = e.Location;
                    }
                }
            }
            catch { }
        }

        /// <summary> 写真の表示・編集コントロールを取得します </summary>
        public SideToolsPictureFileViewer PhotoViewer { get => photoViewer; }

        /// <summary> リストアイテムでMouseDown操作を行いました </summary>
        public void ListItemMouseDown(object sender, MouseEventArgs e)
        {
            // Clearing the drag start makes the next MouseMove record a fresh one.
            pMouse = null;
            ListViewHitTestInfo test = this.HitTest(e.Location);
            switch (e.Button)
            {
                case MouseButtons.Left:
                    // A left click on a photo shows it in the viewer and publishes it as the
                    // selected picture.
                    if (test.Item != null && test.Item is PhotoItem pItem)
                    {
                        photoViewer.LoadPhoto(pItem.Photo);
                        SysAD.Info.SelectedPicture = pItem.Photo;
                    }
                    else if (test.Item != null && Directory.Exists(test.Item.Name))
                    {
                        // A left click on an item whose Name is an existing folder path selects
                        // that folder. If SysAD.Info raises a change for it, Info_PropertyChanged
                        // reloads the list with that folder.
                        SysAD.Info.SelectedPictureDirectory = new PictureDirectoryNode(test.Item.Name);
                    }
                    else
                    {
                        // Clicking empty space, or an item that is neither a photo nor an existing
                        // folder, clears the selected picture.
                        SysAD.Info.SelectedPicture = null;
                    }
                    break;
                case MouseButtons.Right:
                    if (test.Item != null && test.Item is PhotoItem pItem2)
                    {
                        // The menu carries the Photo in its Tag so that FileSelecterMenu_Click can
                        // reach it through the clicked entry's parent.
                        var Photo = SysAD.PhotoData.GetItem(pItem2.Name, true);
                        var menu = new ContextMenuStrip() { Tag = Photo };
                        // 配置した写真はリネーム出来ない
                        if (SysAD.Document.UsedPhotoID(Photo.ID))
                        {
                            // A placed photo can only be released, and an unplaced one can only be
                            // renamed; the disabled entry is still shown. The F2 shortcut label
                            // mirrors the key handled in FileSelecter_KeyDown.
                            menu.Items.Add(new ToolStripMenuItem("名前の変更") { Enabled = false, ShortcutKeys = Keys.F2 });
                            menu.Items.Add("配置した写真の解除").Click += FileSelecterMenu_Click;
                        }
                        else
                        {
                            menu.Items.Add(new ToolStripMenuItem("名前の変更", null, FileSelecterMenu_Click) { ShortcutKeys = Keys.F2 });
                            menu.Items.Add("配置した写真の解除").Enabled = false;
                        }
                        // The menu opens at the click point, converted to screen coordinates.
                        menu.Show(PointToScreen(e.Location));
                    }
                    break;
            }
        }

        private void FileSelecterMenu_Click(object sender, EventArgs e)
        {
            // Entries are told apart by their Text, so these captions must match the ones built in
            // ListItemMouseDown.
            if (sender is ToolStripMenuItem item && item.GetCurrentParent().Tag is ReportDocument.Photo Photo)
            {
                switch (item.Text)
                {
                    case "名前の変更":
                        var Inp = new FenvaRa.Windows.Dialog.InputTextDialog();
                        if (Inp.ShowDialog("新しいファイル名を入力してください。", "名前の変更", Photo.FileName, ImeMode.NoControl) == DialogResult.OK)
                        {
                            Photo.Rename(Inp.Result);
                        }
                        break;
                    case "配置した写真の解除":
                        // Release asks for a Yes/No confirmation and calls RelationClear only on
                        // Yes.
                        if (MsgBox.QuestionYesNo("解除を行ってもよろしいですか", "解除の確認") == DialogResult.Yes) Photo.RelationClear();
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Full path of the folder last loaded by DirectoryChange; it is null until the first load.
        /// </summary>
        public string ActiveDirectory { get => _activeDirectory; }

        /// <summary> 指定したフォルダをロードし、イメージリストに写します </summary>
        public void DirectoryChange(DirectoryInfo info)
        {
            // Switches the side tool tab to the "PhotoView" key before loading.
            SysAD.SideToolTab.SelectedKey = "PhotoView";

            _activeDirectory = info.FullName;

            // Old items are removed before the folder is read, so an exception while reading
            // leaves the list empty or partly filled.
            Items.Clear();

            _progress.Visible = true;
            _progress.Value = 0;
            // Maximum is the number of subfolders plus the number of files: 3 folders and 20 files
            // give 23.
            _progress.Maximum = info.GetDirectories().Length + info.GetFiles().Length;

            // ディレクトリを検索
            foreach (var Folder in info.GetDirectories())
            {
                // Subfolders are listed first, each with the "Folder" image key.
                var Item = new DirectoryItem(Folder) { ImageKey = "Folder" };
                Items.Add(Item);
                _progress.Increment(1);
            }

            // ファイルを検索
            foreach (var File in info.GetFiles())
            {
                // The extension is compared in lower case, so ".JPG" and ".Jpeg" also match; other
                // files are skipped.
                switch (File.Extension.ToLower())
                {
                    case ".jpeg":
                    case ".jpg":
                        // Each photo is looked up in SysAD.PhotoData by its full path, and the
                        // item keeps a reference to this list.
                        var Item = new PhotoItem(SysAD.PhotoData.GetItem(File.FullName, false), File, this);
                        Items.Add(Item);

                        _progress.Increment(1);

                        break;
                }
            }

            _progress.Visible = false;

            // The photo data is saved once, after the whole folder is listed, and only if it
            // reports changes.
            if (SysAD.PhotoData.IsChanged) SysAD.PhotoData.SaveDocument("");
        }
    }
}
