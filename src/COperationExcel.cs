/*
 * Moves tabular data between Excel workbooks and DataTables by driving an Excel application over
 * COM. ImportExcel opens a workbook and has GetSheetContent flatten a sheet into pipe-separated
 * lines joined by CRLF. It then turns one line into column names, taken either from the sheet's
 * own headings or from the Lands and Persons table layouts, and turns the lines after it into
 * rows. ExportExcel writes a table into a new workbook with a single range assignment and saves it
 * to a path the user picks. Both report progress on the shared SysAD.Info.ProgressPanel, and both
 * release the Excel objects held in their locals in a finally block before forcing a garbage
 * collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static SiteSurveyReportMaker.SysAD;
using MinoLia;
using SiteSurveyReportMaker.Pages.Files;

namespace SiteSurveyReportMaker
{
    public class COperationExcel
    {
        public COperationExcel()
        {

        }

        public DataTable ImportExcel(string sPath, bool bCheck, int nRow, string sType)
        {
            dynamic excelApp = null;
            dynamic wkbk = null;
            dynamic objBook = null;
            dynamic sheets = null;
            try
            {
                excelApp = CreateObject("Excel.Application");
                wkbk = excelApp.Workbooks;
                objBook = wkbk.Open(sPath);
                sheets = objBook.Sheets;
                DataTable pExcelTable = new System.Data.DataTable() { TableName = "Excel" };
                int count = 1;
                // A sheet is processed only while the table still has no rows, so reading stops
                // after the first sheet that yields a data row. A sheet that yields only a header
                // lets the next sheet add its columns too.
                foreach (var sheet in (IEnumerable)sheets)
                {
                    if (pExcelTable.Rows.Count == 0)
                    {
                        string strData = GetSheetContent(sheet);
                        // An empty string comes back both for a sheet with no non-blank lines and
                        // for one wider than 255 columns; either way the sheet is skipped.
                        if (strData.Length > 0)
                        {
                            // Line breaks inside cells were turned into bare LF, so CRLF marks
                            // only row ends. The trailing CRLF leaves a final empty element, which
                            // the data branch drops because it splits into a single field.
                            string[] strRows = strData.Split(new[] { "\r\n" }, StringSplitOptions.None);
                            PanelImport pPanel = SysAD.Info.ProgressPanel;
                            pPanel.Clear();
                            // Resets the panel range, which GetSheetContent had sized by sheet
                            // rows, to the number of kept lines.
                            pPanel.SetValue("Excelデータを読み込み中です。", 0, strRows.Length);
                            foreach (string row in strRows)
                            {
                                // count is the 1-based number of the line being handled. This
                                // branch only sizes the generic columns and moves count past 1, so
                                // the same line falls through to the data branch below.
                                if (bCheck && nRow == 0 && count == 1)
                                {
                                    int nCol = 1;
                                    foreach (string col in row.Split('|'))
                                    {
                                        pExcelTable.Columns.Add(new DataColumn("フィールド" + nCol));
                                        nCol += 1;
                                    }
                                    count += 1;
                                }

                                if (bCheck && nRow > count)
                                {
                                    count += 1;
                                }
                                else
                                {
                                    // count 1 (no skipping) or count equal to nRow marks the
                                    // header line; each header case below advances count.
                                    if (count == 1 || count == nRow)
                                    {
                                        switch (sType)
                                        {
                                            // Each heading text becomes a column name, and
                                            // repeated headings are renamed by CheckColumnNo.
                                            case "自由":
                                                foreach (string col in row.Split('|'))
                                                {
                                                    CheckColumnNo(pExcelTable, col);
                                                }
                                                count += 1;
                                                break;
                                            // Heading texts are ignored here. Columns come from
                                            // the Lands and then the Persons layouts, so data
                                            // fields are matched purely by position against that
                                            // column order.
                                            case "固定":
                                                foreach (DataColumn col in SysAD.Document.Lands.Table.Columns)
                                                {
                                                    switch (col.ColumnName)
                                                    {
                                                        case "ID":
                                                            break;
                                                        // Remarks is imported under the name 備考.
                                                        case "Remarks":
                                                            CheckColumn(pExcelTable, "備考");
                                                            break;
                                                        default:
                                                            CheckColumn(pExcelTable, col.ColumnName);
                                                            break;
                                                    }
                                                }
                                                foreach (DataColumn col in SysAD.Document.Persons.Table.Columns)
                                                {
                                                    switch (col.ColumnName)
                                                    {
                                                        // These three Persons columns all map to 備考, which
                                                        // CheckColumn adds only if Lands did not already
                                                        // supply it.
                                                        case "ID":
                                                        case "権利者ID":
                                                        case "ComboView":
                                                            CheckColumn(pExcelTable, "備考");
                                                            break;
                                                        default:
                                                            CheckColumn(pExcelTable, col.ColumnName);
                                                            break;
                                                    }

                                                }
                                                // ID and 権利者ID are appended last, the same positions
                                                // ExportExcel writes them in.
                                                CheckColumn(pExcelTable, "ID", "権利者ID");
                                                count += 1;
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        // Fields are placed by position. Fields beyond the column
                                        // count are dropped, and missing trailing fields stay
                                        // null.
                                        DataRow pRow = pExcelTable.NewRow();
                                        string[] strData2 = row.Split('|');
                                        int n = 0;
                                        // A line that splits into a single field, such as the
                                        // trailing empty line or a row from a one-column sheet, is
                                        // not added.
                                        if (strData2.Length > 1)
                                        {
                                            foreach (string val in strData2)
                                            {
                                                if (pExcelTable.Columns.Count - 1 >= n)
                                                {
                                                    pRow[n] = val;
                                                    n += 1;
                                                }
                                            }
                                            pExcelTable.Rows.Add(pRow);
                                        }
                                    }
                                }
                                pPanel.Increment(1);
                            }
                            MsgBox.Show("読込が終了しました。", "");
                            pPanel.Clear();
                        }
                    }
                }

                return pExcelTable;
            }
            finally
            {
                // Quit runs before the references are released. Cleanup runs whether reading
                // succeeded or threw.
                if (excelApp != null) excelApp.Quit();
                if (sheets != null && Marshal.IsComObject(sheets)) Marshal.ReleaseComObject(sheets);
                if (objBook != null && Marshal.IsComObject(objBook)) Marshal.ReleaseComObject(objBook);
                if (wkbk != null && Marshal.IsComObject(wkbk)) Marshal.ReleaseComObject(wkbk);
                if (excelApp != null && Marshal.IsComObject(excelApp)) Marshal.ReleaseComObject(excelApp);
                sheets = null;
                objBook = null;
                wkbk = null;
                excelApp = null;
                GC.Collect();
            }
        }

        /// <summary>
        /// Adds sColName, renaming it by recursion on a collision: if the name exists and ends in a
        /// digit x, x+1 is appended, otherwise 2 is appended. Example: with 備考 taken, a second 備考
        /// becomes 備考2; a third finds 備考2 taken, sees the digit 2 and becomes 備考23.
        /// </summary>
        private void CheckColumnNo(DataTable pTBL, string sColName)
        {
            if (pTBL.Columns.Contains(sColName))
            {
                string n = sColName.Substring(sColName.Length - 1, 1);
                int x;
                if (int.TryParse(n, out x))
                    CheckColumnNo(pTBL, string.Format($"{sColName}{x + 1}"));
                else
                    CheckColumnNo(pTBL, string.Format($"{sColName}2"));
            }
            else
                pTBL.Columns.Add(new DataColumn(sColName));
        }

        /// <summary>
        /// Adds only the names that are not already columns, so calling it again with the same
        /// names changes nothing.
        /// </summary>
        private void CheckColumn(DataTable pTBL, params string[] sColNames)
        {
            foreach (string sCol in sColNames)
            {
                if (!pTBL.Columns.Contains(sCol))
                    pTBL.Columns.Add(new DataColumn(sCol));
            }
        }

        /// <summary>
        /// Lets the user pick a file, then writes pTBL to Sheet1 of a new workbook with headings in
        /// row 1 and one row per DataRow below, moving ID and 権利者ID to the last two columns.
        /// Cancelling the dialog does nothing. Errors are shown in a message box rather than
        /// thrown, and the method returns null on every path.
        /// </summary>
        public DataTable ExportExcel(DataTable pTBL, bool bRead)
        {
            SaveFileDialog pDlg = new SaveFileDialog
            {
                AddExtension = true,
                DefaultExt = ".xlsx",
                CheckPathExists = true,
                Filter = "すべてのファイル(*.*)|*.*",
                FileName = "固定フォーム.xlsx",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory)
            };
            if (pDlg.ShowDialog() == DialogResult.OK)
            {
                object oMissing = Type.Missing;
                object oExcel = null;
                object oBooks = null;
                object oBook = null;
                object oSheets = null;
                object oSheet = null;
                object oRange = null;
                try
                {
                    PanelImport pPanel = SysAD.Info.ProgressPanel;
                    pPanel.Clear();
                    pPanel.SetValue("Excelデータを出力中です。", 0, pTBL.Rows.Count);
                    string strPath = pDlg.FileName;

                    // Excelオブジェクトを作成する
                    oExcel = CreateObject("Excel.Application");
                    // ExcelのWorkbooksオブジェクトを取得する
                    oBooks = oExcel.GetType().InvokeMember("Workbooks", System.Reflection.BindingFlags.GetProperty, null, oExcel, null);
                    // 新しいブックを追加
                    oBook = oBooks.GetType().InvokeMember("Add", System.Reflection.BindingFlags.InvokeMethod, null, oBooks, null);
                    // シートを取得
                    oSheets = oBook.GetType().InvokeMember("Worksheets", System.Reflection.BindingFlags.GetProperty, null, oBook, null);
                    // The sheet is looked up by the name Sheet1, so the new workbook must contain
                    // a sheet with that name.
                    oSheet = oSheets.GetType().InvokeMember("Item", System.Reflection.BindingFlags.GetProperty, null, oSheets, new object[] { "Sheet1" });

                    int count = 1;
                    int nCol = 0;
                    // The grid is built in full before Excel is touched, so it goes over in one
                    // Value assignment instead of one COM call per cell. Row 0 holds the headings,
                    // hence Rows.Count + 1.
                    object[,] objData = new object[pTBL.Rows.Count + 1, pTBL.Columns.Count];
                    // Other columns fill positions from 0 in table order. When both ID and 権利者ID
                    // are present they take the last two slots and the rest fill 0 to Count-3; for
                    // example, columns A, ID, B, 権利者ID are written as A, B, ID, 権利者ID.
                    foreach (DataColumn col in pTBL.Columns)
                    {
                        switch (col.ColumnName)
                        {
                            case "ID":
                                objData[0, pTBL.Columns.Count - 2] = col.ColumnName;
                                break;
                            case "権利者ID":
                                objData[0, pTBL.Columns.Count - 1] = col.ColumnName;
                                break;
                            default:
                                objData[0, nCol] = col.ColumnName;
                                nCol += 1;
                                break;
                        }
                    }
                    nCol = 0;
                    foreach (DataRow row in pTBL.Rows)
                    {
                        foreach (DataColumn col in pTBL.Columns)
                        {
                            switch (col.ColumnName)
                            {
                                case "ID":
                                    objData[count, pTBL.Columns.Count - 2] = row[col.ColumnName].ToString();
                                    break;
                                case "権利者ID":
                                    objData[count, pTBL.Columns.Count - 1] = row[col.ColumnName].ToString();
                                    break;
                                default:
                                    // ToString turns DBNull into an empty string, so every value
                                    // is passed to Excel as a string.
                                    objData[count, nCol] = row[col.ColumnName].ToString();
                                    nCol += 1;
                                    break;
                            }
                        }
                        count += 1;
                        nCol = 0;
                        pPanel.Increment(1);
                    }
                    // The range runs from A1 to the cell at row Rows.Count+1, column
                    // Columns.Count, matching objData's bounds; for example, 10 rows and 5 columns
                    // give R11C5 to ConvertFormula.
                    oRange = oSheet.GetType().InvokeMember("Range", System.Reflection.BindingFlags.GetProperty, null, oSheet, new object[] { "A1:" + ConvertFormula(oExcel, pTBL.Rows.Count + 1, pTBL.Columns.Count), System.Reflection.Missing.Value });
                    oRange.GetType().InvokeMember("Value", System.Reflection.BindingFlags.SetProperty, null, oRange, new object[] { objData });
                    // Turns off Excel prompts so that SaveAs to an existing path does not stop for
                    // confirmation.
                    oExcel.GetType().InvokeMember("DisplayAlerts", System.Reflection.BindingFlags.SetProperty, null, oExcel, new object[] { false });
                    oBook.GetType().InvokeMember("SaveAs", System.Reflection.BindingFlags.InvokeMethod, null, oBook, new object[] { strPath, 51, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing });
                    // BOOKを閉じる
                    oBook.GetType().InvokeMember("Close", System.Reflection.BindingFlags.InvokeMethod, null, oBook, null);
                    // Excelを終了
                    oExcel.GetType().InvokeMember("Quit", System.Reflection.BindingFlags.InvokeMethod, null, oExcel, null);
                    // Opening the saved file with its associated program serves as confirmation;
                    // if that throws, the saved path is shown instead.
                    try { System.Diagnostics.Process.Start(strPath); } catch (Exception) { MsgBox.Show(strPath + " に保存しました。", ""); } // 開くプログラムが無いとき
                    pPanel.Clear();
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }
                finally
                {
                    // Runs after both success and failure. Objects that were never obtained are
                    // still null and are skipped.
                    if (oExcel != null && Marshal.IsComObject(oExcel)) { Marshal.FinalReleaseComObject(oExcel); }
                    if (oBooks != null && Marshal.IsComObject(oBooks)) { Marshal.FinalReleaseComObject(oBooks); }
                    if (oBook != null && Marshal.IsComObject(oBook)) { Marshal.FinalReleaseComObject(oBook); }
                    if (oSheets != null && Marshal.IsComObject(oSheets)) { Marshal.FinalReleaseComObject(oSheets); }
                    if (oSheet != null && Marshal.IsComObject(oSheet)) { Marshal.FinalReleaseComObject(oSheet); }
                    if (oRange != null && Marshal.IsComObject(oRange)) { Marshal.FinalReleaseComObject(oRange); }
                    oExcel = null;
                    oBooks = null;
                    oBook = null;
                    oSheets = null;
                    oSheet = null;
                    oRange = null;
                    GC.Collect();
                }
            }
            return null;
        }

        /// <summary>
        /// COMオブジェクトを作成します。
        /// </summary>
        /// <param name="progID">コンポーネントのProgID</param>
        /// <param name="serverName">サーバの名前</param>
        /// <returns>COMオブジェクト</returns>
        private object CreateObject(string progID, string serverName)
        {
            Type comObjType;
            // A null or empty serverName looks up the ProgID locally. Otherwise the lookup targets
            // that server and throws if the ProgID cannot be resolved.
            if ((serverName == null) || (serverName.Length == 0))
                // progIDからType情報を取得する
                comObjType = Type.GetTypeFromProgID(progID);
            else
                comObjType = Type.GetTypeFromProgID(progID, serverName, true);
            // COMオブジェクトを作成する
            return Activator.CreateInstance(comObjType);
        }

        /// <summary>
        /// COMオブジェクトを作成します。
        /// </summary>
        /// <param name="progID">コンポーネントのProgID</param>
        /// <returns>COMオブジェクト</returns>
        private object CreateObject(string progID)
        {
            return new Excel.Application(); // Excel の代わり（stubs/Excel）
        }

        /// <summary>
        /// 行列番号からA1・・・形式の文字列に変換します。
        /// </summary>
        /// <param name="excelApp">Excelアプリケーションのオブジェクト</param>
        /// <param name="nRow">行数</param>
        /// <param name="nCol">列数</param>
        /// <returns>A1形式の列名含む文字列</returns>
        private string ConvertFormula(object excelApp, int nRow, int nCol)
        {
            // R1C1形式の位置
            string strResultCol = string.Format("R{0}C{1}", nRow, nCol);
            // 変換式
            return (string)((dynamic)excelApp).ConvertFormula(strResultCol, -4150, 1);
        }

        /// <summary>
        /// Normalises a number string. Text that decimal.TryParse accepts comes back in decimal's
        /// own format, so " 12.50 " gives "12.50"; anything else, including empty text, gives an
        /// empty string.
        /// </summary>
        private string SetValue(string sVal)
        {
            if (decimal.TryParse(sVal, out decimal x))
            {
                return x.ToString();
            }
            else
                return "";
        }

        /// <summary>
        /// Adds to outputTBL a column mirroring pCol. The column named mColName becomes a Guid
        /// column named oColName if that name is not yet present; otherwise a same-named column is
        /// added for string, bool, integer or decimal types, with Int64 narrowed to int and any
        /// other type skipped.
        /// </summary>
        public void SetDataColumn(DataColumn pCol, DataTable outputTBL, string mColName, string oColName)
        {
            if (pCol.ColumnName == mColName && !outputTBL.Columns.Contains(oColName))
                outputTBL.Columns.Add(new DataColumn(oColName, typeof(System.Guid)));
            else
            {
                switch (pCol.DataType.ToString())
                {
                    case "System.String":
                        outputTBL.Columns.Add(new DataColumn(pCol.ColumnName, typeof(string)));
                        break;
                    case "System.Boolean":
                        outputTBL.Columns.Add(new DataColumn(pCol.ColumnName, typeof(bool)));
                        break;
                    case "System.Int32":
                    case "System.Int64":
                        outputTBL.Columns.Add(new DataColumn(pCol.ColumnName, typeof(int)));
                        break;
                    case "System.Decimal":
                        outputTBL.Columns.Add(new DataColumn(pCol.ColumnName, typeof(decimal)));
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Flattens the block from A1 to the last used cell into lines of pipe-separated display
        /// texts, dropping lines whose cells are all empty. A '|' inside a cell cannot be told
        /// apart from a separator when ImportExcel splits the lines.
        /// </summary>
        private string GetSheetContent(object sheet)
        {
            string strTemp = "";

            object[] args = null;
            object cells = sheet.GetType().InvokeMember("Cells", System.Reflection.BindingFlags.GetProperty, null, sheet, null);
            args = new object[2];
            // xlCellTypeLastCell
            args[0] = 11;
            args[1] = Type.Missing;
            object last = cells.GetType().InvokeMember("SpecialCells", System.Reflection.BindingFlags.InvokeMethod, null, cells, args);
            int rows = (int)last.GetType().InvokeMember("Row", System.Reflection.BindingFlags.GetProperty, null, last, null);
            int cols = (int)last.GetType().InvokeMember("Column", System.Reflection.BindingFlags.GetProperty, null, last, null);
            PanelImport pPanel = SysAD.Info.ProgressPanel;
            pPanel.Clear();
            pPanel.SetValue("Excelデータを読み込み中です。", 0, rows);
            // Over 255 columns, the sheet yields empty text, which ImportExcel treats as a sheet
            // without data.
            if (cols > 255)
            {
                MsgBox.Show("列数が255を超えています。不要な列がないか確認してください。", "");
                pPanel.Clear();
                return "";
            }
            else
            {
                for (int n = 1; n <= rows; n++)
                {
                    string strLine = "";
                    for (int m = 1; m <= cols; m++)
                    {
                        args = new object[2];
                        args[0] = n;
                        args[1] = m;
                        // Each cell is fetched with its own COM call, so reading costs rows × cols
                        // round trips.
                        object cell = cells.GetType().InvokeMember("Item", System.Reflection.BindingFlags.GetProperty, null, cells, args);
                        if (m > 1)
                            strLine += "|";
                        // Text is the cell's displayed, formatted string rather than its raw
                        // value; turning CRLF into LF keeps CRLF free to mark row ends.
                        object txt = cell.GetType().InvokeMember("Text", System.Reflection.BindingFlags.GetProperty, null, cell, null);
                        strLine += txt.ToString().Replace("\r\n", "\n");
                    }
                    // Removing the separators leaves nothing only when every cell is blank. Such
                    // lines are omitted, so the nRow used by ImportExcel counts kept lines, not
                    // sheet rows.
                    if (strLine.Replace("|", "") != "")
                        strTemp = strTemp + strLine + "\r\n";
                    pPanel.Increment(1);
                }
                pPanel.Clear();
            }
            return strTemp;
        }
    }
}
