/*
 * Ribbon page for photo work that edits three photo-name suffix settings held in SysAD.Info and
 * can be opened only while a document is loaded.
 */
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
            RibbonTextBox t1, t2, t3;
            // Each box is bound to the SysAD.Info property of the same name; ReadValue on a
            // Document change pulls the new values into the boxes.
            AddGroup("名前規則取込", t1 = AddTextBox("遠景写真接尾", 150, new System.Windows.Forms.Binding("Text", SysAD.Info, "遠景写真接尾")),
                                     t2 = AddTextBox("近景写真接尾", 150, new System.Windows.Forms.Binding("Text", SysAD.Info, "近景写真接尾")),
                                     t3 = AddTextBox("立会写真接尾", 150, new System.Windows.Forms.Binding("Text", SysAD.Info, "立会写真接尾")));
            // 現場が変わったら接尾を読み直す
            SysAD.Info.PropertyChanged += (s, e) => { if (e.PropertyName == "Document") foreach (var t in new[] { t1, t2, t3 }) t.DataBindings[0].ReadValue(); };
        }
        /// <summary>
        /// Adds nothing to the base command handling.
        /// </summary>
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
