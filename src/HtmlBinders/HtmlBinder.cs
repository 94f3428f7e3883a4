/*
 * Abstract base that keeps the HtmlDocument and a handler list for derived binders. The list
 * reference is stored as given, so the caller and the binder share one list.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using mshtml;

namespace SiteSurveyReportMaker.HtmlBinders
{
	/// <summary>
	/// HTMLとの調整用プロパティクラス
	/// </summary>
	public abstract class HtmlBinder
	{
		protected HtmlDocument _document;
		protected List<object> ElementHandlers;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public HtmlBinder(HtmlDocument document, List<object> _ElementHandlers)
		{
			_document = document;
			ElementHandlers = _ElementHandlers;
		}
	}
}
