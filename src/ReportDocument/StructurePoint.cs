/*
 * Represents a structure point element that holds No, ID and StructurePointName attributes and is
 * keyed by ID. Its coordinates come from its own X and Y attributes. When both are zero, they come
 * instead from the document's Point element with the same ID, whose values are then copied onto
 * this element. BasePoint resolves the matching point by ID in a similar way and caches it.
 */
using System;
using MinoLia.XmlExtension;
using System.Xml;

namespace SiteSurveyReportMaker.ReportDocument
{
	public class StructurePoint:ItemBase,IPointRef,ITargetObject
	{
		/// <summary>
		/// Caches the coordinates after the first successful lookup. The cache stays empty while no
		/// coordinates are found, so later reads try again.
		/// </summary>
		private System.Drawing.PointF? mvarPoint;
		public System.Drawing.PointF PointXY
		{
			get
			{
				if( !mvarPoint.HasValue )
				{
					float x = GetAttributeHelper<float>( "X", 0 );
					float y = GetAttributeHelper<float>( "Y", 0 );
					// Zero on both axes counts as unset, so a point stored exactly at the origin
					// is looked up again in the Points collection.
					if( x != 0 || y != 0 )
					{
						mvarPoint = new System.Drawing.PointF( x, y );
						return mvarPoint.Value;
					}
					else
					{
						if( SysAD.Document.Points.SelectSingleNode( $"Point[@ID=\"{ID}\"]" ) is PointSIMA p )
						{
							SetAttributeHelper( "X", p.X );
							SetAttributeHelper( "Y", p.Y );
							// The cache takes FX and FY, while the attributes receive X and Y from
							// the same point.
							mvarPoint = new System.Drawing.PointF( p.FX, p.FY );
							return mvarPoint.Value;
						}
                        else
                        {
							// With no stored or matching point, the origin is returned and nothing
							// is cached.
							return new System.Drawing.PointF( 0, 0 );
                        }
					}
				}
				else
				{
					return mvarPoint.Value;
				}
			}
		}
		public override void SetTreeNode( System.Windows.Forms.TreeNode nodeBody )
		{
			TNode = nodeBody;
			TNode.Tag = this;
		}

		public StructurePoint( XmlDocument doc, params string[] param ) : base( "StructurePoint", doc )
		{
			// Parameters are read by position: index 1 is ID, 2 is StructurePointName and 3 is No,
			// and index 0 is not used. A non-empty array therefore needs at least four entries.
			// Values that do not parse as long, and blank names, are not stored.
			if( param.Length > 0 )
			{
				if( long.TryParse( param[3], out long No ) )
					SetAttributeHelperNotNotify( "No", No );
				if( long.TryParse( param[1], out long ID ) )
					SetAttributeHelperNotNotify( "ID", ID );
				if( param[2].Trim().Length > 0 )
					SetAttributeHelperNotNotify( "StructurePointName", param[2].Trim() );
			}
		}
		public override object GetKey()
		{
			return ID;
		}
		/// <summary>
		/// 規程集に記載されている骨格点の順
		/// </summary>
		public long No
		{
			get { return this.GetAttributeHelper<long>( "No" ); }
			set { SetAttributeHelper( "No", value ); }
		}
		/// <summary>
		/// 規程集に記載されている骨格点のID
		/// </summary>
		public long ID
		{
			get { return this.GetAttributeHelper<long>( "ID" ); }
			set { SetAttributeHelper( "ID", value ); }
		}
		public string StructurePointName
		{
			get { return this.GetAttributeHelper<string>( "StructurePointName" ); }
			set { SetAttributeHelper( "StructurePointName", value ); }
		}
		string ITargetObject.TargetName
		{
			get { return this.GetAttributeHelper<string>( "StructurePointName" ); }
		}
		/// <summary>
		/// 確認の状況
		/// </summary>
		public string 確認の状況
		{
			get { return this.GetAttributeHelper<string>( "確認の状況", "" ); }
			set { SetAttributeHelper( "確認の状況", value ); }
		}
		protected PointBase mvarBasePoint;
		public PointBase BasePoint
		{
			get
			{
				// Looked up by ID on first read and cached. A null result is not cached, so the
				// lookup runs again on the next read.
				if( mvarBasePoint == null )
				{
					mvarBasePoint = SysAD.Document.Points.GetPointSIMA( ID );
				}
				return mvarBasePoint;
			}
		}
	}


}
