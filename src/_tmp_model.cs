// 一時宣言（model 担当が本物を書いたら該当行を消す）
namespace MinoLia.XmlExtension { public partial class XmlDocumentEX : System.Xml.XmlDocument { public virtual void OnPropertyChanged(string n){} } }
