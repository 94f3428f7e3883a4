/*
 * Lets a DateTimePicker hold "no date" by keeping a flag beside the base value and showing a blank
 * custom format while the flag is set. Picking a date in the control clears the flag.
 */
using System;
using System.Windows.Forms;

namespace MinoLia.Windows
{
    /// <summary>
    /// 未設定（null）を持てる DateTimePicker
    /// </summary>
    public class DateTimePickerEx : DateTimePicker
    {
        private bool _isNull;

        public new DateTime? Value
        {
            get { return _isNull ? (DateTime?)null : base.Value; }
            set
            {
                // Assigning base.Value raises OnValueChanged, which resets the flag and format.
                // The two lines after it then overwrite that reset.
                if (value != null) base.Value = value.Value;
                _isNull = value == null;
                //未設定のときは空白表示にする
                Format = _isNull ? DateTimePickerFormat.Custom : DateTimePickerFormat.Long;
                // CustomFormat only applies while Format is Custom, so it can always be a space.
                CustomFormat = " ";
            }
        }

        protected override void OnValueChanged(EventArgs e)
        {
            //利用者が日付を選んだら設定済みに戻す
            _isNull = false;
            Format = DateTimePickerFormat.Long;
            base.OnValueChanged(e);
        }
    }
}
