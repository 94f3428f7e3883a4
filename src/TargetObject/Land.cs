/*
 * Wraps a Land XML element in an object whose properties read and write its attributes, returning
 * defaults for missing ones; a few properties live on its reference-point and parcel survey child
 * elements instead. Derived members split the lot number at its first hyphen, list the rights
 * holders under Persons, and find neighbouring lands through the lot's neighbour list and the
 * document's Lots table. Neighbours are ordered by LandComparer, which compares main numbers
 * numerically where it can and then branches by a kana order table. A static LandCollection caches
 * wrappers by Guid, building them on demand from the document's Lands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using MinoLia;
using SiteSurveyReportMaker.ReportDocument;


namespace SiteSurveyReportMaker.TargetObject
{
    public class CLand : TargetXmlObject
    {
        /// <summary>
        /// Shared by every CLand and created on the first read of LandDictionary.
        /// </summary>
        protected static LandCollection _landDictionary;

        public CLand(Land Body) : base(Body)
        {
        }

        /// <summary>
        /// Name and 地番 read and write the same 地番 attribute, so a change made through either one is
        /// seen by the other.
        /// </summary>
        [Browsable(false)]
        public override string Name {
            get { return _body.GetAttributeHelper<String>("地番"); }
            set { _body.SetAttributeHelper("地番", value); }
        }

        public string 整理番号 {
            get { return _body.GetAttributeHelper<String>("整理番号"); }
            set { _body.SetAttributeHelper("整理番号", value); }
        }
        /// <summary>
        /// Both survey info elements hold attributes named 使用機器 and 使用機器適用; which element a
        /// property targets decides which survey its value belongs to.
        /// </summary>
        protected ReferencePointSurveyInfo ReferencePointSurveyInfo {
            get { return ((Land)_body).ReferencePointSurveyInfo; }
        }
        protected ParcelSurveyInfo ParcelSurveyInfo {
            get { return ((Land)_body).ParcelSurveyInfo; }
        }

        public string 大字 {
            get { return _body.GetAttributeHelper<String>("大字"); }
            set { _body.SetAttributeHelper("大字", value); }
        }

        public string 小字 {
            get { return _body.GetAttributeHelper<String>("小字"); }
            set { _body.SetAttributeHelper("小字", value); }
        }

        public string 地番 {
            get { return _body.GetAttributeHelper<String>("地番"); }
            set { _body.SetAttributeHelper("地番", value); }
        }

        public string 地目 {
            get { return _body.GetAttributeHelper<String>("地目"); }
            set { _body.SetAttributeHelper("地目", value); }
        }

        public decimal 登記面積 {
            get { return _body.GetAttributeHelper<Decimal>("登記面積"); }
            set { _body.SetAttributeHelper("登記面積", value); }
        }

        public string 現況地目 {
            get { return _body.GetAttributeHelper<string>("現況地目"); }
            set { _body.SetAttributeHelper("現況地目", value); }
        }

        public string 利用状況 {
            get { return _body.GetAttributeHelper<string>("利用状況"); }
            set { _body.SetAttributeHelper("利用状況", value); }
        }

        /// <summary>
        /// Missing attributes read as the supplied default, here なし; 測地系 below defaults to 世界測地系
        /// and is stored on the reference-point survey element, not on the land.
        /// </summary>
        public 地域区分 地域区分 {
            get { return _body.GetAttributeHelper<地域区分>("地域区分", 地域区分.なし); }
            set { _body.SetAttributeHelper("地域区分", value); }
        }

        public 精度区分 精度区分 {
            get { return _body.GetAttributeHelper<精度区分>("精度区分", 精度区分.なし); }
            set { _body.SetAttributeHelper("精度区分", value); }
        }


        public 測地系 測地系 {
            get { return ReferencePointSurveyInfo.GetAttributeHelper<測地系>("測地系", 測地系.世界測地系); }
            set { ReferencePointSurveyInfo.SetAttributeHelper("測地系", value); }
        }

        public string パラメータ {
            get { return _body.GetAttributeHelper<string>("パラメータ", ""); }
            set { _body.SetAttributeHelper("パラメータ", value); }
        }

        public string 任意座標 {
            get { return _body.GetAttributeHelper<string>("任意座標", ""); }
            set { _body.SetAttributeHelper("任意座標", value); }
        }
        public 使用機器 基準点使用機器 {
            get {
                return ReferencePointSurveyInfo.GetAttributeHelper<使用機器>("使用機器", 使用機器.その他);
            }
            set {
                ReferencePointSurveyInfo.SetAttributeHelper("使用機器", value);
            }
        }
        public string 基準点使用機器適用 {
            get { return ReferencePointSurveyInfo.GetAttributeHelper<string>("使用機器適用", ""); }
            set { ReferencePointSurveyInfo.SetAttributeHelper("使用機器適用", value); }
        }
        public 使用機器 一筆地測量使用機器 {
            get {
                return ParcelSurveyInfo.GetAttributeHelper<使用機器>("使用機器", 使用機器.その他);
            }
            set {
                ParcelSurveyInfo.SetAttributeHelper("使用機器", value);
            }
        }
        public string 一筆地測量使用機器適用 {
            get { return ParcelSurveyInfo.GetAttributeHelper<string>("使用機器適用", ""); }
            set { ParcelSurveyInfo.SetAttributeHelper("使用機器適用", value); }
        }

        [MultiLineText(true)] //備考の編集文字列を変更する。
        public string 備考 {
            // Stored as the text of a Remarks child element rather than as an attribute.
            get { return _body.GetTextElement("Remarks", ""); }
            set { _body.SetTextElement("Remarks", value); }
        }

        /// <summary>
        /// Splits 地番 at its first hyphen: 12-3 gives 12 here and 3 from 枝番, while 12 gives 12 here
        /// and an empty branch. Because the test is pos &gt; 0, a value that starts with a hyphen
        /// is not split and is returned whole.
        /// </summary>
        [Browsable(false)]
        public string 本番 {
            get {
                var tmp = this.地番;
                var pos = tmp.IndexOf("-");
                if (pos > 0) {
                    return tmp.Substring(0, tmp.IndexOf("-"));
                }
                else {
                    return tmp;
                }
            }
        }
        [Browsable(false)]
        public string 枝番 {
            get {
                var tmp = this.地番;
                var pos = tmp.IndexOf("-");
                if (pos > 0) {
                    return tmp.Substring(tmp.IndexOf("-") + 1);
                }
                else {
                    return "";
                }
            }
        }


        public bool Compare(Land land)
        {
            return _body == land;
        }
        [Browsable(false)]
        public Land Land {
            get { return _body as Land; }
        }

        [Browsable(false)]
        public RightsRelationalPersons Persons {
            get { return Land.Persons; }
        }
        /// <summary>
        /// Wraps each RightsHolderInfo child of Persons in document order and skips other node
        /// kinds; with no Persons the result is an empty array and the lot number is written to the
        /// console.
        /// </summary>
        [Browsable(false)]
        public CRightsHolderInfo[] 権利者一覧 {
            get {

                var rtn = new List<CRightsHolderInfo>();
                var persons = Persons;

                if (persons != null) {

                    foreach (XmlNode item in persons.ChildNodes) {
                        if (item is RightsHolderInfo holder) {
                            rtn.Add(new CRightsHolderInfo(holder));
                        }


                    }



                }
                else {
                    Console.Write(地番);
                }
                return rtn.ToArray();
            }
        }
        /// <summary>
        /// Parses each neighbour node's ID attribute as a long and looks it up in
        /// SysAD.Document.Lots. Unparsable ids, the lot itself and lots without a 対象地Target are
        /// skipped. The result is sorted with LandComparer; without a 画地 an empty array is
        /// returned.
        /// </summary>
        public CLand[] 隣接地()
        {
            var rtn = new List<CLand>();

            var lot = Land.画地;
            if (lot != null) {
                var neighbors = lot.隣接地NodeList;
                if ((neighbors != null) && (neighbors.Count != 0)) {
                    foreach (XmlNode item in neighbors) {
                        long id;
                        if (long.TryParse(item.Attributes["ID"].Value, out id)) {
                            var rlot = SysAD.Document.Lots[id];
                            if (rlot != null && rlot.ID != lot.ID) {
                                var rland = rlot.対象地Target;
                                if (rland != null) {
                                    rtn.Add(rland);
                                }
                            }
                        }
                    }
                }

                var tmp = rtn.ToArray();
                System.Array.Sort(tmp, new LandComparer());
                return tmp;
          }

            else
            {
                return rtn.ToArray();
            }
        }


        /// <summary>
        /// LandのIDを返す
        /// </summary>
        /// <returns>対象地のID</returns>
        [Browsable(false)]
        public Guid ID {
            get { return _body.GetAttributeHelper<Guid>("ID"); }
        }

        public override object DoCommand(string command, params object[] param)
        {
            return base.DoCommand(command, param);
        }

        /// <summary>
        /// Created lazily; every caller receives the same collection.
        /// </summary>
        public static LandCollection LandDictionary {
            get {
                if (_landDictionary == null) _landDictionary = new LandCollection();
                return _landDictionary;
            }
        }



        /// <summary>
        /// 対象地のIDでソートするためのComparer
        /// </summary>
        public class LandComparer : System.Collections.IComparer
        {
            /// <summary>
            /// Orders by 本番 first and looks at 枝番 only when the main numbers compare equal, so 9
            /// sorts before 10, and 10-ロ sorts after 10-イ.
            /// </summary>
            public int Compare(object x, object y)
            {
                CLand lx = (CLand)x;
                CLand ly = (CLand)y;
                int rc = this.Comp(lx.本番, ly.本番);
                if (rc == 0) {
                    rc = this.伊呂(lx.枝番, ly.枝番);
                }
                return rc;
            }

            public int Comp(string A, string B)
            {
                return this.CompN(A, B);
            }
            /// <summary>
            /// Equal strings give 0, and two integers compare by value. An integer sorts before any
            /// non-integer, so 2 comes before 甲. Two non-integers fall back to string.CompareTo,
            /// which depends on the current culture.
            /// </summary>
            private int CompN(string A, string B)
            {
                if (A == B) return 0;

                bool A数字 = int.TryParse(A, out int nA);
                bool B数字 = int.TryParse(B, out int nB);
                if (A数字 & B数字) return nA.CompareTo(nB);
                if (A数字 && !B数字) return -1;
                if (!A数字 & B数字) return 1;
                return A.CompareTo(B);
            }

            private int 甲乙丙(string A, string B)
            {
                if (A.Length == 0 && B.Length == 0) return 0;
                if (A.Length == 0 && B.Length != 0) return -1;
                if (A.Length != 0 && B.Length == 0) return 1;
                string 甲乙丙 = "甲乙丙丁戊己庚辛壬癸";
                var rA = 甲乙丙.IndexOf(A.Substring(0));
                var rB = 甲乙丙.IndexOf(B.Substring(0));
                if (rA == rB && rA == -1) return this.伊呂(A.Substring(1), B.Substring(1));
                return 0;
            }

            /// <summary>
            /// Empty branches sort first. Each whole string is converted with VbStrConv.Wide and
            /// located in the iroha table; when both are found at different positions the table
            /// order decides, so ハ (2) follows ロ (1). If neither or only one is found, the original
            /// strings go to CompN; if both sit at the same position, the text after the first
            /// character is compared.
            /// </summary>
            public int 伊呂(string A, string B)
            {
                if (A.Length == 0 && B.Length == 0) return 0;
                if (A.Length == 0 && B.Length != 0) return -1;
                if (A.Length != 0 && B.Length == 0) return 1;
                string 伊呂波 = "イロハニホヘトチリヌルヲワカヨタレソツネナラムウヰノオクヤマケフコエテアサキユメミシヱヒモセス";

                string mA = MinoLia.StringFExt.StrConv(A.Substring(0), VbStrConv.Wide);
                string mB = MinoLia.StringFExt.StrConv(B.Substring(0), VbStrConv.Wide);

                var rA = 伊呂波.IndexOf(mA);
                var rB = 伊呂波.IndexOf(mB);
                if (rA == rB && rA == -1) return this.CompN(A, B);
                if (rA == rB && rA > -1) return this.CompN(A.Substring(1), B.Substring(1));
                if (rA > -1 && rB > -1) return rA.CompareTo(rB);
                if (rA > -1 && rB == -1) return this.CompN(A, B);
                if (rA == -1 && rB > -1) return this.CompN(A, B);
                return this.CompN(A, B);
            }
        }

        /// <summary>
        /// Cache from a land's Guid to its wrapper.
        /// </summary>
        public class LandCollection : Dictionary<Guid, CLand>
        {
            public LandCollection()
            {
            }

            /// <summary>
            /// Returns the cached wrapper, or scans SysAD.Document.Lands for the first Land with
            /// that ID and wraps and caches it. A miss returns null without caching anything, so
            /// the next call for the same id scans again.
            /// </summary>
            public CLand GetLandByID(Guid ID)
            {
                if (this.ContainsKey(ID))
                    return this[ID];
                else {
                    foreach (XmlNode item in SysAD.Document.Lands) {
                        if (item is Land land) {
                            if (land.ID == ID) {
                                var rtn = new CLand(land);
                                Add(ID, rtn);
                                return rtn;
                            }
                        }
                    }
                    return null;
                }
            }
        }



    }
}
