/*
 * Writes the material entries held in dic into the report's material table. The table has a
 * template block for each entry kind: kind "1" at row 97 (2 rows), kind "2" at row 99 (3 rows) and
 * kind "3" at row 102 (2 rows). The first entry of a kind fills its template block. Each later
 * entry of that kind copies the block, inserts the copy below and adds to the shared ICnt, so all
 * following rows shift. Afterwards, kind-2 rows whose fifth field was empty are deleted.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Net.Mail;

//  Excel書き込み

namespace SiteSurveyReportMaker
{
    /// <summary> Excel書き込みクラス </summary>
    public partial class CReportToExcel : CDataToExcel
    {
        #region 統合調査表-2Excel変換

        private void SetTable06()
        {
            // ITbl[k] becomes 1 once kind k+1 has filled its template. Until then, entries of that
            // kind are written without copying.
            List<int> ITbl = new List<int>();
            ITbl.AddRange(new int[3]);

            // INCnt[k] is an extra offset for kind k+1's rows. It grows when a template is filled,
            // because no rows were inserted and ICnt stays unchanged.
            List<int> INCnt = new List<int>();
            INCnt.AddRange(new int[3]);

            // First row of each kind's filled template, used as the copy source for repeated
            // entries.
            int ITop = 0;
            int ITop2 = 0;
            int ITop3 = 0;

            // Kind-2 rows with an empty fifth field, removed after the loop.
            List<int> lstTable = new List<int>();

            foreach (KeyValuePair<List<int>, List<string>> t in dic)
            {
                // The copy is made before writing so the entry lands in a fresh block. Example
                // with ICnt 0: the second kind-1 entry copies rows 97:98 and inserts them at
                // 99:100, pushing the kind-2 template down.
                if (ITbl[0] > 0)
                {
                    switch (t.Value[0])
                    {
                        case "1":
                            excelSheet.Range[string.Format("{0}:{1}", ITop, ITop + 1)].Copy();
                            excelSheet.Range[string.Format("{0}:{1}", 97 + ICnt + INCnt[0], 97 + ICnt + INCnt[0] + 1)]
                                .Insert();
                            break;
                        default: break;
                    }
                }
                if (ITbl[1] > 0)
                {
                    switch (t.Value[0])
                    {
                        case "2":
                            excelSheet.Range[string.Format("{0}:{1}", ITop2, ITop2 + 2)].Copy();
                            excelSheet.Range[string.Format("{0}:{1}", 99 + ICnt + INCnt[1], 99 + ICnt + INCnt[1] + 2)]
                                .Insert();
                            break;
                        default: break;
                    }
                }
                if (ITbl[2] > 0)
                {
                    switch (t.Value[0])
                    {
                        case "3":
                            excelSheet.Range[string.Format("{0}:{1}", ITop3, ITop3 + 1)].Copy();
                            excelSheet.Range[string.Format("{0}:{1}", 102 + ICnt + INCnt[2], 102 + ICnt + INCnt[2] + 1)]
                                .Insert();
                            break;
                        default: break;
                    }
                }

                switch (t.Value[0])
                {
                    case "1":
                        excelCell[97 + ICnt + INCnt[0], 2] = t.Key[0];
                        // The fourth field is optional for kind 1. The leading apostrophe makes
                        // Excel keep the value as text.
                        if (t.Value.Count == 4 && t.Value[3] != "")
                        {
                            excelCell[97 + ICnt + INCnt[0], 6] = "'" + t.Value[3];
                        }
                        else
                        {
                            excelCell[97 + ICnt + INCnt[0], 6] = "";
                        }
                        excelCell[97 + ICnt + INCnt[0], 11] = t.Value[2];

                        if (ITop == 0) ITop = 97 + ICnt + INCnt[0];
                        // Example: the first kind-1 entry writes row 97 and sets INCnt[0] to 2. A
                        // repeat inserted rows instead, so ICnt grows by 2 and every later
                        // position shifts.
                        if (ITbl[0] > 0) ICnt += 2;
                        else INCnt[0] += 2;
                        ITbl[0] = 1;
                        break;

                    case "2":
                        excelCell[99 + ICnt + INCnt[1], 2] = t.Key[0];
                        excelCell[99 + ICnt + INCnt[1], 6] = t.Value[1] ?? "";
                        excelCell[99 + ICnt + INCnt[1], 15] = CnvDateTime(t.Value[2]);
                        // Clears every check mark in the method cell before one is set below.
                        excelCell[100 + ICnt + INCnt[1], 15] = excelCell[100 + ICnt + INCnt[1], 15].Value.Replace("■", "□");

                        if (t.Value[3].Trim().Contains("座標法")) excelCell[100 + ICnt + INCnt[1], 15] = SetBoolean("座標法", 100 + ICnt + INCnt[1], 15);
                        if (t.Value[3].Trim().Contains("三斜法")) excelCell[100 + ICnt + INCnt[1], 15] = SetBoolean("三斜法", 100 + ICnt + INCnt[1], 15);
                        // When neither method is named, その他 is marked and the text goes into its
                        // blank parentheses.
                        if (!t.Value[3].Trim().Contains("座標法") && !t.Value[3].Trim().Contains("三斜法"))
                        {
                            excelCell[100 + ICnt + INCnt[1], 15] = SetBoolean("その他", 100 + ICnt + INCnt[1], 15);
                            excelCell[100 + ICnt + INCnt[1], 15] = excelCell[100 + ICnt + INCnt[1], 15].Value.Replace("（　　　　　　　　　　）", "（　" + t.Value[3].Trim() + "　）");
                        }

                        excelCell[101 + ICnt + INCnt[1], 11] = t.Value[4];
                        if (t.Value[4] == "") lstTable.Add(101 + ICnt + INCnt[1]);

                        if (ITop2 == 0) ITop2 = 99 + ICnt + INCnt[1];
                        if (ITbl[1] > 0) ICnt += 3;
                        else
                        {
                            // Filling the kind-2 template also places later kind-1 rows 3 rows
                            // further down.
                            INCnt[0] += 3;
                            INCnt[1] += 3;
                        }
                        ITbl[1] = 1;

                        break;

                    case "3":
                        excelCell[102 + ICnt + INCnt[2], 2] = t.Key[0];
                        excelCell[102 + ICnt + INCnt[2], 6] = "'" + t.Value[3];
                        excelCell[102 + ICnt + INCnt[2], 15] = t.Value[1];
                        excelCell[103 + ICnt + INCnt[2], 11] = t.Value[2];

                        if (ITop3 == 0) ITop3 = 102 + ICnt + INCnt[2];
                        if (ITbl[2] > 0) ICnt += 2;
                        else
                        {
                            INCnt[0] += 2;
                            INCnt[2] += 2;
                        }
                        ITbl[2] = 1;

                        break;

                    default: break;
                }

            }
            int ICnt2 = 0;
            // Each deletion moves the rows below it up one, so ICnt2 subtracts the deletions
            // already made. Example: recorded rows 101 and 104 delete row 101, then row 103. ICnt
            // drops by one per deleted row to keep the shared offset true.
            foreach (int lngRow in lstTable)
            {
                excelSheet.Range[string.Format("{0}:{1}", (lngRow - ICnt2), (lngRow - ICnt2))].Delete();
                ICnt--;
                ICnt2++;
            }

        }

        #endregion

    }
}
