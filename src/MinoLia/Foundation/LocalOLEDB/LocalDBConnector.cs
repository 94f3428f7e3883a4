/*
 * Abstract storage adapter that only forwards its parameter document to the CStrageAdapter
 * constructor.
 */
namespace MinoLia.Foundation.LocalOLEDB
{
    /// <summary>
    /// ローカルOLEDB接続の基底クラス
    /// </summary>
    public abstract class LocalDBConnector : CStrageAdapter
    {
        public LocalDBConnector(ParamsDoc pDoc) : base(pDoc) { }
    }
}
