/*
 * Shows a member of an ItemBase as read-only text in a span. The text is loaded once in the
 * constructor and reloaded on each PropertyChanged from the target, until Dispose unsubscribes and
 * drops the references.
 */
using System.ComponentModel;
using System.Windows.Forms;
using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker.HtmlBinders
{
	/// <summary>
	/// HTML Labelコントロール
	/// </summary>
	public class HtmlLabel : HtmlInputCtrl
	{

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="_document">ドキュメント</param>
		/// <param name="Target">紐づけ先</param>
		/// <param name="MemberName">メンバー名</param>
		public HtmlLabel(HtmlDocument _document, ItemBase Target, string MemberName)
		{
			_target = Target;
			_member = MemberName;
			_body = _document.CreateElement("span");
			_body.Style = "width:100%;tx-align:CenterMiddle";
			// The default is null, so a member with no value gives null text.
			_body.InnerText = _target.GetAttributeHelper<string>(MemberName,null);
			_target.PropertyChanged += _target_PropertyChanged;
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
				_body = null;
			}
		}

		/// <summary>
		/// 紐づけ先の塗辺更新イベント
		/// </summary>
		/// <param name="sender">イベント送信側</param>
		/// <param name="e">イベント引数</param>
		void _target_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Reloads on every change event, whatever property name the event carries.
			_body.InnerText = _target.GetAttributeHelper<string>(_member, null);
		}

	}
}
