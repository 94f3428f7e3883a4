/*
 * Hosts a WebBrowser that shows WitnessCertificate.html from the executable's folder and binds the
 * selected land to it. A SelectedLand change triggers navigation. When loading completes, handler
 * objects are cleared and a 立会証明HtmlBinder is built over the loaded document and stored on the
 * land. A Document change binds the selected-land combo box to the lands table, showing 地番 and
 * using ID as the value.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;

namespace SiteSurveyReportMaker
{
    public class SubPageWitnessCertificate : TabPageBase
    {
        // インスタンス変数と生成子
        protected Label label;
        protected ToolStripContainer MyContainer;
        protected string mvarDirectory;
        protected WebBrowser brs;
        protected List<Object> ElementHandlers;
        private bool dataSetting = false; // ImposeBinderを割り付ける際のガード

        public SubPageWitnessCertificate()
        {
            ElementHandlers = new List<object>();
            ToolStrip MyToolBar = new ToolStrip
            {
                GripStyle = ToolStripGripStyle.Hidden,
                Stretch = true
            };
            MyContainer = new ToolStripContainer { Dock = DockStyle.Fill };
            MyContainer.TopToolStripPanel.Controls.Add(MyToolBar);
            mvarDirectory = MinoLia.ADSystem.GetExePath("");
            // ObjectForScripting exposes the main form to page script through window.external.
            brs = new WebBrowser
            {
                AllowWebBrowserDrop = true,
                Dock = DockStyle.Fill,
                ObjectForScripting = SysAD.MainForm
            };
            // ブラウザのコントロールーコンテナへの接着
            MyContainer.ContentPanel.Controls.Add(brs);
            Content = MyContainer;

            brs.DocumentCompleted += Brs_DocumentCompleted;
            SysAD.Infomation.PropertyChanged += Infomation_PropertyChanged;
        }

        private void Brs_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // A completed event raised while a binder is being built is ignored until the flag is
            // cleared at the end.
            if (!dataSetting)
            {
                dataSetting = true;   // ガードスイッチON
                HtmlDocument doc = brs.Document;
                // Elementハンドラクラス配列の開放
                ElementHandlers.Clear();
                // 指定土地のBinderを探し、そのBinderを展開させるとともに
                // インスタンス変数にも格納する。
                if (SysAD.Info.SelectedLand != null)
                {
                    var targetLand = SysAD.Info.SelectedLand;
                    // Only ReportDocument.Land elements get a binder; any other element leaves
                    // nothing bound.
                    if (targetLand.Element is ReportDocument.Land land)
                    {
                        land.Binder = new HtmlBinders.立会証明HtmlBinders.立会証明HtmlBinder(land, doc, ElementHandlers);
                    }
                }

                dataSetting = false;   // ガードスイッチOFF
            }
        }

        private void Infomation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case (nameof(SysAD.Info.SelectedLand)):
                    // This reloads the page even if it is already shown; binding happens later, in
                    // DocumentCompleted, after the load.
                    brs.Navigate(MinoLia.ADSystem.GetExePath(@"WitnessCertificate.html"));
                    break;
                case (nameof(SysAD.Info.Document)):
                    if (SysAD.Info.SelectedLandComboBox.Control is ComboBox cbo)
                    {
                        cbo.DisplayMember = "地番";
                        cbo.ValueMember = "ID";
                        // DataSource is set after DisplayMember and ValueMember, so the list binds
                        // once with both already in place.
                        cbo.DataSource = SysAD.Document.Lands.Table;
                    }
                    break;
            }
        }
    }
}
