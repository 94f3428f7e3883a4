/*
 * Turns date strings into Japanese-era text for report cells, and ticks or clears checkbox marks
 * in a cell's text from a land attribute. CnvDateTime splits a year/month/day string on "/" or
 * ";", treats each "0" part as unknown and fills it with full-width spaces. It uses a ja-JP
 * culture with the Japanese calendar before May 2019 and builds later years from
 * SysAD.Info.Document.Information.年号. SetBoolean returns the text of excelCell at the given row
 * and column with "□" and "■" swapped in front of a label.
 */
using System;
using System.Linq;
using System.Text;

namespace SiteSurveyReportMaker
{
	/// <summary>
	/// オープンデータをエクセルにして出力する機能
	/// </summary>
	public partial class CReportToExcel : CDataToExcel
	{
		private string CnvDateTime(string sDate)
		{
			//バグ③9782対応 和暦日付を取得できるように追加する処理

			System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("ja-JP");
			// With the Japanese calendar set, "gg" prints the era name and "yy" the year within
			// that era.
			ci.DateTimeFormat.Calendar = new System.Globalization.JapaneseCalendar();

			if (sDate != "")
			{
				string[] Str = new string[] { };
				if (sDate.Contains("/")) Str = sDate.Split('/');
				else if (sDate.Contains(";")) Str = sDate.Split(';');

				System.Text.StringBuilder temp = new System.Text.StringBuilder();

				if (Str.Length > 0)
				{
					// All three parts "0" means the date is wholly unknown, so a blank placeholder
					// is returned.
					if (Str[0] == "0" && Str[1] == "0" && Str[2] == "0") return "　　　年　　月　　日";
					else if (Str[1] == "0" && Str[2] == "0")
					{
						// Year only: "1990/0/0" is formatted from 1990/1/1 as an era year, while
						// 2019 or later is printed as the Western year, such as "2020年".
						if (int.Parse(Str[0]) < 2019)
						{
							DateTime dateTime = DateTime.Parse(Str[0] + "/1/1");
							temp.Append(dateTime.ToString("ggyy年 ", ci));
						}
						else temp.Append(Str[0] + "年");

						temp.Append("　　月　　日");
						return temp.ToString();
					}
					else if (Str[0] == "0" && Str[2] == "0")
					{
						temp.Append("　　　年 ");
						temp.Append(Str[1] + "月 ");
						temp.Append("　　日");
						return temp.ToString();
					}
					else if (Str[0] == "0" && Str[1] == "0")
					{
						temp.Append("　　　年　　月 ");
						temp.Append(Str[2] + "日");
						return temp.ToString();
					}
					else
					{
						if (Str[0] == "0") temp.Append("　　　年 ");
						else
						{
							DateTime date;
							// A "0" month or day is parsed as 1 so the era can still be found;
							// "2018/0/5" parses as 2018/1/5.
							if (DateTime.TryParse(Str[0] + "/" + (Str[1] == "0" ? "1" : Str[1]) + "/" + (Str[2] == "0" ? "1" : Str[2]), out date))
							{
								if (date.Year < 2019 || (date.Year == 2019 && date.Month < 5)) //令和改元前の年月は暦の年号で出力
								{
									temp.Append(date.ToString("ggyy年", ci));
								}
								else //2019年5月以降
								{
									//令和対応の処理
									int Nen = date.Year - 2018; //19以降の年号を数値変換

									// For example, 2020 gives Nen 2, so the output is 年号 followed
									// by "2年".
									if (Nen == 1) temp.Append("令和元年");
									else temp.Append(string.Format("{0}{1}年", SysAD.Info.Document.Information.年号, Nen));
								}
							}
							else temp.Append("　　　年 ");
						}


						if (Str[1] == "0") temp.Append("　　月 ");
						else temp.Append(Str[1] + "月 ");
						if (Str[2] == "0") temp.Append("　　日");
						else temp.Append(Str[2] + "日");

						return temp.ToString();
					}
				}
				else
				{
					DateTime date;
					// With no separator, the whole string is parsed, and text that cannot be
					// parsed is returned unchanged.
					if (DateTime.TryParse(sDate, out date))
					{
						if (date.Year < 2019 || (date.Year == 2019 && date.Month < 5)) //令和改元前の年月は暦の年号で出力
						{
							return date.ToString("ggyy年MM月dd日", ci);
						}

						else //2019年5月以降
						{
							//令和対応の処理
							int Nen = date.Year - 2018; //19以降の年号を数値変換
							if (Nen == 1) return date.ToString("令和元年MM月dd日", ci);
							else return date.ToString(string.Format("{0}{1}年MM月dd日", SysAD.Info.Document.Information.年号, Nen), ci);
						}
					}
					else return sDate;
				}
			}
			else return "　　　年　月　日";
		}

		private string SetBoolean(SiteSurveyReportMaker.TargetObject.CLand targetland, string sName, int rowno, int colno, string sKey = "True", string sName2 = "")
		{
			string sAttribute = targetland.Land.GetAttributeHelper<string>(sName, "");
			// An unset attribute counts as "False", so its box shows as unchecked.
			if (sAttribute == "" && (sKey == "True" || sKey == "False")) sAttribute = "False";
			if (sName2 != "")
			{
				// With sName2 given, the cell label is sName2, and the value is trimmed before it
				// is compared.
				if (sAttribute.Trim() == sKey)
				{
					return excelCell[rowno, colno].Value.Replace("□" + sName2, "■" + sName2);
				}
				else
				{
					return excelCell[rowno, colno].Value.Replace("■" + sName2, "□" + sName2);
				}
			}
			else
			{
				//地目は"_地目"で取得し、セル上は"地目"で置換
				if (sName == "_地目") sName = "地目";

				// This comparison does not trim the value.
				if (sAttribute == sKey)
				{
					return excelCell[rowno, colno].Value.Replace("□" + sName, "■" + sName);
				}
				else
				{
					return excelCell[rowno, colno].Value.Replace("■" + sName, "□" + sName);
				}
			}
		}
	}
}
