/*
 * Ribbon page for the land site-survey report that offers template and output buttons plus an
 * image-count box bound to SysAD.Info, and forwards output commands to the PageEdit page. It can
 * be opened only while a document is loaded.
 */
using System;
using MinoLia.CustomControl.Ribbon;
using System.Windows.Forms;
using MinoLia;
using SiteSurveyReportMaker.HtmlBinders.土地HtmlBinders;
using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker
{
    public class RibbonReport : RibbonPageEX
    {
        protected TabPageBase mvarSubPage;

        #region コンストラクタ

        public RibbonReport()
            : base()
        {
            this.Name = "土地実地調査書";
            this.Text = "実地調査書≫";
            ViewPage = SysAD.Pages.GetPage("PageEdit");
            mvarSubPage = (ViewPage as PageEdit).SubPages["土地リスト"];
            //（１）書式作成
            RibbonButton systemTemplate = this.AddButton("システムテンプレートに保存", SSRM.Exit_16x);
            RibbonButton siteTemplate = this.AddButton("現場テンプレートに保存", SSRM.Exit_16x);
            RibbonButton template = this.AddButton("テンプレートの選択", SSRM.Exit_16x);
            this.AddGroup("テンプレート", systemTemplate, siteTemplate, template);

            //（２）出力関連
            RibbonButton excelOutput = this.AddButton("Excel出力     ", SSRM.Exit_16x);
            RibbonButton selectedLandOutput = this.AddButton("選択土地の出力     ", SSRM.Exit_16x);
            this.AddGroup("出力関連", excelOutput, selectedLandOutput, AddTextBox("画像表示数(3～4)", 150, new Binding("Text", SysAD.Info, "画像表示数")));
        }
        #endregion

        public override bool CanSelectAndOpen
        {
            get
            {
                return SysAD.Document != null;
            }
        }

        // ボタンクリック時
        public override void DoCommand(object sender, EventArgs e)
        {
            string command = ConvCommand(sender);

            // Button labels carry trailing spaces, so the command is trimmed for matching while
            // the untrimmed text in command is what DoCommandEx receives: "Excel出力     " matches
            // "Excel出力" and is forwarded unchanged with the key 実地調査書.
            switch(ConvCommand(sender).TrimEnd())
            {
                case "ファイル作成":
                    if (ViewPage is PageEdit page) page.DoCommandEx("実地調査書", command);
                    break;
                case "Excel出力":
                    if (ViewPage is PageEdit page2) page2.DoCommandEx("実地調査書", command);
                    break;
                case "選択土地の出力":
                    // Selected-land output goes to the SelectReport handler instead of 実地調査書.
                    if (ViewPage is PageEdit page3) page3.DoCommandEx("SelectReport", command);
                    break;
                default:
                    break;
            }

        }

    }
}
