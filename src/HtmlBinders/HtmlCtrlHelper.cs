/*
 * Base for wrappers that tie one HtmlElement to a named member of an ItemBase, plus two text-area
 * variants. Setting Target subscribes TargetPropertyChanged, which subclasses override to pull the
 * member's text into the element. TextArea also pushes the element's text back to the target on
 * onchange. Assign Target before MemberName, because the MemberName setter loads the initial text
 * only when a target is present.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows.Forms;
using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker.HtmlBinders
{
	/// <summary>
	/// HTML⇔Designer連動基本コントロール
	/// </summary>
	public abstract class HtmlCtrlHelper
	{
		protected HtmlElement _body;
		protected ItemBase _target;
		protected string _memberName;

		public HtmlCtrlHelper(HtmlElement body)
		{
			_body = body;
		}

		protected int GetAttributeInt(string attributeName)
		{
			int i;
			// A missing or non-numeric attribute reads as 0, so Cols="abc" gives 0.
			if (int.TryParse(_body.GetAttribute(attributeName), out i))
				return i;
			else
				return 0;
		}

		protected void SetAttributeHelper(string attributeName, object value)
		{
			// The value is converted with ToString, so a null value throws NullReferenceException.
			_body.SetAttribute(attributeName, value.ToString());
		}

		public HtmlElement Element
		{
			get { return _body; }
		}

		public ItemBase Target
		{
			get { return _target; }
			set
			{
				_target = value;
				// Each assignment adds a subscription on the newly assigned target.
				_target.PropertyChanged += TargetPropertyChanged;
			}
		}
		/// <summary>
		/// 紐付いているメンバー（プロパティ）変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public virtual void TargetPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}
		public string MemberName
		{
			set
			{
				_memberName = value;
				// Loads the member's current text into the element at once, or "" when the member
				// gives none.
				if (_target != null) _body.InnerText = _target.GetAttributeHelper<string>(_memberName,"");
			}
		}
		public string Style
		{
			get { return _body.Style; }
			set { _body.Style = value; }
		}
	}

	public class TextArea : HtmlCtrlHelper
	{
		public TextArea(HtmlElement textArea)
			: base(textArea)
		{
			_body.AttachEventHandler("onchange", OnPropertyChange); 
		}
		public int Cols {
			get { return GetAttributeInt("Cols"); }
			set { SetAttributeHelper("Cols", value); }
		}
		public int Rows {
			get { return GetAttributeInt("Rows"); }
			set { SetAttributeHelper("Rows", value); }
		}
		public string Wrap {
			get { return _body.GetAttribute("Wrap"); }
			set { SetAttributeHelper("Wrap", value); }
		}
		public override void TargetPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == _memberName)
			{
				// The check compares against the target's TextValue, but the text written comes
				// from the named member.
				if (_body.InnerText != _target.TextValue)
				{
					_body.InnerText = _target.GetAttributeHelper<string>(_memberName, "");
				}
			}
		}
		public void OnPropertyChange(object sender, EventArgs e)
		{
			// Nothing is written until MemberName has been set. If the member is set but there is
			// no Target, the call throws because _target is null.
			if (_memberName != null)
				_target.SetAttributeHelper(_memberName, _body.InnerText);
		}
	}

	public class TextAreaInnerText : HtmlCtrlHelper
	{
		public TextAreaInnerText(HtmlElement textArea) : base(textArea)
		{
			// Property changes on the element go to OnPropertyChange. Changes on the target arrive
			// through TargetPropertyChanged, which copies TextValue into the element.
			textArea.AttachEventHandler("onpropertychange", OnPropertyChange);
		}
		public override void TargetPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == _memberName)
			{
				if (_body.InnerText != _target.TextValue)
				{
					// TextValue is copied only when it differs, so an unchanged value leaves the
					// element untouched.
					_body.InnerText = _target.TextValue;
				}
			}
		}
		public int Cols {
			get { return GetAttributeInt("Cols"); }
			set { SetAttributeHelper("Cols", value); }
		}
		public int Rows {
			get { return GetAttributeInt("Rows"); }
			set { SetAttributeHelper("Rows", value); }
		}
		public string Wrap {
			get { return _body.GetAttribute("Wrap"); }
			set { SetAttributeHelper("Wrap", value); }
		}
		public void OnPropertyChange( object sender, EventArgs e)
		{
		}
	}
}
