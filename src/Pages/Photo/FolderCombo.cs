/*
 * Fills a toolbar combo box with the document's Photos folder and its direct subfolders, and
 * watches Path for folder changes. Setting Path configures the FileSystemWatcher and calls
 * LoadTree, which turns on the watcher's events only after a successful load. Each created,
 * deleted, renamed or changed event raises a "Directory" property change on SysAD.Info.
 * SynchronizingObject makes those handlers run on the main form's thread.
 */
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace SiteSurveyReportMaker.Pages.Photo
{
    /// <summary> 写真のフォルダ選択コンボボックスクラス </summary>
    public class FolderCombo : ToolStripComboBox
    {
        /// <summary> フォルダの内容を監視します </summary>
        private FileSystemWatcher watcher;

        /// <summary> 写真のフォルダ選択コンボボックスのコンストラクタ </summary>
        public FolderCombo()
        {
            // The cast requires SysAD.MainForm to exist, and to implement ISynchronizeInvoke, when
            // the combo is constructed.
            watcher = new FileSystemWatcher
            {
                SynchronizingObject = (ISynchronizeInvoke)SysAD.MainForm
            };
            watcher.Changed    += Watcher_Changed;
            watcher.Created    += Watcher_Created;
            watcher.Deleted    += Watcher_Deleted;
            watcher.Renamed    += Watcher_Renamed;
        }

        private void Watcher_Renamed(object sender, RenamedEventArgs e)
        {
            SysAD.Info.OnPropertyChanged("Directory");
        }

        private void Watcher_Deleted(object sender, FileSystemEventArgs e)
        {
            SysAD.Info.OnPropertyChanged("Directory");
        }

        private void Watcher_Created(object sender, FileSystemEventArgs e)
        {
            SysAD.Info.OnPropertyChanged("Directory");
        }

        private void Watcher_Changed(object sender, FileSystemEventArgs e)
        {
            SysAD.Info.OnPropertyChanged("Directory");
        }

        /// <summary>写真の保存先フォルダ</summary>
        public string Path
        {
            get => watcher.Path;
            set
            {
                // FileSystemWatcher rejects a folder that does not exist, so a bad value throws
                // here before LoadTree runs.
                watcher.Path = value;

                watcher.Filter                = "";
                // Only folder names are watched, across all subfolders, so adding or editing photo
                // files raises no event.
                watcher.NotifyFilter          = NotifyFilters.DirectoryName;
                watcher.IncludeSubdirectories = true;
                LoadTree();
            }
        }

        /// <summary>フォルダのツリー構造をロードします</summary>
        public void LoadTree()
        {
            // i records the last step reached, and the catch block shows it together with the
            // exception.
            int i = 0;
            try
            {
                i = 1;
                string selectedPath = "";
                // The currently selected folder's path is kept so that a matching subfolder can be
                // reselected after the list is rebuilt; the root Photos entry is never reselected.
                if (SysAD.Info.SelectedPictureDirectory != null) selectedPath = SysAD.Info.SelectedPictureDirectory.Info.FullName;

                Items.Clear();
                Text = "";

                i = 2;
                // If Path no longer exists, the list stays empty and this call does not enable the
                // watcher.
                if (!Directory.Exists(this.Path)) return;

                i = 3;
                var PhotosFolder = SysAD.Info.DocumentDirectory.Combine("Photos");

                i = 4;
                if (Directory.Exists(PhotosFolder))
                {
                    // ルート
                    i = 5;
                    Items.Add(new InfoDirectoryItem(PhotosFolder, "Photos"));

                    i = 6;
                    foreach (var Folder in new DirectoryInfo(PhotosFolder).GetDirectories())
                    {
                        i = 7;
                        // Subfolders are shown by name behind an arrow sign, while the root entry
                        // uses the fixed caption "Photos".
                        var infoDirectoryItem = new InfoDirectoryItem(Folder.FullName, "⇒" + Folder.Name);

                        i = 8;
                        Items.Add(infoDirectoryItem);

                        i = 9;
                        if (Folder.FullName == selectedPath) SelectedItem = infoDirectoryItem;

                        i = 10;
                    }
                }

                // ファイルウォッチャーを有効に
                watcher.EnableRaisingEvents = true;
            }
            catch (System.Exception ex)
            {
                MinoLia.MsgBox.Show($"line = {i}");
                MinoLia.MsgBox.DebugShow(ex);
            }
        }
    }
}
