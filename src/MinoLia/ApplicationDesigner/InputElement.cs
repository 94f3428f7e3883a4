/*
 * Common base for form inputs: each subclass supplies its control through Ctrl and loads values
 * through SetCtrlValue. SetCtrl places an optional title label and the control into a FlowPanel,
 * using the shared attributes. User changes go out through ChangeTargetCtrlValue, tagged with
 * ColumnName. Subclasses set isInitializing around programmatic loads so their handlers stay
 * silent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace MinoLia.ApplicationDesigner
{
    public abstract class InputElement : XmlElement {
        Label mvarLabel;
        string columnName;
        public delegate void ChangeTargetCtrlValueHandler(object s, ChangeTargetCtrlValueArgs e);

        public event ChangeTargetCtrlValueHandler ChangeTargetCtrlValue;

        /// <summary>
        /// True only while a subclass's SetCtrlValue runs with Initialize set.
        /// </summary>
        protected bool isInitializing;

        public InputElement(string localName, XmlDocument doc) : base("", localName, "", doc)
        {
            isInitializing = false;
        }

        public abstract Control Ctrl { get; }

        public string Title {
            get
            {
                if (Attributes["Title"] != null)
                    return Attributes["Title"].Value;
                return "";
            }
        }


        public virtual void SetCtrl(FlowPanel panel, NotifyNavigator navigator)
        {
            var padding = new Padding(0, 1, 0, 1);
            if (Title.Length > 0)
            {
                // The label is added before the control, so it sits to the control's left in the
                // flow. It takes the panel's label colours and width.
                mvarLabel = new Label {
                Text = Title,
                    BackColor = panel.LabelBackColor,
                    ForeColor = panel.LabelForeColor,
                    Width = panel.LabelWidth,
                    BorderStyle = BorderStyle.FixedSingle,
                    AutoSize = false,
                    TextAlign = ContentAlignment.MiddleCenter,
                    Height = Ctrl.Height,
                    Margin = padding
                };
                panel.Controls.Add(mvarLabel);
            }
            if (Attributes["Width"] != null && Int32.TryParse(Attributes["Width"].Value, out int width))
            {
                Ctrl.Width = width;
            }
            if (Attributes["Height"] != null && Int32.TryParse(Attributes["Height"].Value, out int height))
            {
                Ctrl.Height = height;
            }
            if (Attributes["ForeColor"] != null && Attributes["ForeColor"].Value.Length > 0)
            {
                string mstrColor = Attributes["ForeColor"].Value;
                Ctrl.ForeColor = ColorTranslator.FromHtml(mstrColor);
            }
            if (Attributes["BackColor"] != null && Attributes["BackColor"].Value.Length > 0)
            {
                string mstrColor = Attributes["BackColor"].Value;
                Ctrl.BackColor = ColorTranslator.FromHtml(mstrColor);
            }
            panel.Controls.Add(Ctrl);
            Ctrl.Margin = padding;
            // The label was sized from the control's height before the Width and Height attributes
            // were applied, so it is matched again here.
            if (mvarLabel !=null)
                mvarLabel.Height = Ctrl.Height;
            // The break goes after the control, so the next element starts a new row.
            if (Newline)
            {
                panel.SetFlowBreak(Ctrl, true);
            }
        }

        /// <summary>
        /// Checks presence only; an attribute with an empty value still counts.
        /// </summary>
        public bool ChekcAttributes(string name)
        {
            return Attributes[name] != null;
        }

        /// <summary>
        /// 単体で一行に表示(改行)の指示が含まれていたら！
        /// </summary>
        public bool Newline {
            get{
                // Only true or false, in any letter case, parse. Any other value, or no attribute,
                // gives false.
                if (Attributes["NewLine"] != null && bool.TryParse(Attributes["NewLine"].Value, out bool isNewLine))
                {
                    return isNewLine;
                }
                return false;
            }
        }


        /// <summary>
        /// データセットに割り当てられている列の名前
        /// </summary>
        public string ColumnName {
            get {
                return columnName;
            }
            set {
                columnName = value;
            }
        }

        /// <summary>
        /// コントロールにデータセット中の値を設定する。
        /// </summary>
        /// <param name="value"></param>
        public abstract void SetCtrlValue(object value, bool Initialize = false);

        /// <summary>
        /// 値変更通知の発行
        /// </summary>
        /// <param name="value"></param>
        protected void OnChangeTargetCtrlValue(object value)
        {
            // ColumnName has to be assigned beforehand, otherwise the event carries a null column
            // name. With no subscribers, nothing is raised.
            ChangeTargetCtrlValue?.Invoke(this, new ChangeTargetCtrlValueArgs(columnName, value));
        }
    }

    public class ChangeTargetCtrlValueArgs
    {
        public string ColumnName;
        public object Value;

        public ChangeTargetCtrlValueArgs(string columnName, object value)
        {
            ColumnName = columnName;
            Value = value;
        }
    }

}
