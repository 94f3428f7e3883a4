/*
 * Wraps one History element of the recent-folder document, storing each property as an XML
 * attribute through the ItemBase helpers. Date properties store only the date part, and a null
 * value writes an empty attribute. Exists and CreateTime append optional subfolder names to
 * DirectoryPath and query the file system for the result. CUsedList creates these objects and
 * looks them up by DirectoryPath.
 */
using System;
using System.Xml;
namespace SiteSurveyReportMaker
{
    /// <summary>
    /// 最近開いたフォルダの履歴情報を表す
    /// </summary>
    public class UsedHistory : ReportDocument.ItemBase
    {
        public UsedHistory(XmlDocument doc) : base("History", doc) { }

        public Guid ID
        {
            // Guid.NewGuid() is evaluated on every read, so each read supplies a different
            // fallback value. A stable ID depends on the setter having written one, as
            // CUsedList.AddList does.
            get { return GetAttributeHelper<Guid>("ID", Guid.NewGuid()); }
            set { SetAttributeHelper("ID", value); }
        }
        public string 工事番号
        {
            get { return GetAttributeHelper<string>("工事番号", ""); }
            set { SetAttributeHelper("工事番号", value); }
        }
        public string 名称
        {
            get { return GetAttributeHelper<string>("名称", ""); }
            set { SetAttributeHelper("名称", value); }
        }
        public DateTime? 作成日
        {
            get { return GetAttributeHelper<DateTime?>("作成日", null); }
            set
            {
                // The time of day is dropped, so a value taken late in the day is stored as
                // midnight of that day.
                if (value.HasValue)
                {
                    SetAttributeHelper("作成日", value.Value.Date);
                }
                else
                {
                    SetAttributeHelper("作成日", "");
                }
            }
        }
        public DateTime? 更新日
        {
            get { return GetAttributeHelper<DateTime?>("更新日", null); }
            set
            {
                if (value.HasValue)
                {
                    SetAttributeHelper("更新日", value.Value.Date);
                }
                else
                {
                    SetAttributeHelper("更新日", "");
                }
            }
        }
        public string DirectoryPath
        {
            get { return GetAttributeHelper<string>("DirectoryPath", null); }
            set { SetAttributeHelper("DirectoryPath", value); }
        }
        /// <summary>
        /// Subfolder names are combined in order. With no arguments it checks DirectoryPath itself,
        /// and Directory.Exists returns false for a null path.
        /// </summary>
        public bool Exists(params string[] SubItems)
        {
            string Path = DirectoryPath;
            foreach (string sub in SubItems)
                Path = System.IO.Path.Combine(Path, sub);
            return System.IO.Directory.Exists(Path);
        }
        public DateTime? CreateTime(params string[] SubItems)
        {
            string Path = DirectoryPath;
            foreach (string sub in SubItems)
                Path = System.IO.Path.Combine(Path, sub);
            // Returns the local creation time, or null when the combined folder does not exist.
            if (System.IO.Directory.Exists(Path))
            {
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(Path);
                return di.CreationTime;
            }
            else return null;
        }

        /// <summary>
        /// History entries supply no key and are found by DirectoryPath instead.
        /// </summary>
        public override object GetKey()
        {
            return null;
        }
    }
}
