/*
 * Integration tests for Excel output and import, run against the single MainForm from App. Each
 * test writes a small site folder (Data.XML, photo files and PhotoData.xml) under a temp directory
 * and opens it with SysAD.LoadSiteDocument. It then presses ribbon buttons or builds the report
 * classes and IOForm directly. A 200 ms UI timer answers any modal dialogs that appear meanwhile.
 * The written .xlsx files are read back with EPPlus to check cell text, sheet counts and drawings.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using OfficeOpenXml;
using SiteSurveyReportMaker.TargetObject;
using Xunit;

namespace SiteSurveyReportMaker.Tests
{
    /// <summary>
    /// Excel の出力と取り込み（Excel の代わりは stubs/Excel）。書かれた .xlsx を EPPlus で読み返して確かめる
    /// </summary>
    public class ExcelTests : IDisposable
    {
        /// <summary>
        /// Mono のファイルダイアログは初期フォルダ（デスクトップ）が無いと警告を出すので、新しい機械でも作っておく
        /// </summary>
        public ExcelTests() => Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory, Environment.SpecialFolderOption.DoNotVerify));

        /// <summary>
        /// 出力はリボンとファイルページの表示を変えるので、ファイル≫新規の表示に戻す（他のテストが新規で現場を作る）
        /// </summary>
        public void Dispose() => App.Run(() =>
        {
            // Ribbon and page changes go through App.Run because they touch the form's controls;
            // xUnit calls Dispose after each test.
            SysAD.MainRibbon.SetActiveRibbon("RibbonFile1");
            ((SiteSurveyReportMaker.Pages.Files.PageFiles)SysAD.Pages["PageFiles"]).list.SetItemVisible("新規");
        });

        /// <summary>
        /// Fixed land IDs for 12-3, 12-4 and 13, so tests can look lands up with Land(...).
        /// </summary>
        const string L1 = "11111111-0000-0000-0000-000000000001", L2 = "11111111-0000-0000-0000-000000000002", L3 = "11111111-0000-0000-0000-000000000003";
        /// <summary>
        /// Person IDs: P1 and P2 are the two holders of 12-3, and P3 holds 12-4.
        /// </summary>
        const string P1 = "22222222-0000-0000-0000-000000000001", P2 = "22222222-0000-0000-0000-000000000002", P3 = "22222222-0000-0000-0000-000000000003";
        /// <summary>
        /// The first two photos are the distant and close views of point K1; the third is the
        /// survey drawing of 12-3. Each gets a 64x48 JPEG in Photos.
        /// </summary>
        static readonly string[] 写真 = { "33333333-0000-0000-0000-000000000001", "33333333-0000-0000-0000-000000000002", "33333333-0000-0000-0000-000000000003" };

        /// <summary>
        /// 土地3筆（対象地 12-3 に権利者2人、隣接地 12-4・13）、写真付きの点、調査図の写真のある現場を開く。隣接地を増やせ、Data.XML を edit で書き換えられる
        /// </summary>
        static string OpenSite(int 追加隣接地 = 0, Func<string, string> edit = null)
        {
            // Every call uses a new temp folder, so each test opens a separate site.
            string dir = Path.Combine(App.TempDir(), "Site");
            Directory.CreateDirectory(Path.Combine(dir, "SystemFiles"));
            Directory.CreateDirectory(Path.Combine(dir, "Photos"));
            foreach (string id in 写真)
                using (var bmp = new Bitmap(64, 48)) bmp.Save(Path.Combine(dir, "Photos", id + ".jpg"), ImageFormat.Jpeg);
            File.WriteAllText(Path.Combine(dir, "Photos", "PhotoData.xml"), "<PhotoInformation>" +
                string.Concat(写真.Select(id => "<Photo ID=\"" + id + "\" Uri=\"" + id + ".jpg\"><BlackBoards /><Lines /><Texts /></Photo>")) + "</PhotoInformation>");
            // Collects the extra neighbouring lands. Each one gets a Land, a Lot with the same
            // number, and a NeighboringLand reference inside lot 1.
            string lands = "", lots = "", neighbours = "";
            for (int i = 0; i < 追加隣接地; i++)
            {
                // For i = 0 the ID ends in 000000000001, the 地番 is 100 and the lot ID is 10, so
                // extra lots never clash with lots 1 to 3.
                string g = "44444444-0000-0000-0000-" + (i + 1).ToString("000000000000");
                lands += "<Land ID=\"" + g + "\" 大字=\"大字甲\" 地番=\"" + (100 + i) + "\" 地目=\"畑\" />";
                lots += "<Lot ID=\"" + (10 + i) + "\" LotName=\"" + (100 + i) + "\" IsClose=\"1\" LandID=\"" + g + "\" LotType=\"対象地\"><Structure /></Lot>";
                neighbours += "<NeighboringLand ID=\"" + (10 + i) + "\" />";
            }
            // edit receives the whole XML text before it is written, so a test can rename IDs or
            // insert attributes; with no edit, the text is written unchanged.
            File.WriteAllText(Path.Combine(dir, "SystemFiles", "Data.XML"), (edit ?? (x => x))(
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<SiteInformation ID=\"0b6f8c8e-2f4e-4d7a-9a51-3c2c1d0e9f10\" 名称=\"テスト現場\" 工事番号=\"R1-001\" 年号=\"令和\"><Lands>" +
                "<Land ID=\"" + L1 + "\" 整理番号=\"1\" 大字=\"大字甲\" 地番=\"12-3\" 地目=\"宅地\" 登記面積=\"123.45\" 現況面積=\"120\" 利用状況=\"住宅\" 抵当権=\"True\" 調査図ID=\"" + 写真[2] + "\">" +
                "<Remarks>備考1</Remarks><RegistrationCause><Cause 原因=\"売買\" 原因日付=\"2020/4/1\" /></RegistrationCause>" +
                "<RightsRelationalPersons><RightsHolderInfo ID=\"" + P1 + "\" 持分=\"1/2\" /><RightsHolderInfo ID=\"" + P2 + "\" 持分=\"1/2\" /></RightsRelationalPersons>" +
                "<BaselinePoints><UsedPoint Name=\"T1\" /></BaselinePoints></Land>" +
                "<Land ID=\"" + L2 + "\" 大字=\"大字甲\" 地番=\"12-4\" 地目=\"畑\" 登記面積=\"50\"><RightsRelationalPersons><RightsHolderInfo ID=\"" + P3 + "\" 持分=\"1/1\" /></RightsRelationalPersons></Land>" +
                "<Land ID=\"" + L3 + "\" 整理番号=\"2\" 大字=\"大字甲\" 地番=\"13\" 地目=\"山林\" />" + lands + "</Lands><Persons>" +
                "<Person ID=\"" + P1 + "\" No=\"1\" 氏名=\"山田太郎\" 住所=\"東京都千代田区1\" /><Person ID=\"" + P2 + "\" No=\"2\" 氏名=\"山田花子\" 住所=\"東京都千代田区1\" />" +
                "<Person ID=\"" + P3 + "\" No=\"3\" 氏名=\"佐藤一郎\" 住所=\"大阪府大阪市2\" /></Persons>" +
                "<Points><Point ID=\"1\" PointName=\"K1\" X=\"0\" Y=\"0\" 遠景ID=\"" + 写真[0] + "\" 近景ID=\"" + 写真[1] + "\" /><Point ID=\"2\" PointName=\"K2\" X=\"10\" Y=\"0\" /></Points>" +
                "<Lots 求積地接尾=\"A\" 残地接尾=\"B\">" +
                "<Lot ID=\"1\" LotName=\"12-3\" IsClose=\"1\" LandID=\"" + L1 + "\" LotType=\"対象地\"><Structure><StructurePoint No=\"0\" ID=\"1\" StructurePointName=\"K1\" /><StructurePoint No=\"1\" ID=\"2\" StructurePointName=\"K2\" /></Structure>" +
                "<Neighboring><NeighboringLand ID=\"2\" /><NeighboringLand ID=\"3\" />" + neighbours + "</Neighboring></Lot>" +
                "<Lot ID=\"2\" LotName=\"12-4\" IsClose=\"1\" LandID=\"" + L2 + "\" LotType=\"対象地\"><Structure /></Lot>" +
                "<Lot ID=\"3\" LotName=\"13\" IsClose=\"1\" LandID=\"" + L3 + "\" LotType=\"対象地\"><Structure /></Lot>" + lots + "</Lots>" +
                "<Detail><ControlPoints><ControlPoint Name=\"T1\" Kind=\"3級基準点\" Material=\"金属標\" /></ControlPoints></Detail></SiteInformation>"));
            // Loaded through App.Run so the document load and any controls it updates run on the
            // form's thread.
            App.Run(() => SysAD.LoadSiteDocument(dir));
            return dir;
        }

        /// <summary>
        /// Looks the land up by its fixed ID string in the currently open document.
        /// </summary>
        static CLand Land(string id) => SysAD.Document.Lands.GetLand(new Guid(id));

        /// <summary>
        /// Asserting existence first makes a failure report the missing path instead of an EPPlus
        /// error.
        /// </summary>
        static ExcelPackage Read(string path) { Assert.True(File.Exists(path), path); return new ExcelPackage(new FileInfo(path)); }

        /// <summary>
        /// Single fails if Output holds no file or several files with this prefix, which is why one
        /// test deletes the first file before writing a second.
        /// </summary>
        static string Output(string dir, string prefix) => Directory.GetFiles(Path.Combine(dir, "Output"), prefix + "*.xlsx").Single();

        /// <summary>
        /// 開いたダイアログに答える：ファイルの選択ならパスを入れて確定、入力ダイアログなら input を入れて、それ以外も OK で閉じる
        /// </summary>
        static IDisposable AnswerDialogs(string path = null, string select = null, string input = null)
        {
            return App.Run(() =>
            {
                var timer = new Timer() { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        // Skips the main window, hidden forms and modeless forms, so only forms
                        // shown with ShowDialog are answered.
                        if (f == App.Form || !f.Visible || !f.Modal) continue;
                        if (f is SelectLandsToExcelForm)
                        {
                            // 出力土地選択：select で終わる土地所在の行に印を付けて（利用者が押したときと同じく編集中のまま）「印刷」
                            var grid = All(f).OfType<DataGridView>().Single();
                            // Rows whose 土地所在 ends with select are ticked. With select null, no
                            // row is ticked, and printing then writes nothing.
                            foreach (DataGridViewRow row in grid.Rows)
                                if (select != null && row.Cells["土地所在"].Value.ToString().EndsWith(select))
                                {
                                    grid.CurrentCell = row.Cells["選択"];
                                    grid.BeginEdit(false);
                                    ((IDataGridViewEditingCell)grid.CurrentCell).EditingCellFormattedValue = true;
                                    grid.NotifyCurrentCellDirty(true);
                                }
                            // タイマーの外で押す（出力中のメッセージもこのタイマーが閉じる）
                            var print = All(f).OfType<ToolStrip>().SelectMany(t => t.Items.Cast<ToolStripItem>()).First(i => i.Text == "印刷");
                            f.BeginInvoke((Action)print.PerformClick);
                            // continue skips the generic answering below, so this form is not also
                            // closed with OK.
                            continue;
                        }
                        // Comparing GetType exactly leaves out subclasses of ComboBox; the last
                        // plain ComboBox found is used.
                        ComboBox name = All(f).OfType<ComboBox>().LastOrDefault(c => c.GetType() == typeof(ComboBox));   // Mono のファイル名欄
                        // Single expects exactly one TextBox in the input dialog.
                        if (input != null && f is FenvaRa.Windows.Dialog.InputTextDialog) All(f).OfType<TextBox>().Single().Text = input;
                        // With a path and a file-name box, the dialog is confirmed through its
                        // AcceptButton. Every other modal dialog, including an input dialog after
                        // its text is set, is closed with OK.
                        if (path != null && name != null && f.AcceptButton is Button ok) { name.Text = path; ok.PerformClick(); }
                        else { f.DialogResult = DialogResult.OK; f.Close(); }
                    }
                };
                timer.Start();
                return (IDisposable)timer;
            });
        }

        /// <summary>
        /// Lists every descendant of c depth-first, each parent before its children, without c
        /// itself.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

        [Fact]
        public void 土地実地調査書を出力する()
        {
            string dir = OpenSite();
            // Only 12-3 ends with 12-3, so exactly one report is expected.
            using (AnswerDialogs(select: "12-3"))
                Ribbon("土地実地調査書", "Excel出力");
            Assert.True(App.Run(() => App.Form.Enabled));   // 出力土地選択が閉じてメインウィンドウが使える
            using (var p = Read(Path.Combine(dir, "Output", "土地実地調査書(12-3).xlsx")))
            {
                var ws = p.Workbook.Worksheets.First();
                Assert.Equal(1, p.Workbook.Worksheets.Count);   // 使わない別紙は削除
                // The header matches 整理番号 1 and 地番 12-3 of L1.
                Assert.Equal("1:12-3", ws.HeaderFooter.OddHeader.RightAlignedText);
                Assert.Contains("■分筆", ws.Cells["F14"].Text);
                Assert.Equal("12-3", ws.Cells["R19"].Text);
                Assert.Equal("12-4", ws.Cells["R20"].Text);
                Assert.Equal("13", ws.Cells["R21"].Text);
                // 登記面積 123.45 is split into the integer part 123 in Z19 and the decimals 45 in
                // AC19.
                Assert.Equal("123", ws.Cells["Z19"].Text);
                Assert.Equal("45", ws.Cells["AC19"].Text);
                // 権利者は対象地の2人と隣接地の1人（14行ずつ、表２が2行増えている）
                Assert.Equal("山田太郎", ws.Cells["M26"].Text);
                // 持分 1/2 marks 山田太郎 as a co-owner; 佐藤一郎 with 1/1 is checked below as sole owner.
                Assert.Contains("■共有（持分 1/2 ）", ws.Cells["M28"].Text);
                Assert.Equal("山田花子", ws.Cells["M40"].Text);
                Assert.Equal("佐藤一郎", ws.Cells["M54"].Text);
                Assert.Contains("■単有", ws.Cells["M56"].Text);
                Assert.True(ws.Drawings.Count >= 3, "写真: " + ws.Drawings.Count);   // 境界標の遠景・近景と調査図
                Assert.Contains(ws.Cells["A1:AO400"].Select(c => c.Text), t => t == "売買");
                Assert.Contains(ws.Cells["A1:AO400"].Select(c => c.Text), t => t == "K1");
                Assert.Contains(ws.Cells["A1:AO400"].Select(c => c.Text), t => t == "3級基準点");
            }
        }

        [Fact]
        public void 土地実地調査書に現所有者と面積の要否と地積測量図を書く()
        {
            // 山田太郎には現所有者（新しいIDで）、12-3 は現況面積が多い、地積測量図は4筆それぞれの日付
            string[] 日付 = { "2020/4/1", "2021;3;1", "2020-04-01", "2020/0/5" };
            int k = 0;
            // P1 is replaced by a new GUID throughout the XML. The regex adds 地積測量図 attributes to
            // each Land whose ID starts with 1 or 4, that is L1 to L3 and the one extra land.
            // Dates are taken from 日付 in XML order: k = 0 for 12-3, 1 for 12-4, 2 for 13 and 3 for
            // 100.
            string dir = OpenSite(1, x => System.Text.RegularExpressions.Regex.Replace(x.Replace(P1, Guid.NewGuid().ToString())
                .Replace("氏名=\"山田太郎\"", "氏名=\"山田太郎\" 現所有者氏名=\"山田一郎\" 現所有者住所=\"埼玉県1\"").Replace("現況面積=\"120\"", "現況面積=\"130\" 精度区分=\"甲3\""),
                "<Land (?=ID=\"[14])", m => "<Land 地積測量図作成年月日=\"" + 日付[k++] + "\" 地積測量図求積方法=\"座標法\" 地積測量図整合性内容=\"整合\" "));
            using (AnswerDialogs())
                App.Run(() => new CReportToExcel(Land(L1), "SiteSurveyReport.xlsx").ReportToExcel());
            using (var p = Read(Path.Combine(dir, "Output", "土地実地調査書(12-3).xlsx")))
            {
                var ws = p.Workbook.Worksheets.First();
                Assert.Equal("埼玉県1", ws.Cells["M26"].Text);   // 隣接地が3筆で表２が3行増えている
                Assert.Equal("山田一郎", ws.Cells["M27"].Text);
                Assert.Contains(ws.Cells["A1:AO400"].Select(c => c.Text), t => t == "■要 □否");   // 現況面積が許容誤差を超えて多い
                // 地積測量図の表（統合調査表-2）は1筆3行
                int r = Enumerable.Range(60, 200).First(n => ws.Cells[n, 6].Text == "12-3");
                Assert.Equal(new[] { "12-3", "12-4", "13", "100" }, new[] { 0, 3, 6, 9 }.Select(d => ws.Cells[r + d, 6].Text));
                // Column O shows each date in the 令和 era. 2020/4/1 gives 令和2年4月 1日, 2020-04-01
                // keeps its padding as 令和2年04月01日, and month 0 leaves the month blank.
                Assert.Equal(new[] { "令和2年4月 1日", "令和3年3月 1日", "令和2年04月01日", "令和2年　　月 5日" }, new[] { 0, 3, 6, 9 }.Select(d => ws.Cells[r + d, 15].Text));
            }
        }

        [Fact]
        public void 土地を選ばなければ何も書かない()
        {
            string dir = OpenSite();
            // No select is given, so the land selection form is printed with no row ticked.
            using (AnswerDialogs())
                Ribbon("土地実地調査書", "Excel出力");
            // The absence of an Output folder shows that nothing was written, not even an empty
            // folder.
            Assert.False(Directory.Exists(Path.Combine(dir, "Output")));
        }

        [Fact]
        public void 様式が無ければ何も書かない()
        {
            string dir = OpenSite();
            // The template name has no file behind it.
            using (AnswerDialogs())
                App.Run(() => new CReportToExcel(Land(L1), "無い様式.xlsx").ReportToExcel());
            Assert.False(Directory.Exists(Path.Combine(dir, "Output")));
        }

        [Fact]
        public void 立会証明書を出力する()
        {
            string dir = OpenSite();
            // 選択土地の出力 works on SysAD.Info.SelectedLand, so that is set on the UI thread first.
            App.Run(() => SysAD.Info.SelectedLand = Land(L1));
            using (AnswerDialogs())
                Ribbon("立会証明書", "選択土地の出力");
            using (var p = Read(Path.Combine(dir, "Output", "立会証明書(12-3).xlsx")))
            {
                Assert.Equal(1, p.Workbook.Worksheets.Count);
                var ws = p.Workbook.Worksheets.First();
                Assert.Equal("大字甲12-3", ws.Cells["D5"].Text);
                // Two holders show as the first name followed by 他1名.
                Assert.Equal("山田太郎 他1名", ws.Cells["E10"].Text);
                // Neighbouring lands start at row 23, two rows apart: 12-4 at A23 and 13 at A25.
                Assert.Equal("12-4", ws.Cells["A23"].Text);
                Assert.Equal("佐藤一郎", ws.Cells["G23"].Text);
                Assert.Equal("13", ws.Cells["A25"].Text);
                Assert.StartsWith("令和", ws.Cells["K37"].Text);
            }
        }

        [Fact]
        public void 隣接地の無い土地の立会証明書は隣接地の欄が空()
        {
            string dir = OpenSite();
            // Lot 13 has no Neighboring element, so the neighbour rows stay empty while K23 still
            // gets a date.
            using (AnswerDialogs(select: "13"))
                Ribbon("立会証明書", "Excel出力");
            Assert.True(App.Run(() => App.Form.Enabled));
            using (var p = Read(Path.Combine(dir, "Output", "立会証明書(13).xlsx")))
            {
                var ws = p.Workbook.Worksheets.Single();
                Assert.Equal("大字甲13", ws.Cells["D5"].Text);
                Assert.Equal("", ws.Cells["A23"].Text);
                Assert.StartsWith("令和", ws.Cells["K23"].Text);
                Assert.StartsWith("令和", ws.Cells["K37"].Text);
            }
        }

        [Fact]
        public void 立会証明書は隣接地が30を超えると2枚の別紙に書く()
        {
            // 29 extra neighbours plus 12-4 and 13 make 31 for 12-3.
            string dir = OpenSite(29);   // 隣接地 31
            using (AnswerDialogs())
                App.Run(() => new CCertificateToExcel(Land(L1), "WitnessCertificate.xlsx").ReportToExcel());
            using (var p = Read(Path.Combine(dir, "Output", "立会証明書(12-3).xlsx")))
            {
                var sheets = p.Workbook.Worksheets.ToArray();
                // The cover sheet is numbered 1/3 and the last sheet 3/3.
                Assert.Equal(3, sheets.Length);
                Assert.Equal("1/3", sheets[0].Cells["L1"].Text);
                // The assertions imply the first sheet holds 8 neighbours and the second holds
                // items 9 to 30, 22 in all, from row 5 to row 5 + 2 × 21 = 47.
                Assert.False(string.IsNullOrEmpty(sheets[1].Cells["A5"].Text));    // 9件目
                Assert.False(string.IsNullOrEmpty(sheets[1].Cells["A47"].Text));   // 30件目
                Assert.False(string.IsNullOrEmpty(sheets[2].Cells["A5"].Text));    // 31件目
                Assert.Equal("3/3", sheets[2].Cells["L2"].Text);
            }
        }

        [Fact]
        public void 用地総括表は全筆と対象地のみを出力する()
        {
            string dir = OpenSite();
            using (AnswerDialogs())
                Ribbon("土地一覧", "用地総括表出力(全筆)");
            using (var p = Read(Output(dir, "用地総括表")))
            {
                var ws = p.Workbook.Worksheets.First();
                Assert.Equal("テスト現場", ws.Cells["A3"].Text);
                // Rows 8 to 11 hold 12-3, a second row for its second holder, 13, and then 12-4.
                // The order follows 整理番号: 12-3 is 1, 13 is 2, and 12-4, which has none, comes
                // last.
                Assert.Equal(new[] { "12-3", "", "13", "12-4" }, Enumerable.Range(8, 4).Select(r => ws.Cells[r, 2].Text));
                Assert.Equal(new[] { "山田太郎(1/2)", "山田花子(1/2)", "", "佐藤一郎" }, Enumerable.Range(8, 4).Select(r => ws.Cells[r, 16].Text));
                Assert.Equal("〇", ws.Cells["L8"].Text);
                // U8 carries the Remarks text of 12-3.
                Assert.Equal("備考1", ws.Cells["U8"].Text);
            }
            // After the export, the Lands table must not keep a column named 整1.
            Assert.False(SysAD.Document.Lands.Table.Columns.Contains("整1"));
            // Deleted so Output again holds one 用地総括表 file and Output(dir, ...) can find it with
            // Single.
            File.Delete(Output(dir, "用地総括表"));
            using (AnswerDialogs())
                Ribbon("土地一覧", "用地総括表出力(対象地のみ)");
            using (var p = Read(Output(dir, "用地総括表")))
            {
                var ws = p.Workbook.Worksheets.First();
                // 整理番号の無い 12-4 は権利者も書かない
                Assert.Equal(new[] { "12-3", "", "13", "" }, Enumerable.Range(8, 4).Select(r => ws.Cells[r, 2].Text));
                Assert.Equal(new[] { "山田太郎(1/2)", "山田花子(1/2)", "", "" }, Enumerable.Range(8, 4).Select(r => ws.Cells[r, 16].Text));
            }
        }

        [Fact]
        public void 用地総括表は現況面積が許容誤差を超えて多い土地に登記面積修正を付ける()
        {
            // 現況面積 130 against 登記面積 123.45 with 精度区分 甲3 is expected to be marked 〇 in I8.
            string dir = OpenSite(0, x => x.Replace("現況面積=\"120\"", "現況面積=\"130\" 精度区分=\"甲3\""));
            using (AnswerDialogs())
                Ribbon("土地一覧", "用地総括表出力(全筆)");
            using (var p = Read(Output(dir, "用地総括表")))
                Assert.Equal("〇", p.Workbook.Worksheets.First().Cells["I8"].Text);
        }

        [Fact]
        public void 登記記録調査表一覧を出力する()
        {
            string dir = OpenSite();
            using (AnswerDialogs())
                Ribbon("土地一覧", "土地の登記記録調査表一覧");
            using (var p = Read(Output(dir, "登記記録調査表")))
            {
                var ws = p.Workbook.Worksheets.First();
                // 整理番号 1 and 2 appear only on the first rows of 12-3 and 13; the second holder's
                // row and 12-4 leave column A empty.
                Assert.Equal(new[] { "1", "", "2", "" }, Enumerable.Range(6, 4).Select(r => ws.Cells[r, 1].Text));
                Assert.Equal("大字甲", ws.Cells["B6"].Text);
                Assert.Equal("山田太郎(1/2)", ws.Cells["G6"].Text);
                // 有 appears for 12-3, whose 抵当権 is True, and 無 for 12-4, which has no such
                // attribute.
                Assert.Equal("有", ws.Cells["I6"].Text);
                Assert.Equal("佐藤一郎", ws.Cells["G9"].Text);
                Assert.Equal("無", ws.Cells["I9"].Text);
            }
        }

        [Fact]
        public void 人の無い権利者は自分の行を空欄にする()
        {
            // 12-3 の2人目（山田花子）と 13 の1人目の人の記録を消す（抵当権のある 12-3 の次の行が 13）
            string g2 = Guid.NewGuid().ToString(), g4 = Guid.NewGuid().ToString();
            // P2 becomes g2 in both its holder entry and its Person element, and 13 gets a holder
            // g4 with a new Person. Both Person elements are removed after loading.
            string dir = OpenSite(0, x => x.Replace(P2, g2).Replace("地目=\"山林\" />", "地目=\"山林\"><RightsRelationalPersons><RightsHolderInfo ID=\"" + g4 + "\" 持分=\"1/1\" /></RightsRelationalPersons></Land>")
                .Replace("</Persons>", "<Person ID=\"" + g4 + "\" No=\"4\" 氏名=\"鈴木四郎\" /></Persons>"));
            // The Person nodes are removed from the loaded document on the UI thread; the XML file
            // on disk still contains them.
            App.Run(() => { foreach (string id in new[] { g2, g4 }) { var n = SysAD.Document.SelectSingleNode("//Person[@ID='" + id + "']"); n.ParentNode.RemoveChild(n); } });
            using (AnswerDialogs())
            {
                Ribbon("土地一覧", "用地総括表出力(全筆)");
                Ribbon("土地一覧", "土地の登記記録調査表一覧");
            }
            using (var p = Read(Output(dir, "用地総括表")))
                Assert.Equal(new[] { "山田太郎(1/2)", "", "", "佐藤一郎" }, Enumerable.Range(8, 4).Select(r => p.Workbook.Worksheets.First().Cells[r, 16].Text));
            using (var p = Read(Output(dir, "登記記録調査表")))
            {
                var ws = p.Workbook.Worksheets.First();
                Assert.Equal(new[] { "山田太郎(1/2)", "", "", "佐藤一郎" }, Enumerable.Range(6, 4).Select(r => ws.Cells[r, 7].Text));
                // The 有/無 column is blank on those rows as well.
                Assert.Equal(new[] { "有", "", "", "無" }, Enumerable.Range(6, 4).Select(r => ws.Cells[r, 9].Text));
            }
        }

        [Fact]
        public void 土地一覧の右クリックでエクセル出力する()
        {
            OpenSite();
            string docs = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            // Book*.xlsx files already in Documents are recorded so the new one can be picked out
            // afterwards.
            string[] before = Directory.Exists(docs) ? Directory.GetFiles(docs, "Book*.xlsx") : new string[0];
            using (AnswerDialogs())
                App.Run(() =>
                {
                    SysAD.MainRibbon.SetActiveRibbon("土地一覧");
                    // Picks the first DataGridViewEx bound to the Lands table of the open
                    // document.
                    var grid = All(App.Form).OfType<MinoLia.Windows.DataGridViewEx>().First(g => g.DataViewSource?.Table == SysAD.Document.Lands.Table);
                    // Calls the grid's export handler directly, with a null sender.
                    grid.ExcelOutPut_Click(null, EventArgs.Empty);
                });
            string book = Directory.GetFiles(docs, "Book*.xlsx").Except(before).Single();   // Excel の代わりはドキュメントに保存する
            // try/finally removes the written book even when an assertion fails.
            try
            {
                using (var p = Read(book))
                {
                    var ws = p.Workbook.Worksheets.First();
                    string[] head = Enumerable.Range(1, ws.Dimension.End.Column).Select(c => ws.Cells[1, c].Text).ToArray();
                    Assert.Contains("地番", head);
                    int 地番 = Array.IndexOf(head, "地番") + 1;
                    // Sorted before comparing, so the export's row order does not matter.
                    Assert.Equal(new[] { "12-3", "12-4", "13" }, Enumerable.Range(2, 3).Select(r => ws.Cells[r, 地番].Text).OrderBy(t => t));
                    // One heading row plus three lands gives 4 rows.
                    Assert.Equal(4, ws.Dimension.End.Row);
                }
            }
            finally { File.Delete(book); }
        }

        [Fact]
        public void DataTableのBindingSourceと結び付かない列のある表もエクセル出力する()
        {
            string docs = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string[] before = Directory.Exists(docs) ? Directory.GetFiles(docs, "Book*.xlsx") : new string[0];
            var table = new System.Data.DataTable();
            table.Columns.Add("地番");
            table.Rows.Add("12-3");
            using (AnswerDialogs())
                App.Run(() =>
                {
                    // BindingContext is set by hand because the grid has no parent form to supply
                    // one.
                    var grid = new MinoLia.Windows.DataGridViewEx { BindingContext = new BindingContext(), DataSource = new BindingSource(table, null) };
                    grid.Columns.Add("印", "印");   // 表に無い列が二つ
                    grid.Columns.Add("メモ", "メモ");
                    grid.ExcelOutPut_Click(null, EventArgs.Empty);
                });
            string book = Directory.GetFiles(docs, "Book*.xlsx").Except(before).Single();
            // Row 2 of column A holds the table's only value despite the two unbound columns.
            try { using (var p = Read(book)) Assert.Equal("12-3", p.Workbook.Worksheets.First().Cells["A2"].Text); }
            finally { File.Delete(book); }
        }

        [Fact]
        public void 固定フォームで出力し直したものを取り込む()
        {
            string dir = OpenSite();
            string path = Path.Combine(dir, "固定フォーム.xlsx");
            // The save dialog gets path, so the fixed-form export is written into the site folder.
            using (AnswerDialogs(path))
                Ribbon("土地一覧", "Excel出力");
            App.Run(() => Assert.True(SysAD.Document.Lands.Table.Columns.Contains("Remarks")));
            using (var p = Read(path))
            {
                var ws = p.Workbook.Worksheets.First();
                string[] head = Enumerable.Range(1, ws.Dimension.End.Column).Select(c => ws.Cells[1, c].Text).ToArray();
                // The last two headings are the ID columns ID and 権利者ID.
                Assert.Equal(new[] { "ID", "権利者ID" }, head.Skip(head.Length - 2));
                Assert.Equal(5, ws.Dimension.End.Row);   // 12-3 が2行、12-4、13
                int 地目 = Array.IndexOf(head, "地目") + 1, 地番 = Array.IndexOf(head, "地番") + 1, 氏名 = Array.IndexOf(head, "氏名") + 1;
                Assert.Equal("宅地", ws.Cells[2, 地目].Text);
                // 編集：地目を一つ変え、土地と権利者を一行足す
                ws.Cells[2, 地目].Value = "雑種地";
                // Row 6 is the first row after the five written ones, so it becomes a new land
                // with a new holder; its ID cells stay empty.
                ws.Cells[6, 地番].Value = "99";
                ws.Cells[6, 地目].Value = "原野";
                ws.Cells[6, Array.IndexOf(head, "大字") + 1].Value = "大字甲";
                ws.Cells[6, 氏名].Value = "新井次郎";
                p.Save();
            }
            // Imported through IOForm(2); the free-form tests below use IOForm(1).
            Import(2, path);
            App.Run(() =>
            {
                Assert.Equal("雑種地", Land(L1).地目);
                // The new land has no known ID, so it is found by its 地番 in the Lands table and
                // then through CLand.LandDictionary.
                CLand added = CLand.LandDictionary.GetLandByID((Guid)SysAD.Document.Lands.Table.Select("[地番] = '99'").Single()["ID"]);
                Assert.Equal("原野", added.地目);
                Assert.Equal("新井次郎", added.権利者一覧.Single().Person.氏名);
                // 12-3 keeps exactly two holders, so importing its two rows again adds no
                // duplicates.
                Assert.Equal(2, Land(L1).権利者一覧.Length);
                // Saving writes Data.XML, which is then read as text to check that the edits
                // reached the file.
                SysAD.Document.SaveDocument();
            });
            string xml = File.ReadAllText(Path.Combine(dir, "SystemFiles", "Data.XML"));
            Assert.Contains("雑種地", xml);
            Assert.Contains("新井次郎", xml);
        }

        [Fact]
        public void 自由フォームの土地と権利者を取り込む()
        {
            string dir = OpenSite();
            string path = Path.Combine(dir, "自由.xlsx");
            using (var p = new ExcelPackage())
            {
                var ws = p.Workbook.Worksheets.Add("Sheet1");
                string[][] rows = { new[] { "大字", "地番", "地目", "氏名", "住所", "持分" },
                                    new[] { "大字乙", "5番地", "田", "鈴木三郎", "京都府1", "2分の1" },
                                    new[] { "大字甲", "12-3", "宅地", "山田太郎", "東京都千代田区1", "1/2" } };
                // Writes the 3 × 6 array into A1:F3, with headings in row 1.
                for (int r = 0; r < rows.Length; r++) for (int c = 0; c < 6; c++) ws.Cells[r + 1, c + 1].Value = rows[r][c];
                p.SaveAs(new FileInfo(path));
            }
            int before = App.Run(() => SysAD.Document.Lands.Table.Rows.Count);
            // 持分は対応する列が無いので、見出しで対応を付ける
            Import(1, path, grid => grid.Columns["持分"].HeaderText = "持分 => 人:持分");
            App.Run(() =>
            {
                // The 12-3 row matches an existing land, so only the 大字乙 land is added.
                Assert.Equal(before + 1, SysAD.Document.Lands.Table.Rows.Count);
                // The asserts show the sheet's 5番地 stored as 地番 5 and 2分の1 as 1/2.
                CLand added = CLand.LandDictionary.GetLandByID((Guid)SysAD.Document.Lands.Table.Select("[地番] = '5'").Single()["ID"]);
                Assert.Equal("大字乙", added.大字);
                Assert.Equal("田", added.地目);
                var rh = added.権利者一覧.Single();
                Assert.Equal("鈴木三郎", rh.Person.氏名);
                Assert.Equal("1/2", rh.持分);
                Assert.Equal(2, Land(L1).権利者一覧.Length);   // 既にいる権利者は増えない
            });
        }

        [Fact]
        public void 固定フォームで権利者の無い土地に人を足し備考を直す()
        {
            string l3 = Guid.NewGuid().ToString();   // CLand.LandDictionary は前の現場の 13 を覚えているので新しいIDで
            string dir = OpenSite(0, x => x.Replace(L3, l3));
            string path = Path.Combine(dir, "固定フォーム.xlsx");
            using (AnswerDialogs(path))
                Ribbon("土地一覧", "Excel出力");
            using (var p = Read(path))
            {
                var ws = p.Workbook.Worksheets.First();
                string[] head = Enumerable.Range(1, ws.Dimension.End.Column).Select(c => ws.Cells[1, c].Text).ToArray();
                // Row 2 is the first row of 12-3, so its 備考 becomes 備考2.
                ws.Cells[2, Array.IndexOf(head, "備考") + 1].Value = "備考2";
                ws.Cells[5, Array.IndexOf(head, "氏名") + 1].Value = "新井次郎";   // 13 の行（権利者IDは空）
                p.Save();
            }
            Import(2, path);
            App.Run(() =>
            {
                Assert.Equal("備考2", Land(L1).備考);
                Assert.Equal("新井次郎", Land(l3).権利者一覧.Single().Person.氏名);
            });
        }

        [Fact]
        public void 自由フォームの新しい土地に備考と改行のあるセルを取り込む()
        {
            string dir = OpenSite();
            string path = Path.Combine(dir, "自由.xlsx");
            using (var p = new ExcelPackage())
            {
                var ws = p.Workbook.Worksheets.Add("Sheet1");
                // LoadFromArrays writes both rows from A1; the \n in 住所 makes a multi-line cell,
                // which the import must keep.
                ws.Cells["A1:E1"].LoadFromArrays(new[] { new object[] { "大字", "地番", "氏名", "住所", "備考" }, new object[] { "大字乙", "5", "鈴木三郎", "京都府\n1", "メモ" } });
                p.SaveAs(new FileInfo(path));
            }
            Import(1, path);
            App.Run(() =>
            {
                CLand added = CLand.LandDictionary.GetLandByID((Guid)SysAD.Document.Lands.Table.Select("[地番] = '5'").Single()["ID"]);
                Assert.Equal("メモ", added.備考);
                Assert.Equal("京都府\n1", added.権利者一覧.Single().Person.住所);
            });
        }

        [Fact]
        public void 自由フォームの見出しをダブルクリックして対応を付けた列を取り込む()
        {
            string dir = OpenSite();
            string path = Path.Combine(dir, "地番号.xlsx");
            using (var p = new ExcelPackage())
            {
                var ws = p.Workbook.Worksheets.Add("Sheet1");
                ws.Cells["A1"].Value = "大字"; ws.Cells["B1"].Value = "地番号";
                ws.Cells["A2"].Value = "大字乙"; ws.Cells["B2"].Value = "77-1";
                p.SaveAs(new FileInfo(path));
            }
            // 地番号 に合う列は無いので、見出しのダブルクリックで開く 列の対応 に打ち込む
            Import(1, path, grid => typeof(DataGridView).GetMethod("OnMouseDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(grid,
                new object[] { new MouseEventArgs(MouseButtons.Left, 2, grid.GetColumnDisplayRectangle(grid.Columns["地番号"].Index, true).X + 5, grid.ColumnHeadersHeight / 2, 0) }), "地番号 => 土:地番");
            App.Run(() => SysAD.Document.SaveDocument());
            // The saved XML is checked rather than the table, so the mapped value must reach
            // Data.XML.
            Assert.Contains("地番=\"77-1\"", File.ReadAllText(Path.Combine(dir, "SystemFiles", "Data.XML")));
        }

        [Fact]
        public void ファイルを選ばなければ何も取り込まない()
        {
            OpenSite();
            int before = App.Run(() => SysAD.Document.Lands.Table.Rows.Count);
            // Every dialog, including the file chooser, is answered with Cancel.
            using (App.AnswerDialogs(DialogResult.Cancel))
                App.Run(() =>
                {
                    using (var f = new IOForm(1))
                    {
                        f.Show();
                        Click(f, "読込");
                        Click(f, "インポート");
                        // With no file read, the form stays open after インポート.
                        Assert.True(f.Visible);
                    }
                });
            // An unchanged Lands row count shows that nothing was imported.
            Assert.Equal(before, App.Run(() => SysAD.Document.Lands.Table.Rows.Count));
        }

        /// <summary>
        /// リボンのボタンを押す
        /// </summary>
        static void Ribbon(string tab, string text) => App.Run(() =>
        {
            var page = (MinoLia.CustomControl.Ribbon.RibbonPage)App.Form.RibbonCtrl.TabPages[tab];
            var buttons = All(page).OfType<MinoLia.CustomControl.Ribbon.RibbonButton>().ToArray();
            // Leading full-width underscores and spaces are trimmed before comparing; the failure
            // message lists every button text on the tab.
            Assert.True(buttons.Any(b => b.Text.TrimStart('＿').Trim() == text), string.Join(",", buttons.Select(b => "[" + b.Text + "]")));
            page.DoCommand(buttons.First(b => b.Text.TrimStart('＿').Trim() == text), EventArgs.Empty);
        });

        /// <summary>
        /// Single expects the form to have one ToolStrip; First throws if no item has this text.
        /// </summary>
        static void Click(Form f, string text) => All(f).OfType<ToolStrip>().Single().Items.Cast<ToolStripItem>().First(i => i.Text == text).PerformClick();

        /// <summary>
        /// 取り込み画面で読込とインポートを押す
        /// </summary>
        static void Import(int type, string path, Action<DataGridView> edit = null, string input = null)
        {
            // Answers the open-file dialog with path and any InputTextDialog with input.
            using (AnswerDialogs(path, input: input))
                App.Run(() =>
                {
                    var f = new IOForm(type);
                    f.Show();
                    Click(f, "読込");
                    // edit runs on the UI thread after loading and before importing.
                    edit?.Invoke(All(f).OfType<DataGridView>().Single());
                    Click(f, "インポート");
                    // A successful import closes and disposes the form; the cancel test checks
                    // that the form stays open.
                    Assert.True(f.IsDisposed);
                });
        }
    }
}
