/*
 * Groups child inputs inside a GroupBox that holds its own FlowPanel. SetCtrl replaces the base
 * layout entirely, so Title becomes the box caption instead of a separate label. Label.*
 * attributes set the colours and width that the children's labels read from the inner panel. The
 * box then follows the width of the parent panel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace MinoLia.ApplicationDesigner
{
    public class GroupElement : InputElement
    {
        public GroupBox frame;
        public FlowPanel body;

        public GroupElement(XmlDocument doc) : base("Group", doc)
        {
        }

        public override Control Ctrl {
            get{
                if (body == null)
                {
                    body = new FlowPanel();
                }
                return body;
            }
        }

        public override void SetCtrl(FlowPanel panel, NotifyNavigator source)
        {

            // Keeps the frame as wide as the parent, less a margin: a 500-pixel panel gives 496,
            // or 476 when AutoScroll is on.
            panel.SizeChanged += Panel_SizeChanged;

            if (body == null)
            {
                body = new FlowPanel();
            }

            // Label settings must be on the inner panel before the children are built, because
            // each child copies them when it creates its title label. Colours are parsed by
            // ColorTranslator.FromHtml, which accepts forms such as #FF0000 or Red.
            if (Attributes["Label.BackColor"] != null && Attributes["Label.BackColor"].Value.Length > 0)
            {
                string mstrColor = Attributes["Label.BackColor"].Value;
                body.LabelBackColor = ColorTranslator.FromHtml(mstrColor);
            }
            if (Attributes["Label.ForeColor"] != null && Attributes["Label.ForeColor"].Value.Length > 0)
            {
                string mstrColor = Attributes["Label.ForeColor"].Value;
                body.LabelForeColor = ColorTranslator.FromHtml(mstrColor);
            }
            if (Attributes["Label.Width"] != null && int.TryParse(Attributes["Label.Width"].Value,out int width))
            {
                body.LabelWidth = width;
            }
            foreach (XmlNode node in ChildNodes)
            {
                if (node is InputElement entity) {
                    entity.SetCtrl((FlowPanel)Ctrl, source);
                }
            }

            Ctrl.Dock = DockStyle.Fill;

            frame = new GroupBox();
            frame.Controls.Add(Ctrl);
            // Height sizes the frame, while ForeColor and BackColor below are applied to the inner
            // panel.
            if (Attributes["Height"] != null && int.TryParse(Attributes["Height"].Value, out int height))
            {
                frame.Height = height;
            }
            if (Attributes["ForeColor"] != null && Attributes["ForeColor"].Value.Length > 0)
            {
                string mstrColor = Attributes["ForeColor"].Value;
                Ctrl.ForeColor = ColorTranslator.FromHtml(mstrColor);
            }
            if (Attributes["BackColor"] != null && Attributes["BackColor"].Value.Length > 0)
            {
                string mstrColor = Attributes["BackColor"].Value;
                Ctrl.BackColor = ColorTranslator.FromHtml(mstrColor);
            }

            if (Title.Length>0)
            {
                frame.Text = Title;
            }
            panel.Controls.Add(frame);
            if (Newline)
            {
                panel.SetFlowBreak(frame, true);
            }
        }

        public override void SetCtrlValue(object value, bool Initialize = false)
        {
        }

        private void Panel_SizeChanged(object sender, EventArgs e)
        {
            var panel = (FlowPanel)sender;
            frame.Width = panel.Width - 4 - (panel.AutoScroll ? 20 : 0);
        }
    }
}
