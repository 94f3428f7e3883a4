/*
 * Builds one row of the investigation-materials table for a material with a single parameter.
 * InitCtrl reads the land's element at xPath. If the element has text, the row is numbered,
 * flagged ■ and a tuple is queued for C資料証言事実等の分析.InitBody; otherwise the number cell stays blank
 * and the flag is □. 調査資料Type01Binding binds the Param1 input and the text cell, and the ▼ button
 * calls SetTemplateText.
 */
using MinoLia;
using SiteSurveyReportMaker.ReportDocument;
using SiteSurveyReportMaker.Windows;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SysAD = SiteSurveyReportMaker.SysAD;
using 土地 = SiteSurveyReportMaker.ReportDocument.Land;

namespace SiteSurveyReportMaker.HtmlBinders.土地HtmlBinders
{
    /// <summary>
    /// 書類tに特定の調査資料がある場合にフラグ出力と転記を行うクラスです。
    /// Paramは1
    /// </summary>
    public class C調査資料Type01 : C調査資料Base
    {
        public C調査資料Type01(土地 land, string Key, TableRow line, string 小見出し, int RowSpan) : 
            base( land,  Key,  line, 小見出し,  RowSpan)
        { 
        }
        /// <summary>
        /// 表示制御用のコントロールを構築します。
        /// 先頭	：フラグ出力用	Colspan:4
        /// 2～4	：見出しキーワード	Colspan:23
        /// 5	：▼ボタンを出力	Colspan:1	▼ボタンを押下すると、テンプレート画面を出す
        /// 6、7	：2行目	Colspan:2
        /// 終わり	：編集ボタン	実装しない
        /// </summary>
        /// <param name="No">行番号</param>
        /// <param name="Title">出力する項目名名称</param>
        /// <param name="TemplatePath">編集ボタンを押した時に編集できるテンプレートのパス。Settingに出力されます</param>
        /// <param name="_paramList">出力されるパラメータが入ります。行の記載はList(Tuple(int,string,string))です。</param>
        /// <returns>返還されるNoの値。フラグ出力用に0を渡し、移動しかない場合は変更がないため、項番が減っていくことはありません。</returns>
        override public int InitCtrl(int No,string Title,string TemplatePath, ref List<object> _paramList)
        {
            _templatePath = TemplatePath;
            int _No = 0;
            string _Flag = "□";
            ItemBase ele = _land.ChildElementByPath(xPath);
            // Only an element with non-empty text counts. With No = 3 the row shows 3 and returns
            // 4, while an empty or missing element leaves No at 3.
            if (ele != null && ele.InnerText.Length>0)
            {
                _No = No;
                _Flag = "■";
                No++;
                // The tuple is (1, Param1, text); the 1 moves InitBody's running number on by one.
                _paramList.Add(new Tuple<int, string,string>(1,ele.GetAttributeHelper<string>("Param1", ""), ele.InnerText));
            }
            _line.CreateCell("Colspan:4", "Border:l,T,b,r", _No > 0 ? $"InnerText:{_No}" : "", "tx-align:CenterMiddle");
            _line.CreateCell("Colspan:23", "Border:l,T,b,r", @"InnerText:" + _Flag + Title, "tx-align:LeftMiddle");
            var cell1=_line.CreateCell(@"Colspan:1",@"Border:l,T,b,r",@"tx-align:CenterMiddle").Element;
            var cell2=_line.CreateCell(@"Colspan:2",@"Border:l,T,b,r",@"tx-align:CenterMiddle").Element;
            // cell1 receives the Param1 input and cell2 the bound text; TextElement is taken from
            // the binding's text input.
            調査資料Type01Binding bindInput= new 調査資料Type01Binding(cell1,cell2, _land, xPath);
            TextElement = bindInput.TextElement;

            //template
            var cell3 = _line.CreateCell("Border:l,T,b,r", @"tx-align:CenterMiddle").Element;
            var btn = _line.CreateInputButton("▼", @"width:100%;font-size:9px;height:100%");
            btn.Click += SetTemplateText;

            cell3.AppendChild(btn);
            return No;
        }
    }
    
}
