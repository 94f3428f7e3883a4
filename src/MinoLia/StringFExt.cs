/*
 * Converts text one character at a time by code-point arithmetic. Wide turns ASCII printable
 * characters and space into fullwidth forms, and Narrow does the reverse. Hiragana shifts katakana
 * to hiragana, and any other mode copies the text unchanged. Wide then makes a second pass that
 * rewrites runs of halfwidth katakana.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace MinoLia
{
    /// <summary>
    /// 文字列の変換（VB の StrConv 相当）
    /// </summary>
    public static class StringFExt
    {
        public static string StrConv(string s, VbStrConv conv)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                switch (conv)
                {
                    case VbStrConv.Wide:
                        //半角英数記号・空白を全角に
                        sb.Append(c == ' ' ? '　' : c >= '!' && c <= '~' ? (char)(c + 0xFEE0) : c);
                        break;
                    case VbStrConv.Narrow:
                        //全角英数記号・空白を半角に
                        sb.Append(c == '　' ? ' ' : c >= '！' && c <= '～' ? (char)(c - 0xFEE0) : c);
                        break;
                    case VbStrConv.Hiragana:
                        //カタカナをひらがなに
                        sb.Append(c >= 'ァ' && c <= 'ヶ' ? (char)(c - 0x60) : c);
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }
            if (conv == VbStrConv.Wide)
                //半角カタカナ（濁点・半濁点を含む）を全角に
                return Regex.Replace(sb.ToString(), "[\uFF61-\uFF9F]+", m => m.Value.Normalize(NormalizationForm.FormKC));
            return sb.ToString();
        }
    }
}
