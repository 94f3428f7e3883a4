/*
 * Site-level data, plus the import that rebuilds a document's Points and Lots from a SIMA file.
 * LoadSIMA reads the file, builds fresh point and lot collections while carrying over photo data
 * and settings from the current ones, and classifies each lot against the document's Land
 * elements. It then links neighbouring lots, swaps the new collections into the document, and
 * records an undo entry. GetTarget地番 and its two helpers strip the configured suffixes or prefixes
 * from lot names. Also here are the used-point reference and its collection, the document folder
 * set-up, and the registration cause elements.
 */
using MinoLia;
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using MinoLia.XmlExtension;
using SiteSurveyReportMaker.Pages.Files;

namespace SiteSurveyReportMaker.ReportDocument
{

    public class SiteInformation : ItemBase
    {
        public SiteInformation(XmlDocument doc) : base("SiteInformation", doc) { }
        public string 名称
        {
            get { return GetAttributeHelper<string>("名称"); }
            set { SetAttributeHelper("名称", value); }
        }
        public string 工事番号
        {
            get { return GetAttributeHelper<string>("工事番号"); }
            set { SetAttributeHelper("工事番号", value); }
        }
        /// <summary>
        /// A null value is stored as an empty attribute, not removed.
        /// </summary>
        public DateTime? 受注日
        {
            get { return GetAttributeHelper<DateTime?>("受注日"); }
            set
            {
                if (value.HasValue)
                    SetAttributeHelper("受注日", value.Value);
                else
                    SetAttributeHelper("受注日", "");
            }
        }
        public string 年号
        {
            get { return GetAttributeHelper<string>("年号"); }
            set { SetAttributeHelper("年号", value); }
        }
        /// <summary>
        /// Does nothing unless the user picks a file. The file is read whole as Shift_JIS and
        /// handled line by line by its first comma field: A01 defines a point, D00 opens a lot, B01
        /// adds one of that lot's structure points, and D99 closes the lot.
        /// </summary>
        public void LoadSIMA()
        {
            using (OpenFileDialog dialog = new OpenFileDialog()
            {
                Title = "SIMAファイルを開く",
                Filter = "SIMA (*.sim)|*.sim;*.SIM",
            })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // Points by SIMA ID, so that B01 lines can find the A01 point they name.
                    System.Collections.Generic.Dictionary<long, PointSIMA> points = new System.Collections.Generic.Dictionary<long, PointSIMA>();//新規ポイント
                    // Fresh collections are built beside the existing ones, which stay readable
                    // until the swap further down so their photos and settings can be copied
                    // across.
                    var newPoints = new PointSIMACollection(SysAD.Info.Document.Points);//挿入するポイント一覧
                    var lots = new Lots(SysAD.Info.Document);//挿入する筆情報
                    var progress = SysAD.Info.ProgressPanel;
                    progress.Clear();
                    newPoints.遠景写真接尾 = SysAD.Document.Points.遠景写真接尾;
                    newPoints.近景写真接尾 = SysAD.Document.Points.近景写真接尾;
                    lots.求積地接頭 = SysAD.Document.Lots.求積地接頭;
                    lots.求積地接尾 = SysAD.Document.Lots.求積地接尾;
                    lots.残地接頭 = SysAD.Document.Lots.残地接頭;
                    lots.残地接尾 = SysAD.Document.Lots.残地接尾;
                    // Other lot defaults are copied only when the existing Lots element has them.
                    foreach (var att in new string[] { "初期杭状態", "初期杭種類", "画像表示数" })
                        if (SysAD.Document.Lots.HasAttribute(att)) lots.SetAttribute(att, SysAD.Document.Lots.GetAttribute(att));

                    progress.SetValue("SIMAファイルを読み込みます。", 0, 1);
                    StreamReader reader = new StreamReader(dialog.FileName, System.Text.Encoding.GetEncoding("shift_jis"));
                    String data = reader.ReadToEnd();
                    reader.Close();
                    progress.Increment(1);
                    Application.DoEvents();


                    // Splitting on '\n' alone leaves any '\r' on the last field of each line; the
                    // record tags in the first field are not affected.
                    String[] simaData = data.Split('\n');//改行付きでデータを区分けして配列に格納し

                    LotLoader lotLoader = null;
                    Lot lot = null;
                    var lotlist = new System.Collections.Generic.List<Lot>();
                    var usedLot = lotlist.ToArray();
                    int i = 0;
                    progress.SetValue("SIMAを解析します。", 0, simaData.Length - 1);
                    foreach (String simaLine in simaData)
                    {
                        String[] simaFields = simaLine.Split(',');// 区分けした配列を”,”で区分けして配列にしてsimaFieldsの配列に格納。
                        switch (simaFields[0])
                        {
                            case "A01":
                                PointSIMALoader point = new PointSIMALoader(SysAD.Info.Document, simaFields);
                                // A point already in the document keeps its photo IDs, dates,
                                // remarks, 境界標 fields and direction. ID, name and X/Y come from
                                // the file, and the 立会 fields are not carried over.
                                var preNode = SysAD.Info.Document.Points.SelectSingleNode($"Point[@ID=\"{point.ID}\"]");
                                if (preNode != null)
                                    foreach (XmlAttribute attr in preNode.Attributes)
                                        switch (attr.Name)
                                        {
                                            case "ID":
                                            case "PointName":
                                            case "X":
                                            case "Y":
                                            case "立会ID":
                                            case "立会撮影日":
                                                break;
                                            case "遠景ID":
                                            case "遠景撮影日":
                                            case "遠景備考":
                                            case "近景ID":
                                            case "近景撮影日":
                                            case "近景備考":
                                            case "境界標":
                                            case "境界標の状態":
                                            case "写真方向":
                                                point.SetAttributeHelperNotNotify(attr.Name, attr.Value);
                                                break;
                                            default:
                                                break;
                                        }
                                // Dictionary.Add throws if two A01 lines share an ID.
                                points.Add(point.ID, point);
                                newPoints.AppendChild(point);
                                break;
                            case "B01":
                                // B01 lines outside a D00…D99 block are skipped.
                                if (lotLoader == null) break;
                                // The fourth field is replaced with the running index of this B01
                                // within the current lot, which starts at 0 after each D00.
                                simaFields[3] = i.ToString();//Pointにつけられたインデックスを追加
                                long ID;
                                if (long.TryParse(simaFields[1], out ID))
                                {
                                    // The indexer throws if a B01 names a point that no earlier
                                    // A01 defined, so points must come before the lots that use
                                    // them.
                                    PointSIMALoader pts = points[ID] as PointSIMALoader;
                                    var structurePoint = lotLoader.AddStructurePoint(simaFields, ref pts);
                                    // Gathers every lot already using this point, so the lot being
                                    // built can record them at D99.
                                    usedLot = usedLot.Union(pts.UsedLot.ToArray()).ToArray();// ポイントが使用している筆区画のリストを追加する。
                                    // When the lot already exists in the document, witness photos
                                    // under the matching old structure point are cloned onto the
                                    // new one.
                                    if (structurePoint != null && lot != null)
                                    {
                                        //既存ポイントに写真ノードを付与
                                        var sNode = lot.FirstChild.SelectSingleNode($"StructurePoint[@ID=\"{structurePoint.ID}\"]");
                                        if (sNode != null)
                                            foreach (XmlNode s_node in sNode.ChildNodes)
                                            {
                                                if (s_node is WitnessPhoto)
                                                    structurePoint.AppendChild(s_node.Clone());
                                            }
                                    }
                                }
                                i++;
                                break;
                            case "D00":
                                // lot is the existing lot with the same ID, or null for a new one.
                                // The used-lot list and the index are reset for each lot.
                                lotLoader = new LotLoader(SysAD.Document, simaFields);
                                lot = SysAD.Info.Document.Lots.GetLotElement(lotLoader.ID);
                                usedLot = lotlist.ToArray();
                                i = 0; break;
                            case "D99":
                                // D99 must follow a D00, since lotLoader is dereferenced here. A
                                // lot with no B01 lines (i is 0) is dropped.
                                lotLoader.UsedLot.AddRange(usedLot);
                                if(i>0) lots.AppendChild(lotLoader);
                                lotLoader = null; break;
                            case "A00":break;
                            case "A99":break;
                            default:
                                break;
                        }
                        progress.Increment(1);
                    }
                    //地番チェック処理
                    progress.SetValue("筆一覧と比較しています。", 0, lots.ChildNodes.Count);
                    // Gives each lot a LandID and a type. The name is stripped by GetTarget地番 and
                    // looked up as a Land 地番 in the current document. Lots with no matching Land
                    // get neither.
                    foreach (XmlNode node in lots)
                    {
                        if (node is Lot lot2)
                        {
                            LotType lotType = LotType.その他;
                            var 地番 = GetTarget地番(lot2.LotName, out lotType);
                            var land = SysAD.Info.Document.SelectSingleNode("//Land[@地番='" + 地番 + "']");
                            if (land != null && land is Land landEx)
                            {
                                lot2.SetAttribute("LandID", landEx.ID.ToString());
                                switch (lotType)
                                {
                                    case LotType.その他:
                                        lot2.LotType = LotType.その他;
                                        break;
                                    case LotType.求積地:
                                        lot2.LotType = LotType.求積地;
                                        break;
                                    case LotType.残地:
                                        lot2.LotType = LotType.残地;
                                        break;
                                }
                            }
                        }
                        progress.Increment(1);
                    }
                    // A その他 lot that shares its LandID with a 求積地 or 残地 lot becomes 対象地. For
                    // example, with 求積地接尾 "A", lot "12A" is 求積地 for 地番 12, so a plain lot "12" on
                    // the same Land is promoted.
                    var otherLots = lots.SelectNodes("//Lot[@LotType='その他']");
                    progress.SetValue("対象地の設定をします。", 0, otherLots.Count);
                    foreach (XmlNode node in otherLots)
                    {
                        if (node is Lot lot2)
                        {
                            var ls = lots.SelectNodes($"//Lot[@LandID='{lot2.LandID}'][@LotType='求積地' or @LotType='残地']");
                            if (ls.Count > 0)
                                lot2.LotType = LotType.対象地;
                        }
                        progress.Increment(1);
                    }

                    //隣地設定処理
                    progress.SetValue("隣接地を設定しています。", 0, lots.ChildNodes.Count);
                    // Only lots flagged IsClose=1 get neighbours. Each lot that shares a structure
                    // point with such a lot is added once, except the lot itself and any 求積地 or 残地
                    // lot.
                    foreach (XmlNode node in lots)
                    {
                        if (node is Lot lot2 && lot2.GetAttributeHelper<int>("IsClose", 0) == 1)
                        {
                            var usedLotList = new System.Collections.Generic.List<Lot>();
                            foreach (XmlNode node2 in lot2.FirstChild.ChildNodes)
                            {
                                var p = newPoints.SelectSingleNode("Point[@ID=\"" + node2.Attributes["ID"].Value + "\"]");
                                if (p is PointSIMALoader sima)
                                {
                                    foreach (var lot3 in sima.UsedLot)
                                    {
                                        if (lot2.ID != lot3.ID &&
                                            lot3.LotType != LotType.求積地 &&
                                            lot3.LotType != LotType.残地
                                             && !usedLotList.Contains(lot3))
                                        {
                                            lot2.AddNeighboring(lot3);
                                            usedLotList.Add(lot3);
                                        }
                                    }
                                }
                            }

                        }
                        Application.DoEvents();
                        progress.Increment(1);
                    }
                    // Only the first Points element is emptied and removed; the break also stops
                    // iteration over the live node list after its removal.
                    foreach (XmlNode pointsNode in SysAD.Document.DocumentElement.GetElementsByTagName("Points"))
                    {
                        if (pointsNode is XmlElement sEl)
                            sEl.RemoveAll();
                        SysAD.Document.DocumentElement.RemoveChild(pointsNode);
                        break;
                    }
                    foreach (XmlNode lots2 in SysAD.Document.DocumentElement.GetElementsByTagName("Lots"))
                    {
                        if (lots2 is XmlElement sEl)
                            sEl.RemoveAll();
                        SysAD.Document.DocumentElement.RemoveChild(lots2);
                        break;
                    }
                    // Appended after the removals, so the document ends with exactly these new
                    // collections, and the cached point objects are cleared to match.
                    SysAD.Document.DocumentElement.AppendChild(newPoints);
                    SysAD.Document.DocumentElement.AppendChild(lots);
                    SysAD.Document.PointObjects.Clear(); TargetObject.CPoint.Collection.Clear();
                    progress.SetValue("各種フラグをを設定しています。", 0, SysAD.Document.Lots.ChildNodes.Count + 1);
                    //求積地の隣接地を対象地扱いにする。
                    foreach (XmlNode node in SysAD.Document.Lots.ChildNodes)
                    {
                        if (node is Lot lot2 && lot2.LotType == LotType.求積地)
                        {
                            // Runs on the installed Lots: the 画地 of the Land behind each 求積地 lot
                            // becomes 対象地 when it is still その他.
                            var id = lot2.GetAttributeHelper<Guid>("LandID");
                            var land = SysAD.Document.Lands.GetLand(id).Element as Land;
                            var lot3 = land.画地;
                            if (lot3 != null && lot3.LotType == LotType.その他) lot3.LotType = LotType.対象地;
                        }
                        progress.Increment(1);
                    }
                    // Recorded as one undo step named for the SIMA reload, after all changes
                    // above.
                    SysAD.Document.SetXmlHistory(new Tuple<string>("SIMAの再読み込み"));
                    SysAD.Info.LotListContainer.LotList.Init();
                    MsgBox.Show("SIMA読込が終わりました。画像の最適化に数秒かかります。", "");
                    progress.Clear();
                    SysAD.MainRibbon.SetActiveRibbon("SIMA");
                }
            }
        }

        /// <summary>
        /// Tries 求積地 suffixes, then 残地 suffixes, then 求積地 prefixes, then 残地 prefixes. The first
        /// setting that matches wins, and only that one piece is stripped. For example, with 残地接尾
        /// "-残,R", name "15R" gives 地番 "15" and type 残地. With no match, the name comes back
        /// unchanged as その他.
        /// </summary>
        private string GetTarget地番(string 地番, out LotType lotType)
        {
            lotType = LotType.その他;
            if (SysAD.Document.Lots.求積地接尾.Length > 0 && Sub接尾GetTarget地番(ref 地番, SysAD.Document.Lots.求積地接尾))
            {
                lotType = LotType.求積地;
            }
            else if (SysAD.Document.Lots.残地接尾.Length > 0 && Sub接尾GetTarget地番(ref 地番, SysAD.Document.Lots.残地接尾))
            {
                lotType = LotType.残地;
            }
            else if (SysAD.Document.Lots.求積地接頭.Length > 0 && Sub接頭GetTarget地番(ref 地番, SysAD.Document.Lots.求積地接頭))
            {
                lotType = LotType.求積地;
            }
            else if (SysAD.Document.Lots.残地接頭.Length > 0 && Sub接頭GetTarget地番(ref 地番, SysAD.Document.Lots.残地接頭))
            {
                lotType = LotType.残地;
            }
            return 地番;
        }
        /// <summary>
        /// Each setting is a comma-separated list; the first entry the name ends with is cut off
        /// and true returned.
        /// </summary>
        private bool Sub接尾GetTarget地番(ref string 地番, string 接尾)
        {
            foreach (var str in 接尾.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (str.Length > 0 && 地番.EndsWith(str))
                {
                    地番 = 地番.Substring(0, 地番.Length - str.Length);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Same as the suffix version, but cuts the first matching entry from the front.
        /// </summary>
        private bool Sub接頭GetTarget地番(ref string 地番, string 接頭)
        {
            foreach (var str in 接頭.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (str.Length > 0 && 地番.StartsWith(str))
                {
                    地番 = 地番.Substring(str.Length);
                    return true;
                }
            }
            return false;
        }

        public override object GetKey()
        {
            return null;
        }
    }

    /// <summary>
    /// Reference from a report section to a control point by name; the parent element's name says
    /// which kind of use it is.
    /// </summary>
    public class UsedPoint : ItemBase, IPointRef
    {
        protected PointBase mvarBasePoint = null;
        public UsedPoint(XmlDocument doc) : base("UsedPoint", doc)
        {
        }

        /// <summary>
        /// Keyed by the point name.
        /// </summary>
        public override object GetKey()
        {
            return GetAttributeHelper<string>("Name");
        }

        public Guid ID
        {
            // The fallback Guid.NewGuid() is evaluated on each read, so an element without an ID
            // attribute does not give a stable value here.
            get { return GetAttributeHelper<Guid>("ID", Guid.NewGuid()); }
            set { SetAttributeHelper("ID", value); }
        }

        public PointBase BasePoint
        {
            get
            {
                // Cached, and looked up again when nothing is cached or the cached point's
                // BaseName no longer equals PointName, so renaming the reference switches its
                // point.
                if (mvarBasePoint == null || mvarBasePoint.BaseName != PointName)
                    mvarBasePoint = SysAD.Document.Detail.ControlPoints.GetControlPoint(PointName);
                return mvarBasePoint;
            }
        }
        /// <summary>
        /// Not cached, unlike BasePoint: each read does a fresh lookup.
        /// </summary>
        public ControlPoint ControlPoint => SysAD.Document.Detail.ControlPoints.GetControlPoint(PointName);

        public string UsedPointType => ParentNode.LocalName;

        public float 写真方向
        {
            // Needs BasePoint to resolve, since a missing control point leaves it null.
            get => BasePoint.写真方向;
            set => BasePoint.写真方向 = value;
        }

        public string PointName
        {
            get { return GetAttributeHelper<string>("Name", ""); }
            set { base.SetAttributeHelper("Name", value); }
        }
    }
    public class UsedPointCollection : ItemCollectionBase
    {
        public UsedPointCollection(XmlDocument doc,string Name) : base(Name, doc) { }
        public void DeletePoint(UsedPoint point)
        {
            RemoveElement(point);
        }
    }
    /// <summary>
    /// Opens or creates a document folder and reports success through result. Create fails when the
    /// folder already exists, and Open fails when it does not; both show an error and return before
    /// anything else is made. After success, SystemFiles, SystemFiles/PrintPhoto and Photos are
    /// created when missing.
    /// </summary>
    public class DocumentDirectory : UserDirectory
    {
        public DocumentDirectory(string absolutePath, DirectoryOpenMode mode, out bool result) : base(absolutePath)
        {
            result = true;
            switch (mode)
            {
                case DirectoryOpenMode.Create:
                    if (Directory.Exists(absolutePath))
                    {
                        MinoLia.MsgBox.ErrorMessage("指定されたフォルダは既に存在します。", "エラー", MessageBoxButtons.OK);
                        result = false;
                        return;
                    }
                    Directory.CreateDirectory(absolutePath);
                    break;
                case DirectoryOpenMode.Open:
                    if (!Directory.Exists(absolutePath))
                    {
                        MinoLia.MsgBox.ErrorMessage("指定されたフォルダは存在しません。", "エラー", MessageBoxButtons.OK);
                        result = false;
                        return;
                    }
                    break;
            }
            //必ず存在するディレクトリを作成する
            if (!DirectoryExists("SystemFiles"))
                CreateSubDirectory("SystemFiles");
            if (!DirectoryExists("SystemFiles", "PrintPhoto"))
                CreateSubDirectory(new string[] { "SystemFiles", "PrintPhoto" });
            if (!DirectoryExists("Photos"))
                CreateSubDirectory("Photos");
        }
    }
    public class Cause : ItemBase
    {
        public Cause(XmlDocument doc) : base("Cause", doc)
        {
        }

        /// <summary>
        /// Keyed by its 原因 attribute.
        /// </summary>
        public override object GetKey()
        {
            return GetAttributeHelper<string>("原因");
        }
    }
    public class RegistrationCause : ItemCollectionBase
    {
        public RegistrationCause(XmlDocument doc) : base("RegistrationCause", doc)
        {
        }
    }
}
