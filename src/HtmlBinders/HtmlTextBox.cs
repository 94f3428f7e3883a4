/*
 * Binds a text input to a string member of an ItemBase in both directions. The constructor loads
 * the initial value, then subscribes to the target's PropertyChanged and to the element's
 * onpropertychange. The first copies changed member values into the input; the second writes the
 * input's value attribute back to the member. Dispose detaches both.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows.Forms;
using mshtml;
using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker.HtmlBinders
{
	/// <summary>
	/// HTML TextBoxコントロール
	/// </summary>
	public class HtmlTextBox : HtmlInputCtrl
	{
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="_document">ドキュメント</param>
		/// <param name="Target">紐づけ先</param>
		/// <param name="MemberName">メンバー名</param>
		public HtmlTextBox(HtmlDocument _document, ItemBase Target, string MemberName)
		{
			_target = Target;
			_member = MemberName;
			_body = _document.CreateElement("input");
			_body.SetAttribute("type", "text");
			_body.Style = "width:100%";
			// Value is set before either subscription, so this first load is not written back to
			// the target.
			Value = _target.GetAttributeHelper<string>(_member, "");
			_target.PropertyChanged += _target_PropertyChanged;
			_body.AttachEventHandler("onpropertychange", OnValueChange);
		}
		/// <summary>
		/// 紐づけ先の塗辺更新イベント
		/// </summary>
		/// <param name="sender">イベント送信側</param>
		/// <param name="e">イベント引数</param>
		void _target_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!editting && e.PropertyName == _member)
			{
				// Assigns only when the stored text differs from the input, so an unchanged value
				// is not rewritten into the element.
				if ( _target.GetAttributeHelper<string>(_member, "") != Value )
					Value = _target.GetAttributeHelper<string>(_member,null);
			}
		}
		
		/// <summary>
		/// 値更新イベント
		/// </summary>
		/// <param name="sender">イベント送信側</param>
		/// <param name="e">EventArgs</param>
		void OnValueChange(object sender, EventArgs e)
		{
			// Runs for any property change the element reports, not only for user typing.
			_target.SetAttributeHelper(_member, _body.GetAttribute("value"));
		}

		public override void Dispose()
		{
			if (_target != null)
			{
				_target.PropertyChanged -= _target_PropertyChanged;
				_target = null;
			}
			if (_body != null)
			{
				_body.DetachEventHandler("onpropertychange", OnValueChange);
				_body = null;
			}
		}

		/// <summary>
		/// Value string
		/// </summary>
		public string Value
		{
			get { return _body.GetAttribute("Value"); }
			set { _body.SetAttribute("Value",value); }
		}
	}
}
