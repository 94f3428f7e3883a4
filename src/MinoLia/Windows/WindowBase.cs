/*
 * Builds a window frame entirely in code. The top strip panel holds a title-bar strip with the
 * title, save, undo, window-control and help items, followed by a strip hosting the ribbon. The
 * bottom strip holds a size grip. The content area nests BaseSplitter, then MainSplitter in its
 * Panel1, then a view container in MainSplitter's Panel2. Ribbon page selections swap the control
 * shown in that view container, and Text reads and writes the title label rather than the form
 * caption.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using FenvaRa;
using MinoLia.CustomControl.ToolStrip;
using MinoLia.CustomControl;
using MinoLia;

namespace MinoLia.Windows
{
	public class WindowBase : Form
	{
		public WindowBase()
		{
			//'ToolStripMain
			toolStripMain = new ToolStrip()
			{
				Dock = DockStyle.None,
				GripStyle = ToolStripGripStyle.Hidden,
				Stretch = true,
				TabIndex = 0
			};
			RibbonCtrl = new MinoLia.CustomControl.ToolStripRibbonControl()
			{
				Name = "RibbonCtrl",
				Size = new System.Drawing.Size(768, 140)
			};

			// The ribbon is the only item of toolStripMain, and that strip is placed in the top
			// panel after the title bar.
			toolStripMain.Items.AddRange(new ToolStripItem[] { RibbonCtrl });

			//'TitleBar
			mvarTitle = new ToolStripLabel()
			{
				AutoSize = true,
				Name = "Title",
				Size = new System.Drawing.Size(115, 22)
			};
			SaveBtn = new ToolStripBindableButton()
			{
				Alignment = ToolStripItemAlignment.Left,
				AutoSize = false,
				BackColor = SystemColors.Control,
				DisplayStyle = ToolStripItemDisplayStyle.Image,
				Image = (System.Drawing.Image)FenvaRa.Common.ResourceManager.GetObject("save_16xLG"),
				ImageTransparentColor = Color.Magenta,
				Name = "SaveButton1",
				Size = new System.Drawing.Size(22, 22)
			};
			UndoBtn = new ToolStripBindableButton()
			{
				Alignment = ToolStripItemAlignment.Left,
				AutoSize = false,
				BackColor = SystemColors.Control,
				DisplayStyle = ToolStripItemDisplayStyle.Image,
				Image = (System.Drawing.Image)FenvaRa.Common.ResourceManager.GetObject("Undo_16x"),
				ImageTransparentColor = Color.Magenta,
				Name = "UndoButton1",
				Size = new System.Drawing.Size(22, 22)
			};
			help = new ToolStripDropDownButton()
			{
				Text = "Help",
				BackColor = Color.Aqua,
				Alignment = ToolStripItemAlignment.Right
			};
			CloseButton = new ToolStripCloseButton()
			{
				Alignment = ToolStripItemAlignment.Right,
				AutoSize = false,
				DisplayStyle = ToolStripItemDisplayStyle.Image,
				ImageTransparentColor = Color.Magenta,
				Name = "toolStripButton1",
				Size = new System.Drawing.Size(46, 22)
			};
			ResizeButton = new ToolStripResizeButton()
			{
				Alignment = ToolStripItemAlignment.Right,
				AutoSize = false,
				DisplayStyle = ToolStripItemDisplayStyle.Image,
				ImageTransparentColor = Color.Magenta,
				Name = "ResizeButton",
				Size = new System.Drawing.Size(46, 22)
			};
			StrechBar = new ToolStripSpringDragPanel()
			{
				BackColor = Color.LightCyan,
				Name = "toolStripLabel3",
				Size = new System.Drawing.Size(516, 22)
			};
			MinimizedButton = new ToolStripMinimizedButton()
			{
				Alignment = ToolStripItemAlignment.Right,
				AutoSize = false,
				DisplayStyle = ToolStripItemDisplayStyle.Image,
				ImageTransparentColor = Color.Magenta,
				Name = "MinimizedButton",
				Size = new System.Drawing.Size(46, 22)
			};
			TitleBarStrip = new ToolStrip()
			{
				BackColor = Color.FromArgb(255, 192, 128),
				Dock = DockStyle.None,
				GripStyle = ToolStripGripStyle.Hidden,
				Location = new System.Drawing.Point(0, 0),
				Name = "TitleBarStrip",
				Padding = new Padding(0),
				Stretch = true,
				TabIndex = 0
			};
			// Items with right alignment are laid out from the strip's right edge, and the rest
			// from its left edge.
			TitleBarStrip.Items.AddRange(new ToolStripItem[] { mvarTitle, SaveBtn, UndoBtn, CloseButton, ResizeButton, StrechBar, MinimizedButton, help });

			//'ResizaGrip
			ResizaGrip = new ToolStripLabel()
			{
				Alignment = ToolStripItemAlignment.Right,
				BackColor = SystemColors.Control,
				DisplayStyle = ToolStripItemDisplayStyle.Image,
				Image = (System.Drawing.Image)FenvaRa.Common.ResourceManager.GetObject("SizeGrip"),
				Name = "ResizaGrip",
				Size = new System.Drawing.Size(16, 22)
			};
			StatusBarStrip = new ToolStrip()
			{
				Dock = DockStyle.None,
				GripStyle = ToolStripGripStyle.Hidden,
				Location = new System.Drawing.Point(0, 0),
				Name = "StatusBarStrip",
				Size = new System.Drawing.Size(800, 25),
				Stretch = true,
				TabIndex = 0
			};
			StatusBarStrip.Items.AddRange(new ToolStripItem[] { ResizaGrip });

			//'MainStripContainer
			MainStripContainer = new ToolStripContainer()
			{
				Dock = DockStyle.Fill,
				Location = new System.Drawing.Point(0, 0),
				Margin = new Padding(0),
				Name = "MainStripContainer",
				Size = new System.Drawing.Size(800, 450),
				TabIndex = 0,
				Text = "MainStripContainer"
			};
			// BaseSplitter keeps Panel2 at a fixed size when the form resizes, so extra width goes
			// to Panel1, which holds MainSplitter.
			BaseSplitter = new SplitContainerBase()
			{
				BackColor = SystemColors.Control,
				FixedPanel = FixedPanel.Panel2,
				Dock = DockStyle.Fill
			};

			MainSplitter = new SplitContainerEX()
			{
				BackColor = SystemColors.Control,
				BorderStyle = BorderStyle.FixedSingle,
				Dock = DockStyle.Fill,
				SplitterDistance = 80,
				SplitterWidth = 16,
				TabIndex = 0,
				Panel1MinSize = 0,
				Panel2MinSize = 0
			};
			MainViewContainer = new ToolStripContainer()
			{
				Dock = DockStyle.Fill,
				Location = new System.Drawing.Point(0, 0),
				Name = "MainViewContainer",
				Size = new System.Drawing.Size(524, 255),
				TabIndex = 0
			};
			MainViewContainer.ContentPanel.Size = new System.Drawing.Size(524, 230);
			MainSplitter.Panel2.Controls.Add(MainViewContainer);
			// Panel1Contents clears Panel1 and docks MainSplitter to fill it.
			BaseSplitter.Panel1Contents = MainSplitter;
			MainStripContainer.ContentPanel.Controls.Add(BaseSplitter);

			MainStripContainer.TopToolStripPanel.Controls.AddRange(new ToolStrip[] { TitleBarStrip, toolStripMain });
			MainStripContainer.BottomToolStripPanel.Controls.Add(StatusBarStrip);

			Controls.Add(MainStripContainer);

			// The custom renderer paints label backgrounds, so the grip label's BackColor is
			// actually drawn.
			StatusBarStrip.Renderer = new CustomRenderer();

			RibbonCtrl.SelectViewPage += SelectViewPage;
			var l_Height = Screen.GetWorkingArea(this).Height;
			var l_Width = Screen.GetWorkingArea(this).Width;
			// The maximized bounds reach 8 pixels past the working area of the screen on every
			// side. For example, a 1920x1040 area gives (-8, -8, 1936, 1056). The area is measured
			// once, in the constructor.
			MaximizedBounds = new System.Drawing.Rectangle(-8, -8, l_Width + 16, l_Height + 16);
		}
		protected MinoLia.CustomControl.ToolStripBindableButton SaveBtn;
		protected MinoLia.CustomControl.ToolStripBindableButton UndoBtn;
		protected ToolStripDropDownButton help;
		protected ToolStripContainer MainStripContainer;

		protected MinoLia.Windows.SplitContainerEX _systemPageSwitcher;
		public SplitContainerEX MainSplitter;
		public SplitContainerBase BaseSplitter;
		protected ToolStripContainer MainViewContainer;
		protected ToolStrip toolStripMain;
		protected ToolStrip TitleBarStrip;
		protected ToolStrip StatusBarStrip;
		readonly ToolStripCloseButton CloseButton;
		protected readonly ToolStripResizeButton ResizeButton;
		protected readonly ToolStripMinimizedButton MinimizedButton;
		readonly ToolStripSpringDragPanel StrechBar;
		public ToolStripRibbonControl RibbonCtrl;


		readonly ToolStripLabel ResizaGrip;

		readonly ToolStripLabel mvarTitle;

		public class CustomRenderer : ToolStripProfessionalRenderer
		{
			/// <summary>
			/// This fills the label's content rectangle with the item's own BackColor, using a
			/// brush that is disposed after each paint.
			/// </summary>
			protected override void OnRenderLabelBackground(ToolStripItemRenderEventArgs e)
			{
				using (SolidBrush brush = new SolidBrush(e.Item.BackColor))
				{
					e.Graphics.FillRectangle(brush, e.Item.ContentRectangle);
				}
			}
		}

		/// <summary>
		/// This hides Form.Text, so setting it through a WindowBase reference changes only the
		/// title label, not the form's caption.
		/// </summary>
		public new string Text
		{
			get { return this.mvarTitle.Text; }
			set { this.mvarTitle.Text = value; }
		}


		/// <summary>
		/// A non-null page replaces the single control in the view area, or, if that control is
		/// already the page, only re-activates it with the command. When the view area holds
		/// several controls, none is removed. A null page widens MainSplitter to half, then full,
		/// width: at width 1000, a distance of 300 becomes 500, and 500 becomes 1000. Exceptions
		/// are shown in a message box.
		/// </summary>
		protected virtual void SelectViewPage(object sednder, ToolStripRibbonControl.SelectViewPageEventArgs e)
		{
			try
			{
				if (e.ViewPage != null)
				{
					if (this.MainViewContainer.ContentPanel.Controls.Count == 1)
					{
						var l_Capsul = this.MainViewContainer.ContentPanel.Controls[0];
						if (l_Capsul == e.ViewPage)
						{
							e.ViewPage.Active(e.Command);
							return;
						}
						this.MainViewContainer.ContentPanel.Controls.Remove(l_Capsul);
					}
					this.MainViewContainer.ContentPanel.Controls.Add(e.ViewPage);
					// Pending window messages, such as the layout of the newly added page, are
					// processed before Active runs on it.
					System.Windows.Forms.Application.DoEvents();
					e.ViewPage.Active(e.Command);
				}
				else
				{
					if (this.MainSplitter.SplitterDistance < this.MainSplitter.ClientSize.Width / 2)
						this.MainSplitter.SplitterDistance = this.MainSplitter.ClientSize.Width / 2;
					else if (this.MainSplitter.SplitterDistance >= this.MainSplitter.ClientSize.Width / 2)
						this.MainSplitter.SplitterDistance = this.MainSplitter.ClientSize.Width;
				}
			}
			catch (Exception ex)
			{
				MsgBox.Show(ex, "");
			}
		}
	}
}
