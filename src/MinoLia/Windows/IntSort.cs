/*
 * Compares values by their integer value, so "9" sorts before "10", unlike a plain string
 * comparison.
 */
using System.Collections.Generic;

namespace MinoLia.Windows
{
    /// <summary>
    /// 文字列を整数として比べる並び替え
    /// </summary>
    public class IntSort : IComparer<object>
    {
        public int Compare(object x, object y)
        {
            // Null or unparsable values count as 0.
            int.TryParse(x?.ToString(), out int a);
            int.TryParse(y?.ToString(), out int b);
            return a.CompareTo(b);
        }
    }
}
