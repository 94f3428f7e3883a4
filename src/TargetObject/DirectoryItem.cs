/*
 * A list view item for a directory: Name holds the full path, which serves as the item key, and
 * Text shows only the directory name.
 */
using System.Windows.Forms;

namespace SiteSurveyReportMaker.TargetObject
{
	/// <summary>
	/// ファイルシステムのディレクトリを表すリストビュー項目。
	/// </summary>
	public class DirectoryItem : ListViewItem
	{

		#region コンストラクタ
		public DirectoryItem( System.IO.DirectoryInfo dInfo)
		{
			#region ディレクトリ
			Name = dInfo.FullName;
			Text = dInfo.Name;
			#endregion
		}

		#endregion

	}
}
