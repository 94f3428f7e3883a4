/*
 * Wraps a RightsHolderInfo element. It resolves the person from the element's ID attribute through
 * CPerson.Collection and passes 持分 through to the element.
 */
using System;

using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker.TargetObject
{
	/// <summary>
	/// 個人クラス
	/// </summary>
	public class CRightsHolderInfo:TargetXmlObject
	{
		public CRightsHolderInfo( RightsHolderInfo Body ) : base( Body )
		{
		}

		protected CPerson _person;
		public CPerson Person
		{
			get
			{
				// A null lookup result is not cached, so the lookup runs again on the next read.
				if( _person == null )
				{
					_person = CPerson.Collection.GetPersonByID( _body.GetAttributeHelper<Guid>( "ID" ) );
				}
				return _person;
			}
		}
		public override string Name
		{
			get
			{
				if( Person != null )
					return $"{Person.No:D4}:{Person.氏名}";
				return "";
			}

			set
			{

			}
		}

		public RightsHolderInfo RightsHolderInfo
		{
			get => _body as RightsHolderInfo;
		}

		public string 持分
		{
			get => RightsHolderInfo.持分;
			set => RightsHolderInfo.持分 = value;
		}

		public string 所有地( string 対象地 )
		{
			return "";
		}
	}
}
