/*
 * Base for displayable target objects. It raises PropertyChanged for named properties, requires a
 * display Name, and gives DoCommand and SetProperty do-nothing defaults that subclasses override.
 */
namespace SiteSurveyReportMaker.TargetObject
{
	public abstract class CTargetObject : System.ComponentModel.INotifyPropertyChanged
	{
		public void OnPropertyChanged( string PropertyName )
		{
			try
			{
				// Exceptions thrown while raising the event are swallowed, so they never reach the
				// caller.
				PropertyChanged?.Invoke( this, new System.ComponentModel.PropertyChangedEventArgs( PropertyName ) );
			}
			catch { }
		}
		/// <summary>
		/// プロパティーが変更されたことを通知するイベント
		/// </summary>
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// 表示名
		/// </summary>
		public abstract string Name
		{
			get;
			set;
		}
		/// <summary>
		/// 特殊キーワードを処理する
		/// </summary>
		/// <param name="command"></param>
		/// <param name="param"></param>
		public virtual object DoCommand( string command, params object[] param )
		{
			return null;
		}
		public virtual void SetProperty( string Name, object value )
		{
		}
	}
}
