/*
 * Builds the edit page as a tab control holding four named sub-pages and routes ribbon commands to
 * them. The shared SubPages list is also published in SysAD.Info. Active selects a sub-page from
 * the command text and opens the surrounding splitter panels. DoCommandEx either writes an Excel
 * report for SysAD.Info.SelectedLand or forwards the command to the sub-page keyed by target.
 */
using System.Windows.Forms;
using MinoLia.CustomControl.Ribbon;
using SiteSurveyReportMaker.Sima;

namespace SiteSurveyReportMaker
{
    /// <summary>
    /// 編集ページ（実地調査書、立会証明書、SIMA、写真加工のサブページを持つ）
    /// </summary>
    public class PageEdit : PageBase
    {
        protected TabControlEX _tab;

        public SubPages SubPages { get; }

        public PageEdit() : base()
        {
            _tab = new TabControlEX("PageEdit") { Dock = DockStyle.Fill };
            Controls.Add(_tab);

            SubPages = new SubPages(_tab);
            // SysAD.Info.SubPages and this property refer to the same dictionary, so pages added
            // below are reachable through both.
            SysAD.Info.SubPages = SubPages;
            SubPages.Add("実地調査書", new SubPageReport());
            SubPages.Add("立会証明書", new SubPageWitnessCertificate());
            SubPages.Add("SIMA", new SubPageSIMA());
            // The picture page is registered but not added to the tab control, so it stays hidden
            // until SubPages.SetVisible shows it.
            SubPages.Add("写真加工", new SubPagePicture(), false);
        }

        /// <summary>
        /// リボンの名前または表示名に応じたサブページを開く
        /// </summary>
        public override void Active(string Command = "")
        {
            // A command that matches none of the cases leaves the current tab as it is, but the
            // panels below are still opened.
            switch (Command)
            {
                case "土地実地調査書":
                case "実地調査書≫":
                    SubPages.SetVisible("実地調査書", true);
                    break;
                case "立会証明書":
                case "立会証明書≫":
                    SubPages.SetVisible("立会証明書", true);
                    break;
                case "SIMA":
                    SubPages.SetVisible("SIMA", true);
                    break;
            }
            // Panel2 of the main splitter and Panel1 of the parent container are uncollapsed for
            // every command, even when no tab matched.
            SysAD.MainForm.BaseSplitter.Panel2Collapsed = false;
            if (ParentContainer != null) ParentContainer.Panel1Collapsed = false;
        }

        /// <summary>
        /// Re-activates whichever sub-page is selected; nothing happens when no tab is selected or
        /// the selected tab is not a TabPageBase.
        /// </summary>
        public override void InitDocumentData()
        {
            (_tab.SelectedTab as TabPageBase)?.Active();
        }

        /// <summary>
        /// リボンのコマンドをサブページに渡す
        /// </summary>
        public object DoCommandEx(string target, string command)
        {
            // Only command is trimmed; target must match a case or a key exactly.
            command = command.Trim();
            switch (target)
            {
                // Both report cases use SysAD.Info.SelectedLand and a fixed template file name,
                // ignore command, and return null.
                case "SelectReport":
                    new CReportToExcel(SysAD.Info.SelectedLand, "SiteSurveyReport.xlsx").ReportToExcel();
                    return null;
                case "SelectCertificate":
                    new CCertificateToExcel(SysAD.Info.SelectedLand, "WitnessCertificate.xlsx").ReportToExcel();
                    return null;
                default:
                    // An unknown target gives null rather than KeyNotFoundException, because the
                    // SubPages indexer returns null for missing keys.
                    return SubPages[target]?.DoCommand(command);
            }
        }
    }
}
