/*
 * Builds HTML tables step by step. HtmlGlowableTable owns a single tbody, NewRow creates rows
 * under it, rows create cells, and cells create free-standing child elements. Rows and cells are
 * formatted through InitElement with the same shorthand parameters before they are appended. Rows
 * can also create cells that host a PictureDropableImage and forward its ChangeProperty events to
 * a caller's handler.
 */
using System.Linq;
using System.Windows.Forms;
using mshtml;
using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker.HtmlBinders
{
	public class HtmlGlowableTable : HtmlElementWrapper
	{
		protected HtmlGlowableTBody _tbody;
		/// <summary>
		/// This constructor does not call Clear, so TBody stays null until Clear is called.
		/// </summary>
		public HtmlGlowableTable(HtmlElement body) : base(body, body.Document) 
		{
		}
		public HtmlGlowableTable(HtmlElement body, HtmlDocument doc) : base(body, doc)
		{
			Clear();
		}

		public void Clear()
		{
			// TBODYが子に存在しなければ作る
			HtmlElementCollection tbodys = _body.GetElementsByTagName("tbody");
			// The first existing tbody is reused; when there is none, one is created and appended
			// to the table.
			if (tbodys.Count == 0)
			{
				_tbody = new HtmlGlowableTBody(_doc.CreateElement("tbody"),_doc);
				AppendChild(_tbody.Element);
			}
			else
			{
				_tbody = new HtmlGlowableTBody(tbodys[0],_doc);
			}
			IHTMLDOMNode tbody = (IHTMLDOMNode)_tbody.Element.DomElement;
			// The live childNodes collection is copied into a list first, so removing nodes does
			// not change the collection being iterated. After the loop the tbody is empty.
			foreach ( IHTMLDOMNode v in ((System.Collections.IEnumerable)tbody.childNodes).Cast<IHTMLDOMNode>().ToList())
			{
				tbody.removeChild(v);
			}
		}

		public HtmlGlowableTBody TBody
		{
			get { return _tbody; }
		}

	}

	/// <summary>
	/// 行、セル用の継承可能クラス
	/// </summary>
	public class HtmlGlowableTableInside : HtmlElementWrapper
	{
		public HtmlGlowableTableInside(HtmlElement body) : base(body, body.Document)
		{	
		}

		public HtmlGlowableTableInside(HtmlElement body, HtmlDocument doc) : base(body, doc)
		{	
		}

		/// <summary>
		/// 行追加
		/// </summary>
		/// <param name="parameter">行作成する属性リスト</param>
		/// <returns></returns>
		public HtmlGlowableTableRow NewRow(params object[] parameter)
		{
			// Formatting is applied before the row is appended to this section.
			HtmlGlowableTableRow newRow = new HtmlGlowableTableRow(_doc.CreateElement("tr"), _doc);
			newRow.InitElement(parameter);
			AppendChild(newRow);
			return newRow;
		}
	}

	/// <summary>
	/// TBODYに属性追加したクラス
	/// </summary>
	public class HtmlGlowableTBody : HtmlGlowableTableInside
	{
		public HtmlGlowableTBody(HtmlElement tbody, HtmlDocument doc) : base(tbody, doc)
		{	
		}
	}

	public class HtmlGlowableTableRow : HtmlElementWrapper
	{
		public HtmlGlowableTableRow(HtmlElement body, HtmlDocument doc) : base(body, doc)
		{
		}

		/// <summary>
		/// 列追加
		/// </summary>
		/// <param name="parameter">列作成する属性リスト</param>
		/// <returns></returns>
		public HtmlGlowableTableCell CreateCell(params object[] parameter)
		{
			HtmlGlowableTableCell newCell = new HtmlGlowableTableCell(_doc.CreateElement("TD"),_doc);
			newCell.InitElement(parameter);
			AppendChild(newCell);
			return newCell;
		}
		public void AppendCell(HtmlGlowableTableCell cell)
		{
			AppendChild(cell);
		}

		/// <summary>
		/// PictureBaseドラッグ貼り付けセル追加
		/// </summary>
		/// <param name="sMode">ドラッグのモード</param>
		/// <param name="parameter">フォーマット調整</param>
		/// <returns></returns>
		public HtmlGlowableTableCell CreateDropableImageCell(HasPictureBase hasPictureBase, string sMode,string alternate, System.EventHandler handler, params object[] parameter)
		{
			HtmlGlowableTableCell Cell = CreateCell(parameter);
			// The cell is created, formatted and appended first. The image is then attached to the
			// cell's element, and handler receives its ChangeProperty events.
			PictureDropableImage dropContentsImage = new PictureDropableImage(Cell.Element, hasPictureBase, sMode, 214, 150, "") { Alternate=alternate};
			dropContentsImage.ChangeProperty += handler;
			return Cell;
		}
	
		/// <summary>
		/// PictureBaseドラッグ貼り付けセル追加
		/// </summary>
		/// <param name="sMode">ドラッグのモード</param>
		/// <param name="parameter">フォーマット調整</param>
		/// <returns></returns>
		public HtmlGlowableTableCell CreateDropableImageCell(ItemBase itemBase, HasPictureBase hasPictureBase,string pictureBasetype,  string sMode,string alternate, System.EventHandler handler, params object[] parameter)
		{
			HtmlGlowableTableCell Cell = CreateCell(parameter);
			// Works like the other overload, but the image also receives an ItemBase and a
			// picture-base type name.
			PictureDropableImage dropContentsImage = new PictureDropableImage(Cell.Element,itemBase, hasPictureBase, pictureBasetype, sMode, 214, 150, "") { Alternate = alternate };
			dropContentsImage.ChangeProperty += handler;
			return Cell;
		}


	}

	/// <summary>
	/// テーブルセル用継承クラス
	/// </summary>
	public class HtmlGlowableTableCell : HtmlElementWrapper
	{
		public HtmlGlowableTableCell(HtmlElement body, HtmlDocument doc) : base(body, doc)
		{
		}

		/// <summary>
		/// 汎用エレメント作成
		/// </summary>
		/// <param name="Name">HTMLタグ名称</param>
		/// <param name="parameter">属性フォーマット</param>
		/// <returns></returns>
		public HtmlElementWrapper CreateElemet(string Name, params object[] parameter)
		{
			// The element is created and formatted but not appended; the caller must add it with
			// AppendChild.
			HtmlElementWrapper newEl = new HtmlElementWrapper(_doc.CreateElement(Name), _doc);
			newEl.InitElement(parameter);
			return newEl;
		}

	}
}
