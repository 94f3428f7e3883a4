/*
 * Ribbon tab that shows the PageFiles page. DoCommand matches three command names, takes no action
 * for any of them, and always ends by showing the trial-version message.
 */
using System;

using MinoLia;
using MinoLia.CustomControl.Ribbon;

namespace SiteSurveyReportMaker.Pages.Files
{
	/// <summary>
	/// リボンファイル
	/// </summary>
	public class RibbonFile : RibbonPage
	{
		public RibbonFile()
		{			
			hasView = false;
			this.Text = "ファイル≫";
			this.Name = "RibbonFile1";

			// The page is looked up once here, so PageFiles must already be registered when this
			// ribbon is built.
			ViewPage = SysAD.Pages.GetPage("PageFiles");
		}

		public override bool CanSelectAndOpen => true;

		public override void DoCommand(object sender, EventArgs e)
		{
			switch(ConvCommand(sender))
			{
				case "現場フォルダ作成":
					break;

				case "現場フォルダを開く":
					break;

				case "現場を保存":
					break;
			}

			MsgBox.Show("試用版では利用できない機能です。", "メッセージ");

		}
	}

}
