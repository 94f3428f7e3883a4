/*
 * Wraps a PointSIMA element for display and editing, exposing its ID, name, coordinates and
 * boundary marker fields and passing on the element's change notifications. A static
 * PointCollection caches wrappers by ID and creates them on demand from the document's points.
 * Photo links are stored as the 遠景ID and 近景ID attributes. The matching images are loaded from the
 * photo data's print path on first access and then cached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Drawing;

using MinoLia.XmlExtension;
using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker.TargetObject
{
	/// <summary>
	/// ポイントを操作するオブジェクト
	/// </summary>
	public class CPoint: TargetXmlObject
	{
		/// <summary>
		/// 写真状態を定義する列挙型
		/// </summary>
		public enum enum写真状態
		{
			/// <summary>
			/// Set by 写真状態 from which of 遠景ID and 近景ID have a value.
			/// </summary>
			無し = 0,
			遠景あり,
			近景あり,
			全てあり,
		}

		/// <summary>
		/// コレクションクラス
		/// </summary>
		public class PointCollection : Dictionary<long, CPoint>
		{
			public CPoint GetPointByID( long id )
			{
				// A cached wrapper is returned as is. Otherwise the document's points are scanned
				// in order, and the first PointSIMA with this ID is wrapped, cached and returned.
				// An ID with no matching point returns null and is not cached.
				if( ContainsKey( id ) )
				{
					return this[id];
				}
				foreach( XmlNode n in SysAD.Document.Points )
				{
					if( n is PointSIMA p )
					{
						if( p.ID == id )
						{
							CPoint point = new CPoint( p );
							Add( id, point );
							return point;
						}
					}
				}
				return null;
			}
		}
		public static PointCollection Collection
		{
			get
			{
				// A shared static cache, created on first access.
				if( _Collection == null ) _Collection = new PointCollection();
				return _Collection;
			}
		}
		protected static PointCollection _Collection;

		/// <summary>
		/// PointSIMAオブジェクトを指定して作成する。測量用のコンストラクタ。
		/// </summary>
		/// <param name="Body"></param>
		public CPoint( PointSIMA Body ) : base( Body )
		{
			// _point is the same element as _body, kept with its PointSIMA type for BaseName,
			// coordinates and photo fields.
			_point = Body;
		}
		/// <summary>
		/// 規程集に登録されたID
		/// </summary>
		public long ID
		{
			get { return _body.GetAttributeHelper<long>( "ID" ); ; }
		}
		/// <summary>
		/// 基準点・骨格点の点名
		/// </summary>
		public string 点名
		{
			get { return _point.BaseName; }
		}
		/// <summary>
		/// X座標
		/// </summary>
		public decimal X
		{
			get { return _point.X; }
		}
		/// <summary>
		/// Y座標
		/// </summary>
		public decimal Y
		{
			get { return _point.Y; }
		}
		/// <summary>
		/// 境界標の選択肢で使う列挙型
		/// </summary>
		public 境界標 境界標
		{
			get
			{
				if( _body.Attributes["境界標"] != null )
				{
					string s = _body.Attributes["境界標"].Value;
					// The stored name is parsed case-insensitively, and a name that matches no 境界標
					// member throws. A missing attribute reads as その他.
					return (境界標)Enum.Parse( typeof( 境界標 ), s, true );
				}
				return 境界標.その他;
			}
			set
			{
				_body.SetAttributeHelper( "境界標", Enum.GetName( typeof( 境界標 ), value ) );
			}
		}
		/// <summary>
		/// 境界標の状態の選択肢で使う列挙型
		/// </summary>
		public 境界標状態 境界標の状態
		{
			get
			{
				if( _body.Attributes["境界標の状態"] != null )
				{
					string s = _body.Attributes["境界標の状態"].Value;
					return (境界標状態)Enum.Parse( typeof( 境界標状態 ), s, true );
				}
				return 境界標状態.既存;
			}
			set
			{
				// Writes only on a change, compared with the current parsed value, which reads as
				// 既存 when the attribute is missing. So setting 既存 while the attribute is missing
				// stores nothing.
				if( 境界標の状態 != value )
					_body.SetAttributeHelper( "境界標の状態", Enum.GetName( typeof( 境界標状態 ), value ) );
			}
		}
		public override void SetProperty( string Name, object value )
		{
			switch( Name )
			{
				// 境界標の状態
				case "境界標の状態":
					// Unlike the typed setters, this stores the value as given, with no enum
					// conversion and no change check.
					_body.SetAttributeHelper( "境界標の状態", value );
					break;
				case "境界標":
					_body.SetAttributeHelper( "境界標", value );
					break;
			}
		}
		[Browsable( false )]
		public string PhotoID
		{
			get { return null; }
		}
		[Browsable( false )]
		public Guid? 遠景ID
		{
			get { return _body.GetAttributeHelper<Guid?>( "遠景ID" ); }
			set
			{
				// A null ID is written as an empty attribute rather than removing the attribute.
				if( value.HasValue )
					_body.SetAttribute( "遠景ID", value.Value.ToString() );
				else
					_body.SetAttribute( "遠景ID", "" );
			}
		}
		[Browsable( false )]
		public Guid? 近景ID
		{
			get { return _body.GetAttributeHelper<Guid?>( "近景ID" ); }
			set
			{
				if( value.HasValue )
					_body.SetAttribute( "近景ID", value.Value.ToString() );
				else
					_body.SetAttribute( "近景ID", "" );
			}
		}
		[Browsable( false )]
		public enum写真状態 写真状態
		{
			get
			{
				// For example, with only 近景ID set this is 近景あり, and with both set it is 全てあり.
				if( 遠景ID.HasValue && 近景ID.HasValue ) return enum写真状態.全てあり;
				else if( 遠景ID.HasValue ) return enum写真状態.遠景あり;
				else if( 近景ID.HasValue ) return enum写真状態.近景あり;
				else return enum写真状態.無し;
			}
		}
		[Browsable( false )]
		public float 写真方向
		{
			get => _point.写真方向;
			set => _point.写真方向 = value;
		}
		[Browsable( false )]
		public string 遠景Path
		{
			get
			{
				// Requires 遠景ID to have a value; reading Value of an empty Guid? throws
				// InvalidOperationException.
				return SysAD.PhotoData.GetPhoto( 遠景ID.Value ).PrintPath;
			}
		}
		private Image _遠景;
		public Image 遠景
		{
			get
			{
				// The image is loaded from the print path only once and then cached. Without an
				// ID, the shared placeholder image is returned instead.
				if( _遠景 == null && 遠景ID.HasValue )
				{
					string loc = SysAD.PhotoData.GetPhoto( 遠景ID.Value ).PrintPath;
					_遠景 = Image.FromFile( loc ); // Photo
				}
				else if( !遠景ID.HasValue )
					return SysAD.NoSelectImage;
				return _遠景;
			}
		}
		public string 遠景撮影日
		{
			// The getter formats a parseable stored date with GetWarekiDateTime. The setter stores
			// a long date string and ignores values that do not parse as a date.
			get { return _body.GetWarekiDateTime( "遠景撮影日" ); }
			set { _body.SetDateTimeValue( "遠景撮影日", value ); }
		}
		public string 遠景備考
		{
			get => _point.遠景備考;
			set => _point.遠景備考 = value;
		}
		private Image _近景;
		public Image 近景
		{
			get
			{
				// Follows the same load-once and placeholder rules as 遠景.
				if( _近景 == null && 近景ID.HasValue )
				{
					string loc = SysAD.PhotoData.GetPhoto( 近景ID.Value ).PrintPath;
					_近景 = Image.FromFile( loc ); // Photo
				}
				else if( !近景ID.HasValue )
					return SysAD.NoSelectImage;
				return _近景;
			}
		}
		public string 近景撮影日
		{
			get { return _body.GetWarekiDateTime( "近景撮影日" ); }
			set { _body.SetDateTimeValue( "近景撮影日", value ); }
		}
		public string 近景備考
		{
			get => _point.近景備考;
			set => _point.近景備考 = value;
		}
		public override object DoCommand( string command, params object[] param )
		{
			switch( command )
			{
			}
			// No commands are handled here; every command goes to the base implementation.
			return base.DoCommand( command, param );
		}
		[Browsable( false )]
		public override string Name
		{
			// The display name is the point's BaseName, and assignments are ignored.
			get => 点名;
			set { }
		}
		protected PointSIMA _point;
	}
}
