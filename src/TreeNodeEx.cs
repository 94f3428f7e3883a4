/*
 * Base for tree nodes that open their own context menu on right click.
 */
using MinoLia.CustomControl;
using SiteSurveyReportMaker.ReportDocument;
using System.Windows.Forms;
using System.Drawing;

namespace SiteSurveyReportMaker
{
	public abstract class TreeNodeEx : TreeNode
	{    // アイテムのメニュー格納用
		public abstract void ShowMenu(Point location);
	}
}
