/*
 * Keeps an XML report document and editable DataTables in step for land parcels and for the
 * persons involved. Lands and Persons create their table from a named table design the first time
 * it is read, fill one row per Land or Person child by converting attributes per column type, and
 * put the table into the document's DataSet. When a row changes, the handlers apply its values to
 * the element with the same ID, or append a new element, and merge the undo entries into one step;
 * when a row is deleted, the handlers remove that element. Land and Person also write their own
 * property changes back into the row, and use the flags _SetPropertyChanging and _loading so the
 * echoed change is not applied to the XML a second time. LandComparer orders lands by the numbers
 * in their lot number for the neighbour list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Data;

namespace SiteSurveyReportMaker.ReportDocument
{
    /// <summary>
    /// 複数個の要素を納めるコレクターの基礎クラス
    /// </summary>
    public abstract class ItemCollectionBase : ItemBase
    {

        /// <summary>
        /// Backing table for the derived collection's Table property; it stays null until that
        /// getter first runs. Lands.SetTableData uses this field directly, so Lands.Table must be
        /// read before it is called.
        /// </summary>
        protected DataTable mvarTable;

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="localname">要素名</param>
        public ItemCollectionBase(string localname, XmlDocument doc) : base(localname, doc)
        {


        }

        /// <summary>
        /// A collection element has no identity of its own, so its key is null, while Land and
        /// Person return their ID.
        /// </summary>
        public override object GetKey()
        {
            return null;
        }
        /// <summary>
        /// 要素名とIDを指定して、XmlElementを得る
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public XmlElement GetElement(string ClassName, Guid ID)
        {
            // The path starts with "//", so the search covers the whole owner document, not just
            // this element's children. The Guid is formatted in its default hyphenated form, so an
            // ID attribute written in another format is not matched. Only the first match is
            // returned; with no match the result is null.
            XmlNodeList nl = SelectNodes(string.Format("//{0}[@ID='{1}']", ClassName, ID));
            if (nl.Count > 0) return (XmlElement)nl[0];
            return null;
        }

        /// <summary>
        /// String overload: the ID text goes into the path exactly as given, so it must match the
        /// stored attribute character for character.
        /// </summary>
        protected XmlElement GetElementByID(string ClassName, string ID)
        {
            XmlNodeList nl = SelectNodes("//" + ClassName + "[@ID='" + ID + "']");
            if (nl.Count > 0) return (XmlElement)nl[0];
            return null;
        }
    }


    /// <summary>
    /// Container of Land elements. Its Table is built from the "土地一覧" design as a table named
    /// "Land", with one row per land.
    /// </summary>
    public class Lands : ItemCollectionBase
    {
        public Lands(XmlDocument doc) : base("Lands", doc)
        {

        }

        public System.Data.DataTable Table
        {
            get
            {
                if (mvarTable == null)
                {

                    // The design's CreateTable supplies the columns; the rows are added separately
                    // by SetTableData.
                    mvarTable = SysAD.Info.DataDesigns.GetTableDesign("土地一覧").CreateTable("Land");
                    // Making ID the primary key lets Land find its own row with Rows.Find(ID), and
                    // makes Rows.Add throw when a second row has an ID that is already present.
                    mvarTable.PrimaryKey = new System.Data.DataColumn[] { mvarTable.Columns["ID"] };


                }

                return mvarTable;
            }

        }

        /// <summary>
        /// Builds rows from Land children: every child when nodes is null, otherwise only the nodes
        /// passed in. Each table column is filled by converting the land's value according to the
        /// column's type name.
        /// </summary>
        public void SetTableData(System.Collections.IEnumerable nodes = null)   // nodes: 元に戻して入れ直した土地だけ行にする
        {
            // Lands whose row could not be added are collected here and removed only after the
            // loop, because removing children while ChildNodes is being enumerated would disturb
            // that enumeration.
            System.Collections.Generic.List<XmlNode> lostNodes = new System.Collections.Generic.List<XmlNode>();
            foreach (XmlNode node in nodes ?? ChildNodes)
            {
                Land land;
                // Children that are not Land elements produce no row.
                if ((land = node as Land) != null)
                {
                    DataRow row = mvarTable.NewRow();

                    foreach (DataColumn column in mvarTable.Columns)
                    {
                        // DataType.Name gives the short type name, such as "Int32" for an int
                        // column, and this name picks the conversion.
                        switch (column.DataType.Name)
                        {
                            // An ID attribute that does not parse as a Guid leaves the cell DBNull
                            // instead of failing the row.
                            case "Guid":
                                Guid gKey;
                                if (Guid.TryParse(land.GetAttribute(column.ColumnName), out gKey))
                                    row[column.ColumnName] = gKey;
                                else
                                    row[column.ColumnName] = DBNull.Value;
                                break;

                            // Numeric text such as "12.5" becomes 12.5; text that is missing or
                            // does not parse becomes 0.
                            case "Decimal":
                                decimal decVal;
                                if (decimal.TryParse(land.GetAttribute(column.ColumnName), out decVal))
                                    row[column.ColumnName] = decVal;
                                else
                                    row[column.ColumnName] = 0;
                                break;
                            // Integer text is parsed the same way as decimals, so a value like
                            // "3.0" fails to parse and is stored as 0.
                            case "Int32":

                                int intVal;
                                if (int.TryParse(land.GetAttribute(column.ColumnName), out intVal))
                                    row[column.ColumnName] = intVal;
                                else
                                    row[column.ColumnName] = 0;
                                break;
                            // bool.TryParse accepts only "True" or "False", in any letter case, so
                            // an attribute of "1" becomes false.
                            case "Boolean":

                                bool bval;
                                if (bool.TryParse(land.GetAttribute(column.ColumnName), out bval))
                                    row[column.ColumnName] = bval;
                                else
                                    row[column.ColumnName] = false;
                                break;

                            // String cells go through Land.GetValue, which reads survey columns
                            // from child elements; for example "基準点使用機器" comes from the 使用機器
                            // attribute of ReferencePointSurveyInfo.
                            case "String":
                                row[column.ColumnName] = land.GetValue(column.ColumnName);
                                break;
                            // Reads the text of the child element named after the column. Only
                            // when exactly one such child exists is its text used; none or several
                            // give an empty string.
                            case "LongText":

                                XmlNodeList nl = land.SelectNodes(column.ColumnName);
                                if (nl.Count == 1)
                                {
                                    row[column.ColumnName] = nl[0].InnerText;

                                }
                                else
                                {
                                    row[column.ColumnName] = "";


                                }
                                break;

                            // Any other column type receives the raw attribute string.
                            default:
                                row[column.ColumnName] = land.GetAttribute(column.ColumnName);
                                break;

                        }

                    }
                    try
                    {
                        // Add can throw, for example when the ID key already exists in the table;
                        // the catch below decides what happens to the land.
                        mvarTable.Rows.Add(row);
                    }
                    catch (System.Exception ex)
                    {

                        switch (ex.HResult)
                        {

                            // Only a failure with this exact HResult marks the land for removal
                            // from the XML. Any other failure is only written to the console, and
                            // the element stays with no row.
                            case unchecked ((int)0x8013192A):
                                lostNodes.Add(land);
                                break;
                        }
                        System.Console.WriteLine(ex.Message);

                    }
                }
            }

            foreach (XmlNode node in lostNodes)
            {

                RemoveChild(node);

            }

            // Only a full load registers the table in the DataSet. A partial reload adds rows to
            // the table that is already registered, and because a DataTable can belong to just one
            // DataSet, adding it again would throw.
            if (nodes == null) (OwnerDocument as CDocument).DSet.Tables.Add(mvarTable);
        }

        public SiteSurveyReportMaker.TargetObject.CLand GetLand(Guid gID)
        {
            // Searches the whole document for Land elements with this ID and wraps the element in
            // a CLand only when exactly one matches; no match or several matches give null.
            XmlNodeList xnl = SelectNodes(string.Format("//Land[@ID='{0}']", gID));
            if (xnl.Count == 1)
            {
                return new TargetObject.CLand((Land)xnl[0]);
            }
            return null;
        }

        public Land GetLandElement(Guid gID)
        {
            // Same search as GetLand, but returns the element itself; a match that is not of type
            // Land also gives null.
            XmlNodeList xnl = SelectNodes(string.Format("//Land[@ID='{0}']", gID));
            if (xnl.Count == 1)
            {
                return xnl[0] as Land;
            }
            return null;
        }

        public void OnTableNewRow(object sender, DataTableNewRowEventArgs e)
        {


        }
        /// <summary>
        /// Applies an edited row to the Land with the same ID, or appends a new Land when none has
        /// it. The undo count taken before the change lets GroupUndoHistory merge every entry
        /// recorded since then into one undo step.
        /// </summary>
        public void OnRowChanged(object sender, DataRowChangeEventArgs e)
        {

            foreach (XmlNode node in ChildNodes)
            {
                Land land;
                if ((land = node as Land) != null)

                {
                    try
                    {
                        // The Guid cast throws when the ID cell is DBNull or not a Guid. The catch
                        // below shows the error and moves on to the next child, so such a row ends
                        // up appended as a new land.
                        if (land.ID == (Guid)(e.Row["ID"]))
                        {
                            int count = Document.UndoHistory.Count;
                            if (e.Action != DataRowAction.Add) land.RowValueChange(e.Row);   // 開いた時の行の読込は書き戻さない
                            Document.GroupUndoHistory(count);  // 一行の編集は一度に元に戻す
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        MinoLia.MsgBox.Show(ex, "");
                    }

                }

            }
            int added = Document.UndoHistory.Count;
            // The Land(doc, row) constructor copies the row's values into the new element before
            // it is appended.
            AppendElement(new Land(this.OwnerDocument, e.Row));
            Document.GroupUndoHistory(added);  // 足した行は一度で元に戻す



        }
        /// <summary>
        /// Removes the first Land child whose ID equals the deleted row's ID, and at most one
        /// element. A row with no matching land leaves the XML unchanged.
        /// </summary>
        public void OnRowDeleting(object sender, DataRowChangeEventArgs e)
        {
            foreach (XmlNode node in ChildNodes)
            {
                Land land;
                if ((land = node as Land) != null)
                {
                    try
                    {
                        if (land.ID == (Guid)(e.Row["ID"]))
                        {
                            RemoveChild(land);
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        MinoLia.MsgBox.Show(ex, "");
                    }
                }
            }

        }



    }


    /// <summary>
    /// XML "Person" element tied to one row of the persons table. Writes through SetAttributeHelper
    /// go to both the row and the XML, and edits made in the table come back through
    /// Table_ColumnChanged.
    /// </summary>
    public class Person : ItemBase
    {
        public Person(System.Xml.XmlDocument doc) : base("Person", doc)
        {

        }

        /// <summary>
        /// Builds a person from an existing row. _row is set before RowValueChange, so the override
        /// sees the row already holds each value and only writes the XML. This constructor does not
        /// subscribe to the table's ColumnChanged event; the Row setter does.
        /// </summary>
        public Person(System.Xml.XmlDocument doc, DataRow row) : base("Person", doc)
        {
            _row = row;
            this.RowValueChange(row);
            PropertyChanged += Person_PropertyChanged;   // 元に戻した値を行に映す（開いた時の関係者と同じ）

        }

        public override object GetKey()
        {
            return ID;
        }

        /// <summary>
        /// Row this person mirrors; it is null for a person made with the document-only constructor
        /// until Row is assigned.
        /// </summary>
        private DataRow _row;

        //DataTableに自分の情報を反映させる際にその変更をWatchしないようにするため。
        //SetArttributeHelperで判定
        public DataRow Row
        {
            get { return _row; }
            // Assigning a row also subscribes this person to the row's table ColumnChanged event,
            // which reports every row, and to its own PropertyChanged event.
            set
            {
                _row = value;
                _row.Table.ColumnChanged += Table_ColumnChanged;
                PropertyChanged += Person_PropertyChanged;
            }
        }

        //元に戻した属性を行に映す（行と同じ値の時、削除した行には何もしない）
        private void Person_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Writes only when the row is still attached, has a column with this name, and its
            // text differs from the attribute string. For example, when an undo restores 氏名 to "A"
            // while the cell holds "B", the cell becomes "A". _loading is set around the write so
            // Table_ColumnChanged ignores the change it causes and does not send it back into the
            // XML.
            if (_row.RowState != DataRowState.Detached && _row.Table.Columns.Contains(e.PropertyName) && !Equals(_row[e.PropertyName].ToString(), GetAttributeHelper<string>(e.PropertyName)))
            {
                _loading = true;
                _row[e.PropertyName] = GetAttributeHelper<string>(e.PropertyName);
                _loading = false;
            }
        }

        public override void SetAttributeHelper(string Name, object value, params string[] alias)
        {

            //DataTableに登録された行が引数値と違っている時には更新する。（Tableを更新した時に、再び反応しないために必要）
            //無条件に上書きすると再び下で呼ばれて無限ループになるので
            if (_row != null)
            {
                // object.Equals compares the boxed values, so equal Guids or equal strings skip
                // the write, but a string "1" against an int 1 counts as different.
                if (!Equals(_row[Name], value))
                {
                    _row[Name] = value;

                }

            }

            //DataTableの変化に基づいて下位の時には自分と整合を取り、各要素、属性を展開するのみ。
            base.SetAttributeHelper(Name, value, alias);


        }


        /// <summary>
        /// True while a row cell is being written on this person's behalf, both here and during
        /// Persons.SetTableData. It keeps Table_ColumnChanged from copying that write back into the
        /// XML.
        /// </summary>
        private bool _loading = false;
        public bool Loading { get { return _loading; } set { _loading = value; } }

        /// <summary>
        /// The event fires for every row of the shared table, so the handler acts only for this
        /// person's own row.
        /// </summary>
        private void Table_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            if (!_loading && e.Row == _row)
            {
                switch (e.Column.ColumnName)
                {

                    // "No" and "ComboView" are never copied from the table into the person.
                    case "No":
                        break;
                    case "ComboView":
                        break;

                    default:
                        // SetAttributeHelper finds the row already holds the new value and skips
                        // the row write, so the call only updates the XML and does not trigger
                        // another column change.
                        SetAttributeHelper(e.Column.ColumnName, e.Row[e.Column.ColumnName]);
                        break;

                }


            }

        }

        /// <summary>
        /// Copies only the listed columns from the row into the XML; any other column is ignored.
        /// An exception on one column is written to the console and the remaining columns are still
        /// copied.
        /// </summary>
        public void RowValueChange(DataRow row)

        {
            foreach (System.Data.DataColumn dc in row.Table.Columns)
            {
                try
                {
                    switch (dc.ColumnName)
                    {

                        case "No":   // 行へは書き戻さない
                            // Calling the base method writes "No" to the XML without touching the
                            // row, so a row number is never pushed back into the table.
                            base.SetAttributeHelper(dc.ColumnName, row[dc.ColumnName]);
                            break;
                        case "ID":
                        case "氏名":
                        case "住所":
                        case "連絡先":
                        case "現所有者氏名":
                        case "現所有者住所":
                        case "現所有者の関係":
                        case "本人確認方法":
                        case "立会者氏名":
                        case "立会者住所":
                        case "立会者連絡先":
                        case "立会者の関係":
                        case "立会者の詳細":
                            // These go through the override, but since the values come from the
                            // same row, the equality check normally finds nothing to write back.
                            this.SetAttributeHelper(dc.ColumnName, row[dc.ColumnName]);
                            break;

                    }

                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);

                }

            }

        }

        public Guid ID
        {
            get { return GetAttributeHelper<Guid>("ID"); }
            set { this.SetAttributeHelper("ID", value); }
        }
        public int No
        {

            // A missing No reads as 0.
            get { return GetAttributeHelper<int>("No", 0); }
        }

        public string 氏名
        {
            get { return GetAttributeHelper<string>("氏名"); }
        }

        

        public override string ToString()
        {
            // D4 pads the number to at least four digits: No 7 with 氏名 "X" gives "0007:X", while
            // 12345 stays five digits.
            return string.Format("{0:D4}:{1}", No, 氏名);

        }

        public string 立会者の関係
        {
            get { return GetAttributeHelper<string>("立会者の関係"); }
            set { SetAttributeHelper("立会者の関係", value); }
        }

        public string 立会者の詳細
        {
            get { return GetAttributeHelper<string>("立会者の詳細"); }
            set { SetAttributeHelper("立会者の詳細", value); }
        }


        public string 本人確認方法
        {
            get { return GetAttributeHelper<string>("本人確認方法"); }
            set { SetAttributeHelper("本人確認方法", value); }
        }


    }


    /// <summary>
    /// Container of Person elements. Its Table comes from the "関係者一覧" design as a table named
    /// "Persons".
    /// </summary>
    public class Persons : ItemCollectionBase
    {

        public Persons(XmlDocument doc) : base("Persons", doc)
        {

        }
        public System.Data.DataTable Table
        {
            get
            {
                if (mvarTable == null)
                {

                    // Unlike Lands, the first read fills the rows with No numbering starting at 1
                    // and registers the table in the DataSet all at once.
                    mvarTable = SysAD.Info.DataDesigns.GetTableDesign("関係者一覧").CreateTable("Persons");
                    SetTableData(ChildNodes, 1);
                    (OwnerDocument as CDocument).DSet.Tables.Add(mvarTable);

                }

                return mvarTable;
            }
        }

        // 関係者の行を作る（開いた時は全員を No 1 から。元に戻して入れ直した関係者はその人だけを元の No で）
        public void SetTableData(System.Collections.IEnumerable nodes, int seq)
        {
                    // seq is the No for the next person; it increases only when a No column is
                    // met, so the persons are numbered in the order of nodes.
                    foreach (XmlNode node in nodes)
                    {

                        Person person;
                        if ((person = node as Person) != null)
                        {
                            DataRow row = mvarTable.NewRow();

                            // The row is bound before any cell is filled, and Loading is set so
                            // that the cell writes during this fill are not copied back into the
                            // XML through Table_ColumnChanged.
                            person.Row = row;
                            person.Loading = true;

                            foreach (DataColumn column in mvarTable.Columns)
                            {
                                switch (column.DataType.Name)
                                {
                                    case "Guid":
                                        Guid gKey;
                                        if (Guid.TryParse(person.GetAttribute(column.ColumnName), out gKey))
                                            row[column.ColumnName] = gKey;
                                        else
                                            row[column.ColumnName] = DBNull.Value;
                                        break;

                                    case "Decimal":
                                        decimal decVal;
                                        if (decimal.TryParse(person.GetAttribute(column.ColumnName), out decVal))
                                            row[column.ColumnName] = decVal;
                                        else
                                            row[column.ColumnName] = 0;
                                        break;

                                    case "Int32":
                                    case "Integer":
                                        // The No column always takes the running sequence and
                                        // overwrites the stored No. For example, three persons
                                        // passed with seq 1 get 1, 2 and 3 in both the attribute
                                        // and the row. The plain SetAttribute call does not go
                                        // through the SetAttributeHelper override, so it does not
                                        // write to the row.
                                        if (column.ColumnName == "No")
                                        {
                                            person.SetAttribute("No", seq.ToString());
                                            row[column.ColumnName] = seq;
                                            seq++;


                                        }
                                        else
                                        {
                                            int i;
                                            // Other integer columns use the stored attribute, and
                                            // text that does not parse becomes 0.
                                            if (int.TryParse(person.GetAttribute(column.ColumnName), out i))
                                                row[column.ColumnName] = i;
                                            else
                                                row[column.ColumnName] = 0;

                                        }

                                        break;

                                    case "String":
                                        row[column.ColumnName] = person.GetAttributeHelper<string>(column.ColumnName);
                                        break;

                                    default:
                                        row[column.ColumnName] = person.GetAttribute(column.ColumnName);

                                        break;


                                }

                            }
                            // Loading is cleared before the row is added, so edits made to the row
                            // afterwards do reach the XML.
                            person.Loading = false;
                            mvarTable.Rows.Add(row);
                        }
                    }
        }

        public void OnTableNewRow(object sender, DataTableNewRowEventArgs e)
        {


        }
        /// <summary>
        /// Unlike Lands, this searches only direct Person children, by a relative path, and applies
        /// the row even when it was just added. A new Person is appended unless exactly one child
        /// matches.
        /// </summary>
        public void OnRowChanged(object sender, DataRowChangeEventArgs e)
        {


            Guid ID = (Guid)e.Row["ID"];
            var xnl = this.SelectNodes(string.Format("Person[@ID='{0}']", ID));
            Person person;
            if (xnl.Count == 1 && (person = xnl[0] as Person) != null)

            {

                try
                {
                    // If RowValueChange throws, the error is shown and execution falls through to
                    // the append below.
                    person.RowValueChange(e.Row);
                    return;
                }
                catch (Exception ex)
                {
                    MinoLia.MsgBox.Show(ex, "");

                }
            }
            int added = Document.UndoHistory.Count;
            // The Person(doc, row) constructor binds the new element to e.Row and copies its
            // values.
            AppendElement(new Person(this.OwnerDocument, e.Row));
            Document.GroupUndoHistory(added);  // 足した行は一度で元に戻す

        }

        /// <summary>
        /// Removes the first Person child whose ID matches the deleted row, and at most one
        /// element.
        /// </summary>
        public void OnRowDeleting(object sender, DataRowChangeEventArgs e)
        {
            foreach (XmlNode node in ChildNodes)
            {
                Person person;
                if ((person = node as Person) != null)
                {
                    try
                    {
                        if (person.ID == (Guid)(e.Row["ID"]))
                        {
                            RemoveChild(person);
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        MinoLia.MsgBox.Show(ex, "");
                    }
                }
            }

        }

    }


    //対象地クラス
    public class Land : HasPictureBase
    {


        //Binderはあくまで外から来る（LandElementは所属の場所も知らない）
        protected SiteSurveyReportMaker.HtmlBinders.HtmlBinder _binder;
        /// <summary>
        /// Subscribes to its own property changes and to the shared SysAD.Info changes, so edits
        /// reach this land's row in the Lands table.
        /// </summary>
        public Land(XmlDocument doc) : base("Land", doc)
        {
            this.PropertyChanged += Land_PropertyChanged;
            SysAD.Info.PropertyChanged += Info_PropertyChanged;

        }

        /// <summary>
        /// True while the land writes into its own table row. RowValueChange checks it and skips
        /// copying the row back into the XML, which stops the round trip.
        /// </summary>
        protected bool _SetPropertyChanging = false;
        private void Info_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Acts only when the event's sender is this same land; other lands ignore the
            // notification.
            if (this.Equals(sender))
            {
                DataRow row = SysAD.Document.Lands.Table.Rows.Find(ID);
                if (row != null)
                {
                    _SetPropertyChanging = true;
                    if (SysAD.Document.Lands.Table.Columns.Contains(e.PropertyName))
                    {
                        // An attribute that is missing is written to the row as DBNull, not as an
                        // empty string.
                        row[e.PropertyName] = HasAttribute(e.PropertyName) ? GetAttributeHelper<string>(e.PropertyName) : (object)DBNull.Value;

                    }

                    _SetPropertyChanging = false;

                }

            }

        }

        private void Land_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {

                // Rows.Find relies on the primary key set in Lands.Table; a land without a row is
                // not synchronised.
                DataRow row = SysAD.Document.Lands.Table.Rows.Find(ID);
                _SetPropertyChanging = true;
                if (row != null)
                {
                    // The sender identifies which element changed. Changes from the survey-info
                    // children go to prefixed columns, for example ParcelSurveyInfo's 使用機器 to
                    // 一筆測量使用機器. Changes from anything else only update 地域区分 and 精度区分.
                    switch (sender)
                    {
                        case ReferencePointSurveyInfo info:
                            switch (e.PropertyName)
                            {
                                case "測地系":
                                    row["測地系"] = info.GetAttributeHelper<string>("測地系"); break;
                                case "使用機器":
                                    row["基準点使用機器"] = info.GetAttributeHelper<string>("使用機器"); break;
                                case "観測方法TS":
                                    row["基準点観測方法TS"] = info.GetAttributeHelper<string>("観測方法TS"); break;
                                case "観測方法GNSS":
                                    row["基準点観測方法GNSS"] = info.GetAttributeHelper<string>("観測方法GNSS"); break;
                                case "観測開始日":
                                    row["基準点観測開始日"] = info.GetAttributeHelper<string>("観測開始日"); break;
                                case "観測終了日":
                                    row["基準点観測終了日"] = info.GetAttributeHelper<string>("観測終了日"); break;
                                case "使用機器適用":
                                    //なし
                                    break;
                            }
                            break;
                        case ParcelSurveyInfo info:
                            switch (e.PropertyName)
                            {
                                case "使用機器":
                                    row["一筆測量使用機器"] = info.GetAttributeHelper<string>("使用機器"); break;
                                case "観測開始日":
                                    row["一筆測量観測開始日"] = info.GetAttributeHelper<string>("観測開始日"); break;
                                case "観測終了日":
                                    row["一筆測量観測終了日"] = info.GetAttributeHelper<string>("観測終了日"); break;
                            }
                            break;
                        default:
                            switch (e.PropertyName)
                            {
                                case "地域区分":
                                    row["地域区分"] = GetAttributeHelper<string>("地域区分"); break;
                                case "精度区分":
                                    row["精度区分"] = GetAttributeHelper<string>("精度区分"); break;

                            }
                            break;



                    }






                }
                _SetPropertyChanging = false;
            }
            catch (Exception ex)
            {
                MinoLia.MsgBox.DebugShow(ex);
            }

        }

        public override object GetKey()
        {
            return ID;
        }
        public Land(XmlDocument doc, DataRow row) : base("Land", doc)
        {
            // _SetPropertyChanging is still false here, so every listed column is copied.
            RowValueChange(row);
            // 元に戻した値を行に映す（開いた時の土地と同じ。行から作っている間に映すと同じ行の土地がもう一つ作られるので、作った後で）
            PropertyChanged += Land_PropertyChanged;
            SysAD.Info.PropertyChanged += Info_PropertyChanged;
        }

        public bool IsSelected
        {
            // Reference equality: only this exact element counts as selected, not another element
            // with the same ID.
            get { return SysAD.Info.SelectedLand != null && ReferenceEquals(SysAD.Info.SelectedLand.Land, this); }
        }

        public RightsRelationalPersons Persons
        {
            get
            {
                // GetElementsByTagName searches all descendants. When none is found, or the first
                // one is not a RightsRelationalPersons, a new one is appended, so reading this
                // property can change the document.
                XmlNodeList nl = GetElementsByTagName("RightsRelationalPersons");
                if (nl.Count != 0)
                {
                    RightsRelationalPersons r;
                    if ((r = nl[0] as RightsRelationalPersons) != null) return r;
                }
                var newElem = new RightsRelationalPersons(OwnerDocument);
                this.AppendChild(newElem);
                return newElem;

            }

        }

        /// <summary>
        /// Holds only the direct RightsHolderInfo children of Persons. It is an empty array, not
        /// null, when there are none.
        /// </summary>
        public RightsHolderInfo[] 権利者一覧
        {
            get
            {

                System.Collections.Generic.List<RightsHolderInfo> holders = new System.Collections.Generic.List<RightsHolderInfo>();

                var persons = Persons;
                if (persons != null)
                {
                    foreach (XmlNode node in persons.ChildNodes)
                    {
                        RightsHolderInfo h;
                        if ((h = node as RightsHolderInfo) != null)
                        {
                            holders.Add(h);

                        }
                    }
                }

                return holders.ToArray();
            }
        }

        public RegistrationCause RegistrationCause
        {

            get
            {
                // This getter follows the same create-on-read rule as Persons: the first read of a
                // land without a RegistrationCause appends one.
                XmlNodeList nl = GetElementsByTagName("RegistrationCause");

                if (nl.Count == 0)
                {
                    RegistrationCause newElem = new RegistrationCause(OwnerDocument);
                    this.AppendChild(newElem);
                    return newElem;
                }
                else
                {

                    return (RegistrationCause)nl[0];
                }
            }
        }
        /// <summary>
        /// 測量図作成年月日
        /// 同じ測量図ならば分筆だとしても、同じ日付になってる。
        /// 求積方法もしかり
        /// </summary>

        public string 地積測量図作成年月日
        {

            get { return GetAttributeHelper<string>("地積測量図作成年月日"); }
            set { SetAttributeHelper("地積測量図作成年月日", value); }
        }

        public string 地積測量図求積方法
        {
            get { return GetAttributeHelper<string>("地積測量図求積方法"); }
            set { SetAttributeHelper("地積測量図求積方法", value); }
        }

        public string 地積測量図整合性内容
        {
            get { return GetAttributeHelper<string>("地積測量図整合性内容"); }
            set { SetAttributeHelper("地積測量図整合性内容", value); }
        }

        /// <summary>
        /// 地積測量図作成年月日と求積方法による測量図のキー。
        /// </summary>
        public string 測量図Key
        {
            // For example, parts "A" and "B" give "A=>B"; when both parts are unset the key is
            // just "=>".
            get { return 地積測量図作成年月日 + "=>" + 地積測量図求積方法; }

        }
 
        public Lot 画地
        {
            get
            {
                // Searches the whole document for the lot whose LandID is this ID and whose
                // LotType is 対象地 or その他. Zero matches or more than one give null.
                var xnl = SysAD.Document.SelectNodes(string.Format("//Lot[@LandID='{0}'][@LotType='対象地' or @LotType='その他']", ID));
                if (xnl.Count == 1)
                {
                    return (Lot)xnl[0];
                }
                return null;
            }
        }

        /// <summary>
        /// 求積地が1個だけのものは含まない
        /// </summary>
        public Lot[] 求積地
        {

            get
            {
                var xnl = SysAD.Document.SelectNodes(string.Format("//Lot[@LandID='{0}'][@LotType='求積地']", this.ID));
                // Fewer than two matching lots give null rather than an empty array, so callers
                // must check for null.
                if (xnl.Count > 1)
                {
                    return SysAD.Document.Lots.GetLotArray(xnl);
                }
                return null;
            }
        }


        /// <summary>
        /// Reverses the column-name mapping used by RowValueChange. Reading the survey-info
        /// properties creates the child element if it is missing, so this method can add elements.
        /// </summary>
        public string GetValue(string Name)
        {
            switch (Name)
            {
                case "測地系":
                    return ReferencePointSurveyInfo.GetAttributeHelper<string>("測地系", "");
                case "基準点使用機器":
                    return ReferencePointSurveyInfo.GetAttributeHelper<string>("使用機器", "");
                case "基準点観測方法TS":
                    return ReferencePointSurveyInfo.GetAttributeHelper<string>("観測方法TS", "");
                case "基準点観測方法GNSS":
                    return ReferencePointSurveyInfo.GetAttributeHelper<string>("観測方法GNSS", "");
                case "基準点観測開始日":
                    return ReferencePointSurveyInfo.GetAttributeHelper<string>("観測開始日", "");
                case "基準点観測終了日":
                    return ReferencePointSurveyInfo.GetAttributeHelper<string>("観測終了日", "");
                case "一筆測量使用機器":
                    return ParcelSurveyInfo.GetAttributeHelper<string>("使用機器", "");
                case "一筆測量観測開始日":
                    return ParcelSurveyInfo.GetAttributeHelper<string>("観測開始日", "");
                case "一筆測量観測終了日":
                    return ParcelSurveyInfo.GetAttributeHelper<string>("観測終了日", "");
                case "備考":
                case "Remarks":
                    return GetTextElement("Remarks", "");
                default:
                    return GetAttributeHelper<string>(Name, "");

            }

        }

        public Land[] 隣接地()
        {
            List<Land> lands = new List<Land>();
            // 画地 runs a document-wide query each time it is read, and it is read again for the
            // neighbour list below.
            if (画地 != null)
            {


                XmlNodeList nl = 画地.隣接地NodeList;


                if (nl != null && nl.Count > 0)
                {


                    foreach (XmlNode node in nl)
                    {
                        long v;
                        // Only neighbour entries whose ID attribute parses as a long are looked
                        // up; the rest are skipped.
                        if (long.TryParse(node.Attributes["ID"].Value, out v))
                        {
                            Lot lot = SysAD.Document.Lots.GetLotElement(v);
                            Land l;
                            // A neighbouring lot with no 対象地 land adds nothing to the result.
                            if ((l = lot.対象地) != null)
                            {
                                lands.Add(l);
                            }
                        }
                    }


                }
            }
            return lands.ToArray();
        }

        /// <summary>
        /// Gathers the neighbours the same way as 隣接地, sorts them with LandComparer and joins their
        /// 地番 with "、". For example, neighbours "5", "12-3" and "12-1" give "12-1、12-3、5".
        /// </summary>
        public string 隣接地番名
        {
            get
            {

                List<Land> lands = new List<Land>();

                if (画地 != null)
                {


                    XmlNodeList nl = 画地.隣接地NodeList;


                    if (nl != null && nl.Count > 0)
                    {


                        foreach (XmlNode node in nl)
                        {
                            long v;
                            if (long.TryParse(node.Attributes["ID"].Value, out v))
                            {
                                Lot lot = SysAD.Document.Lots.GetLotElement(v);
                                Land l;
                                if ((l = lot.対象地) != null)
                                {
                                    lands.Add(l);
                                }


                            }
                        }


                    }
                }
                Land[] neighbors = lands.ToArray();
                Array.Sort(neighbors, new LandComparer());


                System.Collections.Generic.List<string> 地番List = new System.Collections.Generic.List<string>();
                foreach (Land neighbor in neighbors)
                {
                    地番List.Add(neighbor.地番);

                }
                return string.Join("、", 地番List.ToArray());
            }
        }
    

        /// <summary>
        /// Copies the row into the XML unless the change came from this land writing its own row.
        /// Columns that are not listed, and "No", are ignored.
        /// </summary>
        public void RowValueChange(System.Data.DataRow row)

        {
            if (!_SetPropertyChanging)
            {


                foreach (System.Data.DataColumn dc in row.Table.Columns)
                {
                    switch (dc.ColumnName)
                    {
                        case "ID":
                        case "整理番号":
                        case "大字":
                        case "小字":
                        case "地番":
                        case "地目":
                        case "登記面積":
                        case "現況地目":
                        case "現況面積":
                        case "用地面積":
                        case "地積測量図作成年月日":
                        case "地積測量図求積方法":
                        case "地積測量図整合性内容":
                        case "全買収":
                        case "利用状況":
                        case "相続の有無":
                        case "抵当権":
                        case "根抵当権":
                        case "残地面積":
                        case "地域区分":
                        case "精度区分":



                            this.SetAttributeHelper(dc.ColumnName, row[dc.ColumnName]);
                            break;
                        case "備考":
                        case "Remarks":
                            // A DBNull cell gives an empty string through ToString, so clearing 備考
                            // in the table empties the Remarks text.
                            this.SetTextElement("Remarks", row[dc.ColumnName].ToString());
                            break;

                        case "測地系":
                            ReferencePointSurveyInfo.SetAttributeHelper("測地系", row[dc.ColumnName]);
                            break;
                        case "基準点使用機器":
                            ReferencePointSurveyInfo.SetAttributeHelper("使用機器", row[dc.ColumnName]);
                            break;
                        case "基準点観測方法TS":
                            ReferencePointSurveyInfo.SetAttributeHelper("観測方法TS", row[dc.ColumnName]);
                            break;
                        case "基準点観測方法GNSS":
                            ReferencePointSurveyInfo.SetAttributeHelper("観測方法GNSS", row[dc.ColumnName]);
                            break;
                        case "基準点観測開始日":
                            ReferencePointSurveyInfo.SetAttributeHelper("観測開始日", row[dc.ColumnName]);
                            break;
                        case "基準点観測終了日":
                            ReferencePointSurveyInfo.SetAttributeHelper("観測終了日", row[dc.ColumnName]);
                            break;
                        case "一筆測量使用機器":
                            ParcelSurveyInfo.SetAttributeHelper("使用機器", row[dc.ColumnName]);
                            break;
                        case "一筆測量観測開始日":
                            ParcelSurveyInfo.SetAttributeHelper("観測開始日", row[dc.ColumnName]);
                            break;
                        case "一筆測量観測終了日":
                            ParcelSurveyInfo.SetAttributeHelper("観測終了日", row[dc.ColumnName]);
                            break;
                        case "No":
                            break;


                    }


                }
            }


        }

        public Guid ID
        {
            get { return GetAttributeHelper<Guid>("ID"); }
            set { this.SetAttributeHelper("ID", value); }
        }

        public Lot[] Lot
        {
            get
            {

                // Returns every lot linked to this land whatever its LotType; items that are not
                // Lot elements are skipped.
                var xnl = SysAD.Document.Lots.SelectLot(string.Format("//Lot[@LandID='{0}']", this.ID));
                System.Collections.Generic.List<Lot> lots = new System.Collections.Generic.List<Lot>();
                foreach (var xe in xnl)
                {
                    Lot le;
                    if ((le = xe as Lot) != null)
                        lots.Add(le);
                }
                return lots.ToArray();
            }
        }

        public string 大字
        {
            // Defaults to an empty string when unset, while 地番 and 地目 are read with no default.
            get { return GetAttributeHelper<string>("大字", ""); }
            set { SetAttributeHelper("大字", value); }
        }
        public string 小字
        {
            get { return GetAttributeHelper<string>("小字", ""); }
            set { SetAttributeHelper("小字", value); }
        }
        public string 地番
        {
            get { return GetAttributeHelper<string>("地番"); }
            set { SetAttributeHelper("地番", value); }
        }
        public string 地目
        {
            get { return GetAttributeHelper<string>("地目"); }
            set { SetAttributeHelper("地目", value); }
        }
        public string 利用状況
        {
            get { return GetAttributeHelper<string>("利用状況"); }
            set { SetAttributeHelper("利用状況", value); }
        }

        public decimal 登記面積
        {
            get { return GetAttributeHelper<decimal>("登記面積"); }
            set { SetAttributeHelper("登記面積", value); }
        }

        public bool 第三者の権利
        {
            get
            {
                // The non-short-circuit | reads both attributes; the result is true when either
                // 抵当権 or 根抵当権 reads as true.
                return GetAttributeHelper<bool>("抵当権") | GetAttributeHelper<bool>("根抵当権");

            }
        }

        public HtmlBinders.HtmlBinder Binder
        {
            get { return _binder; }
            set
            {
                _binder = value;

            }
        }

        public ReferencePointSurveyInfo ReferencePointSurveyInfo
        {
            get
            {

                // Same create-on-read rule as the other child getters: the first descendant with
                // this tag is used, and the as cast returns null if that node has another type.
                XmlNodeList nl = GetElementsByTagName("ReferencePointSurveyInfo");
                if (nl.Count == 0)
                {
                    ReferencePointSurveyInfo newElem = new ReferencePointSurveyInfo(OwnerDocument);
                    this.AppendChild(newElem);
                    return newElem;
                }
                else
                {

                    return nl[0] as ReferencePointSurveyInfo;
                }

            }

        }
        public ParcelSurveyInfo ParcelSurveyInfo
        {
            get
            {
                // Same create-on-read rule, for the parcel survey data used by the 一筆測量 columns.
                XmlNodeList nl = GetElementsByTagName("ParcelSurveyInfo");
                if (nl.Count == 0)
                {
                    ParcelSurveyInfo newElem = new ParcelSurveyInfo(OwnerDocument);
                    this.AppendChild(newElem);
                    return newElem;
                }
                else
                {
                    return nl[0] as ParcelSurveyInfo;
                }

            }

        }

        public Notices Notices
        {
            get
            {

                // The first read of a land without Notices appends an empty Notices element.
                XmlNodeList nl = GetElementsByTagName("Notices");
                if (nl.Count == 0)
                {
                    Notices newElem = new Notices(OwnerDocument);
                    this.AppendChild(newElem);
                    return newElem;
                }
                else
                {
                    return nl[0] as Notices;
                }

            }

        }

        public AnotherNecessaryItem AnotherNecessaryItem
        {
            get
            {

                // The first read of a land without AnotherNecessaryItem appends an empty one.
                XmlNodeList nl = GetElementsByTagName("AnotherNecessaryItem");
                if (nl.Count == 0)
                {
                    AnotherNecessaryItem newElem = new AnotherNecessaryItem(OwnerDocument);
                    this.AppendChild(newElem);
                    return newElem;
                }
                else
                {
                    return nl[0] as AnotherNecessaryItem;
                }

            }

        }

        public override bool SetPhotograph(string Mode, Photo photo)
        {
            // A photo already used anywhere in the document is refused with a message, and nothing
            // is changed.
            if (SysAD.Document.UsedPhotoID(photo.ID))
            {
                MinoLia.MsgBox.Show("この写真は別の個所で使用されています。解除してください");
                return false;
            }

            switch (Mode)
            {
                case "現況":
                    // A null result leaves 現況 unchanged and returns false; otherwise the new ID
                    // and the photo's 撮影日 text are stored.
                    var gID = SetPhotoSub(現況ID, "現況", ref photo);
                    if (gID == null) return false;
                    現況ID = gID;
                    現況撮影日 = photo.撮影日.ToString();
                    return 現況ID != null;
                case "立会":
                    // When SetPhotoSub returns null, the previous 立会 photo is kept, so true can
                    // mean the old photo is still set.
                    var pID = SetPhotoSub(立会ID, "", ref photo);
                    if (pID != null)
                    {
                        立会ID = pID.Value;
                        立会撮影日 = photo.撮影日.ToString();
                    }
                    return 立会ID != null;
                case "調査図":
                    // Same as 現況, but no date is recorded.
                    var cID = SetPhotoSub(調査図ID, "", ref photo);
                    if (cID == null) return false;
                    調査図ID = cID;
                    return 調査図ID != null;

            }
            // An unknown Mode changes nothing and still returns true.
            return true;
        }
        public override string BaseName
        {
            // The base name always follows 地番, and assignments to it are ignored.
            get => 地番;
            set { }
        }
        public override string UsedType => "現況・立会";
    }



    /// <summary>
    /// Orders lands by lot number: the part before the first "-" is compared first, then the part
    /// after it, both as integers.
    /// </summary>
    public class LandComparer : System.Collections.Generic.IComparer<Land>
    {
        int System.Collections.Generic.IComparer<Land>.Compare(Land x, Land y)
        {
            // A lot number without "-" gives empty parts, which fail to parse and count as 0.
            string x1 = x.地番.IndexOf("-") > -1 ? x.地番.Substring(0, x.地番.IndexOf("-")) : "";
            string y1 = y.地番.IndexOf("-") > -1 ? y.地番.Substring(0, y.地番.IndexOf("-")) : ""; ;
            string x2 = x.地番.IndexOf("-") > -1 ? x.地番.Substring(x.地番.IndexOf("-") + 1) : "";
            string y2 = y.地番.IndexOf("-") > -1 ? y.地番.Substring(y.地番.IndexOf("-") + 1) : ""; ;

            int x1i;
            int y1i;

            // The non-short-circuit & runs both TryParse calls, so both numbers are set (0 when
            // parsing fails) before they are compared. For "3-1" against "12-1" this returns 3 -
            // 12 = -9.
            if (int.TryParse(x1, out x1i) & int.TryParse(y1, out y1i) & x1i != y1i)
            {
                return (x1i - y1i);
            }


            int x2i;
            int y2i;
            // When the first parts are equal, the parts after "-" decide: "12-3" against "12-1"
            // returns 3 - 1 = 2, so "12-1" sorts first.
            if (x1i == y1i && int.TryParse(x2, out x2i) & int.TryParse(y2, out y2i) && x2i != y2i)
            {
                return x2i - y2i;
            }
            // A lot number with a first part that parses and is not 0 sorts before one whose first
            // part is 0, so "12-1" comes before "5", which has no hyphen.
            if (x1i != 0 && y1i == 0)
            {
                return -1;
            }
            if (x1i == 0 && y1i != 0)
            {
                return 1;

            }
            // Any other pair, such as two lot numbers without "-", counts as equal, and Array.Sort
            // leaves the order of equal entries undefined.
            return 0;
        }
    }

    /// <summary>
    /// Container element that adds nothing to ItemCollectionBase beyond its element name
    /// "DocumentsUsedforInvestigation".
    /// </summary>
    public class DocumentsUsedforInvestigation : ItemCollectionBase
    {
        public DocumentsUsedforInvestigation(XmlDocument doc) : base("DocumentsUsedforInvestigation", doc)
        {

        }
    }
}
