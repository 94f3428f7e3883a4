/*
 * Binds a DbDateTimePicker to a data column and reports either a DateTime or DBNull.Value when the
 * date changes. SetCtrlValue turns null, DBNull or unparsable input into DBNull, which the picker
 * shows unchecked.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace MinoLia.ApplicationDesigner
{
    public class DateElement : InputElement
    {
        public DbDateTimePicker body;

        public DateElement(XmlDocument doc) : base("DateElement", doc)
        {
        }

        public override Control Ctrl {
            get {
                if (body == null) {
                    body = new DbDateTimePicker();
                    // Attached after the handler the picker adds in its own constructor, so the
                    // picker updates its display before this element reports the value.
                    body.ValueChanged += Body_ValueChanged;
                }
                return body;
            }
        }

        private void Body_ValueChanged(object sender, EventArgs e)
        {
            if (!isInitializing)
                OnChangeTargetCtrlValue(body.Value); 
        }

        public override void SetCtrl(FlowPanel panel, NotifyNavigator navigator)
        {
            if(Attributes["DataColumn"]!=null)
            {
                navigator.AddTargetCtrl(Attributes["DataColumn"].Value,this);
            }
            base.SetCtrl(panel, navigator);
        }

        public override void SetCtrlValue(object value, bool Initialize = false)
        {
            isInitializing = Initialize;
            if (value != null && !Convert.IsDBNull(value) && DateTime.TryParse(value.ToString(),out DateTime d))
                body.Value = d;
            else
                body.Value = DBNull.Value;
            isInitializing = false;
        }

    }
}
