/*
 * Fills an Excel template workbook with report data through a base class: ReportToExcel opens the
 * template, keeps the application, workbook, sheet and cell objects in public fields, and calls
 * the virtual OutPutToExcel hook, which derived classes override. Work that needs those objects,
 * such as SaveAndOpen and ExcelDrowBorder, must run inside the hook, before ReportToExcel's
 * finally block releases them. The other helpers format values for cells and prepare DataTables
 * for numeric sorting by adding helper columns, which DeleteSortColumn removes afterwards.
 */
namespace SiteSurveyReportMaker
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.InteropServices;
    using MinoLia;
    using SiteSurveyReportMaker.TargetObject;
    using static SiteSurveyReportMaker.SysAD;

    public class CDataToExcel
    {
        /// <summary>
        /// Stores the template path that MinoLia.ADSystem.GetExePath gives for the file name;
        /// ReportToExcel checks that this path exists before opening it.
        /// </summary>
        public CDataToExcel(string sFileName)
        {
            // excelデータ取得
            mvarPath = MinoLia.ADSystem.GetExePath(sFileName);
        }

        /// <summary>
        /// Land record read by GetBoolResult; it must be assigned before that method runs.
        /// </summary>
        public CLand mvarLand;
        public string mvarPath = "";
        /// <summary>
        /// COM object chain from application down to cells; these fields are filled only by
        /// ReportToExcel and stay usable only while OutPutToExcel runs.
        /// </summary>
        public dynamic excelApp = null;
        public dynamic excelBooks = null;
        public dynamic excelBook = null;
        public dynamic excelSheets = null;
        public dynamic excelSheet = null;
        public dynamic excelCell = null;

        public void ReportToExcel()
        {
            try
            {

                if (File.Exists(mvarPath))
                {
                    // Each object is taken from the one before it, so Excel must be created first
                    // and the template opened before Sheets is read; Sheets[1] is the first
                    // worksheet, because COM collections count from 1.
                    excelApp = CreateObject("Excel.Application");
                    excelBooks = excelApp.Workbooks;
                    excelBook = excelBooks.Open(mvarPath);
                    excelSheets = excelBook.Sheets;
                    excelSheet = excelSheets[1];
                    excelCell = excelSheet.Cells;

                    //OutPutToExcel
                    this.OutPutToExcel();
                }
                else
                {
                    // Shown when the template file does not exist at mvarPath; no Excel objects
                    // are created on this path.
                    MsgBox.Show("様式が見つかりません。", "");
                }
            }
            catch (Exception ex)
            {
                MsgBox.Show(ex, "");
            }
            finally
            {
                // Releases run innermost object first, from cells up to the application, and they
                // run after success or after an exception.
                this._releaseObject(this.excelCell);
                this._releaseObject(this.excelSheet);
                this._releaseObject(this.excelSheets);
                this._releaseObject(this.excelBooks);
                this._releaseObject(this.excelApp);
            }
        }


        /// <summary>
        /// Hook for derived classes to write cells through excelCell or excelSheet; the base
        /// version writes nothing.
        /// </summary>
        public virtual void OutPutToExcel()
        {
        }


        /// <summary>
        /// 数値を小数点で切る処理
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public List<string> SetArea(double d)
        {
            // Splits the number's string form at the decimal point, so 123.456 gives ["123","45"]
            // and 250 gives ["250"]. A zero integer part is dropped: 0.5 gives only ["5"].
            if (d.ToString().IndexOf('.') > 0)
            {
                string[] sPoint = d.ToString().Split('.');
                List<string> sArea = new List<string>();

                if (double.TryParse(sPoint[0], out double dArea))
                {
                    if (dArea != 0)
                    {
                        sArea.Add(dArea.ToString());
                    }
                }

                if (double.TryParse(sPoint[1], out double dSeikei))
                {
                    if (dSeikei > 0)
                    {
                        //小数部は2桁まで表示させる。
                        if (dSeikei.ToString().Length > 1)
                        {
                            sArea.Add(sPoint[1].Substring(0, 2));
                        }
                        else
                        {
                            sArea.Add(sPoint[1]);
                        }

                    }
                }

                return sArea;
            }
            else
            {
                List<string> sAreaOnly = new List<string>();
                // Whole numbers are added only when positive, so 0 returns an empty list.
                if (double.TryParse(d.ToString(), out double dAreaOnly))
                {
                    if (dAreaOnly > 0)
                    {
                        sAreaOnly.Add(dAreaOnly.ToString());
                    }
                }

                return sAreaOnly;
            }
        }

        /// <summary>
        /// 地番を「道」「水」の文字までで切る処理
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public string Get地番(string s)
        {
            // Returns the text up to and including the first 道, else up to the first 水, so "12道路"
            // gives "12道". 道 is checked first, so it wins when both characters appear.
            if (s.Contains("道"))
            {
                return Mid(s, 1, s.IndexOf("道") + 1);
            }
            else if (s.Contains("水"))
            {
                return Mid(s, 1, s.IndexOf("水") + 1);
            }
            else
            {
                return s;
            }


        }

        /// <summary>
        /// 指定した属性のいずれかがtrueなら〇を返す。
        /// </summary>
        /// <param name="Names"></param>
        /// <returns></returns>
        public string GetBoolResult(params string[] Names)
        {
            // Every name is checked and no loop exits early; one true attribute is enough to
            // return 〇, and no names returns "".
            bool b = false;
            foreach (string n in Names)
            {
                if (mvarLand.Land.GetAttributeHelper<bool>(n, false))
                {
                    b = true;
                }
            }
            if (b)
            {
                return "〇";
            }
            else
            {
                return "";
            }
        }

        public double GetTolerance(CLand _land, double F)
        {
            // Picks coefficients by the 精度区分 attribute; each formula is (a + b·F^0.25)·√F. For 甲1
            // with F = 100: 100^0.25 ≈ 3.1623, so (0.025 + 0.0094868)·10 ≈ 0.345. Any other value,
            // or a missing attribute, gives 0.
            switch (_land.Land.GetAttributeHelper<string>("精度区分", null))
            {
                case "甲1":
                    return (0.025 + 0.003 * Math.Pow(F, 0.25)) * Math.Sqrt(F);

                case "甲2":
                    return (0.050 + 0.010 * Math.Pow(F, 0.25)) * Math.Sqrt(F);

                case "甲3":
                    return (0.100 + 0.020 * Math.Pow(F, 0.25)) * Math.Sqrt(F);

                case "乙1":
                    return (0.100 + 0.040 * Math.Pow(F, 0.25)) * Math.Sqrt(F);

                case "乙2":
                    return (0.250 + 0.070 * Math.Pow(F, 0.25)) * Math.Sqrt(F);

                case "乙3":
                    return (0.500 + 0.140 * Math.Pow(F, 0.25)) * Math.Sqrt(F);

                default:
                    return 0;
            }
        }

        /// <summary>
        /// 文字列をGUIDに変換する
        /// </summary>
        /// <param name="sGuid"></param>
        /// <returns></returns>
        public Guid? GetGuid(string sGuid)
        {
            // Returns null instead of throwing when the text is not a valid GUID.
            if (Guid.TryParse(sGuid, out Guid g))
            {
                return g;
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// 数値に変換する
        /// </summary>
        /// <param name="sVal"></param>
        /// <returns></returns>
        public int CnvValue(string sVal)
        {
            // Non-numeric, empty or null input becomes 0, which the sort columns below depend on.
            if (int.TryParse(sVal, out int v))
            {
                return v;
            }
            else
            {
                return 0;
            }
        }



        // 日付を和暦で入れる
        public void SetDateTime(dynamic mvarCell, int rowno, int colno, bool b改行 = true)
        {
            // 和暦日付
            if (DateTime.Now.Year >= 2019)
            {
                // From the switch date in the code onward, the era name is taken from the document
                // information; before it, 平成 is written. b改行 chooses a layout with line breaks
                // between year and month, or a single line.
                if (DateTime.Now >= new DateTime(2019, 5, 1))
                {
                    if (b改行)
                        mvarCell[rowno, colno] = SysAD.Info.Document.Information.年号 + "　　 年\r\n\r\n月　　 日";
                    else
                        mvarCell[rowno, colno] = SysAD.Info.Document.Information.年号 + "　　 年　　　月　　 日";
                }
                else
                {
                    if (b改行)
                        mvarCell[rowno, colno] = "平成　　 年\r\n\r\n月　　 日";
                    else
                        mvarCell[rowno, colno] = "平成　　 年　　 月　　 日";
                }
            }
            else
            {
                if (b改行)
                    mvarCell[rowno, colno] = "平成　　 年\r\n\r\n月　　 日";
                else
                    mvarCell[rowno, colno] = "平成　　 年　　 月　　 日";
            }
        }

        //Excelオブジェクトを作成する
        public object CreateObject(string progID)
        {
            // The progID argument is not used; an Excel.Application is always constructed
            // directly.
            return new Excel.Application(); // Excel の代わり（stubs/Excel）
        }

        private object CreateObject(string progID, string serverName)
        {
            Type targetType;
            // A null or empty server name resolves the ProgID locally; otherwise it is resolved on
            // the named server, and the true argument makes a failed lookup throw.
            if (serverName == null || serverName.Length == 0)
                targetType = Type.GetTypeFromProgID(progID);
            else
                targetType = Type.GetTypeFromProgID(progID, serverName, true);
            return Activator.CreateInstance(targetType);
        }

        /// <summary>
        /// 罫線の太さ
        /// </summary>
        public enum BorderWeight
        {
            /// <summary>
            /// 極細線
            /// </summary>
            Hairine = 1,

            /// <summary>
            /// 細線
            /// </summary>
            Thin = 2,
        }

        /// <summary>
        /// Excel罫線を引く
        /// </summary>
        public void ExcelDrowBorder(string _cell, BorderWeight _borderweight)
        {
            //罫線を作成
            dynamic excelCellLine = excelSheet.Range[_cell];
            // Uses border index 9 of the range at the given address, with line style 1
            // (continuous, as the existing comment says) and the weight from the enum. It needs
            // excelSheet, so it only works inside OutPutToExcel.
            dynamic excelLine = excelCellLine.Borders(9);
            excelLine.LineStyle = 1;//連続線
            excelLine.Weight = _borderweight;
            // The temporary range and border objects are released right away so no COM references
            // are left behind.
            this._releaseObject(excelLine);
            this._releaseObject(excelCellLine);
        }

        public void _releaseObject(object obj)
        {
            try
            {
                // Only runtime-callable wrappers are released, and FinalReleaseComObject drops
                // every reference count at once. Failures are written to the console and never
                // rethrown.
                if (Marshal.IsComObject(obj)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(obj);
                obj = null;
            }
            catch (Exception ex)
            {
                obj = null;
                Console.WriteLine("オブジェクトを解放できない" + ex.ToString());
            }
            finally
            {
                // Forces a collection on every call, so the freed wrappers are collected now.
                GC.Collect();
            }
        }

        public void SaveAndOpen(string sFileName)
        {
            // Saves into an Output folder under the document directory, creating it if needed.
            DirectoryInfo pDir = FileSystem.CreateDirectory(SysAD.Info.DocumentDirectory.AbsolutePath, "Output");
            string newpath = Path.Combine(pDir.FullName, sFileName);
            //保存＆出力
            this.excelApp.DisplayAlerts = false;
            this.excelBook.SaveAs(newpath);
            this.excelApp.DisplayAlerts = true;

            this.excelBook.Close();
            // Opens the saved file with its associated program; if that fails, the user is only
            // told where the file was saved.
            try { Process.Start(newpath); } catch (Exception) { MsgBox.Show(newpath + " に保存しました。", ""); } // 開くプログラムが無いとき
        }

        /// <summary>
        /// Adds the decimal columns 整1, 整2, S本番 and S枝番 if missing, so calling it twice is
        /// harmless. The table must already have 整理番号 and 地番 columns.
        /// </summary>
        public void AddSortColumn(DataTable pTBL)
        {

            //ソート追加
            if (!pTBL.Columns.Contains("整1"))
            {
                pTBL.Columns.Add("整1", typeof(decimal));
            }
            if (!pTBL.Columns.Contains("整2"))
            {
                pTBL.Columns.Add("整2", typeof(decimal));
            }

            if (!pTBL.Columns.Contains("S本番"))
            {
                pTBL.Columns.Add("S本番", typeof(decimal));
            }

            if (!pTBL.Columns.Contains("S枝番"))
            {
                pTBL.Columns.Add("S枝番", typeof(decimal));
            }

            foreach (DataRow row in pTBL.Rows)
            {
                //整理番号を数値に分けてソート列に入れる
                if (row["整理番号"] != null &&
                    row["整理番号"].ToString() != "" &&
                    row["整理番号"].ToString() != "0")
                {
                    // "3-12" gives 整1 = 3 and 整2 = 12, and "7" gives 7 and 0. Only the first two
                    // hyphen parts are used, and parts that are not numbers become 0.
                    if (row["整理番号"].ToString().Contains("-"))
                    {
                        string[] temp = row["整理番号"].ToString().Split('-');
                        row["整1"] = CnvValue(temp[0].ToString());
                        row["整2"] = CnvValue(temp[1].ToString());
                    }
                    else
                    {
                        row["整1"] = CnvValue(row["整理番号"].ToString());
                        row["整2"] = 0;
                    }
                }
                else
                {
                    // Empty values, "0" and DBNull (whose text is "") get 9999999, so they sort
                    // after every real number in ascending order.
                    row["整1"] = 9999999;
                    row["整2"] = 9999999;
                }

                //水・道を含まない地番
                if (row["地番"] != null &&
                    row["地番"].ToString() != "" &&
                    row["地番"].ToString().IndexOf("水") < 0 &&
                    row["地番"].ToString().IndexOf("道") < 0)
                {
                    if (row["地番"].ToString().Contains("-"))
                    {
                        string[] temp = row["地番"].ToString().Split('-');
                        row["S本番"] = CnvValue(temp[0].ToString());
                        row["S枝番"] = CnvValue(temp[1].ToString());
                    }
                    else
                    {
                        row["S本番"] = CnvValue(row["地番"].ToString());
                        row["S枝番"] = 0;
                    }
                }
                else //水・道を含む地番
                {
                    // Lot numbers containing 水 or 道, or empty ones, get 9999999 so they come after
                    // the numbered lots.
                    row["S本番"] = 9999999;
                    row["S枝番"] = 9999999;
                }
            }
        }

        /// <summary>
        /// Removes only the helper columns that exist, to be called after sorting so they do not
        /// reach the output.
        /// </summary>
        public void DeleteSortColumn(DataTable pTBL)
        {
            //ソート列の削除
            if (pTBL.Columns.Contains("整1"))
            {
                pTBL.Columns.Remove("整1");
            }
            if (pTBL.Columns.Contains("整2"))
            {
                pTBL.Columns.Remove("整2");
            }
            if (pTBL.Columns.Contains("S本番"))
            {
                pTBL.Columns.Remove("S本番");
            }
            if (pTBL.Columns.Contains("S枝番"))
            {
                pTBL.Columns.Remove("S枝番");
            }
        }

        public string Mid(string str, int start)
        {
            // Passing the full length always takes the branch that returns everything from start
            // to the end.
            return Mid(str, start, str.Length);
        }

        /// <summary>
        /// Works like VB Mid, with start counting from 1: Mid("abcdef",3,2) gives "cd",
        /// Mid("abc",2,5) gives "bc", and a start past the end gives "".
        /// </summary>
        public string Mid(string str, int start, int len)
        {
            if (str == null || str.Length < start)
                return "";

            if (str.Length < start + len)
                return str.Substring(start - 1);

            return str.Substring(start - 1, len);
        }


    }
}
