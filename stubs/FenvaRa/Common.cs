// FenvaRa（作者の共通ライブラリ。ツリーに無く、入手もできない）の FenvaRa.Common の代わり（スタンドイン）。
// 本物は画像リソース（up_chevron, Close_16x, Window_MaximumSize, Window_NormalSize, Window_Minimize,
// save_16xLG, Undo_16x, SizeGrip, SplitterVMoveLeft, SplitterVMid, SplitterVMoveRight）を持つ。
// ここではどのキーにも空白の画像（16x16、スプリッタ用は 7x16）を返す。
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace FenvaRa
{
    public static class Common
    {
        public static System.Resources.ResourceManager ResourceManager { get; } = new BlankImageResourceManager();

        private class BlankImageResourceManager : System.Resources.ResourceManager
        {
            private readonly Dictionary<string, Bitmap> _images = new Dictionary<string, Bitmap>();

            public override object GetObject(string name, CultureInfo culture)
            {
                //描画のたびに呼ばれるので、キーごとに一度だけ作る
                if (!_images.TryGetValue(name, out Bitmap image))
                    _images[name] = image = new Bitmap(name.StartsWith("Splitter") ? 7 : 16, 16);
                return image;
            }

            public override object GetObject(string name) => GetObject(name, null);
        }
    }
}
