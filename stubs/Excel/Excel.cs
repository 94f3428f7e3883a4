// Microsoft Excel の代わり（スタンドイン）。
// プログラムは Excel の COM オブジェクトモデルを遅延バインディング（dynamic と InvokeMember）で呼ぶ。
// このファイルはそのうちプログラムが呼ぶメンバーだけを、呼ばれる形（プロパティ・メソッド・インデクサ、大文字小文字）で持ち、
// .xlsx の読み書きを EPPlus 4.5.3.3 に渡す。Excel の画面は無いので、Visible = true は未保存のブックを
// ドキュメントフォルダに保存して、開けるなら開き、開けなければ保存先を知らせる。
namespace Excel
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Dynamic;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text.RegularExpressions;
    using OfficeOpenXml;
    using OfficeOpenXml.Style;

    /// <summary>Excel.Application</summary>
    public class Application
    {
        internal Range CutCopy;
        public Workbooks Workbooks { get; }
        public bool DisplayAlerts { get; set; } = true;

        public Application() { Workbooks = new Workbooks(this); }

        public void Quit()
        {
            // Closes every book without saving. Excel's Quit asks about unsaved books unless
            // DisplayAlerts is false.
            foreach (Workbook b in Workbooks.List.ToList()) b.Close();
        }

        /// <summary>R1C1 形式(-4150)を A1 形式の絶対参照に変換</summary>
        public string ConvertFormula(object Formula, object FromReferenceStyle, object ToReferenceStyle = null)
        {
            // Both reference-style arguments are ignored and only a bare RnCn cell is handled.
            // Excel converts whole formulas, including relative R[n]C[n] references.
            Match m = Regex.Match(Formula.ToString(), @"^R(\d+)C(\d+)$");
            return ExcelCellBase.GetAddress(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value), true);
        }

        /// <summary>画面に出す代わりに、未保存のブックを保存して開く</summary>
        public bool Visible
        {
            get { return false; }
            set
            {
                if (!value) return;
                foreach (Workbook b in Workbooks.List.Where(x => x.Path == null))
                {
                    string dir = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                    int n = 1;
                    while (File.Exists(System.IO.Path.Combine(dir, "Book" + n + ".xlsx"))) n++;
                    b.SaveAs(System.IO.Path.Combine(dir, "Book" + n + ".xlsx"));
                    try { System.Diagnostics.Process.Start(b.Path); }
                    catch (Exception) { System.Windows.Forms.MessageBox.Show(b.Path + " に保存しました。", "Excel"); }
                }
            }
        }
    }

    public class Workbooks
    {
        internal readonly Application App;
        internal readonly List<Workbook> List = new List<Workbook>();
        internal Workbooks(Application app) { App = app; }

        public Workbook Open(string Filename) { return Added(new Workbook(App, new ExcelPackage(new FileInfo(Filename)), null)); }

        public Workbook Add()
        {
            var p = new ExcelPackage();
            p.Workbook.Worksheets.Add("Sheet1");
            return Added(new Workbook(App, p, null));
        }

        private Workbook Added(Workbook b) { List.Add(b); return b; }
    }

    public class Workbook
    {
        internal readonly Application App;
        internal readonly ExcelPackage Package;
        internal string Path;
        internal Workbook(Application app, ExcelPackage p, string path) { App = app; Package = p; Path = path; }

        public Sheets Sheets => new Sheets(this);
        public Sheets Worksheets => Sheets;
        public Worksheet WorkSheets(object Index) { return Sheets[Index]; }

        public void SaveAs(object Filename, object FileFormat = null, object Password = null, object WriteResPassword = null,
            object ReadOnlyRecommended = null, object CreateBackup = null, object AccessMode = null, object ConflictResolution = null,
            object AddToMru = null, object TextCodepage = null, object TextVisualLayout = null, object Local = null)
        {
            // FileFormat, passwords and the other options are ignored. Excel's SaveAs applies
            // them.
            Path = Filename.ToString();
            Package.SaveAs(new FileInfo(Path));
        }

        public void Close()
        {
            App.Workbooks.List.Remove(this);
            Package.Dispose();
        }
    }

    public class Sheets : IEnumerable
    {
        internal readonly Workbook Book;
        internal Sheets(Workbook b) { Book = b; }

        /// <summary>1 から始まる番号、またはシート名</summary>
        public Worksheet this[object Index]
        {
            get
            {
                var list = Book.Package.Workbook.Worksheets.ToList();
                return new Worksheet(Book, Index is string s ? list.First(w => w.Name == s) : list[Convert.ToInt32(Index) - 1]);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return Book.Package.Workbook.Worksheets.ToList().Select(w => new Worksheet(Book, w)).GetEnumerator();
        }
    }

    /// <summary>Worksheet。Range は excelSheet.Range["A1:B2"]、InvokeMember の Range(アドレス, Missing)、Range(セル, セル) の3形で呼ばれる</summary>
    public class Worksheet : DynamicObject
    {
        internal readonly Workbook Book;
        internal readonly ExcelWorksheet Ws;
        internal Worksheet(Workbook b, ExcelWorksheet ws) { Book = b; Ws = ws; }

        public Range Cells => new Range(this, 1, 1, ExcelPackage.MaxRows, ExcelPackage.MaxColumns);

        public Range UsedRange
        {
            get { var d = Ws.Dimension; return d == null ? new Range(this, 1, 1, 1, 1) : new Range(this, d.Start.Row, d.Start.Column, d.End.Row, d.End.Column); }
        }

        public Shapes Shapes => new Shapes(this);
        public PageSetup PageSetup => new PageSetup(this);

        /// <summary>シートを削除（Excel の Delete は戻り値 true）</summary>
        public bool Delete
        {
            // This deletes without asking. Excel's Delete prompts for confirmation while
            // DisplayAlerts is true.
            get { Book.Package.Workbook.Worksheets.Delete(Ws); return true; }
        }

        [IndexerName("Range")]
        public Range this[object Cell1, object Cell2 = null]
        {
            get
            {
                Range a = Cell1 as Range ?? Parse(Cell1.ToString());
                Range b = Cell2 as Range ?? (Cell2 is string s ? Parse(s) : a);
                return new Range(this, Math.Min(a.R1, b.R1), Math.Min(a.C1, b.C1), Math.Max(a.R2, b.R2), Math.Max(a.C2, b.C2));
            }
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = this;
            return binder.Name == "Range";
        }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            result = binder.Name == "Range" ? this[args[0], args.Length > 1 ? args[1] : null] : null;
            return result != null;
        }

        /// <summary>"A1"、"B20:AO20"、"19:20"（行全体）、"$A$1:$AB$57"</summary>
        private Range Parse(string address)
        {
            string[] p = address.Replace("$", "").Split(':');
            Match m1 = Regex.Match(p[0], @"^([A-Z]*)(\d*)$"), m2 = Regex.Match(p[p.Length - 1], @"^([A-Z]*)(\d*)$");
            int r1 = m1.Groups[2].Value == "" ? 1 : int.Parse(m1.Groups[2].Value);
            int r2 = m2.Groups[2].Value == "" ? ExcelPackage.MaxRows : int.Parse(m2.Groups[2].Value);
            int c1 = m1.Groups[1].Value == "" ? 1 : m1.Groups[1].Value.Aggregate(0, (n, ch) => n * 26 + ch - 'A' + 1);
            int c2 = m2.Groups[1].Value == "" ? ExcelPackage.MaxColumns : m2.Groups[1].Value.Aggregate(0, (n, ch) => n * 26 + ch - 'A' + 1);
            return new Range(this, r1, c1, r2, c2);
        }

        /// <summary>列の幅（ピクセル、EPPlus の図形配置と同じ計算）</summary>
        internal int ColumnPixels(int col)
        {
            decimal mdw = (decimal)Ws.Workbook.MaxFontWidth;
            return (int)decimal.Truncate(((256 * (decimal)Ws.Column(col).Width + decimal.Truncate(128 / mdw)) / 256) * mdw);
        }

        internal int RowPixels(int row) { return (int)(Ws.Row(row).Height / 0.75); }
    }

    /// <summary>Range（R1..R2 行、C1..C2 列）</summary>
    public class Range : DynamicObject
    {
        internal readonly Worksheet Sheet;
        internal readonly int R1, C1, R2, C2;
        internal Range(Worksheet s, int r1, int c1, int r2, int c2) { Sheet = s; R1 = r1; C1 = c1; R2 = r2; C2 = c2; }

        private ExcelWorksheet Ws => Sheet.Ws;
        private ExcelRange First => Ws.Cells[R1, C1];

        /// <summary>使われている範囲に切り詰めたセル</summary>
        private ExcelRange Clip()
        {
            var d = Ws.Dimension;
            int r2 = d == null ? R1 : Math.Min(R2, Math.Max(d.End.Row, R1)), c2 = d == null ? C1 : Math.Min(C2, Math.Max(d.End.Column, C1));
            return Ws.Cells[R1, C1, r2, c2];
        }

        /// <summary>範囲の左上からの相対位置のセル（取得）、またはそのセルの値（設定）</summary>
        public object this[object RowIndex, object ColumnIndex]
        {
            get { int r = R1 + Convert.ToInt32(RowIndex) - 1, c = C1 + Convert.ToInt32(ColumnIndex) - 1; return new Range(Sheet, r, c, r, c); }
            set { ((Range)this[RowIndex, ColumnIndex]).Value = value; }
        }

        public Range Cells => this;
        public int Row => R1;
        public int Column => C1;

        public object Value
        {
            // Returns only the top-left cell's value. Excel returns a two-dimensional array for a
            // multi-cell range.
            get { return First.Value; }
            set
            {
                if (value is object[,] a)
                {
                    for (int i = 0; i < a.GetLength(0) && R1 + i <= R2; i++)
                        for (int j = 0; j < a.GetLength(1) && C1 + j <= C2; j++)
                            Ws.Cells[R1 + i, C1 + j].Value = a[i, j];
                }
                else Ws.Cells[R1, C1, R2, C2].Value = value is string t && t.StartsWith("'") ? t.Substring(1) : value; // 先頭の ' は文字列の印
            }
        }

        public object value2 { get { return Value; } set { Value = value; } }

        public string Text => First.Text ?? "";

        public string NumberFormatLocal { set { Clip().Style.Numberformat.Format = value; } }

        /// <summary>xlCellTypeLastCell(11) のみ：使われている最後のセル</summary>
        public Range SpecialCells(object Type, object Value = null)
        {
            // Type and Value are ignored, so every call acts as xlCellTypeLastCell. Excel chooses
            // other cell kinds by Type.
            var d = Ws.Dimension;
            return d == null ? new Range(Sheet, 1, 1, 1, 1) : new Range(Sheet, d.End.Row, d.End.Column, d.End.Row, d.End.Column);
        }

        public Range MergeArea
        {
            get
            {
                string m = Ws.MergedCells[R1, C1];
                if (m == null) return this[1, 1] as Range;
                var a = new ExcelAddress(m);
                return new Range(Sheet, a.Start.Row, a.Start.Column, a.End.Row, a.End.Column);
            }
        }

        // 位置と大きさ（ポイント）
        public double Left => Enumerable.Range(1, C1 - 1).Sum(c => Sheet.ColumnPixels(c)) * 0.75;
        public double Top => Enumerable.Range(1, R1 - 1).Sum(r => Sheet.RowPixels(r)) * 0.75;
        public double Width => Enumerable.Range(C1, C2 - C1 + 1).Sum(c => Sheet.ColumnPixels(c)) * 0.75;
        public double Height => Enumerable.Range(R1, R2 - R1 + 1).Sum(r => Sheet.RowPixels(r)) * 0.75;

        public Range EntireColumn => new Range(Sheet, 1, C1, ExcelPackage.MaxRows, C2);
        public void AutoFit() { Clip().AutoFitColumns(); }

        public Border Borders => new Border(this, 0);

        /// <summary>Borders(9) などメソッド形の呼び出し</summary>
        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            result = binder.Name == "Borders" ? new Border(this, Convert.ToInt32(args[0])) : null;
            return result != null;
        }

        public void Copy() { Sheet.Book.App.CutCopy = this; }

        /// <summary>コピーした行を、この範囲の先頭行に挿入して下へずらす（コピーが無ければ空行）</summary>
        public void Insert()
        {
            // This always inserts whole rows and takes no Shift argument. Excel's Range.Insert can
            // shift cells right or down.
            Range src = Sheet.Book.App.CutCopy;
            Sheet.Book.App.CutCopy = null;
            int n = src == null ? R2 - R1 + 1 : src.R2 - src.R1 + 1;
            Ws.InsertRow(R1, n);
            if (src == null) return;
            int s1 = src.R1 >= R1 ? src.R1 + n : src.R1;
            int cols = Ws.Dimension?.End.Column ?? 1;
            Ws.Cells[s1, 1, s1 + n - 1, cols].Copy(Ws.Cells[R1, 1]);
            for (int i = 0; i < n; i++) Ws.Row(R1 + i).Height = Ws.Row(s1 + i).Height;
        }

        /// <summary>行を削除して上へ詰める</summary>
        public object Delete()
        {
            Ws.DeleteRow(R1, R2 - R1 + 1);
            return true;
        }

        internal void SetBorder(int index, ExcelBorderStyle style)
        {
            var b = Clip().Style.Border;
            // Only 9 (xlEdgeBottom) and the whole-range 0 have any effect here. In Excel, 7, 8 and
            // 10 set the left, top and right edges.
            if (index == 9 || index == 0) b.Bottom.Style = style;
            if (index == 0) { b.Top.Style = style; b.Left.Style = style; b.Right.Style = style; }
        }
    }

    /// <summary>Borders / Borders(n)（9 = 下端）</summary>
    public class Border
    {
        private readonly Range Target;
        private readonly int Index;
        internal Border(Range r, int index) { Target = r; Index = index; }

        /// <summary>
        /// The assigned style is ignored and a thin line is always set. Excel applies the given
        /// style, and xlNone removes the border.
        /// </summary>
        public object LineStyle { set { Target.SetBorder(Index, ExcelBorderStyle.Thin); } }

        /// <summary>1 = 極細線、2 = 細線</summary>
        public object Weight { set { Target.SetBorder(Index, Convert.ToInt32(value) == 1 ? ExcelBorderStyle.Hair : ExcelBorderStyle.Thin); } }
    }

    public class Shapes
    {
        private readonly Worksheet Sheet;
        internal Shapes(Worksheet s) { Sheet = s; }

        /// <summary>画像を位置・大きさ（ポイント）で貼る</summary>
        public object AddPicture(string Filename, object LinkToFile, object SaveWithDocument, double Left, double Top, double Width, double Height)
        {
            var pic = Sheet.Ws.Drawings.AddPicture("Picture" + (Sheet.Ws.Drawings.Count + 1), new FileInfo(Filename));
            pic.SetPosition((int)(Top / 0.75), (int)(Left / 0.75));
            pic.SetSize((int)(Width / 0.75), (int)(Height / 0.75));
            return pic;
        }
    }

    public class PageSetup
    {
        private readonly Worksheet Sheet;
        internal PageSetup(Worksheet s) { Sheet = s; }
        public string RightHeader { set { Sheet.Ws.HeaderFooter.OddHeader.RightAlignedText = value; } }
    }
}
