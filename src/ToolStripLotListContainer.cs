/*
 * Hosts the lot tree under a toolbar with a wildcard search box, a collapse button and a menu for
 * checking nodes in bulk. The same menu writes shooting dates, marker kind, marker state or a
 * confirmation text onto every checked point. Bulk actions walk all nodes through
 * LotList.GetAllNode and test Checked. Search hits are cached in FindList and stepped through by
 * nFind on each Find press or Enter, until the text changes. It also listens to the shared
 * Infomation object: a new document rebuilds the tree, and a new selected point selects its node.
 */
using MinoLia.CustomControl;
using SiteSurveyReportMaker.ReportDocument;
using SiteSurveyReportMaker.SideTools;
using SiteSurveyReportMaker.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace SiteSurveyReportMaker
{
	public class ToolStripLotListContainer : ExpandableTabContainer
	{
		protected LotList _treeLotList;
		protected ToolStripTextBox TBSeachText;
		protected ToolStripDateTimePicker picker;
		protected ToolStripComboBox combo杭種;
		protected ToolStripComboBox combo状態;
		protected ToolStripDropDownButton selectMenu;

		public LotList LotList { get { return _treeLotList; } }
		/// <summary>
		/// Index of the next hit to select; null means the next search press starts from the first
		/// hit.
		/// </summary>
		private int? nFind = null;
		/// <summary>
		/// Cached hits for the current search text; null forces the next search to rebuild the
		/// list.
		/// </summary>
		TreeNode[] FindList = null;

		public ToolStripLotListContainer()
		{
			ToolStrip toolStrip = new ToolStrip()
			{
				GripStyle = ToolStripGripStyle.Hidden,
				Stretch = true
			};

			var closeButton = new ToolStripButton()
			{
				Text = "⇒"
			};

			var findButton = new ToolStripButton()
			{
				Text = "検索"
			};

			selectMenu = new System.Windows.Forms.ToolStripDropDownButton()
			{
				Text = "選択メニュー",
			};
			selectMenu.DropDownItems.Add("検索条件で選択", null, new System.EventHandler(this.FindSelect_Click));
			selectMenu.DropDownItems.Add(new ToolStripSeparator());
			selectMenu.DropDownItems.Add("全選択", null, new System.EventHandler(this.AllSelect_Click));
			selectMenu.DropDownItems.Add("全解除", null, new System.EventHandler(this.AllClear_Click));
			selectMenu.DropDownItems.Add("選択を反転", null, new System.EventHandler(this.AllReverse_Click));
			selectMenu.DropDownItems.Add(new ToolStripSeparator());

			picker = new ToolStripDateTimePicker();
			picker.CloseUp += Picker_CloseUp;
			selectMenu.DropDownItems.Add(picker);
			selectMenu.DropDownItems.Add("選択点に撮影日時(遠)を設定", null, new System.EventHandler(this.SetDateTime遠景));
			selectMenu.DropDownItems.Add("選択点に撮影日時(近)を設定", null, new System.EventHandler(this.SetDateTime近景));
			selectMenu.DropDownItems.Add(new ToolStripSeparator());

			combo杭種 = new ToolStripComboBox();
			foreach (string item in new string[] { "木杭", "プラスチック杭", "コンクリート杭", "金属標", "金属鋲", "マーキング", })
			{
				combo杭種.Items.Add(item);
			}
			selectMenu.DropDownItems.Add(combo杭種);
			selectMenu.DropDownItems.Add("選択点に杭種を設定", null, new System.EventHandler(this.Set杭種));
			selectMenu.DropDownItems.Add(new ToolStripSeparator());

			combo状態 = new ToolStripComboBox();
			foreach (string item in new string[] { "新設", "既存", "復元", "入替え", })
			{
				combo状態.Items.Add(item);
			}
			selectMenu.DropDownItems.Add(combo状態);
			selectMenu.DropDownItems.Add("選択点に状態を設定", null, new System.EventHandler(this.Set状態));
			selectMenu.DropDownItems.Add(new ToolStripSeparator());

			selectMenu.DropDownItems.Add("選択点に確認の状況を設定", null, new System.EventHandler(this.SetString確認状況設定));

			TBSeachText = new ToolStripTextBox();
			TBSeachText.KeyDown += TBSeachText_KeyDown; ;
			TBSeachText.TextBox.MinimumSize = new System.Drawing.Size(100, 0);   // Mono では幅が文字数で決まり、空だと見えない

			Font = new System.Drawing.Font(Font.FontFamily, 12);
			toolStrip.Items.AddRange(new ToolStripItem[] {
				closeButton, new ToolStripSeparator(),
				new ToolStripLabel(){ Text="検索" },TBSeachText, findButton,
				selectMenu });
			TopToolStripPanel.Controls.Add(toolStrip);

			_treeLotList = new LotList();
			ContentPanel.Controls.Add(_treeLotList);

			findButton.Click += FindButton_Click;
			TBSeachText.TextChanged += TBSeachText_TextChanged;

			closeButton.Click += new System.EventHandler(this.BTNCollapsed_Click);
			// This subscription lets document loads and point selections made elsewhere drive this
			// tree.
			SysAD.Infomation.PropertyChanged += Infomation_PropertyChanged;
		}

		private void Picker_CloseUp(object sender, EventArgs e)
		{
			// Reopens the menu the picker sits in once its calendar closes, so the date items stay
			// reachable.
			selectMenu.ShowDropDown();
		}

		private void FindSelect_Click(object sender, EventArgs e)
		{
			if (TBSeachText.Text.Length > 0)
			{
				// Escaping turns * into \*, which is then widened to .*, and the anchors make the
				// whole text match: 12* becomes ^12.*$, matching 123 but not A12.
				string Target = "^" + Regex.Escape(TBSeachText.Text).Replace(@"\*", ".*") + "$";
				// Matching only adds checks; nodes that are already checked stay checked.
				foreach (TreeNode treeNode in _treeLotList.GetAllNode(_treeLotList.Nodes))
				{
					if (System.Text.RegularExpressions.Regex.IsMatch(treeNode.Text, Target, System.Text.RegularExpressions.RegexOptions.Singleline))
					{
						treeNode.Checked = true;
					}
				}
			}
		}

		private void AllSelect_Click(object sender, EventArgs e)
		{
			foreach (TreeNode treeNode in LotList.GetAllNode(LotList.Nodes))
			{
				treeNode.Checked = true;
			}
		}

		private void SetDateTime遠景(object sender, EventArgs e)
		{
			foreach (TreeNode treeNode in LotList.GetAllNode(LotList.Nodes))
			{
				TreePointNode tpNode;
				// Only checked point nodes with a far-view photo ID get the date, stored as a long
				// date string in the current culture.
				if (treeNode.Checked && (tpNode = treeNode as TreePointNode) != null && tpNode.Point.BasePoint.遠景ID.HasValue)
				{
					tpNode.Point.BasePoint.遠景撮影日 = picker.Value.Value.ToLongDateString();
				}
			}
			LotList.Refresh();
		}

		private void SetDateTime近景(object sender, EventArgs e)
		{
			foreach (TreeNode treeNode in LotList.GetAllNode(LotList.Nodes))
			{
				TreePointNode tpNode;
				// Same as the far-view case, but keyed on the near-view photo ID.
				if (treeNode.Checked && (tpNode = treeNode as TreePointNode) != null && tpNode.Point.BasePoint.近景ID.HasValue)
				{
					tpNode.Point.BasePoint.近景撮影日 = picker.Value.Value.ToLongDateString();
				}
			}
			LotList.Refresh();
		}

		private void SetString確認状況設定(object sender, EventArgs e)
		{
			frmDocumentTemplate form = new frmDocumentTemplate()
			{
				ActiveText = "",
				SelectedLand = SysAD.Info.SelectedLand?.Land,
				TemplatePath = "土地実地調査書/K07現地の状況/確認の状況",
			};
			// Points change only when the dialog closes with OK; the resulting text is then
			// written to every checked point node.
			if (form.ShowDialog() == DialogResult.OK)
			{
				foreach (TreeNode treeNode in _treeLotList.GetAllNode(_treeLotList.Nodes))
				{
					TreePointNode tpNode;
					if (treeNode.Checked && (tpNode = treeNode as TreePointNode) != null)
					{
						tpNode.Point.確認の状況 = form.ResultString;
					}
				}
			}
		}

		private void Set杭種(object sender, EventArgs e)
		{
			foreach (TreeNode treeNode in LotList.GetAllNode(LotList.Nodes))
			{
				TreePointNode tpNode;
				PointSIMA ptSIMA;
				// Points whose base point is not PointSIMA are skipped; the combo text is written
				// as typed or picked, even when empty.
				if (treeNode.Checked && (tpNode = treeNode as TreePointNode) != null && (ptSIMA = tpNode.Point.BasePoint as PointSIMA) != null)
				{
					ptSIMA.境界標 = combo杭種.Text;
				}
			}
			LotList.Refresh();
		}

		private void Set状態(object sender, EventArgs e)
		{
			foreach (TreeNode treeNode in LotList.GetAllNode(LotList.Nodes))
			{
				TreePointNode tpNode;
				PointSIMA ptSIMA;
				if (treeNode.Checked && (tpNode = treeNode as TreePointNode) != null && (ptSIMA = tpNode.Point.BasePoint as PointSIMA) != null)
				{
					ptSIMA.境界標の状態 = combo状態.Text;
				}
			}
			LotList.Refresh();
		}

		private void AllClear_Click(object sender, EventArgs e)
		{
			foreach (TreeNode treeNode in LotList.GetAllNode(LotList.Nodes))
			{
				treeNode.Checked = false;
			}
		}

		private void AllReverse_Click(object sender, EventArgs e)
		{
			foreach (TreeNode treeNode in LotList.GetAllNode(LotList.Nodes))
			{
				treeNode.Checked = !treeNode.Checked;
			}
		}

		private void TBSeachText_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter runs the same step-through search as the Find button.
			if (e.KeyCode == Keys.Return) FindButton_Click(null, null);
		}

		public override int DefaultWidth
		{
			// The getter returns 500 whatever the setter passes to the base.
			get { return 500; }
			set { base.DefaultWidth = value; }
		}

		private void BTNCollapsed_Click(object sender, EventArgs e)
		{
			SysAD.Info.SideTabControl.Collapse();
		}

		private void Infomation_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				// A new document rebuilds the tree from scratch.
				case "Document": _treeLotList.Init(); break;
				case "SelectedPoint":
					if (SysAD.Infomation.SelectedPoint != null)
						OnPointSelect(string.Format("P{0}", SysAD.Infomation.SelectedPoint.ID));
					break;
			}
		}

		public void OnPointSelect(string key)
		{
			// Find with true searches every level for nodes whose Name equals the key and can
			// return several nodes.
			TreeNode[] nds = _treeLotList.Nodes.Find(key, true);

			foreach (TreeNode nd in nds)
			{
				// If the selected node already carries this key, nothing changes, so a selection
				// that came from the tree itself is left alone.
				if (nd == _treeLotList.SelectedNode)
					return;
			}

			if (nds.Length > 0)
			{
				if (SysAD.Info.SelectedLot != null)
				{
					foreach (TreeNode nd in nds)
					{
						// Among several matches, the one under the currently selected lot is
						// preferred; otherwise the first match wins.
						if (nd.Parent.Tag == SysAD.Info.SelectedLot)
						{
							_treeLotList.SelectedNode = nd;
							return;
						}
					}
				}
				_treeLotList.SelectedNode = nds[0];
			}
		}

		private void TBSeachText_TextChanged(object sender, EventArgs e)
		{
			// Any edit drops the cached hits so the next search rebuilds them for the new text.
			nFind = null;
			FindList = null;
		}
		private void FindButton_Click(object sender, EventArgs e)
		{
			if (TBSeachText.Text.Length > 0)
			{
				string Target = "^" + Regex.Escape(TBSeachText.Text).Replace(@"\*", ".*") + "$";
				if (FindList == null)
				{
					List<TreeNode> findList = new List<TreeNode>();
					// The search walks three levels only: root, its lots and their points.
					foreach (TreeNode treeNode1 in _treeLotList.Nodes)
					{
						if (Regex.IsMatch(treeNode1.Text, Target, RegexOptions.Singleline)) findList.Add(treeNode1);
						foreach (TreeNode treeNode2 in treeNode1.Nodes)
						{
							if (Regex.IsMatch(treeNode2.Text, Target, RegexOptions.Singleline)) findList.Add(treeNode2);
							foreach (TreeNode treeNode3 in treeNode2.Nodes)
							{
								if (Regex.IsMatch(treeNode3.Text, Target, RegexOptions.Singleline)) findList.Add(treeNode3);
							}
						}
					}
					FindList = findList.ToArray();
					nFind = null;
				}
				if (FindList.Length > 0)
				{
					if (nFind != null)
					{
						// Steps through hits and wraps: with 3 hits, presses select 0, 1, 2, then
						// 0 again.
						if (nFind >= FindList.Length) nFind = 0;
						_treeLotList.SelectedNode = FindList[nFind.Value];
						var parent = FindList[nFind.Value].Parent;
						// Expanding the parent makes a collapsed hit visible.
						if (parent != null && !parent.IsExpanded) parent.Expand();
						nFind = nFind + 1;
					}
					else
					{
						_treeLotList.SelectedNode = FindList[0];
						var parent = FindList[0].Parent;
						if (parent != null && !parent.IsExpanded) parent.Expand();
						nFind = 1;
					}
				}
			}
			else
			{
				// Empty text resets the position but keeps the cached list.
				nFind = null;
			}
		}

	}

}
