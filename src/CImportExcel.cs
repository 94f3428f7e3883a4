/*
 * Imports spreadsheet rows into the document's land and person tables, and exports those tables
 * back out as a fixed-layout sheet. ReadExcel loads a sheet. SetGridProperty appends a " =>
 * 土:column" or " => 人:column" target to each preview grid header. ImportStart is then called once
 * per source row: it parses those header targets into colNames, adds a temporary 判定 matching
 * column to the person table, and sends the row to Import固定 or Import自由. Both paths find or create
 * a land row and a person row, then link them with a share through SetRelationRisghtHolder. The
 * value helpers read colNames and set addflag and _currentColumn, so they depend on ImportStart
 * having built colNames first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using SiteSurveyReportMaker.TargetObject;
using MinoLia.ApplicationDesigner;

namespace SiteSurveyReportMaker
{
    public class CImportExcel : COperationExcel
    {
        /// <summary>
        /// Maps a target column name, taken after the colon in a header such as "住所 =&gt; 人:住所", to
        /// the source column header before the "=&gt;". Every ImportStart call rebuilds it.
        /// </summary>
        public Dictionary<string, string> colNames;
        /// <summary>
        /// Holds the combined 大字+小字+地番 keys of lands already written through this instance. Nothing
        /// here clears it, so only the first row naming a land updates that land's fields, and
        /// later rows for the same land only add rights holders.
        /// </summary>
        public List<string> listLands;
        /// <summary>
        /// Names the target column currently being written. CheckBoolean reads it to decide whether
        /// mortgage wording counts for 抵当権 or 根抵当権.
        /// </summary>
        private string _currentColumn = "";

        /// <summary>
        /// Set true by any helper that reads a mapped value successfully, and reset at the start of
        /// Import自由. New land and person rows are added to their tables only while it is true.
        /// </summary>
        bool addflag = false;
        public CImportExcel()
        {
            listLands = new List<string>();
        }

        /// <summary>
        /// Type 1 selects the 自由 sheet kind and any other value selects 固定. Row is the start row;
        /// text that is not an integer, such as "abc", becomes 0. Returns null when GetFileName
        /// returns an empty path.
        /// </summary>
        public DataTable ReadExcel((int Type, string Row, bool Header) nParam)
        {
            string sTable = (nParam.Type == 1 ? "自由": "固定");
            string filePath = CCommonFnc.GetFileName(sTable);
            if (filePath != "")
            {
                int nRow = 0;
                int nn;
                if (int.TryParse(nParam.Row, out nn)) nRow = nn;
                else nRow = 0;
                // Header tells ImportExcel whether the first sheet row holds column names.
                return ImportExcel(filePath, nParam.Header, nRow, sTable);
            }
            else return null;
        }
        /// <summary>
        /// Labels each preview column with its import target by appending text to the header, which
        /// ImportStart later parses back into colNames. Sorting is switched off on every column
        /// first.
        /// </summary>
        public void SetGridProperty(DataGridView pGrid, int nType)
        {
            foreach (DataGridViewColumn column in pGrid.Columns)
                column.SortMode = DataGridViewColumnSortMode.NotSortable;

            for (int n = 0; n <= pGrid.Columns.Count - 1; n++)
            {
                switch (nType)
                {
                    // Matches headers by name. A header equal to a land column name X becomes "X
                    // => 土:X". Otherwise a few known headers are redirected: 都道府県 and 市町村名 go to
                    // the split 大字 parts, and Remarks and 備考 go to 備考. The header text changes at
                    // its first match, so later comparisons in this loop no longer match.
                    default:
                        foreach (DataColumn ld in SysAD.Document.Lands.Table.Columns)
                        {
                            if (ld.ColumnName == pGrid.Columns[n].HeaderText)
                                pGrid.Columns[n].HeaderText = pGrid.Columns[n].HeaderText + " => 土:" + ld.ColumnName;
                            else
                            {
                                switch (pGrid.Columns[n].HeaderText)
                                {
                                    case "都道府県":
                                        pGrid.Columns[n].HeaderText = pGrid.Columns[n].HeaderText + " => 土:大字(都道府県)";
                                        break;
                                    case "市町村名":
                                        pGrid.Columns[n].HeaderText = pGrid.Columns[n].HeaderText + " => 土:大字(市町村)";
                                        break;
                                    case "Remarks":
                                        pGrid.Columns[n].HeaderText = pGrid.Columns[n].HeaderText + " => 土:備考";
                                        break;
                                    case "備考":
                                        pGrid.Columns[n].HeaderText = pGrid.Columns[n].HeaderText + " => 土:備考";
                                        break;
                                }
                            }
                        }
                        // Only headers the land pass left unchanged can match here, because a
                        // renamed header no longer equals any plain column name. A name present in
                        // both tables therefore keeps its land target.
                        foreach (DataColumn ps in SysAD.Document.Persons.Table.Columns)
                        {
                            if (ps.ColumnName == pGrid.Columns[n].HeaderText)
                                pGrid.Columns[n].HeaderText = pGrid.Columns[n].HeaderText + " => 人:" + ps.ColumnName;
                        }
                        break;
                    // Positional mapping for the fixed layout: column n receives entry n of a
                    // target list. The list holds the land columns (ID skipped, Remarks and 備考
                    // shown as 土:備考), then the person columns except ID, 権利者ID and ComboView, then
                    // 土:ID and 人:権利者ID. Headers with a '>' after their first character are left as
                    // they are.
                    case 2:
                        {
                            if (pGrid.Columns[n].HeaderText.IndexOf('>') < 1 && nType == 2)
                            {
                                var strCol = new List<string>();
                                foreach (DataColumn ld in SysAD.Document.Lands.Table.Columns)
                                {
                                    switch (ld.ColumnName)
                                    {
                                        case "ID":
                                            {
                                                break;
                                            }
                                        case "Remarks":
                                        case "備考":
                                            {
                                                strCol.Add(string.Format("土:備考"));
                                                break;
                                            }
                                        default:
                                            {
                                                strCol.Add(string.Format("土:" + ld.ColumnName));
                                                break;
                                            }
                                    }

                                }
                                foreach (DataColumn ps in SysAD.Document.Persons.Table.Columns)
                                {
                                    if (ps.ColumnName != "ID" && ps.ColumnName != "権利者ID" && ps.ColumnName != "ComboView")
                                        strCol.Add(string.Format("人:" + ps.ColumnName));
                                }
                                // The two key targets sit at the end of the list, so they pair
                                // with the grid columns at those positions.
                                strCol.Add(string.Format("土:ID"));
                                strCol.Add(string.Format("人:権利者ID"));
                                // strCol is rebuilt for every column, and only the entry at this
                                // column's index is used.
                                pGrid.Columns[n].HeaderText = pGrid.Columns[n].HeaderText + " => " + strCol[n];
                            }

                            break;
                        }
                }
            }
        }
        /// <summary>
        /// Imports one source row. The temporary 判定 column joins 氏名, 住所, 立会者氏名 and 立会者住所 so that
        /// CheckPersonInfo can find an existing person with a single Select. It is removed again at
        /// the end, because adding a column whose name already exists throws
        /// DuplicateNameException.
        /// </summary>
        public void ImportStart(DataRow pRow, DataGridViewColumnCollection pCols)
        {
            SysAD.Document.Persons.Table.Columns.Add("判定", typeof(string), "[氏名]+[住所]+[立会者氏名]+[立会者住所]");
            colNames = new Dictionary<string, string>();
            // Header "Remarks => 土:備考" splits on '>' into " 土:備考", which is trimmed and split on
            // ':' to give the key 備考. Splitting on '=' gives the value Remarks. When two headers
            // target the same column, the first one wins.
            foreach (DataGridViewColumn col in pCols)
            {
                if (col.HeaderText.IndexOf("=>") > 0)
                {
                    string lName = col.HeaderText.Split('>')[1].Trim().Split(':')[1];
                    if (!colNames.ContainsKey(lName))
                        colNames.Add(lName, col.HeaderText.Split('=')[0].Trim());
                }
            }
            // A mapped ID that parses as a Guid marks a row from the fixed form. CheckGuid also
            // sets addflag at this point.
            if (CheckGuid(pRow, "ID") is Guid) Import固定(pRow);
            else Import自由(pRow);

            //  カラムを削除
            SysAD.Document.Persons.Table.Columns.Remove("判定");
        }
        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted DataTable.Select literal; for
        /// example, a'b becomes a''b.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value.Replace("'", "''");
        }
        /// <summary>
        /// Compares the row's four mapped person fields, joined in 判定 order, against the 判定 column
        /// and returns the first matching person or null. Unmapped fields contribute empty strings.
        /// Works only while ImportStart's 判定 column exists.
        /// </summary>
        DataRow CheckPersonInfo(DataRow pRow)
        {
            //  人情報のチェック
            string p1 = CheckValue(pRow, "氏名");
            string p2 = CheckValue(pRow, "住所");
            string p3 = CheckValue(pRow, "立会者氏名");
            string p4 = CheckValue(pRow, "立会者住所");
            string p5 = p1 + p2 + p3 + p4;
            DataRow[] drs = SysAD.Document.Persons.Table.Select("[判定] = '" + EscapeFilterValue(p5) + "'");
            if (drs.Length > 0)
            {
                return drs[0];
            }
            else return null;
        }
        /// <summary>
        /// Imports a row that has no usable land ID by matching the land on its address. An
        /// existing land is updated and linked to its person. Otherwise a new land row is built,
        /// and it is added to the table only when addflag is set and 地番 is not empty.
        /// </summary>
        public void Import自由(DataRow pRow)
        {
            // Resetting here means only values read while importing this row decide whether new
            // rows are added.
            addflag = false;
            //  土地情報のチェック
            string s1 = CheckValue(pRow, "大字(都道府県)");
            s1 += CheckValue(pRow, "大字(市町村/郡)");
            s1 += CheckValue(pRow, "大字(市町村)");
            s1 += CheckValue(pRow, "大字(大字)");
            s1 += CheckValue(pRow, "大字");

            string s2 = CheckValue(pRow, "小字");
            string s地番 = Set地番(pRow);
            string s持分 = Set持分(pRow);

            // Key recorded in listLands to remember which lands this instance has already written.
            string s3 = s1 + s2 + s地番;
            DataRow[] drs;
            // The lookup uses 大字 and 地番 when any 大字 part is present, and falls back to 小字 and 地番
            // otherwise.
            if (s1 != "")
                drs = SysAD.Document.Lands.Table.Select("[大字] = '" + EscapeFilterValue(s1) + "' AND [地番] = '" + EscapeFilterValue(s地番) + "'");
            else
                drs = SysAD.Document.Lands.Table.Select("[小字] = '" + EscapeFilterValue(s2) + "' AND [地番] = '" + EscapeFilterValue(s地番) + "'");

            // An existing land is overwritten only the first time its key is seen. Later rows for
            // the same land skip to the rights-holder step, so the first row's land values win.
            if (drs.Length > 0)
            {
                //  重複データが無い時には、条件なしに更新する
                if (!listLands.Contains(s3))
                {
                    listLands.Add(s3);
                    // Every mapped target column is written. 大字 and 地番 take the combined values
                    // rather than one source cell.
                    foreach (string key in colNames.Keys)
                    {
                        switch (key)
                        {
                            case "大字":
                                drs[0]["大字"] = s1;
                                break;
                            case "地番":
                                drs[0]["地番"] = s地番;
                                break;
                            // The target name 備考 is stored in the land table's Remarks column.
                            // Passing Remarks as the second name makes CheckValue use that
                            // column's type.
                            case "備考":
                                {
                                    _currentColumn = "Remarks";
                                    drs[0][_currentColumn] = CheckValue(pRow, key, drs[0], _currentColumn);
                                    break;
                                }
                            // One source cell can feed both mortgage flags. If the sibling column
                            // (根抵当権 for 抵当権, and the reverse) has no mapping of its own but exists
                            // in the land table, it is written from this cell first, with
                            // _currentColumn naming it; then this key's own column is written. For
                            // Boolean columns and the cell "抵当権あり" mapped to 抵当権, 根抵当権 gets false
                            // and 抵当権 gets true.
                            case "抵当権": case "根抵当権":
                                {
                                    var argsName = key == "抵当権" ? "根抵当権" : "抵当権";
                                    if (!colNames.ContainsKey(argsName))
                                    {
                                        if (drs[0].Table.Columns.Contains(argsName))
                                        {
                                            _currentColumn = argsName;
                                            drs[0][_currentColumn] = CheckValue(pRow, key, drs[0]);
                                        }
                                    }
                                    if (drs[0].Table.Columns.Contains(key))
                                    {
                                        _currentColumn = key;
                                        drs[0][key] = CheckValue(pRow, key, drs[0]);
                                    }
                                    break;
                                }
                            default:
                                {
                                    // ID and 権利者ID are never overwritten from the sheet on this
                                    // path.
                                    if (drs[0].Table.Columns.Contains(key) && key != "ID" && key != "権利者ID") drs[0][key] = CheckValue(pRow, key, drs[0]);
                                    break;
                                }
                        }
                    }
                }
                //  権利者情報の更新
                DataRow pRow2;
                // The person is matched on the four 判定 fields whether or not the land was already
                // written for an earlier row.
                pRow2 = CheckPersonInfo(pRow);
                if (pRow2 != null)
                {
                    foreach (string key in colNames.Keys)
                    {
                        if (pRow2.Table.Columns.Contains(key) && key != "ID" && key != "権利者ID")
                            pRow2[key] = CheckValue(pRow, key, pRow2);
                    }
                }
                else
                {
                    // A new person gets a fresh Guid and the mapped values. 立会者氏名 is set to an
                    // empty string when it is unmapped. The row joins the table only when addflag
                    // is set and 氏名 is not empty.
                    pRow2 = SysAD.Document.Persons.Table.NewRow();
                    pRow2["ID"] = System.Guid.NewGuid();
                    foreach (string key in colNames.Keys)
                    {
                        if (pRow2.Table.Columns.Contains(key))
                        {
                            if (key != "ID" && key != "権利者ID") pRow2[key] = CheckValue(pRow, key, pRow2);
                        }
                    }
                    if (colNames.ContainsKey("立会者氏名") == false) pRow2["立会者氏名"] = "";
                    if (addflag && pRow2["氏名"].ToString() != "") SysAD.Document.Persons.Table.Rows.Add(pRow2);
                }
                // The person row is passed even if it was not added; the link step itself skips
                // people whose 氏名 is empty.
                SetRelationRisghtHolder(drs[0], pRow2, s持分);
            }
            else
            {
                // No matching land was found. A new row gets a fresh Guid, and its key is recorded
                // in listLands before the fields are filled.
                DataRow drow = SysAD.Document.Lands.Table.NewRow();
                drow["ID"] = System.Guid.NewGuid();
                listLands.Add(s3);
                foreach (string key in colNames.Keys)
                {
                    if (drow.Table.Columns.Contains(key))
                    {

                        switch (key)
                        {
                            case "ID":
                            case "権利者ID":
                                {
                                    break;
                                }
                            case "大字":
                                {
                                    drow[key] = s1;
                                    break;
                                }
                            case "地番":
                                {
                                    drow[key] = s地番;
                                    break;
                                }
                            case "抵当権": case "根抵当権":
                                {
                                    // Same mortgage handling as for an existing land, applied to
                                    // the new row.
                                    var argsName1 = key == "抵当権" ? "根抵当権" : "抵当権";
                                    if (!colNames.ContainsKey(argsName1))
                                    {
                                        if (drow.Table.Columns.Contains(argsName1))
                                        {
                                            _currentColumn = argsName1;
                                            drow[_currentColumn] = CheckValue(pRow, key, drow);
                                        }
                                    }
                                    if (drow.Table.Columns.Contains(key))
                                    {
                                        _currentColumn = key;
                                        drow[key] = CheckValue(pRow, key, drow);
                                    }
                                    break;
                                }
                            default:
                                {
                                    // Every other mapped land column is written, converted
                                    // according to that column's type.
                                    drow[key] = CheckValue(pRow, key, drow);
                                    break;
                                }
                        }
                    }
                    else
                    {
                        // Keys that are not land columns are matched on their first two
                        // characters. Split sources such as 大字(都道府県) or 地番(本番) therefore still set
                        // the combined 大字 or 地番 value, and 備考 goes to Remarks.
                        switch (key.Substring(0, 2))
                        {
                            case "大字":
                                {
                                    drow["大字"] = s1;
                                    break;
                                }
                            case "地番":
                                {
                                    drow["地番"] = s地番;
                                    break;
                                }
                            case "備考":
                                {
                                    drow["Remarks"] = CheckValue(pRow, key, drow, "Remarks");
                                    break;
                                }
                        }
                    }
                }
                // The land is added only when some mapped value was read and a 地番 was produced;
                // otherwise drow stays detached.
                if (addflag && drow["地番"].ToString() != "") SysAD.Document.Lands.Table.Rows.Add(drow);

                //  権利者情報の更新
                DataRow pRow2 = CheckPersonInfo(pRow);
                // Person handling is the same as in the existing-land branch.
                if (pRow2 != null)
                {
                    foreach (string key in colNames.Keys)
                    {
                        if (pRow2.Table.Columns.Contains(key) && key != "ID" && key != "権利者ID")
                            pRow2[key] = CheckValue(pRow, key, pRow2);
                    }
                }
                else
                {
                    pRow2 = SysAD.Document.Persons.Table.NewRow();
                    pRow2["ID"] = System.Guid.NewGuid();
                    foreach (string key in colNames.Keys)
                    {
                        if (pRow2.Table.Columns.Contains(key))
                        {
                            if (key != "ID" && key != "権利者ID") pRow2[key] = CheckValue(pRow, key, pRow2);
                        }
                    }
                    if (colNames.ContainsKey("立会者氏名") == false) pRow2["立会者氏名"] = "";
                    if (addflag && pRow2["氏名"].ToString() != "") SysAD.Document.Persons.Table.Rows.Add(pRow2);
                }
                // drow is passed even when it was not added to the table.
                SetRelationRisghtHolder(drow, pRow2, s持分);
            }
        }
        /// <summary>
        /// Imports a row from the fixed form, whose ID column holds a land Guid. If no land has
        /// that ID, the row is handed to Import自由 instead. When 権利者ID parses as a Guid, that person
        /// is updated directly and no link or share is written. Otherwise the person is matched or
        /// created as in Import自由 and linked with the row's share.
        /// </summary>
        public void Import固定(DataRow pRow)
        {
            //  既存の土地情報のチェック
            DataRow[] drs = SysAD.Document.Lands.Table.Select(string.Format("[ID] = '{0}'", EscapeFilterValue(pRow["ID"].ToString())));
            if (drs.Length > 0)
            {
                string s1 = CheckValue(pRow, "大字(都道府県)");
                s1 = s1 + CheckValue(pRow, "大字(市町村/郡)");
                s1 = s1 + CheckValue(pRow, "大字(市町村)");
                s1 = s1 + CheckValue(pRow, "大字(大字)");
                s1 = s1 + CheckValue(pRow, "大字");
                string s2 = CheckValue(pRow, "小字");
                string s地番 = Set地番(pRow);
                string s3 = s1 + s2 + s地番;
                // Uses the same per-instance key as Import自由, so a land repeated on several holder
                // rows is overwritten only once.
                if (!listLands.Contains(s3))
                {
                    listLands.Add(s3);
                    foreach (string key in colNames.Keys)
                    {
                        //  IDでチェックしているので、土地情報に関してはエラー防止のため有無のチェックはしない
                        if (drs[0].Table.Columns.Contains(key)) drs[0][key] = CheckValue(pRow, key, drs[0]);
                        else if (key == "備考") drs[0]["Remarks"] = CheckValue(pRow, key, drs[0], "Remarks");
                    }
                }
                //  権利者の更新
                if (CheckGuid(pRow, "権利者ID") is Guid)
                {
                    // Only the mapped columns of the existing person are overwritten; ID and 権利者ID
                    // are kept.
                    DataRow[] drsPerson = SysAD.Document.Persons.Table.Select(string.Format("[ID] = '{0}'", EscapeFilterValue(pRow["権利者ID"].ToString())));
                    if (drsPerson.Length > 0)
                    {
                        foreach (string key in colNames.Keys)
                        {
                            if (drsPerson[0].Table.Columns.Contains(key) && key != "ID" && key != "権利者ID")
                                drsPerson[0][key] = CheckValue(pRow, key, drsPerson[0]);
                        }
                    }
                }
                else
                {
                    DataRow pRow2;
                    pRow2 = CheckPersonInfo(pRow);
                    if (pRow2 != null)
                    {
                        foreach (string key in colNames.Keys)
                        {
                            if (pRow2.Table.Columns.Contains(key) && key != "ID" && key != "権利者ID")
                                pRow2[key] = CheckValue(pRow, key, pRow2);
                        }
                    }
                    else
                    {
                        // addflag is not reset on this path. It is already true from the ID check
                        // in ImportStart, so a new person is added whenever 氏名 is not empty.
                        pRow2 = SysAD.Document.Persons.Table.NewRow();
                        pRow2["ID"] = System.Guid.NewGuid();
                        foreach (string key in colNames.Keys)
                        {
                            if (pRow2.Table.Columns.Contains(key) && key != "ID" && key != "権利者ID")
                                pRow2[key] = CheckValue(pRow, key, pRow2);
                        }
                        if (colNames.ContainsKey("立会者氏名") == false) pRow2["立会者氏名"] = "";
                        if (addflag && pRow2["氏名"].ToString() != "") SysAD.Document.Persons.Table.Rows.Add(pRow2);
                    }
                    // The share is computed only here, because the 権利者ID path never relinks.
                    SetRelationRisghtHolder(drs[0], pRow2, Set持分(pRow));
                }
            }
            else
            {
                //  IDが未定義だと自由 という扱いになる
                Import自由(pRow);
            }
        }
        /// <summary>
        /// Builds a sheet in the layout the fixed import reads: all land columns with Remarks
        /// renamed 備考, then the person columns with the person ID written to 権利者ID and ComboView
        /// left out. Each land yields one row per rights holder, with the land values repeated. The
        /// table is handed to ExportExcel, and the ribbon is switched to 土地一覧.
        /// </summary>
        public void Export固定フォーム()
        {
            DataTable dt = new DataTable();
            foreach (DataColumn dc in SysAD.Document.Lands.Table.Columns)
            {
                if (dt.Columns.Contains(dc.ColumnName) == false) SetDataColumn(dc, dt, "ID", "ID");
                if (dc.ColumnName == "Remarks") dt.Columns["Remarks"].ColumnName = "備考";
            }
            foreach (DataColumn dc in SysAD.Document.Persons.Table.Columns)
            {
                string s1 = "";
                if (dc.ColumnName == "ID") s1 = "権利者ID";
                if (dt.Columns.Contains(s1) == false && dc.ColumnName != "ComboView") SetDataColumn(dc, dt, "ID", "権利者ID");
            }
            foreach (DataRow dr in SysAD.Document.Lands.Table.Rows)
            {
                CLand land = CLand.LandDictionary.GetLandByID((System.Guid)dr["ID"]);
                CPerson per = null;
                // per keeps the last non-null holder person seen. After the loop it decides
                // whether the land needs a row of its own.
                foreach (CRightsHolderInfo rh in land.権利者一覧)
                {
                    if (rh.Person != null) per = rh.Person;
                    DataRow drrows = dt.NewRow();

                    //  土地情報を書き出し
                    foreach (DataColumn dc in SysAD.Document.Lands.Table.Columns)
                    {
                        switch (dc.ColumnName)
                        {
                            case "Remarks":
                                {
                                    drrows["備考"] = dr[dc.ColumnName];
                                    break;
                                }
                            default:
                                {
                                    drrows[dc.ColumnName] = dr[dc.ColumnName];
                                    break;
                                }
                        }
                    }
                    //  人情報を書き出し
                    foreach (DataColumn dc in SysAD.Document.Persons.Table.Columns)
                    {
                        if (per != null)
                        {
                            switch (dc.ColumnName)
                            {
                                case "ID":
                                    {
                                        // The person's ID goes to 権利者ID so that it does not
                                        // overwrite the land's ID column in the same row.
                                        drrows["権利者ID"] = CheckString(per, dc.ColumnName);
                                        break;
                                    }
                                case "ComboView":
                                    {
                                        break;
                                    }
                                default:
                                    {
                                        drrows[dc.ColumnName] = CheckString(per, dc.ColumnName);
                                        break;
                                    }
                            }
                        }
                    }
                    dt.Rows.Add(drrows);
                }
                // Reached when the land has no holders, or none with a person, so every land
                // appears in the sheet at least once.
                if (per == null)
                {
                    DataRow drrows = dt.NewRow();
                    //  土地情報を書き出し
                    foreach (DataColumn dc in SysAD.Document.Lands.Table.Columns) drrows[dc.ColumnName == "Remarks" ? "備考" : dc.ColumnName] = dr[dc.ColumnName];
                    dt.Rows.Add(drrows);
                }
            }
            ExportExcel(dt, true);
            SysAD.MainRibbon.SetActiveRibbon("土地一覧");
        }
        /// <summary>
        /// Takes 地番, else 地番(地番), else joins the non-empty 本番, 枝番, 孫番 and 曾孫番 parts with '-'. Unit
        /// words are then replaced by '-' and one trailing '-' is dropped. For example, "5番7号"
        /// becomes "5-7号", then "5-7-", then "5-7".
        /// </summary>
        private string Set地番(DataRow pRow)
        {
            //  地番を調整
            string s地番 = CheckValue(pRow, "地番");
            if (s地番 == "")
            {
                s地番 = CheckValue(pRow, "地番(地番)");
                if (s地番 == "")
                {
                    var ss地番 = new[] { "地番(本番)", "地番(枝番)", "地番(孫番)", "地番(曾孫番)" };
                    foreach (string s in ss地番)
                    {
                        if (CheckValue(pRow, s) != "")
                        {
                            if (s地番 != "") s地番 = s地番 + "-" + CheckValue(pRow, s);
                            else s地番 = CheckValue(pRow, s);
                        }
                    }
                }
            }
            // Order matters: 番地 is replaced before 番, so "12番地3" becomes "12-3" rather than
            // "12-地3".
            s地番 = Replace(s地番, "-", new[] { "番地", "番", "号", "--", "---", "----" });
            if (s地番.EndsWith("-")) s地番 = s地番.Substring(0, s地番.Length - 1);
            return s地番;
        }
        /// <summary>
        /// Takes 持分, else 持分(持分), else builds numerator/denominator from 分子 and 分母, with a missing
        /// part counting as 1. 分子 "2" and 分母 "5" give "2/5". An empty 分子 gives "1/5", an empty 分母
        /// gives "2/1", and both empty give "1/1".
        /// </summary>
        private string Set持分(DataRow pRow)
        {
            //  持分を調整
            string s持分 = CheckValue(pRow, "持分");
            if (s持分 == "")
            {
                s持分 = CheckValue(pRow, "持分(持分)");
                if (s持分 == "")
                {
                    var ss持分 = new[] { "持分(分子)", "持分(分母)" };
                    foreach (string s in ss持分)
                    {
                        if (CheckValue(pRow, s) != "")
                        {
                            if (s持分 != "") s持分 = s持分 + "/" + CheckValue(pRow, s);
                            else s持分 = CheckValue(pRow, s);
                        }
                        // 空欄だったらデフォルトを1に
                        else
                        {
                            if (s持分 != "")
                                if (CheckValue(pRow, s) != "") s持分 = s持分 + "/" + CheckValue(pRow, s);
                                else s持分 += "/1";
                            else s持分 = "1";
                        }
                    }
                }
            }
            // "N分のM" (M out of N) is rewritten as M/N: "3分の1" becomes "3/1", and the two parts are
            // swapped to "1/3". Only the first two parts are kept when more slashes are present.
            if (s持分.IndexOf("分の") > 0)
            {
                s持分 = s持分.Replace("分の", "/");
                var ss = new List<string>();
                var s = s持分.Split('/');
                ss.AddRange(new[] { s[1], s[0] });
                s持分 = string.Join("/", ss);
            }
            return s持分;
        }
        /// <summary>
        /// Makes the land behind LRow the selected land. It then either updates the share on the
        /// existing holder entry whose person ID equals PRow's ID, or appends a new
        /// RightsHolderInfo with that ID and share to the land's Persons. People with an empty 氏名
        /// are not appended. Changing SysAD.Info.SelectedLand is a side effect of every call.
        /// </summary>
        private void SetRelationRisghtHolder(DataRow LRow, DataRow PRow, string s持分)
        {
            CLand land = CLand.LandDictionary.GetLandByID((Guid)LRow["ID"]);
            if (land != SysAD.Info.SelectedLand) SysAD.Info.SelectedLand = land;
            //  対象になる土地情報に権利者情報がなければ追加を行う
            if (SysAD.Info.SelectedLand != null)
            {
                foreach (CRightsHolderInfo rh in SysAD.Info.SelectedLand.権利者一覧)
                {
                    //  対象になる土地情報に権利者がすでに入っていれば、持分を追記
                    if (rh.Person != null && rh.Person.ID == (Guid)PRow["ID"])
                    {
                        rh.持分 = s持分;
                        return;
                    }
                }
                if (PRow != null)
                {
                    var rhInfo = new ReportDocument.RightsHolderInfo((System.Xml.XmlDocument)SysAD.Document);
                    rhInfo.ID = (Guid)PRow["ID"];
                    rhInfo.持分 = s持分;
                    if (PRow["氏名"].ToString() != "")
                        SysAD.Info.SelectedLand.Persons.AppendChild(rhInfo);
                }
            }
        }

        /// <summary>
        /// Applies the replacements one after another in the given order, so an earlier pattern
        /// takes precedence over a later one that shares text.
        /// </summary>
        private string Replace(string sVal, string newvalue, params string[] oldvalues)
        {
            foreach (string s in oldvalues)
            {
                sVal = sVal.Replace(s, newvalue);
            }
            return sVal;
        }
        /// <summary>
        /// Returns the mapped cell parsed as a Guid, or null when the column is unmapped or the
        /// text is not a Guid. A successful parse sets addflag.
        /// </summary>
        public Guid? CheckGuid(DataRow pRow, string sColName)
        {
            if (colNames.ContainsKey(sColName))
            {
                if (Guid.TryParse(pRow[colNames[sColName]].ToString(), out Guid vVal)) 
                {
                    addflag = true;
                    return vVal; 
                }
                else return null;
            }
            else return null;
        }
        /// <summary>
        /// Reads a mapped source cell as text, converted by a column type. With a target row, the
        /// type is that of the target column (sColName2 if given, else sColName); without one, it
        /// is the source column's own type. String returns the text, Int32 and Decimal the parsed
        /// decimal, Boolean "True" or "False", and Guid the Guid or "". Unmapped keys and other
        /// types give "".
        /// </summary>
        private string CheckValue(DataRow pRow, string sColName = "", DataRow pRow2 = null, string sColName2 = "")
        {
            if (colNames.ContainsKey(sColName))
            {
                string sType = "";
                // For a Decimal target, a cell "12" comes back as "12" and a cell "abc" as "0".
                if (pRow2 != null) sType = pRow2.Table.Columns[(sColName2 != "" ? sColName2 : sColName)].DataType.Name;
                else sType = pRow.Table.Columns[colNames[sColName]].DataType.Name;
                switch (sType)
                {
                    case "String":
                        return CheckString(pRow, sColName);
                    case "Int32":
                    case "Decimal":
                        return CheckDecimal(pRow, sColName).ToString();
                    case "Boolean":
                        return CheckBoolean(pRow, sColName).ToString();
                    case "Guid":
                        return CheckGuid(pRow, sColName).ToString();
                    default:
                        break;
                }
            }
            return "";
        }
        /// <summary>
        /// Returns the raw text of the mapped source column and sets addflag even when that text is
        /// empty. An unmapped key, or a source table lacking the column, gives "" and leaves
        /// addflag unchanged.
        /// </summary>
        private string CheckString(DataRow pRow, string sColName)
        {
            if (colNames.ContainsKey(sColName))
            {
                if (pRow.Table.Columns.Contains(colNames[sColName]) == true)
                {
                    addflag = true;
                    return pRow[colNames[sColName]].ToString();
                }
                else return "";
            }
            else return "";
        }

        /// <summary>
        /// Reads each candidate as an attribute of the person's XML element and returns the first
        /// non-empty value. An empty attribute yields a value based on the candidate's column type
        /// in the person table: "" for String, "-1" for Boolean, and "0" for Int32, Int64 and
        /// Decimal. Other types move on to the next candidate, and "" is returned when no
        /// candidates remain.
        /// </summary>
        private string CheckString(CPerson person, params string[] candidates)
        {
            foreach (string c in candidates)
            {
                string value = person.Element.GetAttributeHelper<string>(c, "");
                if (value != (null) && value != "")
                {
                    if (value == "")
                    {
                        DataColumn dc = SysAD.Document.Persons.Table.Columns[c];
                        switch (dc.DataType.ToString())
                        {
                            case "System.String":
                                {
                                    return "";
                                }
                            case "System.Boolean":
                                {
                                    return "-1";
                                }
                            case "System.Int32": case "System.Int64": case "System.Decimal":
                                {
                                    return "0";
                                }
                        }
                    }
                    return value;
                }
                else
                {
                    DataColumn dc = SysAD.Document.Persons.Table.Columns[c];
                    switch (dc.DataType.ToString())
                    {
                        case "System.String":
                            {
                                return "";
                            }
                        case "System.Boolean":
                            {
                                return "-1";
                            }
                        case "System.Int32": case "System.Int64": case "System.Decimal":
                            {
                                return "0";
                            }
                    }
                }

            }
            return "";
        }

        /// <summary>
        /// Parses the mapped cell with decimal.TryParse. Unmapped or unparseable cells give 0 and
        /// leave addflag unchanged.
        /// </summary>
        private decimal CheckDecimal(DataRow pRow, string sColName)
        {
            if (colNames.ContainsKey(sColName))
            {
                if (decimal.TryParse(pRow[colNames[sColName]].ToString(), out decimal vVal))
                {
                    addflag = true;
                    return vVal;
                }
                else return 0;
            }
            else return 0;
        }
        /// <summary>
        /// Text accepted by bool.TryParse, such as "True", is used directly. Otherwise the marks 〇,
        /// 有り, 有, あり, アリ and ☑ count as true, and mortgage wording is resolved against
        /// _currentColumn. Only the parsed and marked cases set addflag.
        /// </summary>
        private bool CheckBoolean(DataRow pRow, string sColName)
        {
            if (colNames.ContainsKey(sColName))
            {
                if (bool.TryParse(pRow[colNames[sColName]].ToString(), out bool bRet))
                {
                    addflag = true;
                    return bRet;
                }
                else
                {
                    switch (pRow[colNames[sColName]].ToString())
                    {
                        case "〇": case "有り": case "有": case "あり": case "アリ": case "☑":
                            {
                                addflag = true;
                                return true;
                            }
                        // Text containing 根抵当 is true for whichever mortgage column is being
                        // written.
                        case var case2 when pRow[colNames[sColName]].ToString().Contains("根抵当"):
                            {
                                if (_currentColumn == "根抵当権") return true;
                                else if (pRow[colNames[sColName]].ToString().Contains("抵当")) return true;
                                break;
                            }
                        default:
                            {
                                // Text with 抵当 but not 根抵当 is true only for the 抵当権 column; any
                                // other text gives false.
                                if (pRow[colNames[sColName]].ToString().Contains("抵当"))
                                {
                                    if (_currentColumn == "抵当権") return true;
                                    else if (pRow[colNames[sColName]].ToString().Contains("根抵当権")) return true;
                                }

                                break;
                            }
                    }
                    return false;
                }
            }
            else return false;
        }
    }
}
