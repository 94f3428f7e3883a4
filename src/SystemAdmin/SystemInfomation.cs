/*
 * Keeps named values, the current document and two image lists, and raises change notifications
 * for them for data binding. Changes in the value bag are re-raised on its own PropertyChanged. It
 * also listens to its own event to turn "Document", "IsChanged" and "HasHistory" into
 * notifications for the derived DocumentIsChanged and DocumentHasHistory properties. BoolBinding
 * subscribes to SysAD.Info's PropertyChanged and pushes a named boolean value into a panel's
 * Enabled property.
 */
using System.ComponentModel;
using System.Windows.Forms;
using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker.SystemAdmin
{
    public class SystemInfomation : INotifyPropertyChanged, MinoLia.CustomControl.Binding.IInfomationBase
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected MinoLia.CustomControl.Binding.ObjectValues _objectValues;
        protected CDocument _Document;
        protected Pages.Photo.ImageListEx _largeImages;
        protected Pages.Photo.ImageListEx _smallImages;
        public SystemInfomation()
        {
            _objectValues = new MinoLia.CustomControl.Binding.ObjectValues();
            _objectValues.PropertyChanged += new PropertyChangedEventHandler(ObjectValuesPropertyChanged);
            // Every notification passes through _Document_PropertyChanged, which reacts only to
            // the three source names, so the derived names it raises do not loop back.
            PropertyChanged += _Document_PropertyChanged;
            _largeImages = new Pages.Photo.ImageListEx(256, 170);
            _smallImages = new Pages.Photo.ImageListEx(64, 42);
        }
        public object this[string Name]
        {
            get { return _objectValues[Name]; }
            set { _objectValues[Name] = value; }
        }
        public bool DocumentIsChanged
        {
            get { 
                if(_Document != null)
                    return _Document.IsChanged;
                return false;
            }
        }
        public bool DocumentHasHistory
        {
            get {
                if (_Document != null)
                    return _Document.HasHistory;
                return false; 
            }
        }
        /// <summary>
        /// Re-raised with the value bag as sender, not this object, through the overload that takes
        /// a target object.
        /// </summary>
        protected void ObjectValuesPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged(sender, e.PropertyName);
        }
        /// <summary>
        /// A single string argument binds to this overload rather than the object one, because
        /// string to string is a better conversion than string to object; the sender is then this
        /// object.
        /// </summary>
        public void OnPropertyChanged(params string[] Names)
        {
            foreach (string Name in Names)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Name));
        }
        public void OnPropertyChanged(object Target, params string[] Names)
        {
            foreach (string Name in Names)
                if (PropertyChanged != null)
                    PropertyChanged(Target, new PropertyChangedEventArgs(Name));
        }
        public MinoLia.CustomControl.Binding.ObjectValues ObjectValues
        {
            get { return _objectValues; }
        }
        public CDocument Document
        {
            get { return _Document; }
            // Raised with the new document as sender; the self-handler then also raises
            // DocumentIsChanged and DocumentHasHistory, which read false while the document is
            // null.
            set
            {
                _Document = value;
                OnPropertyChanged(_Document, "Document");
            }
        }
        private void _Document_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsChanged":
                    OnPropertyChanged("DocumentIsChanged");
                    break;
                case "HasHistory":
                    OnPropertyChanged("DocumentHasHistory");
                    break;
                case "Document":
                    OnPropertyChanged("DocumentIsChanged", "DocumentHasHistory");
                    break;
            }
        }
        public Pages.Photo.ImageListEx LargeImages
        {
            get { return _largeImages; }
        }
        public Pages.Photo.ImageListEx SmallImages
        {
            get { return _smallImages; }
        }
    }
    public class BoolBinding : Binding
    {
        private Control _target = null;
        protected string _propertyName = null;
        protected string _dataMember = null;
        public BoolBinding(string propertyName, object target, string dataMember) :
            base(propertyName, target, dataMember)
        {

            _propertyName = propertyName;
            _dataMember = dataMember;

            switch (target.GetType().Name)
            {
                case "TabPage":
                    break;
            }

            if (target is Panel tg)
                _target = tg;

            // SysAD.Info must already exist when a BoolBinding is built, because the constructor
            // subscribes to it.
            SysAD.Info.PropertyChanged += Info_PropertyChanged;
        }
        private void Info_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to the bound data member and only for the Enabled property; the stored
            // value must be a boxed bool, or the cast throws.
            if (e.PropertyName == _dataMember)
            {
                switch (_propertyName)
                {
                    case "Enabled":
                        _target.Enabled = (bool)SysAD.Info[_dataMember];
                        break;
                }
            }
        }
        protected override void OnBindingComplete(BindingCompleteEventArgs e)
        {
            base.OnBindingComplete(e);
        }
        protected override void OnFormat(ConvertEventArgs cevent)
        {
            base.OnFormat(cevent);
        }
        protected override void OnParse(ConvertEventArgs cevent)
        {
            base.OnParse(cevent);
        }
    }
}
