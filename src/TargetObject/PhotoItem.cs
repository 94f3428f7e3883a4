/*
 * A list view item for one photo, keyed by the photo's original path. It is placed in the file
 * selector's 設定有り or 設定無し group according to IsUsed, and used photos get a ★ prefix. It subscribes
 * to the photo's PropertyChanged and refreshes its key, text and group when IsUsed, UsedType or
 * Uri change. A subitem shows the file's creation date and time.
 */
using SiteSurveyReportMaker.ReportDocument;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SiteSurveyReportMaker.TargetObject
{
	public class PhotoItem : ListViewItem
	{
		private Photo _photo;
		public PhotoItem( Photo Photo, System.IO.FileInfo fInfo, System.Windows.Forms.ListView listView )
		{
			_photo = Photo;
			_photo.PropertyChanged += new PropertyChangedEventHandler(_photo_PropertyChanged);
			Name = _photo.OriginalPath;
			if( _photo.IsUsed )
			{
				Text = "★" + _photo.FileName;

				Group = SysAD.Info.FileSelecter.Groups["設定有り"];
			}
			else
			{
				Text = _photo.FileName;
				Group = SysAD.Info.FileSelecter.Groups["設定無し"];
			}
			ListViewSubItem lvsi = new System.Windows.Forms.ListViewItem.ListViewSubItem();
			// Uses the current culture's short date and time formats.
			lvsi.Text = $"{fInfo.CreationTime.ToShortDateString()} {fInfo.CreationTime.ToShortTimeString()}";
			SubItems.Add( lvsi );
		}
		public Photo Photo
		{
			get => _photo;
		}
		private void _photo_PropertyChanged( object sender, PropertyChangedEventArgs e)
		{
			switch( e.PropertyName )
			{
				case "IsUsed":
				case "UsedType":
				Name = _photo.OriginalPath;
				if( _photo.IsUsed )
				{
					Text = "★" + _photo.FileName;

					Group = SysAD.Info.FileSelecter.Groups["設定有り"];
				}
				else
				{
					Text = _photo.FileName;
					Group = SysAD.Info.FileSelecter.Groups["設定無し"];
				}
				break;
				case "Uri":
				Name = _photo.OriginalPath;
				if( _photo.IsUsed )
				{
					Text = "★" + _photo.FileName;

					Group = SysAD.Info.FileSelecter.Groups["設定有り"];
				}
				else
				{
					Text = _photo.FileName;
					Group = SysAD.Info.FileSelecter.Groups["設定無し"];
				}
				break;
			}
		}

		public bool IsUsed
		{
			get => _photo.IsUsed;
			// Reflects the photo's IsUsed; assigning here has no effect.
			set { }
		}
	}
}
