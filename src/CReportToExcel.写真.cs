
/*
 * Places the photo attachment: if flagged, the main sheet is marked and images go to a separate
 * sheet; otherwise images fill the main sheet and that sheet is deleted.
 */
namespace SiteSurveyReportMaker
{
	public partial class CReportToExcel : CDataToExcel
	{
		private void SetTable11()
		{
			//Set EXCEL table
			if (mvarLand.Land.GetAttributeHelper<bool>("別紙11", false))
			{
				excelCell.Cells[152 + ICnt, 17] = SetBoolean("別紙のとおり", 152 + ICnt, 17);
				int iCnt = 0;

				excelSheet = (b別紙07削除) ? excelSheets[2] : excelSheets[3];
				excelCell = excelSheet.Cells;

				excelCell.Cells[1, 17] = SetBoolean("別紙のとおり", 1, 17);

				SetImageList11(iCnt, 1, 3, false);

				_releaseObject(excelCell);
				_releaseObject(excelSheet);

				// Returns to the first sheet so later writes land on the main sheet.
				excelSheet = excelSheets[1];
				excelCell = excelSheet.Cells;
			}
			else
			{
				SetImageList11(ICnt, 153, 4, true);

				// Turns alerts off so Excel's delete confirmation cannot block, then restores
				// them.
				excelApp.DisplayAlerts = false;

				dynamic deleted;
				if (b別紙07削除)
					deleted = excelSheets[2].Delete;
				else
					deleted = excelSheets[3].Delete;

				if (deleted != true) MinoLia.MsgBox.Show("別紙の削除処理に失敗しました。", "");

				excelApp.DisplayAlerts = true;

				_releaseObject(excelSheet);

				excelSheet = excelSheets[1];
			}
		}
	}
}
