/*
 * Provides the form that creates a new site folder. PanelSubFile is the shared base: it docks
 * itself into the parent page, adds a title, and lays out children in a flow, with AddCtrl
 * deciding the line breaks. PanelAddNew gathers a location, a 工事番号, a 現場名称 and a folder name.
 * Every text change recomputes the preview path in lblFullPath and re-evaluates whether 作成開始 is
 * enabled. Done_Click picks a free directory name, creates the folders and the three documents,
 * records the site in the used-history list, refreshes the 開く panel and opens the new site.
 */
using System;
using System.Windows.Forms;
using System.IO;

using MinoLia;
using MinoLia.CustomControl.Ribbon;

using SiteSurveyReportMaker.ReportDocument;
using SiteSurveyReportMaker.SystemAdmin;

namespace SiteSurveyReportMaker.Pages.Files
{
	/// <summary>
	/// Base for the file sub-panels; each instance is added to the parent page on construction and
	/// filled over it, so Visible decides which one is seen.
	/// </summary>
	public abstract class PanelSubFile : FlowLayoutPanel
	{
		public PanelSubFile(PageBase parent, string Title)
		{
			this.Dock = DockStyle.Fill;
			// All sub-panels are stacked in the same parent with DockStyle.Fill; PageFiles' list
			// makes exactly one of them visible.
			parent.Controls.Add(this);

			this.Padding = new Padding(20);
			this.Font = new System.Drawing.Font(this.Font.FontFamily, 16);

			// The title takes its own row because of the flow break.
			AddCtrl(new Label { AutoSize = true, Text = Title, ForeColor = System.Drawing.Color.Navy, Font = new System.Drawing.Font(this.Font.FontFamily, 18)}, true);
		}

		/// <summary>
		/// Sets the flow break before adding, and returns the control so that callers can keep a
		/// typed reference, as PanelOpenSiteDirectory does with its ListView.
		/// </summary>
		public Control AddCtrl(Control ctrl, bool LineBreak = false)
		{
			SetFlowBreak(ctrl, LineBreak);
			this.Controls.Add(ctrl);
			if (ctrl is Label l && !l.AutoSize) l.Height = l.PreferredHeight;  // Mono は収まらない行を描かない
			return ctrl;
		}
	}

	/// <summary>
	/// 新規追加
	/// </summary>
	public class PanelAddNew : PanelSubFile
	{
		/// <summary>
		/// The four text boxes share the same 40-pixel top margin as their labels, so each label
		/// lines up with its box on the same row.
		/// </summary>
		protected TextBox txtDirectoryName = new TextBox {
			Width = 450,
			Margin = new Padding(0, 40, 0, 0),
			Padding = new Padding(0)
		};

		protected TextBox txtSiteNo = new TextBox
		{
			Width = 450,
			Margin = new Padding(0, 40, 0, 0),
			Padding = new Padding(0)
		};

		protected TextBox txtSiteName = new TextBox
		{
			Width = 450,
			Margin = new Padding(0, 40, 0, 0),
			Padding = new Padding(0)
		};

		/// <summary>
		/// Starts as Folder001, the same text as lblFullPath, so the preview matches before
		/// anything is typed.
		/// </summary>
		protected TextBox txtFolderName = new TextBox
		{
			Text = "Folder001",
			Width = 450,
			Margin = new Padding(0, 40, 0, 0),
			Padding = new Padding(0)
		};

		protected Label lblFullPath = new Label
		{
			Text = "Folder001",
			Font = new System.Drawing.Font("ＭＳ Ｐ明朝", 15, System.Drawing.FontStyle.Underline),
			Margin = new Padding(0, 40, 0, 0),
			Padding = new Padding(1)
		};
		
		/// <summary>
		/// Stays disabled until EnabledDone finds the location, site name and folder name all
		/// non-empty.
		/// </summary>
		protected Button Done = new Button
		{
			Text = "作成開始",
			Enabled = false,

			Width = 200,
			Height = 80,
			Margin = new Padding(0, 40, 0, 0),
			Padding = new Padding(0)
		};


		protected Button btnSelectDirectory = new Button
		{
			Dock = DockStyle.Fill,
			Text = "選択",
			Margin = new Padding(0, 40, 0, 0),
			Padding = new Padding(0)
		};

		public PanelAddNew(PageBase parent) : base(parent, "新しい現場")
		{
			// Common width for the caption labels, so the text boxes start in one column.
			var LabelW = 180;

			AddCtrl(new Label
			{
				AutoSize = true,
				Margin = new Padding(0, 40, 0, 0),
				Text = "新しい現場フォルダを作成する"
				
			}, true);

			AddCtrl(new Label {
				AutoSize = false,
				Margin = new Padding(0, 40, 0, 0),
				Text = "フォルダ作成場所",
				Width = LabelW
			});
			// Row layout: caption, text box, then the select button, which carries the line break.
			AddCtrl(txtDirectoryName);
			txtDirectoryName.TextChanged += TxtDirectoryName_TextChanged;
			AddCtrl(btnSelectDirectory, true);

			AddCtrl(new Label
			{
				AutoSize = false,
				Margin = new Padding(0, 40, 0, 0),
				Text = "工事番号",
				Width = LabelW,
			});
			AddCtrl(txtSiteNo, true);
			// 工事番号 is not required by EnabledDone; the handler only refreshes the button state and
			// the preview width.
			txtSiteNo.TextChanged += TxtSiteNo_TextChanged;

			AddCtrl(new Label
			{
				AutoSize = false,
				Margin = new Padding(0, 40, 0, 0),
				Text = "現場名称",
				Width = LabelW,
			});
			AddCtrl(txtSiteName, true);
			txtSiteName.TextChanged += TxtSiteName_TextChanged;

			AddCtrl(new Label {
				AutoSize = false,
				Margin = new Padding(0, 40, 0, 0),
				Text = "フォルダ名称",
				Width = LabelW,
			});
			AddCtrl(txtFolderName, true);
			txtFolderName.TextChanged += TxtFolderName_TextChanged;

			AddCtrl(new Label
			{
				AutoSize = false,
				Margin = new Padding(0, 40, 0, 0),
				Text = "現場フォルダ",
				Width = LabelW
			});		
			AddCtrl(lblFullPath, true);


			AddCtrl(Done, true);

			Done.Click += Done_Click;

			// Matched after the text box is created, so the button is the same height as the box
			// beside it.
			btnSelectDirectory.Height = txtDirectoryName.Height;
			btnSelectDirectory.Click += BtnSelectFolder_Click;
		}

		private void TxtSiteNo_TextChanged(object sender, EventArgs e)
		{
			EnabledDone();
		}

		/// <summary>
		/// With a folder name, the preview is the location joined to it by FileSystem.PathString;
		/// with an empty folder name, the preview is just the location.
		/// </summary>
		private void TxtDirectoryName_TextChanged(object sender, EventArgs e)
		{
			if(txtFolderName.Text != "")
				lblFullPath.Text = FileSystem.PathString(((TextBox)sender).Text, txtFolderName.Text);
			else
				lblFullPath.Text = ((TextBox)sender).Text;

			EnabledDone();
		}

		private void TxtSiteName_TextChanged(object sender, EventArgs e)
		{
			EnabledDone();
		}

		/// <summary>
		/// Mirror of the location handler, but driven by the folder-name box.
		/// </summary>
		private void TxtFolderName_TextChanged(object sender, EventArgs e)
		{
			if (txtDirectoryName.Text != "")
				lblFullPath.Text = FileSystem.PathString(txtDirectoryName.Text, ((TextBox)sender).Text);
			else
				lblFullPath.Text = ((TextBox)sender).Text;

			EnabledDone();
		}

		/// <summary>
		/// Enables 作成開始 only when location, site name and folder name are all non-empty. It also
		/// resizes the preview label, because AutoSize is off and the label would otherwise keep
		/// its initial width.
		/// </summary>
		private void EnabledDone()
		{
			if(txtDirectoryName.Text != "" && txtSiteName.Text != "" && txtFolderName.Text != "")
				Done.Enabled = true;
			else
				Done.Enabled = false;

			lblFullPath.Width = lblFullPath.PreferredWidth;
		}


		/// <summary>
		/// Picks the first unused directory name by appending a counter to the preview text. For
		/// example, if both …\Folder001 and …\Folder001(1) exist, s becomes …\Folder001(2).
		/// </summary>
		private void Done_Click(object sender, EventArgs e)
		{
			int i = 0;

			string s = lblFullPath.Text;

			while (FileSystem.DirectoryExists(s))
			{
				i++;
				s = string.Format("{0}({1})", lblFullPath.Text, i);
			}

			try
			{
				// Creates the entry "" first, then SystemFiles and then Photos, all under s.
				foreach (string t in new string[] { "", "SystemFiles", "Photos"})			
					FileSystem.CreateDirectory(s, t);


				// 土地実地調査書の作成

				CDocument newDocument = new CDocument();

				// The site name and number come from the form; the order date is the current time
				// and 年号 is fixed to 令和.
				newDocument.Information.名称 = txtSiteName.Text;
				newDocument.Information.工事番号 = txtSiteNo.Text;
				newDocument.Information.受注日 = DateTime.Now;				
				newDocument.Information.年号 = "令和";
				newDocument.SaveDocument(s);

				//写真一覧ドキュメントの作成
				CPhotoData photoData = new CPhotoData();
				// The photo-list and template documents are saved into the same directory s as the
				// main document.
				photoData.SaveDocument(s);

				// テンプレートファイルのオープン
				CTemplateData templateData = new CTemplateData(TemlateType.Site, s);
				templateData.SaveDocument(s);



				// UsedHistory:使用記録
				SysAD.Info.UsedList.AddList(newDocument.ID, txtSiteName.Text, DateTime.Now, txtSiteNo.Text, s);
				SysAD.Info.UsedList.SaveDocument();

				// Rebuilds the 開く list so that the new site appears there; this is skipped quietly
				// if the page or panel cannot be found.
				PageFiles pageFiles = SysAD.Pages.GetPage("PageFiles") as PageFiles;

				if(pageFiles != null)
				{
					PanelOpenSiteDirectory panelOpen = pageFiles.list.GetPanel("開く") as PanelOpenSiteDirectory;

					if(panelOpen != null)
					{
						panelOpen.ReLoad();
					}
				}

				MsgBox.Show("作成終了しました。", "現場フォルダの作成");
				// Loads the new site and switches to the 土地実地調査書 ribbon only after the
				// confirmation box is closed.
				SysAD.LoadSiteDocument(s);
				SysAD.MainRibbon.SetActiveRibbon("土地実地調査書");
			}
			catch(Exception ex)
			{
				// Any failure is reported through MsgBox.DebugShow; directories created before the
				// failure stay on disk.
				MsgBox.DebugShow(ex);
			}


		}

		/// <summary>
		/// On OK, writes the chosen path into txtDirectoryName, which fires its TextChanged handler
		/// and so updates the preview and the button; Cancel changes nothing.
		/// </summary>
		private void BtnSelectFolder_Click(object sender, EventArgs e)
		{
			var f = new FolderBrowserDialog()
			{
				Description = "フォルダを指定してください。",
				RootFolder = System.Environment.SpecialFolder.Desktop,
				SelectedPath = @"C:\Windows",
				ShowNewFolderButton = true
			};

			if(f.ShowDialog(this) == DialogResult.OK)
			{
				txtDirectoryName.Text = f.SelectedPath;
			}
		}
	}
}
