/*
 * Builds the materials section of the land survey report: three table bodies keyed 05Body01 to
 * 05Body03, filled with one row per material type and numbered in one sequence across all three.
 * `AddLine1`, `AddLine2` and `AddLine3` delegate each row to a row class. `AddLine地積測量図` builds
 * the survey-map row itself from this land and its adjacent lands. Row builders append entries to
 * _paramList, which InitBody then hands to the analysis section built on 06Body. `C調査資料Base` gives
 * each row an optional heading cell, an XPath to its RelatedDocument and a template-dialog
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MinoLia;
using SiteSurveyReportMaker.ReportDocument;
using SiteSurveyReportMaker.Windows;

namespace SiteSurveyReportMaker.HtmlBinders.土地HtmlBinders
{
    /// <summary>
    /// 資料等
    /// </summary>
    public class C05資料等 : TableEelement
    {
        /// <summary>
        /// 調査対象土地
        /// </summary>
        protected Land _land;
        /// <summary>
        /// 1行に一つの参照がバインドされるリスト
        /// </summary>
        protected List<object> subHandler;
        /// <summary>
        /// ドキュメントパラメータリスト
        /// </summary>
        protected List<object> _paramList;
        /// <summary>
        /// 資料証言事実等の分析クラス
        /// </summary>
        protected C資料証言事実等の分析 _資料証言事実等の分析;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="land">調査対象土地</param>
        /// <param name="hdoc"></param>
        public C05資料等(Land land, HtmlDocument hdoc)
            : base(hdoc, new string[] { "05Body01", "05Body02", "05Body03" })
        {
            // The analysis object must exist before InitBody runs, because InitBody ends by
            // initialising it with _paramList.
            _資料証言事実等の分析 = new C資料証言事実等の分析(hdoc, "06Body");
            _land = land;
            subHandler = new List<object>();
            _paramList = new List<object>();
            InitBody();
        }
        /// <summary>
        /// テーブルボディを規定する
        /// </summary>
        protected void InitBody()
        {
            // rowNo is threaded through every AddLine call. Each call returns the next number, so
            // the numbering continues from one body into the next.
            int rowNo = 1;
            subHandler.Clear();
            try
            {
                // ActiveKey selects which body Clear, NewRow and AllRowSet act on, so each section
                // switches the key and then clears that body.
                ActiveKey = "05Body01";
                ActiveBody.Clear();
                // The first row of each section carries the heading and its row span. The spans
                // 17, 19 and 15 equal the row counts of the three sections, so each heading covers
                // its whole section.
                rowNo = AddLine1(rowNo, "登記所資料/土地登記記録", "登記所資料_土地登記記録", "土地登記記録", "", "登記所資料", 17);
                rowNo = AddLine1(rowNo, "登記所資料/土地閉鎖登記", "登記所資料_土地閉鎖登記", "土地閉鎖登記記録・閉鎖登記簿", "", "");
                rowNo = AddLine1(rowNo, "登記所資料/建物登記記録", "登記所資料_建物登記記録", "建物登記記録", "", "");
                rowNo = AddLine1(rowNo, "登記所資料/建物閉鎖記録", "登記所資料_建物閉鎖記録", "建物閉鎖登記記録・閉鎖登記簿", "", "");
                rowNo = AddLine2(rowNo, "登記所資料/地図", "登記所資料_地図", "地図", "", "");
                rowNo = AddLine2(rowNo, "登記所資料/地図に準ずる図面", "登記所資料_地図に準ずる図面", "地図に準ずる図面", "", "");
                rowNo = AddLine1(rowNo, "登記所資料/閉鎖地図及び閉鎖地図に準ずる図面", "登記所資料_閉鎖地図及び閉鎖地図に準ずる図面", "閉鎖地図及び閉鎖地図に準ずる図面", "", "");
                rowNo = AddLine地積測量図(rowNo, "登記所資料_地積測量図土地所在図", "地積測量図・土地所在図", "", "");
                rowNo = AddLine1(rowNo, "登記所資料/筆界特定関係資料等", "登記所資料_筆界特定関係資料等", "筆界特定関係資料等", "", "");
                rowNo = AddLine1(rowNo, "登記所資料/旧土地台帳", "登記所資料_旧土地台帳", "旧土地台帳", "", "");
                rowNo = AddLine1(rowNo, "登記所資料/旧土地台帳附属地図", "登記所資料_旧土地台帳附属地図", "旧土地台帳附属地図（和紙公図）", "", "");
                rowNo = AddLine1(rowNo, "登記所資料/基準点成果", "登記所資料_基準点成果", "基準点成果", "", "");
                rowNo = AddLine2(rowNo, "登記所資料/その他", "登記所資料_その他１", "その他", "", "");
                rowNo = AddLine2(rowNo, "登記所資料/その他", "登記所資料_その他２", "その他", "", "");
                rowNo = AddLine2(rowNo, "登記所資料/その他", "登記所資料_その他３", "その他", "", "");
                rowNo = AddLine2(rowNo, "登記所資料/その他", "登記所資料_その他４", "その他", "", "");
                rowNo = AddLine2(rowNo, "登記所資料/その他", "登記所資料_その他５", "その他", "", "");
                ActiveBody.AllRowSet();

                ActiveKey = "05Body02";
                ActiveBody.Clear();
                rowNo = AddLine1(rowNo, "官公署等資料/台帳申告書写し", "官公署等資料_台帳申告書写し", "台帳申告書写し", "", "官公署等資料", 19);
                rowNo = AddLine1(rowNo, "官公署等資料/地籍図等", "官公署等資料_地籍図等", "地籍図等", "", "");
                rowNo = AddLine1(rowNo, "官公署等資料/国土調査等関係資料", "官公署等資料_国土調査等関係資料", "国土調査等関係資料", "", "");
                rowNo = AddLine1(rowNo, "官公署等資料/道路台帳", "官公署等資料_道路台帳", "道路台帳", "", "");
                rowNo = AddLine1(rowNo, "官公署等資料/道路台帳附属地図", "官公署等資料_道路台帳附属地図", "道路台帳附属地図", "", "");
                rowNo = AddLine1(rowNo, "官公署等資料/道路境界確定図等", "官公署等資料_道路境界確定図等", "道路境界確定図等", "", "");
                rowNo = AddLine1(rowNo, "官公署等資料/法定外公共物確定協議書等", "官公署等資料_法定外公共物確定協議書等", "法定外公共物確定協議書等", "", "");
                rowNo = AddLine1(rowNo, "官公署等資料/公共用地払下げ図面等", "官公署等資料_公共用地払下げ図面等", "公共用地払下げ図面等", "", "");
                rowNo = AddLine1(rowNo, "官公署等資料/河川法の適用河川境界承認図等", "官公署等資料_河川法の適用河川境界承認図等", "河川法の適用河川境界承認図等", "", "");
                rowNo = AddLine1(rowNo, "官公署等資料/換地確定図", "官公署等資料_換地確定図", "換地確定図", "", "");
                rowNo = AddLine1(rowNo, "官公署等資料/戦災復興区画整理図", "官公署等資料_戦災復興区画整理図", "戦災復興区画整理図", "", "");
                rowNo = AddLine1(rowNo, "官公署等資料/空中写真", "官公署等資料_空中写真", "空中写真", "", "");
                rowNo = AddLine1(rowNo, "官公署等資料/農業委員会の許可書等", "官公署等資料_農業委員会の許可書等", "農業委員会の許可書等", "", "");
                rowNo = AddLine1(rowNo, "官公署等資料/基準点成果", "官公署等資料_基準点成果", "基準点成果", "", "");
                rowNo = AddLine2(rowNo, "官公署等資料/その他", "官公署等資料_その他１", "その他", "", "");
                rowNo = AddLine2(rowNo, "官公署等資料/その他", "官公署等資料_その他２", "その他", "", "");
                rowNo = AddLine2(rowNo, "官公署等資料/その他", "官公署等資料_その他３", "その他", "", "");
                rowNo = AddLine2(rowNo, "官公署等資料/その他", "官公署等資料_その他４", "その他", "", "");
                rowNo = AddLine2(rowNo, "官公署等資料/その他", "官公署等資料_その他５", "その他", "", "");
                ActiveBody.AllRowSet();

                ActiveKey = "05Body03";
                ActiveBody.Clear();
                rowNo = AddLine1(rowNo, "その他の事実等/地形地物", "その他の事実等_地形地物", "　地形地物：段差・石垣・のり地・崖・沢・道路・水路・尾根・谷・その他", "", "その他の事実等", 15);
                rowNo = AddLine1(rowNo, "その他の事実等/工作物", "その他の事実等_工作物", "　工作物：境界標識・土留め・ブロック塀・コンクリート擁壁・その他", "", "");
                rowNo = AddLine1(rowNo, "その他の事実等/筆界確認書", "その他の事実等_筆界確認書", "筆界確認書、立会証明等", "", "");
                rowNo = AddLine1(rowNo, "その他の事実等/売渡図面", "その他の事実等_売渡図面", "売渡図面", "", "");
                rowNo = AddLine1(rowNo, "その他の事実等/承諾書", "その他の事実等_承諾書", "承諾書", "", "");
                rowNo = AddLine3(rowNo, "その他の事実等/証言", "その他の事実等_証言その１", "証言：証言者", "", "");
                rowNo = AddLine3(rowNo, "その他の事実等/証言", "その他の事実等_証言その２", "証言：証言者", "", "");
                rowNo = AddLine3(rowNo, "その他の事実等/証言", "その他の事実等_証言その３", "証言：証言者", "", "");
                rowNo = AddLine3(rowNo, "その他の事実等/証言", "その他の事実等_証言その４", "証言：証言者", "", "");
                rowNo = AddLine3(rowNo, "その他の事実等/証言", "その他の事実等_証言その５", "証言：証言者", "", "");
                rowNo = AddLine2(rowNo, "その他の事実等/その他", "その他の事実等_その他１", "その他", "", "");
                rowNo = AddLine2(rowNo, "その他の事実等/その他", "その他の事実等_その他２", "その他", "", "");
                rowNo = AddLine2(rowNo, "その他の事実等/その他", "その他の事実等_その他３", "その他", "", "");
                rowNo = AddLine2(rowNo, "その他の事実等/その他", "その他の事実等_その他４", "その他", "", "");
                rowNo = AddLine2(rowNo, "その他の事実等/その他", "その他の事実等_その他５", "その他", "", "");
                ActiveBody.AllRowSet();
            }
            catch (Exception Err)
            {
                // After an exception the remaining rows are not built, but the analysis body below
                // is still initialised.
                MsgBox.Show(Err, "");
            }
            _資料証言事実等の分析.InitBody(_paramList);
        }

        /// <summary>
        /// Builds a Type01 row on a new row in the active body and prefixes the template path with
        /// 土地実地調査書/K05資料等/. InitCtrl returns the next number and may append to _paramList.
        /// </summary>
        public int AddLine1(int No, string TemplatePath, string Key, string Title, string 内容, string 小見出し = "", int RowSpan = 1)
        {
            var LineObj = new C調査資料Type01(_land, Key, ActiveBody.NewRow("height:16.5pt"), 小見出し, RowSpan);
            return LineObj.InitCtrl(No, Title, @"土地実地調査書/K05資料等/" + TemplatePath, ref _paramList);
        }
        /// <summary>
        /// Same as AddLine1 but with the Type02 row class.
        /// </summary>
        public int AddLine2(int No, string TemplatePath, string Key, string Title, string 内容, string 小見出し = "", int RowSpan = 1)
        {
            var LineObj = new C調査資料Type02(_land, Key, ActiveBody.NewRow("height:16.5pt"), 小見出し, RowSpan);
            return LineObj.InitCtrl(No, Title, @"土地実地調査書/K05資料等/" + TemplatePath, ref _paramList);
        }
        /// <summary>
        /// Same as AddLine1 but with the Type03 row class.
        /// </summary>
        public int AddLine3(int No, string TemplatePath, string Key, string Title, string 内容, string 小見出し = "", int RowSpan = 1)
        {
            var LineObj = new C調査資料Type03(_land, Key, ActiveBody.NewRow("height:16.5pt"), 小見出し, RowSpan);
            return LineObj.InitCtrl(No, Title, @"土地実地調査書/K05資料等/" + TemplatePath, ref _paramList);
        }
        /// <summary>
        /// Builds the survey-map row from the survey-map keys of this land and its adjacent lands.
        /// It is numbered only when at least one key exists.
        /// </summary>
        public int AddLine地積測量図(int No, string Key, string Title, string 内容, string 小見出し = "", int RowSpan = 1)
        {
            var Line = ActiveBody.NewRow("height:16.5pt");
            if (小見出し.Length != 0)
            {
                Line.CreateCell("background:#BFBFBF", "font-size:10.0pt", "Colspan:4", $"Rowspan:{RowSpan}", "Border:L,t,r", "InnerText:" + 小見出し, "tx-align:CenterMiddle");
            }
            int RowNo = 0;
            string strCheck = "□";
            // Entries are keyed by 測量図Key and ordered by 日付Compare. Lands that share a key are
            // merged into one entry by adding their 地番.
            SortedDictionary<string, C地積測量図> C地積測量図List = new SortedDictionary<string, C地積測量図>(new 日付Compare());
            // A key equal to "=>" is skipped.
            if (_land.測量図Key != "=>")
            {
                if (C地積測量図List.ContainsKey(_land.測量図Key))
                    C地積測量図List[_land.測量図Key].Add(_land.地番);
                else C地積測量図List.Add(_land.測量図Key, new C地積測量図(_land.地積測量図作成年月日, _land.地積測量図求積方法, _land.地積測量図整合性内容, _land.地番));
            }
            foreach (var TmpLand in _land.隣接地())
            {
                if (TmpLand.測量図Key != "=>")
                {
                    if (C地積測量図List.ContainsKey(TmpLand.測量図Key))
                        C地積測量図List[TmpLand.測量図Key].Add(TmpLand.地番);
                    else C地積測量図List.Add(TmpLand.測量図Key, new C地積測量図(TmpLand.地積測量図作成年月日, TmpLand.地積測量図求積方法, TmpLand.地積測量図整合性内容, TmpLand.地番));
                }
            }
            // Example: No is 5 and there are two map entries. The row shows ■ and number 5, the
            // method returns 6, and _paramList gains Value(0) followed by Value(1). With no
            // entries the row shows □, stays unnumbered and returns 5.
            if (C地積測量図List.Count > 0)
            {
                strCheck = "■";
                RowNo = No;
                No++;
                int LoopCount = 1;
                foreach (var TmpC地積測量図 in C地積測量図List.Values)
                {
                    // The flag 1 is passed only for the last entry in sorted order.
                    _paramList.Add(TmpC地積測量図.Value(C地積測量図List.Count == LoopCount ? 1 : 0));
                    LoopCount++;
                }
            }

            // The number cell stays blank when RowNo remains 0.
            Line.CreateCell("Colspan:4", "Border:l,T,b,r", RowNo > 0 ? $"InnerText:{RowNo}" : "", "tx-align:CenterMiddle");
            Line.CreateCell("Colspan:23", "Border:l,T,b,r", "InnerText:" + strCheck + Title, "tx-align:LeftMiddle");
            Line.CreateCell("Colspan:3", "Border:l,T,b,r", "tx-align:CenterMiddle");
            Line.CreateCell("Border:l,T,b,r", "InnerText:－", "tx-align:CenterMiddle");
            return No;
        }
    }
    #region 資料調査Base
    /// <summary>
    /// Base for one materials row; subclasses build the cells in InitCtrl.
    /// </summary>
    public abstract class C調査資料Base
    {
        /// <summary>
        /// 調査対象土地
        /// </summary>
        protected Land _land;
        /// <summary>
        /// テーブルの1行分
        /// </summary>
        protected TableRow _line;
        /// <summary>
        /// XPath to the RelatedDocument whose Name attribute equals the key, with the key placed
        /// inside double quotes as given.
        /// </summary>
        protected string xPath;
        /// <summary>
        /// テンプレートへのパス
        /// </summary>
        protected string _templatePath;
        /// <summary>
        /// Text element that subclasses assign; SetTemplateText reads and writes its Value
        /// attribute.
        /// </summary>
        protected HtmlElement TextElement;
        protected string _key;
        /// <summary>
        /// 実装クラスでのコントロール設置
        /// </summary>
        public abstract int InitCtrl(int No, string Title, string TemplatePath, ref List<object> _paramList);
        /// <summary>
        /// 枠の作成
        /// </summary>
        public C調査資料Base(Land land, string key, TableRow line, string 小見出し, int RowSpan)
        {
            _line = line;
            _land = land;
            _key = key;
            // A grey heading cell spanning RowSpan rows is added only when 小見出し is non-empty; the
            // later rows of the section have no cell in that column.
            if (小見出し.Length != 0)
            {
                line.CreateCell("background:#BFBFBF", "font-size:10.0pt", "Colspan:4", $"Rowspan:{RowSpan}", "Border:L,t,r", "InnerText:" + 小見出し, "tx-align:CenterMiddle");
            }
            xPath = "DocumentsUsedforInvestigation/RelatedDocument[@Name=\"" + key + "\"]";
        }
        /// <summary>
        /// Opens the template dialog seeded with the current Value. On OK it writes the result only
        /// if it differs. Unlike the status textarea handler, it raises no onchange.
        /// </summary>
        protected void SetTemplateText(object sender, EventArgs e)
        {
            try
            {
                frmDocumentTemplate TmpForm = new frmDocumentTemplate();
                TmpForm.ActiveText = TextElement.GetAttribute("Value");
                TmpForm.SelectedLand = SysAD.Info.SelectedLand.Land;
                TmpForm.TemplatePath = _templatePath;
                if (TmpForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var TmpText = TextElement.GetAttribute("Value");
                    if (TmpText != TmpForm.ResultString)
                        TextElement.SetAttribute("Value", TmpForm.ResultString);
                }
            }
            catch (Exception Err)
            {
                MsgBox.DebugShow(Err, "");
            }
        }
    }
    #endregion
}
