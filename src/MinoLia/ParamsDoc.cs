/*
 * XML parameter document loaded from a file when it is constructed. Values are read from child
 * elements of the root. The presence of a サーバーIP element decides the connector mode, which
 * CreateAdapter uses to choose a network or a local adapter. Database entries are children of the
 * root's データベース element and are found or added by their NameSpace attribute.
 */
using System;
using System.Xml;
using MinoLia.Foundation;

namespace MinoLia
{
    /// <summary>
    /// 接続パラメータのXmlドキュメント（CSConfig.xml など）
    /// </summary>
    public class ParamsDoc : XmlDocument
    {
        public ParamsDoc(string fileName)
        {
            Load(fileName);
        }

        /// <summary>
        /// パラメータ（ルート直下の要素の値）を指定した型で返す
        /// </summary>
        public object this[string key, Type type]
        {
            // Reads the InnerText of the root's child element named key and converts it with
            // Convert.ChangeType; for example, "8080" with typeof(int) gives 8080.
            get { return Convert.ChangeType(DocumentElement[key].InnerText, type); }
        }

        /// <summary>
        /// サーバーIPがあればサーバアクセス、なければスタンドアロン
        /// </summary>
        public ConnectorMode Mode
        {
            // Only presence counts, so an empty サーバーIP element still means server access.
            get { return DocumentElement["サーバーIP"] != null ? ConnectorMode.ServerAccess : ConnectorMode.StandAlone; }
        }

        /// <summary>
        /// モードに合ったストレージアダプターを作る
        /// </summary>
        public CStrageAdapter CreateAdapter()
        {
            if (Mode == ConnectorMode.ServerAccess) return new NetworkIO.NetAdapter(this);
            return new LocalIO.LocalAdapter(this);
        }

        /// <summary>
        /// データベースの要素（NameSpace、Uri、DBEngine属性）を返す
        /// </summary>
        public XmlNode DBEntry(string nameSpace)
        {
            // Any element name under データベース matches; the result is null when no entry has that
            // NameSpace.
            return DocumentElement.SelectSingleNode($"データベース/*[@NameSpace='{nameSpace}']");
        }

        /// <summary>
        /// データベースの要素を追加する
        /// </summary>
        public void AddDBEntry(string nameSpace, string fileName, string DBEngine)
        {
            XmlElement pEl = CreateElement("DB");
            pEl.SetAttribute("NameSpace", nameSpace);
            pEl.SetAttribute("Uri", fileName);
            pEl.SetAttribute("DBEngine", DBEngine);
            // The データベース element must already exist under the root.
            DocumentElement["データベース"].AppendChild(pEl);
        }
    }
}
