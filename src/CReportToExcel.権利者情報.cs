/*
 * Writes one rights holder's details into a block of a land survey sheet, with every row offset by
 * ICnt so the same layout can be filled at different positions. The holder's number is looked up
 * by person ID and ownership share and the pair is appended to the caller's list. The method then
 * fills the owner address and name, the ownership checkbox, contacts, witness fields, the
 * identity-check and relationship choices through SetBoolean, and the witness date and remarks.
 * Checkboxes are ticked by replacing □ with ■ in the template text already in the cell.
 */
using SiteSurveyReportMaker.TargetObject;
using System;
using System.Collections.Generic;


namespace SiteSurveyReportMaker
{
    public partial class CReportToExcel : CDataToExcel
    {
        private void SetPersonInfo(CRightsHolderInfo targetperson, CLand targetland, Dictionary<Tuple<Guid, string>, string> dic, List<string> slist)
        {
            #region 新規土地調書 立会人枠
            //立会人自身が立会人欄に名前を書いていないとき
            if (targetperson.Person.立会者氏名 == null || targetperson.Person.立会者氏名 == "")
            {
                // Replace leaves the cell unchanged if the template label is not found exactly.
                excelCell[22 + ICnt, 6].Value = excelCell[22 + ICnt, 6].Value.Replace("□立会人", "■立会人");
            }

            Tuple<Guid, string> tuRightsHolderAndMochibun =
                new Tuple<Guid, string>(
                    targetperson.Person.ID
                    , targetperson.持分
                    );
            // dic must hold this (ID, share) pair, since the Dictionary indexer throws
            // KeyNotFoundException otherwise. Tuple keys compare by value, so one person with two
            // shares gets two numbers. The leading apostrophe makes Excel keep the number as text,
            // which preserves leading zeros such as 007.
            excelCell[23 + ICnt, 2].Value = "'" + dic[tuRightsHolderAndMochibun];    //番号
            slist.Add(string.Format("{0}:{1}", tuRightsHolderAndMochibun, dic[tuRightsHolderAndMochibun]));

            // For example, registered X at A with current owner X at A leaves row 23 blank and
            // writes X to row 24. If the current owner is Y at B instead, B and Y are written.
            string name = targetperson.Person.氏名;
            string CurrName = targetperson.Person.Person.GetAttributeHelper<string>("現所有者氏名", "");
            string Address = targetperson.Person.住所;
            string CurrAddress = targetperson.Person.Person.GetAttributeHelper<string>("現所有者住所", "");
            //現所有者名が登記されていた場合
            if (name.Length > 0 && CurrName.Length > 0)
            {
                //登記上の氏名と今の氏名が同一なら
                if (name == CurrName)
                {
                    //登記上の住所と今の住所が同一なら
                    if (Address == CurrAddress)
                    {
                        excelCell[23 + ICnt, 13].Value = "";
                    }
                    //違かったら、現所有者の住所を記入する
                    else
                    {
                        excelCell[23 + ICnt, 13].Value = CurrAddress;
                    }


                    excelCell[24 + ICnt, 13].Value = name;
                }
                else
                {
                    excelCell[23 + ICnt, 13].Value = CurrAddress;
                    excelCell[24 + ICnt, 13].Value = CurrName;
                }
            }
            else
            {
                excelCell[23 + ICnt, 13].Value = "";
                excelCell[24 + ICnt, 13].Value = name;
            }

            // Only the exact text "1/1" counts as sole ownership. Any other share, such as "1/2",
            // is written into the co-ownership label in place of the four full-width spaces.
            if (targetperson.持分 == "1/1")
            {
                excelCell[26 + ICnt, 13].Value = excelCell[26 + ICnt, 13].Value.Replace("□単有", "■単有");

            }
            else
            {
                excelCell[26 + ICnt, 13].Value = excelCell[26 + ICnt, 13].Value.Replace("□共有（持分\u3000\u3000\u3000\u3000）", "■共有（持分 " + targetperson.持分 + " ）");
            }
            excelCell[27 + ICnt, 13].Value = targetperson.Person.Person.GetAttributeHelper<string>("連絡先", "");
            excelCell[29 + ICnt, 13].Value = targetperson.Person.立会者住所;
            excelCell[30 + ICnt, 13].Value = targetperson.Person.立会者氏名;

            List<int> forboolean = new List<int>();
            // The identity-check result goes to row 25 when there is no witness name and to row 31
            // otherwise. The [row, column] pair is both the target cell and the position passed to
            // SetBoolean.
            if (targetperson.Person.立会者氏名 == null || targetperson.Person.立会者氏名 == "") forboolean.AddRange(new List<int> { 25 + ICnt, 13 });
            else forboolean.AddRange(new List<int> { 31 + ICnt, 13 });
            excelCell[forboolean[0], forboolean[1]].Value = SetBoolean(targetperson.Person, "本人確認方法", "",
                forboolean[0], forboolean[1],
                new string[]
                    { "運転免許証",
                    "個人番号カード",
                    "面識有り",
                    "その他"
                    });

            excelCell[32 + ICnt, 13].Value = SetBoolean(targetperson.Person, "立会者の関係", "立会者の詳細",
               32 + ICnt, 13,
                new string[]
                    { "親族",
                    "管理者",
                    "代表者",
                    "その他"
                    });
            excelCell[33 + ICnt, 13].Value = targetperson.Person.Person.GetAttributeHelper<string>("立会者連絡先", null);
            // The attendance date is converted by CnvDateTime from the element's attribute and
            // followed by a fixed label. Row 35 takes the element's inner text.
            excelCell[34 + ICnt, 13].Value = CnvDateTime(targetperson.Element.GetAttributeHelper<string>("立会年月日", "")) + "\u3000立会・確認";
            excelCell[35 + ICnt, 13].Value = targetperson.Element.InnerText;
            #endregion
        }
    }
}
