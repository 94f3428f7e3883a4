/*
 * Holds control point elements and mirrors them into a DataTable for a list view that is built on
 * first use. The table is then kept in step with the XML through its events. Building copies Name,
 * Kind and Material from each child ControlPoint into a row and stores the element itself in a
 * fourth column. After that, a new row gets a fresh element and a unique default name, and edits
 * to the three text columns become attributes. A committed row whose element is not yet a child is
 * appended.
 */
using System;
using System.Xml;
using System.Data;

namespace SiteSurveyReportMaker.ReportDocument
{
	/// <summary>
	/// 標定点（基準点）のコレクション
	/// </summary>
	public class ControlPoints:ItemCollectionBase
	{
        public ControlPoints( XmlDocument doc ) : base( "ControlPoints", doc )
		{
		}

		/// <summary>
		/// Holds the last row passed to MvarTable_TableNewRow.
		/// </summary>
		private DataRow _newRow;
		/// <summary>
		/// 標定点をリストビューに表示するためのテーブル
		/// </summary>
		public DataTable Table
		{
			get
			{
				try
				{
					// Built only on first access; every later call returns the cached table.
					if( mvarTable == null )
					{
						mvarTable = new DataTable();
						mvarTable.Columns.Add( "Name", typeof( String ) );
						mvarTable.Columns.Add( "Kind", typeof( String ) );
						mvarTable.Columns.Add( "Material", typeof( String ) );
						mvarTable.Columns.Add( "ControlPoint", typeof( ControlPoint ) );
						// Name is the primary key, which lets Rows.Find detect duplicate names
						// here and when naming new rows.
						mvarTable.PrimaryKey = new DataColumn[] { mvarTable.Columns["Name"] };
						foreach( XmlNode node in ChildNodes )
						{
							if( node is ControlPoint cp )
							{
								// Elements with a blank name are skipped, and of several with the
								// same name only the first in document order gets a row.
								string name = cp.GetAttributeHelper<string>( "Name" ).Trim();
								if( name.Length > 0 )
								{
									if( mvarTable.Rows.Find( name ) != null )
									{
										continue;
									}
									DataRow dataItem = mvarTable.NewRow();
									dataItem["Name"] = cp.GetAttributeHelper<string>( "Name" );
									dataItem["Kind"] = cp.GetAttributeHelper<string>( "Kind" );
									dataItem["Material"] = cp.GetAttributeHelper<string>( "Material" );
									dataItem["ControlPoint"] = cp;
									mvarTable.Rows.Add( dataItem );
								}
							}
						}
						// The handlers are attached only after the fill and AcceptChanges, so
						// loading the rows does not trigger them.
						mvarTable.AcceptChanges();
						mvarTable.ColumnChanged += new DataColumnChangeEventHandler( MvarTable_ColumnChanged );
						mvarTable.RowChanged += new DataRowChangeEventHandler( MvarTable_RowChanged );
						mvarTable.RowDeleted += new DataRowChangeEventHandler( MvarTable_RowDeleted );
						mvarTable.TableCleared += new DataTableClearEventHandler( MvarTable_TableCleared );
						mvarTable.TableNewRow += new DataTableNewRowEventHandler( MvarTable_TableNewRow );
					}
					return mvarTable;
				}catch( Exception e )
                {
					// Any failure while building is reported and null is returned, so callers must
					// handle a null table.
					MinoLia.MsgBox.DebugShow( e );
					return null;
                }
			}
		}
		/// <summary>
		/// Nameを指定して、ControlPointを取得する
		/// </summary>
		/// <param name="Name"></param>
		/// <returns></returns>
		public ControlPoint GetControlPoint( string Name )
		{
			// The name is embedded through XPathLiteral so that quotes in it cannot break the
			// expression. The first match in document order is returned, and no match yields null.
			XmlNodeList nodes = SelectNodes( "ControlPoint[@Name=" + XPathLiteral( Name ) + "]" );
			if( nodes.Count > 0 )
			{
				if( nodes[0] is ControlPoint p )
				{
					return p;
				}
			}
			return null;
		}
		/// <summary>
		/// 文字列をXPathの文字列リテラルに変換する
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		internal static string XPathLiteral( string value )
		{
			// A null value becomes the empty literal. Text without apostrophes is wrapped in
			// apostrophes, and text with apostrophes but no double quotes is wrapped in double
			// quotes. Text with both is split at each apostrophe into concat pieces, so a'b"c
			// becomes concat('a',"'",'b"c').
			if( value == null ) return "''";
			if( !value.Contains( "'" ) ) return "'" + value + "'";
			if( !value.Contains( "\"" ) ) return "\"" + value + "\"";
			return "concat('" + value.Replace( "'", "',\"'\",'" ) + "')";
		}
		/// <summary>
		/// テーブルに対し、新しい行が挿入される
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MvarTable_TableNewRow( object sender, DataTableNewRowEventArgs e )
		{
			// Each new row gets its own element that is not yet attached; it joins the document
			// only when the row is committed, through MvarTable_RowChanged.
			_newRow = e.Row;
			ControlPoint newCP = new ControlPoint( OwnerDocument );
			_newRow["ControlPoint"] = newCP;
			// Tries 新しい基準点, then 新しい基準点(1), (2) and so on until Rows.Find finds no row with that
			// name. For example, if the first two names are taken, the row is named 新しい基準点(2).
			int No = 0;
			string s = "新しい基準点";
			while( true )
			{
				if( mvarTable.Rows.Find( s + ( ( No == 0 ) ? "" : $"({No})" ) ) == null )
				{
					break;
				}
				No++;
			}
			_newRow["Name"] = s + ( ( No == 0 ) ? "" : $"({No})" );
		}

		private void MvarTable_TableCleared( object sender, DataTableClearEventArgs e )
		{
		}

		private void MvarTable_RowDeleted( object sender, DataRowChangeEventArgs e )
		{
		}

		private void MvarTable_RowChanged( object sender, DataRowChangeEventArgs e )
		{
			// The row's element is appended only when no child ControlPoint already has the row's
			// Name. An edited row's own element matches its name, so it is not appended a second
			// time.
			if( e.Row["ControlPoint"] is ControlPoint cp )
			{
				string s = e.Row["Name"] as string;
				foreach( XmlNode n in ChildNodes )
				{
					if( n is ControlPoint p && p.GetAttributeHelper<string>( "Name" ) == s )
					{
						return;
					}
				}
				AppendChild( cp );
			}
		}

		private void MvarTable_ColumnChanged( object sender, DataColumnChangeEventArgs e )
		{
			// Only Name, Kind and Material are copied to the element's attributes; changes to any
			// other column are ignored.
			if( e.Row["ControlPoint"] is ControlPoint cp )
			{
				switch( e.Column.ColumnName )
				{
					case "Name":
					case "Kind":
					case "Material":
						cp.SetAttributeHelper( e.Column.ColumnName, e.Row[e.Column.ColumnName] );
						break;
				}
			}
		}

		/// <summary>
		/// The collection is keyed by its own Name attribute, which defaults to an empty string.
		/// </summary>
		public override object GetKey()
		{
			return GetAttributeHelper<string>( "Name", "" );
		}
	}
}
