/*
 * Represents the detail element, whose key is always the constant Detail and which owns the
 * control point collection. ControlPoints returns the first ControlPoints element among its
 * descendants, creating and appending one if there is none. GetControlPoint searches the
 * ControlPoints child by escaped Name.
 */
using System.Xml;

namespace SiteSurveyReportMaker.ReportDocument
{
	/// <summary>
	/// 詳細画面で管理する情報を入れるノード
	/// </summary>
	public class Detail : ItemBase
	{
		public Detail( XmlDocument doc) : base( "Detail", doc )
		{
		}
		public override object GetKey()
		{
			return "Detail";
		}
		/// <summary>
		/// 基準点を取得する。このアプリケーションでは1つの文書には1つの基準点しか存在しえない
		/// </summary>
		/// <param name="Name"></param>
		/// <returns></returns>
		public ControlPoint GetControlPoint( string Name )
		{
			XmlNodeList nodes = SelectNodes( "ControlPoints/ControlPoint[@Name=" + ReportDocument.ControlPoints.XPathLiteral( Name ) + "]" );
			// Returns null unless exactly one element matches, so duplicate names count as not
			// found.
			if( nodes.Count == 1 )
			{
				return nodes[0] as ControlPoint;
			}
			return null;
		}
		/// <summary>
		/// 基準点のコレクションを返す。なければ新規作成する。
		/// </summary>
		public ControlPoints ControlPoints
		{
			get
			{
				XmlNodeList nodes = GetElementsByTagName("ControlPoints");
				if( nodes.Count == 0 )
				{
					ControlPoints n = new ControlPoints( Owner );
					AppendChild( n );
					return n;
				}
				else
				{
					return (ControlPoints)nodes[0];
				}
			}
		}
	}
}
