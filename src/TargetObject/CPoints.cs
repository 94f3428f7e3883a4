/*
 * Caches CPoint wrappers by ID. CreatePointObject returns the cached wrapper, or wraps the
 * document's point for that ID, stores it and returns it.
 */
using System.Collections.Generic;

using MinoLia.XmlExtension;

using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker.TargetObject
{
	/// <summary>
	/// ポイントすべて（基準点・骨格点・工事用基点杭）をあらわすクラス
	/// </summary>
	public class CPoints : Dictionary<long, CPoint>
	{
		public CPoint CreatePointObject( long id )
		{
			if( ContainsKey( id ) )
			{
				return this[id];
			}
			CPoint np = new CPoint( SysAD.Document.Points.GetPointSIMA( id ) );
			Add( id, np );
			return np;
		}
	}
}
