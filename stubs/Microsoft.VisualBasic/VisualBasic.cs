// Microsoft.VisualBasic（Debian の Mono には実行用の Microsoft.VisualBasic.dll が無い）の代わり（スタンドイン）。
// プログラムが呼ぶ Interaction.InputBox と Strings.StrConv（VbStrConv.Wide など）だけを持つ。
using System.Windows.Forms;

namespace Microsoft.VisualBasic
{
    /// <summary>
    /// The real VbStrConv also has Uppercase, Lowercase, ProperCase, Katakana and more. These three
    /// values match it.
    /// </summary>
    public enum VbStrConv
    {
        Wide = 4,
        Narrow = 8,
        Hiragana = 32
    }

    public static class Interaction
    {
        /// <summary>入力ダイアログ。キャンセルなら空文字列を返す</summary>
        public static string InputBox(string prompt, string title = "", string defaultResponse = "")
        {
            using (var dialog = new FenvaRa.Windows.Dialog.InputTextDialog())
                return dialog.ShowDialog(prompt, title, defaultResponse, ImeMode.NoControl) == DialogResult.OK ? dialog.Result : "";
        }
    }

    public static class Strings
    {
        public static string StrConv(string str, VbStrConv conversion)
        {
            return MinoLia.StringFExt.StrConv(str, (MinoLia.VbStrConv)(int)conversion);
        }
    }
}
