/*
 * Represents a file-system directory as a WinForms tree node and links the JPEG photos under it to
 * survey records in the loaded document by file name. AttachPointList walks the directory tree
 * depth-first through FolderSub and then saves the photo data. For each JPEG that already has a
 * photo item, FolderSub first checks whether exactly one point or control point already refers to
 * the photo, and otherwise matches file-name suffixes to point, control-point and structure-point
 * names. Existing photo links are left in place, and duplicate witness-photo entries are not
 * added.
 */
using SiteSurveyReportMaker.ReportDocument;
using System;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using MinoLia;

namespace SiteSurveyReportMaker
{
    public class PictureDirectoryNode :System.Windows.Forms.TreeNode
    {
        protected string _path;
        public PictureDirectoryNode(DirectoryInfo  pInfo)
        {
            // Only the full path is kept; Info, SubDirectories and GetFiles create a new
            // DirectoryInfo from it on each call, so they show the disk as it is at the time of
            // the call.
            _path = pInfo.FullName;
            this.Name = pInfo.Name;
            this.Text = pInfo.Name;
            
        }
        public PictureDirectoryNode(string path)
        {
            if (path != null)
            {
                var info = new DirectoryInfo(path);
                _path = path;
                this.Name = info.Name;
                this.Text = info.Name;
            }
            else
            {
                // On a null path the node is still created, with no name or text and with _path
                // left null.
                MsgBox.ErrorMessage("PathにNullが含まれます。", "エラー");
            }
        }
        public DirectoryInfo Info { get => new DirectoryInfo(_path); }
        public DirectoryInfo[] SubDirectories { get
            {
                DirectoryInfo dInfo = new DirectoryInfo(_path);
                return dInfo.GetDirectories();
            } }

        public FileInfo[] GetFiles()
        {
            DirectoryInfo dInfo = new DirectoryInfo(_path);
            return dInfo.GetFiles();
        }
        public  void AttachPointList()
        {
            DirectoryInfo dInfo = new DirectoryInfo(_path);
            // Processing finishes before SaveDocument, so every link made during the walk is saved
            // in one step and the message appears only after saving.
            FolderSub(dInfo);
            SysAD.PhotoData.SaveDocument();
            MsgBox.Show("終了しました。","名前による写真との関連付け");

        }
        public void FolderSub(DirectoryInfo info)
        {
            Photo photoData = null;
            // Subdirectories are handled before this directory's own files, so the deepest folders
            // are processed first.
            foreach ( var di in info.GetDirectories())
            {
                FolderSub(di);
            }
            foreach( var fi in info.GetFiles())
            {
                switch( fi.Extension.ToLower())
                {
                    case ".jpg":
                    case ".jpeg":
                        // Lowercased name without its extension; "P12A.JPG" becomes "p12a". The
                        // later suffix and XPath comparisons rely on this lowercase form.
                        string filename = fi.Name.Substring(0, fi.Name.Length - fi.Extension.Length).ToLower();
                        // The false argument is passed through to GetItem as is. Files for which
                        // GetItem returns null are skipped entirely.
                        if( ( photoData = SysAD.PhotoData.GetItem(fi.FullName, false)) != null)
                        {
                            if (!photoData.HasExifInfo)
                            {
                                // Exif data is read from a Bitmap opened on the file only when the
                                // photo lacks it, and the stream is closed after LoadExifInfo.
                                FileStream read_stream = new FileStream(fi.FullName, FileMode.Open, FileAccess.Read);
                                Bitmap bmp = new Bitmap(read_stream);
                                if (!photoData.HasExifInfo) photoData.LoadExifInfo(bmp);
                                read_stream.Close();
                            }
                            // If exactly one point or control point already refers to this photo's
                            // ID as its far or near photo, only UsedType is set and no name
                            // matching takes place.
                            if (SysAD.Document.Points.SelectNodes($"Point[@遠景ID='{photoData.ID}']").Count == 1) photoData.UsedType = "境界点";
                            else if (SysAD.Document.Points.SelectNodes($"Point[@近景ID='{photoData.ID}']").Count == 1) photoData.UsedType = "境界点";
                            else if (SysAD.Document.Detail.ControlPoints.SelectNodes($"ControlPoint[@遠景ID='{photoData.ID}']").Count == 1) photoData.UsedType = "基準点";
                            else if (SysAD.Document.Detail.ControlPoints.SelectNodes($"ControlPoint[@近景ID='{photoData.ID}']").Count == 1) photoData.UsedType = "基準点";
                            else
                            {
                                string fn_ex = filename;
                                // Cuts the name at "(" when that character is at index 2 or later,
                                // so "abc(2)" becomes "abc" while "a(1)" stays as it is. Only the
                                // witness-photo match uses this shortened name.
                                if(fn_ex.IndexOf("(") > 1 )
                                {
                                    fn_ex = fn_ex.Substring(0, fn_ex.IndexOf("("));
                                }
                                if (filename.ToLower().EndsWith(SysAD.Document.Points.遠景写真接尾.ToLower()))
                                {
                                    string adjustedName = filename.Substring(0, filename.Length - SysAD.Document.Points.遠景写真接尾.Length);
                                    ReportDocument.PointSIMA point = null;
                                    // translate lowercases only A to Z in the stored name, which
                                    // gives a case-insensitive match against the lowercased file
                                    // name for ASCII letters. Points are searched before control
                                    // points.
                                    if ((point = SysAD.Document.Points.SelectSingleNode($"Point[translate(@PointName,'ABCDEFGHIJKLMNOPQRSTUVWXYZ','abcdefghijklmnopqrstuvwxyz')={XPathLiteral(adjustedName)}]") as ReportDocument.PointSIMA) != null)
                                    {
                                        // A far photo already set on the point is kept; this photo
                                        // fills only an empty slot.
                                        if(!point.遠景ID.HasValue )point.SetPhotograph("遠景", photoData);
                                    }
                                    else
                                    {
                                        ReportDocument.ControlPoint controlPoint = null;
                                        if ((controlPoint = SysAD.Document.Detail.ControlPoints.SelectSingleNode($"ControlPoint[translate(@Name,'ABCDEFGHIJKLMNOPQRSTUVWXYZ','abcdefghijklmnopqrstuvwxyz')={XPathLiteral(adjustedName)}]") as ReportDocument.ControlPoint) != null)
                                        {
                                            if (!controlPoint.遠景ID.HasValue) controlPoint.SetPhotograph("遠景", photoData);
                                        }
                                    }
                                }
                                // Checked separately from the far suffix, so a name that ends with
                                // both suffixes can be linked as both.
                                if (filename.ToLower().EndsWith(SysAD.Document.Points.近景写真接尾.ToLower()))
                                {
                                    string adjustedName1 = filename.Substring(0, filename.Length - SysAD.Document.Points.近景写真接尾.Length);
                                    ReportDocument.PointSIMA point = null;
                                    if ((point = SysAD.Document.Points.SelectSingleNode($"Point[translate(@PointName,'ABCDEFGHIJKLMNOPQRSTUVWXYZ','abcdefghijklmnopqrstuvwxyz')={XPathLiteral(adjustedName1)}]") as ReportDocument.PointSIMA) != null)
                                    {
                                        if (!point.近景ID.HasValue) point.SetPhotograph("近景", photoData);
                                    }
                                    else
                                    {
                                        ReportDocument.ControlPoint controlPoint = null;
                                        if ((controlPoint = SysAD.Document.Detail.ControlPoints.SelectSingleNode($"ControlPoint[translate(@Name,'ABCDEFGHIJKLMNOPQRSTUVWXYZ','abcdefghijklmnopqrstuvwxyz')={XPathLiteral(adjustedName1)}]") as ReportDocument.ControlPoint) != null)
                                        {
                                            if (!controlPoint.近景ID.HasValue ) controlPoint.SetPhotograph("近景", photoData);
                                        }
                                    }
                                }
                                if( fn_ex.ToLower().EndsWith(SysAD.Document.Points.立会写真接尾.ToLower()))
                                {
                                    string adjustedName2 = fn_ex.Substring(0, fn_ex.Length - SysAD.Document.Points.立会写真接尾.Length);
                                    // Searches the whole document (//) for structure points, and
                                    // every match gets the photo, not just the first.
                                    var l =SysAD.Document.SelectNodes($"//StructurePoint[translate(@StructurePointName,'ABCDEFGHIJKLMNOPQRSTUVWXYZ','abcdefghijklmnopqrstuvwxyz')={XPathLiteral(adjustedName2)}]");
                                    foreach( System.Xml.XmlNode t in l )
                                    {
                                        StructurePoint structurePoint = null;
                                        if( (structurePoint = t as StructurePoint) != null )
                                        {
                                            WitnessPhoto witnessPhoto = null;
                                            // A structure point that already has a WitnessPhoto
                                            // with this ID is left as it is, so running the walk
                                            // again does not add duplicates.
                                            if ((witnessPhoto = structurePoint.SelectSingleNode($"WitnessPhoto[@立会ID=\"{photoData.ID}\"]") as WitnessPhoto) != null)
                                            { }
                                            else
                                            {
                                                WitnessPhoto wData = new WitnessPhoto(SysAD.Document);
                                                wData.SetPhotograph("立会", photoData);
                                                structurePoint.AppendChild(wData);
                                            }
                                        }

                                      

                                    }
                                }
                            }
                            
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        public string DirectoryPath { get => _path; }

        /// <summary>
        /// XPath 1.0 has no escape character, so a literal is wrapped in whichever quote it does
        /// not contain, or split with concat when it contains both. For example a'b"c becomes
        /// concat('a',"'",'b"c').
        /// </summary>
        private static string XPathLiteral(string value)
        {
            if (!value.Contains("'")) return "'" + value + "'";
            if (!value.Contains("\"")) return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }
    }
}
