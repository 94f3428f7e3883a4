/*
 * Progress panel with a message label and a progress bar. Each SetValue call appends a new label
 * and bar, sets the message, maximum and value, repaints, and pumps pending messages. Increment
 * advances the newest bar. Clear removes every child control, title included.
 */
using System.Windows.Forms;

using MinoLia;
using MinoLia.CustomControl.Ribbon;


namespace SiteSurveyReportMaker.Pages.Files
{
	/// <summary>
	/// インポート/エクスポート
	/// </summary>
	public class PanelImport : PanelSubFile
	{
		public Label pLabel;
		public ProgressBar PBar;

		public PanelImport(PageBase parent) : base(parent, "インポート/エクスポート")
		{
			pLabel = new Label
			{
				AutoSize = true,
				Margin = new Padding(0, 40, 0, 0),
				Text = ""
			};
			AddCtrl(pLabel, true);

			PBar = new ProgressBar
			{
				Width = 500
			};
			AddCtrl(PBar, true);
		}

		public void Clear()
		{
			this.Controls.Clear();
		}

		public void SetValue(string Mess, int value, int maximum)
		{
			pLabel = new Label
			{
				AutoSize = true,
				Margin = new Padding(0, 40, 0, 0),
				Text = ""
			};
			AddCtrl(pLabel, true);

			PBar = new ProgressBar
			{
				Width = 500
			};
			AddCtrl(PBar, true);


			this.Refresh();

			pLabel.Text = Mess;

			PBar.Maximum = maximum;
			PBar.Value   = value;
			this.Refresh();

			// Processes queued window messages so that the repaint shows during a long running
			// caller.
			Application.DoEvents();
		}

		public int Increment(int n)
		{
			PBar.Increment(n);
			this.Refresh();

			return PBar.Value;
		}
	}

}
