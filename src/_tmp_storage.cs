// 一時宣言（storage 担当が本物を書いたら該当行を消す）
namespace MinoLia.Foundation.Network { public class NetStream {} }
namespace MinoLia.Foundation.LocalOLEDB { public class LocalDBConnector {} }
namespace MinoLia.Foundation.TargetSystem { public class CTargetObject {} }
namespace MinoLia.Foundation { public class StorageConnector {} }
namespace MinoLia { public class ParamsDoc {} public class PathEntry {} }
