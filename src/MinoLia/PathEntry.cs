/*
 * Holds a namespace and a path, read either from an XML node's attributes or from a data row's
 * columns of the same names.
 */
using System.Data;
using System.Xml;

namespace MinoLia
{
    /// <summary>
    /// 名前空間とパス（Uri）の戸籍
    /// </summary>
    public class PathEntry
    {
        public string NameSpace { get; }
        public string Uri { get; }

        /// <summary>
        /// パラメータの要素（NameSpace、Uri属性）から読む
        /// </summary>
        public PathEntry(XmlNode pNd)
        {
            // Both the NameSpace and Uri attributes must be present on the node.
            NameSpace = pNd.Attributes["NameSpace"].Value;
            Uri = pNd.Attributes["Uri"].Value;
        }

        /// <summary>
        /// サーバから受け取った行（NameSpace、Uri列）から読む
        /// </summary>
        public PathEntry(DataRow row)
        {
            NameSpace = (string)row["NameSpace"];
            Uri = (string)row["Uri"];
        }
    }
}
