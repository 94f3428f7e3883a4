/*
 * Binds a single-value string attribute of an ItemBase to a group of radio buttons, one per item,
 * plus an optional text input for a value outside the list. Each radio click and each text change
 * writes straight to the attribute through SetAttributeHelper. Changes made to the target
 * elsewhere are not reflected back.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker.HtmlBinders
{
    public class RadioSelectPlusOne
    {
        protected string _member;
        protected ItemBase _target;
        protected HtmlElement _cell;
        protected List<string> _items;

        protected HtmlElement _textPlusOne;
        protected Dictionary<string, HtmlElement> _buttons;

        /// <summary>
        /// A fresh Guid used as the radio name, so the buttons form one exclusive group that cannot
        /// collide with another binder's group in the same document.
        /// </summary>
        protected Guid _id;

        public RadioSelectPlusOne(HtmlElement cell, string member, string plusOne, ItemBase target, params string[] items)
        {
            _id = Guid.NewGuid();
            _member = member;
            _target = target;
            _cell = cell;
            _items = new List<string>(items);
            _buttons = new Dictionary<string, HtmlElement>();
            string value = target.GetAttributeHelper<string>(member, "");

            foreach (string item in _items)
            {
                if (value == item) SetRadioButton(item, true);
                else SetRadioButton(item, false);
            }
            if (plusOne.Length > 0)
            {
                // The text box shows the stored value only when it is not a listed item. For
                // example, items [A, B] with a stored "C" check no radio and put "C" in the box.
                string val = _items.Contains(value) ? "" : value;
                _textPlusOne = _cell.Document.CreateElement("input");
                _textPlusOne.SetAttribute("type", "text");
                _textPlusOne.SetAttribute("value", val);
                _textPlusOne.AttachEventHandler("onchange", OnTextChange);
                _cell.AppendChild(_textPlusOne);
            }
        }

        private bool SetRadioButton(string value, bool Checked = false)
        {
            var radio = _cell.Document.CreateElement("input");
            radio.SetAttribute("type", "radio");
            radio.SetAttribute("name", _id.ToString());
            radio.SetAttribute("value", value);
            // The lambda captures this button's own value, so a click writes that exact item text
            // to the member.
            radio.AttachEventHandler("onclick", (sender, e) => _target.SetAttributeHelper(_member, value));
            _cell.AppendChild(radio);
            var label = _cell.Document.CreateElement("span");
            label.InnerText = value;
            _cell.AppendChild(label);
            _buttons.Add(value, radio);
            if (Checked) radio.SetAttribute("checked", "checked");
            return true;
        }

        private void OnTextChange(object sender, EventArgs e)
        {
            var text = _textPlusOne.GetAttribute("value");
            // Any text, including an empty one, replaces the stored value; the radio checks are
            // not updated here.
            _target.SetAttributeHelper(_member, text);
        }
    }
}
