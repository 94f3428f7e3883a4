using System.Windows.Forms;

namespace MinoLia.CustomControl.Binding
{
    public class ObjectValueBinding :System.Windows.Forms.Binding
    {
		private string _MemberName;
        public ObjectValueBinding(string PropertyName, object source, string MemberName) : base(PropertyName, source, "ObjectValues")
		{
			this.DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
			_MemberName  = MemberName;
			this.Format += BoolValueBinding_Format;
			this.Parse += BoolValueBinding_Parse;
		}

		private void BoolValueBinding_Parse(object sender, ConvertEventArgs e)
		{
			if(this.DataSource is IInfomationBase obj) if(obj.ObjectValues != null)
			{
					obj.ObjectValues[_MemberName] = (bool)e.Value;
			}
		}

		private void BoolValueBinding_Format(object sender, ConvertEventArgs e)
		{
			if(e.Value is ObjectValues obj)
			{
					e.Value = obj[_MemberName];
			}
		}

    }
}
