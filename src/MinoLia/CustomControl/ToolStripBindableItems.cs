/*
 * Gives ToolStrip items the DataBindings and BindingContext that IBindableComponent requires, so
 * they can be data-bound like controls. Each of the three item classes creates both objects on
 * first access. BindableItem.CreateBindings hooks every added Binding to its source's
 * PropertyChanged, so the item rereads the value when the bound property changes. The numeric text
 * box also drops typed keys that are neither digits nor control characters.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace MinoLia.CustomControl
{
    internal static class BindableItem
    {
        /// <summary>
        /// バインディングの一覧を作る。Mono の Binding はデータソースの INotifyPropertyChanged を聞かないので、
        /// 変更通知が来たら値を読み直す
        /// </summary>
        public static ControlBindingsCollection CreateBindings(IBindableComponent item)
        {
            var bindings = new ControlBindingsCollection(item);
            bindings.CollectionChanged += (s, e) =>
            {
                // Only additions are handled, and only when the Binding's DataSource implements
                // INotifyPropertyChanged. For example, binding Enabled to DocumentIsChanged makes
                // the item reread the value whenever DocumentIsChanged is raised.
                if (e.Action == CollectionChangeAction.Add && e.Element is System.Windows.Forms.Binding b && b.DataSource is INotifyPropertyChanged source)
                    source.PropertyChanged += (o, pe) => { if (pe.PropertyName == b.BindingMemberInfo.BindingField) b.ReadValue(); };
            };
            return bindings;
        }
    }

    /// <summary>
    /// DataBindings を持つ ToolStripButton
    /// </summary>
    public class ToolStripBindableButton : ToolStripButton, IBindableComponent
    {
        private ControlBindingsCollection _dataBindings;
        private BindingContext _bindingContext;

        /// <summary>
        /// The collection is built on first read, so an item that is never bound never creates one.
        /// </summary>
        public ControlBindingsCollection DataBindings => _dataBindings ?? (_dataBindings = BindableItem.CreateBindings(this));
        public BindingContext BindingContext
        {
            // A private BindingContext is created on first use unless one has been assigned.
            get { return _bindingContext ?? (_bindingContext = new BindingContext()); }
            set { _bindingContext = value; }
        }
    }

    /// <summary>
    /// DataBindings を持つ ToolStripLabel
    /// </summary>
    public class ToolStripBindableLabel : ToolStripLabel, IBindableComponent
    {
        private ControlBindingsCollection _dataBindings;
        private BindingContext _bindingContext;

        public ControlBindingsCollection DataBindings => _dataBindings ?? (_dataBindings = BindableItem.CreateBindings(this));
        public BindingContext BindingContext
        {
            get { return _bindingContext ?? (_bindingContext = new BindingContext()); }
            set { _bindingContext = value; }
        }
    }

    /// <summary>
    /// DataBindings を持つ、数字だけを受け付ける ToolStripTextBox
    /// </summary>
    public class ToolStripBindableNumericTextBox : ToolStripTextBox, IBindableComponent
    {
        private ControlBindingsCollection _dataBindings;
        private BindingContext _bindingContext;

        public ControlBindingsCollection DataBindings => _dataBindings ?? (_dataBindings = BindableItem.CreateBindings(this));
        public BindingContext BindingContext
        {
            get { return _bindingContext ?? (_bindingContext = new BindingContext()); }
            set { _bindingContext = value; }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            //数字と制御文字（BackSpace など）以外は入力させない
            if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar)) e.Handled = true;
            // The base still runs, so KeyPress handlers see the key with Handled already set.
            base.OnKeyPress(e);
        }
    }
}
