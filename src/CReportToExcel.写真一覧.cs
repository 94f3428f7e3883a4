/*
 * Fills an Excel sheet with a two-column grid of photos for the land in mvarLand. First come its
 * 現況ID and 立会ID photos side by side, then the WitnessPhoto images of each structure point in
 * _structurePointIDList, then the 立会ID photo of each land from mvarLand.隣接地(). A 写真配置 value
 * records which column was filled last. Once both columns are full, the three rows below are
 * copied and inserted so the next pair gets its own block. Each block shifts later rows by three
 * through nICnt, and through the ICnt field too when b is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Xml;
using System.Net.Mail;

using static SiteSurveyReportMaker.SysAD;
using Microsoft.Win32;

namespace SiteSurveyReportMaker {
    /// <summary>
    /// EXCELへ出力用
    /// </summary>
    public partial class CReportToExcel : CDataToExcel {
        /// <summary>
        /// Each photo slot spans three rows starting at rowno + nICnt: the picture, the date one
        /// row below, and the 地番 label two rows below with a thin border under it. The left slot
        /// uses colno and colno + 4; the right slot uses colno + 20 and colno + 23. nICnt is a
        /// by-value parameter, so only ICnt carries the added rows back to the caller.
        /// </summary>
        private void SetImageList11(int nICnt, int rowno, int colno, bool b = true) {
            Guid? idPic;
            string strImagePath;
            Guid? idPic2;
            string strImagePath2;
            写真配置 写真配置1 = 写真配置.設定なし;

            // Both ids are read from attributes of the land element and turned into file paths by
            // GetImagePath before SetPicture inserts them.
            idPic = GetGuid(mvarLand.Land.GetAttribute("現況ID"));
            idPic2 = GetGuid(mvarLand.Land.GetAttribute("立会ID"));

            strImagePath = GetImagePath(idPic, "");
            SetPicture(strImagePath, rowno + nICnt, colno);     // 画像挿入
            // The date text comes from the 現況撮影日 attribute, read with an empty-string default when
            // it is absent, and passes through CnvDateTime.
            excelCell[rowno + 1 + nICnt, colno + 4] = CnvDateTime(mvarLand.Land.GetAttributeHelper<string>("現況撮影日", ""));
            string s現況地目 = "";
            // The 現況地目 part is appended only when that value is non-empty; otherwise the label
            // ends with the full-width space.
            if (mvarLand.現況地目 != "")
                s現況地目 = "現況地目:" + mvarLand.現況地目;
            else 
                s現況地目 = "";
            excelCell[rowno + 2 + nICnt, colno + 4] = "地番" + mvarLand.地番 + "　" + s現況地目;

            写真配置1 = 写真配置.左;

            strImagePath2 = GetImagePath(idPic2, "");
            SetPicture(strImagePath2, rowno + nICnt, colno + 20);       // 画像挿入
            excelCell[rowno + 1 + nICnt, colno + 23] = CnvDateTime(mvarLand.Land.GetAttributeHelper<string>("立会撮影日", ""));
            excelCell[rowno + 2 + nICnt, colno + 23] = "地番" + mvarLand.地番;

            // The first row is marked full (右) whatever SetPicture returned, so the first photo
            // that follows always opens a new three-row block.
            写真配置1 = 写真配置.右;
            // 罫線
            ExcelDrowBorder(string.Format("B{0}:AO{0}", rowno + 2 + nICnt), CDataToExcel.BorderWeight.Thin);

            #region // 写真の下に文字があるケース

            // objList holds the point IDs already handled, so a point listed more than once is
            // drawn only once.
            if (_structurePointIDList.Count > 0) {
                List<long> objList = new List<long>();

                foreach (SiteSurveyReportMaker.ReportDocument.StructurePoint objPoint in _structurePointIDList) {
                    // Rows rowno+3+nICnt to rowno+5+nICnt are copied and inserted in place,
                    // pushing everything below down and giving the next pair a block with the same
                    // cell layout. Example: with rowno 10 and nICnt 0, rows 13:15 are duplicated,
                    // nICnt becomes 3, and the next picture goes to row 13 in the left slot.
                    if (写真配置1 == 写真配置.右 && !objList.Contains(objPoint.ID)) {
                        //3　行分のスペースを確保する
                        excelSheet.Range[string.Format("{0}:{1}", rowno + 3 + nICnt, rowno + 5 + nICnt)].Copy();
                        excelSheet.Range[string.Format("{0}:{1}", rowno + 3 + nICnt, rowno + 5 + nICnt)].Insert();
                        写真配置1 = 写真配置.設定なし;
                        nICnt += 3;

                        if (b) ICnt += 3;
                    }

                    if (!objList.Contains(objPoint.ID)) {
                        // sim supplies BaseName, the point name written into each label for this
                        // point.
                        SiteSurveyReportMaker.ReportDocument.PointSIMA sim = SysAD.Document.Points.GetPointSIMA(objPoint.ID);

                        // 写真を取得
                        XmlNodeList nodeList = objPoint.SelectNodes("WitnessPhoto");

                        if (nodeList.Count > 0) {
                            foreach (XmlNode wkNode in nodeList) {
                                XmlElement xmlArea = wkNode as XmlElement;

                                if (xmlArea != null && xmlArea.HasAttribute("立会ID")) {
                                    Guid? idPoint;

                                    // A point can hold several photos, so the full-row check
                                    // repeats before each one, not just once per point.
                                    if (写真配置1 == 写真配置.右) {
                                        //3　行分のスペースを確保する
                                        excelSheet.Range[string.Format("{0}:{1}", rowno + 3 + nICnt, rowno + 5 + nICnt)].Copy();
                                        excelSheet.Range[string.Format("{0}:{1}", rowno + 3 + nICnt, rowno + 5 + nICnt)].Insert();
                                        写真配置1 = 写真配置.設定なし;
                                        nICnt += 3;

                                        if (b) ICnt += 3;
                                    }

                                    idPoint = GetGuid(xmlArea.GetAttribute("立会ID"));
                                    strImagePath = GetImagePath(idPoint, "");

                                    // 設定なし or 右 puts the photo in the left slot and moves to 左; 左
                                    // puts it in the right slot and moves to 右. When SetPicture
                                    // returns false, no date, label or border is written and the
                                    // state stays, so the next photo takes the same slot.
                                    switch (写真配置1) {
                                        case 写真配置.設定なし:
                                            if (SetPicture(strImagePath, rowno + nICnt, colno)) {     // 画像挿入
                                                excelCell[rowno + 1 + nICnt, colno + 4] = CnvDateTime(xmlArea.GetAttribute("立会撮影日"));
                                                excelCell[rowno + 2 + nICnt, colno + 4] = "地番" + mvarLand.地番 + "(点名:" + sim.BaseName + ")";

                                                写真配置1 = 写真配置.左;

                                                // 罫線
                                                ExcelDrowBorder(string.Format("B{0}:AO{0}", rowno + 2 + nICnt), CDataToExcel.BorderWeight.Thin);
                                            }
                                            break;
                                        case 写真配置.左:
                                            if (SetPicture(strImagePath, rowno + nICnt, colno + 20)) {       // 画像挿入
                                                excelCell[rowno + 1 + nICnt, colno + 23] = CnvDateTime(xmlArea.GetAttribute("立会撮影日"));
                                                excelCell[rowno + 2 + nICnt, colno + 23] = "地番" + mvarLand.地番 + "(点名:" + sim.BaseName + ")";

                                                写真配置1 = 写真配置.右;

                                                // 罫線
                                                ExcelDrowBorder(string.Format("B{0}:AO{0}", rowno + 2 + nICnt), CDataToExcel.BorderWeight.Thin);
                                            }
                                            break;
                                        case 写真配置.右:
                                            if (SetPicture(strImagePath, rowno + nICnt, colno)) {       // 画像挿入
                                                excelCell[rowno + 1 + nICnt, colno + 4] = CnvDateTime(xmlArea.GetAttribute("立会撮影日"));
                                                excelCell[rowno + 2 + nICnt, colno + 4] = "地番" + mvarLand.地番 + "(点名:" + sim.BaseName + ")";

                                                写真配置1 = 写真配置.左;

                                                // 罫線
                                                ExcelDrowBorder(string.Format("B{0}:AO{0}", rowno + 2 + nICnt), CDataToExcel.BorderWeight.Thin);
                                            }
                                            break;
                                    }

                                    // The ID is added inside the photo loop, so every photo of
                                    // this point is still placed. A later repeat of the same point
                                    // is skipped, while a point with no qualifying photo is never
                                    // added.
                                    objList.Add(objPoint.ID);
                                }
                            }
                        }
                    }
                }

                objList.Clear();
            }

            #endregion

            #region // 隣地の写真

            // Adjacent lands continue the same grid with the shared 写真配置1 and nICnt. An adjacent
            // land's photo can therefore fill the right slot left open by the last structure-point
            // photo.
            foreach (SiteSurveyReportMaker.TargetObject.CLand objLand in mvarLand.隣接地()) {
                // This is the same full-row check as above: it duplicates the next three rows and
                // advances nICnt, and ICnt when b is true, by three.
                if (写真配置1 == 写真配置.右) {
                    //3　行分のスペースを確保する
                    excelSheet.Range[string.Format("{0}:{1}", rowno + 3 + nICnt, rowno + 5 + nICnt)].Copy();
                    excelSheet.Range[string.Format("{0}:{1}", rowno + 3 + nICnt, rowno + 5 + nICnt)].Insert();

                    写真配置1 = 写真配置.設定なし;
                    nICnt += 3;

                    if (b) ICnt += 3;
                }

                // Each adjacent land contributes only its 立会ID photo, and its label carries that
                // land's own 地番 with no point name.
                idPic2 = GetGuid(objLand.Land.GetAttribute("立会ID"));

                strImagePath2 = GetImagePath(idPic2, "");

                // These are the same placement rules as for structure points. A picture that fails
                // to insert leaves the slot free for the next adjacent land.
                switch (写真配置1) {
                    case 写真配置.設定なし:
                        if (SetPicture(strImagePath2, rowno + nICnt, colno)) {      // 画像挿入
                            excelCell[rowno + 1 + nICnt, colno + 4] = CnvDateTime(objLand.Land.GetAttributeHelper<string>("立会撮影日", ""));
                            excelCell[rowno + 2 + nICnt, colno + 4] = "地番" + objLand.地番;

                            写真配置1 = 写真配置.左;

                            // 罫線
                            ExcelDrowBorder(string.Format("B{0}:AO{0}", rowno + 2 + nICnt), CDataToExcel.BorderWeight.Thin);
                        }
                        break;
                    case 写真配置.左:
                        if (SetPicture(strImagePath2, rowno + nICnt, colno + 20)) {      // 画像挿入
                            excelCell[rowno + 1 + nICnt, colno + 23] = CnvDateTime(objLand.Land.GetAttributeHelper<string>("立会撮影日", ""));
                            excelCell[rowno + 2 + nICnt, colno + 23] = "地番" + objLand.地番;

                            写真配置1 = 写真配置.右;

                            // 罫線
                            ExcelDrowBorder(string.Format("B{0}:AO{0}", rowno + 2 + nICnt), CDataToExcel.BorderWeight.Thin);
                        }
                        break;
                    case 写真配置.右:
                        if (SetPicture(strImagePath2, rowno + nICnt, colno)) {       // 画像挿入
                            excelCell[rowno + 1 + nICnt, colno + 4] = CnvDateTime(objLand.Land.GetAttributeHelper<string>("立会撮影日", ""));
                            excelCell[rowno + 2 + nICnt, colno + 4] = "地番" + objLand.地番;

                            写真配置1 = 写真配置.左;

                            // 罫線
                            ExcelDrowBorder(string.Format("B{0}:AO{0}", rowno + 2 + nICnt), CDataToExcel.BorderWeight.Thin);
                        }
                        break;
                }
            }
            #endregion

        }
    }
}
