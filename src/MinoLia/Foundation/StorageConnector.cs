namespace MinoLia.Foundation
{
    /// <summary>
    /// ストレージ接続の基底クラス
    /// </summary>
    public abstract class StorageConnector
    {
        /// <summary>
        /// Derived connectors set this flag and Mode; other code can only read Mode.
        /// </summary>
        protected bool mvarSuccess;

        /// <summary>
        /// 接続モード
        /// </summary>
        public ConnectorMode Mode { get; protected set; }
    }
}
