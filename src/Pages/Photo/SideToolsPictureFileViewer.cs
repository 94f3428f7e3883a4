/*
 * Side panel that shows one photo, zoomed to fit on a black background, with a toolbar button that
 * opens Exif information for that file. LoadPhoto reads the photo's OriginalPath into memory,
 * fills the Photo's Exif data the first time, and displays the bitmap. The toolbar button then
 * works from the path stored by that call.
 */
using MinoLia;
using SiteSurveyReportMaker.ReportDocument;
using SiteSurveyReportMaker.TargetObject;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SiteSurveyReportMaker.Pages.Photo
{
    public class SideToolsPictureFileViewer : ToolStripContainer
    {
        /// <summary>
        /// 表示する画像のフルパス
        /// </summary>
        protected string _fullPath;

        /// <summary>
        /// ビューワー
        /// </summary>
        protected PictureBox pictureBox;

        /// <summary>
        /// 表示モード
        /// </summary>
        private ViewMode mvarViewMode;

        public SideToolsPictureFileViewer() : base()
        {
            Dock = DockStyle.Fill;

            pictureBox = new PictureBox
            {
                BackColor = Color.Black,
                SizeMode = PictureBoxSizeMode.Zoom,
                Dock = DockStyle.Fill
            };
            // Zoom scales the image to fit the panel while keeping its aspect ratio.
            ContentPanel.Controls.Add(pictureBox);

            ToolStrip TopTools = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, Stretch = true };

            var tbProperty = new ToolStripButton { Text = "写真情報を表示" };
            TopTools.Items.AddRange(new ToolStripItem[] { tbProperty });

            tbProperty.Click += TbProperty_Click;

            TopToolStripPanel.Controls.Add(TopTools);
        }

        private void TbProperty_Click(object sender, System.EventArgs e)
        {
            // Reads Exif from the path stored by the last LoadPhoto call, even if that load
            // failed.
            var jpegExif = new JpegExif(_fullPath);
            jpegExif.ShowInfo();
        }

        public void LoadPhoto(ReportDocument.Photo photo)
        {
            // The path is stored before the file is read. A failed load still changes the file the
            // info button uses, while the previous image stays on screen.
            _fullPath = photo.OriginalPath;

            try
            {
                var ms = new MemoryStream(File.ReadAllBytes(_fullPath)); // 画像が使い続けるので閉じない
                var img = new Bitmap(ms);
                // Exif data is taken from the decoded bitmap only when the Photo has none yet.
                if (!photo.HasExifInfo) photo.LoadExifInfo(img);
                pictureBox.Image = img;
            }
            catch (System.Exception ex)
            {
                MsgBox.DebugShow(ex);
            }
        }

        /// <summary>
        /// 画像表示のモード
        /// </summary>
        public ViewMode Mode
        {
            get => mvarViewMode;
            set
            {
                mvarViewMode = value;
                switch (mvarViewMode)
                {
                    case ViewMode.Fit:
                    case ViewMode.Large:
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
