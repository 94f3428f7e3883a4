/*
 * RibbonPage is a tab whose ToolStripContainer holds a top-down flow of command groups, with a
 * right-hand strip whose chevron button toggles the parent TabCtrl's Expanded. Subclasses build
 * controls with AddButton, AddTextBox and CreateBindingCheckBox, then place them through AddGroup.
 * Every button click goes to the virtual DoCommand, where ConvCommand can turn the sender back
 * into a command string. ViewPage links the page to the PageBase shown for it. RibbonButton is a
 * label styled as a hover button, and RibbonTextBox is a captioned text box that raises
 * PropertyChanged for "Text".
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using FenvaRa;

namespace MinoLia.CustomControl.Ribbon
{
    public abstract class RibbonPage : TabPage
    {
        protected ToolStripContainer TSC;
        protected FlowLayoutPanel contentPanel;
        protected System.Windows.Forms.ToolStrip rightStrip;
        protected PageBase mvarViewPage;
        protected bool hasView;
        protected string _RelationPage;
        /// <summary>
        /// ToolStripRibbonControl's Selecting handler cancels selection of this tab when this is
        /// false.
        /// </summary>
        public abstract bool CanSelectAndOpen { get; }

        /// <summary>
        /// True once any group is added; SetActiveRibbon uses it to decide whether the ribbon is
        /// expanded.
        /// </summary>
        public bool HasCommandButton => contentPanel.Controls.Count > 0;
        public FlowLayoutPanel ContentPanel => contentPanel;
        public bool HasView => hasView;

        public RibbonPage()
        {
            // Subclasses can clear hasView; TabCtrl re-expands on a tab click only when it is
            // true.
            hasView = true;

            this.BackColor = Color.White;
            UseVisualStyleBackColor = true;
            TSC = new ToolStripContainer() { Dock = DockStyle.Fill };
            contentPanel = new FlowLayoutPanel() { Dock = DockStyle.Fill };
            contentPanel.FlowDirection = FlowDirection.TopDown;
            TSC.ContentPanel.Controls.Add(contentPanel);
            Controls.Add(TSC);

            rightStrip = new System.Windows.Forms.ToolStrip() { GripStyle = ToolStripGripStyle.Hidden, Stretch = true };

            var expandButton = new ToolStripButton() { Image = Common.ResourceManager.GetObject("up_chevron") as Image };
            rightStrip.Items.Add(expandButton);
            expandButton.Click += ExpandButtonClick;

            TSC.RightToolStripPanel.Controls.Add(rightStrip);
        }

		public string RelationPage{get => _RelationPage;}

        private void ExpandButtonClick(object sender, EventArgs e)
        {
            // Acts only when this page sits directly in a ribbon TabCtrl; otherwise the click is
            // ignored.
            if (Parent is ToolStripRibbonControl.TabCtrl r)
            {
                r.Expanded = !r.Expanded;
            }
        }
        public PageBase ParentPage { get => mvarViewPage; }

        public void AddGroup(string GroupText, params Control[] controls)
        {
            contentPanel.Controls.Add(new RibbonGroupPanel(GroupText, controls));
        }

		public CheckBox CreateBindingCheckBox(bool bChecked, object DataSource, string text, string bindingKey)
		{
			var ctl = new CheckBox()
			{
				Text = text,
				Checked = bChecked,
				AutoSize = true,
				Margin = new Padding(0, 0, 0, 0),
			};
			// Without an IInfomationBase source that has ObjectValues, the checkbox is returned
			// unlinked.
			if(DataSource is Binding.IInfomationBase o)
				if (o.ObjectValues != null)
				{
					// Seeds the entry with the initial state, so both sides agree before either
					// handler runs.
					o.ObjectValues[bindingKey] = bChecked;
					// 読み取り専用の ObjectValues へのバインドの代わりに、チェックと値を直接つなぐ
					ctl.CheckedChanged += (s, e) => o.ObjectValues[bindingKey] = ctl.Checked;
					// The cast assumes the entry holds a bool. Setting Checked to its current
					// value raises no CheckedChanged, so the two handlers do not loop.
					o.ObjectValues.PropertyChanged += (s, e) => { if (e.PropertyName == bindingKey) ctl.Checked = (bool)o.ObjectValues[bindingKey]; };
				}

			return ctl;
		}


		public PageBase ViewPage
		{
			set{mvarViewPage = value;}
			get{return mvarViewPage;}
        }
        /// <summary>
        /// The button is returned, not placed; callers hand it to AddGroup.
        /// </summary>
        public RibbonButton AddButton(string Text, Image img = null, System.Windows.Forms.Binding binding = null)
        {
            var btn = new RibbonButton() { TextAlign = ContentAlignment.MiddleLeft };
            btn.Text = Text;
            if (img != null)
            {
                btn.Image = img;
                // The "＿ " prefix is stripped again by ConvCommand.
                btn.Text = "＿ " + Text;
			    btn.ImageAlign = ContentAlignment.MiddleLeft;
            }
            if (binding != null) btn.DataBindings.Add(binding);
            // Every button routes its click to this page's DoCommand override.
            btn.Click += DoCommand;
            return btn;
        }

        public RibbonTextBox AddTextBox(string title, int Width, System.Windows.Forms.Binding binding = null) {
            var tbx = new RibbonTextBox() { Title = title, Width = Width };
            if (binding != null) {
                tbx.DataBindings.Add(binding);
            }

            return tbx;
		}

		/// <summary>
		/// The height is copied from the page at call time. The flow break makes the top-down
		/// contentPanel start a new column after the splitter.
		/// </summary>
		public PictureBox AddHorizontalSplitter()
		{
            var split = new PictureBox() {
				BorderStyle = BorderStyle.FixedSingle,
				Width = 1,
				Height = this.Height
			};
			contentPanel.SetFlowBreak(split, true);

			return split;
		}

        public PictureBox AddVirticalSplitter()
        {
            var split = new PictureBox() {
                Dock = DockStyle.Fill,
                BorderStyle = BorderStyle.FixedSingle,
                Height = 1
            };

            return split;
        }

        virtual public void DoCommand(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Example: an image button with text "＿ Save" loses its first character to give " Save",
        /// which Trim turns into "Save". Plain button text is only trimmed, a CheckBox gives its
        /// text unchanged, and anything else gives "".
        /// </summary>
        protected string ConvCommand(object ctrl)
        {
            if (ctrl is RibbonButton)
            {
                var label = (RibbonButton)ctrl;
                if (label.Text.StartsWith("＿ "))
                    return label.Text.Substring(1).Trim();
                else
                    return label.Text.Trim();
            }
            else if(ctrl is CheckBox r)
			{
				return r.Text;
				
			}
			return "";

        }

        public Label AddGroupLabel(string sText)
        {
            var ctlLabel = new Label() { Text = sText, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Margin = new Padding(0, 0, 0, 0) };
            return ctlLabel;
        }

    }

	public class RibbonButton : Label
	{
		public RibbonButton()
		{
			this.AutoSize = true;
			Margin = new Padding(0,2,0,2);
			Padding = new Padding(0,2,0,2);
			FlatStyle = FlatStyle.Flat;
			this.Anchor = AnchorStyles.Left | AnchorStyles.Right;
		    this.MouseHover += new EventHandler(RibbonButton_MouseHover);
			this.MouseLeave += new EventHandler(RibbonButton_MouseLeave);
		}
		/// <summary>
		/// Leaving restores SystemColors.Control rather than any BackColor set earlier.
		/// </summary>
		private void RibbonButton_MouseLeave(object sender, EventArgs e)
		{
			this.BackColor = SystemColors.Control;
			this.ForeColor = Color.Black;
		}

		/// <summary>
		/// MouseHover fires only after the pointer rests, so the highlight shows with a short
		/// delay.
		/// </summary>
		private void RibbonButton_MouseHover(object sender, EventArgs e)
		{
			this.ForeColor = Color.White;
			this.BackColor = Color.Navy;
		}
	}


    public class RibbonTextBox : Panel, System.ComponentModel.INotifyPropertyChanged {
        private Label _label;
        private TextBox _textBox;

        public RibbonTextBox() {
            _label = new Label() { AutoSize = true, BorderStyle = BorderStyle.None, Dock = DockStyle.Left, Padding = new Padding(0), Margin = new Padding(0) };
            _textBox = new TextBox() { AutoSize = false, BackColor= Color.White, BorderStyle = BorderStyle.FixedSingle, Dock = DockStyle.Right, Padding = new Padding(0), Margin=new Padding(0) };
            // The panel takes the text box's default height.
            Height = _textBox.Height;
            _textBox.TextChanged += _textBoxChanged;
            _label.SizeChanged += _label_SizeChanged;
            Controls.AddRange(new Control[] { _label, _textBox  }) ;
        }

        private void _label_SizeChanged(object sender, EventArgs e)
        {
            // Only a change in the label's size triggers this. When the panel is no wider than the
            // label, the box keeps its width.
            if (ClientSize.Width > _label.Width) _textBox.Width = ClientSize.Width - _label.Width;
        }

        private void _textBoxChanged(object sender, EventArgs e)
        {
            // The sender is the inner TextBox, not this panel.
            PropertyChanged?.Invoke(_textBox, new System.ComponentModel.PropertyChangedEventArgs("Text"));
        }

        /// <summary>
        /// Hides Control.DataBindings, so bindings passed to AddTextBox attach to the inner
        /// TextBox.
        /// </summary>
        public ControlBindingsCollection DataBindings
        {
            get => _textBox.DataBindings;
        }
        public string Title
        {
            get => _label.Text;
            set
            {
                _label.Text = value;
                // Grows the label to fit the caption but never shrinks it; the resize then refits
                // the text box.
                if (_label.PreferredWidth > _label.Width) _label.Width = _label.PreferredWidth;
            }

        }

        public string Text
        {
            get => _textBox.Text;
            set
            {
                _textBox.Text = value;
                PropertyChanged?.Invoke(_textBox, new System.ComponentModel.PropertyChangedEventArgs("Text"));

            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
