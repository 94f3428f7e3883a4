/*
 * Abstract base for input wrappers, holding the element, the bound member name and the ItemBase
 * target. The editting flag lets subclasses ignore target change events raised by their own
 * writes.
 */
using System;
using System.Windows.Forms;
using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker.HtmlBinders
{
	/// <summary>
	/// HTMLコントロール基本
	/// </summary>
	public abstract class HtmlInputCtrl : IDisposable
	{
		protected HtmlElement _body;
		protected string _member;
		protected ItemBase _target;
		
		/// <summary>
		/// この要素
		/// </summary>
		public HtmlElement Body
		{
			get { return _body; }
		}

		public abstract void Dispose();

		protected bool editting = false;
	}
}
