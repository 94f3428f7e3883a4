/*
 * Keeps text templates in an XML tree, per site or system-wide, and edits them as RichTextBoxes
 * inside a TemplateContainer. Element names along an XPath form the category hierarchy, which
 * TemplateElement.SetTreeNode mirrors into a TreeView; each "Template" element holds one template
 * text. The box that has focus is marked by an AliceBlue background, and delete, insert and
 * retrieve operations find "the selected template" by that colour. Every change is written back
 * through SaveDocument to a location chosen by the template type.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using MinoLia;

namespace SiteSurveyReportMaker.SystemAdmin
{
    public class CTemplateData : XmlDocument
    {
        /// <summary>
        /// Decides where SaveDocument writes when it is called without a directory.
        /// </summary>
        protected TemlateType _temlateType;

        protected TemplateContainer _templateContainer;
        public CTemplateData(TemlateType type, string path)
        {
            CreateThis(type, path);
        }

        /// <summary>
        /// Loads the site's SystemFiles/TemplateData.XML when it exists. Otherwise it builds the
        /// document through CreateThis and saves it with SaveDocument(), so the target path comes
        /// from type rather than directoryPath.
        /// </summary>
        public CTemplateData(string directoryPath, TemlateType type)
        {
            _temlateType = type;
            string filename = System.IO.Path.Combine(directoryPath, "SystemFiles", "TemplateData.XML");
            if (System.IO.File.Exists(filename))
                this.Load(filename);
            else
            {
                CreateThis(type, directoryPath);
                this.SaveDocument();
            }
        }

        /// <summary>
        /// Site and System load their existing file and return. If that file is missing, or the
        /// type is anything else, execution falls through the switch and builds a new document with
        /// a root "TemplateCollection" named "テンプレート".
        /// </summary>
        protected void CreateThis(TemlateType type, string path)
        {
            _temlateType = type;
            switch (type)
            {
                case TemlateType.Site:
                    string filepath = System.IO.Path.Combine(path, "SystemFiles", "TemplateData.XML");
                    if (!File.Exists(filepath)) break;
                    this.Load(filepath);
                    return;
                case TemlateType.System:
                    string systempath = System.IO.Path.Combine(SysAD.SystemConfigPath, "TemplateData.XML");
                    if (!File.Exists(systempath)) break;
                    this.Load(systempath);
                    return;
            }
            XmlDeclaration declaration = CreateXmlDeclaration("1.0", "UTF-8", null);
            // Goes through the override below, so the root is a TemplateElement, which LoadTree
            // depends on.
            XmlElement templatecollection = CreateElement("TemplateCollection");
            templatecollection.SetAttribute("Name", "テンプレート");
            this.AppendChild(declaration);
            this.AppendChild(templatecollection);
        }

        public void LoadTree(TreeNode root)
        {
            // Seeds an empty collection with one "土地実地調査書" category so the tree always has at
            // least one branch. DocumentElement must already exist.
            if (!DocumentElement.HasChildNodes)
            {
                DocumentElement.AppendChild(new TemplateElement("土地実地調査書", this));
            }
            if (DocumentElement is TemplateElement te) te.SetTreeNode(root);
        }

        public override XmlElement CreateElement(string prefix, string localName, string namespaceURI)
        {
            // Every element other than "Template" becomes a TemplateElement, so any category name
            // found in a loaded file appears in the tree. The prefix and namespace arguments are
            // ignored.
            switch (localName)
            {
                case "TemplateCollection": return new TemplateElement(localName, this);
                case "Template": return new TemplateNode(this);
            }
            return new TemplateElement(localName, this);
        }

        public void AddTemplate(string path,string Text)
        {
            // Creates any categories missing along path first; null there means the path was
            // ambiguous or invalid, and nothing is added.
            XmlElement element = CreateElementStructure(path);
            if (element != null)
            {
                foreach (XmlNode node in element.ChildNodes)
                {
                    // An exact text match with an existing child skips the add, so the same text
                    // is never stored twice under one category.
                    if (node.InnerText == Text) return;
                }
                var newNode = new TemplateNode(this);
                newNode.InnerText = Text;
                element.AppendChild(newNode);
                // The new text also gets a box in the panel, wired to the same focus colouring as
                // TemplatePanelInit uses, before the file is saved.
                RichTextBox r = new RichTextBox();
                this.TemplateContainer.Panel.Controls.Add(r);
                r.Dock = DockStyle.Top;
                r.GotFocus += R_GotFocus;
                r.LostFocus += R_LostFocus;
                r.Text = Text;
                SaveDocument();
            }
        }

        public void DeleteTemplate(string path)
        {
            string target = "";
            foreach (Control ctrl in this.TemplateContainer.Panel.Controls)
            {
                // Only the first highlighted box is removed. With no highlighted box, nothing
                // happens and nothing is saved.
                if (ctrl is RichTextBox rtb && rtb.BackColor == Color.AliceBlue)
                {
                    target = rtb.Text; 
                    this.TemplateContainer.Panel.Controls.Remove(rtb);
                    this.RemoveTemplate(path, target);
                    return;
                }
            }

        }
        /// <summary>
        /// テンプレート削除
        /// </summary>
        public void RemoveTemplate(string path, string target)
        {
            // Removes matching texts under every node that path selects, then saves even when
            // nothing matched.
            XmlNodeList temlatelist = this.DocumentElement.SelectNodes(path);
            foreach (XmlNode templates in temlatelist)
            {
                foreach (XmlNode template in templates.ChildNodes)
                {
                    if (template is TemplateNode tn && tn.InnerText == target)
                        templates.RemoveChild(template);
                }
            }
            this.SaveDocument();
        }
        /// <summary>
        /// パネル初期化
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="path"></param>
        public void TemplatePanelInit(string Name, string path)
        {
            this.TemplateContainer.TemplateName = Name;
            // Clears the boxes of the previous category before loading new ones.
            this.TemplateContainer.Panel.Controls.Clear();
            XmlNodeList nodes = this.DocumentElement.SelectNodes(path);
            if (nodes.Count != 0)
            {
                // Only the first node matched by path is shown, and only its Template children get
                // boxes; sub-category elements are skipped.
                foreach (XmlNode node in nodes[0].ChildNodes)
                {
                    if (node is TemplateNode tn)
                    {
                        RichTextBox r = new RichTextBox();
                        this.TemplateContainer.Panel.Controls.Add(r);
                        r.Dock = DockStyle.Top;
                        r.GotFocus += R_GotFocus;
                        r.LostFocus += R_LostFocus;
                        r.Text = tn.InnerText;
                    }
                }
            }
        }

        private void R_LostFocus(object sender, EventArgs e)
        {
            if (sender is RichTextBox r)
            {
                // Losing focus drops the AliceBlue marker, so a box counts as selected only while
                // it holds focus.
                r.BackColor = Color.White;
            }
        }

        private void R_GotFocus(object sender, EventArgs e)
        {
            if (sender is RichTextBox r)
            {
                // This colour is the selection marker that DeleteTemplate, GetSelectTemplateString
                // and BtnInsertTextSite_Click look for.
                r.BackColor = Color.AliceBlue;
            }
        }

        /// <summary>
        /// XPath経路上に不足するエレメントを追加する
        /// </summary>
        /// <param name="Path"></param>
        /// <returns></returns>
        public XmlElement CreateElementStructure(string Path)
        {
            XmlElement element = null;
            // Path を "/" で分割して、上位エレメントと、末尾のエレメントに分ける
            string ParentPath = "";
            string ChildPath = Path;
            // Splits at the last '/' only when it is past position 0. Example: "A/B/C" gives
            // parent "A/B" and child "C"; a path with no slash, or only a leading one, is treated
            // as a single segment under DocumentElement.
            if (Path.LastIndexOf('/') > 0)
            {
                ParentPath = Path.Substring(0, Path.LastIndexOf('/'));
                ChildPath = Path.Substring(Path.LastIndexOf('/') + 1);

            }
            try
            {
                XmlNodeList nodes = this.DocumentElement.SelectNodes(Path);
                if (nodes.Count == 0)
                {
                    // Recursion example: with only A present, "A/B/C" matches nothing, so "A/B" is
                    // resolved, which in turn resolves "A" (one match, returned as is); B is
                    // appended to A, then C to B, and C is returned.
                    XmlElement Parent = ParentPath != "" ? CreateElementStructure(ParentPath) : DocumentElement;
                    if (Parent != null)
                    {
                        element = new TemplateElement(ChildPath, this);
                        Parent.AppendChild(element);
                    }
                    else { return null; }
                }
                else
                {
                    // Several matches make the result null, so callers add nothing.
                    if (nodes.Count == 1)
                    {
                        //Path経路にエレメントが一つの場合はそれを返す                    
                        return nodes[0] as XmlElement;
                    }
                    //この条件に抵触した場合はパスの記述ミスかプログラムにバグあり
                    element = null;
                }
            }
            catch (Exception ex)
            {
                // An XPath error is shown to the user and null is returned.
                MsgBox.Show(ex, "");
            }
            return element;
        }

        public void SaveDocument(string ParentDirectoryPath = "")
        {
            try
            {
                // With a directory given, the file goes to <dir>/SystemFiles/TemplateData.XML.
                // Otherwise Site saves under the current document directory from SysAD.Info, and
                // every other type saves to the system config folder.
                if (ParentDirectoryPath != "")
                    this.Save(System.IO.Path.Combine(ParentDirectoryPath, "SystemFiles", "TemplateData.XML"));
                else
                {
                    switch (_temlateType)
                    {
                        case TemlateType.Site:
                            this.Save(SysAD.Info.DocumentDirectory.Combine(SysAD.Info.DocumentDirectory.AbsolutePath, "SystemFiles", "TemplateData.XML"));
                            break;
                        default:
                            this.Save(System.IO.Path.Combine(SysAD.SystemConfigPath, "TemplateData.XML"));
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                // Save failures are only shown through MsgBox.DebugShow; callers are not told.
                MsgBox.DebugShow(ex, "");
            }
        }


        public TemplateContainer TemplateContainer
        {
            get
            {
                // Built on first use, one per document, and holds a reference back to this
                // document.
                if (_templateContainer == null)
                {
                    _templateContainer = new TemplateContainer(this);
                }
                return _templateContainer;
            }
        }
    }

    /// <summary>
    /// Hosts the template boxes in a scrolling panel under a toolbar that shows the template name,
    /// a placeholder picker and an insert button.
    /// </summary>
    public class TemplateContainer : ToolStripContainer
    {
        protected CTemplateData _document;
        protected Panel _panel;

        protected ToolStripButton BtnInsertTextSite;
        protected ToolStripComboBox SiteInsertTextCombo;
        protected ToolStrip toolStrip;
        protected ToolStripLabel toolStripLabel2;
        protected ToolStripLabel siteTemplateName;
        public TemplateContainer(CTemplateData document)
        {
            this.Dock = DockStyle.Fill;
            _panel = new System.Windows.Forms.Panel();
            _panel.Dock = System.Windows.Forms.DockStyle.Fill;
            _panel.BackColor = System.Drawing.SystemColors.ControlDark;
            _panel.AutoScroll = true;
            this.ContentPanel.Controls.Add(_panel);


            this.BtnInsertTextSite = new ToolStripButton();
            this.SiteInsertTextCombo = new ToolStripComboBox();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.siteTemplateName = new System.Windows.Forms.ToolStripLabel();
            this.TopToolStripPanel.Controls.Add(this.toolStrip);
            // 
            // BtnInsertTextSite
            // 
            this.BtnInsertTextSite.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.BtnInsertTextSite.Name = "BtnInsertTextSite";
            this.BtnInsertTextSite.Size = new System.Drawing.Size(35, 22);
            this.BtnInsertTextSite.Text = "挿入";
            this.BtnInsertTextSite.Click += new System.EventHandler(this.BtnInsertTextSite_Click);
            // 
            // SiteInsertTextCombo
            // 
            this.SiteInsertTextCombo.Name = "SiteInsertTextCombo";
            this.SiteInsertTextCombo.Size = new System.Drawing.Size(121, 25);
            // These two placeholders are the ones ConvRText replaces.
            this.SiteInsertTextCombo.Items.AddRange(new object[] { "{当該地番}", "{隣接地番}" });
            // 
            // toolStrip
            // 
            this.toolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip4";
            this.toolStrip.Size = new System.Drawing.Size(521, 25);
            this.toolStrip.Stretch = true;
            this.toolStrip.TabIndex = 0;
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Size = new System.Drawing.Size(59, 22);
            this.toolStripLabel2.Text = "テンプレート";
            // 
            // siteTemplateName
            // 
            this.siteTemplateName.Name = "siteTemplateName";
            this.siteTemplateName.Size = new System.Drawing.Size(0, 22);
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel2,
            this.siteTemplateName,
            new System.Windows.Forms.ToolStripSeparator(),
            this.SiteInsertTextCombo,
            this.BtnInsertTextSite});
        }

        public string TemplateName
        {
            get { return siteTemplateName.Text; }
            set { siteTemplateName.Text = value; }
        }

        public string GetSelectTemplateString()
        {
            foreach (Control ctrl in this.Panel.Controls)
            {
                // Returns the text of the first highlighted box with its placeholders filled in,
                // or "" when no box is highlighted.
                if (ctrl is RichTextBox rtb && rtb.BackColor == Color.AliceBlue)
                {
                    return ConvRText(rtb.Text);
                }
            }
            return "";
        }

        private string ConvRText(string source)
        {
            // SysAD.Info.SelectedLand must be set, since it is dereferenced without a check.
            // Example: with 地番 "12-3", "{当該地番}の境界" becomes "12-3の境界".
            var result = source;
            string[] keywords = { "{当該地番}", "{隣接地番}" };
            foreach (string condition in keywords)
            {
                switch (condition)
                {
                    case "{当該地番}":
                        result = result.Replace(condition, SysAD.Info.SelectedLand.地番);                        
                        continue;
                    case "{隣接地番}":
                        result = result.Replace(condition, SysAD.Info.SelectedLand.Land.隣接地番名);
                        continue;
                }
            }
            return result;
        }

        private void BtnInsertTextSite_Click(object sender, EventArgs e)
        {
            foreach (Control ctrl in this.Panel.Controls)
            {
                if (ctrl is RichTextBox rtb && rtb.BackColor == Color.AliceBlue)
                {
                    // Replaces the current selection in each highlighted box with the combo text,
                    // whether typed or picked; the placeholder stays literal until ConvRText
                    // expands it.
                    rtb.SelectedText = SiteInsertTextCombo.Text;
                }
            }
        }


        public Panel Panel
        {
            get { return _panel; }
        }
    }

    /// <summary>
    /// XMLファイルのエレメントノード
    /// </summary>
    public class TemplateElement : XmlElement
    {
        protected internal TemplateElement(string localName, XmlDocument doc) : base("", localName, "", doc) { }

        public void SetTreeNode(TreeNode tnode)
        {
            // Keeps a caller-set text and sets Name to the element name, because the child lookup
            // below finds nodes by that key.
            tnode.Text = tnode.Text != "" ? tnode.Text : this.LocalName;
            tnode.Name = this.LocalName;
            foreach (XmlNode node in this.ChildNodes)
            {
                if (node is TemplateElement cn)
                {
                    // Reuses an existing child tree node with the same name, so calling this again
                    // does not add duplicate branches; Template children are skipped since they
                    // are not TemplateElements.
                    TreeNode[] ns = tnode.Nodes.Find(cn.LocalName, false);
                    if (ns.Length == 0)
                        cn.SetTreeNode(tnode.Nodes.Add(cn.LocalName));
                    else
                        cn.SetTreeNode(ns[0]);
                }
            }
        }
    }

    public class TemplateNode : XmlElement
    {
        /// <summary>
        /// Always named "Template", which matches the name CreateElement maps back to this class.
        /// </summary>
        protected internal TemplateNode(XmlDocument doc) : base("", "Template", "", doc) { }
    }
}
