/*
 * Wraps a control point element whose key and BaseName both come from the Name attribute,
 * defaulting to an empty string, and whose UsedType is always 基準点.
 */
using System.Xml;
using MinoLia.XmlExtension;

namespace SiteSurveyReportMaker.ReportDocument
{
	public class ControlPoint:PointBase
	{
        public ControlPoint( XmlDocument doc ) : base( "ControlPoint", doc )
		{
		}
		public override object GetKey()
        {
            return GetAttributeHelper<string>( "Name", "" );
        }
        public override string BaseName
        {
            get { return GetAttributeHelper<string>( "Name", "" ); }
            set { SetAttributeHelper( "Name", value ); }
        }
		/// <summary>
		/// 写真方向
		/// </summary>
		public override float 写真方向
		{
			get { return base.写真方向; }
			set
			{
				base.写真方向 = value;
				// This runs after the base setter, so 遠景備考 follows each new direction. Renaming
				// the point does not refresh this text; it is rebuilt only when the direction is
				// set again.
				遠景備考 = BaseName + "(" + ConvDirection( value ) + ")";
			}
		}
		/// <summary>
		/// 使われる写真撮影のタイプ
		/// </summary>
		public override string UsedType
		{
			get => "基準点";
		}

	}
}
