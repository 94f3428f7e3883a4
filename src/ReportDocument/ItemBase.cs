/*
 * Base classes for report items that are themselves XML elements, so all their state lives in
 * attributes of the owning document. ItemBase adds a lookup key, creation of child elements from a
 * relative path, and date attributes. HasPictureBase keeps photo references as Guid attributes
 * that are resolved through SysAD.PhotoData. PointBase adds per-mode photo assignment, a shooting
 * direction and X/Y coordinates. A photo is attached in two steps: the SetPhotoSub overload that
 * takes a suffix checks and renames the Photo and returns its ID, and then the matching ID setter
 * calls the other overload, which releases the previous photo and writes the attribute.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using MinoLia;
using MinoLia.XmlExtension;

namespace SiteSurveyReportMaker.ReportDocument
{
    public abstract class ItemBase : XmlElementEX
    {
        /// <summary>
        /// Tree node kept for subclasses; nothing in ItemBase itself reads or assigns it.
        /// </summary>
        protected TreeNode TNode;

        /// <summary>
        /// Default key is null; subclasses such as UsedPoint and Cause return one of their
        /// attributes instead.
        /// </summary>
        public virtual object GetKey()
        {
            return null;
        }
        public ItemBase(string localname, XmlDocument doc) : base("", localname, "", doc)
        {

        }
        /// <summary>
        /// Uses an "as" cast, so this is null when the owner document is not a CDocument.
        /// </summary>
        protected CDocument Document => OwnerDocument as CDocument;

        public virtual void SetTreeNode(TreeNode nodeBody)
        {
        }
        public ItemBase CreateXmlNode(string xPath, ItemBase parent = null)
        {
            if (xPath.StartsWith("/"))
            {
            }
            else
            {
                // With no parent given, the method recurses with this element as the starting
                // point.
                if (parent != null)
                {
                    // The "/" test comes first, so the leading segment is split off and resolved
                    // before any predicate is looked at.
                    if (xPath.IndexOf("/") > -1)
                    {
                        string pN = xPath.Substring(0, xPath.IndexOf("/"));
                        xPath = xPath.Substring(xPath.IndexOf("/") + 1);
                        var nodes = parent.SelectNodes(pN);
                        if (nodes.Count == 0)
                        {
                            var node = (ItemBase)parent.OwnerDocument.CreateElement(pN);
                            parent.AppendChild(node);
                            // A trailing "/" leaves an empty remainder, and the new node is
                            // returned as is.
                            if (xPath.Length == 0) return node;
                            return CreateXmlNode(xPath, node);
                        }
                        // An existing match is reused; only the first one found is descended into.
                        return CreateXmlNode(xPath, (ItemBase)nodes[0]);
                    }
                    else if (xPath.IndexOf("[@") > 0)
                    {
                        // An element name followed by an attribute predicate: the full expression
                        // is tried first, and only when nothing matches is the bare name created
                        // and the predicate applied to it.
                        var nodes = parent.SelectNodes(xPath);
                        if (nodes.Count == 0)
                        {
                            string str = xPath.Substring(0, xPath.IndexOf("[@"));
                            xPath = xPath.Substring(xPath.IndexOf("[@"));
                            var pC = (ItemBase)OwnerDocument.CreateElement(str);
                            parent.AppendChild(pC);
                            return CreateXmlNode(xPath, pC);
                        }
                        else
                            return (ItemBase)nodes[0];
                    }
                    else if (xPath.StartsWith("[@"))
                    {
                        // Attribute step such as [@ID="3"]: name is the text between "[@" and "=",
                        // and value is the text after "=" with one closing "]" and one pair of
                        // quotes stripped, giving ID and 3.
                        var name = xPath.Substring(2);
                        name = name.Substring(0, name.IndexOf("="));
                        var value = xPath.Substring(xPath.IndexOf("=") + 1);
                        if (value.EndsWith("]")) value = value.Substring(0, value.Length - 1);
                        if (value.EndsWith("\"")) value = value.Substring(0, value.Length - 1);
                        if (value.StartsWith("\"")) value = value.Substring(1);
                        parent.SetAttribute(name, value);
                        return parent;
                    }
                    else
                    {
                        // Plain element name with no path or predicate: reuse the first match or
                        // append a new empty element.
                        var nodes = parent.SelectNodes(xPath);
                        if (nodes.Count == 0)
                        {
                            var node = (ItemBase)parent.OwnerDocument.CreateElement(xPath);
                            parent.AppendChild(node);
                            return node;
                        }
                        return (ItemBase)nodes[0];
                    }
                }
                else
                {
                    return CreateXmlNode(xPath, this);
                }
            }
            return null;
        }

        /// <summary>
        /// Empty string when the attribute is missing or does not parse as a date; otherwise the
        /// text from the GetWarekiDateTime extension.
        /// </summary>
        public string GetWarekiDateTime(string AttributeName)
        {
            if (DateTime.TryParse(GetAttributeHelper<string>(AttributeName, ""), out var date))
                return date.GetWarekiDateTime();
            else
                return "";
        }

        /// <summary>
        /// Stores the value as ToLongDateString, so the time of day is dropped. A value that does
        /// not parse leaves the existing attribute untouched.
        /// </summary>
        public void SetDateTimeValue(string AttributeName, object value)
        {
            if (DateTime.TryParse(value.ToString(), out var date))
            {
                SetAttributeHelper(AttributeName, date.ToLongDateString());
            }
        }

        /// <summary>
        /// Returns null when nothing matches or the match is not an ItemBase.
        /// </summary>
        public ItemBase ChildElementByPath(string xPath)
        {
            if (SelectSingleNode(xPath) is ItemBase element)
            {
                return element;
            }
            return null;
        }
    }
    public abstract class CanUndoItemBase : ItemBase
    {

        public CanUndoItemBase(string localname, XmlDocument doc) : base(localname, doc)
        {
        }
    }

    /// <summary>
    /// Adds photo slots keyed by a mode string; each slot is an ID attribute, a print path, and for
    /// some modes a shooting date and a remark.
    /// </summary>
    public abstract class HasPictureBase : CanUndoItemBase
    {

        /// <summary>
        /// Stamped onto each Photo this item takes, and cleared again when the photo is released.
        /// </summary>
        public abstract string UsedType { get; }

        public abstract bool SetPhotograph(string Mode, Photo photo);
        public HasPictureBase(string localname, XmlDocument doc) : base(localname, doc)
        {
        }
        /// <summary>
        /// Decides whether a photo may go into a slot that currently holds nID and prepares it. An
        /// empty slot is accepted without asking. A slot holding another photo asks the user and
        /// gives null on No. A slot already holding this same photo gives null. On acceptance, a
        /// non-empty suffix renames the file to BaseName + suffix + extension (compared
        /// case-insensitively), UsedType is set, the photo data is saved, and photo.ID is returned.
        /// </summary>
        protected Guid? SetPhotoSub(Guid? nID, string 接尾文字, ref Photo photo)
        {
            if (nID != null && nID != photo.ID)
            {
                if (MsgBox.Show("すでに写真が設定されています。差し替えますか？", "写真設定操作の確認",
                    MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    if (接尾文字.Length > 0)
                    {
                        var fl = BaseName + 接尾文字 + photo.Extension;
                        if (photo.FileName.ToLower() != fl.ToLower())
                            photo.FileName = BaseName + 接尾文字 + photo.Extension;
                    }
                    photo.UsedType = UsedType;
                    SysAD.PhotoData.SaveDocument("");
                    return photo.ID;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                if (nID == photo.ID)
                {

                }
                else
                {
                    if (接尾文字.Length > 0)
                    {
                        var fl = BaseName + 接尾文字 + photo.Extension;
                        if (photo.FileName.ToLower() != fl.ToLower())
                            photo.FileName = BaseName + 接尾文字 + photo.Extension;
                    }
                    photo.UsedType = UsedType;
                    SysAD.PhotoData.SaveDocument("");
                    return photo.ID;
                }
                return null;
            }
        }

        /// <summary>
        /// Filename stem for photos renamed in SetPhotoSub.
        /// </summary>
        public virtual string BaseName
        {
            get { return GetAttributeHelper<string>("BaseName"); }
            set { SetAttributeHelper("BaseName", value); }
        }

        /// <summary>
        /// Unknown modes give null.
        /// </summary>
        public Guid? PhotoID(string Mode)
        {
            switch (Mode)
            {
                case "遠景":return 遠景ID;
                case "近景":return 近景ID;
                case "立会":return 立会ID;
                case "現況":return 現況ID;
                case "調査図":return 調査図ID;
                default: return null;
            }
        }

        /// <summary>
        /// Only 遠景, 近景 and 立会 have dates here. The stored text is read through the date getters and
        /// parsed back, and null is returned when it does not parse.
        /// </summary>
        public DateTime? ShootingDate(string Mode)
        {
            switch (Mode)
            {
                case "遠景":
                    return DateTime.TryParse(遠景撮影日, out var date) ? (DateTime?)date : null;
                case "近景":
                    return DateTime.TryParse(近景撮影日, out var date2) ? (DateTime?)date2 : null;
                case "立会":
                    return DateTime.TryParse(立会撮影日, out var date3) ? (DateTime?)date3 : null;
                default: return null;
            }
        }

        /// <summary>
        /// Callers must pass a dt with a value for the three handled modes, since dt.Value is read;
        /// other modes are ignored.
        /// </summary>
        public void SetShootingDate(string Mode, DateTime? dt)
        {
            switch (Mode)
            {
                case "遠景":
                    遠景撮影日 = dt.Value.ToLongDateString();
                    break;
                case "近景":
                    近景撮影日 = dt.Value.ToLongDateString();
                    break;
                case "立会":
                    立会撮影日 = dt.Value.ToLongDateString();
                    break;
            }
        }
        /// <summary>
        /// Releases the photo currently referenced by the attribute by clearing its UsedType, then
        /// writes the new ID, or removes the attribute when ID is null. Any exception is shown
        /// through MsgBox.DebugShow and not rethrown.
        /// </summary>
        protected void SetPhotoSub(string name, Guid? ID)
        {
            try
            {
                var uID = GetAttributeHelper<Guid?>(name);
                if (uID != null && SysAD.PhotoData.GetPhoto(uID.Value) is Photo photo)
                {
                    photo.UsedType = "";
                }
                if (ID != null)
                    this.SetAttributeHelper(name, ID.Value);
                else
                {
                    this.RemoveAttributeHelper(name);
                }
            }
            catch (Exception ex)
            {
                MsgBox.DebugShow(ex, "");
            }
        }
        public virtual Guid? 遠景ID
        {
            get => GetAttributeHelper<Guid?>("遠景ID");
            set => SetPhotoSub("遠景ID", value);
        }
        public virtual Guid? 近景ID
        {
            get => GetAttributeHelper<Guid?>("近景ID");
            set => SetPhotoSub("近景ID", value);
        }
        public virtual Guid? 現況ID
        {
            get => GetAttributeHelper<Guid?>("現況ID");
            set => SetPhotoSub("現況ID", value);
        }
        public virtual Guid? 立会ID
        {
            get => GetAttributeHelper<Guid?>("立会ID");
            set => SetPhotoSub("立会ID", value);
        }
        public virtual Guid? 調査図ID
        {
            get => GetAttributeHelper<Guid?>("調査図ID");
            set => SetPhotoSub("調査図ID", value);
        }

        /// <summary>
        /// Empty string when there is no ID or the photo store has no photo with that ID.
        /// </summary>
        public string GetPhotoFilePath(Guid? gID)
        {
            if (gID.HasValue && SysAD.PhotoData.GetPhoto(gID.Value) is Photo photo)
            {
                return photo.PrintPath;
            }
            else return "";
        }

        public virtual string 遠景Path
        {
            get => GetPhotoFilePath(遠景ID);
        }
        public virtual string 近景Path
        {
            get => 近景ID != null && SysAD.PhotoData.GetPhoto(近景ID.Value) is Photo photo ? photo.PrintPath : "";
        }
        public virtual string 現況Path
        {
            get => 現況ID != null && SysAD.PhotoData.GetPhoto(現況ID.Value) is Photo photo ? photo.PrintPath : "";
        }
        public virtual string 立会Path
        {
            get => 立会ID != null && SysAD.PhotoData.GetPhoto(立会ID.Value) is Photo photo ? photo.PrintPath : "";
        }
        public virtual string 調査図Path
        {
            get => 調査図ID != null && SysAD.PhotoData.GetPhoto(調査図ID.Value) is Photo photo ? photo.PrintPath : "";
        }
        public string 遠景撮影日
        {
            get => GetWarekiDateTime("遠景撮影日");
            set => SetDateTimeValue("遠景撮影日", value);
        }
        public string 近景撮影日
        {
            get => GetWarekiDateTime("近景撮影日");
            set => SetDateTimeValue("近景撮影日", value);
        }
        public string 現況撮影日
        {
            get => GetWarekiDateTime("現況撮影日");
            set => SetDateTimeValue("現況撮影日", value);
        }
        public string 立会撮影日
        {
            get => GetWarekiDateTime("立会撮影日");
            set => SetDateTimeValue("立会撮影日", value);
        }
        public string 遠景備考
        {
            get { return GetAttributeHelper<string>("遠景備考", ""); }
            set { SetAttributeHelper("遠景備考", value); }
        }
        public string 近景備考
        {
            get { return GetAttributeHelper<string>("近景備考", ""); }
            set { SetAttributeHelper("近景備考", value); }
        }
        public string 現況備考
        {
            get { return GetAttributeHelper<string>("現況備考", ""); }
            set { SetAttributeHelper("現況備考", value); }
        }
        public string 立会備考
        {
            get { return GetAttributeHelper<string>("立会備考", ""); }
            set { SetAttributeHelper("立会備考", value); }
        }
    }

    /// <summary>
    /// Photo-bearing item with a position and a shooting direction.
    /// </summary>
    public abstract class PointBase : HasPictureBase
    {
        public PointBase(string localname, XmlDocument doc) : base(localname, doc)
        {
        }

        /// <summary>
        /// Only 遠景 and 近景 are checked; every other mode reports false.
        /// </summary>
        public bool HasImageID(string Mode)
        {
            switch (Mode)
            {
                case "遠景":return 遠景ID.HasValue; 
                case "近景": return 近景ID.HasValue; 
                default: return false;
            }
        }
        /// <summary>
        /// Refuses a photo that the document already uses elsewhere. For 遠景 and 近景 the suffix falls
        /// back to "F" and "N" when the setting is empty; 立会 passes an empty suffix, so its file is
        /// never renamed. When SetPhotoSub gives null (the user declined or the photo is already in
        /// the slot) the result is false. Unknown modes return true and change nothing.
        /// </summary>
        public override bool SetPhotograph(string Mode, Photo photo)
        {
            if (SysAD.Document.UsedPhotoID(photo.ID))
            {
                MsgBox.Show("この写真は別の個所で使用されています。解除してください", "");
                return false;
            }
            switch (Mode)
            {
                case "遠景":
                    var fID = SetPhotoSub(遠景ID, SysAD.Info.遠景写真接尾 == "" ? "F" : SysAD.Info.遠景写真接尾, ref photo);
                    if (fID == null) return false;
                    遠景ID = fID;
                    遠景撮影日 = photo.撮影日.ToString();
                    // Only the 遠景 slot copies the photo's direction onto the point and raises a
                    // property change.
                    写真方向 = photo.撮影方向;
                    photo.IsUsed = true;
                    OnPropertyChanged(this, "遠景ID");
                    return 遠景ID != null;
                case "近景":
                    var nID = SetPhotoSub(近景ID, SysAD.Info.近景写真接尾 == "" ? "N" : SysAD.Info.近景写真接尾, ref photo);
                    if (nID == null) return false;
                    近景ID = nID;
                    近景撮影日 = photo.撮影日.ToString();
                    photo.IsUsed = true;
                    return 近景ID != null;
                case "立会":
                    var tID = SetPhotoSub(立会ID, "", ref photo);
                    if (tID == null) return false;
                    立会ID = tID;
                    立会撮影日 = photo.撮影日.ToString();
                    photo.IsUsed = true;
                    return 立会ID != null;
                default: return true;
            }
        }
        public virtual float 写真方向
        {
            // Falls back to -1 when the attribute is absent, and ConvDirection turns that into the
            // unknown text.
            get => GetAttributeHelper<float>("写真方向", -1);
            set => SetAttributeHelper("写真方向", value.ToString());
        }
        /// <summary>
        /// Maps an angle in degrees to one of eight 45-degree sectors centred on 0, 45, 90 and so
        /// on. For example, 100 falls in [67.5, 112.5) and gives "西 → 東", and 350 wraps into the
        /// first sector. Values below 0, at or above 360, or NaN match no sector.
        /// </summary>
        protected string ConvDirection(float angle)
        {
            if ((angle >= 337.5 && angle < 360) || (angle >= 0 && angle < 22.5))
            {
                return "南 → 北";
            }
            else if (angle >= 22.5 && angle < 67.5)
            {
                return "南西 → 北東";
            }
            else if (angle >= 67.5 && angle < 112.5)
            {
                return "西 → 東";
            }
            else if (angle >= 112.5 && angle < 157.5)
            {
                return "北西 → 南東";
            }
            else if (angle >= 157.5 && angle < 202.5)
            {
                return "北 → 南";
            }
            else if (angle >= 202.5 && angle < 247.5)
            {
                return "北東 → 南西";
            }
            else if (angle >= 247.5 && angle < 292.5)
            {
                return "東 → 西";
            }
            else if (angle >= 292.5 && angle < 337.5)
            {
                return "南東 → 北西";
            }
            return " ? → ? ";
        }


        /// <summary>
        /// Stored in the "X" attribute.
        /// </summary>
        public float FX
        {
            get => GetAttributeHelper<float>("X");
            set => SetAttributeHelper("X", value);
        }
        /// <summary>
        /// Stored in the "Y" attribute.
        /// </summary>
        public float FY
        {
            get => GetAttributeHelper<float>("Y");
            set => SetAttributeHelper("Y", value);
        }
    }
}
