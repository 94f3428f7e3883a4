/*
 * Asks the user to pick an Excel file with an open-file dialog and returns the chosen path, or an
 * empty string when the dialog is not confirmed with OK.
 */
using System.Windows.Forms;

namespace SiteSurveyReportMaker
{
    /// <summary>
    /// 共通関数
    /// </summary>
    public static class CCommonFnc
    {
        /// <summary>
        /// Excelファイルを選択する（キャンセル時は ""）
        /// </summary>
        /// <param name="sTitle">ダイアログのタイトル</param>
        public static string GetFileName(string sTitle)
        {
            // The filter lists only .xlsx and .xls files, and the using block disposes the dialog
            // once the result is read.
            using (OpenFileDialog pDlg = new OpenFileDialog { Title = sTitle, Filter = "Excelファイル(*.xlsx;*.xls)|*.xlsx;*.xls" })
                return pDlg.ShowDialog() == DialogResult.OK ? pDlg.FileName : "";
        }
    }
}
