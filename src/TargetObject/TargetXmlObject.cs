/*
 * Base for wrappers around an ItemBase XML element. It passes on the element's PropertyChanged
 * events as its own and provides attribute, XPath and date helpers. CreateXmlNode walks a relative
 * XPath one step at a time from the wrapped element. At each step it reuses the first existing
 * match or creates a missing element, and it turns an [@name=value] step into an attribute.
 */
using System;
using System.Xml;
using MinoLia;
using MinoLia.XmlExtension;

using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker.TargetObject
{
	/// <summary>
	/// XMLドキュメントで表現する試験体オブジェクト
	/// </summary>
	public abstract class TargetXmlObject : CTargetObject
	{
		/// <summary>
		/// 対象XMLノード
		/// </summary>
		protected ItemBase _body;
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="body"></param>
		protected TargetXmlObject( ItemBase body )
		{
			_body = body;
			// A null body is accepted and simply gets no subscription, but members that read
			// Element or _body still need one.
			if( _body != null )
				_body.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler( BodyPropertyChanged );
		}
		protected void BodyPropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
		{
			OnPropertyChanged( e.PropertyName );
		}
		public XmlElementEX Element
		{
			get => _body;
		}
		public string GetAttribute( string Name )
		{
			// A missing attribute reads as an empty string, not null.
			if( Element.Attributes != null && Element.Attributes[Name] != null )
				return Element.Attributes[Name].Value;
			return "";
		}
		public XmlElement SelectSingleNode( string xPath )
		{
			XmlNodeList nodes = Element.SelectNodes( xPath );
			// Returns the first match, cast to XmlElement, or null when nothing matches.
			if( nodes.Count > 0 )
				return (XmlElement)nodes[0];
			return null;
		}
		public string GetWarekiDateTime( string AttributeName )
		{
			DateTime dateTime;
			// A missing attribute, or one that does not parse as a date, gives an empty string.
			if( DateTime.TryParse( _body.GetAttributeHelper<string>( AttributeName, "" ), out dateTime ) )
				return dateTime.GetWarekiDateTime();
			return "";
		}
		public void SetDateTimeValue( string AttributeName, object value )
		{
			DateTime dateTime;
			// Stored through ToLongDateString, which uses the current culture's format. Values
			// that do not parse leave the attribute unchanged, and a null value throws on
			// ToString.
			if( DateTime.TryParse( value.ToString(), out dateTime ) )
			{
				_body.SetAttributeHelper( AttributeName, dateTime.ToLongDateString() );
			}
		}

		/// <summary>
		/// XPathそ見てノードを生成する。途中に階層があれば生成する。
		/// </summary>
		/// <param name="xPath"></param>
		/// <param name="parent"></param>
		/// <returns></returns>
		public ItemBase CreateXmlNode( string xPath, ItemBase parent = null )
		{
			// Absolute paths are not handled and end in the final return of null.
			if( xPath.StartsWith( "/" ) )
			{
				// 未実装
			}
			else
			{
				if( parent != null )
				{
					// 二つ目の階層が来た
					if( xPath.IndexOf( "/" ) > -1 )
					{
						string prePart = xPath.Substring( 0, xPath.IndexOf( "/" ) );
						xPath = xPath.Substring( xPath.IndexOf( "/" ) + 1 );
						XmlNodeList nodes = parent.SelectNodes( prePart );
						if( nodes.Count == 0 )
						{
							XmlElement ec = parent.OwnerDocument.CreateElement( prePart );
							parent.AppendChild( ec );
							// When the path ends in a slash and the element had to be created, the
							// new element is returned directly.
							if( xPath.Length == 0 )
								return (ItemBase)ec;
							return CreateXmlNode( xPath, (ItemBase)ec );
						}
						return CreateXmlNode( xPath, (ItemBase)nodes[0] );
					}
					// 属性が出てきた→呼ばれ方がおかしいのでは？
					else if( xPath.IndexOf( "[@" ) > 0 )
					{
						string prePart = xPath.Substring( 0, xPath.IndexOf( "[@" ) );
						xPath = xPath.Substring( xPath.IndexOf( "[@" ) );
						XmlNodeList nodes = parent.SelectNodes( prePart );
						if( nodes.Count == 0 )
						{
							XmlElement ec = parent.OwnerDocument.CreateElement( prePart );
							parent.AppendChild( ec );
							if( xPath.Length == 0 )
								return (ItemBase)ec;
							return CreateXmlNode( xPath, (ItemBase)ec );
						}
					}
					else if( xPath.StartsWith( "[@" ) )
					{
						// Parses [@name=value]. For [@ID="3"], the name is ID and the value is 3,
						// after removing the closing bracket and one pair of double quotes; single
						// quotes are kept.
						string name = xPath.Substring( 2 );
						name = name.Substring( 0, name.IndexOf( "=" ) );
						string value = xPath.Substring( xPath.IndexOf( "=" ) + 1 );
						if( value.EndsWith( "]" ) ) value = value.Substring( 0, value.Length - 1 );
						if( value.EndsWith( "\"" ) ) value = value.Substring( 0, value.Length - 1 );
						if( value.StartsWith( "\"" ) ) value = value.Substring( 1 );
						parent.SetAttribute( name, value );
						return parent;
					}
					else
					{
						// For a plain final step, returns the first child it selects, or else a
						// newly appended element with that name.
						XmlNodeList nodes = parent.SelectNodes( xPath );
						if( nodes.Count == 0 )
						{
							XmlElement ec = parent.OwnerDocument.CreateElement( xPath );
							parent.AppendChild( ec );
							return (ItemBase)ec;
						}
						return (ItemBase)nodes[0];
					}
				}
				else
				{
					// With no parent given, the walk starts at the wrapped element.
					return CreateXmlNode( xPath, _body );
				}
			}
			return null;
		}
	}
}
