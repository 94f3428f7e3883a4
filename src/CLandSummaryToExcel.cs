/*
 * Fills an Excel land summary sheet from the document's land table, one land after another in
 * ascending order of 整1, 整2, S本番 and S枝番, with one row per rights holder. OutPutToExcel loads each
 * land into the shared mvarLand field and then calls SetLandInfo and GetAcreageCorrection, which
 * both read that field, so it must be set before they run. SetLandInfo grows the sheet by copying
 * and inserting the current row and advancing ICnt, so land and holder cells are written to row
 * startRow + ICnt. When mvarType is nonzero, lands without a 整理番号 are left out, and the workbook
 * is saved and opened at the end.
 */
using System;
using System.Data;
using System.Linq;
using SiteSurveyReportMaker.TargetObject;
using SiteSurveyReportMaker.Pages.Files;

namespace SiteSurveyReportMaker
{
    class CLandSummaryToExcel : CDataToExcel
    {
        /// <summary>
        /// Offset of the current output row from startRow; it rises by one per inserted row and is
        /// set only at construction, so a second OutPutToExcel call on the same instance continues
        /// below the first.
        /// </summary>
        int ICnt = 0;
        /// <summary>
        /// Counts rows written by SetLandInfo, starting at 1; only the value 1 matters, letting the
        /// first row be written in place at startRow without an insertion.
        /// </summary>
        int appNo = 1;
        const int startRow = 8;
        /// <summary>
        /// Zero outputs every land; any other value outputs only lands whose 整理番号 is neither empty
        /// nor "0".
        /// </summary>
        int mvarType = 0;

        public CLandSummaryToExcel(string sPath, int nType) : base(sPath)
        {
            mvarType = nType;
        }

        public override void OutPutToExcel()
        {
            // 名称
            excelCell[3 + ICnt, 1] = SysAD.Info.Document.Information.名称;

            // ソート用の列を追加
            AddSortColumn(SysAD.Document.Lands.Table);

            // The clone is a shallow copy of the sorted array, holding the same DataRow
            // references.
            DataRow[] drs = (DataRow[])SysAD.Document.Lands.Table.Select(null, "整1 ASC, 整2 ASC, S本番 ASC, S枝番 ASC").Clone();

            // 進捗表示を準備
            PanelImport _panel = SysAD.Info.ProgressPanel;
            _panel.Clear();

            // The progress total is the full sorted row count, so skipped lands must still call
            // Increment to reach it.
            _panel.SetValue("用地総括表を出力中です。", 0, drs.Length);

            foreach (DataRow dr in drs)
            {
                // mvarLand has to be set here first, because SetLandInfo writes the land columns
                // from it rather than from dr.
                mvarLand = SysAD.Info.Document.Lands.GetLand((Guid)dr["ID"]);
                //対象地のみ：整理番号の無い土地は権利者も出力しない
                if (mvarType != 0 && (dr["整理番号"].ToString() == "" || dr["整理番号"].ToString() == "0")) { _panel.Increment(1); continue; }

                if (mvarLand.権利者一覧.Length != 0)
                {
                    // iCnt numbers this land's holders from 1; the first holder shares the land's
                    // row, while each later one gets a fresh row from SetLandInfo(dr, false) with
                    // the land columns blanked, so a land with three holders takes three rows.
                    int iCnt = 1;

                    foreach(CRightsHolderInfo _rt in mvarLand.権利者一覧)
                    {
                        if (iCnt == 1)
                        {
                            SetLandInfo(dr, true);
                        }

                        if (_rt.Person != null)
                        {
                            if (iCnt == 1)
                            {

                            }
                            else
                            {
                                SetLandInfo(dr, false);
                            }

                            // The share is appended only when it is meaningful: empty, "?/?" and
                            // "1/1" print the name alone, while a share of "1/2" prints as
                            // name(1/2).
                            if (_rt.持分 != "" && _rt.持分 != "?/?" && _rt.持分 != "1/1")
                            {
                                excelCell[startRow + ICnt, 16] = _rt.Person.氏名 + "(" + _rt.持分 + ")";
                            }
                            else
                            {
                                excelCell[startRow + ICnt, 16] = _rt.Person.氏名;
                            }
                            excelCell[startRow + ICnt, 17] = _rt.Person.住所;
                            // Columns 18 to 20 come from GetPersonInfo, which prefers the
                            // current-owner attributes and falls back to the witness fields.
                            excelCell[startRow + ICnt, 18] = GetPersonInfo(_rt.Person, "氏名");
                            excelCell[startRow + ICnt, 19] = GetPersonInfo(_rt.Person, "住所");
                            excelCell[startRow + ICnt, 20] = GetPersonInfo(_rt.Person, "連絡先");
                        }
                        else
                        {
                            // A holder without a Person still takes its own row, with the holder
                            // columns blanked; the first such holder keeps the land row written
                            // above.
                            if (iCnt != 1) SetLandInfo(dr, false);
                            excelCell[startRow + ICnt, 16] = "";
                            excelCell[startRow + ICnt, 17] = "";
                            excelCell[startRow + ICnt, 18] = "";
                            excelCell[startRow + ICnt, 19] = "";
                            excelCell[startRow + ICnt, 20] = "";
                        }

                        iCnt++;
                    }
                }
                else
                {
                    // A land with no holders gets a single row, and columns 16 to 20 are blanked
                    // because an inserted row carries the previous row's values.
                    SetLandInfo(dr, true);
                    //コピーした行の権利者欄を消す
                    for (int i = 16; i <= 20; i++) excelCell[startRow + ICnt, i] = "";
                }

                _panel.Increment(1);
            }

            // ToLongDateString follows the current culture, so the file name changes with the
            // locale.
            SaveAndOpen("用地総括表(" + DateTime.Now.ToLongDateString() + ").xlsx");

            // ソート用の列を削除
            DeleteSortColumn(SysAD.Document.Lands.Table);

            _panel.Clear();
        }

        /// <summary>
        /// Opens the next sheet row for a land when needed; b true fills the land columns from
        /// mvarLand, and b false blanks them for an extra holder row. pRow supplies only the 整理番号
        /// check.
        /// </summary>
        private void SetLandInfo(DataRow pRow, bool b)
        {
            bool sw = false;

            if(mvarType != 0)
            {
                int n整理番号  = 0;

                // sw ends true for any 整理番号 text except empty or exactly "0": "12" passes the
                // parse, while "00" or "-1" fail it but pass the text test below.
                if (int.TryParse(pRow["整理番号"].ToString(), out n整理番号) && n整理番号 > 0)
                {
                    sw = true;
                }
                else
                {
                    if (pRow["整理番号"].ToString().Length > 0 && pRow["整理番号"].ToString() != "0")
                    {
                        sw = true;
                    }
                    else
                    {
                        sw = false;
                    }
                }
            }
            else
            {
                sw = true;
            }

            if (sw)
            {
                CLand land = SysAD.Info.Document.Lands.GetLand((Guid)pRow["ID"]);

                // 行を挿入して下罫線を設定
                if (appNo != 1)
                {
                    // From the second written row on, the current row is copied and the copy is
                    // inserted at the same position, pushing the earlier row down. ICnt then
                    // advances, so the writes land on that pushed-down row and overwrite its
                    // copied values. For example, with ICnt at 0, row 8 is copied and inserted,
                    // the border is set on row 8, and writing moves to row 9.
                    var rowRange = excelSheet.Range[string.Format("{0}:{1}", startRow + ICnt, startRow + ICnt)];
                    rowRange.Copy();
                    rowRange.Insert();
                    excelSheet.Range[string.Format("A{0}:U{1}", startRow + ICnt, startRow + ICnt)].Borders(9).LineStyle = 1;

                    ICnt++;
                }

                if (b)
                {
                    // 小字
                    excelCell[startRow + ICnt, 1] = mvarLand.小字;

                    // 地番
                    excelCell[startRow + ICnt, 2] = mvarLand.地番;

                    // 地目
                    excelCell[startRow + ICnt, 3] = mvarLand.地目;

                    // 登記面積
                    excelCell[startRow + ICnt, 4] = mvarLand.登記面積;

                    // 現況地目
                    excelCell[startRow + ICnt, 5] = mvarLand.現況地目;

                    // 用地面積
                    excelCell[startRow + ICnt, 6] = mvarLand.Land.GetAttributeHelper<decimal>("用地面積", null);

                    // 残地面積
                    excelCell[startRow + ICnt, 7] = mvarLand.Land.GetAttributeHelper<decimal>("残地面積", null);

                    // 全買収するか否か
                    bool b整理番号あり = false;

                    // Column 8 is "全" when the land has a 整理番号 and its 全買収 attribute is true, "分"
                    // when it has a 整理番号 otherwise, and blank without one.
                    if (mvarLand.整理番号 != "" && mvarLand.整理番号 != "0")
                    {
                        b整理番号あり = true;
                    }

                    if (b整理番号あり && mvarLand.Land.GetAttributeHelper<bool>("全買収", false))
                    {
                        excelCell[startRow + ICnt, 8] = "全";
                    }
                    else if (b整理番号あり)
                    {
                        excelCell[startRow + ICnt, 8] = "分";
                    }
                    else
                    {
                        excelCell[startRow + ICnt, 8] = "";
                    }

                    // 登記面積と現況面積の比較
                    excelCell[startRow + ICnt, 9] = GetAcreageCorrection();

                    // 地図訂正
                    excelCell[startRow + ICnt, 10] = GetBoolResult(new string[] { "地図訂正", "地積測量図訂正", "土地所在図訂正" });

                    // 相続の有無
                    excelCell[startRow + ICnt, 11] = GetBoolResult(new string[] { "相続の有無" });

                    // 抵当権
                    excelCell[startRow + ICnt, 12] = GetBoolResult(new string[] { "抵当権" });

                    // 根抵当権
                    excelCell[startRow + ICnt, 13] = GetBoolResult(new string[] { "根抵当権" });

                    // 整理番号
                    excelCell[startRow + ICnt, 15] = mvarLand.整理番号;

                    // 備考
                    excelCell[startRow + ICnt, 21] = mvarLand.備考;

                    // appNo advances in both branches, so only the very first written row skips
                    // the insertion.
                    appNo++;
                }
                else
                {
                    // Column 14 is neither written nor blanked here, so it keeps whatever the
                    // copied row held.
                    for (int i = 1; i <= 13; i++)
                    {
                        excelCell[startRow + ICnt, i] = "";
                    }

                    excelCell[startRow + ICnt, 15] = "";

                    // 備考
                    excelCell[startRow + ICnt, 21] = "";

                    appNo++;
                }
            }
        }

        /// <summary>
        /// 情報を取得
        /// </summary>
        private string GetPersonInfo(CPerson _person, string sName)
        {
            // The current-owner name decides the source. When it is non-empty, the name and
            // address come from the 現所有者 attributes and the contact is blank; otherwise the 立会者
            // fields are used if a witness name exists.
            string sNm = _person.Person.GetAttributeHelper<string>("現所有者氏名", "");
            string sAd = _person.Person.GetAttributeHelper<string>("現所有者住所", "");

            if(sNm != "")
            {
                switch (sName)
                {
                    case "氏名":
                        return sNm;
                    case "住所":
                        return sAd;
                    case "連絡先":
                        return "";
                    default:
                        break;
                }
            }
            else
            {
                if (_person.立会者氏名.Length > 0)
                {
                    switch (sName)
                    {
                        case "氏名":
                            return _person.立会者氏名;
                        case "住所":
                            return _person.立会者住所;
                        case "連絡先":
                            return _person.立会者連絡先;
                    }
                }
            }

            // Reached when neither source applies or sName is not one of the three keys.
            return "";
        }

        /// <summary>
        /// 登記面積修正の取得
        /// </summary>
        private string GetAcreageCorrection()
        {
            // Both areas default to 0 when the attribute is absent.
            double 登記面積 = mvarLand.Land.GetAttributeHelper<double>("登記面積", 0);
            double 現況面積 = mvarLand.Land.GetAttributeHelper<double>("現況面積", decimal.Parse("0"));

            double 差異面積 = 登記面積 - 現況面積;
            double 許容誤差 = GetTolerance(mvarLand, 登記面積);

            // A discrepancy is marked only when it exceeds the tolerance for this registered area.
            // For example, 100.0 registered and 98.5 surveyed differ by 1.5, which gives "〇" under
            // a tolerance of 1.0 and a blank under 2.0.
            if (Math.Abs(差異面積) > 許容誤差)
            {
                return "〇";
            }

            return "";  
        }
    }
}
