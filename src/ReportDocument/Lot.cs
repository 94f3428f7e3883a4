/*
 * A Lot element stores a lot's ID, name, closed flag, type and label position as attributes. Its
 * Structure child holds the StructurePoint boundary points, and an optional Neighboring child
 * lists the IDs of adjacent lots. While loading, points arrive through AddStructurePoint.
 * CheckClose then repeats the first point at the end if the lot is marked closed.
 * StructurePointList builds and caches the points' coordinates. The lot's land is looked up by its
 * LandID attribute in SysAD.Document.Lands, and SetTreeNode mirrors the points into a TreeView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;
using SiteSurveyReportMaker;
using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker.ReportDocument
{
    public class Lot : ItemBase
    {
        /// <summary>
        /// Coordinate cache, built on the first read of StructurePointList and reused after that.
        /// </summary>
        private List<PointF> pointFList;
        /// <summary>
        /// Parsed copy of the NameLocation attribute, filled on the first read or on a set.
        /// </summary>
        private PointF? mvarNameLocation = null;
        public bool IsSelected = false;

        /// <summary>
        /// param is a positional row: [1] ID, [2] name, [3] closed flag; [0] is not read. Blank or
        /// unparsable fields are left unset. PointList and AddStructurePoint expect the Structure
        /// child, which only this branch creates.
        /// </summary>
        public Lot(XmlDocument doc, params string[] param)
            : base("Lot", doc)
        {
            if (param.Length > 0)
            {
                long WorkID;
                if (long.TryParse(param[1], out WorkID))
                    SetAttributeHelperNotNotify("ID", WorkID);
                if (param[2].Trim().Length > 0)
                    SetAttributeHelperNotNotify("LotName", param[2].Trim());
                int Workint;
                if (int.TryParse(param[3], out Workint))
                {
                    SetAttributeHelperNotNotify("IsClose", Workint);
                }

                XmlElement structElement = doc.CreateElement("Structure");
                AppendChild(structElement);
            }
        }
        public Land 対象地
        {
            get
            {
                // A missing or non-Guid LandID yields null instead of a lookup.
                if (Guid.TryParse(GetAttributeHelper("LandID", ""), out Guid g2))
                {
                    return SysAD.Document.Lands.GetLandElement(g2);
                }
                else return null;
            }
        }
        public TargetObject.CLand 対象地Target
        {
            get
            {
                // Same lookup rule as 対象地, but asks the document for the CLand object through
                // GetLand.
                if( Guid.TryParse(GetAttribute("LandID"),out Guid g) )
                {
                    return SysAD.Document.Lands.GetLand(g);
                }
                else return null;
            }
        }
        public Guid? LandID { get { return GetAttributeHelper<Guid?>("LandID"); } }
        /// <summary>
        /// Adds one TreePointNode per StructurePoint child, in document order. Any other child
        /// nodes are skipped.
        /// </summary>
        public override void SetTreeNode(TreeNode nodeBody)
        {
            TNode = nodeBody;
            foreach (XmlNode node in PointList)
            {
                StructurePoint sp = node as StructurePoint;
                if (sp != null)
                {
                    TreePointNode tpn = new TreePointNode(sp);
                    nodeBody.Nodes.Add(tpn);
                    sp.SetTreeNode(tpn);
                }
            }
        }

        /// <summary>
        /// Skips this lot by comparing IDs. Of the rest, only lots whose type is 求積地 or その他 are
        /// added as neighbours.
        /// </summary>
        public void SetNeighboring(List<Lot> lots)
        {
            foreach (Lot lot in lots)
            {
                if (lot.ID == ID)
                {
                    continue;
                }
                if (lot.LotType == LotType.求積地 || lot.LotType == LotType.その他)
                    AddNeighboring(lot);
            }
        }
        public void AddNeighboring( Lot lot )
        {
            XmlElement elementNeighboring;
            XmlNodeList nodeList = GetElementsByTagName("Neighboring");
            // The Neighboring container is created on the first call and reused afterwards.
            if (nodeList.Count == 0)
            {
                elementNeighboring = OwnerDocument.CreateElement("Neighboring");
                this.AppendChild(elementNeighboring);
            }
            else
            {
                elementNeighboring = (XmlElement)nodeList[0];
            }
            // Duplicates are ignored, so adding lot 5 twice leaves a single NeighboringLand with
            // ID="5".
            foreach (XmlNode node in elementNeighboring.ChildNodes)
            {
                XmlElement theElement = node as XmlElement;
                if (theElement != null && theElement.GetAttribute("ID") == lot.ID.ToString())
                {
                    // すでに登録されている情報です。
                    return;
                }
            }
            XmlElement elementNeighoringLand;

            elementNeighoringLand = OwnerDocument.CreateElement("NeighboringLand");
            elementNeighoringLand.SetAttribute("ID", lot.ID.ToString());
            elementNeighboring.AppendChild(elementNeighoringLand);
        }

        /// <summary>
        /// Applies only when IsClose is 1. If the first and last points have different IDs, a new
        /// point is appended that repeats the first point's ID and name. Its fourth field is the
        /// current child count; for example, points 10, 11, 12 gain a fourth point with ID 10 and
        /// field "3".
        /// </summary>
        public void CheckClose()
        {
            if (IsClose == 1)
            {
                XmlNode structure = GetElementsByTagName("Structure")[0];
                StructurePoint sp1 = structure.FirstChild as StructurePoint;
                StructurePoint sp2 = structure.LastChild as StructurePoint;
                if (sp1.ID != sp2.ID)
                {
                    StructurePoint sp = new StructurePoint(OwnerDocument, new string[] { "", sp1.ID.ToString(), sp1.StructurePointName, structure.ChildNodes.Count.ToString() });
                    structure.AppendChild(sp);
                }
            }
        }
        /// <summary>
        /// Builds the point from row ar and copies X and Y from the loader point, converted to
        /// float before formatting. It records this lot once in pSima.UsedLot and then appends the
        /// point to Structure.
        /// </summary>
        public StructurePoint AddStructurePoint(string[] ar,ref PointSIMALoader pSima)
        {
            XmlNode structure = GetElementsByTagName("Structure")[0];
            StructurePoint sp = new StructurePoint(this.OwnerDocument, ar);

            sp.SetAttribute("X", ((float)pSima.X).ToString());
            sp.SetAttribute("Y", ((float)pSima.Y).ToString());

            if (!pSima.UsedLot.Contains(this))
                pSima.UsedLot.Add(this);
            // For the listed point IDs, every lot using that point is written to the console, for
            // example "Point[98]:3,7,".
            switch (pSima.ID)
            {
                case 128:
                case 98:
                case 120:
                case 131:
                case 133:
                case 135:
                    StringBuilder sb = new StringBuilder(string.Format("Point[{0}]:",pSima.ID));
                    foreach(var l in pSima.UsedLot)
                    {
                        sb.Append(string.Format("{0},", l.ID));
                    }
                    System.Console.WriteLine(sb.ToString());
                    break;
            }
            structure.AppendChild(sp);
            return sp;
        }
        public LotType LotType
        {
            get
            {
                // A missing attribute reads as その他. Parsing ignores case, and Enum.Parse throws on
                // a name that is not a LotType member.
                string wk_strLotType = GetAttributeHelper<string>("LotType", "その他");
                return (LotType)Enum.Parse(typeof(LotType), wk_strLotType, true);
            }
            set
            {
                // Stored as the enum member's name, so the getter can parse it back.
                string wk_strLotType = Enum.GetName(typeof(LotType), value);
                SetAttributeHelper("LotType", wk_strLotType);
            }
        }
        public XmlNodeList 隣接地NodeList
        {
            get
            {
                XmlNodeList neighboring = GetElementsByTagName("Neighboring");
                if (neighboring.Count > 0)
                {
                    // Returns the NeighboringLand children of the first Neighboring element. When
                    // there is none, the empty Neighboring list itself is returned, so callers can
                    // always iterate.
                    return neighboring[0].ChildNodes;
                }
                else
                {
                    return neighboring;
                }
            }
        }

        // 地図情報の構成点
        public XmlNodeList PointList
        {
            get
            {
                XmlNodeList structureElements = GetElementsByTagName("Structure");
                // Assumes a Structure child exists and takes the first one found.
                return structureElements[0].ChildNodes;
            }
        }

        public PointF[] StructurePointList
        {
            get
            {
                if (pointFList == null)
                {
                    pointFList = new List<PointF>();
                    // 構成点の作成
                    foreach (XmlNode node in PointList)
                    {
                        StructurePoint sp = node as StructurePoint;
                        if (sp != null)
                        {
                            pointFList.Add(sp.PointXY);
                        }
                    }
                }
                // ToArray returns a copy, so callers cannot change the cache.
                return pointFList.ToArray();
            }
        }
        #region ItemBase メンバ

        public override object GetKey()
        {
            return ID;
        }

        #endregion

        /// <summary>
        /// 地番ID
        /// </summary>
        public long ID
        {
            // Reads as 0 when the attribute is missing.
            get { return GetAttributeHelper("ID", (long)0); }
            set { SetAttributeHelper("ID", value); }
        }
        /// <summary>
        /// 地表示
        /// </summary>
        public string LotName
        {
            get { return GetAttributeHelper<string>("LotName"); }
            set { SetAttributeHelper("LotName", value); }
        }
        /// <summary>
        /// 構成点が閉じているか
        /// </summary>
        public int IsClose
        {
            get { return GetAttributeHelper<int>("IsClose"); }
            set { SetAttributeHelper("IsClose", value); }
        }

        /// <summary>
        /// 地番名名の配置
        /// </summary>
        public PointF NameLocation
        {
            get
            {
                if (mvarNameLocation != null)
                {
                    return (PointF)mvarNameLocation;
                }
                else
                {
                    // The attribute holds "x,y". An empty value gives (0,0). A part that fails to
                    // parse becomes 0, so "12.5,abc" gives (12.5, 0).
                    string NameLocation = GetAttributeHelper<string>("NameLocation", "");
                    if (NameLocation.Length == 0)
                    {
                        mvarNameLocation = new PointF(0, 0);
                    }
                    else
                    {
                        string[] ar = NameLocation.Split(',');
                        float x, y;
                        float.TryParse(ar[0], out x);
                        float.TryParse(ar[1], out y);
                        mvarNameLocation = new PointF(x, y);
                    }
                    return (PointF)mvarNameLocation;
                }
            }
            set
            {
                // Updates the cache and stores the point as "X,Y", in the form the getter parses.
                mvarNameLocation = value;
                if (mvarNameLocation != null)
                    SetAttributeHelper("NameLocation", string.Format("{0},{1}", value.X, value.Y));
                else
                    SetAttributeHelper("NameLocation", "0,0");
            }
        }
    }
}
