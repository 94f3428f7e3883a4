/*
 * Table cells that show a date next to a 暦 button. Clicking the button opens a small modal form at
 * the cursor with a DateTimePicker; 決定 passes the date to SetValue, remembers it in mvarValue and
 * shows it in the span. 日付Cell stores the date as long date text in an item attribute, and 撮影日Cell
 * stores it through HasPictureBase.SetShootingDate for a mode. With no stored date, the span shows
 * a blank 年月日 placeholder and the picker starts at the current time.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker.HtmlBinders.土地HtmlBinders
{
	public abstract class 日付CellBase : HtmlGlowableTableCell
	{
		protected HtmlElement span;

		/// <summary>
		/// This is the date the picker opens with. It is the stored date, the current time when
		/// none is stored, or the last date confirmed with 決定.
		/// </summary>
		protected DateTime mvarValue;

		public 日付CellBase(HtmlElement body, HtmlDocument doc, params object[] parameter) : base(body, doc)
		{
			// The span is created here, but the subclass constructors set its text and append it.
			InitElement(parameter);
			span = doc.CreateElement("span");
			span.Style = "height:100%;white-space: nowrap;";
		}

		protected void Button_Click(object sender, HtmlElementEventArgs e)
		{
			// ControlBox false removes the title-bar buttons, leaving 決定 and キャンセル to close the
			// form.
			Form f = new Form()
			{
				ControlBox = false,
				StartPosition = FormStartPosition.Manual,
			};

			// The name Cal is how BtnOK_Click finds the picker again, since that handler only
			// receives the button.
			var cal = new DateTimePicker()
			{
				Name = "Cal",
				Value = this.mvarValue
			};
			Button btn1 = new Button()
			{
				Text = "決定",
				Left = cal.Width + 5
			};
			btn1.Click += this.BtnOK_Click;
			Button btn2 = new Button()
			{
				Text = "キャンセル",
				Left = btn1.Left + btn1.Width
			};
			btn2.Click += this.BtnCancel_Click;
			// The width works out to cal.Width + 5 + btn1.Width + 10 + btn2.Width + 10, so both
			// buttons fit to the right of the picker.
			f.Width = btn1.Left + btn1.Width + 10 + btn2.Width + 10;
			f.Height = btn1.Height + 2;
			f.Controls.AddRange(new Control[] { cal, btn1, btn2 });

			//フォームを表示したときに、カーソルの位置に表示する
			f.Location = new Point(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y);

			f.ShowDialog();
		}

		/// <summary>
		/// Closing here leaves the stored value, mvarValue and the span unchanged.
		/// </summary>
		private void BtnCancel_Click(object sender, EventArgs e)
		{
			(sender as Button).FindForm().Close();
		}

		private void BtnOK_Click(object sender, EventArgs e)
		{
			if (sender is Button btn)
			{
				var f = btn.FindForm();
				var controls = f.Controls.Find("Cal", true);
				if (controls.Length > 0)
				{
					if (controls[0] is DateTimePicker cal)
					{
						// The date is saved first, then mvarValue is updated so the next opening
						// starts at it, and then the shown text changes.
						SetValue(cal.Value);
						mvarValue = cal.Value;
						span.InnerText = cal.Value.ToLongDateString();
						f.Close();
					}
				}
			}
		}

		/// <summary>
		/// Implementations read dt.Value, so callers must pass a non-null date.
		/// </summary>
		public abstract void SetValue(DateTime? dt);
	}

	public class 日付Cell : 日付CellBase
	{
		protected ItemBase _item;
		protected string _attrName;

		public 日付Cell(ItemBase item, string AttrName, HtmlDocument doc ,params object[] parameter) : base(doc.CreateElement("td"), doc, parameter)
		{
			_attrName = AttrName;
			_item = item;
			// An empty or missing attribute fails TryParse and falls to the placeholder. SetValue
			// writes ToLongDateString text, which this parse reads back on the next build.
			if (DateTime.TryParse(item.GetAttributeHelper<string>(AttrName, ""), out DateTime testdt))
			{
				span.InnerText = testdt.ToLongDateString();
				mvarValue = testdt;
			}
			else
			{
				span.InnerText = "    年  月  日";
				// The current time only seeds the picker and is not saved unless 決定 is pressed.
				mvarValue = DateTime.Now;
			}

			var button = doc.CreateElement("input");
			button.SetAttribute("type", "Button");
			button.Style = "font-size:80%;height:100%;position:relative;align:right;vertical-align:top;top:-2px;";
			button.SetAttribute("value", "暦");
			button.Click += Button_Click;

			AppendChild(span);
			AppendChild(button);
		}

		public override void SetValue(DateTime? dt)
		{
			_item.SetAttributeHelper(_attrName, dt.Value.ToLongDateString());
		}
	}

	public class 撮影日Cell : 日付CellBase
	{
		protected string _mode;
		private HasPictureBase _hasPicture;

		/// <summary>
		/// This constructor creates its own td element, while the next one fills a td the caller
		/// supplies. Otherwise they do the same work.
		/// </summary>
		public 撮影日Cell(HasPictureBase hasPicture,string sMode, HtmlDocument doc, params object[] parameter) : base(doc.CreateElement("td"), doc, parameter)
		{
			_hasPicture = hasPicture;
			_mode = sMode;
			if (hasPicture.ShootingDate(sMode).HasValue)
			{
				mvarValue = hasPicture.ShootingDate(sMode).Value;
				span.InnerText = mvarValue.ToLongDateString();
			}
			else
			{
				span.InnerText = "    年  月  日";
				mvarValue = DateTime.Now;
			}

			HtmlElement button = doc.CreateElement("input");
			button.SetAttribute("type", "Button");
			button.Style = "font-size:80%;height:100%;position:relative;align:right;vertical-align:top;top:-2px;";
			button.SetAttribute("value", "暦");
			button.Click += Button_Click;

			AppendChild(span);
			AppendChild(button);
		}

		public 撮影日Cell(HtmlElement td, HasPictureBase hasPicture, string sMode, HtmlDocument doc, params object[] parameter) : base(td, doc, parameter)
		{
			_hasPicture = hasPicture;
			_mode = sMode;
			if (hasPicture.ShootingDate(sMode).HasValue)
			{
				mvarValue = hasPicture.ShootingDate(sMode).Value;
				span.InnerText = mvarValue.ToLongDateString();
			}
			else
			{
				span.InnerText = "    年  月  日";
				mvarValue = DateTime.Now;
			}

			HtmlElement button = doc.CreateElement("input");
			button.SetAttribute("type", "Button");
			button.Style = "font-size:80%;height:100%;position:relative;align:right;vertical-align:top;top:-2px;";
			button.SetAttribute("value", "暦");
			button.Click += Button_Click;

			AppendChild(span);
			AppendChild(button);
		}

		public override void SetValue(DateTime? dt)
		{
			_hasPicture.SetShootingDate(_mode, dt.Value);
		}

	}
}
