/*
 * Adds a DateTime extension that writes the date as era name, year of era, month and day.
 */
using System;
using System.Globalization;

namespace MinoLia
{
    /// <summary>
    /// 日付の拡張メソッド
    /// </summary>
    public static class DateTimeExtension
    {
        /// <summary>和暦の日付文字列（例：令和6年4月1日）</summary>
        public static string GetWarekiDateTime(this DateTime date)
        {
            CultureInfo ci = new CultureInfo("ja-JP");
            // With JapaneseCalendar set, gg gives the era name and y counts years within that era.
            ci.DateTimeFormat.Calendar = new JapaneseCalendar();
            return date.ToString("ggy年M月d日", ci);
        }
    }
}
