/*
 * Two-way bindings between HtmlElement controls in a hosted page (select box, text input,
 * checkbox, radio group, text box tied by XPath) and values stored in XML nodes. Each binding
 * listens for changes on its HTML control and writes the control's value into the target through
 * SetAttributeHelper. It also subscribes to the target's PropertyChanged event and pushes the
 * stored value back into the control. Without some guard, each write would loop back to the
 * control that made it. The combo box compares against a cached _default value, the text box sets
 * a flag during its own write, and the radio group uses both.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using SiteSurveyReportMaker.ReportDocument;
using SiteSurveyReportMaker.TargetObject;

namespace SiteSurveyReportMaker.ReportDocument
{
    public abstract class HtmlXmlAttributeBinding
    {
        /// <summary>
        /// The node whose attribute is bound, and the attribute name, fixed at construction.
        /// </summary>
        protected ItemBase _target;
        protected string _attribute;
        /// <summary>
        /// Last value this binding knows both sides agree on. It starts empty, and subclasses fill
        /// it from the target.
        /// </summary>
        protected string _default = "";

        public HtmlXmlAttributeBinding(ItemBase target, string attribute)
        {
            _target = target;
            _attribute = attribute;
        }
        /// <summary>
        /// True only when there is a target and its XML node actually carries the attribute,
        /// because the XmlAttributeCollection indexer returns null for a missing name.
        /// </summary>
        public bool HasElement
        {
            get { return _target != null && _target.Attributes[_attribute] != null; }
        }
    }
    public class HtmlXmlAttributeBindingComboBox : HtmlXmlAttributeBinding
    {
        HtmlElement _input = null;
        /// <summary>
        /// Each entry in Items is either "value" or "value:color". For example, "A:red" becomes an
        /// option with value and text A, styled color:red. A value is cut at its first colon.
        /// </summary>
        public HtmlXmlAttributeBindingComboBox(ItemBase target, String attribute, HtmlElement input,params String[] Items)
            : base(target, attribute)
        {
            _input = input;
            foreach (string item in Items)
            {
                string[] ar = item.Split(':');
                HtmlElement option = _input.Document.CreateElement("option");
                option.SetAttribute("value", ar[0]);
                option.SetAttribute("size", "6");
                option.InnerText = ar[0];
                if (ar.Length > 1)
                {
                    option.Style = "color:" + ar[1];
                }
                _input.AppendChild(option);
            }
            // The stored value is preselected only when the attribute exists. Otherwise _default
            // stays empty and no option is marked.
            if (HasElement)
            {
                _default = _target.GetAttributeHelper<string>(_attribute, "");
                foreach (HtmlElement option in _input.Children)
                {
                    if (option.GetAttribute("value") == _default)
                    {
                        option.SetAttribute("Selected", "true");
                    }
                }
            }
            // onpropertychange fires for many property changes on the select. The _default
            // comparison in the handler lets only a real change of Value reach the target.
            _input.AttachEventHandler("onpropertychange", _inputPropertyChange);
            _target.PropertyChanged += new PropertyChangedEventHandler(_target_PropertyChanged);
        }
        void _inputPropertyChange(object sender, EventArgs e)
        {
            // Skipping equal values stops the write from raising PropertyChanged, which would send
            // the same value back to the select.
            if (_default != _input.GetAttribute("Value"))
            {
                _default = _input.GetAttribute("Value");
                _target.SetAttributeHelper(_attribute, _input.GetAttribute("Value"));
            }
        }
        void _input_Click(object sender, HtmlElementEventArgs e)
        {
            if (_default != _input.GetAttribute("Value"))
            {
                _default = _input.GetAttribute("Value");
                _target.SetAttributeHelper(_attribute, _input.GetAttribute("Value"));
            }
           
        }

        /// <summary>
        /// Reacts only to this binding's attribute, and only when the stored value differs from the
        /// cache. A value with no matching option updates _default but marks nothing.
        /// </summary>
        void _target_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == _attribute)
            {
                if (_target.GetAttributeHelper<String>(_attribute, "") != _default)
                {
                    _default = _target.GetAttributeHelper<String>(_attribute, "");
                    foreach (HtmlElement option in _input.Children)
                    {
                        if (option.GetAttribute("value") == _default)
                        {
                            option.SetAttribute("Selected", "true");
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Binds a text HtmlElement to a named attribute of a TargetXmlObject. Each key release writes
    /// the box's value into target.Element. A PropertyChanged for that name copies
    /// target.GetAttribute back into the box.
    /// </summary>
    public class TextElementEventHandler
    {
        protected HtmlElement _textBox;
        protected TargetXmlObject _target;
        protected string _memberName;
        public TextElementEventHandler(HtmlElement textBox, TargetXmlObject target, string MemberName)
        {
            _textBox = textBox;
            _target = target;
            _memberName = MemberName;
            // KeyUp fires for every released key, including keys that do not change the text, so
            // the same value may be written repeatedly.
            _textBox.KeyUp += new HtmlElementEventHandler(_textBox_KeyUp);
            _target.PropertyChanged += new PropertyChangedEventHandler(_target_PropertyChanged);
        }
        void _textBox_KeyUp(object sender, HtmlElementEventArgs e)
        {
            _target.Element.SetAttributeHelper(_memberName, _textBox.GetAttribute("Value"));
        }

        void _target_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == _memberName)
            {
                _textBox.SetAttribute("value", _target.GetAttribute(_memberName));
            }
        }
    }
    /// <summary>
    /// Creates its own text input inside the given cell, fills it from the attribute (empty when
    /// missing), and keeps the two in sync in both directions.
    /// </summary>
    public class HtmlXmlAttributeBindingTextBox : HtmlXmlAttributeBinding
    {
        HtmlElement inputText;
        /// <summary>
        /// True while the input's own change is being written, so the PropertyChanged raised by
        /// that write does not set the same value back into the input being typed in.
        /// </summary>
        bool editting = false;
        public HtmlXmlAttributeBindingTextBox(HtmlElement cell, ItemBase target, string attribute,string style="")
            : base(target, attribute)
        {
            inputText = cell.Document.CreateElement("input");
            inputText.SetAttribute("type", "text");
            inputText.SetAttribute("classname","textBox10");
            inputText.SetAttribute("value", target.GetAttributeHelper<string>(_attribute, ""));
            inputText.Style = style;
            inputText.AttachEventHandler("onpropertychange", _inputEvent);
            cell.AppendChild(inputText);
            _target.PropertyChanged += new PropertyChangedEventHandler(_target_PropertyChanged);
        }
        void _inputEvent(object sender, EventArgs args)
        {
            editting = true;
            _target.SetAttributeHelper(_attribute, inputText.GetAttribute("value"));
            editting = false;
        }
        void _target_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!editting && e.PropertyName == _attribute)
            {
                try
                {
                    // Any exception while updating the input is ignored, and the input keeps its
                    // old value.
                    inputText.SetAttribute("value", _target.GetAttributeHelper<string>(_attribute, ""));
                }
                catch { }
            }
        }
    }
    /// <summary>
    /// Creates a checkbox inside the given cell. Any property change on the box stores the string
    /// its checked attribute returns.
    /// </summary>
    public class HtmlXmlAttributeBindingCheckBox : HtmlXmlAttributeBinding
    {
        HtmlElement checkBox;
        public HtmlXmlAttributeBindingCheckBox(HtmlElement cell, ItemBase target, string attribute,string style="")
            : base(target, attribute)
        {
            checkBox = cell.Document.CreateElement("input");
            checkBox.SetAttribute("type", "checkbox");
            checkBox.Style = style;
            checkBox.AttachEventHandler("onpropertychange", _inputEvent);
            cell.AppendChild(checkBox);
            _target.PropertyChanged += new PropertyChangedEventHandler(_target_PropertyChanged);
        }
        void _inputEvent(object sender, EventArgs args)
        {
            _target.SetAttributeHelper(_attribute, checkBox.GetAttribute("checked"));
        }
        void _target_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == _attribute)
            {
                // Writes the stored string into the box's value attribute.
                checkBox.SetAttribute("value", _target.GetAttributeHelper<string>(_attribute, ""));
            }
        }
    }
    
    /// <summary>
    /// Ties a group of radio inputs, registered one by one through SetRadio, to one attribute.
    /// Clicking the radio that is already selected clears the selection and removes the attribute.
    /// </summary>
    public class HtmlXmlAttributeBindingRadio : HtmlXmlAttributeBinding
    {
        /// <summary>
        /// Held only to be returned by Key.
        /// </summary>
        protected string _key;
        /// <summary>
        /// Maps each radio's value attribute to its element. Dictionary.Add throws if two radios
        /// share a value.
        /// </summary>
        Dictionary<string, HtmlElement> _ctrls;
        /// <summary>
        /// True during click handling, so the PropertyChanged raised by the click's own write is
        /// ignored.
        /// </summary>
        bool Clicked = false;
        public HtmlXmlAttributeBindingRadio(ItemBase target, string attribute, string key)
            : base(target, attribute)
        {
            _key = key;
            _default = target.GetAttributeHelper<string>(_attribute, "");
            _ctrls = new Dictionary<string, HtmlElement>();
            _target.PropertyChanged += new PropertyChangedEventHandler(_target_PropertyChanged);
        }
        public void SetRadio(HtmlElement radio)
        {
            string value = radio.GetAttribute("value");
            _ctrls.Add(value,radio);
            // A radio starts checked only if its value equals the stored value at construction.
            if (_default == value) radio.SetAttribute("Checked", "Checked");
            radio.Click += new HtmlElementEventHandler(_radio_Click);
        }
        void _radio_Click(object sender, HtmlElementEventArgs e)
        {
            Clicked = true;
            HtmlElement s = sender as HtmlElement;
            // Only clicks whose sender is an input of type radio are handled.
            if (s != null && s.TagName.ToLower() == "input" && s.GetAttribute("type").ToLower() == "radio")
            {
                try
                {
                    string value = s.GetAttribute("Value");
                    // Worked example with stored value "A": clicking A clears _default, unchecks A
                    // and removes the attribute. Clicking B then sets _default and the attribute
                    // to "B".
                    if (_default != value)
                    {   
                        _default = value;
                        _target.SetAttributeHelper(_attribute, value);
                    }
                    else
                    {
                        _default = "";
                        s.SetAttribute("checked", "");
                        _target.RemoveAttributeHelper(_attribute);
                    }
                }
                catch { }
            }
            Clicked = false;
        }

        public string Key
        {
            get
            {
                return _key;
            }
        }

        void _target_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!Clicked && e.PropertyName == _attribute)
            {
                // When the stored value names a registered radio, that radio is checked. Any other
                // value, including the empty string that GetAttributeHelper returns after removal,
                // unchecks every radio.
                if (_ctrls.ContainsKey(_target.GetAttributeHelper<String>(e.PropertyName, "")))
                {
                    try
                    {
                        _ctrls[_target.GetAttributeHelper<String>(e.PropertyName, "")].SetAttribute("checked", "checked");
                    }
                    catch { }
                }
                else
                {
                    foreach (HtmlElement input in _ctrls.Values)
                    {
                        input.SetAttribute("checked", "");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Binds a new input to the text of a node found by XPath under the target. The direction is
    /// only from input to node; the node is created on the first edit if it did not exist.
    /// </summary>
    public class HtmlXmlTextNodeBindingByXPath
    {
        protected ItemBase _target;
        protected HtmlElement _input;
        protected string _xPath;
        /// <summary>
        /// Null until the XPath finds an ItemBase node, or until _inputEvent creates one.
        /// </summary>
        protected ItemBase _element = null;

        public HtmlXmlTextNodeBindingByXPath(HtmlElement cell, ItemBase target, string xPath)
        {
            _target = target;
            _xPath = xPath;
            _input = cell.Document.CreateElement("input");
            _input.SetAttribute("classname", "textBox10");
            cell.AppendChild(_input);
            // A matching node that is not an ItemBase is treated the same as no match.
            ItemBase element = _target.SelectSingleNode(xPath) as ItemBase;
            if( element != null)
            {
                _element = element;
                _input.SetAttribute("value", element.InnerText);
            }
            _input.AttachEventHandler("onpropertychange", _inputEvent);
        }
        public bool HasElement
        {
            get
            {
                // Requires both the node and non-empty text, so an existing node with empty text
                // counts as absent.
                return _element != null && _element.InnerText.Length > 0;
            }
        }

        public virtual void _inputEvent(object sender, EventArgs e)
        {
            if (_element == null)
            {
                // The node is created through CreateXmlNode on the first input event only.
                _element = _target.CreateXmlNode(_xPath, null) as ItemBase;
            }
            string value = _input.GetAttribute("Value");
            // The text is written only when it differs from the current value.
            if(_element.TextValue != value)
                _element.TextValue = value;
        }
    }
}
