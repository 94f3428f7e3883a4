/*
 * Extension methods that pass a string through the Shift_JIS code page and back to a .NET string,
 * so the result keeps only what Shift_JIS can represent.
 */
using System;
using System.Text;

namespace SiteSurveyReportMaker
{
    public static class CodeConv
    {
        //ShiftJISのStringをUnicodeに変更
        public static string ToUniCode(this string shiftjisStrings)
        {
            System.Text.Encoding shiftJis = System.Text.Encoding.GetEncoding("shift_jis");
            byte[] shiftjisbytes = shiftJis.GetBytes(shiftjisStrings);
            System.Text.Encoding utf16 = System.Text.Encoding.Unicode;
            // The Shift_JIS bytes are converted to UTF-16 bytes and then decoded, so a character
            // Shift_JIS cannot encode comes back as the encoding's replacement fallback instead of
            // the original character.
            byte[] utf16bytes = System.Text.Encoding.Convert(shiftJis, utf16, shiftjisbytes);
            char[] buf = new char[utf16.GetCharCount(utf16bytes, 0, utf16bytes.Length)];
            utf16.GetChars(utf16bytes, 0, utf16bytes.Length, buf, 0);
            return new string(buf);
        }
        //UnicodeのStringをShiftJISに変更
        public static string ToShiftJis(this string unicodeStrings)
        {
            System.Text.Encoding utf16 = System.Text.Encoding.Unicode;
            byte[] utf16bytes = utf16.GetBytes(unicodeStrings);
            System.Text.Encoding shiftJis = System.Text.Encoding.GetEncoding("shift_jis");
            // The string returned is still an ordinary UTF-16 .NET string; only characters lost in
            // the Shift_JIS step differ from the input.
            byte[] shiftjisbytes = System.Text.Encoding.Convert(utf16, shiftJis, utf16bytes);
            char[] buf = new char[shiftJis.GetCharCount(shiftjisbytes, 0, shiftjisbytes.Length)];
            shiftJis.GetChars(shiftjisbytes, 0, shiftjisbytes.Length, buf, 0);
            return new string(buf);
        }
    }
}
