/*
 * Ribbon page for the witness certificate that views the "PageEdit" page and keeps its "立会証明書"
 * subpage. It offers an Excel export dialog for the certificate form and a button that forwards
 * "SelectCertificate" to the edit page.
 */
using System;
using System.Windows.Forms;
using MinoLia.CustomControl.Ribbon;

namespace SiteSurveyReportMaker
{
    public class Ribbon立会証明書 : RibbonPageEX
    {
        protected TabPageBase mvarSubPage;

        public Ribbon立会証明書()
        {
            Text = "立会証明書≫";
            ViewPage = SysAD.Pages.GetPage("PageEdit");

            mvarSubPage = ((PageEdit)ViewPage).SubPages["立会証明書"];

            RibbonButton btnExcelExp  = AddButton("Excel出力", SSRM.ApplicationGroup_16x);
            RibbonButton btnPrint = AddButton("選択土地の出力     ", SSRM.Exit_16x);
            contentPanel.Controls.AddRange(new Control[] { AddGroupLabel("- 出力関連 -"), btnExcelExp,btnPrint });
        }

        public override void DoCommand(object sender, EventArgs e)
        {
            var cmdName = ConvCommand(sender);
            // The print button's text ends in spaces, so the command name is trimmed to match the
            // case label. The untrimmed name is still what gets passed on.
            switch (cmdName.TrimEnd())
            {
                case ("Excel出力"):
                    SelectLandsToExcelForm f = new SelectLandsToExcelForm((int)SelectLandsToExcelForm.様式.立会証明書);
                    f.ShowDialog();
                    break;
                case ("選択土地の出力"):
                    if (ViewPage is PageEdit edt) edt.DoCommandEx("SelectCertificate",cmdName);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Selecting and opening is allowed only while a document is loaded.
        /// </summary>
        public override bool CanSelectAndOpen => SysAD.Document != null;
    }
}
