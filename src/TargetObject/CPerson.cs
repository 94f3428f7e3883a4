/*
 * Wraps one Person XML element so that its attributes read and write as typed properties, each
 * property going through the element held in _body. A static PersonCollection, created on first
 * use, caches wrappers by Guid. The cache is filled lazily: a lookup that misses scans
 * SysAD.Document.Persons for a matching ID, wraps that element and stores it, so repeated lookups
 * of one ID return the same CPerson instance.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker.TargetObject {
    /// <summary>
    /// 関係者情報オブジェクト
    /// </summary>
    public class CPerson : TargetXmlObject {

        /// <summary>
        /// コレクション
        /// </summary>
        protected static PersonCollection _Collection;

        public CPerson(Person Body)
            : base(Body) {
        }

        /// <summary>
        /// ID
        /// </summary>
        public Guid ID {
            get { return _body.GetAttributeHelper<Guid>("ID"); }
            set { _body.SetAttributeHelper("ID", value); }
        }

        /// <summary>
        /// 番号
        /// </summary>
        public int No {
            // Read-only here, since there is no setter; the value comes only from the element's
            // existing "No" attribute.
            get { return _body.GetAttributeHelper<int>("No"); }
        }

        public override string Name {
            // Name is an alias of 氏名, so both read and write the same "氏名" attribute.
            get { return 氏名; }
            set { 氏名 = value; }
        }

        /// <summary>
        /// 所有者氏名
        /// </summary>
        public string 氏名 {
            get { return _body.GetAttributeHelper<string>("氏名"); }
            set { _body.SetAttribute("氏名", value); }
        }
        /// <summary>
        /// 所有者住所
        /// </summary>
        public string 住所 {
            get { return _body.GetAttributeHelper<string>("住所"); }
            set { _body.SetAttribute("住所", value); }
        }
        /// <summary>
        /// 所有者連絡先
        /// </summary>
        public string 連絡先 {
            get { return _body.GetAttributeHelper<string>("連絡先"); }
            set { _body.SetAttribute("連絡先", value); }
        }
        /// <summary>
        /// 所有者確認方法
        /// </summary>
        public string 本人確認方法 {
            get { return _body.GetAttributeHelper<string>("本人確認方法"); }
            set { _body.SetAttributeHelper("本人確認方法", value); }
        }

        /// <summary>
        /// 現所有者氏名
        /// </summary>
        public string 現所有者氏名 {
            get { return _body.GetAttributeHelper<string>("現所有者氏名"); }
            set { _body.SetAttributeHelper("現所有者氏名", value); }
        }
        /// <summary>
        /// 現所有者住所
        /// </summary>
        public string 現所有者住所 {
            get { return _body.GetAttributeHelper<string>("現所有者住所"); }
            set { _body.SetAttributeHelper("現所有者住所", value); }
        }

        /// <summary>
        /// 立会者氏名
        /// </summary>
        public string 立会者氏名 {
            get { return _body.GetAttributeHelper<string>("立会者氏名"); }
            set { _body.SetAttribute("立会者氏名", value); }
        }
        /// <summary>
        /// 立会者住所
        /// </summary>
        public string 立会者住所 {
            get { return _body.GetAttributeHelper<string>("立会者住所"); }
            set { _body.SetAttribute("立会者住所", value); }
        }
        /// <summary>
        /// 立会者連絡先
        /// </summary>
        public string 立会者連絡先 {
            get { return _body.GetAttributeHelper<string>("立会者連絡先"); }
            set { _body.SetAttribute("立会者連絡先", value); }
        }
        /// <summary>
        /// 立会者の関係
        /// </summary>
        public string 立会者の関係 {
            get { return _body.GetAttributeHelper<string>("立会者の関係"); }
            set { _body.SetAttribute("立会者の関係", value); }
        }

        /// <summary>
        /// XmlElementに変換
        /// </summary>
        public Person Person {
            // Gives back the wrapped element typed as Person, for callers that need the XML node
            // itself.
            get { return _body as Person; }
        }

        public static PersonCollection Collection {
            get {
                // The collection is built on first access and then reused, so entries added
                // through any caller stay cached.
                if (_Collection == null)
                    _Collection = new PersonCollection();

                return _Collection;
            }
        }

        public class PersonCollection : Dictionary<Guid, CPerson> {

            /// <summary>
            /// Looks the ID up in the cache first; on a miss it walks the document's Persons in
            /// order and wraps the first element whose ID matches.
            /// </summary>
            public CPerson GetPersonByID(Guid id) {
                if (ContainsKey(id))
                    return this[id];
                else {
                    // Child nodes that are not Person elements, such as text or comment nodes, are
                    // skipped by the null check below.
                    foreach (XmlNode sub in SysAD.Document.Persons) {
                        SiteSurveyReportMaker.ReportDocument.Person person = sub as Person;
                        if (person != null && person.ID == id) {
                            CPerson p = new CPerson(person);
                            // Caching here means the document scan happens at most once per found
                            // ID.
                            Add(id, p);
                            return p;
                        }
                    }
                    // No element has this ID; nothing is cached, so a later call scans the
                    // document again.
                    return null;
                }
            }


            /// <summary>
            /// Converts a node list into wrappers by ID, dropping nodes that are not Person. For
            /// example, three nodes of which one is not a Person give an array of two; an ID not
            /// found in the document puts a null entry in the array.
            /// </summary>
            public CPerson[] GetPersonObjectArray(XmlNodeList personElements) {
                List<CPerson> persons = new List<CPerson>();
                foreach (XmlNode pe in personElements) {
                    Person p = pe as Person;
                    if (p != null) persons.Add(GetPersonByID(p.ID));
                }
                return persons.ToArray();
            }

        }
    }
}
