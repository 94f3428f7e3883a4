/*
 * Represents one catalogue entry: a Photo element whose Uri attribute holds its path relative to
 * PhotoDirectory, plus an ID, shooting data from Exif, and Lines, Texts and BlackBoards containers
 * for drawn annotations. CreatePaintImage renders the image and annotations into a 640-pixel-wide
 * JPEG named by the ID under SystemFiles/PrintPhoto, which PrintPath and GetImagePath prefer.
 * Renaming moves the file, keeps the earlier name in OldName and rewrites Uri; RevertName uses
 * OldName to go back. Use is checked against SysAD.Document by ID.
 */
using System;
using System.Xml;
using MinoLia.XmlExtension;
using System.Windows.Forms;

namespace SiteSurveyReportMaker.ReportDocument
{
    public class Photo:ItemBase
    {

        public Photo(XmlDocument doc):base("Photo",doc)
        {

        }

        /// <summary>
        /// Used by CPhotoData.GetItem: a new entry gets a fresh ID and the relative path.
        /// </summary>
        public Photo (XmlDocument doc,string RelativePath): base("Photo", doc)
        {
            ID = Guid.NewGuid();
            SetAttributeHelper("Uri", RelativePath);
           
        }
        public Uri AbsolutePath()
        {
            return new Uri(OriginalPath);
        }

        /// <summary>
        /// Prefers the rendered print copy and falls back to the original file; it never renders
        /// the copy itself.
        /// </summary>
        public string PrintPath {
            get {
                string PrinPhotoPath = SysAD.Info.DocumentDirectory.Combine(new string[] { "SystemFiles", "PrintPhoto", ID.ToString() + ".jpg" });
                if (System.IO.File.Exists(PrinPhotoPath))
                    return PrinPhotoPath;
              else return System.IO.Path.Combine(((CPhotoData)OwnerDocument).PhotoDirectory, ShortPath.Replace('/', System.IO.Path.DirectorySeparatorChar));
            }
        }

        /// <summary>
        /// Clears 遠景ID or 近景ID on every ControlPoint or Point in SysAD.Document that points at this
        /// photo, calling RevertName after each cleared reference. Both attribute names occur after
        /// position 0 of the query text, so IndexOf &gt; 0 tells the two kinds apart.
        /// </summary>
        public void RelationClear()
        {
            string[] ss = new string[] { string.Format("//ControlPoint[@遠景ID='{0}']", ID), string.Format("//ControlPoint[@近景ID='{0}']", ID), string.Format("//Point[@遠景ID='{0}']", ID), string.Format("//Point[@近景ID='{0}']", ID) };
            foreach (var s in ss)
            {
                foreach (System.Xml.XmlNode node in SysAD.Document.SelectNodes(s))
                {
                    if (node is PointBase pb)
                    {
                        if (s.IndexOf("遠景") > 0)
                        {
                            pb.遠景ID = null;
                            RevertName();
                        }
                        else if (s.IndexOf("近景") > 0)
                        {
                            pb.近景ID = null;
                            RevertName();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// With an OldName, setting FileName moves the file back. For example, b.jpg with OldName
        /// a.jpg moves to a.jpg and OldName becomes b.jpg. If a file exists at the resulting
        /// OriginalPath, OldName is emptied and the catalogue saved.
        /// </summary>
        public void RevertName()
        {
            if (OldName != "") FileName = OldName;
            if (System.IO.File.Exists(OriginalPath))
            {
                OldName = "";
              
                SysAD.PhotoData.SaveDocument();
            }
            
        }

        /// <summary>
        /// The getter turns the stored Uri back into a file path, so sub/a.jpg becomes
        /// PhotoDirectory\sub\a.jpg on Windows. The setter only stores the relative form of an
        /// absolute path and does not move the file.
        /// </summary>
        public string OriginalPath {
            get {

                return System.IO.Path.Combine(((CPhotoData)OwnerDocument).PhotoDirectory, ShortPath.Replace('/', System.IO.Path.DirectorySeparatorChar));
            }
            set
            {
                string path =  SysAD.PhotoData.GetRelativePath(value);
                SetAttributeHelper("Uri", path);
              
            }
        }

        public Guid ID { get { return GetAttributeHelper<Guid>("ID", null); }set { SetAttributeHelper("ID", value); } 
        }

        public string ShortPath {
            get { return GetAttributeHelper<string>("Uri",""); }
          
        }
        
        public string UsedType { get { return GetAttributeHelper<string>("UsedType", ""); } set { SetAttributeHelper("UsedType", value); } }

        /// <summary>
        /// Returns the single Lines child. When there is none, or more than one, a new plain
        /// element is appended and returned, so reading can change the document.
        /// </summary>
        public XmlElement Lines {
            get {
                XmlNodeList nl = SelectNodes("Lines");
                if (nl.Count == 1)
                {
                    return (XmlElement)nl[0];
                }
                else
                {

                    XmlElement lines = SysAD.PhotoData.CreateElement("Lines");
                    AppendChild(lines);
                    return lines;
                }
            }
        }
        public XmlElement Texts
        {
            get
            {
                XmlNodeList nl = SelectNodes("Texts");
                if (nl.Count == 1)
                {
                    return (XmlElement)nl[0];
                }
                else
                {

                    XmlElement texts = SysAD.PhotoData.CreateElement("Texts");
                    AppendChild(texts);
                    return texts;
                }
            }
        }
        public XmlElement BlackBoards
        {
            get
            {
                XmlNodeList nl = SelectNodes("BlackBoards");
                if (nl.Count == 1)
                {
                    return (XmlElement)nl[0];
                }
                else
                {

                    XmlElement texts = SysAD.PhotoData.CreateElement("BlackBoards");
                    AppendChild(texts);
                    return texts;
                }
            }
        }


        /// <summary>
        /// An existing print copy is reused as it is; rendering happens only when the file is
        /// absent.
        /// </summary>
        public string GetImagePath()
        {
           
           

           
            string PrinPhotoPath = SysAD.Info.DocumentDirectory.Combine(new string[] { "SystemFiles", "PrintPhoto", ID.ToString() + ".jpg" });
            if (!System.IO.File.Exists(PrinPhotoPath))
            {
                CreatePaintImage();
            }
            return PrinPhotoPath;
            
        }
        /// <summary>
        /// Scales to a 640-pixel width: a 4000×3000 photo gives magnification 0.16 and a 640×480
        /// bitmap. Blackboards, then lines, then texts are drawn with that same factor, so later
        /// kinds land on top.
        /// </summary>
        public void CreatePaintImage()
        {
            System.IO.MemoryStream fst = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(OriginalPath)); // 画像が使い続けるので閉じない
            System.Drawing.Image image = System.Drawing.Image.FromStream(fst);
            string PrinPhotoPath = SysAD.Info.DocumentDirectory.Combine(new string[] { "SystemFiles", "PrintPhoto", ID.ToString() + ".jpg" });

            float magnification = (float)640 / image.Size.Width;


            System.Drawing.SizeF iSize = new System.Drawing.SizeF(640, (float)image.Size.Height * magnification);
            //画像を保存するオブジェクト
            System.Drawing.Bitmap a4Bmp = new System.Drawing.Bitmap(
                  (int)iSize.Width, (int)iSize.Height);
            //画像のオプジェクト
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(a4Bmp);
            g.DrawImage(image, 0, 0, a4Bmp.Width, a4Bmp.Height);
            foreach (var xn in BlackBoards.ChildNodes)
            {
                if (xn is BlackBoard bb)
                {
                    bb.Draw(g, magnification);
                }
            }
            foreach (var xn in Lines.ChildNodes)
            {
                if (xn is LineShape ls)
                {
                    ls.Draw(g, magnification);
                }
            }

            foreach (var xn in Texts.ChildNodes)
            {
                if (xn is TextShape ts)
                {
                    ts.Draw(g, magnification);
                }
            }

            a4Bmp.Save(PrinPhotoPath, System.Drawing.Imaging.ImageFormat.Jpeg);




        }



        /// <summary>
        /// Moves the file to NewName in the same folder. When the new file exists, OldName gets the
        /// previous name, Uri the new relative path, and the catalogue is saved. Returns true once
        /// the move did not throw; returns false when the file is missing or an error was shown.
        /// </summary>
        public bool Rename(string NewName)
        {
            if (System.IO.File.Exists(OriginalPath))
            {
                try
                {
                    System.IO.FileInfo fi = new System.IO.FileInfo(OriginalPath);
                    string oldName = fi.Name;
                    System.IO.DirectoryInfo di = fi.Directory;

                    string newPath = System.IO.Path.Combine(di.FullName, NewName);
                    fi.MoveTo(newPath);
                    if (MinoLia.FileSystem.FileExists(newPath))
                    {
                        SetAttributeHelper("OldName", oldName);
                        SetAttributeHelper("Uri", SysAD.PhotoData.GetRelativePath(newPath));

                        SysAD.PhotoData.SaveDocument();

                    }
                    return true;
                }
                catch (Exception mes)
                {
                    MinoLia.MsgBox.Show(mes,"");
                }

            }
            return false;

        }

        public bool HasExifInfo { get { return  GetAttributeHelper<bool>("HasExifInfo",false); } set { SetAttributeHelper("HasExifInfo", value); } }

        public void LoadExifInfo() {
            LoadExifSub(new TargetObject.JpegExif(this.OriginalPath));
        }
        public void LoadExifInfo(System.Drawing.Bitmap bmp)
        {
            // The other JpegExif constructor reads from OriginalPath.
            LoadExifSub(bmp.PropertyItems.Length > 0 ? new TargetObject.JpegExif(bmp) : new TargetObject.JpegExif(OriginalPath)); // Mono はストリームから開いた画像に Exif を持たない
        }
        /// <summary>
        /// The three shooting values are copied from the Exif reader, and HasExifInfo is then
        /// marked true.
        /// </summary>
        protected void LoadExifSub(TargetObject.JpegExif exif)
        {
            撮影日 = exif.撮影日時;
            撮影方向 = exif.撮影方向;
            撮影方位 = exif.撮影方位;
            HasExifInfo = true;
        }
        /// <summary>
        /// When the attributes are missing, the defaults are null, -1 and 無し respectively.
        /// </summary>
        public DateTime? 撮影日 { get { return GetAttributeHelper<DateTime?>("撮影日", null); } set { SetAttributeHelper("撮影日", value); } }
        public float 撮影方向 { get { return GetAttributeHelper<float>("撮影方向", -1); } set { SetAttributeHelper("撮影方向", value); } }
        public string 撮影方位 { get { return GetAttributeHelper<string>("撮影方位", "無し"); } set { SetAttributeHelper("撮影方位", value); } }
        /// <summary>
        /// The getter is the file-name part of OriginalPath. The setter moves the file like Rename
        /// but does not save the catalogue and reports failure in a message box.
        /// </summary>
        public string FileName
        {
            get
            {
              System.IO.FileInfo fs = new System.IO.FileInfo(OriginalPath);
                return fs.Name;
            }
            set
            {
                System.IO.FileInfo fs = new System.IO.FileInfo(OriginalPath);
                string oldName = fs.Name;
                fs = null;

                try
                {
                    string newPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(OriginalPath), value);
                    System.IO.File.Move(OriginalPath, newPath);
                    if (MinoLia.FileSystem.FileExists(newPath))
                    {
                        SetAttributeHelper("OldName", oldName);
                        SetAttributeHelper("Uri", SysAD.PhotoData.GetRelativePath(newPath));
                        
                    }
                }
                catch (Exception mes)
                {
                    MinoLia.MsgBox.DebugShow(mes,"");
                    MinoLia.MsgBox.Show("名前変換に失敗しました。", "名前変換の失敗");
                }

                
            }
        }

        /// <summary>
        /// Includes the dot, for example .jpg; any exception from FileInfo yields an empty string.
        /// </summary>
        public string Extension {
            get {
                try
                {
                    System.IO.FileInfo fi = new System.IO.FileInfo(OriginalPath);
                    return fi.Extension;
                }
                catch
                {

                }
                return "";
            }
        }
        
        /// <summary>
        /// The getter asks SysAD.Document.UsedPhotoID; the setter ignores the value and only raises
        /// IsUsed so bindings read it again.
        /// </summary>
        public bool IsUsed { get {
               return SysAD.Document.UsedPhotoID(this.ID);
            } 
            set
            {
                this.OnPropertyChanged(this, "IsUsed");
            }

        }
        /// <summary>
        /// Written by Rename and the FileName setter, and emptied by RevertName.
        /// </summary>
        public string OldName
        {
            get { return GetAttributeHelper<string>("OldName", ""); }
            set { SetAttributeHelper("OldName", value); }
        
        }
    }
}
