/*
 * Builds the land field-survey report form inside a WinForms-hosted HTML document by registering
 * one handler object per numbered section in ElementHandlers. The constructor resets the shared
 * wrapper and report ID, then fills the sections in page order. The order is: purpose; one tbody
 * per surveyed land, the selected land first and then each adjacent land; the holder list grouped
 * across those lands; cause and materials; structure-point rows; and the later sections. The
 * structure-point map built here is exposed through StructurePointList. Two click handlers toggle
 * the column widths of sections 05 and 07 by rewriting inline style strings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SiteSurveyReportMaker.HtmlBinders.土地HtmlBinders;
using SiteSurveyReportMaker.ReportDocument;
using SiteSurveyReportMaker.TargetObject;

using MinoLia;
namespace SiteSurveyReportMaker.HtmlBinders
{
    /// <summary>
    /// 土地HtmlBinder
    /// </summary>
    public class 土地HtmlBinder : HtmlBinder
    {
        /// <summary>
        /// Keyed by structure point ID, where Name is the role label shown in section 07 ("境界点" or
        /// "分割点"). The constructor fills it once, and when a point ID appears in both the boundary
        /// lot and a 求積地 lot, the boundary entry is the one kept.
        /// </summary>
        protected Dictionary<long, (string Name, StructurePoint Point)> _structurePointList;

        public Dictionary<long, (string Name, StructurePoint Point)> StructurePointList { get => _structurePointList; }

        public 土地HtmlBinder(Land land, HtmlDocument document, List<object> _ElementHandlers) : base(document,_ElementHandlers)
        {
            // Existing wrappers are disposed and a fresh report ID is made before any section
            // handler is created.
            SysAD.土地実地HtmlWrapper.AllDispose();
            SysAD.実地調査書CreateID = Guid.NewGuid();
            // Sections 01 and 02 read the land currently selected in SysAD, not the land
            // parameter, which the later sections use.
            var myLand = (Land)SysAD.Info.SelectedLand.Element;
            // Groups holders across the selected and adjacent lands, with the key being person ID
            // plus share (持分); each entry collects the 地番 of every land held that way, so one
            // person holding the same share in two lots yields one entry listing two lot numbers.
            var relations = new Dictionary<Tuple<Guid, string>, CRelation>();
            ElementHandlers.Add(new C01登記目的(document, myLand, 1));
            try
            {
                var element2 = document.GetElementById("02TableInside");
                // Counter for tbody IDs: the selected land gets tbody02x1, then adjacent lands get
                // tbody02x2, tbody02x3 and so on in enumeration order.
                var n = 1;
                var bt = document.CreateElement("tbody"); //行間を開けるために
                bt.Id = string.Format("tbody02x{0}", n++);
                element2.AppendChild(bt);
                ElementHandlers.Add(new C02調査土地(document, myLand, 1, bt.Id));

                foreach (var item in SysAD.Info.SelectedLand.権利者一覧)
                {
                    var tag = new Tuple<Guid, string>(item.Person.ID, item.持分);
                    if (!relations.ContainsKey(tag))
                        relations.Add(tag, new CRelation(item));
                    relations[tag].LandName.Add(SysAD.Info.SelectedLand.地番);
                }

                foreach (var land2 in SysAD.Info.SelectedLand.隣接地())
                {
                    foreach (var item in land2.権利者一覧)
                    {
                        var tag = new Tuple<Guid, string>(item.Person.ID, item.持分);
                        if (!relations.ContainsKey(tag))
                            relations.Add(tag, new CRelation(item));
                        relations[tag].LandName.Add(land2.地番);
                    }

                    var bt2 = document.CreateElement("tbody"); //行間を開けるために
                    bt2.Id = string.Format("tbody02x{0}", n++);
                    element2.AppendChild(bt2);
                    // Adjacent lands pass TargetNo 0, which C02調査土地 shows as "-" and uses to leave
                    // the third-party rights boxes blank.
                    ElementHandlers.Add(new C02調査土地(document, land2.Land, 0, bt2.Id));
                }
            }
            catch (Exception e)
            {
                // A failure midway is shown and construction carries on, so C03 receives whatever
                // holders were grouped before the error.
                MsgBox.DebugShow(e);
            }

            ElementHandlers.Add(new C03登記権利者一覧(ElementHandlers, _document, relations));
            ElementHandlers.Add(new C04登記原因(land, _document));
            ElementHandlers.Add(new C05資料等(land,_document));

            #region C07 構造物点一覧

            //        [構造物点の識別子,(構成点区分,構造物点要素)]
            _structurePointList = new Dictionary<long, (string, StructurePoint)>();
            // Only the first lot typed 対象地 or その他 contributes boundary points; the break stops the
            // loop there.
            foreach (var da in land.Lot)
            {
                if (da.LotType == LotType.対象地 || da.LotType == LotType.その他)
                {
                    foreach (StructurePoint item in da.PointList)
                    {
                        //土地に該当する境界点のみを保管
                        if (!_structurePointList.ContainsKey(item.ID))
                            _structurePointList.Add(item.ID, ("境界点", item));
                    }
                    break;
                }
            }
            // Every 求積地 lot then adds its points as division points, skipping IDs already present.
            foreach (var da in land.Lot)
            {
                if (da.LotType == LotType.求積地)
                {
                    foreach (StructurePoint item in da.PointList)
                    {
                        if (!_structurePointList.ContainsKey(item.ID))
                            _structurePointList.Add(item.ID, ("分割点", item));
                    }
                }
            }

            var structCon = document.GetElementById("07End");
            foreach (var item in _structurePointList.Values)
            {
                var pointSima = SysAD.Document.Points.GetPointSIMA(item.Point.ID);
                // Each C07測点Point is handed the element returned by the previous one, starting
                // from the 07End marker, so the rows are chained in the dictionary's enumeration
                // order.
                structCon = new C07測点Point(ElementHandlers, structCon, item.Name, item.Point, pointSima,null).Element;
            }
            #endregion

            ElementHandlers.Add(new C07現地の状況(land,document));
            var zoneCon = document.GetElementById("08End");
            // Section 08 is anchored the same way, on the 08End marker.
            zoneCon = new C08地域精度区分(ElementHandlers, land, zoneCon).Element;

            ElementHandlers.Add(new C09筆界位置計測(ElementHandlers, land,document));
            ElementHandlers.Add(new C10補足特記事項(land, document));
            ElementHandlers.Add(new C11画像情報(land,document));
            ElementHandlers.Add(new C12調査図(land, document));

            document.GetElementById("05TBInput").Click += Btn05_Click;
            document.GetElementById("07TBExpand").Click += Btn07_Click;
        }

        private void Btn05_Click(object sender, HtmlElementEventArgs e)
        {
            if (sender is HtmlElement click)
            {
                HtmlElement element1 = _document.GetElementById("05TBInputCol0");
                HtmlElement element2 = _document.GetElementById("05TBInputCol1");
                HtmlElement element3 = _document.GetElementById("05TBInputCol2");
                HtmlElement element4 = _document.GetElementById("05TBInputCol3");
                // A style containing 90pt past index 0 is treated as expanded: all four columns
                // collapse to 0pt and the button shows →; otherwise 0pt is replaced back, e.g.
                // "width:0pt" becomes "width:90pt" and the button shows ←.
                if (element1.Style.IndexOf("90pt") > 0)
                {
                    element1.Style = element1.Style.Replace(@"90pt", "0pt");
                    element2.Style = element2.Style.Replace(@"90pt", "0pt");
                    element3.Style = element3.Style.Replace(@"180pt", "0pt");
                    element4.Style = element4.Style.Replace(@"18pt", "0pt");
                    click.InnerText = "→";
                }
                else
                {
                    element1.Style = element1.Style.Replace(@"0pt", "90pt");
                    element2.Style = element2.Style.Replace(@"0pt", "90pt");
                    element3.Style = element3.Style.Replace(@"0pt", "180pt");
                    element4.Style = element4.Style.Replace(@"0pt", "18pt");
                    click.InnerText = "←";
                }


            }

        }
        private void Btn07_Click(object sender, HtmlElementEventArgs e)
        {
            if (sender is HtmlElement click)
            {
                HtmlElement element1 = _document.GetElementById("07TBInputCol");
                // Same text-based toggle for the single section 07 column, between 360pt and 0pt.
                if (element1.Style.IndexOf("360pt") > 0)
                {
                    element1.Style = element1.Style.Replace(@"360pt", "0pt");
                    click.InnerText = "→";
                }
                else
                {
                    element1.Style = element1.Style.Replace(@"0pt", "360pt");
                    click.InnerText = "←";
                }


            }
        }

    }
}
