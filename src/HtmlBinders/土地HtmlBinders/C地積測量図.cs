/*
 * Collects and formats the rows of the attached-materials analysis table. C地積測量図 gathers one
 * survey map's date, method, consistency note and lot numbers, and Value turns them into a tuple
 * whose length depends on whether a note exists. C資料証言事実等の分析.InitBody takes a list of such tuples,
 * along with the three- and four-item tuples made by the 調査資料 row classes, and renders each tuple
 * shape in its own row layout under a running number. 地番Compare orders hyphenated lot numbers part
 * by part, and 日付Compare orders strings that begin with a date part.
 */
using MinoLia;
using SiteSurveyReportMaker.ReportDocument;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace SiteSurveyReportMaker.HtmlBinders.土地HtmlBinders
{
    public class C地積測量図
    {
        protected string _作成年月日;
        protected string _作成方法;
        protected string _整合性内容;
        List<string> _地番=new List<string>();
        /// <summary>
        /// The first lot number is stored without a duplicate check; later ones go through Add.
        /// </summary>
        public C地積測量図(string 作成年月日,string 作成方法,string 整合性内容,string 地番)
        {
            _作成年月日 = 作成年月日;
            _作成方法 = 作成方法;
            _整合性内容 = 整合性内容;
            _地番.Add(地番);
        }
        public void Add(string 地番)
        {
            // Duplicates are ignored, so adding "12-3" twice keeps a single entry.
            if (!_地番.Contains(地番)) _地番.Add(地番);
        }
        /// <param name="n">台帳記載事項上段のcolspan</param>
        public object Value(int n)
        {
            // Sorts the stored list in place before joining, so the output reads "5、5-1、12-3"
            // whatever order the numbers were added in.
            _地番.Sort(new 地番Compare());
            // A non-empty 整合性内容 gives a six-item tuple, which InitBody draws as three rows with
            // the note in the third. Otherwise the five-item tuple is drawn as two rows. In both
            // cases the joined lot numbers fill the tall second column, and n is added to the
            // running number.
            if (_整合性内容.Length > 0) return new Tuple<int, string,string,string, string, string>(n, _作成年月日,_作成方法,  _整合性内容, string.Join("、", _地番.ToArray()) ,"");
            else return new Tuple<int, string, string,  string, string>(n, _作成年月日, _作成方法, string.Join("、", _地番.ToArray()) ,"");
        }
    }

    /// <summary>
    /// 日付並び替えを行うクラス
    /// </summary>
    public class 日付Compare:IComparer<string>
    {
        /// <summary>
        /// Split parts of the pair being compared; each Compare call overwrites them.
        /// </summary>
        string[] xStr;
        string[] yStr;

        public 日付Compare()
        {
        }
        int IComparer<string>.Compare(string x, string y)
        {
            // Normalizing pads a single-digit month that follows 年, so "令和5年3月1日" becomes
            // "令和5年03月1日" and compares as text before "令和5年12月1日".
            x=NormalizeDate(x);
            y = NormalizeDate(y);

            string[] delimiter = { "=>" };
            xStr = x.Split(delimiter,StringSplitOptions.None);
            yStr = y.Split(delimiter,StringSplitOptions.None);
            // The text before "=>" is the date part; an empty date part sorts before any non-empty
            // one.
            if (xStr[0] == ""&&yStr[0]!="")
            {
                return -1;
            }
            else
            if (xStr[0] != "" && yStr[0] == "")
            {
                return 1;
            }
            else if (xStr[0] == yStr[0])
            {
                // When the date parts are equal, the text after "=>" decides the order.
                return string.Compare(xStr[1], yStr[1]);
            }
            else
            {
                DateTime dX,dY;
                // Different date parts are compared as dates only when both parse and differ;
                // otherwise the whole normalized strings are compared with string.Compare.
                if (DateTime.TryParse(xStr[0], out dX) && DateTime.TryParse(yStr[0], out dY) && dX != dY)
                {
                    return DateTime.Compare(dX, dY);
                }
                return string.Compare(x, y);
            }
        }

        private string NormalizeDate(string st)
        {
            st=st.Replace(" ","");
            // Only the digits 2 to 9 are listed, so "年3" becomes "年03".
            string[] chars = new string[] { "2", "3", "4", "5", "6", "7", "8", "9" };
            foreach (string c in chars)
            {
                st = st.Replace("年" + c, "年0" + c);
            }

            return st;
        }
    }

    /// <summary>
    /// 地番を並び替えるためのクラス
    /// </summary>
    public class 地番Compare : IComparer<string>
    {
        string[] xStr;
        string[] yStr;

        public 地番Compare()
        {
        }

        int IComparer<string>.Compare(string x, string y)
        {

            // Lot numbers are split on '-' into levels, so "12-3" becomes "12" and "3", and
            // CompSub compares them starting from level 0.
            xStr = x.Split('-');
            yStr = y.Split('-');
            return CompSub(0);

        }
        private int CompSub(int nHierarchy)
        {
            // When both sides have a part at this level, equal parts move on to the next level.
            // Numeric parts compare by value, so "12-3" comes before "12-10". Other parts compare
            // as text.
            if (xStr.Length > nHierarchy && yStr.Length > nHierarchy)
            {
                if (xStr[nHierarchy] == yStr[nHierarchy]) return CompSub(nHierarchy + 1);
                string sX = xStr[nHierarchy];
                string sY = yStr[nHierarchy];
                if (int.TryParse(sX, out int sintX) && int.TryParse(sY, out int sintY))
                {
                    if (sintX != sintY)
                        return Math.Sign(sintX - sintY);
                    MsgBox.Show("", "でばっぐちぇっく用のあれ");
                }
                else
                {
                    return string.Compare(sX, sY);
                }
                MsgBox.Show("", "でばっぐちぇっく用のあれ");
            }
            else
            {
                // When one number runs out of parts first, the one with fewer parts sorts first,
                // so "5" comes before "5-1"; equal part counts at this point give 0.
                return Math.Sign(xStr.Length - yStr.Length);
            }
            return 0;
        }
    }

    /// <summary>
    /// 台帳の附属資料社の分析クラスです。
    /// 特定の見出しと、特定の文書の入力フォーム
    /// </summary>
    public class C資料証言事実等の分析 : TableEelement
    {
        public C資料証言事実等の分析(HtmlDocument doc,string ID) : base(doc,ID)
        {
            // The ID becomes the active key, and the body stays empty until InitBody fills it.
            ActiveKey = ID;
            ActiveBody.Clear();
        }


        public void InitBody(List<object> paramList)
        {
            // The body is cleared first, so calling InitBody again replaces the earlier rows.
            ActiveBody.Clear();
            // The running number starts at 1 and grows by each tuple's first item, so two entries
            // with 1 are numbered 1 and 2.
            int no = 1;
            foreach (var item in paramList)
            {
                // A three-item tuple from C調査資料Type01 or Type02 becomes one row with the number,
                // Item2 and the text in Item3.
                if (item is Tuple<int,string,string> t1)
                {
                    var r = ActiveBody.NewRow("height:32.5pt");
                    r.CreateCell($"InnerText:{no}", "Colspan:4", "Border:r,b", "tx-align:CenterMiddle");
                    r.CreateCell($"InnerText:{t1.Item2}", "Colspan:4", "Border:r,b", "tx-align:CenterMiddle");
                    r.CreateCell($"InnerText:{t1.Item3}", "Colspan:23", "Border:r,b", "tx-align:LeftMiddle");
                    no += t1.Item1;
                }
                else if (item is Tuple<int,string,string,string,string,string> t2)
                {
                    // A six-item tuple from C地積測量図.Value with a note becomes three rows: the
                    // number and lot numbers span all three, followed by the date, the method and
                    // the note.
                    var r1 = ActiveBody.NewRow("height:32.5pt");
                    r1.CreateCell($"InnerText:{no}", "Colspan:4", "Rowspan:3", "Border:r,b", "tx-align:CenterMiddle");
                    r1.CreateCell($"InnerText:{t2.Item5}", "Colspan:4", "Rowspan:3", "Border:r,b", "tx-align:CenterMiddle");
                    r1.CreateCell($"background:#BFBFBF", $"InnerText:作成年月日", "Colspan:4", "Border:r,b", "tx-align:CenterMiddle");
                    r1.CreateCell($"InnerText:{t2.Item2}", "Colspan:19", "Border:r,b", "tx-align:LeftMiddle");
                    r1 = ActiveBody.NewRow("height:32.5pt");
                    r1.CreateCell($"background:#BFBFBF", $"InnerText:求積方法", "Colspan:4", "Border:r,b", "tx-align:CenterMiddle");
                    r1.CreateCell($"InnerText:{t2.Item3}", "Colspan:19", "Border:r,b", "tx-align:LeftMiddle");
                    r1 = ActiveBody.NewRow("height:32.5pt");
                    r1.CreateCell($"InnerText:{t2.Item4}", "Colspan:23", "Border:r,b", "tx-align:LeftMiddle");
                    no += t2.Item1;
                }
                else if (item is Tuple<int, string, string,string, string> t3)
                {
                    // A five-item tuple from Value without a note becomes two rows holding the
                    // date and the method.
                    var r = ActiveBody.NewRow("height:32.5pt");

                    r.CreateCell($"InnerText:{no}", "Colspan:4", "Rowspan:2", "Border:r,b", "tx-align:CenterMiddle");
                    r.CreateCell($"InnerText:{t3.Item4}", "Colspan:4", "Rowspan:2", "Border:r,b", "tx-align:CenterMiddle");
                    r.CreateCell($"background:#BFBFBF", $"InnerText:作成年月日", "Colspan:4", "Border:r,b", "tx-align:CenterMiddle");
                    r.CreateCell($"InnerText:{t3.Item2}", "Colspan:19", "Border:r,b", "tx-align:LeftMiddle");
                    r = ActiveBody.NewRow("height:32.5pt");
                    r.CreateCell($"background:#BFBFBF", $"InnerText:求積方法", "Colspan:4", "Border:r,b", "tx-align:CenterMiddle");
                    r.CreateCell($"InnerText:{t3.Item3}", "Colspan:19", "Border:r,b", "tx-align:LeftMiddle");


                    no += t3.Item1;
                }

                else if (item is Tuple<int, string, string,string> t4)
                {
                    // A four-item tuple from C調査資料Type03 puts Item2 in the second column, Item3
                    // beside the 証言者 label and Item4 on the second row.
                    var r = ActiveBody.NewRow("height:32.5pt");

                    r.CreateCell($"InnerText:{no}", "Colspan:4", "Rowspan:2", "Border:r,b", "tx-align:CenterMiddle");
                    r.CreateCell($"InnerText:{t4.Item2}", "Colspan:4", "Rowspan:2", "Border:r,b", "tx-align:CenterMiddle");
                    r.CreateCell($"background:#BFBFBF", $"InnerText:証言者", "Colspan:4", "Border:r,b", "tx-align:CenterMiddle");
                    r.CreateCell($"InnerText:{t4.Item3}", "Colspan:19", "Border:r,b", "tx-align:LeftMiddle");
                    r = ActiveBody.NewRow("height:32.5pt");
                    r.CreateCell($"InnerText:{t4.Item4}", "Colspan:23", "Border:r,b", "tx-align:LeftMiddle");
                    
                    no += t4.Item1;
                }
                else
                {
                    MsgBox.Show(no.ToString(), "でばっぐ用");
                }
            }
            // Applies the rows once every tuple has been handled.
            ActiveBody.AllRowSet();
        }


    }
}
