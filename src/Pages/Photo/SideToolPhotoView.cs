/*
 * Builds the photo side panel, a split view that stacks a photo browser over a folder-tools pane,
 * and links it to the shared application state in SysAD. The constructor creates a FileSelecter,
 * stores it in SysAD.Info.FileSelecter, and places it between a top tool strip (up button, folder
 * drop-down, view buttons) and a bottom progress strip, with its PhotoViewer underneath. The up
 * button and the folder drop-down both move the user by setting
 * SysAD.Info.SelectedPictureDirectory. When SysAD.Infomation reports a change to "Document" or
 * "Directory", the drop-down is reset to the document's Photos folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SiteSurveyReportMaker.Pages.Photo
{
	public class SideToolPhotoView : SplitContainer , SideTools.ISideTool
	{
		/// <summary>
		/// アイコンビューとフォルダ選択を切り替えるやつ
		/// </summary>
		protected SplitContainer mvarListViewMode;
		/// <summary>
		/// Folder drop-down in the top tool strip. Choosing an InfoDirectoryItem here selects that
		/// folder, and its Path is reset whenever the document or directory changes.
		/// </summary>
		protected FolderCombo mvarDirectoryName;
		/// <summary>
		/// Progress bar on the bottom strip. It is handed to the FileSelecter as its Progress, and
		/// its width follows the strip's size.
		/// </summary>
		protected ToolStripProgressBar PrgB;

		private ViewMode mvarViewMode;

		public SideToolPhotoView(SideToolFolderTools folderView)
		{
			Name = "PhotoView";
			Text = "現場写真フォルダ";
			Dock = DockStyle.Fill;
			Orientation = Orientation.Horizontal;
			Panel1MinSize = 0;
			Panel2MinSize = 0;
			// Fixing Panel2 keeps the folder-tools pane the same height when the control is
			// resized, so only the photo area grows or shrinks.
			FixedPanel = FixedPanel.Panel2;

			var container = new ToolStripContainer() { Dock = DockStyle.Fill };

			var toolStrip = new Sima.ToolStripGroup() { GripStyle = ToolStripGripStyle.Hidden, Stretch = true };
			var TUp = new ToolStripButton { DisplayStyle = ToolStripItemDisplayStyle.Image, Image = SSRM.folder_Parent_16xLG };
			var TVL = new ToolStripButton { DisplayStyle = ToolStripItemDisplayStyle.Image, Image = SSRM.LargeItemListView_16x };
			var TVS = new ToolStripButton { DisplayStyle = ToolStripItemDisplayStyle.Image, Image = SSRM.ItemListView_16x };
			var TVD = new ToolStripButton { DisplayStyle = ToolStripItemDisplayStyle.Image, Image = SSRM.DetailDataView_16x };
			var TRefresh = new ToolStripButton { DisplayStyle = ToolStripItemDisplayStyle.Image, Image = SSRM.refresh_16xLG };

			var Stb = new ToolStrip() { GripStyle = ToolStripGripStyle.Hidden, Stretch = true };
			Stb.SizeChanged += Stb_SizeChanged;

			PrgB = new ToolStripProgressBar();
			Stb.Items.Add(PrgB);
			container.BottomToolStripPanel.Controls.Add(Stb);

			mvarDirectoryName = new FolderCombo();
			toolStrip.Items.AddRange(new ToolStripItem[]
			{
				TUp,
				mvarDirectoryName,
				new ToolStripSeparator(),
				TVL,
				TVS,
				TVD,
				TRefresh
			});
			container.TopToolStripPanel.Controls.Add(toolStrip);

			SysAD.Infomation.PropertyChanged += Infomation_PropertyChanged;

			mvarListViewMode = new SplitContainer() { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };

			// The FileSelecter must be created and published here, before the ContentPanel and
			// ListViewMode.Panel2 lines below read SysAD.Info.FileSelecter and its PhotoViewer.
			SysAD.Info.FileSelecter = new FileSelecter()
			{
				LargeViewButton = TVL,
				SmallViewButton = TVS,
				DetailViewButton = TVD,
				RefreshButton = TRefresh,
				Progress = this.PrgB
			};

			container.ContentPanel.Controls.Add(SysAD.Info.FileSelecter);
			ListViewMode.Panel1.Controls.Add(container);
			ListViewMode.Panel2.Controls.Add(SysAD.Info.FileSelecter.PhotoViewer);
			Panel1.Controls.Add(mvarListViewMode);
			Panel2.Controls.Add(folderView);

			mvarDirectoryName.SelectedIndexChanged += MvarFolderName_SelectedIndexChanged;
			TUp.Click += TUp_Click;
		}
		private void Stb_SizeChanged(object sender, EventArgs e)
		{
			// Keeps the progress bar one pixel narrower than the strip's client width, so it fills
			// the bottom strip at any panel size.
			PrgB.Width = (sender as ToolStrip).ClientSize.Width - 1;
		}
		private void TUp_Click(object sender, EventArgs e)
		{
			if (Directory.Exists(SysAD.Info.FileSelecter.ActiveDirectory))
			{
				var dI = new DirectoryInfo(SysAD.Info.FileSelecter.ActiveDirectory);
				// The up button only climbs while the parent path is at least as long as the photo
				// root. For example, with the root at C:\R\Photos (11 characters), going up from
				// C:\R\Photos\A gives C:\R\Photos and is allowed, but going up from the root gives
				// C:\R (4 characters) and is ignored.
				if(dI.Parent.FullName.Length >= SysAD.PhotoData.PhotoDirectory.Length)
					SysAD.Info.SelectedPictureDirectory = new PictureDirectoryNode(dI.Parent);
			}
		}

		private void MvarFolderName_SelectedIndexChanged(object sender, EventArgs e)
		{
			InfoDirectoryItem item;
			if ((item = mvarDirectoryName.SelectedItem as InfoDirectoryItem) != null)
			{
				SysAD.Info.SelectedPictureDirectory = new PictureDirectoryNode(item.Directory);
			}
		}

		private void Infomation_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				// A new document resets the folder list and also empties the file list. A
				// directory change only resets the folder list.
				case "Document":
					mvarDirectoryName.Items.Clear();
					mvarDirectoryName.Path = SysAD.Info.DocumentDirectory.Combine("Photos");
					SysAD.Info.FileSelecter.Items.Clear();
					break;
				case "Directory":
					mvarDirectoryName.Items.Clear();
					mvarDirectoryName.Path = SysAD.Info.DocumentDirectory.Combine("Photos");
					break;
			}

		}

		public SplitContainer ListViewMode => mvarListViewMode;


		public ViewMode Mode
		{
			get => mvarViewMode;
			set
			{
				mvarViewMode = value;
				switch (mvarViewMode)
				{
					case ViewMode.Explorer:
						Panel2Collapsed = false;
						Panel2Collapsed = true;
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Reads through the shared FileSelecter, so it is valid only after the constructor has
		/// assigned SysAD.Info.FileSelecter.
		/// </summary>
		public SideToolsPictureFileViewer PhotoViewer => SysAD.Info.FileSelecter.PhotoViewer;

		string SideTools.ISideTool.Name
		{
			get => this.Name;
			set => Name = value;
		}
	}
	public class InfoDirectoryItem
	{
		protected string _FullPath;
		protected string _DirectoryName;

		public InfoDirectoryItem(string FullPath, string Name)
		{
			_FullPath = FullPath;
			_DirectoryName = Name;
		}

		/// <summary>
		/// The path is checked on every read, so this returns null if the folder no longer exists.
		/// </summary>
		public DirectoryInfo Directory => System.IO.Directory.Exists(_FullPath) ? new DirectoryInfo(_FullPath) : null;

		/// <summary>
		/// The combo box shows this name rather than the full path.
		/// </summary>
		public override string ToString()
		{
			return _DirectoryName;
		}
	}
}
