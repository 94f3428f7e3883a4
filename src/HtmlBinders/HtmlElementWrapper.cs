/*
 * Wraps one HtmlElement together with its owning HtmlDocument, so that derived table classes can
 * create, append and style children. InitElement is the formatting entry point. It reads a params
 * list of shorthand strings, two-item tuples or three-item commands, sets some attributes
 * directly, and gathers style fragments that become the element's Style.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace SiteSurveyReportMaker.HtmlBinders
{
	/// <summary>
	/// HTMLコントロールで使うLabel、TextBoxなどをラップ
	/// </summary>
	public class HtmlElementWrapper
	{
		/// <summary>
		/// HTML系
		/// </summary>
		protected System.Windows.Forms.HtmlDocument _doc;

		protected HtmlElement _body;
		protected List<string> _styles = new List<string>();

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="body">親のHTML要素</param>
		public HtmlElementWrapper(HtmlElement body, HtmlDocument doc)
		{
			_body = body;
			_doc = doc;
		}
		/// <summary>
		/// 要素作成
		/// </summary>
		/// <param name="Name">要素名</param>
		/// <returns></returns>
		public HtmlElement CreateElement(string Name)
		{
			return _doc.CreateElement(Name);
		}
		/// <summary>
		/// ドキュメント
		/// </summary>
		public HtmlDocument Document
		{
			get { return _doc; }
		}
		/// <summary>
		/// このHTML要素
		/// </summary>
		public HtmlElement Element
		{
			get { return _body; }
		}
		/// <summary>
		/// Style属性の設定
		/// </summary>
		public string Style
		{
			get { return _body.Style; }
			set { _body.Style = value; }
		}
		/// <summary>
		/// 子要素追加
		/// </summary>
		/// <param name="element"></param>
		public void AppendChild(HtmlElement element)
		{
			_body.AppendChild(element);
		}
		public void AppendChild(HtmlElementWrapper element)
		{
			_body.AppendChild(element.Element);
		}
		/// <summary>
		/// 属性セット
		/// </summary>
		/// <param name="attrName">属性名</param>
		/// <param name="value">値</param>
		public void SetAttribute(string attrName, string value)
		{
			_body.SetAttribute(attrName, value);
		}
		/// <summary>
		/// フォーマット調整用子要素生成
		/// </summary>
		/// <param name="parameter"></param>
		/// <returns></returns>
		public void InitElement(params object[] parameter)
		{
			// 要素に適用するスタイルのリスト
			List<string> li = new List<string>();
			// Parameters are processed in order. Later entries override earlier attribute values,
			// and style fragments pile up in li.
			foreach (var par in parameter)
			{
				if (par is string)
				{
					// 合体されたもの
					string[] normalizeProp = ((string)par).Split(new[] { ':' }, 2);

					// Keys are matched case-insensitively. Every key except bk2 reads
					// normalizeProp[1], so those keys need a value after the colon, or the
					// indexing throws IndexOutOfRangeException.
					switch (normalizeProp[0].ToLower())
					{
						case "bk2":
							// 背景は灰色２
							li.Add("background:#BFBFBF;font-size:10.0pt");
							break;
						case "border":
							// 四方それぞれいちいちなので、その場で作る
							string[] set = normalizeProp[1].Split(',');
							for (int cnt = 0; cnt < set.Length; cnt++)
							{
								switch (set[cnt])
								{
									case "a":
										li.Add("border-left:0.5pt solid black;");
										li.Add("border-top:0.5pt solid black;");
										li.Add("border-right:0.5pt solid black;");
										li.Add("border-bottom:0.5pt solid black;");
										break;
									case "A":
										break;
									case "t":
										li.Add("border-top:0.5pt solid black;");
										break;
									case "T":
										li.Add("border-top:1.0pt solid black;");
										break;
									case "l":
										li.Add("border-left:0.5pt solid black;");
										break;
									case "L":
										li.Add("border-left:1.0pt solid black;");
										break;
									case "r":
										li.Add("border-right:0.5pt solid black;");
										break;
									case "R":
										li.Add("border-right:1.0pt solid black;");
										break;
									case "b":
										li.Add("border-bottom:0.5pt solid black;");
										break;
									case "B":
										li.Add("border-bottom:1.0pt solid black;");
										break;
									default:
										break;
								}
							}
							break;
						case "colspan":
							// 結合列数
							SetAttribute("ColSpan", normalizeProp[1]);
							break;
						case "classname":
							// クラス名
							SetAttribute("ClassName", normalizeProp[1]);
							break;
						case "display":
							// 表示、非表示
							SetAttribute("display", normalizeProp[1]);
							break;
						case "height":
							// 高さ
							SetAttribute("Height", normalizeProp[1]);
							break;
						case "innertext":
							// テキスト値
							InnerText = normalizeProp[1];
							break;
						case "rowspan":
							// 結合行数
							SetAttribute("RowSpan", normalizeProp[1]);
							break;
						case "style":
							// 直接指定
							li.Add(normalizeProp[1]);
							break;
						case "tx-align":
							// 位置横指定
							switch (normalizeProp[1].ToLower())
							{
								case "leftmiddle":
									li.Add("text-align:left;");
									li.Add("vertical-align:middle;");
									break;
								case "centermiddle":
									li.Add("text-align:center;");
									li.Add("vertical-align:middle;");
									break;
								case "rightmiddle":
									li.Add("text-align:right;");
									li.Add("vertical-align:middle;");
									break;
								case "lefttop":
									li.Add("text-align:left;");
									li.Add("vertical-align:top;");
									break;
								case "centertop":
									li.Add("text-align:center;");
									li.Add("vertical-align:top;");
									break;
							}
							break;
						case "width":
							// 幅
							SetAttribute("Width", normalizeProp[1]);
							break;
						default:
							break;
					}
				}
				else if (par is Tuple<string, string>)
				{
					// 正規化されていないもの
					string Name = ((Tuple<string, string>)par).Item1;
					string Values = ((Tuple<string, string>)par).Item2;
					switch (Name)
					{
						case "BK2":
							// 背景は灰色２
							li.Add("background:#BFBFBF;font-size:10.0pt");
							break;
						case "ColSpan":
							// 結合列数
							SetAttribute("ColSpan", Values);
							break;
						case "ClassName":
							// クラス名
							SetAttribute("ClassName", Values);
							break;
						case "InnerText":
							// テキスト値
							InnerText = Values;
							break;
						case "RowSpan":
							// 結合行数
							SetAttribute("RowSpan", Values);
							break;
						case "Style":
							// 直接指定
							li.Add(Values);
							break;
					}
				}
				else if (par is Tuple<string, string, string>)
				{
					string cmdName = ((Tuple<string, string, string>)par).Item1;
					switch (cmdName)
					{
						// A ("SetAttribute", name, value) command sets any attribute without going
						// through the shorthand table.
						case "SetAttribute":
							Element.SetAttribute(
								((Tuple<string, string, string>)par).Item2,
								((Tuple<string, string, string>)par).Item3);
							break;
					}
				}
				// This runs after every parameter, so Style is rebuilt from the whole list each
				// time. Once any fragment exists, the style the element had before InitElement is
				// replaced; with no fragments the existing Style is left as it was.
				if (li.Count != 0)
				{
					// Fragments that already end in ";" would produce ";;" after joining, and the
					// Replace collapses them. For example, "border-top:0.5pt solid black;" and
					// "text-align:left;" give "border-top:0.5pt solid black;text-align:left;".
					Element.Style = string.Join(";", li.ToArray()).Replace(";;", ";");
				}
			}
		}
		protected Tuple<string, string> V(string s1, string s2)
		{
			return new Tuple<string, string>(s1, s2);
		}

		/// <summary>
		/// TEXT表記
		/// </summary>
		public string InnerText
		{
			get { return _body.InnerText; }
			set { _body.InnerText = value; }
		}
	}
}
