/*
 * Tab page that shows Report.html from the program folder in a WebBrowser, with a toolbar holding
 * the land selector, a refresh button, a find button and the section menu. A refresh or a change
 * of the selected land saves the current scroll position and reloads the page. When loading
 * completes, the selected land is bound into the page, section visibility is reapplied from the
 * menu's check marks and the saved position is restored. _webBrowserScroll carries the position
 * from before a reload to the next completed load, and dataSetting stops a completed load from
 * rebinding while binding is already running.
 */
using System;
using MinoLia;
using System.IO;
using System.Windows.Forms;
using SiteSurveyReportMaker.HtmlBinders.土地HtmlBinders;
using SiteSurveyReportMaker.HtmlBinders;
using System.Data;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;

namespace SiteSurveyReportMaker
{
    public class SubPageReport : TabPageBase
    {
        protected ToolStripContainer MyContainer;
        protected string mvarDirectory;
        protected WebBrowser brs;
        public WebBrowser Brs { get { return brs; } }
        /// <summary>
        /// Handed to the 土地HtmlBinder for the loaded page and cleared before each new binding.
        /// </summary>
        protected List<object> ElementHandlers;

        protected ReportViewButton _tableViewMenu;

        /// <summary>
        /// Scroll position to restore after the next completed load; null leaves the position the
        /// page opens with.
        /// </summary>
        protected Point? _webBrowserScroll = null;
        bool dataSetting = false;

        // コンストラクタ
        public SubPageReport()
            : base()
        {
            this.ElementHandlers = new List<object>();

            ToolStrip outerTools = new ToolStrip()
            {
                GripStyle = ToolStripGripStyle.Hidden,
                Stretch = true
            };

            MyContainer = new ToolStripContainer()
            {
                Dock = DockStyle.Fill,
            };
            MyContainer.TopToolStripPanel.Controls.Add(outerTools);

            mvarDirectory = ADSystem.GetExePath("");
            brs = new WebBrowser()
            {
                AllowWebBrowserDrop = true,
                Dock = DockStyle.Fill,
                ObjectForScripting = SysAD.MainForm,
            };
            _tableViewMenu = new ReportViewButton(brs);

            ToolStripButton btn = new ToolStripButton() { Image = SSRM.refresh_16xLG };
            btn.Click += Refresh_Click;
            ToolStripButton btnFind = new ToolStripButton() { Image = SSRM.FindResults_16x };
            btnFind.Click += Find_Click;


            outerTools.Items.AddRange(new ToolStripItem[] {
                SysAD.Info.SelectedLandComboBox,
                btn,
                btnFind,
                _tableViewMenu,
            });
            MyContainer.ContentPanel.Controls.Add(brs);
            Content = MyContainer;
            brs.Navigating += Brs_Navigating;
            brs.DocumentCompleted += Brs_DocumentCompleted;
            brs.PreviewKeyDown += Brs_PreviewKeyDown;
            SysAD.Infomation.PropertyChanged += Infomation_PropertyChanged;
        }

        private void Brs_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Escape while a picture is shown only clears the selected picture and does nothing
            // else.
            if(SysAD.MainForm.SelectedPictureBox.Visible && e.KeyCode == Keys.Escape)
            {
                //Brxを非表示にする
                SysAD.MainForm.SelectedPicture = null;
                return;
            }

            switch (e.KeyCode)
            {
                case Keys.F4:
                    _tableViewMenu.ShowDropDown();
                    if (brs.Document == null) break;
                    // Selects the first section item whose table starts at or below the current
                    // scroll top: with ScrollTop 1200 and tables 01, 02, 03 at tops 0, 800, 1500,
                    // items 01 and 02 are skipped and 03 is selected. Entries whose text does not
                    // start with a number are skipped.
                    foreach (ToolStripItem t in _tableViewMenu.DropDownItems)
                    {
                        ToolStripMenuItem mnu;
                        if((mnu = t as ToolStripMenuItem) != null && int.TryParse(t.Text.Substring(0,2),out int t1))
                        {
                            var elm = brs.Document.GetElementById(string.Format("{0:D2}Table", t1));
                            if (elm.OffsetRectangle.Top < brs.Document.Body.ScrollTop)
                                continue;
                            t.Select();
                            break;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        private void Find_Click(object sender, EventArgs e)
        {
            brs.Focus();
            // The browser takes focus first so the Ctrl+F keystroke goes to it.
            SendKeys.Send("^f");
        }

        // "更新"ボタン押下時
        private void Refresh_Click(object sender, EventArgs e)
        {
            // Saves the scroll position only when a page is loaded; Brs_DocumentCompleted restores
            // it after the reload.
            if(brs.Document != null)
                _webBrowserScroll = new Point(brs.Document.Body.ScrollLeft, brs.Document.Body.ScrollTop);
            brs.Navigate(Path.Combine(mvarDirectory, "Report.html"));
        }

        // WebBrowserの読み込みが完了したとき
        private void Brs_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (!dataSetting)
            {
                HtmlDocument doc = brs.Document;
                ElementHandlers.Clear();
                if (SysAD.Info.SelectedLand != null)
                {
                    // Set while binding so that a completed load arriving during binding skips its
                    // work; Brs_Navigating also clears it for each new navigation.
                    dataSetting = true;
                    brs.SuspendLayout();

                    TargetObject.CLand cland = SysAD.Info.SelectedLand;
                    if (cland.Element is ReportDocument.Land land)
                    {
                        土地HtmlBinder binder = new 土地HtmlBinder(land, doc, ElementHandlers);
                        land.Binder = binder;
                    }
                    brs.ResumeLayout();
                    dataSetting = false;
                }

                try
                {
                    // The first twelve drop-down items are the section items in menu order; each
                    // sets the visibility of its NNTableInside element from its check mark, so
                    // hidden sections stay hidden after a reload.
                    for (int i = 0; i < 12; i++)
                    {
                        ToolStripMenuItem t;
                        if ((t = _tableViewMenu.DropDownItems[i] as ToolStripMenuItem) != null)
                        {
                            if (int.TryParse(t.Text.Substring(0, 2), out int t1) && t1 > 0)
                            {
                                new HtmlElementHelper(doc.GetElementById(string.Format("{0:D2}TableInside", t1))) {
                                    Visible = t.Checked
                                };
                            }
                        }
                    }
                    if (_webBrowserScroll.HasValue && brs.Document != null)
                    {
                        brs.Document.Body.ScrollLeft = _webBrowserScroll.Value.X;
                        brs.Document.Body.ScrollTop = _webBrowserScroll.Value.Y;
                        // Cleared after use so that a later load not preceded by a save keeps the
                        // page's own position.
                        _webBrowserScroll = null;
                    }
                }
                catch (Exception exp)
                {
                    MsgBox.Show(exp, "");
                }
                // In the four elements 05TBInputCol0 to 05TBInputCol3, every point value in the
                // style becomes zero, so "WIDTH: 120pt" becomes "WIDTH: 0pt". This runs after the
                // try block, outside its error handling.
                foreach (var id in new string[] { "0", "1", "2", "3" })
                {
                    var ele = doc.GetElementById("05TBInputCol" + id);
                    ele.Style = System.Text.RegularExpressions.Regex.Replace(ele.Style, @"\d+pt", "0pt");
                }
            }
        }

        //SelectedLandが変更された時
        private void Infomation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SelectedLand":
                    // Saves the scroll position when a page with a body is loaded, then reloads
                    // the report for the newly selected land.
                    if (brs.Document != null && brs.Document.Body != null)
                        _webBrowserScroll = new System.Drawing.Point(brs.Document.Body.ScrollLeft, brs.Document.Body.ScrollTop);
                    brs.Navigate(Path.Combine(mvarDirectory, "Report.html"));
                    break;
                default:
                    break;
            }
        }

        // WebBrowserのリンクを押下したときの処理
        private void Brs_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // Each navigation clears dataSetting so the coming load always binds.
            this.dataSetting = false;
        }

        private void CallGridRowHeaderMouseClick()
        {
            TargetObject.CLand land = SysAD.Infomation.SelectedLand;
        }

        public override object DoCommand(string Command, params object[] Param)
        {
            switch (Command)
            {
                case "印刷":
                    brs.ShowPrintPreviewDialog();
                    break;
                case "Excel出力":
                    {
                        SelectLandsToExcelForm form = new SelectLandsToExcelForm(1);
                        form.ShowDialog();
                        break;
                    }
                case "選択土地の変更":
                    CallGridRowHeaderMouseClick();
                    break;
                default:
                    break;
            }

            // Every command, including the ones handled above, is also passed to the base page,
            // and the base page's result is returned.
            return base.DoCommand(Command, Param);
        }

        private void SetElementAttribute(HtmlElementCollection all, string name, string attributename, string value)
        {
            HtmlElementCollection tes = all.GetElementsByName(name);
            tes[0].SetAttribute(attributename, value);
        }

        private string GetElementAttribute(HtmlElementCollection all, string name)
        {
            HtmlElementCollection tes = all.GetElementsByName(name);
            return tes[0].GetAttribute("value");
        }

        public void Next()
        {
        }
    }
}
