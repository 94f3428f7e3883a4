/*
 * Builds an XML document that mirrors the control tree of a Windows Forms object. The root element
 * is named after the object's full type name. If the object is a Form, each top-level control
 * becomes a child element, and each of those elements adds elements for its own child controls,
 * recursively. Element names come from full type names with "+" replaced by "_". A control's
 * non-empty Name and Text are stored as attributes. The document is complete when the constructor
 * returns.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using MinoLia.CustomControl;

namespace SiteSurveyReportMaker
{
    public class FormLayoutTree : XmlDocument
    {
        public FormLayoutTree(object frm)
            : base()
        {
            var declaration = this.CreateXmlDeclaration("1.0", "UTF-8", null);
            var tp = frm.GetType().FullName;
            var root = this.CreateElement(tp);

            // The declaration is appended before the root so that it is the document's first node.
            this.AppendChild(declaration);
            this.AppendChild(root);

            // Any object that is not a Form produces a document holding only an empty root
            // element.
            if (frm is Form)
            {
                var f = (Form)frm;
                foreach (Control item in f.Controls)
                {
                    var t = item.GetType().FullName;
                    // Passing this document as the owner lets the new element be appended under
                    // the root. Building that element also builds its whole subtree.
                    var node = new ChildControls(this, t, item);
                    root.AppendChild(node);
                }
            }
        }

        /// <summary>
        /// An element for one control. Its constructor recurses over the control's Controls
        /// collection, so creating one element creates elements for every descendant.
        /// </summary>
        public class ChildControls : XmlElement
        {
            /// <summary>
            /// Uses an empty prefix and namespace, so the element name is just the converted type
            /// name.
            /// </summary>
            public ChildControls(XmlDocument doc, string CtrlType, Control ctrl)
                : base("", NameConv(CtrlType), "", doc)
            {

                // An empty Name or Text is left out, so a missing attribute means the value was
                // empty.
                if (ctrl.Name.Length != 0) this.SetAttribute("Name", ctrl.Name);
                if (ctrl.Text.Length != 0) this.SetAttribute("Text", ctrl.Text);


                // Both branches add one child element per child control in the same way. Only the
                // default branch also writes a line like case "X": to the console, naming each
                // type that is not in the list.
                switch (CtrlType)
                {
                    case "System.Windows.Forms.ToolStrip":
                    case "System.Windows.Forms.SplitContainer":
                    case "MinoLia.Windows.SplitContainerBase":
                    case "MinoLia.Windows.SplitContainerEX":
                    case "MinoLia.CustomControl.ToolStripRibbonControl_TabCtrl":
                    case "MinoLia.CustomControl.Ribbon.RibbonGroupPanel":
                    case "MinoLia.CustomControl.Ribbon.RibbonButton":
                    case "System.Windows.Forms.PictureBox":
                    case "System.Windows.Forms.ToolStripContentPanel":
                    case "System.Windows.Forms.SplitterPanel":
                    case "System.Windows.Forms.HScrollBar":
                    case "System.Windows.Forms.VScrollBar":
                    case "System.Windows.Forms.ToolStripPanel":
                    case "System.Windows.Forms.Label":
                    case "System.Windows.Forms.TextBox":
                    case "System.Windows.Forms.Button":
                    case "System.Windows.Forms.GroupBox":
                    case "System.Windows.Forms.ListView":
                    case "System.Windows.Forms.PropertyGrid":
                    case "System.Windows.Forms.PropertyGridInternal.DocComment":
                    case "System.Windows.Forms.PropertyGridInternal.HotCommands":
                    case "System.Windows.Forms.LinkLabel":
                    case "System.Windows.Forms.PropertyGridInternal.PropertyGridView":
                    case "System.Windows.Forms.PropertyGridInternal.PropertyGridView_GridViewEdit":
                    case "System.Windows.Forms.PropertyGridInternal.DropDownButton":
                    case "System.Windows.Forms.FlowLayoutPanel":
                    case "System.Windows.Forms.CheckBox":
                    case "SiteSurveyReportMaker.RibbonPhoto":
                    case "SiteSurveyReportMaker.Ribbon立会証明書":
                    case "SiteSurveyReportMaker.LandList":
                    case "SiteSurveyReportMaker.PageFiles":
                    case "SiteSurveyReportMaker.PanelInfomation":
                    case "SiteSurveyReportMaker.PanelSave":
                    case "SiteSurveyReportMaker.PageFiles_GroupList":
                    case "SiteSurveyReportMaker.SideTools.SideToolContainer":
                    case "SiteSurveyReportMaker.SideTools.SideToolPersons":
                    case "SiteSurveyReportMaker.RibbonFile":
                    case "SiteSurveyReportMaker.RibbonReport":
                    case "SiteSurveyReportMaker.RibbonSIMA":
                        // Children are enumerated as object here and cast to Control when the
                        // element is built.
                        foreach (var item in ctrl.Controls)
                        {

                            var t = item.GetType().FullName;

                            var node = new ChildControls(doc, t, (Control)item);
                            this.AppendChild(node);
                        }
                        break;
                    default:
                        Console.WriteLine("case \"" + NameConv(CtrlType) + "\":");
                        foreach (Control item in ctrl.Controls)
                        {
                            var t = item.GetType().FullName;
                            var node = new ChildControls(doc, t, item);
                            this.AppendChild(node);
                        }
                        break;
                }
            }

            /// <summary>
            /// FullName separates a nested type from its outer type with "+", which is not allowed
            /// in XML names. For example, "A.B+C" becomes "A.B_C".
            /// </summary>
            public static string NameConv(string str)
            {
                return str.Replace("+", "_");
            }

        }

        /// <summary>
        /// Creates an element named with itemType exactly as given, without NameConv. The
        /// constructor adds no attributes and no children.
        /// </summary>
        public class ToolStripItemElement : XmlElement
        {
            public ToolStripItemElement(XmlDocument doc, string itemType, ToolStripItem item)
                : base("", itemType, "", doc)
            {

            }
        }
    }
}
