/*
 * Holds tbody sections of a table, looked up by element ID, and appends cells to whichever section
 * ActiveKey selects. The class is abstract, so it is used through subclasses. TBody collects rows
 * built by NewRow or AddRow and attaches them to its element only when AllRowSet is called.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
namespace SiteSurveyReportMaker.HtmlBinders
{
    public abstract class TableEelement
    {
        protected HtmlDocument _document;

        /// <summary>
        /// 要素が自動で削除される時のリスト
        /// </summary>
        protected List<object> _elementHandler;

        protected string _activeKey;
        protected Dictionary<string, TBody> _bodys = new Dictionary<string, TBody>();
        public TableEelement(List<object> elementHandler, HtmlDocument doc,params string[] IDs)
        {
            _document = doc;
            _elementHandler = elementHandler;
            foreach (var ID in IDs)
            {
                // Empty IDs are skipped, and a repeated ID makes Dictionary.Add throw.
                if(ID.Length > 0) _bodys.Add(ID, new TBody(_document.GetElementById(ID)));
            }
        }

        public TableEelement(HtmlDocument doc, params string[] IDs)
        {
            _document = doc;
            foreach (var ID in IDs)
            {
                if (ID.Length > 0) _bodys.Add(ID, new TBody(_document.GetElementById(ID)));
            }
        }
        /// <summary>
        /// ActiveKey must name one of the registered IDs before ActiveBody, AppendChild or
        /// CreateCell is used; otherwise the dictionary lookup throws.
        /// </summary>
        public string ActiveKey { get => _activeKey; set => _activeKey = value; }

        /// <summary>
        /// The new tbody is detached and is not added to _bodys, so it cannot become the active
        /// body.
        /// </summary>
        public TBody CreateTBody(string Key = "")
        {
            HtmlElement element = _document.CreateElement("tbody");
            if (Key.Length > 0) element.Id = Key;
            TBody tbody = new TBody(element); 
            return tbody;
        }

        public TBody ActiveBody { get => _bodys[_activeKey];}

        /// <summary>
        /// Builds a TD, initialises it from the parameters and appends it straight to the active
        /// body.
        /// </summary>
        public HtmlGlowableTableCell CreateCell(params object[] parameter)
        {
            HtmlGlowableTableCell tableCell= new HtmlGlowableTableCell(_document.CreateElement("TD"), _document);
            tableCell.InitElement(parameter);
            AppendChild(tableCell);
            return tableCell;
        }

        public void AppendChild(HtmlElementWrapper element)
        {
            _bodys[_activeKey].AppendChild(element);
        }

        public HtmlElement CreateSpan(string Text)
        {
            HtmlElement elm = _document.CreateElement("span");
            elm.InnerText = Text;
            return elm;
        }


        protected Tuple<string, string> V(string s1, string s2)
        {
            return new Tuple<string, string>(s1, s2);
        }

    }

    public class TBody
    {
        protected HtmlDocument _document;
        protected HtmlElement _body;
        /// <summary>
        /// Rows created or added here wait in rowList. They enter the tbody only when AllRowSet
        /// runs, in insertion order.
        /// </summary>
        protected List<HtmlElement> rowList = new List<HtmlElement>();
        public TBody(HtmlElement body)
        {
            _body = body;
            _document = _body.Document;
        }
        public void Clear()
        {
            // Setting InnerText to null empties the tbody. rowList is cleared as well, so old rows
            // are not appended again.
            _body.InnerText = null;
            rowList.Clear();
        }
        public void AppendChild(HtmlElementWrapper element)
        {
            _body.AppendChild(element.Element);
        }
        /// <summary>
        /// Only height styles survive; for example, ("height:20px", "color:red") gives the style
        /// "height:20px". The row is queued in rowList and returned wrapped.
        /// </summary>
        public TableRow NewRow(params string[] styles)
        {
            HtmlElement row = _document.CreateElement("tr");

            if (styles.Length > 0)
            {
                List<string> styleList = new List<string>();
                foreach (var style in styles)
                {
                    switch (style.Split(':')[0].ToLower())
                    {
                        case "height":
                            break;
                        default:
                            continue;
                    }
                    styleList.Add(style);
                }
                row.Style = string.Join(";", styleList.ToArray()).Replace(";;", ";");
            }
            rowList.Add(row);
            return new TableRow(row, _document);
        }

        public void AddRow(TableRow row)
        {
            rowList.Add(row.Element);
        }

        public void AllRowSet()
        {
            foreach(HtmlElement row in rowList)
            {
                _body.AppendChild(row);
            }
        }

        protected Tuple<string, string> V(string s1, string s2)
        {
            return new Tuple<string, string>(s1, s2);
        }
    }
}
