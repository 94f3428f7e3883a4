/*
 * Fills the report sheet's parcel list, rights-holder summary and registration-cause history for
 * the target parcel and its adjacent parcels. Each section grows by copying a template row or
 * block, inserting it, and adding the inserted row count to the shared offset ICnt. ICnt only
 * grows and is never reset here, so every later section's row addresses shift by the rows inserted
 * before it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using SiteSurveyReportMaker.TargetObject;
using SiteSurveyReportMaker.ReportDocument;
using System.Xml;

namespace SiteSurveyReportMaker
{
	/// <summary>
	/// 報告書用EXCEL出力のクラス
	/// </summary>
	public partial class CReportToExcel : CDataToExcel
	{
        /// <summary>
        /// 対象地と隣接地の一覧を出力し、末尾に罫線を引く。
        /// </summary>
		private void SetTable02()
		{
			// The target parcel fills template row 19, starting at column 2, before any rows are
			// inserted.
			SetLandInfo( mvarLand, 19, 2, CReportToExcel.農地区分.対象地 );
			foreach( CLand d in mvarLand.隣接地() )
			{
				// Each adjacent parcel copies and inserts the last filled row, then writes into it
				// after ICnt is incremented; for example, with ICnt at 0 the first adjacent parcel
				// lands in row 20.
				dynamic Rng = excelSheet.Range[string.Format( "{0}:{1}", (19 + this.ICnt), (19 + this.ICnt) )];
				Rng.Copy();
				Rng.Insert();
				ICnt++;
				SetLandInfo( d, 19 + ICnt, 2, CReportToExcel.農地区分.隣接地 );
			}

            // The border goes on the row just below the last parcel row.
            ExcelDrowBorder( string.Format( "B{0}:AO{1}", ( 19 + ICnt + 1 ), ( 19 + ICnt + 1 ) ), CDataToExcel.BorderWeight.Thin );
		}
        /// <summary>
        /// 権利者の集約表を出力。
        /// </summary>
		private void SetTable03()
        {
            // Keyed by person ID plus share string, so one person with different shares gets
            // separate entries; each value lists that holder's parcel names joined with "、".
            Dictionary<Tuple<Guid, string>, string> listPerson = new Dictionary<Tuple<Guid, string>, string>();
            foreach( CRightsHolderInfo cPersonal in mvarLand.権利者一覧 )
            {
                if( cPersonal.Person != null )
                {
                    Tuple<Guid, string> tuRightsHolderAndMochibun = new Tuple<Guid, string>( cPersonal.Person.ID, cPersonal.持分 );
                    // Target-parcel holders are added first, so the target's name starts each
                    // list; a repeated key is ignored.
                    if( !listPerson.ContainsKey( tuRightsHolderAndMochibun ) )
                        listPerson.Add( tuRightsHolderAndMochibun, mvarLand.Name );
                }
            }
            foreach( CLand cLand in mvarLand.隣接地() )
            {
                foreach( CRightsHolderInfo cRightsHolder in cLand.権利者一覧 )
                {
                    if( cRightsHolder.Person != null )
                    {
                        Tuple<Guid, string> tuRightsHolderAndMochibun = new Tuple<Guid, string>( cRightsHolder.Person.ID, cRightsHolder.持分 );
                        if( !listPerson.ContainsKey( tuRightsHolderAndMochibun ) )
                            listPerson.Add( tuRightsHolderAndMochibun, cLand.Name );
                        else
                            listPerson[tuRightsHolderAndMochibun] = string.Format( listPerson[tuRightsHolderAndMochibun] + "、" + cLand.Name );
                    }

                }
            }
            List<string> listCheck = new List<string>();
            int iCount = 1;
			// The first holder reuses the template block; each later holder first copies and
			// inserts the 14-row block from row 36+ICnt to 49+ICnt, then ICnt grows by 14.
			foreach( CRightsHolderInfo cPerson in mvarLand.権利者一覧 )
			{
				if( iCount != 1 )
				{
					dynamic Rng = excelSheet.Range[string.Format( "{0}:{1}", ( 36 + this.ICnt ), ( 49 + this.ICnt ) )];
					Rng.Copy();
					Rng.Insert();
					this.ICnt = this.ICnt + 14;
				}
                SetPersonInfo( cPerson, mvarLand, listPerson, listCheck );
                iCount++;
                // A border is drawn under the last row of the block just filled.
                ExcelDrowBorder(string.Format("B{0}:AO{1}",(49 + ICnt), (49 + ICnt)), CDataToExcel.BorderWeight.Thin );
            }
            foreach( CLand cLand in mvarLand.隣接地() )
            {
                foreach( CRightsHolderInfo cRightsHolder in cLand.権利者一覧 )
                {
                    if( cRightsHolder.Person != null )
                    {
                        Tuple<Guid, string> tuRightsHolderAndMochibun = new Tuple<Guid, string>( cRightsHolder.Person.ID, cRightsHolder.持分 );
                        // The dictionary lookup cannot fail, because the earlier loop added every
                        // adjacent holder with a non-null person; the check skips holders whose
                        // "key:parcel names" text listCheck already holds.
                        if( !listCheck.Contains( string.Format("{0}:{1}", tuRightsHolderAndMochibun, listPerson[tuRightsHolderAndMochibun]) ) )
                        {
                            if( iCount != 1 )
                            {
                                dynamic Rng = excelSheet.Range[string.Format( "{0}:{1}", ( 36 + this.ICnt ), ( 49 + this.ICnt ) )];
                                Rng.Copy();
                                Rng.Insert();
                                this.ICnt = this.ICnt + 14;
                            }
                            SetPersonInfo( cRightsHolder, cLand, listPerson, listCheck );
                            iCount++;
                            ExcelDrowBorder( string.Format( "B{0}:AO{1}", ( 49 + ICnt ), ( 49 + ICnt ) ), CDataToExcel.BorderWeight.Thin );
                        }
                    }
                }
            }
		}
        /// <summary>
        /// 地番の登記の経緯を出力
        /// </summary>
		private void SetTable04()
		{
			// Only nodes that are Cause instances are written; any other matched node is skipped
			// and adds no row.
			XmlNodeList XNListCause = mvarLand.Land.SelectNodes( "RegistrationCause/Cause" );
			int iCnt = 1;
			foreach( XmlNode XN in XNListCause )
			{
				Cause cCause;
				if( XN is Cause )
				{
					cCause = (Cause)XN;
					if( iCnt != 1 )
					{
						dynamic Rng = excelSheet.Range[string.Format( "{0}:{1}", 53 + ICnt, 53 + ICnt )];
						Rng.Copy();
						Rng.Insert();
						ICnt += 1;
					}
					// Only the first cause row gets "1"; later rows show a dash.
					excelCell[52 + ICnt, 2] = ( iCnt == 1 ) ? "1" : "―";
					// The leading apostrophe makes Excel store the parcel number as text.
					excelCell[52 + ICnt, 5] = "'" + mvarLand.地番;
					excelCell[52 + ICnt, 9] = CnvDateTime( cCause.GetAttributeHelper<string>( "原因日付", "" ) );
					excelCell[52 + ICnt, 15] = cCause.GetAttributeHelper<string>( "原因", "" );
					excelCell[52 + ICnt, 22] = cCause.GetAttributeHelper<string>( "理由", "" );
					iCnt++;
				}
			}
		}
	}
}
