/*
 * Fills a five-row Excel block per structure point with its name, 境界標 value, status flags, two
 * photos and their dates and notes. Before each point is written, whole rows are copied and
 * inserted so a spare five-row block follows, and nICnt moves down five rows per point. Info.画像表示数
 * picks which block is copied, the picture routine and a one-column picture shift. After the loop,
 * one five-row block is deleted again.
 */
using System;
using System.Collections.Generic;
using static SiteSurveyReportMaker.SysAD;
using System.Windows.Forms;
using SiteSurveyReportMaker;
using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker
{
    public partial class CReportToExcel : CDataToExcel
    {
        /// <summary>
        /// nICnt is a row offset below rowno that advances five per written point. When b is true,
        /// the shared ICnt counter is moved by the same amounts. Points whose ID was already
        /// handled are skipped, so a repeated ID adds no rows.
        /// </summary>
        private void SetImageList07(System.Collections.Generic.List<SiteSurveyReportMaker.ReportDocument.StructurePoint> StructurePointList, int nICnt, int rowno, int colno, bool b = true)
        {
            int nRowCounter = 1;

            // Records handled IDs so each point ID is written once.
            System.Collections.Generic.List<long> IDlist = new System.Collections.Generic.List<long>();

            // 画像表示の印影差し替え用
            int nOffset = 0;
            dynamic range = null;

            foreach (SiteSurveyReportMaker.ReportDocument.StructurePoint localStructurePoint in StructurePointList)
            {
                if (!IDlist.Contains(localStructurePoint.ID))
                {
                #region 画像表示の印影差し替え用
                    range = null;
                    switch (Info.画像表示数)
                    {
                        case 3:
                                nOffset = -1;
                                // Ranges such as "15:19" are whole-row addresses. With rowno 10
                                // and nICnt 0, rows 15:19 are copied and inserted at rows 10:14,
                                // which pushes the existing rows down.
                                range = excelSheet.Range[string.Format("{0}:{1}", rowno + nICnt + 5, rowno + 9 + nICnt)];//3つ対応
                                range.Copy();
                                range = excelSheet.Range[string.Format("{0}:{1}", rowno + nICnt , rowno + 4 + nICnt)];
                                range.Insert();//3つ対応
                                break;

                        default:
                                nOffset = 0;
                                // With rowno 10 and nICnt 0, rows 10:14 are copied and inserted at
                                // rows 15:19, so a copy of the current block lies below it before
                                // it is filled.
                                range = excelSheet.Range[string.Format("{0}:{1}", rowno + nICnt , rowno + 4 + nICnt)];//3つ対応
                                range.Copy();
                                range = excelSheet.Range[string.Format("{0}:{1}", rowno + nICnt + 5, rowno + 9 + nICnt)];
                                range.Insert();//3つ対応
                                break;
                    }
                #endregion
                }

                // Same test as above, so cells are filled only for the IDs that just got rows
                // inserted.
                if (!IDlist.Contains(localStructurePoint.ID))
                {
                    PointSIMA pointSima;

                    pointSima = Document.Points.GetPointSIMA(localStructurePoint.ID);

                    excelCell[rowno + nICnt + 1, colno] = "'" + pointSima.BaseName;

                    excelCell[rowno + nICnt + 1, colno + 4] =  pointSima.境界標;
                    // Each of these four calls writes to the same cell, colno + 8 on the name row.
                    excelCell[rowno + nICnt + 1, colno + 8] =   SetBoolean (pointSima, "新設", (rowno + nICnt + 1), colno + 8);
                    excelCell[rowno + nICnt + 1, colno + 8] =   SetBoolean (pointSima, "既存", (rowno + nICnt + 1), colno + 8);
                    excelCell[rowno + nICnt + 1, colno + 8] =   SetBoolean (pointSima, "復元", (rowno + nICnt + 1), colno + 8);
                    excelCell[rowno + nICnt + 1, colno + 8] =   SetBoolean (pointSima, "入替え", (rowno + nICnt + 1), colno + 8);
                    excelCell[rowno + nICnt + 1, colno + 11] =  localStructurePoint.確認の状況;

                    string sFarawayImagePath="";
                    string sNearImagePath="";

                    #region 画像表示の印影差し替え用
                    switch (Info.画像表示数) {
                        case 3:
                             sFarawayImagePath = GetImagePath(pointSima.遠景ID, pointSima.遠景Path);
                             // The 遠景 photo goes four columns right of colno and the 近景 photo 24
                             // columns right. Both are shifted one column left when nOffset is -1.
                             SetPicture2(sFarawayImagePath,  rowno + 2 + nICnt, colno + 4 + nOffset);
                             sNearImagePath = GetImagePath(pointSima.近景ID, pointSima.近景Path);
                             SetPicture2(sNearImagePath,  rowno + 2 + nICnt, colno + 24 + nOffset);
                          break;

                        default:
                            sFarawayImagePath = GetImagePath(pointSima.遠景ID, pointSima.遠景Path);
                            SetPicture( sFarawayImagePath,  rowno + 2 + nICnt, colno + 4 + nOffset);
                            sNearImagePath = GetImagePath(pointSima.近景ID, pointSima.近景Path);
                            SetPicture(sNearImagePath,  rowno + 2 + nICnt, colno + 24 + nOffset);
                            break;
                    }
                    #endregion

                    excelCell[rowno + 3 + nICnt,  colno + 8] =  CnvDateTime(pointSima.遠景撮影日);
                    excelCell[rowno + 3 + nICnt,  colno + 28] =  CnvDateTime(pointSima.近景撮影日);
                    excelCell[rowno + 4 + nICnt,  colno + 8] =  pointSima.遠景備考;
                    excelCell[rowno + 4 + nICnt,  colno + 28] =  pointSima.近景備考;

                    IDlist.Add(localStructurePoint.ID);

                    nRowCounter++;
                    // Advances to the next five-row block.
                    nICnt += 5;
                    if (b) ICnt += 5;
                }
            }

            // Written ten rows below the final offset, after all point blocks.
            excelCell[rowno + 10 + nICnt, colno + 6] = mvarLand.Land.AnotherNecessaryItem.InnerText;

            #region 画像表示の印影差し替え用(画像表示数３つの時) 画像表示数言えの影１つを削除する
                // Removes one five-row block at the final offset and takes five back off ICnt when
                // b is true. Case 3 deletes rows nICnt..nICnt+4; the default deletes
                // nICnt+5..nICnt+9.
                switch (Info.画像表示数) {
                    case 3:
                        range = null;
                        range = excelSheet.Range[string.Format("{0}:{1}", rowno + nICnt, rowno + 4 + nICnt)];//3つ対応
                        range.Delete();
                        if (b) ICnt -= 5;
                        break;

                    default:
                        range = null;
                        range = excelSheet.Range[string.Format("{0}:{1}", rowno + nICnt + 5, rowno + 9 + nICnt)];
                        range.Delete();
                        if (b) ICnt -= 5;
                        break;
                }
            #endregion

            // Only the last range held is passed to _releaseObject.
            _releaseObject(range);
            IDlist.Clear();
        }
    }
}
