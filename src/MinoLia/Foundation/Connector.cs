/*
 * NoSelect at -1 lies below the three modes numbered from zero.
 */
namespace MinoLia.Foundation
{
    public enum ConnectorMode
    {
        NoSelect = -1,
        DVDMedia = 0, //リードオンリー 配布ディスクそのもの
        StandAlone = 1, //保管ディスクからの読み込み
        ServerAccess = 2 //サーバ上のディスクへのアクセス
    }
}
