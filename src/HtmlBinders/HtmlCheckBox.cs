/*
 * Builds a span that holds a checkbox input and a caption span, and keeps the checkbox in step
 * with a bool-like string member of an ItemBase in both directions. Changes on the target flow
 * through _target_PropertyChanged into the element's checked attribute. A mouse-up writes the
 * opposite of the element's current Checked attribute back to the target, with the editting flag
 * set around that write. Dispose removes both subscriptions and clears both references.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker.HtmlBinders
{
	/// <summary>
	/// HTML用チェックボックス
	/// </summary>
	public class HtmlCheckBox : HtmlInputCtrl
	{
		HtmlElement _element;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="_document">生成ドキュメント</param>
		/// <param name="Target">紐づけるデータ</param>
		/// <param name="MemberName">メンバー名</param>
		/// <param name="_title">表題</param>
		public HtmlCheckBox(HtmlDocument _document, ItemBase Target, string MemberName, string _title)
		{

			_body = _document.CreateElement("span");
			_target = Target;
			HtmlElement checkBoxElement = _document.CreateElement("input");
			checkBoxElement.SetAttribute("type", "checkbox");
			checkBoxElement.SetAttribute("value", MemberName);
			_body.AppendChild(checkBoxElement);
			// _member must be set before BoolAttributeBinder runs, because its first sync compares
			// the event's property name to _member.
			_member = MemberName;
			HtmlElement title = _document.CreateElement("span");
			
			// An empty title makes the member name the caption.
			if (_title != "" ) title.InnerText = _title;
			else  title.InnerText = MemberName;
			
			BoolAttributeBinder(checkBoxElement);
			_body.AppendChild(title);
		}
		/// <summary>
		/// bool値表示用関数
		/// </summary>
		/// <param name="checkBox">チェックボックス用要素</param>
		public void BoolAttributeBinder(HtmlElement checkBox)
		{
			_element = checkBox;
			// Calls the handler once by hand, so the checkbox shows the target's current value
			// before any change event arrives.
			_target_PropertyChanged(this, new PropertyChangedEventArgs(_member));
			_target.PropertyChanged += _target_PropertyChanged;
			_element.MouseUp += _element_MouseUp;
		}

		void _target_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// editting is true only inside _element_MouseUp, so a change raised synchronously by
			// that write is not copied back onto the element.
			if (!editting && e.PropertyName == _member)
			{
				bool result;
				// The member is read as a string and parsed. "True" or "false" parse, and the box
				// is changed only when the result differs from Value; null, empty or any other
				// text falls to the else branch and unchecks the box.
				if (bool.TryParse(_target.GetAttributeHelper<string>(_member, null), out result))
				{
					if (result != Value)
						if (result)	_element.SetAttribute("checked", "checked");
						else		_element.SetAttribute("checked", "");
				}
				else
					_element.SetAttribute("checked", "");
			}
		}
		void _element_MouseUp(object sender, HtmlElementEventArgs e)
		{
			editting = true;
			// Stores the negation of what the element reports at mouse-up: "True" gives false and
			// any other value gives true.
			_target.SetAttributeHelper(_member, _element.GetAttribute("Checked") == "True" ? false : true );
			editting = false;
		}

		public override void Dispose()
		{
			if( _target != null )
			{
				_target.PropertyChanged -= _target_PropertyChanged;
				_target = null;
			}
			if( _element != null )
			{
				_element.MouseUp -= _element_MouseUp;
				_element = null;
			}
		}

		/// <summary>
		/// Value bool
		/// </summary>
		public bool Value
		{
			get
			{
				try
				{
					// Any exception, including a read after Dispose has set _element to null,
					// yields false.
					string s = _element.GetAttribute("Checked").ToLower();
					return s == "true" ? true : false;
				}
				catch
				{
					return false;
				}
			}
		}
	}
}
