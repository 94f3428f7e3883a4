/*
 * Builds the testimony row for a material with two parameters, and defines the three binding
 * classes used by the 調査資料 row builders. InitCtrl uses the same numbering rule as the other types,
 * shows a fixed 証言 title with a （証言者 label, and queues a four-item tuple that InitBody renders in
 * its testimony layout. Each binding class attaches text inputs for Param1 and Param2 to the node
 * at xPath in the target. The inputs start with the stored values when the node exists, and the
 * first edit creates the node through CreateXmlNode before writing. TextElement hands the base
 * binding's text input to the row builder.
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
    /// Paramは3
    /// </summary>
    public class C調査資料Type03 : C調査資料Base
    {
        public C調査資料Type03(土地 land, string Key, TableRow line, string 小見出し, int RowSpan) : 
            base( land,  Key,  line, 小見出し,  RowSpan)
        { 
        }
        /// <summary>
        /// 表示制御用のコントロールを構築します。
        /// 先頭	：フラグ出力用	Colspan:4
        /// 2～4	：見出しキーワード	Colspan:2
        /// 5	：見出しキーワード	Colspan:4
        /// 6	：→	Colspan:16	Param1を編集可能とする
        /// 7	：見出しキーワード	Colspan:16	Param2を編集可能とする
        /// 8	：▼ボタンを出力	Colspan:1	▼ボタンを押下すると、テンプレート画面を出す
        /// 9、10	：2行目	Colspan:2、Param2
        /// 終わり	：編集ボタン	実装しない
        /// </summary>
        /// <param name="No">行番号</param>
        /// <param name="Title">出力する項目名名称</param>
        /// <param name="TemplatePath">編集ボタンを押した時に編集できるテンプレートのパス。Settingに出力されます</param>
        /// <param name="_paramList">出力されるパラメータが入ります。行の記載はList(Tuple(int,string,string,string))です。</param>
        /// <returns>返還されるNoの値。フラグ出力用に0を渡し、移動しかない場合は変更がないため、項番が減っていくことはありません。</returns>
        override public int InitCtrl(int No,string Title,string TemplatePath, ref List<object> _paramList)
        {
            _templatePath = TemplatePath;
            int _No = 0;
            string _Flag = "□";
            ItemBase ele = _land.ChildElementByPath(xPath);
            // With No = 2 and a filled element, the row shows 2 and returns 3; otherwise No comes
            // back unchanged.
            if (ele != null && ele.InnerText.Length>0)
            {
                _No = No;
                _Flag = "■";
                No++;
                // The tuple order is (1, Param2, Param1, text). InitBody prints Param2 in the
                // second column, Param1 beside 証言者 and the text on the second row.
                _paramList.Add(new Tuple<int, string,string, string>(1,ele.GetAttributeHelper<string>("Param2", ""),ele.GetAttributeHelper<string>("Param1", ""), ele.InnerText));
            }
            _line.CreateCell("Colspan:4", "Border:l,T,b,r", _No > 0 ? $"InnerText:{_No}" : "", "tx-align:CenterMiddle");
            // The cell shows the flag followed by the fixed text 証言.
            _line.CreateCell("Colspan:2", "Border:l,T,b", @"InnerText:" + _Flag + "証言", "tx-align:LeftMiddle");
            // Colspans of 2 + 4 + 16 + 1 = 23 give the same width as the title area of the other
            // row types.
            _line.CreateCell(@"Colspan:4", @"Border:T,b",@"InnerText:（証言者",@"tx-align:RightMiddle");
            var cell1=_line.CreateCell(@"Colspan:16",@"Border:T,b",@"tx-align:LeftMiddle").Element;
            _line.CreateCell(@"Border:T,b,r","InnerText:)","tx-align:LeftMiddle");
            var cell21=_line.CreateCell(@"Colspan:1",@"Border:l,T,b,r",@"tx-align:LeftMiddle").Element;
            var cell22=_line.CreateCell(@"Colspan:2",@"Border:T,b",@"tx-align:LeftMiddle").Element;
            // cell1, placed after the 証言者 label, gets the Param1 input; cell21 gets Param2 and
            // cell22 the bound text.
            調査資料Type03Binding bindInput= new 調査資料Type03Binding(cell1,cell21,cell22, _land, xPath);
            TextElement = bindInput.TextElement;

            //template
            var cell3 = _line.CreateCell("Border:l,T,b,r", @"tx-align:CenterMiddle").Element;
            var btn = _line.CreateInputButton("▼", @"width:100%;font-size:9px;height:100%");
            btn.Click += SetTemplateText;

            cell3.AppendChild(btn);
            return No;

        }
    }

    /// <summary>
    /// Param1の入力欄と本文をバインドするクラスです。
    /// </summary>
    public class 調査資料Type01Binding : HtmlXmlTextNodeBindingByXPath
    {
        /// <summary>
        /// Input for Param1, placed beside the bound text.
        /// </summary>
        HtmlElement _inputA;
        /// <param name="cell1">Param1を作る場所</param>
        /// <param name="target">ターゲット</param>
        /// <param name="xPath">ターゲットのGetXmlAttributeHelperを行うkey</param>
        public 調査資料Type01Binding(HtmlElement cell1,HtmlElement cell2,ItemBase target,string xPath):base(cell2,target,xPath)
        {
            _inputA = cell1.Document.CreateElement("input");
            _inputA.SetAttribute("type", "text");
            _inputA.SetAttribute("classname", "textBox10");
            // The input is filled from Param1 only when the node exists, so a new row starts
            // empty.
            if (_element != null) {
                _inputA.SetAttribute("value", _element.GetAttributeHelper<string>("Param1", ""));
            }
            // Each property change of the input runs _inputA_Change, so edits are written as they
            // happen.
            _inputA.AttachEventHandler("onpropertychange", _inputA_Change);
            cell1.AppendChild(_inputA);

        }

        private void _inputA_Change(object sender, EventArgs e)
        {
            // The first edit creates the node at _xPath, so a row that is never edited adds
            // nothing to the data.
            if (_element == null)
            {
                _element = _target.CreateXmlNode(_xPath);
            }
            _element.SetAttributeHelper("Param1", _inputA.GetAttribute("Value"));
        }

        /// <summary>
        /// Gives the base binding's text input to the row builder.
        /// </summary>
        public HtmlElement TextElement { get => _input;  }
    }
    /// <summary>
    /// Param1・Param2の入力欄と本文をバインドするクラスです。
    /// </summary>
    public class 調査資料Type02Binding : HtmlXmlTextNodeBindingByXPath
    {
        HtmlElement _inputA;
        HtmlElement _inputB;
        /// <param name="cell1">Param1を作る場所</param>
        /// <param name="cell2">Param2を作る場所</param>
        /// <param name="target">ターゲット</param>
        /// <param name="xPath">ターゲットのGetXmlAttributeHelperを行うkey</param>
        public 調査資料Type02Binding(HtmlElement cell1, HtmlElement cell2, HtmlElement cell3, ItemBase target, string xPath) : base(cell3, target, xPath)
        {
            // Same pattern with two inputs: Param1 goes in cell1, Param2 in cell2, and the base
            // binding uses cell3.
            _inputA = cell1.Document.CreateElement("input");
            _inputA.SetAttribute("classname", "textBox10");
            if (_element != null) {
                _inputA.SetAttribute("value", _element.GetAttributeHelper<string>("Param1", ""));
            }
            _inputA.AttachEventHandler("onpropertychange", _inputA_Change);
            cell1.AppendChild(_inputA);
            _inputB = cell1.Document.CreateElement("input");
            _inputB.SetAttribute("classname", "textBox10");
            if (_element != null) {
                _inputB.SetAttribute("value", _element.GetAttributeHelper<string>("Param2", ""));
            }
            _inputB.AttachEventHandler("onpropertychange", _inputB_Change);
            cell2.AppendChild(_inputB);

        }

        private void _inputA_Change(object sender, EventArgs e)
        {
            // Either input may be the first one edited, so each handler creates the node if needed
            // before writing its own attribute.
            if (_element == null)
            {
                _element = _target.CreateXmlNode(_xPath);
            }
            _element.SetAttributeHelper("Param1", _inputA.GetAttribute("Value"));
        }
        private void _inputB_Change(object sender, EventArgs e)
        {
            if (_element == null)
            {
                _element = _target.CreateXmlNode(_xPath);
            }
            // Writes only Param2, which leaves Param1 as the other handler last set it.
            _element.SetAttributeHelper("Param2", _inputB.GetAttribute("Value"));
        }

        public HtmlElement TextElement { get => _input;  }
    }
    /// <summary>
    /// Param1・Param2の入力欄と本文をバインドするクラスです。
    /// </summary>
    public class 調査資料Type03Binding : HtmlXmlTextNodeBindingByXPath
    {
        HtmlElement _inputA;
        HtmlElement _inputB;
        /// <param name="cell1">Param1を作る場所</param>
        /// <param name="cell2">Param2を作る場所</param>
        /// <param name="target">ターゲット</param>
        /// <param name="xPath">ターゲットのGetXmlAttributeHelperを行うkey</param>
        public 調査資料Type03Binding(HtmlElement cell1, HtmlElement cell2, HtmlElement cell3, ItemBase target, string xPath) : base(cell3, target, xPath)
        {
            _inputA = cell1.Document.CreateElement("input");
            _inputA.SetAttribute("classname", "textBox10");
            _inputA.AttachEventHandler("onpropertychange", _inputA_Change);
            cell1.AppendChild(_inputA);
            _inputB = cell2.Document.CreateElement("input");
            _inputB.SetAttribute("classname", "textBox10");
            _inputB.AttachEventHandler("onpropertychange", _inputB_Change);
            cell2.AppendChild(_inputB);
            // Both inputs are filled together once they are in place, and only when the node
            // already exists.
            if (_element != null) {
                _inputA.SetAttribute("value", _element.GetAttributeHelper<string>("Param1", ""));
                _inputB.SetAttribute("value", _element.GetAttributeHelper<string>("Param2", ""));
            }

        }

        private void _inputA_Change(object sender, EventArgs e)
        {
            if (_element == null)
            {
                // The first edit to either input creates the node, just as in the other binding
                // classes.
                _element = _target.CreateXmlNode(_xPath);
            }
            _element.SetAttributeHelper("Param1", _inputA.GetAttribute("Value"));
        }
        private void _inputB_Change(object sender, EventArgs e)
        {
            if (_element == null)
            {
                _element = _target.CreateXmlNode(_xPath);
            }
            _element.SetAttributeHelper("Param2", _inputB.GetAttribute("Value"));
        }

        /// <summary>
        /// Gives the base binding's text input to the row builder.
        /// </summary>
        public HtmlElement TextElement { get => _input;  }
    }
}
