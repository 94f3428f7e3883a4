namespace MinoLia.Windows
{
	/// <summary>
	/// 画面分割コンテナ（スプリッタ上の移動ボタン付き）
	/// </summary>
	public class SplitContainerEX : SplitContainerBase
	{
	}
}
