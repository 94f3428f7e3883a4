/*
 * Wraps an XML element so that edits are recorded as undo-history objects on its owning document,
 * and bound views hear about them through PropertyChanged. GetAttributeHelper turns an attribute
 * string into a requested type, with fallbacks per type. TextValue and the GetTextElement
 * overloads read text from this element or its children. TextValue's setter, SetInnerText,
 * AppendElement, RemoveElement, RemoveAttributeHelper and SetAttributeHelper build XmlHistory
 * objects and pass them to Owner.SetUndoHistory. SetAttributeHelperNotNotify changes attributes
 * directly, without history or notification, while SetTextElement edits child elements directly
 * and then calls Owner.SetXmlHistory. Owner is the owning document seen as XmlDocumentEX, and only
 * SetAttributeHelper checks it for null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.ComponentModel;
using MinoLia.Windows;

namespace MinoLia.XmlExtension
{
    public abstract class XmlElementEX : XmlElement, INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// A non-null target is used as the event sender, which lets a caller raise the change on
        /// behalf of another object; otherwise this element is the sender.
        /// </summary>
        public void OnPropertyChanged(object target, string propertyName)
        {
            if (target != null)
            {
                if (PropertyChanged != null) PropertyChanged(target, new PropertyChangedEventArgs(propertyName));
            }
            else if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public XmlElementEX(string prefix, string localName, string namespaceURI, XmlDocument doc)
            : base(prefix, localName, namespaceURI, doc)
        {
        }

        /// <summary>
        /// Builds a backslash-separated path of local names by recursing up through XmlElementEX
        /// parents, e.g. root Project with child Item gives "Project\Item"; it stops at the first
        /// parent that is not an XmlElementEX, such as the document.
        /// </summary>
        public virtual string GetPath()
        {
            if (this.ParentNode is XmlElementEX elemtEX)
            {
                return elemtEX.GetPath() + "\\" + this.LocalName;
            }
            else return this.LocalName;
        }

        public string TextValue
        {
            get
            {
                // Only a leading text node counts: "abc<b/>" yields "abc", while content that
                // starts with an element or a CDATA section (not an XmlText) yields "".
                if (this.HasChildNodes)
                {
                    var text = FirstChild as XmlText;
                    if (text != null)
                        return text.Value;
                }
                return "";
            }
            set
            {
                // The history object reports through IsChanged whether the text differs; only then
                // are listeners notified, under the qualified Name, and the change recorded.
                var innerText = new XmlHistorySetInnerText(this, value);
                if (innerText.IsChanged)
                {
                    OnPropertyChanged(this, this.Name);
                    Owner.SetUndoHistory(innerText);
                }

            }
        }

        /// <summary>
        /// 获取属性值并类型转换
        /// </summary>
        /// <typeparam name="T">转换后的类型</typeparam>
        /// <param name="Name">属性名</param>
        /// <param name="NullValue">默认值</param>
        /// <returns>转换后的属性值</returns>
        public T GetAttributeHelper<T>(string Name, T NullValue)
        {
            // Casting to object makes this call bind to the object overload below instead of
            // calling itself.
            return GetAttributeHelper<T>(Name, (object)NullValue);
        }

        public T GetAttributeHelper<T>(string Name, object NullValue = null)
        {
            Guid Result1;
            if (Attributes[Name] != null)
            {
                // Any generic T, meant here for nullable types, is handled by its first type
                // argument: DateTime? parses the text, Guid? gives null for invalid text, and any
                // other generic type gives default. Parse errors are shown through
                // MsgBox.DebugShow and then default is returned.
                if (typeof(T).IsGenericType)
                {
                    try
                    {
                        switch (typeof(T).GenericTypeArguments[0].FullName)
                        {
                            case "System.DateTime":
                                return (T)((object)DateTime.Parse(Attributes[Name].Value));
                            case "System.Guid":
                                if (Guid.TryParse(Attributes[Name].Value, out Result1))
                                    return (T)((object)Guid.Parse(Attributes[Name].Value));
                                else
                                    return default(T);
                            default:
                                return default(T);
                        }
                    }
                    catch (Exception ex)
                    {
                        MsgBox.DebugShow(ex, "");
                        return default(T);
                    }
                }
                // An empty attribute yields NullValue, or default when that is null; otherwise
                // Enum.Parse matches names case-insensitively and throws on unknown text, since it
                // is outside any catch.
                if (typeof(T).IsEnum)
                {
                    if (Attributes[Name].Value.Length == 0)
                    {
                        return NullValue == null ? default(T) : (T)NullValue;
                    }
                    return (T)Enum.Parse(typeof(T), Attributes[Name].Value, true);
                }
                // Guid, DateTime and Decimal use Parse and throw on bad text, with the date and
                // number parsers using the current culture. Double, Boolean, Single, Int32 and
                // Int64 use TryParse, whose failure leaves 0 or false: an attribute "abc" or ""
                // read as int gives 0, not NullValue. Color.FromName does not throw on an unknown
                // name.
                switch (typeof(T).FullName)
                {
                    case "System.Guid":
                        return (T)((object)Guid.Parse(Attributes[Name].Value));
                    case "System.DateTime":
                        return (T)((object)DateTime.Parse(Attributes[Name].Value));
                    case "System.Decimal":
                        return (T)((object)decimal.Parse(Attributes[Name].Value));
                    case "System.String":
                        return (T)((object)Attributes[Name].Value);
                    case "System.Double":
                        double dounble;
                        double.TryParse(Attributes[Name].Value, out dounble);
                        return (T)((object)dounble);
                    case "System.Float":
                        return (T)((object)Attributes[Name].Value);
                    case "System.Boolean":
                        bool boolean;
                        bool.TryParse(Attributes[Name].Value, out boolean);
                        return (T)((object)boolean);
                    case "System.Single":
                        Single Single;
                        Single.TryParse(Attributes[Name].Value, out Single);
                        return (T)((object)Single);
                    case "System.Int32":
                        int Int32;
                        int.TryParse(Attributes[Name].Value, out Int32);
                        return (T)((object)Int32);
                    case "System.Int64":
                        long Int64;
                        long.TryParse(Attributes[Name].Value, out Int64);
                        return (T)((object)Int64);
                    case "System.Drawing.Color":
                        return (T)((object)Color.FromName(Attributes[Name].Value));
                    default:
                        return default(T);
                }
            }
            // Reached only when the attribute is absent. Numeric types parse NullValue.ToString(),
            // so the fallback may be given as another type: NullValue "5" read as int gives 5, and
            // null gives 0. Strings get NullValue's text or "". Any other T casts NullValue
            // directly, which throws if its type does not match T.
            switch (typeof(T).FullName)
            {
                case "System.Int32":
                    NullValue = NullValue ?? 0;
                    return (T)((object)int.Parse(NullValue.ToString()));
                case "System.Int64":
                    NullValue = NullValue ?? 0;
                    return (T)((object)System.Int64.Parse(NullValue.ToString()));
                case "System.Single":
                    NullValue = NullValue ?? 0;
                    return (T)((object)System.Single.Parse(NullValue.ToString()));
                case "System.Decimal":
                    NullValue = NullValue ?? 0;
                    return (T)((object)decimal.Parse(NullValue.ToString()));
                case "System.Double":
                    NullValue = NullValue ?? 0;
                    return (T)((object)double.Parse(NullValue.ToString()));
                case "System.String":
                    NullValue = NullValue ?? "";
                    return (T)((object)NullValue.ToString());
                default:
                    return NullValue == null ? default(T) : (T)NullValue;
            }
        }

        /// <summary>
        /// Null whenever the owning document is not an XmlDocumentEX, and every history-recording
        /// member here goes through it.
        /// </summary>
        public XmlDocumentEX Owner
        {
            get
            {
                return this.OwnerDocument as XmlDocumentEX;
            }
        }

        /// <summary>
        /// Unlike the TextValue setter, this records the history and notifies under LocalName every
        /// time, without checking whether the text changed.
        /// </summary>
        public void SetInnerText(string Text)
        {
            Owner.SetUndoHistory(new XmlHistorySetInnerText(this, Text));
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(this.LocalName));
        }

        /// <summary>
        /// The history object is created before the child is attached, so it sees the tree as it
        /// was before the append.
        /// </summary>
        public void AppendElement(XmlElement child)
        {
            Owner.SetUndoHistory(new XmlHistoryAppendElement(this, child));
            this.AppendChild(child);
        }

        public void RemoveElement(XmlElement child)
        {
            Owner.SetUndoHistory(new XmlHistoryRemoveElement(this, child));
            this.RemoveChild(child);
        }

        public void RemoveAttributeHelper(string Name)
        {
            // Only builds and records the history object; this method makes no direct attribute
            // change of its own.
            Owner.SetUndoHistory(new XmlHIstoryRemoveAttribute(this, Name));
        }

            /// <summary>
        /// 设/增/删属性值
        /// </summary>
        /// <param name="AttributeName">属性名</param>
        /// <param name="value">属性值</param>
        /// <remarks>通过OwnerDocument属性获得XML文档对象</remarks>
        public virtual void SetAttributeHelper(string AttributeName, object value, params string[] alias)
        {
            // Stays null when nothing needs to change; only a built history object leads to
            // recording and notification below.
            object history = null;

            // A null value on an existing attribute is recorded as setting it to "", not as
            // removing it; a null value on a missing attribute does nothing.
            if (value == null)
            {
                if (this.Attributes[AttributeName] != null)
                {
                    history = new XmlHistorySetAttribute(this, AttributeName, "");
                }
            }
            else
            {
                //检查元素是否包含要设置的属性
                XmlAttribute elementAttribute = this.Attributes.GetNamedItem(AttributeName) as XmlAttribute;

                // A missing attribute is created only for a value whose text is non-empty, so
                // setting "" on a missing attribute does nothing.
                if (elementAttribute == null)
                {
                    //元素中不她要设置的属性，新增加属性
                    if (value != null && value.ToString() != "")
                    {
                        try
                        {
                            history = new XmlHistorySetAttribute(this, AttributeName, value.ToString());
                        }
                        catch (Exception ex)
                        {
                            // If building the history throws, the error is shown, history stays
                            // null, and no change is recorded or announced.
                            MsgBox.Show(ex, "");
                        }
                    }
                }
                else
                {
                    //元素中她要设置的属性，修改属性值
                    if (value != null && value.ToString() != "" && elementAttribute.Value != value.ToString())
                        history = new XmlHistorySetAttribute(this, AttributeName, value.ToString());
                    else
                        if (value.ToString() == "")
                    {
                        //元素中她要设置的属性，清空属性值
                        if (this.HasAttribute(AttributeName))
                            history = new XmlHistorySetAttribute(this, AttributeName, value.ToString());
                    }
                }
            }

            // Setting the value an attribute already has builds no history, e.g. "5" over "5", so
            // nothing is recorded and listeners are not notified.
            var innerHis = history as XmlHistory;
            if (innerHis != null)
            {
                // This is the one history path that tolerates a missing Owner; listeners are still
                // notified in that case.
                if (Owner != null)
                {
                    Owner.SetUndoHistory(innerHis);
                }
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(AttributeName));

                // Each alias names another property that depends on this attribute and gets its
                // own PropertyChanged event, so bindings to it refresh as well.
                foreach (var targetNode in alias)
                {
                    if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(targetNode));
                }
            }
        }

        /// <summary>
        /// Uses the same branching as SetAttributeHelper but changes attributes directly: null or
        /// "" on an existing attribute removes it, and an unchanged value is left alone.
        /// </summary>
        public virtual void SetAttributeHelperNotNotify(string AttributeName, object value, params string[] alias)
        {
            if (value == null)
            {
                    if (this.Attributes[AttributeName] != null)
                {
                    this.Attributes.RemoveNamedItem(AttributeName);
                }
            }
            else
            {
                //检查元素是否包含要设置的属性
                XmlAttribute elementAttribute = this.Attributes.GetNamedItem(AttributeName) as XmlAttribute;

                if (elementAttribute == null)
                {
                    //元素中不她要设置的属性，新增加属性
                    if (value != null && value.ToString() != "")
                    {
                        try
                        {
                            XmlAttribute attr = OwnerDocument.CreateAttribute(AttributeName);
                            attr.Value = value.ToString();
                            this.Attributes.Append(attr);
                        }
                        catch (Exception ex)
                        {
                            MsgBox.Show(ex, "");
                        }
                    }
                }
                else
                {
                    //元素中她要设置的属性，修改属性值
                    if (value != null && value.ToString() != "" && elementAttribute.Value != value.ToString())
                        SetAttribute(AttributeName, value.ToString());
                    else
                        if (value.ToString() == "")
                    {
                        //元素中她要设置的属性，清空属性值
                        if (this.HasAttribute(AttributeName))
                            this.Attributes.Remove(elementAttribute);
                    }
                }
            }
        }

        /// <summary>
        /// 返回元素中指定节点的内容
        /// </summary>
        /// <param name="NodeName">节点名</param>
        /// <param name="NullValue">未找到的缺省值</param>
        /// <returns>指定节点的内容</returns>
        public string GetTextElement(string NodeName, string NullValue = "")
        {
            // NodeName is an XPath evaluated relative to this element; the first match's InnerText
            // joins all of its descendant text, and "" is returned when nothing matches.
            XmlNodeList xnl = this.SelectNodes(NodeName);
            if (xnl.Count == 0)
            {
                return "";
            }
            else
            {
                return xnl[0].InnerText;
            }
        }

        /// <summary>
        /// 返回元素的节点中某个节点的某个属性的值
        /// </summary>
        /// <param name="NodeName">节点名</param>
        /// <param name="AttributeName">属性名</param>
        /// <param name="AttributeValue">属性值</param>
        /// <param name="NullValue">找不到的值</param>
        /// <returns>找到的值或缺省值</returns>
        public string GetTextElement(string NodeName, string AttributeName, string AttributeValue, string NullValue = "")
        {
            // Requires exactly one child whose attribute equals the value; zero matches or several
            // matches both give "".
            XmlNodeList xnl = this.SelectNodes(NodeName + "[@" + AttributeName + "=" + ToXPathLiteral(AttributeValue) + "]");
            if (xnl.Count == 1)
            {
                return xnl[0].InnerText;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// 设置元素中指定节点中的某个属性的值
        /// </summary>
        /// <param name="NodeName">节点名</param>
        /// <param name="AttributeName">属性名</param>
        /// <param name="AttributeValue">属性值</param>
        /// <param name="value">要设置的新值</param>
        public void SetTextElement(string NodeName, string AttributeName, string AttributeValue, string value)
        {
            // Creates a child carrying the attribute when none matches; otherwise only the first
            // match is updated, and only when its text differs. Owner.SetXmlHistory is called only
            // when something was actually changed.
            XmlNodeList xnl = this.SelectNodes(NodeName + "[@" + AttributeName + "=" + ToXPathLiteral(AttributeValue) + "]");
            if (xnl.Count == 0)
            {
                XmlElement xe = Owner.CreateElement(NodeName);
                xe.SetAttribute(AttributeName, AttributeValue);
                // Assigning InnerText replaces all of the node's existing children with a single
                // text node.
                xe.InnerText = value;
                this.AppendChild(xe);
                Owner.SetXmlHistory(123);
            }
            else
            {
                if (xnl[0].InnerText != value)
                {
                    xnl[0].InnerText = value;
                    Owner.SetXmlHistory(123);
                }
            }
        }

        public void SetTextElement(string NodeName, string value)
        {
            XmlNodeList xnl = this.SelectNodes(NodeName);
            if (xnl.Count == 0)
            {
                XmlElement xe = Owner.CreateElement(NodeName);
                xe.InnerText = value;
                this.AppendChild(xe);
                Owner.SetXmlHistory(123);
            }
            else
            {
                if (xnl[0].InnerText != value)
                {
                    xnl[0].InnerText = value;
                    Owner.SetXmlHistory(123);
                }
            }
        }

        /// <summary>
        /// XPath 1.0 string literals cannot escape quotes, so a value goes in single quotes, or in
        /// double quotes if it contains a single quote. A value with both kinds is split into a
        /// concat() call: a'b"c becomes concat('a', "'", 'b"c').
        /// </summary>
        private static string ToXPathLiteral(string text)
        {
            text = text ?? "";
            if (!text.Contains("'"))
                return "'" + text + "'";
            if (!text.Contains("\""))
                return "\"" + text + "\"";
            return "concat('" + text.Replace("'", "', \"'\", '") + "')";
        }
    }
}
