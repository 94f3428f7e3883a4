/*
 * Holds the witness photo assignment; its key is an empty string and its UsedType is 立会.
 * SetPhotograph handles only the 立会 mode and refuses any photo that the document reports as
 * already used, showing a message.
 */
using System.Xml;

using MinoLia.XmlExtension;

namespace SiteSurveyReportMaker.ReportDocument
{
	public class WitnessPhoto : HasPictureBase
	{
		public WitnessPhoto( XmlDocument doc ) : base( "WitnessPhoto", doc )
		{
		}
		public override string UsedType
		{
			get => "立会";
		}
		public override object GetKey()
		{
			return "";
		}
		public override bool SetPhotograph( string Mode, Photo photo )
		{
			if( SysAD.Document.UsedPhotoID( photo.ID ) )
			{
				MinoLia.MsgBox.Show( "この写真は別の個所で使用されています。解除してください" );
				return false;
			}
			switch( Mode )
			{
				case "立会":
					var tID = SetPhotoSub( 立会ID, "", ref photo );
					// On success, stores the new ID and the photo's shooting date and marks the
					// photo as used.
					if( tID == null ) return false;
					立会ID = tID;
					立会撮影日 = photo.撮影日.ToString();
					photo.IsUsed = true;
					return 立会ID != null;
			}
			return false;
		}
	}
}
