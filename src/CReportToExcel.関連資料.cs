/*
 * Writes one related-document row of a survey report into Excel cells and records matching detail
 * entries in `dic`. The lookup is a `RelatedDocument` child of the land. If that child has text,
 * the row is checked and given the running number `docNo`. If it does not, a cadastral survey map
 * row can still be checked from the land's own survey fields or from those of adjacent lands.
 * Testimony and "other" rows are reset to their blank templates. Each call that adds rows to `dic`
 * advances `docNo` exactly once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Data.OleDb;
using SiteSurveyReportMaker;
using System.Collections.Concurrent;

namespace SiteSurveyReportMaker
{
    public partial class CReportToExcel : CDataToExcel
    {

        /// <summary>
        /// 関連資料類の内容をExcelのセルへ設定する
        /// </summary>
        private bool SetRelatedDocument(ReportDocument.Land land,
            int nLine, string s資料区分, string s資料名, int rowno, int colno)
        {
            bool bRet = true;

            const string xpath = "DocumentsUsedforInvestigation/RelatedDocument";
            // With category "A" and name "B", the path selects the `RelatedDocument` whose `Name`
            // attribute is "A_B".
            string sPath = string.Format(xpath + "[@Name=\"{0}_{1}\"]", s資料区分, s資料名);
            ReportDocument.ItemBase item = land.ChildElementByPath(sPath);
            // An element with empty text counts as absent and falls through to the unchecked
            // handling below.
            if (item != null && item.InnerText.Length > 0)
            {
                excelCell[rowno, colno] = docNo;
                excelCell[rowno, colno + 5] = "■";
                string s証言者 = "";
                string s存在地 = "";
                switch (nLine)
                {
                    case 1:
                        s存在地 = item.GetAttributeHelper<string>("Param1", "");
                        break;
                    case 2:
                        s証言者 = item.GetAttributeHelper<string>("Param1", "");
                        s存在地 = item.GetAttributeHelper<string>("Param2", "");
                        break;
                    default:
                        s証言者 = item.GetAttributeHelper<string>("Param1", "");
                        s存在地 = item.GetAttributeHelper<string>("Param2", "");
                        break;
                }
                // 関連資料類の証言タグ
                if (s証言者 != "" && s資料名.Contains("証言"))
                {
                    // The template is written first so the placeholder replacement always starts
                    // from a known text, whatever the cell held before.
                    excelCell[rowno, colno + 6] = "証言（証言者　　　　　　　　　　　）";
                    excelCell[rowno, colno + 6] = excelCell[rowno, colno + 6]
                        .Value.Replace("（証言者　　　　　　　　　　　）", "（証言者　" + s証言者 + "　）");
                }
                else if (s証言者 != "")
                {
                    // Here the witness name goes into the blank parentheses already in the cell; a
                    // cell containing "その他" is first reset to its blank template.
                    if (!excelCell[rowno, colno + 6].Value.Contains("その他"))
                    {
                        excelCell[rowno, colno + 6] = excelCell[rowno, colno + 6]
                            .Value.Replace("（　　　　　　　　　　　　　）", "（　" + s証言者 + "　）");
                    }
                    else
                    {
                        excelCell[rowno, colno + 6] = "その他（　　　　　　　　　　　　　）";
                        excelCell[rowno, colno + 6] = excelCell[rowno, colno + 6]
                            .Value.Replace("（　　　　　　　　　　　　　）", "（　" + s証言者 + "　）");
                    }
                }

                // Type code stored in the entry's first value: "3" for testimony, "1" for other
                // documents; survey map entries below use "2".
                string s3rd = "";
                if (s資料名.Contains("証言")) s3rd = "3";
                else s3rd = "1";
                List<int> rowList = new List<int>() { docNo };
                List<string> strList = new List<string>();
                strList.AddRange(new string[] { s3rd, s証言者, item.TextValue, s存在地 });
                // The value order is type, witness, document text, location.
                dic.Add(rowList, strList);
                // Advancing `docNo` after the add keeps each checked document's number unique.
                docNo++;


                return bRet;
            }
            else
            {

                bool bAddRow = false;
                bool flag = false;
                // The land's own survey map data is the creation date, the area method and this
                // integrity text; the row is checked if any one of them is non-empty.
                string s地積測量図整合性 = land.GetAttributeHelper<string>("地積測量図整合性内容", "");

                //地積測量図土地所在図であり、地積測量図作成年月日/地積測量図求積方法/s地積測量図整合性 のいずれかが入っている場合
                if (s資料名 == "地積測量図土地所在図" && ((land.地積測量図作成年月日 + land.地積測量図求積方法 + s地積測量図整合性) != ""))
                {
                    // 地積測量図土地所在図の土地台帳と地積
                    if (land.地積測量図作成年月日 + land.地積測量図求積方法 + s地積測量図整合性 != "")
                    {
                        excelCell[rowno, colno] = docNo;
                        excelCell[rowno, colno + 5] = "■";
                        List<int> rowList = new List<int>() { docNo };
                        List<string> strList = new List<string>();
                        // Values 2 to 4 (date, method, integrity) are what the adjacent-land loop
                        // compares to merge lots that share the same survey map.
                        strList.AddRange(new string[] { "2", land.地番, land.地積測量図作成年月日, land.地積測量図求積方法, s地積測量図整合性 });
                        dic.Add(rowList, strList);
                        bAddRow = true;
                    }
                }
                else
                {
                    // The cells are restored to their blank template and the method reports false,
                    // so the caller can tell that no testimony or "other" document exists.
                    if (s資料名.Contains("証言"))
                    {
                        excelCell[rowno, colno] = "";
                        excelCell[rowno, colno + 5] = "□";
                        excelCell[rowno, colno + 6] = "証言（証言者　　　　　　　　　　　）";
                        bRet = false;
                    }
                    else if (s資料名.Contains("その他"))
                    {
                        excelCell[rowno, colno] = "";
                        excelCell[rowno, colno + 5] = "□";
                        excelCell[rowno, colno + 6] = "その他（　　　　　　　　　　　　　）";
                        bRet = false;
                    }
                }

                // 地積測量図土地所在図の隣接地台帳地積
                int rowNo = 1;
                // The adjacent lands come from `mvarLand`, not from the `land` argument.
                foreach (var v in mvarLand.隣接地())
                {
                    if (s資料名 == "地積測量図土地所在図")
                    {
                        string sIntegrity2 = v.Land.GetAttributeHelper<string>("地積測量図整合性内容", "");
                        //地積測量図土地所在図であり、地積測量図作成年月日/地積測量図求積方法/s地積測量図整合性 のいずれかが入っている場合
                        if ((v.Land.地積測量図作成年月日 + v.Land.地積測量図求積方法 + sIntegrity2) != "")
                        {
                            flag = false;
                            // `docNo` has not been advanced yet, so every survey map entry from
                            // this call shares `docNo` as its first key element.
                            foreach (var item2 in dic)
                            {
                                if (item2.Key[0] == docNo)
                                {
                                    // Only an entry with the same date, method and integrity text
                                    // counts as the same survey map.
                                    if (item2.Value[2] == v.Land.地積測量図作成年月日 && item2.Value[3] == v.Land.地積測量図求積方法 && item2.Value[4] == sIntegrity2)
                                    {
                                        excelCell[rowno, colno] = docNo;
                                        excelCell[rowno, colno + 5] = "■";
                                        // For example, if the entry already lists lot "10" and
                                        // adjacent lot "11" matches, the entry now lists "10、11".
                                        item2.Value[1] = item2.Value[1] + "、" + v.地番;
                                        flag = true;
                                    }
                                }
                            }
                            if (!flag)
                            {
                                excelCell[rowno, colno] = docNo;
                                excelCell[rowno, colno + 5] = "■";
                                // The second key element numbers the adjacent-land entries added
                                // in this call (1, 2, …), so each one gets its own key.
                                List<int> rowList = new List<int>();
                                rowList.AddRange(new int[] { docNo, rowNo }); ;
                                List<string> strList = new List<string>();
                                strList.AddRange(new string[] { "2", v.地番, v.Land.地積測量図作成年月日, v.Land.地積測量図求積方法, sIntegrity2 });
                                dic.Add(rowList, strList);
                                rowNo = rowNo + 1;
                                bAddRow = true;
                            }
                        }
                    }
                }

                // 行を追加した場合は番号を進める
                if (bAddRow) docNo++;

                // The result is true unless a testimony or "other" row was reset, even when
                // nothing was written.
                return bRet;
            }
        }
    }
}
