/*
 * Builds one form. SetView applies the background attributes to a FlowPanel, then lets each
 * InputElement child add its control to that panel, passing the navigator on.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace MinoLia.ApplicationDesigner
{
    public class FormElement : XmlElement
    {
        private FlowPanel mvarPanel;

        public FormElement(XmlDocument doc) : base("", "Form", "", doc)
        {
        }

        /// <summary>
        /// Form要素のView時の設定
        /// </summary>
        /// <param name="panel"></param>
        public void SetView(NotifyNavigator navigator, FlowPanel panel = null)
        {
            // A supplied panel replaces the lazily created one. Without one, Panel creates a new
            // FlowPanel on first use.
            if (panel != null)
                mvarPanel = panel;
            foreach (XmlAttribute attr in Attributes)
            {
                switch (attr.Name)
                {
                    // If both background attributes are present, the later one in attribute order
                    // wins, since each overwrites BackColor.
                    case "BackGround":
                        Panel.BackColor = Color.FromName(attr.Value);
                        break;
                    case "BackGroundSystemColor":
                        switch (attr.Value)
                        {
                            case "ControlLight":
                                Panel.BackColor = SystemColors.ControlLight; 
                                break;
                            default:
                                Panel.BackColor = Color.FromName(attr.Value);
                                break;
                        }
                        break;
                }
            }

            foreach (XmlNode node in ChildNodes)
            {
                // Text, comment and any other non-input children are skipped.
                if (node is InputElement entity)
                {
                    entity.SetCtrl(Panel, navigator);
                }
            }
        }

        public FlowPanel Panel {
            get{
                if (mvarPanel == null)
                    mvarPanel = new FlowPanel();
                return mvarPanel;
            }
        }
    }
}
