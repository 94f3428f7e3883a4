/*
 * Puts a fixed-size image with two buttons, "編" for edit and "解" for release, into a table cell
 * and links it to one photo slot of a HasPictureBase, chosen by the mode string. Clicking the
 * image while a Photo is selected in SysAD.Info assigns that photo, first creating the
 * HasPictureBase under the parent when none exists. Release clears the slot after confirmation,
 * and edit opens the photo in the 写真加工 sub page. SetSource reloads the image path from the slot.
 * ChangeProperty is raised after most changes so the owner can refresh.
 */
using System;
using System.Windows.Forms;
using SiteSurveyReportMaker.ReportDocument;
using MinoLia;
namespace SiteSurveyReportMaker.HtmlBinders {
    public class PictureDropableImage {
        protected HtmlElement img;
        protected HtmlElement _btnEdit;
        protected HtmlElement _btnRelease;
        public event EventHandler ChangeProperty;
        /// <summary>
        /// _mode selects both the path that is shown and the slot that is written or cleared: 遠景,
        /// 近景, 立会, 現況 or 調査図.
        /// </summary>
        protected string _mode;
        protected string _alternate = "";
        public string Alternate
        {
            get { return _alternate; }
            set { _alternate = value; }
        }
        protected HasPictureBase _hasPictureBase;
        /// <summary>
        /// Snapshot of SysAD.実地調査書CreateID taken by the first constructor. A later mismatch makes
        /// the PropertyChanged handler release this binder.
        /// </summary>
        protected Guid CreationID;
        /// <summary>
        /// 地積の図面用
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="mode"></param>
        /// <param name="Width"></param>
        /// <param name="Height"></param>
        public PictureDropableImage(HtmlElement cell, HasPictureBase hasPictureBase, string mode, int Width, int Height, string alt="") {
            CreationID = SysAD.実地調査書CreateID;
            _hasPictureBase = hasPictureBase;
            CommonInit(cell, mode, Width, Height, alt);
            // Only this constructor listens for PropertyChanged. Images built with the other
            // constructor are not refreshed by changes made elsewhere.
            _hasPictureBase.PropertyChanged += _hasPictureBase_PropertyChanged;
            _alternate = alt;
            SetSource();
        }
        private void _hasPictureBase_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // When CreationID no longer matches, the handler drops its element references and
            // unsubscribes itself, so the first event after the ID changes is the last one it
            // handles. While it still matches, only 遠景ID and 近景ID changes reload the image.
            if (CreationID == SysAD.実地調査書CreateID) {
                switch (e.PropertyName)
                {
                    case "遠景ID": SetSource(); break;
                    case "近景ID": SetSource(); break;
                }
            } else {
                img = null;
                _btnEdit = null;
                _btnRelease = null;
                _hasPictureBase.PropertyChanged -= _hasPictureBase_PropertyChanged;
            }
        }

        protected string _createPictureBaseType;
        protected ItemBase _parent;
        /// <summary>
        /// Used when the HasPictureBase may not exist yet. hasPictureBase can be null, and
        /// Img_Click then creates an element of type createPictureBaseType under parent. CreationID
        /// stays at its default value, and no PropertyChanged handler is attached.
        /// </summary>
        public PictureDropableImage(HtmlElement cell, ItemBase parent, HasPictureBase hasPictureBase, string createPictureBaseType,
                                    string mode, int Width, int Height, string alt="") {
            _parent = parent;
            _hasPictureBase = hasPictureBase;
            CommonInit(cell, mode, Width, Height,alt);
            _createPictureBaseType = createPictureBaseType;
            if (hasPictureBase != null) SetSource();
        }
        /// <summary>
        /// Appends the img, then the edit button, then the release button to the cell, and wires
        /// the click and hover handlers. Width and Height become pixel sizes in an inline style
        /// that has no border.
        /// </summary>
        private void CommonInit(HtmlElement cell, string mode, int Width, int Height, string alt = "")
        {
            _mode = mode;
            img = cell.Document.CreateElement("img");
            img.Style = String.Format("Width:{0}px;Height:{1}px;border: 0", Width, Height);
            if (alt != "") img.SetAttribute("alt", alt);
            cell.AppendChild(img);
            _btnEdit = cell.Document.CreateElement("input");
            _btnEdit.SetAttribute("type", "button");
            _btnEdit.InnerText = "編";
            cell.AppendChild(_btnEdit);
            _btnEdit.Click += BtnEdit_Click;
            _btnRelease = cell.Document.CreateElement("input");
            _btnRelease.SetAttribute("type", "button");
            _btnRelease.InnerText = "解";
            _btnRelease.Click += BtnRelease_Click;
            cell.AppendChild(_btnRelease);
            img.MouseEnter += Img_MouseEnter;
            img.MouseLeave += Img_MouseLeave;
            img.Click += Img_Click;
        }

        /// <summary>
        /// An unknown mode leaves source empty. A non-empty path is set as src, and an empty one
        /// disables both buttons. Neither case re-enables the buttons; Img_Click does that.
        /// </summary>
        private void SetSource() {
            string source = "";
            switch (_mode)
            {
                case "遠景": source = _hasPictureBase.遠景Path; break;
                case "近景": source = _hasPictureBase.近景Path; break;
                case "立会": source = _hasPictureBase.立会Path; break;
                case "現況": source = _hasPictureBase.現況Path; break;
                case "調査図": source = _hasPictureBase.調査図Path; break;
            }
            try
            {
                if (source != "") img.SetAttribute("src", source);
                if (source == "") _btnEdit.SetAttribute("disabled", "True");
                if (source == "") _btnRelease.SetAttribute("disabled", "True");
            }
            catch (Exception ex)
            {
                // An exception with this HResult is ignored silently; any other is shown through
                // MsgBox.DebugShow.
                if (ex.HResult == -2147024891)
                {
                    // -2147024891 : アクセスが拒否されました。換気タイミング
                }
                else
                {
                    MsgBox.DebugShow(ex);
                }
            }
        }

        /// <summary>
        /// After a Yes, the image and both buttons are cleared first, and then the slot is cleared
        /// according to _mode. Only the 立会 and default branches raise ChangeProperty; 現況 and 調査図
        /// just null their ID.
        /// </summary>
        private void BtnRelease_Click(object sender, HtmlElementEventArgs e)
        {
            if (_hasPictureBase != null)
            {
                // parentがnullの場合はシステムで管理されているPictureBase
                if (MsgBox.Show(_mode + "画像を解除しますか?", "設定画像の解除", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    img.SetAttribute("src", "");
                    _btnEdit.SetAttribute("disabled", "True");
                    _btnRelease.SetAttribute("disabled", "True");
                    switch (_mode)
                    {
                        case "立会":
                            // parent is _structurePoint
                            if (_parent is StructurePoint structurePoint)
                            {
                                try
                                {
                                    // The 立会 ID is read before _hasPictureBase is nulled, because
                                    // it selects which WitnessPhoto children to remove. Once
                                    // nulled, a later image click creates a fresh element through
                                    // Img_Click.
                                    var ID = _hasPictureBase.GetAttributeHelper<Guid>("立会ID", null);
                                    _hasPictureBase = null;
                                    // 同一の地番すべてから立会を削除
                                    var 地番targets = SysAD.Document.SelectNodes($"//StructurePoint[@ID=\"{structurePoint.ID}\"]");
                                    foreach (var target in 地番targets)
                                    {
                                        if (target is StructurePoint 地番target)
                                        {
                                            var witnessPhoto = 地番target.SelectNodes($"WitnessPhoto[@立会ID=\"{ID}\"]");
                                            foreach (System.Xml.XmlNode witness in witnessPhoto)
                                            {
                                                地番target.RemoveChild(witness);
                                                // One history entry is recorded for each
                                                // WitnessPhoto removed.
                                                _parent.Owner.SetXmlHistory("Remove-WitnessPhoto");
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    MsgBox.DebugShow(ex);
                                }
                            }
                            else
                            {
                                _hasPictureBase.立会ID = null;
                            }
                            ChangeProperty?.Invoke(this, new EventArgs());
                            break;
                        case "現況":
                            _hasPictureBase.現況ID = null;
                            break;
                        case "調査図":
                            _hasPictureBase.調査図ID = null;
                            break;
                        default:
                            // PhotoID(_mode) must return a value here, since casting a null Guid?
                            // to Guid throws. The photo's relations are cleared before the element
                            // is detached.
                            Photo photo = SysAD.PhotoData.GetPhoto((Guid)_hasPictureBase.PhotoID(_mode));
                            photo.RelationClear();
                            try
                            {
                                // With a parent, the whole HasPictureBase element is removed and
                                // forgotten. Without one it stays, and only the photo relation is
                                // cleared.
                                if (_parent != null) { 
                                    _parent.RemoveElement(_hasPictureBase);
                                    _hasPictureBase = null;
                                }
                                ChangeProperty?.Invoke(this, new EventArgs());
                            }
                            catch (Exception ex)
                            {
                                MsgBox.DebugShow(ex);
                            }
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Opens the current image in the 写真加工 sub page, and does nothing unless src names an
        /// existing local file. The src must be an absolute URI, such as a file URI, because the
        /// Uri constructor rejects relative text. Its LocalPath is what File.Exists checks.
        /// </summary>
        private void BtnEdit_Click(object sender, HtmlElementEventArgs e) {
            if (_hasPictureBase != null)
            {
                if (img is HtmlElement imgElement)
                {
                    var source = imgElement.GetAttribute("src");
                    if (source.Length > 0)
                    {
                        System.Uri uri = new System.Uri(source);
                        string localPath = uri.LocalPath;
                        if (System.IO.File.Exists(localPath))
                        {
                            SysAD.Info.SubPages.SetVisible("写真加工", true);
                            if (SysAD.Info.SubPages["写真加工"] is SubPagePicture page)
                            {
                                // .Value requires the slot to hold a photo ID for _mode.
                                page.DoCommand("加工", _hasPictureBase.PhotoID(_mode).Value);
                                ChangeProperty?.Invoke(this, new EventArgs());
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Gives hover feedback only while a picture is selected for dropping, turning each side's
        /// "BORDER-x: 0px" text into "1px solid". It works by plain string replacement, so only
        /// that exact spelling in the style is changed.
        /// </summary>
        private void Img_MouseEnter(object sender, HtmlElementEventArgs e) {
            if(SysAD.Info.SelectedPicture != null)
            {
                if(sender is HtmlElement img)
                {
                    var style = img.Style;
                    foreach (var dir in new string[] { "TOP","BOTTOM","LEFT","RIGHT"})
                    {
                        style = style.Replace("BORDER-" + dir + ": 0px", "BORDER-" + dir + ": 1px solid");
                    }
                    img.Style = style;
                }
            }
        }

        /// <summary>
        /// Reverses the hover border whether or not a picture is selected, again by exact text
        /// replacement.
        /// </summary>
        private void Img_MouseLeave(object sender, HtmlElementEventArgs e) {
            if (sender is HtmlElement img)
            {
                var style = img.Style;
                foreach (var dir in new string[] { "TOP", "BOTTOM", "LEFT", "RIGHT" })
                {
                    style = style.Replace("BORDER-" + dir + ": 1px solid", "BORDER-" + dir + ": 0px");
                }
                img.Style = style;
            }
        }
        /// <summary>
        /// Runs only when SysAD.Info.SelectedPicture is a Photo. If there is neither a
        /// HasPictureBase nor a parent, it returns at once and leaves the selection and buttons
        /// unchanged.
        /// </summary>
        private void Img_Click(object sender, HtmlElementEventArgs e) {
            if (SysAD.Info.SelectedPicture is Photo photo)
            {
                if (sender is HtmlElement img)
                {
                    try
                    {
                        if (_hasPictureBase == null) {
                            if (_parent == null) return;
                            _hasPictureBase = (HasPictureBase)_parent.OwnerDocument.CreateElement(_createPictureBaseType);
                            _parent.AppendChild(_hasPictureBase);
                        }

                        // The selection is cleared before SetPhotograph, so one selected photo is
                        // placed at most once, even when a failure is handled by the catch below.
                        SysAD.Info.SelectedPicture = null;
                        if (_hasPictureBase.SetPhotograph(_mode, photo)) {
                            switch (_mode) { 
                                case "遠景":
                                    break;
                            }
                        }
                        // Witnessの場合は境界杭配下のWitnessへXML情報をコピーする
                        if (_hasPictureBase is WitnessPhoto witness && _parent is StructurePoint 境界杭)
                        {
                            var targets = SysAD.Document.SelectNodes($"//StructurePoint[@ID=\"{境界杭.ID}\"]");
                            foreach (var tgt in targets)
                            {
                                if (tgt is StructurePoint targetStructurePoint)
                                {
                                    // XML Item exist
                                    var w = targetStructurePoint.SelectNodes($"WitnessPhoto[@立会ID=\"{photo.ID}\"]");
                                    if (w.Count == 0)
                                    {
                                        var witnessPhoto = (HasPictureBase)SysAD.Document.CreateElement(_createPictureBaseType);
                                        targetStructurePoint.AppendChild(witnessPhoto);
                                        if (witnessPhoto.SetPhotograph(_mode, photo)) { 
                                        
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MsgBox.DebugShow(ex);
                    }

                    // The buttons are re-enabled by setting disabled to an empty string, and only
                    // when the image shows a source.
                    if (img.GetAttribute("src") != "")
                    {
                        _btnEdit.SetAttribute("disabled", "");
                        _btnRelease.SetAttribute("disabled", "");
                    }
                    ChangeProperty?.Invoke(this, new EventArgs());
                }
            }
        }
    }
}
