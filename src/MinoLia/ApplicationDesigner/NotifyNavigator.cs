/*
 * Keeps a set of input controls in step with one DataRow. Assigning Row pushes each bound column's
 * value into its control. A control edit is written back into the row and recorded in
 * mvarUpdateValues, and an optional toolbar button is enabled while changes are pending and calls
 * the derived Save when clicked. Controls must be registered with AddTargetCtrl before Row is set
 * to receive the initial values. AccesptUpdate clears the pending changes.
 */
using MinoLia.ApplicationDesigner;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace MinoLia.ApplicationDesigner
{
    public abstract class NotifyNavigator
    {
        protected ToolStripButton StripButton;
        protected DataRow mvarRow;
        /// <summary>
        /// Bound controls keyed by column name. Registering a second control for the same column
        /// throws, as Dictionary.Add does.
        /// </summary>
        protected Dictionary<string, InputElement> CtrlDictionary;
        protected UpdateValues mvarUpdateValues;


        public abstract void Save();
        public NotifyNavigator()
        {
            CtrlDictionary = new Dictionary<string, InputElement>();
            mvarUpdateValues = new UpdateValues();
        }
        /// <summary>
        /// Each assignment pushes the row's values into every bound control and subscribes to the
        /// table's ColumnChanged event, so changes to any row of that table reach TableDataChanged.
        /// </summary>
        public virtual DataRow Row
        {
            get { return mvarRow; }
            set
            {
                mvarRow = value;
                foreach (InputElement Ctrl in CtrlDictionary.Values)
                {
                    Ctrl.SetCtrlValue(mvarRow[Ctrl.ColumnName], true);
                }
                mvarRow.Table.ColumnChanged += new DataColumnChangeEventHandler(Table_ColumnChanged);
            }
        }
        public virtual bool IsUpdate
        {
            get
            {
                return mvarUpdateValues.Count > 0;
            }
        }
        private void Table_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            TableDataChanged(e.Column.ColumnName, e.ProposedValue);
        }
        /// <summary>
        /// Hook for derived classes. Once Row is set, it also fires for writes made by
        /// Ctrl_ChangeTargetCtrlValue, because setting a row value raises ColumnChanged.
        /// </summary>
        public virtual void TableDataChanged(string ColumnName, object newValue)
        {
        }
        /// <summary>
        /// Reloads one control from the current row; columns with no bound control are ignored.
        /// </summary>
        public void ResetCtrlValue(string ColumnName)
        {
            if (CtrlDictionary.ContainsKey(ColumnName))
            {
                CtrlDictionary[ColumnName].SetCtrlValue((mvarRow[ColumnName]), false);
            }
        }



        public void AddTargetCtrl(string ColumnName, InputElement Ctrl)
        {
            Ctrl.ColumnName = ColumnName;
            CtrlDictionary.Add(ColumnName, Ctrl);
            Ctrl.ChangeTargetCtrlValue += new InputElement.ChangeTargetCtrlValueHandler(Ctrl_ChangeTargetCtrlValue);
        }


        /// <summary>
        /// Control edits are ignored until a row is bound. The button state follows the
        /// pending-change count after the value is recorded.
        /// </summary>
        private void Ctrl_ChangeTargetCtrlValue(object s, ChangeTargetCtrlValueArgs e)
        {
            if (mvarRow != null)
            {
                mvarRow[e.ColumnName] = e.Value;
                mvarUpdateValues.AddCompare(e.ColumnName, e.Value);
                if (StripButton != null)
                {
                    StripButton.Enabled = mvarUpdateValues.Count != 0;
                }
            }

        }
        /// <summary>
        /// Marks the current values as saved by clearing the pending changes and disabling the
        /// button.
        /// </summary>
        protected void AccesptUpdate()
        {
            mvarUpdateValues.Clear();
            if (StripButton != null)
            {
                StripButton.Enabled = false;
            }
        }

        /// <summary>
        /// After this call, clicking the button runs the derived Save.
        /// </summary>
        public void SetUpdateToolstripButton(ToolStripButton Btn)
        {
            StripButton = Btn;
            StripButton.Click += new System.EventHandler(StripButton_Click);
        }

        private void StripButton_Click(object sender, System.EventArgs e)
        {
            Save();
        }
    }
}
