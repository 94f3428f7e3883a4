/*
 * An abstract base for dictionaries of ItemBase entries keyed by arbitrary objects.
 */
using System.Collections.Generic;
using System.Xml;

using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker.TargetObject
{
	/// <summary>
	/// コレクションの基礎クラス
	/// </summary>
	public abstract class TargetCollection : Dictionary<object, ItemBase>
	{
		/// <summary>
		/// IDで取得
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public ItemBase GetPointByID( object id )
		{
			// Returns the cached entry for this id; when the key is not in the dictionary, the
			// method returns null. Keys are compared with the dictionary's default equality.
			if( ContainsKey( id ) )
			{
				return this[id];
			}
			foreach( XmlNode n in SysAD.Document.Points )
			{
				if( n is ItemBase p )
				{
					if( p.GetKey() == id )
					{
					}
				}
			}
			return null;
		}
	}
}
