/*
 * Wraps a DateTimePickerEx so it can sit on a ToolStrip, passing the nullable Value and the
 * CloseUp event straight through to the hosted picker.
 */
using System;
using System.Windows.Forms;
using MinoLia.Windows;

namespace SiteSurveyReportMaker
{
    /// <summary>
    /// ツールストリップに置く日付選択
    /// </summary>
    public class ToolStripDateTimePicker : ToolStripControlHost
    {
        public ToolStripDateTimePicker() : base(new DateTimePickerEx())
        {
        }

        public DateTimePickerEx Picker => (DateTimePickerEx)Control;

        public DateTime? Value
        {
            get { return Picker.Value; }
            set { Picker.Value = value; }
        }

        public event EventHandler CloseUp
        {
            add { Picker.CloseUp += value; }
            remove { Picker.CloseUp -= value; }
        }
    }
}
