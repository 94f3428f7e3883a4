/*
 * Tab page 写真加工 that fills itself with a picture editor and hides itself again when the editor
 * raises Close.
 */
using System;
using System.Windows.Forms;
using MinoLia;
using SiteSurveyReportMaker.SideTools;

namespace SiteSurveyReportMaker
{
    public class SubPagePicture : TabPageBase
    {
        protected SideToolPictureEditer editer;

        // コンストラクタ
        public SubPagePicture()
            : base()
        {
            Text = "写真加工";
            Name = "写真加工";
            editer = new SideToolPictureEditer()
            {
                Dock = DockStyle.Fill,
            };
            editer.Close += Editer_Close;
            Content = editer;
        }

        private void Editer_Close(object sender, EventArgs e)
        {
            SysAD.Info.SubPages.SetVisible("写真加工", false);
        }
        public override object DoCommand(string Command, params object[] Param)
        {
            switch (Command)
            {
                case "加工":
                    // "加工" expects the photo's Guid as the first parameter and loads that photo
                    // into the editor; other commands go to the base page.
                    editer.SetPicture((Guid)Param[0]);
                    break;
                default:
                    return base.DoCommand(Command, Param);
            }
            // Handled commands return null.
            return null;
        }
    }
}
