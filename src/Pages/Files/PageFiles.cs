/*
 * Builds the file page: a left-docked command list whose entries each map to a sub-panel, with
 * only the chosen panel made visible. The sub-panels add themselves to this page in their
 * PanelSubFile constructors, so GroupList only toggles their Visible flags through its
 * text-to-panel dictionary. Selecting an item shows its panel only when the item is enabled. The
 * 情報 item starts disabled until InitDocumentData sees a loaded document. Clicking 終了 exits the
 * application.
 */
using System.Collections.Generic;

using System.Windows.Forms;
using System.Drawing;

using MinoLia;
using MinoLia.CustomControl.Ribbon;
using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker.Pages.Files
{
	public class PageFiles : PageBase
	{
		/// <summary>
		/// Public so that other panels can reach sibling panels through GetPanel, as PanelAddNew
		/// does with the 開く panel after creating a site.
		/// </summary>
		public GroupList list;
		/// <summary>
		/// Kept so that InitDocumentData can enable the information entry once a document exists.
		/// </summary>
		private ListViewItemEX _info;

		public PageFiles() : base()
		{
			BackColor = Color.White;

			list = new GroupList {
				Alignment = ListViewAlignment.Left,
				BackColor = Color.FromArgb(255, 255, 192, 128),
				Dock = DockStyle.Left,
				Font = new Font(this.Font.FontFamily, 12),
				ForeColor = Color.Navy,
				SmallImageList = new ImageList(),
				HoverSelection = true,				
				Margin = new Padding(10, 10, 10, 10),
				View = View.List,
				Width = 200
			};
			// Each row shows the bar image as a marker, and the 50-pixel image height makes the
			// rows tall.
			list.SmallImageList.ImageSize = new Size(8, 50);


			// A solid orange-red 6x48 bar used as the shared "blank" image for every item.
			var bo = new Bitmap(6, 48);
			Graphics graphics = Graphics.FromImage(bo);
			graphics.FillRectangle(Brushes.OrangeRed, new Rectangle(0, 0, 6, 48));
			graphics.Dispose();

			list.SmallImageList.Images.Add("blank", bo);

			// Items appear in the order they are added, and each panel is keyed by its item text.
			list.AddItem("新規", new PanelAddNew(this));
			list.AddItem("開く", new PanelOpenSiteDirectory(this));
			list.AddItem("インポート/エクスポート", new PanelImport(this));
			list.AddItem("保存", new PanelSave(this));
			// 終了 has no panel, so it never enters the dictionary and is handled only by the
			// mouse-click handler.
			list.AddItem("終了", null);
			// AddItem always creates a ListViewItemEX, so this cast succeeds.
			_info = list.AddItem("情報", new PanelInfomation(this)) as ListViewItemEX;
			// While disabled, selecting 情報 hides every panel instead of showing its own.
			_info.Enabled = false;

			this.Controls.AddRange(new Control[] { list });
		
			// The 開く panel is shown on startup; every other panel is hidden.
			list.SetItemVisible("開く");

		}

		/// <summary>
		/// Only ever enables the entry; nothing here disables it again when SysAD.Document becomes
		/// null.
		/// </summary>
		public override void InitDocumentData()
		{		
			if(SysAD.Document != null)
			{
				_info.Enabled = true;				
			}
		}

		public override void Active(string Command = "")
		{
			SysAD.MainForm.BaseSplitter.Panel2Collapsed = true;
			ParentContainer.Panel1Collapsed = true;
		}

		/// <summary>
		/// ListView that keeps a dictionary from item text to panel and shows at most one panel at
		/// a time, because dictionary keys are unique.
		/// </summary>
		public class GroupList : ListView
		{						
			/// <summary>
			/// Key is the item text; adding a second item with the same text and a panel makes
			/// Dictionary.Add throw ArgumentException.
			/// </summary>
			public Dictionary<string, Control> collection;

			public GroupList() : base()
			{
				collection = new Dictionary<string, Control>();

				ItemSelectionChanged += CallItemSelectionChanged;
				MouseClick += GroupList_MouseClick;
			}

			/// <summary>
			/// 保存 takes no action on click here; 終了 ends the application through Application.Exit.
			/// </summary>
			private void GroupList_MouseClick(object sender, MouseEventArgs e)
			{
				ListViewHitTestInfo l;

				if((l = HitTest(e.Location)) != null)
				{
					switch(l.Item.Text)
					{
						case "保存":
							break;
						
						case "終了":
							Application.Exit();
							break;
					}
				}
			}


			/// <summary>
			/// e.IsSelected is not checked, so when the selection moves, the last event raised
			/// decides which panel stays visible.
			/// </summary>
			private void CallItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
			{

				switch(e.Item.Text)
				{
					// Leaves the panels as they are, because this item has no panel.
					case "終了":
						// 閉じるボタン
						break;
					default:
						foreach (string c in collection.Keys)
						{
							// The clicked item's panel is shown only if it is a ListViewItemEX
							// whose Enabled is true; otherwise every panel ends up hidden.
							if (c == e.Item.Text && e.Item is ListViewItemEX i && i.Enabled == true)
								collection[c].Visible = true;
							else
								collection[c].Visible = false;
						}

						break;
				}
			}



			/// <summary>
			/// A null ctrl still adds a visible list item, but no panel entry, so selecting that
			/// item hides all panels.
			/// </summary>
			public ListViewItem AddItem(string text, Control ctrl = null)
			{
				if(ctrl != null) collection.Add(text, ctrl);

				var l = new ListViewItemEX {
					Name = text,
					Text = text,
					ImageKey = "blank",

					Control = ctrl
				};

				return Items.Add(l);
			}


			/// <summary>
			/// Shows the panel whose key equals Key and hides the others; an unknown key hides them
			/// all.
			/// </summary>
			public void SetItemVisible(string Key)
			{
				foreach( string c in collection.Keys)
				{
					if (Key == c)
						collection[c].Visible = true;
					else
						collection[c].Visible = false;
				}
			}

			/// <summary>
			/// Returns null instead of throwing when no panel is registered under Key.
			/// </summary>
			public Control GetPanel(string Key)
			{
				if (collection.ContainsKey(Key))
					return collection[Key];
				else
					return null;
			}
		}
	}

	/// <summary>
	/// ListViewItem-Expansion
	/// </summary>
	public class ListViewItemEX : ListViewItem
	{

		/// <summary>
		/// Holds the panel the item was created with; panel switching itself goes through
		/// GroupList's dictionary.
		/// </summary>
		protected Control _ctrl;
		public Control Control
		{
			get => _ctrl;
			set => _ctrl = value;
		}

		private bool isEnabled = true;
		/// <summary>
		/// Disabling only greys the text and makes GroupList refuse to show the item's panel; the
		/// item can still be selected.
		/// </summary>
		public bool Enabled
		{
			get => isEnabled;
			set
			{
				isEnabled = value;

				if(isEnabled)        this.ForeColor = Color.Black;
				else                 this.ForeColor = Color.LightGray;				
			}
		}
	}
}
