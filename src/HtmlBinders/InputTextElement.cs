/*
 * Wraps a text input element and turns its DOM events into .NET events: TextChange on each
 * onchange, and TextClear on each onpropertychange that finds the value empty.
 */
using System;
using System.Windows.Forms;
namespace SiteSurveyReportMaker.HtmlBinders
{
    public class InputTextElement
    {
        public event EventHandler TextChange, TextClear;
        private HtmlElement _input;

        private Guid _targetID;
        public InputTextElement(HtmlElement input)
        {
            _input = input;
            _input.AttachEventHandler("onchange", OnChange);
            _input.AttachEventHandler("onpropertychange", OnValueChange);
        }

        private void OnChange(object sender, EventArgs e)
        {
            TextChange?.Invoke(this, new EventArgs());
        }
        private void OnValueChange(object sender, EventArgs e)
        {
            if (_input.GetAttribute("value") == "")
            {
                TextClear?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// The getter reads the value attribute, whereas the setter writes InnerText.
        /// </summary>
        public string Text {
            get => _input.GetAttribute("value");
            set => _input.InnerText = value;
        }

        public Guid TargetID { get => _targetID; set => _targetID = value; }

        public HtmlElement Element { get => _input; }
    }
}
