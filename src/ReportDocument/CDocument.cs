/*
 * Holds the site survey report as an XML document. The CreateElement override turns element names
 * into typed classes such as Land, Person, Lots and the point collections. The three node-change
 * handlers attached in the constructor turn insertions, changes and removals into property-change
 * notifications on the affected items and on SysAD.Info, and they record append and remove steps
 * as undo history. Undo reverses the last history entry with isUndo set, so the handlers skip
 * recording and restore Lands and Persons table rows instead. SaveDocument writes
 * SystemFiles/Data.XML, updates the matching History entry in SysAD.Info.UsedList and clears both
 * history lists.
 */
using MinoLia;
using MinoLia.XmlExtension;
using System;
using System.Collections.Generic;
using System.Data;
using SiteSurveyReportMaker.TargetObject;
using System.Xml;

namespace SiteSurveyReportMaker.ReportDocument
{
    /// <summary>
    /// Relies on the undo history, SetUndoHistory and the attribute helpers of its XmlDocumentEX
    /// base; nothing in this class declares them.
    /// </summary>
    public class CDocument : MinoLia.XmlExtension.XmlDocumentEX
    {

        /// <summary>
        /// Set only by the protected constructor and exposed through DSet; both public constructors
        /// pass a new, empty DataSet.
        /// </summary>
        protected DataSet _dset;

        /// <summary>
        /// True only while Undo reverses one history entry; the node handlers read it to avoid
        /// recording new history and to put Lands and Persons table rows back or take them out.
        /// </summary>
        protected bool isUndo = false;
                   

        /// <summary>
        /// Point object store reached through SysAD.Document by PointSIMACollection.GetPoint.
        /// </summary>
        public SiteSurveyReportMaker.TargetObject.CPoints PointObjects = new TargetObject.CPoints();


        /// <summary>
        /// Every public constructor chains here, so the handlers are attached before any node is
        /// appended or loaded.
        /// </summary>
        protected CDocument(DataSet dset)
        {
            _dset = dset;

            NodeInserted += CDocument_NodeInserted;
            NodeChanged += CDocument_NodeChanged;
            NodeRemoved += CDocument_NodeRemoved;

        }

        /// <summary>
        /// Fills defaults on the root SiteInformation. GetAttribute returns an empty string when 年号
        /// is absent, so a missing or empty 年号 becomes 平成, and a missing ID gets a new Guid. The
        /// result is always true.
        /// </summary>
        public bool SelfCheck() {
            string nengou =  Information.GetAttribute("年号");
            if (nengou == "") {
                Information.SetAttribute("年号", "平成");
            }
            if (!Information.HasAttribute("ID")) Information.SetAttribute("ID", Guid.NewGuid().ToString());
            return true;
                }

        #region "外部イベント"
        /// <summary>
        /// Runs after a node is added and does nothing while the document has no root element.
        /// Undoable items are routed by their new parent's name, attributes added to an ItemBase
        /// notify that item, and items added to a collection notify the collection.
        /// </summary>
        private void CDocument_NodeInserted(object sender, XmlNodeChangedEventArgs e)
        {
            if (DocumentElement != null)
            {
                // Checked first, so a CanUndoItemBase never reaches the attribute or collection
                // branches below.
                if (e.Node is CanUndoItemBase)
                {
                    switch (e.NewParent.Name)
                    {
                        case "RightsRelationalPersons":
                            //土地登記の事情より
                            if (e.Node.ParentNode.ParentNode is Land land)
                            land.OnPropertyChanged(land, "RightsRelationalPersons");

                            break;
                        case "Lands":
                            // Adding a Land is not pushed to the undo history here; 筆一覧 is raised
                            // so the land list is refreshed.
                            if (e.Node is Land land2)
                            {
                                if (isUndo) Lands.SetTableData(new[] { land2 });   // 元に戻して入れ直した土地を一覧に戻す
                                SysAD.Info.OnPropertyChanged("筆一覧");

                            }

                            break;
                        default:
                            // The entry keeps parent and element so Undo can detach the element
                            // again; skipping it while isUndo is set keeps an undo step from
                            // recording itself.
                            if (!isUndo)
                            SetUndoHistory(new XmlHistoryAppendElement(e.NewParent, (XmlElement)e.Node));
                            SysAD.Info.OnPropertyChanged(e.NewParent, e.NewParent.LocalName);
                            break;
                    }
                }
                else if (!isUndo && DocumentElement != null && e.Node is XmlAttribute att &&e.NewParent is ItemBase ib1)
                {
                    ib1.OnPropertyChanged(att, att.Name);
                    SysAD.Info.OnPropertyChanged(ib1, att.Name);   // 新しい属性も変わった属性と同じく知らせる（土地一覧の行に映る）
                }
                else if (!isUndo && DocumentElement != null && e.Node is XmlAttribute att2 && e.NewParent is ItemBase ib2)
                {
                    ib2.OnPropertyChanged(att2, att2.Name);
                }

                else if (DocumentElement != null && e.Node is ItemBase ib3 && e.NewParent is ItemCollectionBase  icb)
                {
                    if (isUndo && ib3 is Person person) Persons.SetTableData(new[] { person }, person.No);   // 元に戻して入れ直した関係者を一覧に戻す
                    // The property name is the inserted element's name; for example, a Person
                    // added to Persons raises "Person" on the Persons collection.
                    icb.OnPropertyChanged(icb, ib3.Name);
                }

            }
        }


        /// <summary>
        /// Fires after a value changes. Attribute edits notify the owning ItemBase and always
        /// SysAD.Info, keyed by attribute name. Text inside a child element of an ItemBase notifies
        /// that item, keyed by the child element's name.
        /// </summary>
        private void CDocument_NodeChanged(object sender, XmlNodeChangedEventArgs e)
        {

            // For an attribute edit the event node may be the attribute itself or its text child,
            // so both are tried to reach the XmlAttribute.
            if ((e.Node as XmlAttribute ?? e.Node.ParentNode as XmlAttribute) is XmlAttribute att && att.OwnerElement is XmlElement el)
            {
                if (el is ItemBase p1)
                {
                    p1.OnPropertyChanged(p1, att.Name);
                }
              
                SysAD.Info.OnPropertyChanged(el, att.LocalName);
            }

            else if (e.Node is XmlText && e.Node.ParentNode.ParentNode is ItemBase p2)
            {
                p2.OnPropertyChanged(p2, e.Node.ParentNode.Name);
            }
            else if (e.Node is XmlText && e.Node.ParentNode is XmlAttribute xa && xa.OwnerElement is ItemBase p3)
            {
                p3.OnPropertyChanged(xa, xa.Name);

            }

        }

        /// <summary>
        /// An element removed from an ItemBase outside undo is handled by the old parent's name.
        /// BaselinePoints and RightsRelationalPersons only notify the parent, and other parents
        /// record an undoable removal. Otherwise a removed ItemBase drops its DataTable row, and a
        /// removed attribute notifies its item and SysAD.Info.
        /// </summary>
        private void CDocument_NodeRemoved(object sender, XmlNodeChangedEventArgs e)
        {
            if (!isUndo && DocumentElement != null && e.OldParent is ItemBase t1 &&e.Node is XmlElement)
            {
                switch (e.OldParent.Name)
                {
                    case "BaselinePoints":
                   
                      // Removing a point from BaselinePoints is not recorded for undo; the
                      // collection is notified with the removed element's name.
                      t1.OnPropertyChanged(t1, e.Node.Name);

                        break;

                    case "RightsRelationalPersons":
                        // The fixed name "RemoveChild" is sent instead of the removed element's
                        // name.
                        t1.OnPropertyChanged(t1, "RemoveChild");
                        break;
                    default:
                    // Keeping parent and element lets Undo append the element back.
                    SetUndoHistory(new XmlHistoryRemoveElement(e.OldParent, (XmlElement)e.Node));
              
                    SysAD.Info.OnPropertyChanged(e.OldParent, e.OldParent.LocalName);
                    break;
                }
                
              
            }
     
          
            else if (e.Node is ItemBase)
            {
                // Reached for a removed ItemBase when the first branch did not apply, which
                // includes every removal made while isUndo is set.
                switch (e.OldParent.Name)
                {
                    case "RightsRelationalPersons":
                      
                        if (e.OldParent.ParentNode is Land land)
                            land.OnPropertyChanged(land, "RightsRelationalPersons");
                        break;
                    case "Lands":   // 元に戻して外した土地・関係者の行を消す（選択行の削除と同じ）
                        // Select returns rows whose ID column equals the removed land's ID, and
                        // [0] takes the first. An empty result makes [0] throw, so the row must be
                        // in the table.
                        Lands.Table.Rows.Remove(Lands.Table.Select($"[ID] = '{((Land)e.Node).ID}'")[0]);
                        break;
                    case "Persons":
                        // Same lookup as for lands, against the Persons table.
                        Persons.Table.Rows.Remove(Persons.Table.Select($"[ID] = '{((Person)e.Node).ID}'")[0]);
                        break;
                    default:
                        
                        break;
                }
            }
            else if (e.Node is XmlAttribute && e.OldParent is ItemBase p1)
            {
                p1.OnPropertyChanged(p1, e.Node.Name);
                SysAD.Info.OnPropertyChanged(p1, e.Node.Name);   // 消した属性（空にした値）も一覧の行に映す
           
            }
            
        }

        #endregion

        /// <summary>
        /// Reverses the last UndoHistory entry; an empty history does nothing. A group is replaced
        /// by its items and Undo runs once per item, each call taking the current last entry. So a
        /// group [a, b, c] is undone as c, then b, then a. Single entries are reversed with isUndo
        /// set, removed from the history, and then SysAD.Info and HasHistory listeners are
        /// notified.
        /// </summary>
        public void Undo()
        {
            if (UndoHistory.Count > 0)
            {
                XmlHistory lastUndo = UndoHistory[UndoHistory.Count - 1];
                if (lastUndo is XmlHistoryGroup group)
                {
                    // まとめた変更は記録に戻して一件ずつ戻す
                    UndoHistory.Remove(group);
                    UndoHistory.AddRange(group.Items);
                    foreach (XmlHistory item in group.Items) Undo();
                }
                else if (lastUndo is XmlHistoryAppendElement)
                {
                    // Set before the entry's own Undo so the node events it raises take the undo
                    // paths in the handlers.
                    isUndo = true;
                    XmlHistoryAppendElement xhan = (XmlHistoryAppendElement)lastUndo;
                    xhan.Undo();
                    UndoHistory.Remove(lastUndo);
                    SysAD.Info.OnPropertyChanged(xhan.OldParent, xhan.ChangeName);
                    OnPropertyChanged("HasHistory");
                    isUndo = false;
                }
                else if (lastUndo is XmlHistorySetAttribute)
                {
                    isUndo = true;
                    XmlHistorySetAttribute xhsa = (XmlHistorySetAttribute)lastUndo;
                    xhsa.Undo();
                    UndoHistory.Remove(lastUndo);
                    (xhsa.OldParent as XmlElementEX)?.OnPropertyChanged(xhsa.OldParent, xhsa.ChangeName);
                    SysAD.Info.OnPropertyChanged(xhsa.OldParent, xhsa.ChangeName);
                    OnPropertyChanged("HasHistory");
                    isUndo = false;
                }
                else if (lastUndo is XmlHistoryRemoveElement)
                {
                    isUndo = true;
                    XmlHistoryRemoveElement xhre = (XmlHistoryRemoveElement)lastUndo;
                    xhre.Undo();
                    UndoHistory.Remove(lastUndo);
                    SysAD.Info.OnPropertyChanged(xhre.OldParent, xhre.ChangeName);
                    OnPropertyChanged("HasHistory");
                    isUndo = false;

                }

            }
        }
        
        /// <summary>
        /// Builds a new, empty report: an XML declaration, a SiteInformation root with a fresh ID,
        /// and empty Lands, Persons, Points and Lots children. The casts work because
        /// CreateElement(string) calls the override below. The Lands, Lots, Points and Persons
        /// getters depend on these children existing.
        /// </summary>
        public CDocument():this(new System.Data.DataSet())
        {
            XmlDeclaration dec = CreateXmlDeclaration("1.0", "UTF-8", null);
         
            SiteInformation si = (SiteInformation)CreateElement("SiteInformation");
          
            // The declaration is appended before the root because it must be the document's first
            // node.
            AppendChild(dec);
            AppendChild(si);
            si.SetAttribute("ID", Guid.NewGuid().ToString());

            Lands lands = (Lands)CreateElement("Lands");
            si.AppendChild(lands);
            Persons persons = (Persons)CreateElement("Persons");
            si.AppendChild(persons);
            PointSIMACollection points = (PointSIMACollection)CreateElement("Points");
            si.AppendChild(points);
            Lots lots = (Lots)CreateElement("Lots");
            si.AppendChild(lots);
            // Default suffixes for the Lots collection are A and B.
            lots.SetAttributeHelper("求積地接尾", "A");
            lots.SetAttributeHelper("残地接尾", "B");

        }


        public Guid ID
        {
            get {
                // Guid.NewGuid() is evaluated on every read as the fallback argument; SelfCheck
                // and the default constructor store an ID on the root.
                return Information.GetAttributeHelper<Guid>("ID", Guid.NewGuid());
            }
           
        }

        public DataSet DSet { get { return _dset; } }

        /// <summary>
        /// True only while the directory constructor loads Data.XML and removes UsedPoint elements.
        /// </summary>
        public bool IsLoading { get { return _loading; } }

        protected bool _loading = false;

        /// <summary>
        /// Loads SystemFiles/Data.XML under the directory if the file exists; otherwise the
        /// document stays without a root element. It then clears CPoint.Collection and removes
        /// every UsedPoint element that has no Name attribute.
        /// </summary>
        public  CDocument(DocumentDirectory directory):this(new DataSet())
        {
            _loading = true;
            string fileName = directory.Combine(new string[] { "SystemFiles", "Data.XML" });
            if (System.IO.File.Exists(fileName)) Load(fileName);
            // CPoint.Collection is reached through the type, so it is shared state and is emptied
            // each time a document is opened.
            TargetObject.CPoint.Collection.Clear();

            //UsedPointが削除されない不具合の対応
            var nl = SelectNodes("//UsedPoint[not(@Name)]");
            foreach (var item in nl)
            {
                (item as XmlNode).ParentNode.RemoveChild(item as XmlNode);
            }
            
            _loading = false;
        }
        /// <summary>
        /// With a directory, saves to that directory's SystemFiles/Data.XML; with the default empty
        /// string, saves under SysAD.Info.DocumentDirectory. The first History entry in
        /// SysAD.Info.UsedList whose DirectoryPath equals that directory gets this document's ID,
        /// 工事番号 and 名称, and the used list is saved. Both history lists are then cleared, so undo
        /// cannot reach past a save.
        /// </summary>
        public void SaveDocument(string ParentDirectoryPath = "")
        {
            try
            {
                if (ParentDirectoryPath != "")
                {
                    this.Save(System.IO.Path.Combine(ParentDirectoryPath, "SystemFiles", "Data.XML"));
                    // DirectoryPath is compared as an exact string, so the path passed in must be
                    // written exactly as the stored one.
                    XmlNodeList xnl = SysAD.Info.UsedList.SelectNodes("//History[@DirectoryPath=\"" + ParentDirectoryPath + "\"]");
                    if (xnl.Count > 0)
                    {
                        if (xnl[0] is UsedHistory uh)
                        {
                            uh.ID = ID;
                            uh.工事番号 = Information.工事番号;
                            uh.名称 = Information.名称;
                            SysAD.Info.UsedList.SaveDocument("");
                        }

                    }

                }
                else
                {
                    this.Save(SysAD.Info.DocumentDirectory.Combine(new string[] { "SystemFiles", "Data.XML" }));
                    // The path built by Combine from a single empty segment is what DirectoryPath
                    // is compared with in this branch.
                    string directoryPath = SysAD.Info.DocumentDirectory.Combine(new string[] { "" });
                    XmlNodeList xnl = SysAD.Info.UsedList.SelectNodes("//History[@DirectoryPath=\"" + directoryPath + "\"]");
                    if (xnl.Count > 0)
                    {
                        if (xnl[0] is UsedHistory uh)
                        {
                            uh.ID = ID;
                            uh.工事番号 = Information.工事番号;
                            uh.名称 = Information.名称;
                            SysAD.Info.UsedList.SaveDocument("");
                        }

                    }
                }
                _history.Clear();
                _undoHistory.Clear();

                // IsChanged and HasHistory are raised so bindings see the cleared history.
                SysAD.Info.OnPropertyChanged(this, "IsChanged");
                SysAD.Info.OnPropertyChanged(this, "HasHistory");
              
            }
            catch
            {
                throw;
            }

        }
        
        /// <summary>
        /// True when any ControlPoint, Point, Land or WitnessPhoto element has the Guid in one of
        /// the listed photo attributes. The Guid is written in its default hyphenated lowercase
        /// form, so stored values must match that text exactly. Photo.IsUsed calls this.
        /// </summary>
        public bool UsedPhotoID(Guid id)
        {
            if (SelectNodes(string.Format("//ControlPoint[@遠景ID='{0}']",id)).Count > 0) return true;
            if (SelectNodes(string.Format("//ControlPoint[@近景ID='{0}']", id)).Count > 0) return true;
            if (SelectNodes(string.Format("//Point[@遠景ID='{0}']", id)).Count > 0) return true;
            if (SelectNodes(string.Format("//Point[@近景ID='{0}']", id)).Count > 0) return true;
            if (SelectNodes(string.Format("//Point[@立会ID='{0}']", id)).Count > 0) return true;
            if (SelectNodes(string.Format("//Land[@現況ID='{0}' or @立会ID='{0}' or @調査図ID='{0}'] | //WitnessPhoto[@立会ID='{0}']", id)).Count > 0) return true;
            return false;
        }

        /// <summary>
        /// Load and CreateElement(string) both pass through here, so known names come back as typed
        /// classes while prefix and namespace are ignored. Unknown names fall back to plain
        /// elements. The element named Points becomes PointSIMACollection and Point becomes
        /// PointSIMA. BaselinePoints, AuxiliaryControlPoints and Monuments all use
        /// UsedPointCollection and differ only in the name passed.
        /// </summary>
        public override XmlElement CreateElement(string prefix, string localName, string namespaceURI)
        {
            switch (localName)
            {
                case "SiteInformation":
                    return new SiteInformation(this);
                case "Lands":
                    return new Lands(this);
                case "Land":
                    return new Land(this);
                case "ReferencePointSurveyInfo":
                    return new ReferencePointSurveyInfo(this);
                case "ParcelSurveyInfo":
                    return new ParcelSurveyInfo(this);
                case "Notices":
                    return new Notices(this);
                case "UsedPoint":
                    return new UsedPoint(this);
                case "Lots":
                    return new Lots(this);
                case "Lot":
                    return new Lot(this);
                case "AnotherNecessaryItem":
                    return new AnotherNecessaryItem(this);
                case "Detail":
                    return new Detail(this);
                case "ControlPoints":
                    return new ControlPoints(this);
                case "ControlPoint":
                    return new ControlPoint(this);
                case "Persons":
                    return new Persons(this);
                case "Person":
                    return new Person(this);
                case "Points":
                    return new PointSIMACollection(this);
                case "Point":
                    return new PointSIMA(this);
                case "StructurePoint":
                    return new StructurePoint(this);
                case "RegistrationCause":
                    return new RegistrationCause(this);
                case "RightsHolderInfo":
                    return new RightsHolderInfo(this);
                case "RightsRelationalPersons":
                    return new RightsRelationalPersons(this);
                case "Cause":
                    return new Cause(this);
                case "InvestigationDatas":
                    return new InvestigationDatas(this);
                case "InvestigationData":
                    return new InvestigationData(this);
                case "DocumentsUsedforInvestigation":
                    return new DocumentsUsedforInvestigation(this);
                case "RelatedDocument":
                    return new RelatedDocument(this);
                case "BaselinePoints":
                    return new UsedPointCollection(this, "BaselinePoints");
                case "AuxiliaryControlPoints":
                    return new UsedPointCollection(this, "AuxiliaryControlPoints");
                case "Monuments":
                    return new UsedPointCollection(this, "Monuments");
                case "WitnessPhoto":
                    return new WitnessPhoto(this);
            }
            return base.CreateElement(prefix, localName, namespaceURI);
        }

        /// <summary>
        /// Sends document-level notifications to SysAD.Info, with this document as sender.
        /// </summary>
        public override void OnPropertyChanged(string PropertyName)
        {
            SysAD.Info.OnPropertyChanged(this, PropertyName);
        }

        /// <summary>
        /// Null when there is no root or the root is not a SiteInformation.
        /// </summary>
        public SiteInformation Information { get { return DocumentElement as SiteInformation; } }
        /// <summary>
        /// These getters take the first descendant with the tag name; an XmlNodeList index past the
        /// end returns null, so a missing element gives null.
        /// </summary>
        public Lands Lands {  get { return DocumentElement.GetElementsByTagName("Lands")[0] as Lands; } }
        public Lots Lots { get { return DocumentElement.GetElementsByTagName("Lots")[0] as Lots; } }
        public PointSIMACollection Points {  get { return DocumentElement.GetElementsByTagName("Points")[0] as PointSIMACollection; } }
        public Persons Persons { get { return DocumentElement.GetElementsByTagName("Persons")[0] as Persons; } }
        /// <summary>
        /// Reading this can change the document: when no Detail exists anywhere, a new one is
        /// appended to the root, which raises NodeInserted, and that one is returned.
        /// </summary>
        public Detail Detail {
            get {
                XmlNodeList xnl = DocumentElement.SelectNodes("//Detail");
                if (xnl.Count == 0)
                {
                    Detail dt = new Detail(this);
                    DocumentElement.AppendChild(dt);
                    return dt;
                }
                else
                {
                    return xnl[0] as Detail;
                }
                
            } }
    }

	
}
