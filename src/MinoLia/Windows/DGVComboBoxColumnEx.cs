/*
 * Combo box column whose list of choices is read and written as one comma-separated string.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace MinoLia.Windows
{
    /// <summary>
    /// 選択肢をカンマ区切りの文字列で持つ、入力もできるコンボボックス列
    /// </summary>
    public class DGVComboBoxColumnEx : DataGridViewComboBoxColumn
    {
        /// <summary>選択肢（カンマ区切り）</summary>
        public string ComboStringItems
        {
            get { return string.Join(",", Items.Cast<object>()); }
            set
            {
                Items.Clear();
                // Empty entries are dropped, so "A,,B" gives two items; a null value just clears
                // the list.
                if (value != null) Items.AddRange(value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            }
        }
    }
}
