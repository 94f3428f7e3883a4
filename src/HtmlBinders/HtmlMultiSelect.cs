/*
 * Binds a semicolon-separated string attribute of an ItemBase to a row of HTML checkboxes, plus an
 * optional free-text input for one value outside the fixed list. The constructor reads the
 * attribute, builds one checkbox per item, checks those already present and subscribes to the
 * target's PropertyChanged. Checkbox clicks and text changes rewrite the attribute from _values. A
 * PropertyChanged raised from elsewhere rebuilds _values and refreshes the boxes and the text.
 * Dispose only detaches the PropertyChanged handler and leaves the created elements in the cell.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker.HtmlBinders
{
    public class HtmlMultiSelect : IDisposable
    {
        protected string _member;
        protected ItemBase _target;
        protected HtmlElement _body;
        protected HtmlElement _cell;
        /// <summary>
        /// _items is the fixed choice list. _values is the parsed selection, which may also hold
        /// free-text entries that are not in _items.
        /// </summary>
        protected List<string> _items;
        protected List<string> _values;
        protected HtmlElement _textPlusOne;
        /// <summary>
        /// Maps each item text to its checkbox; SetCheckBox uses Add, which throws if items repeats
        /// a value.
        /// </summary>
        protected Dictionary<string, HtmlElement> _boxies;

        public HtmlMultiSelect(HtmlElement cell, string member, string plusOne, ItemBase target, params string[] items)
        {
            _member = member;
            _target = target;
            _cell = cell;
            _body = _cell.Document.CreateElement("span");

            _target.PropertyChanged += _target_PropertyChanged;
            var textValues = target.GetAttributeHelper<string>(member, "");
            // Empty entries are dropped, so "A;;B" parses to [A, B] and a missing attribute
            // (default "") parses to an empty list.
            var itemArray = textValues.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            _values = new List<string>(itemArray);
            _items = new List<string>(items);
            _boxies = new Dictionary<string, HtmlElement>();
            foreach (string item in items)
            {
                SetCheckBox(item, _values.Contains(item));
            }
            if(plusOne.Length > 0)
            {
                string value = "";
                // Keeps only the last value that is not among the items. For example, values [A,
                // x, y] with items [A, B] show y in the text box.
                foreach(var text in _values)
                {
                    if (!items.Contains(text)) value = text;
                }
                var sp = _cell.Document.CreateElement("span");
                sp.InnerText = "  " + plusOne;
                _body.AppendChild(sp);
                _textPlusOne = _cell.Document.CreateElement("input");
                _textPlusOne.SetAttribute("type", "text");
                _textPlusOne.SetAttribute("value", value);
                _textPlusOne.AttachEventHandler("onchange",OnTextChange);
                _body.AppendChild(_textPlusOne);

            }
            _cell.AppendChild(_body);
        }

        /// <summary>
        /// Set while this control writes the attribute, so the PropertyChanged that the write
        /// raises is ignored instead of reloading _values mid-edit.
        /// </summary>
        private bool editting = false;
        private void _target_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!editting && (e.PropertyName == _member))
            {
                var textValues = _target.GetAttributeHelper<string>(_member, "");
                var itemArray = textValues.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                _values = new List<string>(itemArray);
                var plusOne = new List<string>();
                foreach (string key in _boxies.Keys)
                {
                    try
                    {
                        var elm = _boxies[key];
                        if (_values.Contains(key))
                            elm.SetAttribute("checked", "checked");
                        else
                        elm.SetAttribute("checked", "0");
                    }
                    catch
                    {
                        // Any failure while touching an element unsubscribes this binder, so later
                        // changes to the target no longer reach it.
                        Dispose();
                    }
                }

                foreach (var v in _values)
                {
                    if (!_items.Contains(v)) plusOne.Add(v);
                }

                if (_textPlusOne != null)
                {
                    try
                    {
                        // Unlike the constructor, which shows only the last extra value, this
                        // joins every non-item value. For example, [A, x, y] with items [A, B]
                        // shows "x;y".
                        if (plusOne.Count > 0) _textPlusOne.SetAttribute("value", string.Join(";", plusOne.ToArray()));
                        else _textPlusOne.SetAttribute("value", "");
                    }
                    catch
                    {
                        Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Appends a checkbox and its label span to _body and registers the box in _boxies; the
        /// bool result is always true.
        /// </summary>
        private bool SetCheckBox(string value, bool Checked = false)
        {
            var box = _cell.Document.CreateElement("input");
            box.SetAttribute("type", "checkbox");
            box.SetAttribute("value", value);
            box.Click += CheckBox_Click;
            _body.AppendChild(box);
            _boxies.Add(value, box);
            var span = _cell.Document.CreateElement("span");
            span.InnerText = value;
            _body.AppendChild(span);


            if (Checked) box.SetAttribute("checked", "checked");
            return true;
        }
        /// <summary>
        /// Replaces at most one free-text value. If the new text is empty or not a listed item, the
        /// first value not in _items is removed, and then any non-empty text is appended. Example:
        /// _values [A, x] with items [A, B]; typing y stores "A;y", and clearing the box stores
        /// "A".
        /// </summary>
        private void OnTextChange(object sender, EventArgs e)
        {
            editting = true;
            var text = _textPlusOne.GetAttribute("value");
            if (text == "" || !_items.Contains(text))
            {
                foreach (var value in _values)
                {
                    if (!_items.Contains(value))
                    {
                        _values.Remove(value);
                        // Leaving the loop right after Remove is required, because continuing a
                        // foreach over a List that has just been modified throws.
                        break;
                    }
                }
            }
            if (text != "" ) _values.Add(text);
            _target.SetAttributeHelper(_member, string.Join(";", _values.ToArray()));
            editting = false;
        }

        private void CheckBox_Click(object sender, HtmlElementEventArgs e)
        {
            editting = true;
            if (sender is HtmlElement element)
            {
                var value = element.GetAttribute("value");
                // The checked state is read back as a string and compared with "True". The
                // Contains checks keep _values from gaining a duplicate or removing a value it
                // lacks.
                if (_boxies[value].GetAttribute("checked") == "True" && !_values.Contains(value))
                {
                    _values.Add(value);
                }
                else if (_boxies[value].GetAttribute("checked") != "True" && _values.Contains(value))
                {
                    _values.Remove(value);
                }
                _target.SetAttributeHelper(_member, string.Join(";", _values.ToArray()));
            }
            editting = false;
        }

        public void Dispose()
        {
            if (_target != null)
            {
                _target.PropertyChanged -= _target_PropertyChanged;
            }
        }
    }
}
