/*
 * Binds a TextBox to a data column and reports its text each time the box raises Validated.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace MinoLia.ApplicationDesigner
{

    public class TextElement : InputElement
    {
        public TextBox body;

        public TextElement(XmlDocument doc) : base("TextElement", doc)
        {
            // Reading Ctrl here creates the box at construction, so body is never null in SetCtrl
            // or SetCtrlValue. Multiline ends up false unless the Multiline attribute turns it
            // back on.
            TextBox txt = (TextBox)Ctrl;
            txt.Multiline = false;
        }

        public override Control Ctrl {
            get{
                if (body == null)
                {
                    body = new TextBox();
                    body.Multiline = true;
                    body.Validated += Body_Validated;
                }
                return body;
            }
        }

        private void Body_Validated(object sender, EventArgs e)
        {
            OnChangeTargetCtrlValue(body.Text);
        }

        public override void SetCtrl(FlowPanel panel, NotifyNavigator navigator)
        {
            if(Attributes["DataColumn"]!=null)
            {
                navigator.AddTargetCtrl(Attributes["DataColumn"].Value, this);
            }
            if (ChekcAttributes("Multiline") && bool.TryParse(Attributes["Multiline"].Value, out bool isMultiline))
            {
                body.Multiline = isMultiline;
            }
            base.SetCtrl(panel, navigator);
        }

        public override void SetCtrlValue(object value, bool Initialize = false)
        {
            isInitializing = Initialize;
            // DBNull prints as an empty string, so a null database value clears the box.
            body.Text = value.ToString();
            isInitializing = false;
        }
    }
}
