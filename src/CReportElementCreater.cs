/*
 * Builds report tables inside a WinForms HtmlDocument by creating tr and td elements and placing
 * them relative to existing elements. The base class holds the owner document and one current
 * element, and passes text, attributes, style and insertion through to that element.
 * ReportTableRow inserts its row after a given row, and ReportTableMultiRow collects rows in a
 * list. ReportTableCell places each td at the end of a row or after a previous cell, and SetStyle
 * turns short style codes into CSS and attributes. The usual order is to create a row first, then
 * its cells, each new cell going either into the row or after the previous cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace SiteSurveyReportMaker
{
    public class CReportElementCreater
    {
        /// <summary>
        /// Every element is created through this document, so rows and cells built from one another
        /// always belong to the same page.
        /// </summary>
        protected HtmlDocument _document = null;
        /// <summary>
        /// Stays null until a subclass constructor assigns it, so the forwarding members below
        /// throw NullReferenceException on an object whose element was never set.
        /// </summary>
        protected HtmlElement _thisElement = null;
        /// <summary>
        /// Takes only the document; each subclass then creates its own element and decides where it
        /// goes.
        /// </summary>
        public CReportElementCreater( HtmlDocument doc )
        {
            _document = doc;
        }
        public HtmlDocument OwnerDocument { get => _document; }
        public HtmlElement Element { get => _thisElement; }
        /// <summary>
        /// Places elm relative to the current element, for example AfterEnd to make it the next
        /// sibling or BeforeEnd to make it the last child.
        /// </summary>
        public void InsertAdjacentElement(HtmlElementInsertionOrientation insertionOrientation, HtmlElement elm )
        {
            _thisElement.InsertAdjacentElement(insertionOrientation,elm );
        }
        public string InnerText { get => _thisElement.InnerText; set => _thisElement.InnerText = value;  }
        public void SetAttribute(string attributeName, string value )
        {
            _thisElement.SetAttribute(attributeName, value);
        }
        public string Style { get => _thisElement.Style; set => _thisElement.Style = value; }
    }

    /// <summary>
    /// レポート作成用行
    /// </summary>
    public class ReportTableRow : CReportElementCreater
    {
        /// <summary>
        /// The new tr becomes the next sibling of beforeRow, so beforeRow must already be in the
        /// document, and its Document supplies the owner document.
        /// </summary>
        public ReportTableRow(HtmlElement beforeRow)
           : base(beforeRow.Document)
        {
            _thisElement = _document.CreateElement("tr");
            beforeRow.InsertAdjacentElement(HtmlElementInsertionOrientation.AfterEnd, _thisElement);
        }

        /// <summary>
        /// With no beforeCell the cell is appended as the last child of this row; with one it is
        /// inserted directly after that cell, which lets callers add cells in order.
        /// </summary>
        public ReportTableCell CreateCell(ReportTableCell beforeCell = null)
        {
            if( beforeCell != null ) return new ReportTableCell(beforeCell);
            else return new ReportTableCell(this);
        }
        
        /// <summary>
        /// Adds a fresh tr right after the current one and makes it the current element, so later
        /// CreateCell calls fill the new row. The previous row can then no longer be reached
        /// through this object.
        /// </summary>
        public void NewLine()
        {
            var e = _thisElement;
            _thisElement = _document.CreateElement("tr");
            e.InsertAdjacentElement(HtmlElementInsertionOrientation.AfterEnd, _thisElement);
        }
    }

    /// <summary>
    /// レポート作成用の行複数作成
    /// </summary>
    public class ReportTableMultiRow: CReportElementCreater
    {
        /// <summary>
        /// Every row this object creates is stored here in creation order. The constructor adds the
        /// first one, so the list is never empty.
        /// </summary>
        protected List<HtmlElement> rowList;
        public List<HtmlElement> RowList { get => rowList; }

        /// <summary>
        /// Index into rowList of the newest row. It starts at 0 for the row the constructor creates
        /// and goes up with each NewRow or NewRow2, so it stays equal to rowList.Count - 1; after
        /// two NewRow calls there are 3 rows and CurrentRow is 2.
        /// </summary>
        protected int CurrentRow = 0;

        protected List<object> _elementHandler = null;
        /// <summary>
        /// Takes the owner document from parentElement when one is given, otherwise from beforeRow.
        /// The first tr is only created and recorded here; this class never inserts rows into the
        /// page itself.
        /// </summary>
        public ReportTableMultiRow(List<object> elementHandler , HtmlElement beforeRow, HtmlElement parentElement = null)
          : base(parentElement != null ? parentElement.Document : beforeRow.Document)
        {
            rowList = new List<HtmlElement>();
            _thisElement = _document.CreateElement("tr");
            rowList.Add(_thisElement);
            _elementHandler = elementHandler;
        }

        /// <summary>
        /// 新しく行を作成する
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public HtmlBinders.HtmlGlowableTableRow NewRow( params object[] parameter)
        {
            _thisElement = _document.CreateElement("tr");
            HtmlBinders.HtmlGlowableTableRow newRow = new HtmlBinders.HtmlGlowableTableRow(_thisElement, _document);
            newRow.InitElement(parameter);
            rowList.Add(_thisElement);
            CurrentRow++;
            return newRow;
        }
        /// <summary>
        /// Creates and records a new row like NewRow, but without a wrapper. Of the given styles it
        /// keeps only the height entries.
        /// </summary>
        public void NewRow2( params string[] styles )
        {
            _thisElement = _document.CreateElement("tr");
            if( styles.Length > 0 )
            {
                List<string> styleCode = new List<string>();
                foreach ( var style in styles )
                {
                    string[] attribs = style.Split(new char[] { ':' });
                    // The key before the first colon is compared case-insensitively. Any key other
                    // than height skips to the next entry, so "height:20pt" is kept and
                    // "color:red" is dropped.
                    switch( attribs[0].ToLower() )
                    {
                        case "height":
                            break;
                        default:
                            continue;
                    }
                    styleCode.Add(style);
                }
                // The kept entries are joined with ";" and a doubled ";;" is reduced to one, so
                // entries that already end in ";" do not produce empty declarations. If styles
                // were given but none was a height, the row style is set to an empty string.
                _thisElement.Style = string.Join(";", styleCode.ToArray()).Replace(";;", ";");
            }
            rowList.Add(_thisElement);
            CurrentRow++;
        }
        /// <summary>
        /// Without beforeCell the cell is appended to the row at CurrentRow, which is the newest
        /// row. With beforeCell it goes right after that cell, in whatever row the cell is in.
        /// </summary>
        public ReportTableCell CreateCell(ReportTableCell beforeCell = null, params string[] styles)
        {
            if (beforeCell != null ) return new ReportTableCell(beforeCell, styles);
            else return new ReportTableCell(this, CurrentRow, styles);
        }
        /// <summary>
        /// Builds a name/value pair with the name "Style". ColSpan below builds the same kind of
        /// pair with the name "ColSpan".
        /// </summary>
        protected Tuple<string, string> AStyle(string _style)
        {
            return new Tuple<string, string>("Style", _style);
        }
        protected Tuple<string, string> ColSpan( string _style)
        {
            return new Tuple<string, string>("ColSpan", _style);
        }
        public HtmlElement CreateElement( string elementTag)
        {
            return _document.CreateElement(elementTag);
        }
        /// <summary>
        /// Returns a detached text input; the caller has to append it somewhere. Style is applied
        /// only when it is non-empty, so the default "" leaves the element's own style alone.
        /// </summary>
        public HtmlElement CreateInputText( string Value , string style="" )
        {
            HtmlElement input = _document.CreateElement("input");
            input.SetAttribute("type", "text");
            input.SetAttribute("value", Value);
            if (style.Length > 0) input.Style = style;
            return input;
        }
        /// <summary>
        /// Works the same way as CreateInputText but sets type to button; the element is also
        /// returned unattached.
        /// </summary>
        public HtmlElement CreateInputButton(string Value,string style="")
        {
            HtmlElement input = _document.CreateElement("input");
            input.SetAttribute("type", "button");
            input.SetAttribute("value", Value);
            if (style.Length > 0) input.Style = style;
            return input;

        }
         
        /// <summary>
        /// Returns the newest row, the same one CurrentRow points to. It cannot throw for an empty
        /// list, because the constructor always adds a row.
        /// </summary>
        public HtmlElement LastRow { get => rowList.Last(); }
    }

    /// <summary>
    /// レポート作成用セル
    /// </summary>
    public class ReportTableCell : CReportElementCreater
    {
        /// <summary>
        /// The td is created and styled before it is appended as the last child of parentRow's
        /// current tr. Style codes such as innertext therefore land on the cell before it is in the
        /// page.
        /// </summary>
        public ReportTableCell(ReportTableRow parentRow, params string[] styles)
            : base(parentRow.OwnerDocument)
        {
            _thisElement = _document.CreateElement("td");
            if (styles.Length > 0) SetStyle(styles);
            parentRow.InsertAdjacentElement(HtmlElementInsertionOrientation.BeforeEnd, _thisElement);
        }


        /// <summary>
        /// index selects the target row in RowList, so it must be between 0 and RowList.Count - 1;
        /// CreateCell passes CurrentRow.
        /// </summary>
        public ReportTableCell(ReportTableMultiRow parentRow, int index, params string[] styles)
            : base( parentRow.OwnerDocument )
        {
            _thisElement = _document.CreateElement("td");
            if (styles.Length > 0) SetStyle(styles);
            parentRow.RowList[index].InsertAdjacentElement(HtmlElementInsertionOrientation.BeforeEnd, _thisElement);
        }

        /// <summary>
        /// Inserts the new td as the next sibling of beforeCell, so consecutive calls build a row
        /// left to right.
        /// </summary>
        public ReportTableCell(ReportTableCell beforeCell, params string[] styles)
            : base(beforeCell.OwnerDocument)
        {
            _thisElement = _document.CreateElement("td");
            if (styles.Length > 0) SetStyle(styles);
            beforeCell.InsertAdjacentElement(HtmlElementInsertionOrientation.AfterEnd, _thisElement);
        }
        /// <summary>
        /// 連続したのテキストを書くときの改行は、\で置き換えてください。
        /// </summary>
        /// <param name="text"></param>
        public void SetMultiLineText( string text )
        {
            // Each backslash-separated piece becomes its own p element inside the cell, which puts
            // the pieces on separate lines; "A\\B" in C# source (text A\B) gives two paragraphs, A
            // and B. Text without a backslash gives a single p.
            string[] lines = text.Split(new char[] {'\\'});
            foreach( var line in lines)
            {
                HtmlElement p = _document.CreateElement("p");
                p.InnerText = line;
                p.Style = p.Style + ";margin 0";
                _thisElement.AppendChild(p);
            }
        }

        /// <summary>
        /// Write-only: appends the control's Body element as the last child of this cell, and each
        /// assignment adds another child.
        /// </summary>
        public HtmlBinders.HtmlInputCtrl ChildControl { set => _thisElement.AppendChild(value.Body); }
        /// <summary>
        /// テキストボックスを子要素とするサブ要素
        /// </summary>
        /// <param name="cell">親要素</param>
        /// <param name="target">バインド先のXmlノード</param>
        /// <param name="attribute">Xml属性名</param>
        /// <param name="style">追加Style</param>
        /// <returns></returns>
        public ReportDocument.HtmlXmlAttributeBindingTextBox CreateTextBoxBinder(HtmlElement cell, ReportDocument.ItemBase target, string attribute, string style = "")
        {
            ReportDocument.HtmlXmlAttributeBindingTextBox textBox = new ReportDocument.HtmlXmlAttributeBindingTextBox(cell, target, attribute, style);
            return textBox;
        }
        
        /// <summary>
        /// テキストボックスを子要素とするサブ要素　ステータスの途中更新は無効となる。
        /// </summary>
        /// <param name="eventHandlers">作成したバインダの登録先</param>
        /// <param name="target">バインド先のXmlノード</param>
        /// <param name="MemberName">Xml属性名</param>
        /// <param name="Style">追加Style</param>
        public void CreateTextBoxBinding(List<object> eventHandlers, SiteSurveyReportMaker.TargetObject.TargetXmlObject target, string MemberName, string Style = "")
        {
            ReportDocument.HtmlXmlAttributeBindingTextBox textBox = new ReportDocument.HtmlXmlAttributeBindingTextBox(Element, target.Element as ReportDocument.ItemBase, MemberName, Style);
            eventHandlers.Add(textBox);
        }
        /// <summary>
        /// テキストボックスを子要素とするサブ要素　ステータスの途中更新は無効となる。
        /// </summary>
        /// <param name="target">バインド先のXmlノード</param>
        /// <param name="MemberName">Xml属性名</param>
        /// <param name="Style">追加Style</param>
        /// <returns></returns>
        public HtmlElement ChangeInputBoxCell( SiteSurveyReportMaker.TargetObject.TargetXmlObject target , string MemberName, string Style = "")
        {
            HtmlElement input = _document.CreateElement("input");
            input.SetAttribute("classname", "textBox10");
            input.SetAttribute("value", target.Element.GetAttributeHelper<string>(MemberName, ""));
            if (Style.Length > 0) input.Style = Style;
            Element.AppendChild(input);
            return input;
        }

        /// <summary>
        /// Each entry has the form key:value, and only the piece after the first colon is used as
        /// the value, so a value cannot itself contain a colon. Keys are case-insensitive and
        /// unknown keys are ignored.
        /// </summary>
        private void SetStyle(string[] styles)
        {
            List<string> cellStyles = new List<string>();
            foreach (string style in styles)
            {
                string[] style_array = style.Split(new char[] { ':' });
                switch (style_array[0].ToLower())
                {
                    case "border":
                        if (style_array.Length != 2) break;
                        // The value is a comma-separated list of side codes, which are
                        // case-sensitive. Lowercase gives a 0.5pt line and uppercase a 1.0pt line;
                        // "a" adds all four sides at 0.5pt. For example "border:l,T" gives a thin
                        // left line and a thick top line.
                        string[] sides = style_array[1].Split(new char[] { ',' });
                        foreach (var side in sides)
                        {
                            switch (side)
                            {
                                case "a":
                                    cellStyles.Add("border-left:0.5pt solid black;");
                                    cellStyles.Add("border-top:0.5pt solid black;");
                                    cellStyles.Add("border-right:0.5pt solid black;");
                                    cellStyles.Add("border-bottom:0.5pt solid black;");
                                    break;
                                case "A":
                                    break;
                                case "t":
                                    cellStyles.Add("border-top:0.5pt solid black;");
                                    break;
                                case "T":
                                    cellStyles.Add("border-top:1.0pt solid black;");
                                    break;
                                case "l":
                                    cellStyles.Add("border-left:0.5pt solid black;");
                                    break;
                                case "L":
                                    cellStyles.Add("border-left:1.0pt solid black;");
                                    break;
                                case "r":
                                    cellStyles.Add("border-right:0.5pt solid black;");
                                    break;
                                case "R":
                                    cellStyles.Add("border-right:1.0pt solid black;");
                                    break;
                                case "b":
                                    cellStyles.Add("border-bottom:0.5pt solid black;");
                                    break;
                                case "B":
                                    cellStyles.Add("border-bottom:1.0pt solid black;");
                                    break;
                            }
                        }
                        break;
                    // colspan, rowspan, classname, innertext and innerhtml go straight to the
                    // element's attributes or content and add nothing to the CSS list.
                    case "colspan":
                        if( style_array.Length != 0 ) _thisElement.SetAttribute("ColSpan", style_array[1]);
                        break;
                    case "rowspan":
                        if (style_array.Length != 0) _thisElement.SetAttribute("RowSpan", style_array[1]);
                        break;
                    case "bk2":
                        cellStyles.Add("background:#BFBFBF;");
                        cellStyles.Add("font-size:10.0pt;");
                        break;
                    case "bk2checkbox":
                        cellStyles.Add("background:#BFBFBF;");
                        cellStyles.Add("font-size:12.0pt;");
                        break;
                    case "cell9":
                        cellStyles.Add("font-size:9.0pt;");
                        break;
                    case "classname":
                        _thisElement.SetAttribute("className", style_array[1]);
                        break;
                    case "cellcheckbox":
                        cellStyles.Add("font-size:12.0pt;");
                        break;
                    // Combines horizontal and vertical alignment in one code, such as
                    // "tx-align:centermiddle". Names not listed add nothing.
                    case "tx-align":
                        switch (style_array[1].ToLower())
                        {
                            case "leftmiddle":
                                cellStyles.Add("text-align:left;");
                                cellStyles.Add("vertical-align:middle;");
                                break;
                            case "centermiddle":
                                cellStyles.Add("text-align:center;");
                                cellStyles.Add("vertical-align:middle;");
                                break;
                            case "rightmiddle":
                                cellStyles.Add("text-align:right;");
                                cellStyles.Add("vertical-align:middle;");
                                break;
                            case "lefttop":
                                cellStyles.Add("text-align:left;");
                                cellStyles.Add("vertical-align:top;");
                                break;
                            case "centertop":
                                cellStyles.Add("text-align:center;");
                                cellStyles.Add("vertical-align:top;");
                                break;
                        }
                        break;
                    case "innertext":
                        if( style_array.Length != 0 ) _thisElement.InnerText = style_array[1];
                        break;
                    case "innerhtml":
                        if( style_array.Length != 0 ) _thisElement.InnerHtml = style_array[1];
                        break;
                    // These keys are copied through unchanged as whole entries. Because the list
                    // is joined with no separator, such an entry needs a trailing ";" or it will
                    // run into the next declaration.
                    case "margine":
                    case "display":
                    case "background":
                    case "font-size":
                    case "text-align":
                        cellStyles.Add(style);
                        break;
                    default:
                        break;
                }
            }

            // Assigning Style here replaces the element's whole style with the collected
            // declarations. A cell given only attribute codes, such as colspan, ends up with an
            // empty style.
            _thisElement.Style = string.Join("", cellStyles.ToArray());
        }
    }

    /// <summary>
    /// Has no members; the protected constructor means it can only be created through a subclass.
    /// </summary>
    public abstract class ElementEventHandler
    {
        protected ElementEventHandler()
        {

        }
    }




}
