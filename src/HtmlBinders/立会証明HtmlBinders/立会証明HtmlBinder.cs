/*
 * Builds the rows of a witness certificate page and inserts them after anchor elements found by
 * id. 立会証明HtmlBinder takes the last non-null Person from the selected land's 権利者一覧. It fills four
 * fixed row sets with C立会証明 after WitnessEnd01 to WitnessEnd04, each with its own column split and
 * idNo. Then, for each neighboring land, it adds a two-row C立会土地 after NeighboringLandEnd,
 * chaining each set after the previous one. Each table class creates its cells, gives them inline
 * styles and text, and then inserts its rows in order after before.
 */
using SiteSurveyReportMaker.ReportDocument;
using SiteSurveyReportMaker.TargetObject;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace SiteSurveyReportMaker.HtmlBinders.立会証明HtmlBinders
{
	public class C立会土地:ReportTableMultiRow
	{
		public C立会土地(HtmlElement before, CLand land, CLand nbland, CPerson person) : base(null,before, null)
		{
            // sep holds the colspans of the ten cells, adding up to 13. A rowspan of 2 makes a
            // cell cover both rows. A 0 leaves the cell in the first row only, with a partner cell
            // under it in the second row, which applies to indexes 2, 3 and 4.
            int[] sep = new int[] { 2, 3, 1, 1, 1, 1, 1, 1, 1, 1};
            int[] rowspan = new int[] { 2, 2, 0, 0, 0, 2, 2, 2, 2, 2};
            StringBuilder buff = new StringBuilder();
			for (int i = 0;i<sep.Length;i++)
			{
                buff.Clear();
                var _cell = CreateCell(null);
                _cell.SetAttribute("colspan", sep[i].ToString());
                if (rowspan[i] != 0)
                    _cell.SetAttribute("rowspan", rowspan[i].ToString());
                switch (i)
                {
                    default:
                        buff.Append("border-left:0.5pt solid black;text-align:center;");
                        break;
                    case 0:
                        buff.Append("font-family: \"ＭＳ Ｐ明朝\", monospace;height:42.5pt;border-left:0.5pt solid black;text-align:center;white-space:nomal;");
                        // The neighbor's address is shortened against the land's. With the same 大字
                        // and 小字, only 地番 is shown. With the same 大字 and a different 小字, it is 字
                        // plus 小字 plus 地番. Otherwise the full address is shown, and an empty 小字
                        // drops the 字 part. For example, land A/B and neighbor A/C with 地番 12 give
                        // 字C12.
                        if (land.大字 == nbland.大字 && land.小字 == nbland.小字)
                            _cell.InnerText = nbland.地番;
                        else if (land.大字 == nbland.大字 && land.小字 != nbland.小字)
                            _cell.InnerText = $"{(nbland.小字 == "" ? "" : "字" + nbland.小字)}{nbland.地番}";
                        else
                            _cell.InnerText = $"{nbland.大字}{(nbland.小字 == "" ? "" : "字"+nbland.小字)}{nbland.地番}";
                        break;
                    case 1:
                        buff.Append("font-family: \"ＭＳ Ｐ明朝\", monospace;border-left:0.5pt solid black;text-align:left;padding: 2px;white-space:nomal;");
                        break;
                    case 2:
                        buff.Append("font-family: \"ＭＳ Ｐ明朝\", monospace;border-left:0.5pt solid black;text-align:left;white-space:nomal;");
                        // Cells 2, 3 and 4 together show the person's name in brackets, （氏名）, and
                        // the name is empty when person is null.
                        _cell.InnerText = "（";
                        break;
                    case 3:
                        buff.Append("font-family: \"ＭＳ Ｐ明朝\", monospace;text-align:center;white-space:nomal;");
                        _cell.InnerText = CheckPerson(person) ? person.氏名 : "";
                        break;
                    case 4:
                        buff.Append("font-family: \"ＭＳ Ｐ明朝\", monospace;text-align:left;white-space:nomal;");
                        _cell.InnerText = "）";
                        break;
                    case 5:
                        buff.Append("font-family: \"ＭＳ Ｐ明朝\", monospace;font-size: 0.6em;border-left:0.5pt solid black;text-align:center;white-space:nomal;");
                        break;
                    case 6:
                        buff.Append("font-family: \"ＭＳ Ｐ明朝\", monospace;border-left:0.5pt solid black;text-align:center;white-space:nomal;");
                        _cell.InnerText = "";
                        break;
                    case 7:
                        buff.Append("font-family: \"ＭＳ Ｐ明朝\", monospace;border-left:0.5pt solid black;text-align:center;white-space:nowrap;");
                        _cell.InnerText = "";
                        break;
                    case 8:
                        buff.Append("font-family: \"ＭＳ Ｐ明朝\", monospace;border-left:0.5pt solid black;text-align:center;white-space:nomal;");
                        _cell.InnerText = "";
                        break;
                    case 9:
                        buff.Append("font-family: \"ＭＳ Ｐ明朝\", monospace;border-right:0.5pt solid black;border-left:0.5pt solid black;text-align:center;white-space:nomal;");
                        break;
                }
                // Only cells spanning both rows (0, 1 and 5 to 9) get their bottom border here.
                // Cells 2 to 4 get theirs from the second-row cells beneath them.
                if (i <= 1 || (4 < i && i <= 9))
                    buff.Append("vertical-align:middle;border-bottom:0.5pt solid black;");
                _cell.Style = buff.ToString();
            }
            NewRow2();
			// This row only needs cells where rowspan is 0, which here gives three 1-column cells
			// under indexes 2, 3 and 4.
			for (int i = 0;i<sep.Length;i++)
			{
                buff.Clear();
                if (rowspan[i] == 0)
                {
                    var _cell = this.CreateCell(null);
                    _cell.SetAttribute("colspan", sep[i].ToString());
                    switch (i)
                    {
                        case 2:
                            buff.Append("font-family: \"ＭＳ Ｐ明朝\", monospace;border-left:0.5pt solid black;border-bottom:0.5pt solid black;text-align:left;white-space:nomal;");
                            _cell.InnerText = "";
                            break;
                        case 3:
                            var 立会者氏名 = CheckPerson(person) ? person.立会者氏名 : "";
                            if (立会者氏名 != "")
                            {
                                buff.Append("font-family: \"ＭＳ Ｐ明朝\", monospace;color:white;border-bottom:0.5pt solid black;text-align:center;white-space:nomal;");
                                _cell.InnerText = "";
                            }
                            else
                            {
                                buff.Append("font-family: \"ＭＳ Ｐ明朝\", monospace;color:white;border-bottom:0.5pt solid black;text-align:center;white-space:nomal;");
                                _cell.InnerText = "";
                            }
                            break;
                        case 4:
                            buff.Append("font-family: \"ＭＳ Ｐ明朝\", monospace;border-bottom:0.5pt solid black;text-align:left;white-space:nomal;");
                            _cell.InnerText = "";
                            break;
                    }
                    _cell.Style = buff.ToString();
                }
            }
            // Each row is inserted after the previous one, so the two rows keep their order.
            // LastRow lets the caller chain the next set.
            foreach(var row in rowList)
            {
                before.InsertAdjacentElement(HtmlElementInsertionOrientation.AfterEnd, row);
                before = row;
            }
        }
        private bool CheckPerson(CPerson person)
        {
            if (person != null)
                return true;
            return false;
        }
        /// <summary>
        /// Returns the first non-empty value among the candidate attribute names on person.Element,
        /// or "" when person is null or none match. For example, with candidates A and B, where A
        /// is empty and B is x, it returns x.
        /// </summary>
        private string CheckString(CPerson person, params string[] candidates)
        {
            if (person == null)
                return "";
            foreach (var candit in candidates)
            {
                var cand = person.Element.GetAttributeHelper<string>(candit, "");
                if (cand != null && cand != "")
                    return cand;
            }
            return "";
        }
    }
	public class C立会証明 : ReportTableMultiRow
	{
		/// <summary>
		/// sep comes from the caller, and idNo picks which cells get text. Cell i is matched by the
		/// key idNo-i, so idNo 3 with i 1 gives 3-1. Keys with no case get an empty centered cell.
		/// </summary>
		public C立会証明(List<object> eventHadlers,HtmlElement before, CLand land, CPerson person, int[] sep, int idNo) : base(eventHadlers, before, null)
		{
            StringBuilder buff = new StringBuilder();
			for (int i = 0;i<sep.Length;i++)
			{
                buff.Clear();
                var _cell = CreateCell(null);
                _cell.SetAttribute("colspan", sep[i].ToString());
                switch ($"{idNo}-{i}")
                {
                    default:
                        buff.Append("text-align:center;");
                        break;
                    case "1-1":
                        buff.Append("font-family: \"ＭＳ Ｐ明朝\", monospace;height:18pt;text-align:center;white-space:nomal;");
                        _cell.InnerText = "土地の表示";
                        break;
                    case "1-3":
                        buff.Append("font-family: \"ＭＳ Ｐ明朝\", monospace;text-align:left;white-space:nomal;padding-left:15px;");
                        // Unlike C立会土地, this always shows the full address, and drops 字 when 小字 is
                        // empty.
                        _cell.InnerText = $"{land.大字}{(land.小字 == "" ? "" : "字" + land.小字)}{land.地番}";
                        break;
                    case "2-1":
                        buff.Append("font-family: \"ＭＳ Ｐ明朝\", monospace;height:18pt;text-align:center;white-space:nomal;");
                        _cell.InnerText = "登記名義人";
                        break;
                    case "2-2":
                        buff.Append("font-family: \"ＭＳ Ｐ明朝\", monospace;text-align:center;white-space:nomal;");
                        _cell.InnerText = CheckPerson(person) ? person.氏名 : "";
                        break;
                    case "3-1":
                        // This cell spans three table rows, starting with this one.
                        _cell.SetAttribute("rowspan", "3");
                        buff.Append("font-family: \"ＭＳ Ｐ明朝\", monospace;text-align:center;white-space:nomal;");
                        _cell.InnerText = " 申\u3000請\u3000人\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000（土地所有者）";
                        break;
                    case "3-2":
                        buff.Append("font-family: \"ＭＳ Ｐ明朝\", monospace;height:18pt;text-align:left;white-space:nomal;border-bottom:.5pt solid windowtext;padding-left:15px;");
                        _cell.InnerText = "住　所";
                        break;
                    case "3-3":
                    case "3-4":
                        buff.Append("font-family: \"ＭＳ Ｐ明朝\", monospace;text-align:left;white-space:nomal;border-bottom:.5pt solid windowtext;padding-left:15px;");
                        break;
                    case "4-1":
                        buff.Append("font-family: \"ＭＳ Ｐ明朝\", monospace;height:18pt;text-align:left;white-space:nomal;border-bottom:.5pt solid windowtext;padding-left:15px;");
                        _cell.InnerText = "氏　名";
                        break;
                    case "4-2":
                    case "4-3":
                        buff.Append("font-family: \"ＭＳ Ｐ明朝\", monospace;text-align:left;white-space:nomal;border-bottom:.5pt solid windowtext;padding-left:15px;");
                        break;
                    case "4-4":
                        buff.Append("font-family: \"ＭＳ Ｐ明朝\", monospace;text-align:center;white-space:nomal;border-bottom:.5pt solid windowtext;padding-left:15px;");
                        _cell.InnerText = "印";
                        break;
                }
                _cell.Style = buff.ToString();
            }
            foreach (var row in rowList)
            {
                before.InsertAdjacentElement(HtmlElementInsertionOrientation.AfterEnd, row);
                before = row;
            }
        }
        private bool CheckPerson(CPerson person)
        {
            if (person != null)return true;

            return false;
        }
    }
    public class 立会証明HtmlBinder : HtmlBinder
	{
		public 立会証明HtmlBinder(Land land, HtmlDocument document, List<object> _ElementHandlers) : base(document, _ElementHandlers)
		{
            CPerson person = null;

			// The loop keeps the last entry whose Person is non-null. If there is none, person
			// stays null and the name cells are left empty.
			foreach(var r in SysAD.Info.SelectedLand.権利者一覧)
			{
                if (r.Person != null)
                    person = r.Person;
            }
            var before = document.GetElementById("WitnessEnd01");
            // The numbers are the colspans of this row's cells, in order, and idNo 1 puts text
            // into its second and fourth cells.
            var cs = new int[] { 1, 2, 1, 6, 1, 1, 1, 1 };
            before = new C立会証明(null, before, SysAD.Info.SelectedLand, person, cs, 1).Element;

            before = document.GetElementById("WitnessEnd02");
            cs = new int[] { 1, 3, 2, 1, 3, 1, 1, 1, 1, 1, 1 };
            before = new C立会証明(null, before, SysAD.Info.SelectedLand, person, cs, 2).Element;

            before = document.GetElementById("WitnessEnd03");
            cs = new int[] { 1, 3, 1, 1, 6 };
            before = new C立会証明(null, before, SysAD.Info.SelectedLand, person, cs, 3).Element;

            before = document.GetElementById("WitnessEnd04");
            cs = new int[] { 1, 1, 1, 4, 1, 1, 1, 1 };
            before = new C立会証明(null, before, SysAD.Info.SelectedLand, person, cs, 4).Element;

            before = document.GetElementById("NeighboringLandEnd");
            // Each neighbor gets its own person, again the last non-null Person in its 権利者一覧. The
            // selected land is passed in so the neighbor's address can be shortened against it.
            foreach (var r in SysAD.Info.SelectedLand.隣接地())
            {
                CPerson person_n = null;
                foreach (var P in r.権利者一覧)
                {
                    if (P.Person != null)
                        person_n = P.Person;
                }
                var table = new C立会土地(before, SysAD.Info.SelectedLand, r, person_n);
                // Moving before to the last row places the next neighbor's rows after this one's,
                // keeping the neighbors in order rather than reversing them.
                before = table.LastRow;
            }
        }
    }
}
