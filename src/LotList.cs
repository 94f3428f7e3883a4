/*
 * Shows lots and their boundary points as an owner-drawn, checkable tree. The user can tick nodes
 * by dragging a dashed rectangle, or assign the pending photo to a point by clicking one of three
 * columns drawn beside it. A left press stores a screen anchor in mousePoint, MouseMove redraws
 * the rectangle into rc, and MouseUp checks the covered nodes. CallDrawNode paints each row and
 * hands the columns to the ViewBounds entries, whose HitTest and MouseOver also serve clicks and
 * tooltips.
 */
using SiteSurveyReportMaker.ReportDocument;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace SiteSurveyReportMaker
{
	public class LotList : TreeView
	{
		private const int ViewBoundCount = 3;

		/// <summary>
		/// Screen-space anchor of a rubber-band drag; null whenever a press did not start a drag,
		/// which turns off the drawing in MouseMove.
		/// </summary>
		protected Point? mousePoint = null;

		/// <summary>
		/// Column order fixes screen position: entry x starts x*75+80 pixels from the node's left
		/// edge, so at 80, 155 and 230.
		/// </summary>
		protected ViewBound[] ViewBounds = new ViewBound[]
		{
			new ViewBound(0, "遠景"),
			new ViewBound(1, "近景"),
			new ViewBound(2, "立会"),
		};

		protected Font sFont;
		private ToolTip m_toolTip = new ToolTip();
		/// <summary>
		/// Last rubber-band rectangle in screen coordinates; X and Y both zero means no drag
		/// selection is pending.
		/// </summary>
		protected Rectangle rc = new Rectangle();

		public LotList()
		{
			Dock = DockStyle.Fill;
			DrawMode = TreeViewDrawMode.OwnerDrawText;
			FullRowSelect = true;
			DrawNode += CallDrawNode;
			CheckBoxes = true;
			AfterSelect += LotList_AfterSelect;
			MouseDown += LotList_MouseDown;
			MouseUp += LotList_MouseUp;
			NodeMouseDoubleClick += LotList_NodeMouseDoubleClick;
			MouseMove += TreeLotList_MouseMove;

			sFont = new System.Drawing.Font(Font.FontFamily, 7);
			m_toolTip.AutoPopDelay = 5000;
			m_toolTip.InitialDelay = 1000;
			m_toolTip.ReshowDelay = 500;
		}

		private void LotList_MouseUp(object sender, MouseEventArgs e)
		{
			// A drag leaves a nonzero rc location and a plain click does not, so a click checks
			// nothing.
			if (rc.X + rc.Y != 0)
			{
				Refresh();
				// rc is in screen coordinates while node bounds are client coordinates, so the
				// location is converted first.
				Rectangle view = new Rectangle(PointToClient(rc.Location), new Size(rc.Width, rc.Height));
				foreach (TreeNode treeNode in GetAllNode(Nodes))
				{
					// Nodes whose bounds have X or Y at zero or below are skipped, so rows
					// scrolled above the view take no part.
					if (treeNode.Bounds.X > 0 && treeNode.Bounds.Y > 0)
						if (treeNode.Bounds.IntersectsWith(view))
						{
							treeNode.Checked = true;
							TreeLotNode lotNode;
							if ((lotNode = treeNode as TreeLotNode) != null)
							{
								foreach (TreeNode child in lotNode.Nodes)
									child.Checked = true;
							}
						}

				}
				// Clearing the location makes the next click without a drag skip this block.
				rc.X = 0; rc.Y = 0;
			}
		}

		/// <summary>
		/// Depth-first, parent before children: root, lot A, A's points, lot B, B's points; callers
		/// use it to visit every level.
		/// </summary>
		public ArrayList GetAllNode(TreeNodeCollection col)
		{
			ArrayList ar = new ArrayList();
			foreach (TreeNode node in col)
			{
				ar.Add(node);
				ar.AddRange(GetAllNode(node.Nodes));
			}
			return ar;
		}

		private void LotList_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			TreeLotNode node;
			if ((node = e.Node as TreeLotNode) != null && node.Lot.対象地 != null)
				SysAD.Info.SelectedLand = SysAD.Document.Lands.GetLand(node.Lot.対象地.ID);
		}

		public void Init()
		{
			Nodes.Clear();
			TreeNode rootNode = Nodes.Add("筆リスト-------------------------------------------------------");
			SysAD.Document.Lots.SetTreeNode(rootNode);
		}

		private void LotList_AfterSelect(object sender, TreeViewEventArgs e)
		{
			TreeLotNode lotNode;
			if ((lotNode = e.Node as TreeLotNode) != null)
			{
			}
			else
			{
				TreePointNode node;
				// Selecting a point node publishes it as SelectedPoint, which the container also
				// listens to.
				if ((node = e.Node as TreePointNode) != null)
				{
					SysAD.Infomation.SelectedPoint = SysAD.Document.PointObjects.CreatePointObject(node.Point.ID);
				}
			}
		}

		private void LotList_MouseDown(object sender, MouseEventArgs e)
		{
			mousePoint = null;
			Photo pict;

			switch (e.Button)
			{
				case MouseButtons.Left:
					if ((pict = SysAD.Info.SelectedPicture) != null)       // 画像が選択されている場合は、撮影日時などをセット
					{
						// With a picture pending, a click on one of a point row's columns assigns
						// it there instead of starting a drag.
						TreeViewHitTestInfo hit = HitTest(e.Location);
						TreePointNode treeNode;
						if ( (treeNode = hit.Node as TreePointNode)!=null)
						{
							for (int i = 0; i < ViewBoundCount; i++)
							{
								TreePointNode treeNode1;
								if ( (treeNode1 = hit.Node as TreePointNode)!=null && ViewBounds[i].HitTest(hit.Node.Bounds, e.X, pict, treeNode1))
								{
									// Once a column accepts the picture, repaint and drop the
									// selection so one click assigns it only once.
									Refresh();
									SysAD.Info.SelectedPicture = null;
									return;
								}
							}
						}
					}
					else
					{
						mousePoint = PointToScreen(e.Location);
					}
					break;
				case MouseButtons.Right:
					TreeNodeEx treeNodeE;
					// Right click opens the node's own menu at the click's client location.
					if ((treeNodeE = HitTest(e.Location).Node as TreeNodeEx) != null) treeNodeE.ShowMenu(e.Location);
					break;
			}
		}

		private void Item_Click(object sender, EventArgs e)
		{
			ToolStripItem toolStripItem;
			TreeLotNode node;
			if ((toolStripItem = sender as ToolStripItem) != null && (node = toolStripItem.Tag as TreeLotNode) != null)
			{
				node.Lot.LotType = LotType.非表示;
			}
		}

		private void TreeLotList_MouseMove(object sender, MouseEventArgs e)
		{
			if (mousePoint != null && e.Button == System.Windows.Forms.MouseButtons.Left)
			{   // 点線引く。
				Point location = PointToScreen(e.Location);

				// The frame is XOR-drawn, so drawing the previous rc again erases it before the
				// new one is drawn.
				if (rc.X * rc.Y != 0)
					ControlPaint.DrawReversibleFrame(rc, Color.Black, FrameStyle.Dashed);

				// Normalize to a positive size: anchor (300,200) and pointer (250,260) give X 250,
				// Width 50, Y 200, Height 60.
				rc = new Rectangle { X = mousePoint.Value.X, Y = mousePoint.Value.Y };
				if (mousePoint.Value.X < location.X)
				{
					rc.X = mousePoint.Value.X;
					rc.Width = location.X - mousePoint.Value.X;
				}
				else
				{
					rc.X = location.X;
					rc.Width = -(location.X - mousePoint.Value.X);
				}
				if (mousePoint.Value.Y < location.Y)
				{
					rc.Y = mousePoint.Value.Y;
					rc.Height = location.Y - mousePoint.Value.Y;
				}
				else
				{
					rc.Y = location.Y;
					rc.Height = -(location.Y - mousePoint.Value.Y);
				}

				ControlPaint.DrawReversibleFrame(rc, Color.Black, FrameStyle.Dashed);
			}
			else if (SysAD.Info.SelectedPicture != null)
			{
				TreeViewHitTestInfo hit = HitTest(e.Location);
				TreePointNode tpNode;
				if ((tpNode = hit.Node as TreePointNode) != null)
				{
					for (int i = 0; i < ViewBoundCount; i++)
					{
						if (ViewBounds[i].MouseOver(tpNode.Bounds, m_toolTip, e.X, tpNode.Text, this)) return;
					}
				}
			}
			m_toolTip.SetToolTip(this, "");

		}

		private void CallDrawNode(object sender, DrawTreeNodeEventArgs e)
		{
			if (e.Bounds.X == -1) return;

			Font sFont = new System.Drawing.Font(Font.FontFamily, 9);
			// The background runs a client width past the text so the highlight reaches the row's
			// right edge.
			Rectangle back = new Rectangle(e.Bounds.X + 4, e.Bounds.Y, e.Bounds.Width + ClientSize.Width * 1, e.Bounds.Height);
			e.Graphics.FillRectangle(Brushes.White, back);

			System.Drawing.Brush fore = Brushes.Black;
			// Selected rows draw white on blue, checked rows navy on light blue, and others black
			// on white.
			if (e.Node.IsSelected)
			{
				fore = Brushes.White;
				e.Graphics.FillRectangle(Brushes.Blue, back);
				e.Graphics.DrawString(e.Node.Text, Font, fore, e.Bounds.X, e.Bounds.Y);
			}
			else if (e.Node.Checked)
			{
				fore = Brushes.Navy;
				e.Graphics.FillRectangle(Brushes.LightBlue, back);
				e.Graphics.DrawString(e.Node.Text, Font, fore, e.Bounds.X, e.Bounds.Y);
			}
			else
				e.Graphics.DrawString(e.Node.Text, Font, Brushes.Black, e.Bounds.X, e.Bounds.Y);

			// 点以外は以下の処理は行わない
			Lots lot;
			if ((lot = e.Node.Tag as Lots) != null)
			{   // 筆
			}
			else if ((e.Bounds.X == 0 && e.Bounds.Y == 0))
			{
			}
			else
			{   // 点表示

				TreePointNode treeNode;
				PointSIMA simaPoint;
				if ((treeNode = e.Node as TreePointNode) != null && (simaPoint = treeNode.Point.BasePoint as PointSIMA) != null)
				{
					ViewBounds[0].Draw(e, Font, this.sFont, treeNode.Point, simaPoint);
					ViewBounds[1].Draw(e, Font, this.sFont, treeNode.Point, simaPoint);
					ViewBounds[2].Draw(e, Font, this.sFont, treeNode.Point, simaPoint);
					// Marker kind and state are drawn just past the third column, at 80+225 = 305
					// pixels.
					if (simaPoint.境界標.Length + simaPoint.境界標の状態.Length > 0)
					{
						e.Graphics.DrawString(
							string.Format("{0:2};{1}", simaPoint.境界標の状態, simaPoint.境界標)
							, sFont, fore, e.Bounds.X + 80 + 225, e.Bounds.Y);
					}
				}
				else
				{
					TreeLotNode node;
					if ((node = e.Node as TreeLotNode) != null)
					{   //　地番
						// A lot still at the default LotType gets a one-pixel orange-red underline
						// as wide as its measured text.
						if (node.Lot.LotType == default(LotType))
						{
							StringFormat stringFormat = new StringFormat();
							var sizeF = e.Graphics.MeasureString(e.Node.Text, Font, 1000, stringFormat);
							e.Graphics.FillRectangle(Brushes.OrangeRed, new Rectangle(e.Bounds.X, e.Bounds.Y + e.Bounds.Height - 1, (int)sizeF.Width, 1));
						}
					}
					else
					{

					}
				}
			}

		}

	}
}
