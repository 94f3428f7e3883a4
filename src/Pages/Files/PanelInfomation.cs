/*
 * Shows site properties as text boxes, each bound to the Params object of SysAD.Info. A
 * BindingHelper reads and writes one named entry of that object. A PropertyChanged handler on
 * SysAD.Info rereads every binding when site information changes or the document is swapped.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using MinoLia;
using MinoLia.CustomControl.Ribbon;
namespace SiteSurveyReportMaker.Pages.Files
{
	/// <summary>
	/// 現場情報
	/// </summary>
	public class PanelInfomation : PanelSubFile
	{
		protected TextBox txtProperty;
		protected WebBrowser brs;

		public PanelInfomation(PageBase parent) : base(parent, "現場情報")
		{
			Padding = new Padding(20);

			// One-pixel bordered picture box used as a horizontal separator under the title.
			PictureBox line = new PictureBox
			{
				BorderStyle = BorderStyle.FixedSingle,
				Width = 600,
				Height = 1,
			};
			this.Controls.Add(line);
			SetFlowBreak(line, true);

			CreateProperty("現場名",     "名称",       450, 0);
			CreateProperty("工事番号", "工事番号");
			CreateProperty("年号", "年号");
			// 備考 gets a wider box and asks for a 450-pixel height.
			CreateProperty("備考", "備考",900, 450);

			PictureBox bottom = new PictureBox() { Height = 300 };

			SetFlowBreak(bottom, true);

			// 開いた現場や元に戻した値を表示する（Mono のバインドは PropertyChanged で読み直さない）
			SysAD.Info.PropertyChanged += (s, e) => { if (s is ReportDocument.SiteInformation || e.PropertyName == "Document") foreach (Control c in Controls) foreach (Binding b in c.DataBindings) b.ReadValue(); };
		}

		/// <summary>
		/// Adds a caption and a bound text box. The break after the box makes each property its own
		/// row, and a height of 0 keeps the default box height.
		/// </summary>
		public void CreateProperty(string labelName, string MemberName, int width = 450, int height = 0)
		{
			Label label = new Label {
				Text = labelName,
			};
			label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

			this.Controls.Add(label);


			txtProperty = new TextBox { Width = width };

			if (height != 0)
				txtProperty.Height = height;

			// Binds Text to one named entry of SysAD.Info.Params through BindingHelper.
			txtProperty.DataBindings.Add(new BindingHelper("Text", MemberName));

			this.Controls.Add(txtProperty);
			SetFlowBreak(txtProperty, true);
		}

		/// <summary>
		/// The binding targets the whole Params object; the Format and Parse overrides narrow it to
		/// one entry named by _dataMember. With OnPropertyChanged, every keystroke is written back.
		/// </summary>
		protected class BindingHelper : Binding
		{
			protected string _dataMember;

			public BindingHelper(string propertyName, string DataMember) : 
				base(propertyName, SysAD.Info, "Params", true, DataSourceUpdateMode.OnPropertyChanged, new NullFormatProvider())
			{
				_dataMember = DataMember;
			}

			/// <summary>
			/// Replaces the DocumentParams value with its entry for _dataMember. Because
			/// base.OnFormat is not called, no Format event handlers run.
			/// </summary>
			protected override void OnFormat(ConvertEventArgs cevent)
			{
				if (cevent.Value is DocumentParams dp)
				{
					cevent.Value = dp[_dataMember];
				}
			}

			/// <summary>
			/// Writes the typed text into the named entry of the Info object's Params.
			/// </summary>
			protected override void OnParse(ConvertEventArgs cevent)
			{
				if (DataSource is Infomation info)
				{					
					info.Params[_dataMember] = cevent.Value;					
					cevent.Value = info.Params;  // Paramsには自分自身を戻す（Mono は型の違う値を書き戻そうとする）
				}			
			}
		}


		/// <summary>
		/// Returns null for every format type.
		/// </summary>
		protected class NullFormatProvider : IFormatProvider
		{
			public object GetFormat(Type formatType)
			{
				return null;
			}
		}

	}

}
