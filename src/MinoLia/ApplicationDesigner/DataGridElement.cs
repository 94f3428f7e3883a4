/*
 * Supplies a DataGridView, created on first access to Ctrl, as a form input element. Values passed
 * to SetCtrlValue are ignored because its body is empty.
 */
using System.Windows.Forms;
using System.Xml;

namespace MinoLia.ApplicationDesigner
{
    public class DataGridElement : InputElement
    {
        private DataGridView body;

        public DataGridElement(XmlDocument doc) : base("DataGridElement", doc)
        {
        }

        public override Control Ctrl {
            get{
                if (body == null)
                {
                    body = new DataGridView();
                }
                return body;
            }
        }

        public override void SetCtrlValue(object value, bool Initialize = false)
        {
        }


    }
}
