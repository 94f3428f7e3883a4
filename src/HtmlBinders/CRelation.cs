/*
 * Pairs one rights holder's info with the land names collected for that holder, and exposes both
 * for HTML binding. The constructor starts LandName empty and callers fill it; 所有地 joins the list
 * each time it is read.
 */
using System.Collections.Generic;
using SiteSurveyReportMaker.TargetObject;

namespace SiteSurveyReportMaker.HtmlBinders
{
	/// <summary>
	/// TRRelationInfoの情報に対応した所有者関係
	/// </summary>
	public class CRelation
	{
		protected CRightsHolderInfo _info;

		public List<string> LandName; 
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="info">所有関係情報</param>
		public CRelation(CRightsHolderInfo info)
		{
			LandName = new List<string>();
			_info = info;
		}

		/// <summary>
		/// 人情報
		/// </summary>
		public  CPerson Person
		{
			get { return _info.Person; }
		}

		/// <summary>
		/// 所有者の所有地(登記)を読点区切りで返す
		/// </summary>
		public string 所有地
		{
			get
			{
				// Joins with the ideographic comma, so ["1番", "2番"] gives "1番、2番" and an empty
				// list gives an empty string.
				return string.Join("、", LandName.ToArray());
			}
		}

		public CRightsHolderInfo Info
		{
			get { return _info; }
		}
	}
}
