/*
 * Defines the land-list ribbon page. The constructor builds import, export and report groups of
 * buttons, and DoCommand maps the clicked button's text to a form dialog or an Excel export. After
 * any recognised command the land-list ribbon is made active again; unrecognised text returns
 * without that step.
 */
using System;
using System.Windows.Forms;
using SiteSurveyReportMaker.TargetObject;

namespace SiteSurveyReportMaker.Pages.LandRegister
{
	/// <summary>
	/// 土地一覧リボン
	/// </summary>
	public class RibbonLandRegister : RibbonPageEX
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public RibbonLandRegister()
		{
			Text = "土地一覧≫";
			Name = "土地一覧";
			ViewPage = SysAD.Pages.GetPage("PageEdit");

			// Blank picture boxes act as vertical spacing inside the report group.
			PictureBox SeparateImageH = new PictureBox { BorderStyle = BorderStyle.None, Height = 40 };
			PictureBox SeparateImageH2 = new PictureBox { BorderStyle = BorderStyle.None, Height = 20,Width = 150 };
			
			AddGroup("インポート", 
				AddButton("自由フォーム  ", SSRM.folder_Open_16xLG),
				AddButton("固定フォーム  ", SSRM.folder_Open_16xLG)
				);

			AddGroup("エクスポート",
				AddButton("Excel出力  ", SSRM.folder_Open_16xLG)
				);

			AddGroup("帳票関連",
				AddButton("用地総括表出力(全筆)  ", SSRM.Exit_16x)
				,AddButton("用地総括表出力(対象地のみ)  ", SSRM.Exit_16x)
				,SeparateImageH
				,AddButton("土地の登記記録調査表一覧  ", SSRM.Exit_16x)
				,SeparateImageH2
				);
		}

		
		/// <summary>
		/// コマンド実行
		/// </summary>
		/// <param name="sender">コマンドボタン</param>
		/// <param name="e">e</param>
		public override void DoCommand(object sender, EventArgs e)
		{
			string CmdText = ConvCommand(sender);
			// Button captions carry trailing spaces, such as "自由フォーム  ", so the text is trimmed
			// before matching.
			switch (CmdText.TrimEnd())
			{
			case "ファイル作成":
			case "自由フォーム":
				// IOForm gets 1 for the free-form import and 2 for the fixed-form import.
				new IOForm(1).ShowDialog();
				break;
			case "固定フォーム":
				new IOForm(2).ShowDialog();
				break;
			case "Excel出力":
				CImportExcel excel = new CImportExcel();
				excel.Export固定フォーム();
				break;
			case "用地総括表出力(全筆)":
				// The second argument is 0 for the all-parcels button and 1 for the target-only
				// button below.
				CLandSummaryToExcel land = new CLandSummaryToExcel(@"LandSummaryTable.xlsx", 0);
				land.ReportToExcel();
				break;
            case "用地総括表出力(対象地のみ)":
                CLandSummaryToExcel Land = new CLandSummaryToExcel(@"LandSummaryTable.xlsx", 1);
                Land.ReportToExcel();
                break;
            case "土地の登記記録調査表一覧":
				CRecordListToExcel record = new CRecordListToExcel(@"RegistrationRecordList.xlsx");
				record.ReportToExcel();
				break;

            default:
				return;
			}

			// Uses the same name that the constructor assigns to Name.
			SysAD.MainRibbon.SetActiveRibbon("土地一覧");
		}

		/// <summary>
		/// 現在アクティブページが切り替え許可条件
		/// </summary>
		public override bool CanSelectAndOpen
		{
			get
			{
				// The page can be opened only while a document is loaded.
				return SysAD.Document != null;
			}
		}
	}
}
