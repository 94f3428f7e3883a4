/*
 * Holds table and column definitions read from an XML file. The CreateElement override makes the
 * document build its "DataTableDesign" and "ColumnDesign" elements as those typed classes, which
 * lets GetTableDesign cast a matching node directly.
 */
using System.Windows.Forms;
using System.Xml;

using MinoLia;


namespace SiteSurveyReportMaker.SystemAdmin
{
    /// <summary>
    /// テーブル定義コレクション
    /// </summary>
    public class DataDesigns : XmlDocument
    {
        /// <summary>
        /// Nameプロパティにある値を検索し、一致した場合はDataTableDesignオブジェクトを返しす
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public DataTableDesign GetTableDesign(string Name)
        {
            XmlNodeList nodes = this.SelectNodes("//DataTableDesign[@Name='" + Name + "']");
            // A result comes back only when exactly one DataTableDesign carries that Name; zero or
            // several matches give null.
            if (nodes.Count == 1){ return (DataTableDesign)nodes[0]; }
            return null;
        }
       
        /// <summary>
        /// DataDesignsシステム設定のXMLでカスタムで必要となるエレメント
        /// </summary>
        /// <param name="prefix"></param>
        /// <param name="localName"></param>
        /// <param name="namespaceURI"></param>
        /// <returns></returns>
        public override XmlElement CreateElement(string prefix, string localName, string namespaceURI)
        {
            switch (localName)
            {
                // XmlDocument.Load builds elements through CreateElement, so this override is what
                // gives loaded nodes these types.
                case "DataTableDesign": return new DataTableDesign(this);
                case "ColumnDesign": return new ColumnDesign(this);
            }
            return base.CreateElement(prefix, localName, namespaceURI);
        }
    }
}
