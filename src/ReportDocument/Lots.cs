/*
 * The Lots collection node holds Lot children. It finds them by numeric ID or by XPath, lists them
 * in a tree, and carries four string attributes: 求積地接頭, 求積地接尾, 残地接頭 and 残地接尾.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace SiteSurveyReportMaker.ReportDocument
{
    public class Lots : ItemCollectionBase
    {
        public Lots(XmlDocument doc)
            : base("Lots", doc)
        {
        }

        /// <summary>
        /// Makes an empty Lots in the same document that copies only the four string attributes;
        /// missing ones become "". No Lot children are copied.
        /// </summary>
        public Lots(Lots before )
            : base("Lots", before.OwnerDocument )
        {
            string[] master = new string[] { "求積地接頭", "求積地接尾", "残地接頭", "残地接尾" };
            foreach (var att in master)
            {
                SetAttribute(att, before.GetAttributeHelper<string>(att, ""));
            }
        }
        public Lot this[long ID]
        {
            get
            {
                // XPath match on the ID attribute of direct Lot children. Returns null when none
                // matches or the node is not a Lot.
                return SelectSingleNode(string.Format("Lot[@ID=\"{0}\"]", ID)) as Lot;
            }
        }
        /// <summary>
        /// First scans direct children, comparing the parsed ID. If that finds nothing, it falls
        /// back to the same XPath lookup as the indexer.
        /// </summary>
        public Lot GetLotElement(long ID)
        {
            foreach (XmlNode node in this.ChildNodes)
            {
                Lot lot = node as Lot;
                if (lot != null && lot.ID == ID)
                {
                    return lot;
                }
            }
            return SelectSingleNode(string.Format("Lot[@ID=\"{0}\"]", ID)) as Lot;
        }
        public Lot[] SelectLot(string Path)
        {
            List<Lot> lots = new List<Lot>();
            try
            {
                // Path is evaluated relative to this node. Results that are not Lot objects are
                // dropped.
                var nodes = SelectNodes(Path);
                foreach (XmlNode node in nodes)
                {
                    Lot lot = node as Lot;
                    if (lot != null)
                    {
                        lots.Add(lot);
                    }
                }
            }
            catch (Exception e)
            {
                // On an XPath or enumeration error, a message box is shown and the lots gathered
                // so far are returned.
                MinoLia.MsgBox.Show(e, "");
            }
            return lots.ToArray();
        }

        public string 求積地接尾
        {
            get { return GetAttributeHelper("求積地接尾", ""); }
            set { SetAttributeHelper("求積地接尾", value); }
        }
        public string 求積地接頭
        {
            get { return GetAttributeHelper("求積地接頭", ""); }
            set { SetAttributeHelper("求積地接頭", value); }
        }
        public string 残地接頭
        {
            get { return GetAttributeHelper("残地接頭", ""); }
            set { SetAttributeHelper("残地接頭", value); }
        }
        public string 残地接尾
        {
            get { return GetAttributeHelper("残地接尾", ""); }
            set { SetAttributeHelper("残地接尾", value); }
        }
        public override void SetTreeNode(System.Windows.Forms.TreeNode nodeBody)
        {
            TNode = nodeBody;
            // The tree node's Tag points back to this collection. Each Lot child gets one
            // TreeLotNode.
            TNode.Tag = this;
            foreach (XmlNode node in ChildNodes)
            {
                Lot lot = node as Lot;
                if (lot != null)
                {
                    TreeLotNode tsn = new TreeLotNode(lot);
                    nodeBody.Nodes.Add(tsn);
                }
            }
        }

        /// <summary>
        /// Maps each Lot in the given list to the Lot with the same ID in this collection. For
        /// example, a lot with ID 4 from another list resolves to this collection's lot 4; if there
        /// is no match, the entry is null.
        /// </summary>
        public Lot[] GetLotArray(XmlNodeList lotElements)
        {
            List<Lot> lots = new List<Lot>();
            foreach (XmlNode node in lotElements)
            {
                Lot lot = node as Lot;
                if (lot != null)
                    lots.Add(GetLotElement(lot.ID));
            }
            return lots.ToArray();
        }
    }
}
