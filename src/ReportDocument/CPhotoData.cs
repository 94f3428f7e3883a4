/*
 * Keeps the photo catalogue, PhotoData.xml in the Photos folder, as an XML document whose Photo,
 * shape and blackboard elements are created as typed classes. Photos are keyed by a path relative
 * to PhotoDirectory. GetItem converts an image path to that form and returns the matching Photo,
 * ignoring letter case, or appends a new one and marks the catalogue changed. SaveDocument writes
 * the file and resets the changed flag.
 */
using System;
using System.Linq;
using System.IO;
using System.Xml;
using MinoLia.XmlExtension;

namespace SiteSurveyReportMaker.ReportDocument
{
    public class CPhotoData : System.Xml.XmlDocument
    {
        protected string _photoDirectory;

        public string PhotoDirectory { get { return _photoDirectory; } }

        bool _isChanged = false;

        /// <summary>
        /// Empty catalogue with only the root element; PhotoDirectory stays null.
        /// </summary>
        public CPhotoData():base()
        {
            XmlDeclaration dec = CreateXmlDeclaration("1.0", "UTF-8", null);
            // base.CreateElement(string) still calls the override below, so the root is a
            // PhotoInformation.
            XmlElement el2 = base.CreateElement("PhotoInformation");
            AppendChild(dec);
            AppendChild(el2);
        }
        /// <summary>
        /// Uses the first Photos subdirectory. If it holds PhotoData.xml, that file is loaded;
        /// otherwise an empty catalogue is started. When no Photos folder exists, PhotoDirectory is
        /// set to the combined Photos path.
        /// </summary>
        public CPhotoData(DocumentDirectory directory)
        {

            DirectoryInfo[] s = directory.GetDirectories("Photos");
            if (s.Length > 0)
            {
                if (s[0].GetFiles("PhotoData.xml").Length > 0)
                {
                    _photoDirectory = s[0].FullName;
                    Load(s[0].GetFiles("PhotoData.xml")[0].FullName);
                }
                else
                {
                    _photoDirectory = s[0].FullName;
                    XmlDeclaration dec = CreateXmlDeclaration("1.0", "UTF-8", null);
                    XmlElement el2 = base.CreateElement("PhotoInformation");
                    AppendChild(dec);
                    AppendChild(el2);
                }


            }
            else
            {
                _photoDirectory = directory.Combine("Photos");
                XmlDeclaration dec = CreateXmlDeclaration("1.0", "UTF-8", null);
                XmlElement el2 = base.CreateElement("PhotoInformation");
                AppendChild(dec);
                AppendChild(el2);

            }
        }

        /// <summary>
        /// Returns null unless exactly one Photo carries the ID, so a duplicated ID also gives
        /// null.
        /// </summary>
        public Photo GetPhoto(Guid ID)
        {
            XmlNodeList nl = DocumentElement.SelectNodes(string.Format("//Photo[@ID='{0}']", ID));
            if (nl.Count == 1)
            {
                return (Photo)nl[0];
            }
            else return null;
        }
        /// <summary>
        /// Both the stored Uri and the looked-up path are lowercased, but translate only covers A
        /// to Z. Unless exactly one entry matches, a new Photo with a fresh ID is appended. With
        /// bSave false nothing is written and IsChanged stays true until SaveDocument.
        /// </summary>
        public Photo GetItem(string ImagePath, bool bSave) {

       
      
            string relativePath =  GetRelativePath(ImagePath);
          
            XmlNodeList nl = DocumentElement.SelectNodes("//Photo[translate(@Uri, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz')=" + ToXPathLiteral(relativePath.ToLower()) + "]");
            if (nl.Count == 1)
            {
                return (Photo)nl[0];
            }
            else
            {
                Photo photo = new Photo(this, relativePath);
                DocumentElement.AppendChild(photo);
                _isChanged = true;
                if (bSave) SaveDocument("");
                return photo;
            }


  
        }

        /// <summary>
        /// XPath 1.0 literals have no escape for quotes, so a value with an apostrophe is split
        /// into concat pieces. For example, it's becomes concat('it', "'", 's').
        /// </summary>
        private static string ToXPathLiteral(string value)
        {
            if (!value.Contains("'")) return "'" + value + "'";
            return "concat('" + value.Replace("'", "', \"'\", '") + "')";
        }

        public bool IsChanged { get { return _isChanged; } }

        /// <summary>
        /// An empty argument saves under SysAD.Info.DocumentDirectory's Photos folder; any other
        /// value is a parent directory.
        /// </summary>
        public void SaveDocument(string ParentDirectoryPath =  "")
        {
            if (ParentDirectoryPath != "") Save(System.IO.Path.Combine(ParentDirectoryPath, "Photos", "PhotoData.xml"));
            else Save(SysAD.Info.DocumentDirectory.Combine(new string[] { "Photos", "PhotoData.xml" }));
            _isChanged = false;
        }

        /// <summary>
        /// GLine elements map to LineShape. TextShape is built with fixed constructor arguments.
        /// </summary>
        public override XmlElement CreateElement(string prefix, string localName, string namespaceURI)
        {
            switch (localName)
            {
                case "PhotoInformation":
                    return new PhotoInformation(this);
                case "Photo":
                    return new Photo(this);
                case "GLine":
                    return new LineShape(this);
                case "TextShape":
                    return new TextShape(this, "", 0, 0, 10, "White", true, 0);
                case "BlackBoard":
                    return new BlackBoard(this);

            }


            return base.CreateElement(prefix, localName, namespaceURI);
        }

        /// <summary>
        /// The trailing backslash makes the base a directory, so C:\s\Photos\sub\a.jpg relative to
        /// C:\s\Photos gives sub/a.jpg. Callers turn the forward slashes back into the OS
        /// separator.
        /// </summary>
        public string GetRelativePath(string ImageFullPath)
        {
            Uri baseUri = new Uri(_photoDirectory + @"\");

            return baseUri.MakeRelativeUri(new Uri(ImageFullPath)).ToString();

        }
    }


   
}
