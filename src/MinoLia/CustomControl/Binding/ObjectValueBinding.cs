/*
 * Binds a control property to one named entry inside a data source's ObjectValues. Format pulls
 * that entry out for display, and Parse writes the control's value back as a bool on every
 * property change.
 */
using System.Windows.Forms;

namespace MinoLia.CustomControl.Binding
{
    public class ObjectValueBinding :System.Windows.Forms.Binding
    {
		private string _MemberName;
        /// <summary>
        /// The base binding always targets the source member "ObjectValues"; _MemberName only
        /// selects the entry inside it.
        /// </summary>
        public ObjectValueBinding(string PropertyName, object source, string MemberName) : base(PropertyName, source, "ObjectValues")
		{
			this.DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
			_MemberName  = MemberName;
			this.Format += ObjectValueBinding_Format;
			this.Parse += ObjectValueBinding_Parse;
		}

		private void ObjectValueBinding_Parse(object sender, ConvertEventArgs e)
		{
			if(this.DataSource is IInfomationBase obj) if(obj.ObjectValues != null)
			{
					obj.ObjectValues[_MemberName] = (bool)e.Value;
			}
		}

		private void ObjectValueBinding_Format(object sender, ConvertEventArgs e)
		{
			if(e.Value is ObjectValues obj)
			{
					e.Value = obj[_MemberName];
			}
		}

    }
}
