/*
 * Implements the 開く panel, which lists recently used site folders from SysAD.Info.UsedList,
 * grouped by creation date with the newest first. Checked rows can be opened in the shell or
 * removed from the history, which is then saved. Clicking an already selected row a second time
 * loads that site. Another folder can be opened through a dialog; it is accepted only when
 * SystemFiles\Data.XML exists, and is then added to the history. ReLoad rereads the history and
 * rebuilds the list through LoadXML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Xml;

using MinoLia;
using MinoLia.CustomControl.Ribbon;

namespace SiteSurveyReportMaker.Pages.Files
{
	/// <summary>
	/// 開く
	/// </summary>
	public class PanelOpenSiteDirectory : PanelSubFile
	{
		private ListView OpenFileList;


		public PanelOpenSiteDirectory(PageBase parent) : base(parent, "開く")
		{

			AddCtrl(new Label
			{
				AutoSize = true,
				Margin = new Padding(0, 40, 0, 0),
				Text = "最近使用した現場フォルダ"

			}, true);


			// AddCtrl returns the control it was given, so the cast keeps a typed reference to the
			// list.
			OpenFileList = AddCtrl(new ListView
			{
				CheckBoxes = true,
				FullRowSelect = true,
				Font = new Font(this.Font.FontFamily, 12),
				View = View.Details,
				MultiSelect = false,
				Dock = DockStyle.Bottom
			}, true) as ListView;


			AddCtrl(new PictureBox { Image = SSRM.folder_Open_16xLG, SizeMode = PictureBoxSizeMode.Zoom, Size = new Size(18, 18), Margin = new Padding(3)}, false);
			// Hover styling comes from LabelEx, and clicking opens the folder dialog.
			LabelEx btnOpenOther = new LabelEx
			{
				Text = "他のフォルダを開く",
				Font = new Font("ＭＳ Ｐ明朝", 14),
				Width = 180,
				Margin = new Padding(3)
			};
			btnOpenOther.Click += OpenLabel_Click;
			AddCtrl(btnOpenOther, true);


			LinkLabel btnExplorer = new LinkLabel
			{
				LinkBehavior = LinkBehavior.HoverUnderline,
				ImageAlign = ContentAlignment.MiddleLeft,
				Image = SSRM.folder_Open_16xLG,
				LinkColor = Color.Black,

				Text = ".      選択されたフォルダをエクスプローラーで開く",
				AutoSize = true,				
				Font = new Font(this.Font.FontFamily, 10),
			};

			btnExplorer.LinkClicked += BtnExplorer_LinkClicked;
			AddCtrl(btnExplorer, false);


			LinkLabel btnRemove = new LinkLabel
			{
				Margin = new Padding(20, 0, 0, 0),
				LinkBehavior = LinkBehavior.HoverUnderline,
				ImageAlign = ContentAlignment.MiddleLeft,
				Image = SSRM.SketchflowRemoveScreen_16x,
				LinkColor = Color.Black,

				Text = ".      選択されたフォルダをリストから削除",
				AutoSize = true,
				Font = new Font(this.Font.FontFamily, 10),
			};
			btnRemove.LinkClicked += BtnRemove_LinkClicked;
			AddCtrl(btnRemove, true);

			// Column order matters: index 1, the folder path, is read by remove, explorer and
			// open, and index 3, the date, drives the sorter.
			OpenFileList.Columns.Add(new ColumnHeader { Text = "現場名", Width=180 });
			OpenFileList.Columns.Add(new ColumnHeader { Text = "フォルダの場所", Width = 300 });
			OpenFileList.Columns.Add(new ColumnHeader { Text = "工事番号", Width = 300 });
			OpenFileList.Columns.Add(new ColumnHeader { Text = "作成日", Width = 300 });

			OpenFileList.MouseClick += OpenFileList_MouseClick;

			OpenFileList.Groups.Add("不明", "不明");


			// The list is filled during construction, so SysAD.Info.UsedList must already be
			// available when this panel is created.
			LoadXML();

			this.SizeChanged += PanelOpenSiteFolder_SizeChanged;
			 
		}
		/// <summary>
		/// Remembers the last selected row that was clicked, so that a second click on the same row
		/// opens it.
		/// </summary>
		private ListViewItem selectItem = null;

		/// <summary>
		/// Matches each checked row to history entries by directory path. Rows are collected first
		/// and removed afterwards, outside the loop over CheckedItems. The history file is then
		/// saved.
		/// </summary>
		private void BtnRemove_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			List<ListViewItem> removeList = new List<ListViewItem>();

			foreach (ListViewItem ho in OpenFileList.CheckedItems)
			{
				foreach(XmlNode n in SysAD.Info.UsedList.DocumentElement.ChildNodes)
				{
					if(n is UsedHistory hs && hs.DirectoryPath == ho.SubItems[1].Text)
					{
						SysAD.Info.UsedList.DocumentElement.RemoveChild(n);
						removeList.Add(ho);
					}
				}
			}

			foreach(ListViewItem l in removeList)
			{
				OpenFileList.Items.Remove(l);
			}

			SysAD.Info.UsedList.SaveDocument();
		}

		/// <summary>
		/// Each checked row whose directory exists is opened through the shell; rows with missing
		/// directories are skipped without a message.
		/// </summary>
		private void BtnExplorer_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			foreach (ListViewItem ho in OpenFileList.CheckedItems)
			{
				string p = ho.SubItems[1].Text;

				if(Directory.Exists(p))
				{
					Process.Start(p);
				}
			}
		}

		/// <summary>
		/// Rejects folders without SystemFiles\Data.XML. If loading fails, nothing is added to the
		/// history. On success, the folder's creation time and an empty 工事番号 are recorded.
		/// </summary>
		private void OpenLabel_Click(object sender, EventArgs e)
		{
			var f = new FolderBrowserDialog()
			{
				Description = "フォルダを指定してください。",
				RootFolder = System.Environment.SpecialFolder.Desktop,
				SelectedPath = @"C:\Windows",
				ShowNewFolderButton = true
			};

			if( f.ShowDialog( this ) == DialogResult.OK)
			{
				var d = new DirectoryInfo(f.SelectedPath);
				var p = Path.Combine(f.SelectedPath, "SystemFiles", "Data.XML");

				if (!File.Exists(p))
				{
					MsgBox.Show("このフォルダは現場ファイルではありません。");
					return;
				}


				if (!SysAD.LoadSiteDocument(f.SelectedPath)) return;
				// Clears any pending two-click selection, because a site has just been opened.
				selectItem = null;
				SysAD.MainRibbon.SetActiveRibbon("土地一覧");


				ReportDocument.SiteInformation info = SysAD.Document.Information;
				SysAD.Info.UsedList.AddList(SysAD.Document.ID, info.名称, d.CreationTime, "", d.FullName);
				SysAD.Info.UsedList.SaveDocument();

				
			}
		}


		public void ReLoad()
		{
			SysAD.Info.UsedList.ReLoad();
			LoadXML();
		}


		/// <summary>
		/// First pass: collects every recorded 作成日 and sorts them newest first, so the groups are
		/// created in that order. For example, a later and an earlier date give the later date's
		/// group first.
		/// </summary>
		private void LoadXML()
		{
			OpenFileList.Groups.Clear();
			OpenFileList.Items.Clear();

			var list = new List<string>();
			var Dl   = new List<DateTime>();

			foreach(XmlNode n in SysAD.Info.UsedList.DocumentElement.ChildNodes)
			{
				if(n is UsedHistory h && h.作成日.HasValue)
				{
					Dl.Add(h.作成日.Value);
				}
			}

			Dl.Sort(new GroupComparer());

			foreach (DateTime d in Dl)
			{
				OpenFileList.Groups.Add(d.ToLongDateString(), d.ToLongDateString());
			}


			foreach (XmlNode n in SysAD.Info.UsedList.DocumentElement.ChildNodes)
			{
				if (n is UsedHistory h)
				{
					// Entries whose folder no longer exists get 見つかりません and are left out of the
					// list. Existing entries without a date take the folder's creation time, which
					// is also stored back into 作成日.
					string dateStr = "不明";

					if (!h.Exists())
						dateStr = "見つかりません";
					else if(h.作成日.HasValue)
						dateStr = h.作成日.Value.ToLongDateString();
					else
					{
						if (h.Exists())
						{
							dateStr = h.CreateTime().Value.ToLongDateString();
							h.作成日 = h.CreateTime();
						}
						else
							dateStr = "見つかりません";
					}

					switch(dateStr)
					{
						case "見つかりません":
							break;

						default:
							// list holds the date strings already placed. The first item of a date
							// looks its group up by key, and later items of that date find the
							// group by name.
							if(!list.Contains(dateStr))
							{
								ListViewGroup g = OpenFileList.Groups[h.作成日.Value.ToLongDateString()];
								ListViewItem item = new ListViewItem(new string[] { h.名称, h.DirectoryPath, h.工事番号, h.作成日.Value.ToLongDateString() });
								item.Group = g;
								OpenFileList.Items.Add(item);
								list.Add(dateStr);
							}
							else
							{
								foreach (ListViewGroup g in OpenFileList.Groups)
								{
									if(g.Name == dateStr)
									{
										ListViewItem item = new ListViewItem(new string[] { h.名称, h.DirectoryPath, h.工事番号, h.作成日.Value.ToLongDateString() });
										item.Group = g;
										OpenFileList.Items.Add(item);
										break;
									}
								}
							}

							break;

					}
				}
			}

			// A width of -1 sizes each column to its longest content.
			foreach (ColumnHeader c in OpenFileList.Columns) c.Width = -1;
			// Sorts on the date column, newest first.
			OpenFileList.ListViewItemSorter = new ListViewItemComparer(3);
		}


		/// <summary>
		/// Clicks within the leftmost 50 pixels, where the check boxes sit, are ignored so that
		/// toggling a check does not count toward opening.
		/// </summary>
		private void OpenFileList_MouseClick(object sender, MouseEventArgs e)
		{
			ListViewHitTestInfo info = OpenFileList.HitTest(e.X, e.Y);
		

			if(e.X > 50 && info.Item != null) switch (e.Button)
			{

					case MouseButtons.Left:

						// The first click on a selected row arms it, and a click on a different
						// row re-arms. A second click on the armed row loads it and disarms either
						// way. The ribbon switches only if the load succeeded.
						if (OpenFileList.SelectedItems.Contains(info.Item))
						{

							if(selectItem == null)
								selectItem = info.Item;
							else if (selectItem != info.Item)
								selectItem = info.Item;
							else
							{
								bool opened = SysAD.LoadSiteDocument(selectItem.SubItems[1].Text);
								selectItem = null;
								if (opened) SysAD.MainRibbon.SetActiveRibbon("土地一覧");
							}
						}

						break;

					case MouseButtons.Right:
						break;
			}
		}

		/// <summary>
		/// Keeps the list inside the 20-pixel padding and at 60 percent of the height. For example,
		/// a 1000x700 client area gives a 960x420 list.
		/// </summary>
		private void PanelOpenSiteFolder_SizeChanged(object sender, EventArgs e)
		{
			OpenFileList.Width  = this.ClientSize.Width - 40;
			OpenFileList.Height = this.ClientSize.Height* 6 / 10;
		}

		/// <summary>
		/// Label that turns blue and underlined while the pointer is over it, and returns to black
		/// regular text when the pointer leaves.
		/// </summary>
		public class LabelEx : Label
		{
			public LabelEx() : base() { }

			protected override void OnMouseEnter(EventArgs e)
			{
				this.ForeColor = Color.Blue;
				this.Font = new Font("ＭＳ Ｐ明朝", 14, System.Drawing.FontStyle.Underline);
				base.OnMouseEnter(e);
			}

			protected override void OnMouseLeave(EventArgs e)
			{
				this.ForeColor = Color.Black;
				this.Font = new Font("ＭＳ Ｐ明朝", 14, System.Drawing.FontStyle.Regular);
				base.OnMouseLeave(e);
			}

		}
	}

	/// <summary>
	/// Arguments are swapped in DateTime.Compare, so sorting gives descending order, newest first.
	/// </summary>
	public class GroupComparer : IComparer<DateTime>
	{
		public int Compare(DateTime x, DateTime y)
		{
			return DateTime.Compare(y, x);
		}
	}

	public class ListViewItemComparer : System.Collections.IComparer
	{
		protected int _column;

		public ListViewItemComparer(int col)
		{
			_column = col;
		}

		/// <summary>
		/// When both cells parse as dates, the newer one sorts first; otherwise it falls back to a
		/// culture-sensitive comparison of the cell texts.
		/// </summary>
		public int Compare(object x, object y)
		{
			System.Windows.Forms.ListViewItem a = (System.Windows.Forms.ListViewItem)x;
			System.Windows.Forms.ListViewItem b = (System.Windows.Forms.ListViewItem)y;

			if(DateTime.TryParse(a.SubItems[_column].Text, out DateTime d1) && DateTime.TryParse(b.SubItems[_column].Text, out DateTime d2))
			{
				return DateTime.Compare(d2, d1);
			}

			return String.Compare(a.SubItems[_column].Text, b.SubItems[_column].Text);
		}
	}


}
