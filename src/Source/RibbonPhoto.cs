using System;
using MinoLia.CustomControl.Ribbon;
using System.Windows.Forms;

namespace SiteSurveyReportMaker
{
    public class RibbonPhoto : CommonRibbonPage
    {
        public RibbonPhoto()
        {
            Text = "写真≫";
            ViewPage = SysAD.Pages.GetPage("PageEdit");
            _RelationPage = "PhotoView";
            AddGroup("名前規則取込", AddTextBox("遠景写真接尾", 150, new System.Windows.Forms.Binding("Text", SysAD.Info, "遠景写真接尾")),
                                     AddTextBox("近景写真接尾", 150, new System.Windows.Forms.Binding("Text", SysAD.Info, "近景写真接尾")),
                                     AddTextBox("立会写真接尾", 150, new System.Windows.Forms.Binding("Text", SysAD.Info, "立会写真接尾")));
        }
        public override void DoCommand(object sender, EventArgs e)
        {
            base.DoCommand(sender, e);
        }
        public override bool CanSelectAndOpen
        {
            get
            {
                return SysAD.Document != null;
            }
        }
    }
}
