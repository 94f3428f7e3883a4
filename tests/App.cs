/*
 * Starts the application's MainForm once, on a background STA thread with its own message loop,
 * and lets tests run code on that thread through Invoke. The first read of Form blocks under a
 * lock until the form has been shown or startup has failed. Later reads return the same form or
 * rethrow the saved error. AnswerDialogs polls the open forms with a UI timer and closes modal
 * dialogs. CreateSite drives the new-site panel to create a site folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SiteSurveyReportMaker.Pages.Files;

namespace SiteSurveyReportMaker.Tests
{
    /// <summary>
    /// 本体のメインウィンドウを一つだけ専用のSTAスレッドで動かす。テストはそのスレッドで操作する（App.Run）。
    /// </summary>
    public static class App
    {
        static MainForm _form;
        /// <summary>
        /// Set when the UI thread fails before Shown; every later read of Form then throws instead
        /// of starting another thread.
        /// </summary>
        static Exception _error;
        /// <summary>
        /// Makes concurrent first reads of Form start only one UI thread.
        /// </summary>
        static readonly object _lock = new object();

        /// <summary>
        /// 起動直後（現場なし）に「土地一覧」タブを押した後で選ばれていたリボン
        /// </summary>
        public static string RibbonWithoutSite { get; private set; }

        public static MainForm Form
        {
            get
            {
                lock (_lock)
                {
                    if (_form == null && _error == null)
                    {
                        // Signalled either from Shown or from the catch below, so WaitOne returns
                        // in both cases.
                        var ready = new ManualResetEvent(false);
                        var t = new Thread(() =>
                        {
                            try
                            {
                                // UIスレッドの例外でメッセージループが終わらないようにする（例外は Invoke の呼び出し元に返る）
                                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                                Application.ThreadException += (s, e) => Console.Error.WriteLine(e.Exception);
                                var form = new MainForm();
                                form.Shown += (s, e) =>
                                {
                                    // 現場を開く前に「土地一覧」タブを押しておく（開かないはず）
                                    form.RibbonCtrl.Body.SelectedTab = form.RibbonCtrl.TabPages["土地一覧"];
                                    RibbonWithoutSite = form.RibbonCtrl.SelectedRibbon.Name;
                                    // _form is assigned only after Shown, so the form's handle
                                    // exists and Invoke on it works by the time the getter
                                    // returns.
                                    _form = form;
                                    ready.Set();
                                };
                                Application.Run(form);
                            }
                            catch (Exception ex) { _error = ex; ready.Set(); }
                        }) { IsBackground = true };
                        // WinForms controls and common dialogs need a single-threaded apartment,
                        // and the apartment state can only be set before Start.
                        t.SetApartmentState(ApartmentState.STA);
                        t.Start();
                        ready.WaitOne();
                    }
                    if (_error != null) throw new InvalidOperationException("MainForm did not start", _error);
                    return _form;
                }
            }
        }

        /// <summary>
        /// Both run synchronously on the UI thread; an exception thrown inside a or f comes back to
        /// the caller from Invoke.
        /// </summary>
        public static void Run(Action a) => Form.Invoke(a);
        public static T Run<T>(Func<T> f) => (T)Form.Invoke(f);

        /// <summary>
        /// 開いたダイアログ（メッセージボックスなど）を、見つけ次第 answer で閉じる。Disposeで止める。
        /// </summary>
        public static IDisposable AnswerDialogs(DialogResult answer = DialogResult.OK)
        {
            return Run(() =>
            {
                // Created inside Run so this Windows.Forms timer belongs to the UI thread and its
                // Tick runs there every 200 ms.
                var timer = new System.Windows.Forms.Timer() { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    // Copied to an array first because closing a form changes
                    // Application.OpenForms during the loop.
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                        if (f != _form && f.Visible && f.Modal)
                        {
                            f.DialogResult = answer;
                            f.Close();
                        }
                };
                timer.Start();
                // Disposing the returned timer stops it, which ends the answering.
                return (IDisposable)timer;
            });
        }

        public static string TempDir()
        {
            // Each call makes a new GUID-named folder, so tests do not share directories; nothing
            // here deletes it.
            string dir = Path.Combine(Path.GetTempPath(), "ssrm-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// ファイル≫ 新規 のパネルに入力して「作成開始」を押す。作られた現場フォルダを返す
        /// </summary>
        public static string CreateSite(string parent, string name = "テスト現場", string no = "R1-001", string folder = "Site")
        {
            // Dialogs raised while the site is created are answered with OK; the timer stops when
            // the using block ends.
            using (AnswerDialogs())
                return Run(() =>
                {
                    SysAD.MainRibbon.SetActiveRibbon("RibbonFile1");
                    var page = (PageFiles)SysAD.Pages["PageFiles"];
                    page.list.SetItemVisible("新規");
                    var panel = (PanelAddNew)page.list.GetPanel("新規");
                    // The panel's text boxes are taken in Controls order as parent folder, number,
                    // name and folder name.
                    var boxes = panel.Controls.OfType<TextBox>().ToArray();
                    boxes[0].Text = parent;
                    boxes[1].Text = no;
                    boxes[2].Text = name;
                    boxes[3].Text = folder;
                    panel.Controls.OfType<Button>().First(b => b.Text == "作成開始").PerformClick();
                    // The result is the opened document directory with any trailing '/' removed.
                    return SysAD.Info.DocumentDirectory.Combine(new string[] { "" }).TrimEnd('/');
                });
        }
    }
}
