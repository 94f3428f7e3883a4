/*
 * Base class for folders rooted at _absolutePath, which defaults to "". Names are joined under
 * that root with Path.Combine to check whether a folder exists, create folders and list
 * subfolders.
 */
using System.IO;

namespace SiteSurveyReportMaker.ReportDocument
{
    public abstract class UserDirectory
    {
        protected string _absolutePath = "";

        public UserDirectory()
        {
        }
        public UserDirectory(string absolutePath)
        {
            _absolutePath = absolutePath;
        }

        public bool DirectoryExists(params string[] DirectoryNames)
        {
            return Directory.Exists(Combine(DirectoryNames));
        }

        /// <summary>
        /// Walks the names one level at a time and creates each missing level. For example,
        /// ("a","b") creates root\a and then root\a\b.
        /// </summary>
        public void CreateSubDirectory(params string[] DirectoryNames)
        {
            string DirectoryPath = _absolutePath;
            foreach (string name in DirectoryNames)
            {
                DirectoryPath = Path.Combine(DirectoryPath, name);
                if( ! Directory.Exists(DirectoryPath))
                    Directory.CreateDirectory(DirectoryPath);
            }
        }
        /// <summary>
        /// The whole string is passed as one segment, so it may itself contain separators.
        /// </summary>
        public void CreateSubDirectory(string SubDirectoryPath)
        {
            CreateSubDirectory(new string[] { SubDirectoryPath });
        }

        public DirectoryInfo[] GetDirectories(string SearchPattern="")
        {
            DirectoryInfo di = new DirectoryInfo(_absolutePath);
            // An empty pattern lists every subdirectory; otherwise the pattern filters them by
            // name.
            if (SearchPattern == "") return di.GetDirectories();
            else return di.GetDirectories(SearchPattern);
        }

        public string Combine(params string[] DirectoryNames)
        {
            string DirectoryPath = _absolutePath;
            foreach (string name in DirectoryNames)
            {
                // Path.Combine discards everything before a segment that is an absolute path.
                DirectoryPath = Path.Combine(DirectoryPath, name);
            }
            return DirectoryPath;
        }
        
        public string AbsolutePath
        {
            get { return _absolutePath; }
            set { _absolutePath = value; }
        }
    }
}
