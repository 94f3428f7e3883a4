/*
 * Keeps a list of recently opened or saved site folders as an XML document, stored in a file named
 * by _fileName inside a folder given by the caller. LoadUsedLIst must run first: it fixes
 * _UsedListPath and either loads the file or writes a new one with an empty SiteHistory root.
 * AddList appends History entries in memory only, so a caller must call SaveDocument to keep them.
 * The CreateElement override makes the document build SiteHistory and UsedHistory objects for
 * those element names.
 */
using System;
using System.Linq;
using System.Xml;
namespace SiteSurveyReportMaker
{
    /// <summary>
    /// 最近開いた、保存したフォルダを管理するための配列
    /// </summary>
    public class CUsedList : XmlDocument
    {
        protected string _UsedListPath = "";
        protected string _fileName = "SiteHistoryData.XML";
        public CUsedList() : base()
        {

        }
        /// <summary>
        /// アプリケーションのパス情報を指定し、最近開いたフォルダ情報を作成します。
        /// </summary>
        public void LoadUsedLIst(string ParentDirectoryPath)
        {
            // Every later ReLoad and SaveDocument without an argument uses this path.
            _UsedListPath = System.IO.Path.Combine(ParentDirectoryPath, _fileName);
            if (System.IO.File.Exists(_UsedListPath))
            {
                Load(_UsedListPath);
            }
            else
            {
                XmlDeclaration decl = CreateXmlDeclaration("1.0", "UTF-8", null);
                // The single-argument CreateElement goes through the override below, so the cast
                // yields a SiteHistory.
                SiteHistory RootNode = CreateElement("SiteHistory") as SiteHistory;
                AppendChild(decl);
                AppendChild(RootNode);
                SaveDocument(_UsedListPath);
            }
        }
        /// <summary>
        /// Reads the file again from _UsedListPath, so LoadUsedLIst has to have set that path
        /// first.
        /// </summary>
        public void ReLoad()
        {
            Load(_UsedListPath);
        }
        /// <summary>
        /// 開いた、保存したフォルダを登録する
        /// </summary>
        public UsedHistory AddList(Guid gID, string 名称, DateTime 作成日, string 工事番号, string DirectoryPath)
        {
            // Builds an XPath string literal. A path with an apostrophe is split into concat
            // parts, e.g. C:\a'b becomes concat('C:\a', "'", 'b'). A null path becomes '' and
            // matches an empty attribute.
            string PathLiteral = DirectoryPath != null && DirectoryPath.Contains("'")
                ? "concat('" + DirectoryPath.Replace("'", "', \"'\", '") + "')"
                : "'" + DirectoryPath + "'";
            XmlNode SelectedNode = SelectSingleNode("//History[@DirectoryPath=" + PathLiteral + "]");
            if (SelectedNode != null)
            {
                // If an entry with the same path already exists, it is returned unchanged and the
                // new name, date and number are not written to it.
                if (SelectedNode as UsedHistory != null)
                    return SelectedNode as UsedHistory;
            }
            UsedHistory NewNode = CreateElement("History") as UsedHistory;
            NewNode.ID = gID;
            NewNode.名称 = 名称;
            NewNode.作成日 = 作成日;
            NewNode.SetAttributeHelper("工事番号", 工事番号);
            NewNode.DirectoryPath = DirectoryPath;
            DocumentElement.AppendChild(NewNode);
            return NewNode;
        }
        public void SaveDocument(string ParentDirectoryPath = "")
        {
            // Any non-empty argument redirects the target to the file name under
            // SysAD.SystemConfigPath.
            if (ParentDirectoryPath != "")
                _UsedListPath = System.IO.Path.Combine(SysAD.SystemConfigPath, _fileName);
            Save(_UsedListPath);
        }
        public override XmlElement CreateElement(string prefix, string localName, string namespaceURI)
        {
            switch (localName)
            {
                case "SiteHistory":
                    return new SiteHistory(this);
                case "History":
                    return new UsedHistory(this);
                default: return base.CreateElement(prefix, localName, namespaceURI);
            }
        }
    }
}
