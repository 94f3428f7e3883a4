/*
 * Fills the reference point survey part of an Excel report sheet from the current land's survey
 * data. SetTable09A writes fixed rows for the coordinate system, equipment, observation methods
 * and observation dates. SetTable09B lists the used points of three groups, inserts a sheet row
 * for each extra point, and collects photo data for each point into the caller's dictionary. Both
 * methods offset every row by the shared counter ICnt, which SetTable09B raises on each row
 * insert, so any row written after it must use the updated value.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SiteSurveyReportMaker.ReportDocument;


namespace SiteSurveyReportMaker
{
    public partial class CReportToExcel : CDataToExcel
    {
        /// <summary>
        /// Each target row is the template row plus ICnt, so rows inserted earlier in the sheet
        /// shift these writes down too.
        /// </summary>
        private void SetTable09A()
        {
            excelCell[121 + ICnt, 8] = SetBooleanRPSI(mvarLand, "測地系", 121 + ICnt, 8,
                new string[] { "世界測地系", "変換パラメーター", "任意座標" });

            excelCell[122 + ICnt, 8] = SetBooleanRPSI(mvarLand, "使用機器", 122 + ICnt, 8,
                new string[] { "TS", "GNSS", "その他" });

            string strEqupment = mvarLand.Land.ReferencePointSurveyInfo.GetAttributeHelper<string>("使用機器", "").Trim();
            string strEqupmentApply = mvarLand.Land.ReferencePointSurveyInfo.GetAttributeHelper<string>("使用機器適用", "");

            // The free-text equipment detail is shown only when the trimmed equipment choice is
            // exactly "その他"; in every other case the cell gets empty full-width parentheses as a
            // blank fill-in field.
            if (strEqupment == "その他")
            {
                if (strEqupmentApply != "")
                {
                    excelCell[122 + ICnt, 18] = "（　" + strEqupmentApply + "　）";
                }
                else
                {
                    excelCell[122 + ICnt, 18] = "（　　　　　　　　　　　　　）";
                }
            }
            else
            {
                excelCell[122 + ICnt, 18] = "（　　　　　　　　　　　　　）";
            }

            excelCell[123 + ICnt, 8] = SetBooleanRPSI(mvarLand, "観測方法TS", 123 + ICnt, 8,
                new string[] { "放射", "結合", "閉合", "交会", "単回", "対回", "平均", "その他" });

            excelCell[124 + ICnt, 8] = SetBooleanRPSI(mvarLand, "観測方法GNSS", 124 + ICnt, 8,
                new string[] { "スタティック", "短縮スタティック", "RTK", "ネットワーク型RTK", "その他" });

            string strStart = mvarLand.Land.ReferencePointSurveyInfo.GetAttributeHelper<string>("観測開始日", "");
            string strEnd = mvarLand.Land.ReferencePointSurveyInfo.GetAttributeHelper<string>("観測終了日", "");

            // A missing date leaves a blank year/month/day template in the cell instead of calling
            // CnvDateTime on an empty string.
            excelCell[125 + ICnt, 8] = strStart != "" ? CnvDateTime(strStart) : "　　　年　月　日";

            excelCell[125 + ICnt, 17] = strEnd != "" ? CnvDateTime(strEnd) : "　　　年　月　日";

        }

        /// <summary>
        /// Maps each point group's element name to its first template row in the sheet.
        /// </summary>
        private void SetTable09B(Dictionary<List<string>, List<string>> dicPicPath)
        {

            Dictionary<string, int> dicSetCell = new Dictionary<string, int>()
            {
                { "BaselinePoints",127 },
                { "AuxiliaryControlPoints",130 },
                { "Monuments",133 }
            };

            foreach ( var setCell in dicSetCell)
            {
                XmlNodeList xml = mvarLand.Land.SelectNodes(setCell.Key + "/UsedPoint");
                if (xml.Count > 0)
                {
                    // intNo counts only UsedPoint nodes, so the first such node in each group
                    // fills the template row and every later one gets a newly inserted row.
                    int intNo = 1;
                    foreach (XmlNode xn in xml)
                    {
                        if (xn is UsedPoint)
                        {
                            UsedPoint up = (UsedPoint)xn;

                            // For the second point, with a base of 127 and ICnt at 0, row 128 is
                            // copied and inserted above itself and ICnt becomes 1, so the point
                            // goes to row 128 and the old row 128 and every group below it move
                            // down by one.
                            if (intNo != 1)
                            {
                                dynamic range = excelSheet.Range[string.Format("{0}:{1}", setCell.Value + 1 + ICnt, setCell.Value + 1 + ICnt)];
                                range.Copy();
                                range.Insert();
                                ICnt++;
                            }

                            // The leading apostrophe makes Excel store the name as text.
                            excelCell[setCell.Value + ICnt, 8] = "'" + up.PointName;

                            XmlNodeList xl = SysAD.Document.Detail.ControlPoints.SelectNodes("ControlPoint[@Name='" + up.PointName + "']");
                            // Kind and Material are filled only when exactly one control point has
                            // this name; no match or several matches leave those cells as the
                            // template had them.
                            if (xl.Count == 1)
                            {
                                if (xl[0] is ControlPoint)
                                {
                                    ControlPoint cp = (ControlPoint)xl[0];
                                    excelCell[setCell.Value + ICnt, 16] = cp.GetAttributeHelper<string>("Kind", "");
                                    excelCell[setCell.Value + ICnt, 28] = cp.GetAttributeHelper<string>("Material", "");
                                }
                            }

                            if (up.PointName != "" && up.PointName != null)
                            {
                                List<string> lstBasePoint = new List<string>();


                                if (up.BasePoint != null) {
                                    string strImagePath = GetImagePath(up.BasePoint.遠景ID, up.BasePoint.遠景Path);
                                    lstBasePoint.AddRange(new string[]
                                    {
                                        up.PointName,
                                        strImagePath,
                                        CnvDateTime(up.BasePoint.遠景撮影日),
                                        up.BasePoint.遠景備考 }
                                    );
                                }

                                List<string> lstExpiration = new List<string>();

                                if (up.BasePoint != null) {
                                    string strImagePath = GetImagePath(up.BasePoint.近景ID, up.BasePoint.近景Path);
                                    lstExpiration.AddRange(new string[]
                                    {
                                        up.PointName,
                                        strImagePath,
                                        CnvDateTime(up.BasePoint.近景撮影日),
                                        up.BasePoint.近景備考 }
                                    );
                                }

                                // An entry is added only when BasePoint exists; the key holds the
                                // far-view photo data and the value the near-view data, each as
                                // name, image path, date and remarks.
                                if (lstBasePoint.Count > 0 && lstExpiration.Count > 0)
                                { 
                                    dicPicPath.Add(lstBasePoint, lstExpiration);
                                }
                            }

                            intNo++;
                        }
                    }
                }
            }

        }
    }
}
