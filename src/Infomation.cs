/*
 * Holds the application's shared state: the current land, lot, point, person, picture folder and
 * ribbon page, a few UI helpers and configuration objects built on first use, and properties that
 * read and write named attributes on the open document through SysAD.Document. Selection setters
 * raise OnPropertyChanged so bound views refresh. SelectedLand also keeps a combo box in step and
 * raises "IsSelected" on both the newly chosen land and the land it replaces. Document-backed
 * properties use null-conditional access, so they yield null or a fixed default when no document
 * is open. The file also holds generated resource and settings classes, a document parameter
 * indexer and a marker attribute.
 */
using System;
using System.Data;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;


using MinoLia;
using MinoLia.Windows;
using MinoLia.CustomControl.Ribbon;

using SiteSurveyReportMaker.Pages.Photo;
using SiteSurveyReportMaker.ReportDocument;
using SiteSurveyReportMaker.Pages.Files;
using SiteSurveyReportMaker.Pages;
using SiteSurveyReportMaker.SystemAdmin;
using SiteSurveyReportMaker.TargetObject;

namespace SiteSurveyReportMaker
{
    namespace Properties
    {
        /// <summary>
        /// Generated accessor; the ResourceManager it hands out looks up
        /// "SiteSurveyReportMaker.Properties.Resources" in this assembly.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal class Resources
        {
            private static global::System.Resources.ResourceManager resourceMan;

            private static global::System.Globalization.CultureInfo resourceCulture;

            internal Resources()
            {
            }

            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
            internal static global::System.Resources.ResourceManager ResourceManager
            {
                get
                {
                    // Built on the first read only; every later read returns the same manager.
                    if (resourceMan == null)
                    {
                        global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SiteSurveyReportMaker.Properties.Resources", typeof(Resources).Assembly);
                        resourceMan = temp;
                    }
                    return resourceMan;
                }
            }

            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
            internal static global::System.Globalization.CultureInfo Culture
            {
                get
                {
                    // Only stored here; null until something assigns a culture.
                    return resourceCulture;
                }
                set
                {
                    resourceCulture = value;
                }
            }
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.7.0.0")]
        internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
        {
            public static Settings Default
            {
                get
                {
                    return defaultInstance;
                }
            }

            public Settings()
            {
            }
            /// <summary>
            /// Default is one shared instance wrapped by ApplicationSettingsBase.Synchronized,
            /// created when the class is first used.
            /// </summary>
            private static Settings defaultInstance = (Settings)global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings());
        }
    }

    /// <summary>
    /// アプリケーションルートインスタンス
    /// </summary>
    public class Infomation : SystemInfomation
    {
        #region var
        protected FileSelecter _fileSelecter;
        protected DocumentDirectory _documentDirectory;
        private DataDesigns _dataDesigns;
        protected CUsedList _siteHistoryData;
        private ToolStripLotListContainer _LotListContainer;
        protected SideTabControl _SideTabControl;
        protected ToolStripComboBox _SelectedLandComboBox;
        /// <summary>
        /// Mirrored by the selected value of SelectedLandComboBox; change it only through the
        /// SelectedLand setter so both stay in step.
        /// </summary>
        protected CLand _SelectedLand;
        protected Lot _SelectedLot;
        protected CPoint _SelectedPoint;
        public PictureDirectoryNode _selectedPictureDirectory;
        protected CPerson _SelectedPerson;
        private RibbonPage _selectedRibbon;
        protected SubPages _subPages;
        #endregion
        #region コンストラクタ
        public Infomation()
        {
        }
        #endregion

        #region 読み取り専用プロパティ
        /// <summary>
        /// ファイルセレクト情報
        /// </summary>
        public FileSelecter FileSelecter
        {
            get { return _fileSelecter; }
            set { _fileSelecter = value; }
        }

        /// <summary>
        /// 作業フォルダのフォルダ名
        /// </summary>
        public DocumentDirectory DocumentDirectory
        {
            get { return _documentDirectory; }
            set { _documentDirectory = value; }
        }

        /// <summary>
        /// 使用履歴
        /// </summary>
        public CUsedList UsedList
        {
            get
            {
                // The first read creates the list and loads it from SysAD.SystemConfigPath; later
                // reads return that same list without reloading.
                if (_siteHistoryData == null)
                {
                    _siteHistoryData = new CUsedList();
                    _siteHistoryData.LoadUsedLIst(SysAD.SystemConfigPath);
                }
                return _siteHistoryData;
            }
        }

        /// <summary>
        /// システム環境データ
        /// </summary>
        public DataDesigns DataDesigns
        {
            get
            {
                // Loaded once from DataDesigns.XML, with the path resolved by ADSystem.GetExePath;
                // later reads reuse the loaded document.
                if (_dataDesigns == null)
                {
                    _dataDesigns = new DataDesigns();
                    _dataDesigns.Load(ADSystem.GetExePath("DataDesigns.XML"));
                }
                return _dataDesigns;
            }
        }
        #endregion

        public ToolStripLotListContainer LotListContainer
        {
            get 
            {if (_LotListContainer == null) _LotListContainer = new ToolStripLotListContainer() { Dock = DockStyle.Fill };
                return _LotListContainer; }
        }
        
        public SideTabControl SideTabControl
        {
            get {return _SideTabControl; }
            set { _SideTabControl = value; }
        }
        public ToolStripComboBox SelectedLandComboBox
        {
            get
            {
                if (_SelectedLandComboBox == null)
                {
                    // The handler is attached only when the combo is created, so it is never
                    // hooked twice.
                    _SelectedLandComboBox = new ToolStripComboBox();
                    _SelectedLandComboBox.SelectedIndexChanged += _SelectedLandComboBox_SelectedIndexChanged;
                }
                return _SelectedLandComboBox;
            }
        }

        void _SelectedLandComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Items must be DataRowView rows with an "ID" column holding a Guid; any other item,
            // or an ID that does not parse, is ignored.
            DataRowView drv = _SelectedLandComboBox.SelectedItem as DataRowView;
            if (drv != null && Guid.TryParse(drv["ID"].ToString(), out Guid ID))
            {
                // Reassigns only when the ID differs. The SelectedLand setter stores the land
                // before it sets cb.SelectedValue, so the change event that assignment fires sees
                // an equal ID and does not call the setter again.
                if (_SelectedLand == null || ID != SelectedLand.ID)
                {
                    SelectedLand=SysAD.Document.Lands.GetLand(ID);
                }
            }
        }
        public CLand SelectedLand
        {
            get { return _SelectedLand; }
            set
            {
                // Three cases. A non-null land with a different ID is stored, the combo is synced
                // and notifications are raised. Null clears the selection and notifies. A land
                // with the same ID leaves the stored object unchanged. After that, the previous
                // land gets an "IsSelected" notification whenever it is not the same object as the
                // value passed in.
                CLand oldLand=_SelectedLand;
                if (value != null && (_SelectedLand == null || _SelectedLand.ID != value.ID))
                {
                    _SelectedLand = value;
                    // Reading SelectedLandComboBox creates the combo if it does not exist yet.
                    if (SelectedLandComboBox.Control is ComboBox cb)
                    {
                        cb.SelectedValue = _SelectedLand.ID;
                    }
                    // Raised after _SelectedLand is updated, so a handler that reads the selection
                    // sees the new land.
                    value.Land.OnPropertyChanged(value.Land, "IsSelected");
                    OnPropertyChanged("SelectedLand");
                }
                else if (value == null)
                {
                    _SelectedLand = value;
                    OnPropertyChanged("SelectedLand");
                }
                if (oldLand != null && oldLand != value)
                {
                    oldLand.Land.OnPropertyChanged(oldLand.Land, "IsSelected");
                }

            }
        }
        public Lot SelectedLot
        {
            get { return _SelectedLot; }
            set 
            {
                _SelectedLot = value;
                // Both names are raised because IsLotSelected is computed from _SelectedLot and
                // bindings to it must refresh too.
                OnPropertyChanged("SelectedLot", "IsLotSelected");
            }
        }

        public bool IsLotSelected
        {
            get { return _SelectedLot != null; }
            set
            {
            }
        }

        public CPoint SelectedPoint
        {
            get { return _SelectedPoint; }
            set
            {
                _SelectedPoint = value;
                // Raises IsPointSelected as well, since that value is derived from _SelectedPoint.
                OnPropertyChanged("SelectedPoint", "IsPointSelected");
            }
        }

        public bool IsPointSelected
        {
            get { return _SelectedPoint != null; }
            set
            {
            }
        }


        public Photo SelectedPicture
        {
            // Not stored here; reads and writes go straight to SysAD.MainForm, so this class
            // raises no property change for pictures.
            get => SysAD.MainForm.SelectedPicture; 
            set => SysAD.MainForm.SelectedPicture = value; 
        }

        public PictureDirectoryNode SelectedPictureDirectory
        {
            get => _selectedPictureDirectory; 
            set
            {
                _selectedPictureDirectory = value;
                OnPropertyChanged("SelectedPictureDirectory");
            }
        }

        public CPerson SelectedPerson
        {
            get { return _SelectedPerson; }
            set
            {
                _SelectedPerson = value;
                OnPropertyChanged("SelectedPerson");
            }
        }

        public RibbonPage SelectedRibbon
        {
            get { return _selectedRibbon; }
            set
            {
                _selectedRibbon = value;
                OnPropertyChanged("SelectedRibbon");
            }
        }

        public SubPages SubPages
        {
            get { return _subPages; }
            set { _subPages = value; }
        }
        public PanelImport ProgressPanel
        {
            get 
            {
                // Reading this property changes the UI. It activates the "RibbonFile1" ribbon and
                // makes the "インポート/エクスポート" list item visible before looking the item up.
                SysAD.MainRibbon.SetActiveRibbon("RibbonFile1");

                PageFiles pgFile=SysAD.Pages["PageFiles"] as PageFiles;

                pgFile.list.SetItemVisible("インポート/エクスポート");
                ListViewItemEX itemEX = pgFile.list.Items["インポート/エクスポート"] as ListViewItemEX;
                // Pending window messages are processed here so the switch above takes effect
                // before the panel is returned.
                Application.DoEvents();
                // Returns null when the item's control is not a PanelImport.
                return itemEX.Control as PanelImport;
            }
        }

        public string 求積地接頭
        {
            // Stored as an attribute on the document's Lots collection; null when no document is
            // open.
            get { return SysAD.Document?.Lots.GetAttributeHelper<string>("求積地接頭"); }
            set { SysAD.Document?.Lots.SetAttributeHelper("求積地接頭", value); }
        }
        public string 求積地接尾
        {
            get { return SysAD.Document?.Lots.GetAttributeHelper<string>("求積地接尾"); }
            set { SysAD.Document?.Lots.SetAttributeHelper("求積地接尾", value); }
        }
        public string 残地接頭
        {
            get { return SysAD.Document?.Lots.GetAttributeHelper<string>("残地接頭"); }
            set { SysAD.Document?.Lots.SetAttributeHelper("残地接頭",value); }
        }
        public string 残地接尾
        {
            get { return SysAD.Document?.Lots.GetAttributeHelper<string>("残地接尾"); }
            set { SysAD.Document?.Lots.SetAttributeHelper("残地接尾", value); }
        }

        public string 初期杭状態
        {
            // Passes "新設" to GetAttributeHelper as its second argument. 初期杭種類 below passes "木杭"
            // the same way.
            get { return SysAD.Document?.Lots.GetAttributeHelper<string>("初期杭状態", "新設"); }
            set { SysAD.Document?.Lots.SetAttributeHelper("初期杭状態", value); }
        }
        public string 初期杭種類
        {
            get { return SysAD.Document?.Lots.GetAttributeHelper<string>("初期杭種類", "木杭"); }
            set { SysAD.Document?.Lots.SetAttributeHelper("初期杭種類", value); }
        }
        public string 遠景写真接尾
        {
            // These three suffix values live on the Points collection rather than Lots, each with
            // its own second argument: "F", "N" and "T".
            get { return SysAD.Document?.Points.GetAttributeHelper<string>("遠景写真接尾","F"); }
            set { SysAD.Document?.Points.SetAttributeHelper("遠景写真接尾", value); }
        }
        public string 近景写真接尾
        {
            get { return SysAD.Document?.Points.GetAttributeHelper<string>("近景写真接尾","N"); }
            set { SysAD.Document?.Points.SetAttributeHelper("近景写真接尾", value); }
        }
        public string 立会写真接尾
        {
            get { return SysAD.Document?.Points.GetAttributeHelper<string>("立会写真接尾","T"); }
            set { SysAD.Document?.Points.SetAttributeHelper("立会写真接尾", value); }
        }

        public int 画像表示数
        {
            // The null-conditional call yields an int?, so `?? 4` makes the value 4 when no
            // document is open.
            get { return SysAD.Document?.Lots.GetAttributeHelper<int>("画像表示数", 4) ?? 4; }
            set { SysAD.Document?.Lots.SetAttributeHelper("画像表示数", value); }
        }

        /// <summary>
        /// DocumentParams keeps no state and resolves SysAD.Document on every access, so this
        /// single instance keeps working after another document is opened.
        /// </summary>
        protected DocumentParams _params=new DocumentParams();
        public DocumentParams Params
        {
            get
            {
                return _params;
            }
            set 
            {
                
            }
        }     
    }

    public class DocumentParams
    { 
        public DocumentParams() { }
        public object this[string Name]
        {
            get
            {
                // Returns null when no document is open; otherwise it asks the Information
                // attributes for Name as a string.
                return SysAD.Document?.Information.GetAttributeHelper<string>(Name);
            }
            set 
            {
                // Does nothing when no document is open.
                SysAD.Document?.Information.SetAttributeHelper(Name,value);
            }
        }
    }


    /// <summary>
    /// Carries one flag; it can be applied several times to a class, struct or property and is not
    /// inherited by derived types.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property,AllowMultiple = true,Inherited = false)]
    public class MultiLineTextAttribute : Attribute
    {
        public MultiLineTextAttribute(bool value)
        {
            Value = value;
        }
        public bool Value { get; }
    }
}
