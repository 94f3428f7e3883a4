/*
 * Builds the registry-record survey sheet in Excel. Land rows are read in sort order, and each
 * land gets one spreadsheet row per rights holder, or a single row if it has none. Land columns
 * are filled only on a land's first row. SetLandInfo runs before every row is written; after the
 * first land it duplicates the current row and advances ICnt, so OutPutToExcel then fills columns
 * 7–9 of the row it prepared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SiteSurveyReportMaker.TargetObject;

namespace SiteSurveyReportMaker
{
    public class CRecordListToExcel : CDataToExcel
    {
        /// <summary>
        /// Count of rows inserted so far; the row being written is always 6 + ICnt.
        /// </summary>
        int ICnt;
        /// <summary>
        /// While this is still 1, SetLandInfo inserts nothing, so the first land is written
        /// straight into row 6.
        /// </summary>
        int appNo = 1;

        public CRecordListToExcel(string sPath)
            : base(sPath)
        {
        }


        /// <summary>
        /// 登記記録調査表を出力する。抵当権・根抵当権は有無のみ記載する。
        /// </summary>
        public override void OutPutToExcel()
        {
            // Paired with DeleteSortColumn after saving, bracketing the sorted Select below.
            AddSortColumn(SysAD.Document.Lands.Table);

            System.Data.DataRow[] drs =
            (System.Data.DataRow[])SysAD.Document.Lands.Table.Select(null, @"整1 ASC, 整2 ASC, S本番 ASC, S枝番 ASC").Clone();

            SiteSurveyReportMaker.Pages.Files.PanelImport pi = SysAD.Info.ProgressPanel;
            pi.Clear();
            pi.SetValue("登記記録調査表を出力中です。", 0, drs.Length);

            foreach (System.Data.DataRow dr in drs)
            {
                // 選択した行の土地クラスを取得
                mvarLand = SysAD.Info.Document.Lands.GetLand((System.Guid)dr["ID"]);

                // A land without rights holders still yields one row, with its holder columns
                // blank.
                if (mvarLand.権利者一覧.Length != 0)
                {
                    int iTmp = 1;

                    foreach (CRightsHolderInfo rightsHolder in mvarLand.権利者一覧)
                    {
                        // The first holder always writes the land columns, whether or not it has a
                        // Person.
                        if (iTmp == 1)
                            this.SetLandInfo(true);

                        if (null != rightsHolder.Person)
                        {
                            if (iTmp != 1)
                                this.SetLandInfo(false);

                            // The share is appended only when it is a real fraction other than
                            // whole, e.g. "1/2" gives "name(1/2)", while "1/1", "?/?" or "" give
                            // the name alone.
                            if ("" != rightsHolder.持分
                                && "?/?" != rightsHolder.持分
                                && "1/1" != rightsHolder.持分)
                                excelCell[6 + ICnt , 7] = rightsHolder.Person.氏名 + "(" + rightsHolder.持分 + ")";
                            else
                                excelCell[6 + ICnt , 7] = rightsHolder.Person.氏名;

                            excelCell[6 + ICnt, 8] = rightsHolder.Person.住所; 
                            // Column 9 shows 有 when GetBoolResult returns 〇 for mortgage or
                            // revolving mortgage, otherwise 無.
                            excelCell[6 + ICnt, 9] = GetBoolResult(new string[] {
										"抵当権",
										"根抵当権" }) == "〇" ? "有" : "無";
                        }
                        else
                        {
                            if (iTmp != 1)
                                this.SetLandInfo(false);

                            excelCell[6 + ICnt, 7] = "";
                            excelCell[6 + ICnt, 8] = "";
                            excelCell[6 + ICnt, 9] = "";
                        }

                        iTmp++;
                    }
                }
                else
                {
                    this.SetLandInfo(true);

                    excelCell[6 + ICnt, 7] = "";
                    excelCell[6 + ICnt, 8] = "";
                    excelCell[6 + ICnt, 9] = "";
                }

                pi.Increment(1);
            }

            this.SaveAndOpen("登記記録調査表(" + System.DateTime.Now.ToLongDateString() + ").xlsx");

            DeleteSortColumn(SysAD.Document.Lands.Table);

            pi.Clear();
        }

        /// <summary>
        /// 土地情報をセットします。
        /// </summary>
        /// <param name="writeLandInfo">true:土地情報を記載 false:土地情報欄を空欄にする</param>
        private void SetLandInfo(bool writeLandInfo)
        {
            if (this.appNo != 1)
            {
                // Inserting the copy shifts the current row down; the upper copy keeps the
                // previous data and the shifted row, reached after ICnt++, gets overwritten.
                dynamic rowRange = excelSheet.Range[string.Format("{0}:{1}", 6 + ICnt, 6 + ICnt)];
                rowRange.Copy();
                rowRange.Insert();

                // 罫線設定 (9:下端, 1:実線)
                rowRange = excelSheet.Range[string.Format("A{0}:J{1}", 6 + ICnt, 6 + ICnt)];
                // Border index 9 is the bottom edge and 1 a solid line, drawn under the upper
                // copy.
                rowRange.Borders(9).LineStyle = 1;

                ICnt++;
            }

            if (writeLandInfo)
            {
                excelCell[6 + ICnt, 1] = mvarLand.整理番号;
                excelCell[6 + ICnt, 2] = mvarLand.大字 + ((mvarLand.小字.Length > 0) ? ("字" + mvarLand.小字) : "");
                excelCell[6 + ICnt, 3] = mvarLand.地番;
                excelCell[6 + ICnt, 4] = mvarLand.地目;

                List<string> area = this.SetArea(mvarLand.Land.GetAttributeHelper<double>("登記面積", 0));

                // One area string fills column 5 and clears 6, two fill both, and any other count
                // clears both.
                switch (area.Count)
                {
                    case 1:
                        excelCell[6 + ICnt, 5] = area[0];
                        excelCell[6 + ICnt, 6] = "";
                        break;
                    case 2:
                        excelCell[6 + ICnt, 5] = area[0];
                        excelCell[6 + ICnt, 6] = area[1];
                        break;
                    default:
                        excelCell[6 + ICnt, 5] = "";
                        excelCell[6 + ICnt, 6] = "";
                        break;
                }

                excelCell[6 + ICnt, 10] = mvarLand.備考;

                // Counts only land writes, so insertion starts after the first land.
                this.appNo++;
            }
            else
            {
                // Continuation rows are copies of the previous row, so columns 1–6 and 10 are
                // blanked to avoid repeating the land data.
                for (int i = 1; i <= 6; i++)
                    excelCell[6 + ICnt, i] = "";

                excelCell[6 + ICnt, 10] = "";
            }
        }
    }
}
