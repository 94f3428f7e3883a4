/*
 * Builds the text of one report cell by reading a semicolon-separated attribute from a land's
 * survey info and turning each "□" label in the cell's current value into "■" when that label is
 * among the listed values. SetBooleanRPSI works on reference-point survey info and can also fill a
 * parenthesised blank, while SetBooleanPSI only marks labels; both return the edited string rather
 * than assigning it to excelCell.
 */
using System;
using System.Linq;

namespace SiteSurveyReportMaker
{
    /// <summary>
    /// レポートExcel作成クラス
    /// </summary>
    public partial class CReportToExcel : CDataToExcel
    {
        public enum 農地区分 { 対象地, 隣接地 }
        public enum 写真配置 { 設定なし, 左, 右 }

        #region 測量情報チェック
        /// <summary>
        /// 基準点測量情報 にチェックをつける
        /// </summary>
        private string SetBooleanRPSI(TargetObject.CLand targetland, string sName, int rowno, int colno, params string[] Keys)
        {
            string sValue = targetland.Land.ReferencePointSurveyInfo.GetAttributeHelper<string>(sName, "");
            // An empty attribute splits into a single empty element, which matches no key and is
            // skipped by the その他 check.
            string[] vList = sValue.Split(';');

            var tmpString = excelCell[rowno, colno].Value;
            string tmp = "";

            foreach (var v in vList)
            {
                foreach (var k in Keys)
                {
                    // The value is still compared with k, but the label searched for in the cell
                    // uses the spelling without the long vowel mark.
                    if(k == "変換パラメーター")
                    {
                        tmp = "変換パラメータ";
                    }
                    else
                    {
                        tmp = k;
                    }

                    // 座標取得チェック
                    if (v.Trim() == k)
                    {
                        // フィールド値を取得
                        string keyPara = "";
                        switch (tmp)
                        {
                            case "変換パラメータ":
                                keyPara = targetland.Land.GetAttributeHelper<string>("パラメータ", "");
                                break;
                            case "任意座標":
                                keyPara = targetland.Land.GetAttributeHelper<string>("任意座標", "");
                                break;
                            default:
                                break;
                        }

                        if (keyPara != "")
                        {
                            // 編集可能にチェックを付与、編集可能フィールドに値をセット
                            tmpString = tmpString.Replace("□" + tmp + "（　　　　　）", "■" + tmp + "（　" + keyPara + "　）");
                        }
                        else
                        {
                            // 編集可能にチェックを付与
                            tmpString = tmpString.Replace("□" + tmp, "■" + tmp);
                        }
                    }
                    else if(tmp == "その他")
                    {
                        // その他 の場合
                        if (Keys.Contains(v) == false && v != "")
                        {
                            // 編集可能にチェックを付与、編集可能フィールドに値をセット
                            tmpString = tmpString.Replace("□その他（　　　　　　　）", "■その他（　" + v + "　）");
                        }
                    }
                }
            }

            return tmpString;
        }

        /// <summary>
        /// 地積測量図等 にチェックをつける
        /// </summary>
        private string SetBooleanPSI(TargetObject.CLand targetland, string sName, int rowno, int colno, params string[] Keys)
        {
            string sValue = targetland.Land.ParcelSurveyInfo.GetAttributeHelper<string>(sName, "");
            string[] vList = sValue.Split(';');

            var tmpString = excelCell[rowno, colno].Value;

            foreach (var v in vList)
            {
                foreach (var k in Keys)
                {
                    // 座標取得チェック
                    if (v.Trim() == k)
                    {
                        // 編集可能にチェックを付与
                        tmpString = tmpString.Replace("□" + k, "■" + k);
                    }
                }
            }

            return tmpString;
        }
        #endregion
    }
}
