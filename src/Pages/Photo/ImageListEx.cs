/*
 * Wraps an ImageList whose images are keyed by full file path, plus one fixed "Folder" image. Add
 * reads the whole file into memory, creates the image from that copy and skips paths already
 * present, so each path is loaded at most once. Body and Images expose the underlying list for
 * ListView binding and key lookups.
 */
using SiteSurveyReportMaker.TargetObject;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SiteSurveyReportMaker.Pages.Photo
{
    public class ImageListEx
    {
        /// <summary>イメージリスト</summary>
        protected ImageList _imageList = new ImageList();

        /// <summary>コンストラクタ</summary>
        public ImageListEx(int width, int height)
        {
            ImageSize = new Size(width, height);
            _imageList.Images.Add("Folder", SSRM.Folder_256x);
        }

        /// <summary>イメージ追加</summary>
        /// <param name="FullPath">画像の絶対パス</param>
        public void Add(string FullPath)
        {
            // A path that is already a key is not read again.
            if (!Body.Images.ContainsKey(FullPath))
            {
                var ms = new MemoryStream(File.ReadAllBytes(FullPath)); // 画像が使い続けるので閉じない
                var i = Image.FromStream(ms);
                _imageList.Images.Add(FullPath, i);
            }
        }

        /// <summary>イメージリスト</summary>
        public ImageList.ImageCollection Images { get => _imageList.Images; }

        /// <summary>イメージリストの本体</summary>
        public ImageList Body { get => _imageList; }

        /// <summary>イメージリストの「イメージサイズ」に関わるプロパティ</summary>
        public Size ImageSize { get => _imageList.ImageSize; set => _imageList.ImageSize = value; }
    }
}
