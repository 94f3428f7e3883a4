/*
 * Save panel with two large buttons; the 保存 button saves SysAD.Document in place through its
 * parameterless SaveDocument.
 */
using System.Windows.Forms;
using System.Drawing;
using MinoLia;
using MinoLia.CustomControl.Ribbon;

namespace SiteSurveyReportMaker.Pages.Files
{
	/// <summary>
	/// 保存
	/// </summary>
	public class PanelSave : PanelSubFile
	{

		public PanelSave(PageBase parent) : base(parent, "保存")
		{
			// The wide padding keeps the buttons away from the panel edges.
			Padding = new Padding(100);

			Button btn = new Button {

				Text = "保存",
				Font = new Font(this.Font.FontFamily, 18),
				Size = new Size(150,150)
			};

			Button SaveAs = new Button
			{
				Text = "別名で違う場所に保存",
				Font = new Font(this.Font.FontFamily, 18),
				Size = new Size(150, 150)
			};


			this.Controls.Add(btn);
			this.Controls.Add(SaveAs);


			btn.Click += ButtonSave_Click;
		}

		private void ButtonSave_Click(object sender, System.EventArgs e)
		{
			SysAD.Document.SaveDocument();
		}
	}

}
