/*
 * Wraps a ComboBox as a form input whose items are the M_BASICALL rows of one class, and reports
 * the chosen item's ID through the change event. SetCtrl fills the list and registers with the
 * navigator, then runs the shared layout in InputElement. SetCtrlValue later selects an item by
 * ID, and the isInitializing flag stops that programmatic selection from being reported as a user
 * change.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Xml;

namespace MinoLia.ApplicationDesigner
{
    public class ComboElement : InputElement
    {
        ComboBox body;
        public ComboElement(XmlDocument doc)
            : base("ComboElement", doc)
        {
        }

        public override Control Ctrl {
            get{
                if (body == null)
                {
                    body = new ComboBox();
                    // Only the value-changed handler does any work; the index and text handlers
                    // are attached but empty.
                    body.SelectedValueChanged += this.Body_SelectedValueChanged;
                    body.SelectedIndexChanged += Body_SelectedIndexChanged;
                    body.TextChanged += Body_TextChanged;
                }
                return body;
            }
        }

        private void Body_TextChanged(object sender, EventArgs e)
        {
        }

        private void Body_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void Body_SelectedValueChanged(object sender, EventArgs e)
        {
            // Set by SetCtrlValue while it selects an item, so loading a value does not echo back
            // as an edit.
            if (isInitializing)
                return;
            // A cleared selection, or one that is not a ComboItem, is reported as DBNull.Value.
            if (body.SelectedItem is ComboItem item) {
                OnChangeTargetCtrlValue(item.ID);
            }
            else
                OnChangeTargetCtrlValue(DBNull.Value);
        }

        /// <summary>
        /// List entry pairing an ID with its display text; ToString supplies the text the ComboBox
        /// shows.
        /// </summary>
        public class ComboItem
        {
            public int ID;
            public string Name;

            public ComboItem(int id, string name)
            {
                ID = id;
                Name = name;
            }

            public override string ToString()
            {
                return Name;
            }
        }

        public override void SetCtrl(FlowPanel panel, NotifyNavigator navigator)
        {
            if(Ctrl == null)
            {
                body = new ComboBox();
            }
            if (ChekcAttributes("MasterClass"))
            {
                if (OwnerDocument is CAppDesignerBase document)
                {
                    string masterClass = Attributes["MasterClass"].Value;
                    // Keeps the rows whose Class equals the MasterClass attribute, sorted by ID.
                    // Single quotes are doubled, so a value like a'b becomes the filter literal
                    // 'a''b'.
                    var view =new System.Data.DataView(document.DSet.Tables["M_BASICALL"],string.Format("[Class]='{0}'",masterClass.Replace("'", "''")),"ID",System.Data.DataViewRowState.CurrentRows);
                    foreach (DataRowView item in view) {
                        body.Items.Add(new ComboItem((int)item["ID"], item["名称"].ToString()));
                    }
                    body.ValueMember = "ID";
                    body.DisplayMember = "Name";
                }
            }
            if (ChekcAttributes("DataColumn"))
            {
                navigator.AddTargetCtrl(Attributes["DataColumn"].Value, this);
            }
            base.SetCtrl(panel, navigator);
        }


        public override void SetCtrlValue(object value, bool Initialize = false)
        {
            isInitializing = Initialize;
            // A DBNull value prints as an empty string, fails to parse and clears the selection.
            // An ID with no matching item leaves the current selection as it is.
            if (System.Int32.TryParse(value.ToString(),out int id)) {
                foreach (object item in body.Items) {
                    if (item is ComboItem drv && drv.ID == id) {
                        body.SelectedItem = drv;
                        break;
                    }
                }
            }
            else {
                body.SelectedItem = null;
            }
            isInitializing = false;
        }
    }
}
