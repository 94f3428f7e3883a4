/*
 * Holds application-wide static state: the trial flag, the main form, the open document and photo
 * data, ribbon pages, and paths for configuration data. LoadSiteDocument opens a folder and builds
 * the photo data and document from it. It puts them into shared state, then reinitialises the main
 * form, the land selector and every page. Info and Infomation share one lazily created Infomation
 * object, so Document always reflects the document last stored there. HtmlWrapper gathers
 * disposable objects so they can be released together.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker
{
    public static class SysAD
    {
        #region -static-

        /// <summary>
        /// 試用版か判定するbool型
        /// </summary>
        public static bool TrialMode { get => mvarTrial; set => mvarTrial = value; }
        private static bool mvarTrial = false;
        public static TabControlCollection TabCtrlCollection = new TabControlCollection();


        public static CPhotoData PhotoData;
        /// <summary>
        /// Reads through Infomation each time, so it changes when LoadSiteDocument stores a new
        /// document.
        /// </summary>
        public static CDocument Document { get => Infomation.Document; }
        public static MainForm MainForm;

        /// <summary>
        /// Requires MainForm to be assigned first. Before that, reading this throws a
        /// NullReferenceException.
        /// </summary>
        public static MinoLia.CustomControl.ToolStripRibbonControl MainRibbon { get => MainForm.RibbonCtrl; }

        public static TabControlEX SideToolTab;
        private static CPages pages;
        /// <summary>
        /// Created on first access and then reused for every later call.
        /// </summary>
        public static CPages Pages
        {
            get
            {
                if (pages == null)
                {
                    pages = new CPages();
                }
                return pages;
            }
        }
        private static HtmlWrapper mvarHtmlWrapper = new HtmlWrapper();
        public static HtmlWrapper 土地実地HtmlWrapper { get => mvarHtmlWrapper; }

        /// <summary>
        /// USBに保存されているプロテクトファイルのパスを返す
        /// </summary>
        public static string USBProtectFile { get => _USBProtectFile; set => _USBProtectFile = value; }
        private static string _USBProtectFile;

        /// <summary>
        /// 現在作成する実地調査書のID
        /// </summary>
        public static Guid 実地調査書CreateID { get; set; }

        /// <summary>
        /// DirectoryNameの情報からドキュメントデータを記録するためのフォルダを探索して接続する
        /// </summary>
        public static bool LoadSiteDocument(string DirectoryName)
        {

            Boolean isDocument;//得られた実地調査書が有効か返してくれる
            // The constructor reports through isDocument whether the folder holds a usable survey
            // document. When it does not, the method returns false before any shared state
            // changes.
            DocumentDirectory doc = new DocumentDirectory(DirectoryName, DirectoryOpenMode.Open, out isDocument);

            if (isDocument)
            {
                // 読めない時（現場でないData.XML）は例外になり、開いている現場はそのまま
                CPhotoData photoData = new CPhotoData(doc);
                CDocument document = new CDocument(doc);
                if (document.SelfCheck() == false)
                { }
                // These assignments run only after both constructors have returned, so the three
                // values are replaced together.
                Info.DocumentDirectory = doc;
                PhotoData = photoData;
                Infomation.Document = document;
            }
            else return false;
            // The main form is reinitialised before the land selector is rebound to the new
            // document's land table.
            MainForm.InitDocumentSetting();
            // If the ribbon item does not host a ComboBox, binding is skipped and pages are still
            // initialised.
            var SelectedLand = Info.SelectedLandComboBox.Control as ComboBox;
            if (SelectedLand != null)
            {
                SelectedLand.DisplayMember = "地番";
                SelectedLand.ValueMember = "ID";
                SelectedLand.DataSource = Document.Lands.Table;
                Document.Lands.SetTableData();
            }

            // Each registered page reloads from the new document. Exceptions from any step
            // propagate instead of returning false.
            foreach (MinoLia.CustomControl.Ribbon.PageBase CtrlBase in Pages.Values)
            {
                CtrlBase.InitDocumentData();
            }
            return true;

        }

        /// <summary>
        /// ドキュメントの情報を取得、または更新する
        /// </summary>
        public static Infomation Info
        {
            // Same backing field as Infomation below, so both properties return one object.
            get
            {
                if (_infomation == null)
                    _infomation = new Infomation();
                return _infomation;
            }
        }

        private static Infomation _infomation = null;
        /// <summary>
        /// もしドキュメントの情報を取得、または更新するとInfomation型を返す。
        /// </summary>
        public static Infomation Infomation
        {
            get
            {
                if (_infomation == null)
                    _infomation = new Infomation();
                return _infomation;
            }
        }

        static Image _NoSelectImage = null;
        public static Image NoSelectImage
        {
            get
            {
                // Built once and cached. It is a transparent 300x200 bitmap with white centred
                // text, and every caller gets the same instance.
                if (_NoSelectImage == null)
                {
                    _NoSelectImage = new Bitmap(300, 200);

                    System.Drawing.StringFormat sformat = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
                    Graphics g = Graphics.FromImage(_NoSelectImage);
                    g.DrawString("画像が設定されていません", new Font("MS UI Gothic", 12), Brushes.White, new Rectangle(0, 0, _NoSelectImage.Width, _NoSelectImage.Height), sformat);
                }
                return _NoSelectImage;
            }
        }

        public static bool IsClickOnceDeployed
        {
            get
            {
                // The Mono comment covers the catch. Accessing the type from a separate
                // non-inlined method keeps the load failure inside this try block instead of at
                // JIT compilation of this getter.
                try { return IsNetworkDeployed(); }
                catch (TypeLoadException) { return false; }  // Mono には ApplicationDeployment がない
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static bool IsNetworkDeployed() => System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed;

        public static string SystemConfigPath
        {
            get
            {
                // With a single argument Path.Combine returns UserAdminToos unchanged. Outside
                // ClickOnce the executable's folder is used.
                if (IsClickOnceDeployed)
                    return Path.Combine(UserAdminToos);
                else
                    return MinoLia.ADSystem.GetExePath("");
            }
        }
        public static string UserAdminToos
        {
            get
            {
                // The folder under the user's roaming application data is created if missing, on
                // every read.
                string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Youchi");
                if (!Directory.Exists(DataFolder))
                {
                    Directory.CreateDirectory(DataFolder);
                }
                return DataFolder;
            }
        }
        #endregion
    }
    public class HtmlWrapper : List<IDisposable>
    {
        /// <summary>
        /// Disposes each item. An exception from one item is shown by DebugShow and does not stop
        /// the rest. Clearing afterwards means a later call does not dispose the same objects
        /// again.
        /// </summary>
        public void AllDispose()
        {
            foreach (IDisposable item in this)
            {
                try
                {
                    item.Dispose();
                }
                catch (Exception ex)
                {
                    MinoLia.MsgBox.DebugShow(ex, "");
                }

            }
            Clear();
        }
        public HtmlWrapper() : base() { }
    }
}
