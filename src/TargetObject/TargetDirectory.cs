/*
 * Stores a directory path for derived classes, taken either as a string or from
 * DirectoryInfo.FullName.
 */
using System.Windows.Forms;

namespace SiteSurveyReportMaker.TargetObject
{
	public class TargetDirectory
	{
		public TargetDirectory( string path )
		{
			_directoryPath = path;
		}
		public TargetDirectory( System.IO.DirectoryInfo info )
		{
			_directoryPath = info.FullName;
		}
		protected string _directoryPath;
	}
}
