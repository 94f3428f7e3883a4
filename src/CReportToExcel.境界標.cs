/*
 * Gathers the structure points of the lots and writes them to the workbook, either on the main
 * sheet or on the attachment sheet, chosen by the land's 別紙07 attribute. Nothing is written when
 * no points are found.
 */
using System;
using System.Collections.Generic;


using MinoLia;

namespace SiteSurveyReportMaker
{
    public partial class CReportToExcel : CDataToExcel
    {
        private void SetTable07() {

            _structurePointIDList = new List<ReportDocument.StructurePoint>();
            // Only the first lot typed 対象地 or その他 contributes points, because the break ends the
            // loop after it.
            foreach(ReportDocument.Lot lot in mvarLand.Land.Lot) {
                if(lot.LotType == ReportDocument.LotType.対象地 || lot.LotType == ReportDocument.LotType.その他) {
                    foreach(ReportDocument.StructurePoint addPoint in lot.PointList) {
                        if(!_structurePointIDList.Contains(addPoint)) _structurePointIDList.Add(addPoint);
                    }
                    break;
                }
            }
            // Points of every 求積地 lot are appended after those, skipping duplicates.
            foreach(ReportDocument.Lot lot in mvarLand.Land.Lot) {
                if(lot.LotType == ReportDocument.LotType.求積地) {
                    foreach(ReportDocument.StructurePoint addPoint in lot.PointList) {
                        if(!_structurePointIDList.Contains(addPoint)) _structurePointIDList.Add(addPoint);
                    }
                }
            }

            if(_structurePointIDList.Count > 0) {
                if(mvarLand.Land.GetAttributeHelper<bool>("別紙07", false)) {
                    excelCell[(104 + ICnt), 17] = SetBoolean("別紙のとおり", (104 + ICnt), 17);

                    // Writes to sheet 2 from row 2, then releases it and restores sheet 1 and its
                    // Cells so later writes go to the main sheet.
                    excelSheet = excelSheets[2];
                    excelCell = excelSheet.Cells;
                    excelCell[1, 17] = SetBoolean("別紙のとおり", 1, 17);

                    SetImageList07(_structurePointIDList, 0, 2, 2, false);

                    _releaseObject(excelCell);
                    _releaseObject(excelSheet);
                    excelSheet = excelSheets[1];
                    excelCell = excelSheet.Cells;
                } else {
                    // Points go on the main sheet at row 105 shifted by ICnt, and the unused
                    // attachment sheet is deleted.
                    SetImageList07(_structurePointIDList, ICnt, 105, 2, true);
                    // Alerts are switched off so Excel does not ask for confirmation on Delete.
                    excelApp.DisplayAlerts = false;
                    if(excelSheets[2].Delete != true)
                        MsgBox.Show("別紙の削除処理に失敗しました。", "");
                    else
                        b別紙07削除 = true;
                    excelApp.DisplayAlerts = true;
                    _releaseObject(excelSheet);
                    excelSheet = excelSheets[1];
                }
            }
        }
    }
}
