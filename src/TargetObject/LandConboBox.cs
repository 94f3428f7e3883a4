/*
 * A ToolStripComboBox subclass that adds no members or behaviour.
 */
using System.Windows.Forms;

namespace SiteSurveyReportMaker.TargetObject
{
	public class CLandConboBox : ToolStripComboBox
	{

		public CLandConboBox()
		{

		}
	}
}
