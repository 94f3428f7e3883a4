/*
 * Defines one photo column drawn beside a point row, and the lot node type. Each ViewBound knows
 * its mode text and pixel offset: Draw paints the column, HitTest assigns a photo when a click
 * falls inside it, and MouseOver sets the tooltip. TreeLotNode names and tags its node from the
 * lot and offers a menu to check or uncheck its points.
 */
using SiteSurveyReportMaker.ReportDocument;
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;

namespace SiteSurveyReportMaker
{
	public class ViewBound
	{
		protected int _x;
		private string _mode;

		public const int Width = 75;

		public ViewBound(int x, string sMode)
		{
			// Offset from the row's left edge: x 2 gives 2*75+80 = 230.
			_x = (x * Width) + 80;
			_mode = sMode;
		}

		public string Mode { get { return _mode; } }
		public bool HitTest(Rectangle nodeBounds, int X, Photo pict, TreePointNode pointNode)
		{
			StructurePoint structurePoint;
			// The column covers X from its start up to, but not including, start plus 75.
			if (X >= (_x + nodeBounds.X) && X < (_x + nodeBounds.X + Width) && (structurePoint = pointNode.Point) != null)
			{
				return structurePoint.BasePoint.SetPhotograph(_mode, pict);
			}
			return false;
		}

		public bool MouseOver(Rectangle bounds, ToolTip m_toolTip, int X, string Text, Control ctrl)
		{
			if (X >= (bounds.X + _x) && X < (bounds.X + _x + Width))
			{
				m_toolTip.SetToolTip(ctrl, "『" + Text + "』に" + _mode + "に画像を登録する。");
				return true;
			}
			return false;
		}

		public void Draw(DrawTreeNodeEventArgs e, Font fnt, Font sFont, StructurePoint sp, PointSIMA pt)
		{
			e.Graphics.FillRectangle(Brushes.LightGray, new Rectangle(e.Bounds.X + _x, e.Bounds.Y, 73, e.Bounds.Height - 1));
			e.Graphics.DrawString(_mode.Substring(0, 1), fnt, Brushes.Black, e.Bounds.X + _x, e.Bounds.Y);
			var ptid = pt.PhotoID(_mode);
			switch (_mode)
			{
				case "立会":
					// 点の立会ID（SetPhotographが書く）と立会ID付きのWitnessPhotoを数える。描画中には消さない
					var n = sp.SelectNodes("WitnessPhoto[@立会ID]");
					// For example, two such photos plus a photo ID on the point show 03.
					int i = n.Count + (ptid != null ? 1 : 0);

					if (i > 0) e.Graphics.DrawString(string.Format("{0:D2}", i), fnt, Brushes.Red, e.Bounds.X + _x + 24, e.Bounds.Y);
					break;
				default:
					if (ptid != null)
					{
						e.Graphics.DrawString("〇", fnt, Brushes.Red, e.Bounds.X + _x + 24, e.Bounds.Y);
						// Year and month/day stack in two half-height lines to the right of the
						// mark.
						var sd = pt.ShootingDate(_mode);
						if (sd != null)
						{
							e.Graphics.DrawString(string.Format("|{0}", sd.Value.Year), sFont, Brushes.Navy, e.Bounds.X + _x + 42, e.Bounds.Y);
							e.Graphics.DrawString(string.Format("|{0}/{1}", sd.Value.Month, sd.Value.Day), sFont, Brushes.Navy, e.Bounds.X + _x + 42, e.Bounds.Y + e.Bounds.Height / 2);
						}
					}
					break;
			}
		}
	}


	public class TreeLotNode : TreeNodeEx
	{
		private Lot _lot;
		public Lot Lot { get { return _lot; } }
		public TreeLotNode(Lot lot)
		{
			_lot = lot;
			// The Name F plus the lot ID lets Nodes.Find locate this node.
			Name = string.Format("F{0}", _lot.ID);
			Text = _lot.LotName;
			Tag = _lot;
			_lot.SetTreeNode(this);
		}

		public override void ShowMenu(Point location)
		{
			var menu = new ContextMenuStrip();
			menu.Items.Add("境界点を全て選択する", null, _selectAll境界点);
			menu.Items.Add("境界点を全て解除する", null, _clearAll境界点);

			menu.Show(TreeView, location);
		}

		private void _selectAll境界点(object sender, EventArgs e)
		{
			// Only direct children change; the tree then repaints so the checked colours show.
			foreach (TreeNode treeNode in Nodes)
			{
				treeNode.Checked = true;
			}
			TreeView.Refresh();
		}
		private void _clearAll境界点(object sender, EventArgs e)
		{
			foreach (TreeNode treeNode in Nodes)
			{
				treeNode.Checked = false;
			}
			TreeView.Refresh();
		}
	}

}
