/*
 * Configures a table cell wrapper from short style directives, turning them into inline CSS,
 * attributes or text on the cell element. It also helps fill the cell with paragraphs or a text
 * input. Directives arrive either as (key, value) pairs or as "key:value" strings. Both paths
 * collect CSS fragments in the inherited _styles list and join them with ";" into the element's
 * style once. NewCell behaves the same but creates a fresh td from the parent's document.
 */
using System;
using System.Windows.Forms;

namespace SiteSurveyReportMaker.HtmlBinders
{
    public class TableCell : HtmlElementWrapper
    {
        public TableCell(HtmlElement cell, HtmlDocument doc, params (string,string)[] attributes) : base(cell, doc)
        {
            // _styles is cleared first so that only this constructor's directives end up in the
            // style. With no CSS directive, the existing style is left untouched.
            _styles.Clear();
            foreach (var attribute in attributes)
            {
                SetStyle(attribute);
            }
            if (_styles.Count > 0)
            {
                _body.Style = string.Join(";", _styles.ToArray());
            }
        }
        public TableCell(HtmlElement cell, HtmlDocument doc, params string[] attributes) : base(cell, doc)
        {
            _styles.Clear();
            foreach (var attribute in attributes)
            {
                if(attribute != "")
                {
                    // Splits on every colon, and only results with exactly two parts reach
                    // SetStyle, so a value that itself contains a colon is dropped.
                    var attr = attribute.Split(':');
                    switch (attr[0].ToLower())
                    {
                        // bk2 and bk2checkbox are preset grey backgrounds with 10pt and 12pt text.
                        case "bk2":
                            _styles.Add("background:#BFBFBF");
                            _styles.Add("font-size:10.0pt");
                            break;
                        case "bk2checkbox":
                            _styles.Add("background:#BFBFBF;");
                            _styles.Add("font-size:12.0pt;");
                            break;
                        default:
                            if (attr.Length == 2) SetStyle((attr[0], attr[1]));
                            break;
                    }
                }
            }
            if (_styles.Count > 0)
            {
                _body.Style = string.Join(";", _styles.ToArray());
            }
        }

        /// <summary>
        /// Keys are matched case-insensitively, and unknown keys are ignored. border takes a comma
        /// list of sides; for example, "r,b" adds right and bottom 0.5pt black lines. classname,
        /// colspan and rowspan become element attributes, and innertext sets the text.
        /// </summary>
        protected void SetStyle((string, string) attribute)
        {
            switch (attribute.Item1.ToLower())
            {
                case "border":
                    foreach (var direct in attribute.Item2.Split(','))
                    {
                        switch (direct)
                        {
                            case "r":
                                _styles.Add("border-right: 0.5pt solid black;");
                                break;
                            case "b":
                                _styles.Add("border-bottom: 0.5pt solid black;");
                                break;
                            case "t":
                                _styles.Add("border-top: 0.5pt solid black;");
                                break;
                            case "l":
                                _styles.Add("border-left: 0.5pt solid black;");
                                break;
                        }
                    }
                    break;
                case "font-size":
                case "background":
                    _styles.Add(attribute.Item1 + ":" + attribute.Item2);
                    break;
                case "classname":
                case "colspan":
                case "rowspan":
                    _body.SetAttribute(attribute.Item1, attribute.Item2);
                    break;
                case "innertext":
                    _body.InnerText = attribute.Item2;
                    break;
                case "tx-align":
                    // Matches by substring, so one value can set both axes. For example, "center
                    // top" gives text-align center and vertical-align top.
                    if (attribute.Item2.ToLower().IndexOf("left") > -1) _styles.Add("text-align: left");
                    if (attribute.Item2.ToLower().IndexOf("center") > -1) _styles.Add("text-align: center");
                    if (attribute.Item2.ToLower().IndexOf("right") > -1) _styles.Add("text-align: right");
                    if (attribute.Item2.ToLower().IndexOf("top") > -1) _styles.Add("vertical-align: top");
                    if (attribute.Item2.ToLower().IndexOf("middle") > -1) _styles.Add("vertical-align: middle");
                    if (attribute.Item2.ToLower().IndexOf("bottom") > -1) _styles.Add("vertical-align: bottom");
                    break;
            }
        }
        public void SetMultiLineText(string text)
        {
            // Each backslash-separated part becomes its own paragraph appended after the existing
            // content; for example, "a\b" yields two p elements.
            foreach (var t in text.Split('\\'))
            {
                HtmlElement p = _body.Document.CreateElement("p");
                p.InnerText = t;
                p.Style = p.Style + ";margin 0";
                _body.AppendChild(p);
            }
        }
        /// <summary>
        /// Appends a text input to the cell and returns it wrapped for change events; an empty
        /// style leaves the input's style unset.
        /// </summary>
        public InputTextElement CreateTextElement(string style)
        {
            HtmlElement element = _body.Document.CreateElement("input");
            element.SetAttribute("type", "text");
            if(style.Length > 0) element.Style = style;
            _body.AppendChild(element);
            return new InputTextElement(element);
        }
    }
    public class NewCell : TableCell
    {
        /// <summary>
        /// The parent element is used only for its document; the new td is not appended to it here.
        /// </summary>
        public NewCell(HtmlElement parent, params (string,string)[] attributes) : base(parent.Document.CreateElement("td"), parent.Document, attributes)
        {
        }
        public NewCell(HtmlElement parent, params string[] attributes) : base(parent.Document.CreateElement("td"), parent.Document, attributes)
        {
        }

    }
}
