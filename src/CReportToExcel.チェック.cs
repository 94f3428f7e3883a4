/*
 * Marks check boxes in the text of an Excel template cell by swapping the empty box □ for the
 * filled box ■ in front of a label. Both overloads read the cell through excelCell and return the
 * new text without writing it back.
 */
using System;
using System.Linq;
using System.Windows.Forms;


namespace SiteSurveyReportMaker
{
    public partial class CReportToExcel : CDataToExcel
    {
        /// <summary>
        /// Toggles the label: □sName becomes ■sName, otherwise ■sName becomes □sName, and text
        /// without either is returned unchanged.
        /// </summary>
        private string SetBoolean(string sName, int rowno, int colno)
        {
            string excelstr;
            excelstr = excelCell[rowno, colno].Value;
            if (excelstr.Contains("□" + sName))
            {
                //参照のとおりの文字がある場合、レポート作成で出力された値を代入
                excelstr =      excelstr.Replace("□" + sName, "■" + sName);
            }
            else if (excelstr.Contains("■" + sName))
            {
                //参照のとおりの文字がある場合、レポート作成で出力された値を代入
                excelstr =      excelstr.Replace("■" + sName, "□" + sName);
            }

            return excelstr;

        }

        private string  SetBoolean(TargetObject.CPerson targetperson, string sName, string sName2, int rowno, int colno, params string[] Keys)
        {
            string sValue = targetperson.Element.GetAttributeHelper<string>(sName, "");
            string sValue2 = targetperson.Element.GetAttributeHelper<string>(sName2, "");
            // For example, "A;B" splits into "A" and "B", and each part is compared with every key
            // after trimming.
            string[] svalues = sValue.Split(';');
            string NewStr = excelCell[rowno, colno].Value;
            foreach (string s1 in svalues)
            {
                foreach (string s in Keys)
                {
                    if (s1.Trim() == s)
                    {
                        if (sValue2 != "")
                        {
                            NewStr = NewStr.Replace("□" + s + "（　　　　）", "■" + s + "（　" + sValue2 + "　）");
                        }
                        else
                        {
                            NewStr = NewStr.Replace("□" + s, "■" + s);
                        }
                    }
                    else if (s == "その他")
                    {
                        // Only the first unmatched, non-empty value fills the その他 placeholder,
                        // because the replacement uses up the blank form.
                        if (Keys.Contains(s1) == false && s1 != "")
                        {
                            NewStr = NewStr.Replace("□その他（　　　　）", "■その他（　" + s1 + "　）");
                        }
                    }
                }
            }
            return NewStr;
        }
    }
}
