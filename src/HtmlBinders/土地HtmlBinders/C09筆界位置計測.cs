/*
 * Builds the editable HTML body "09Body" of a land survey report in a Windows Forms HtmlDocument:
 * reference-point survey settings, the control points used and their photo slots, then parcel
 * survey settings and an area tolerance check. C09筆界位置計測 reads and writes values on a Land XML
 * node and its ReferencePointSurveyInfo and ParcelSurveyInfo children, and registers most binders
 * in the shared _elementHandler list. InitBody throws away every row and regenerates the whole
 * table, and the point-collection and point-row change handlers call it again, so edits to points
 * rebuild the table rather than patch it. InputTextAttribute and InputTextArea are small helpers
 * that write an input's value back to an ItemBase attribute or inner text when the browser raises
 * onchange.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

using SiteSurveyReportMaker.ReportDocument;
using MinoLia;

namespace SiteSurveyReportMaker.HtmlBinders.土地HtmlBinders
{
    public class C09筆界位置計測
        : TableEelement
    {
        /// <summary>
        /// Every bound value is read from or written to this node or its children; it must be set
        /// before InitBody runs.
        /// </summary>
        Land _land;

        /// <summary>
        /// The base class gets the body key "09Body". InitBody runs only after _land is stored,
        /// because every row it builds reads from _land.
        /// </summary>
        public C09筆界位置計測(List<object> elementHandler, Land land, HtmlDocument document)
            : base(elementHandler, document, "09Body")
        {
            _land = land;
            InitBody();
        }

        /// <summary>
        /// Rebuilds the whole section from the XML and is called again from the change handlers, so
        /// it must produce the same table on every call. Rows are appended top to bottom in the
        /// order the report shows them, and AllRowSet is called once at the end.
        /// </summary>
        public void InitBody()
        {
            ActiveKey = "09Body";
            // Clearing first stops a rebuild from adding a second copy of every row.
            ActiveBody.Clear();

            //一

            {
                var tableRow = ActiveBody.NewRow("height:18.0pt");
                tableRow.CreateCell("ClassName:xHeading02", "Colspan:4", "InnerText:測地系", "tx-align:CenterMiddle");
                var TableCell = tableRow.CreateCell("ClassName:xCellInside F09", "Colspan:27", "border:b", "tx-align:CenterMiddle", "display:flex");
                // The three radios share one binder and therefore one group name. The two text
                // inputs are added right after their options so each one sits beside its choice.
                // They read and write attributes on _land itself, while the selected option is
                // stored on ReferencePointSurveyInfo.
                var binder = new HtmlXmlAttributeBindingRadio(_land.ReferencePointSurveyInfo, "測地系", "測地系Radio");
                _elementHandler.Add(binder);
                AddRadio(binder, TableCell.Element, "世界測地系");
                AddRadio(binder, TableCell.Element, "変換パラメーター");
                new InputTextAttribute(TableCell.Element, _land, "パラメータ");
                AddRadio(binder, TableCell.Element, "任意座標");
                new InputTextAttribute(TableCell.Element, _land, "任意座標");
            }
            //二
            {
                var tableRow = ActiveBody.NewRow("height:18.0pt");
                tableRow.CreateCell("ClassName:xHeading02", "Colspan:4", "InnerText:使用機器", "tx-align:CenterMiddle");
                var TableCell = tableRow.CreateCell("ClassName:xCellInside F09", "Colspan:16", "border:b", "tx-align:RightMiddle", "display:flex");
                // AddRadioInLine builds the radio group key from the node's Name plus the member
                // name. The parcel survey row at the same spot uses a different node, so the two
                // 使用機器 groups get different names as long as the two node names differ.
                AddRadioInLine(TableCell.Element, _land.ReferencePointSurveyInfo, "使用機器", "TS", "GNSS", "その他 ");
                // The free-text cell beside the radios is stored in 使用機器適用 on the same node.
                var EquInput = new HtmlXmlAttributeBindingTextBox(tableRow.CreateCell("ClassName:xblank", "Colspan:6", "Border:b,r", "tx-align:CenterMiddle").Element, _land.ReferencePointSurveyInfo, "使用機器適用", "");
                _elementHandler.Add(EquInput);
            }
            {
                var tableRow = ActiveBody.NewRow("height:18.0pt");
                // The rowspan of 2 makes this heading cover both this TS row and the GNSS row that
                // follows.
                tableRow.CreateCell("ClassName:xHeading02", "Colspan:4", "rowspan:2", "InnerText:観測方法", "tx-align:CenterMiddle");
                var TableCell = tableRow.CreateCell("ClassName:xCellInside F09", "Colspan:27", "border:b", "tx-align:CenterMiddle", "display:flex");

                // Offers the TS observation options; "その他" is passed as the extra option for free
                // entry.
                new HtmlMultiSelect(TableCell.Element, "観測方法TS", "その他", _land.ReferencePointSurveyInfo, "放射", "結合", "閉合", "交会", "単回", "対回", "平均");
            }

            {
                var tableRow = ActiveBody.NewRow("height:18.0pt");
                // This row has no heading cell because the heading above spans into it.
                var TableCell = tableRow.CreateCell("ClassName:xCellInside F09", "Colspan:27", "border:b", "tx-align:CenterMiddle", "display:flex");
                new HtmlMultiSelect(TableCell.Element, "観測方法GNSS", "その他", _land.ReferencePointSurveyInfo, "スタティック", "短縮スタティック", "RTK", "ネットワーク型RTK");
            }

            //三
            {
                var tableRow = ActiveBody.NewRow("height:18.0pt");
                tableRow.CreateCell("ClassName:xHeading02", "Colspan:4", "InnerText:観測日", "tx-align:CenterMiddle");
                var TableCell = tableRow.CreateCell("ClassName:xCellInside F09", "Colspan:27", "border:b", "tx-align:CenterMiddle", "display:flex");
                // The start date and end date inputs share one cell, with a " ～ " span between
                // them.
                new InputTextAttribute(TableCell.Element, _land.ReferencePointSurveyInfo, "観測開始日");
                var span = _document.CreateElement("span");
                span.InnerText = " ～ ";
                TableCell.Element.AppendChild(span);
                new InputTextAttribute(TableCell.Element, _land.ReferencePointSurveyInfo, "観測終了日");
            }

            //四
            var usedPointTables = new[]{Tuple.Create("BaselinePoints","使用した\\基本三角点等","標　識"),
                                     Tuple.Create("AuxiliaryControlPoints","補助基準点","標　識"),
                                     Tuple.Create("Monuments","恒久的地物","地物の名称")};

            // Gathers the BasePoint of every used point across the three tables below. Section 五
            // then creates one photo block per entry, in this order.
            List<PointBase> points = new List<PointBase>();
            // Each tuple holds the XML element name, the heading text ("\\" marks a line break for
            // SetMultiLineText) and the label of the fourth column.
            foreach (var xNodes in usedPointTables)
            {
                UsedPointCollection collection = null;
                var nodes = _land.SelectNodes(xNodes.Item1);
                // If the collection element is missing, it is created and attached. This way the
                // blank entry row always has a collection to add new points to.
                if (nodes.Count == 0)
                {
                    collection = new UsedPointCollection(_land.OwnerDocument, xNodes.Item1);
                    _land.AppendChild(collection);
                }
                else
                    collection = nodes[0] as UsedPointCollection;
                // Removing the handler before adding it keeps the count at one on a collection
                // that survives rebuilds. Without this, each rebuild would attach another copy and
                // one change would trigger several rebuilds.
                collection.PropertyChanged -= PointCollection_PropertyChanged;
                collection.PropertyChanged += PointCollection_PropertyChanged;
                var ppoints = _land.SelectNodes(xNodes.Item1 + "/UsedPoint");
                {
                    var tableRow = ActiveBody.NewRow("height:18.0pt");
                    // The heading spans the column-header row, one row per used point and the
                    // blank entry row. For example, 3 points give rowspan 5.
                    var Rows = 2 + ppoints.Count;
                    var Hcell = tableRow.CreateCell("ClassName:xHeading02", "Colspan:4", string.Format("rowspan:{0}", Rows), "tx-align:CenterMiddle");
                    Hcell.SetMultiLineText(xNodes.Item2);
                    tableRow.CreateCell("ClassName:xHeading02", "Colspan:7", "InnerText:点　　名");
                    tableRow.CreateCell("ClassName:xHeading02", "Colspan:10", "InnerText:等級・種別");
                    tableRow.CreateCell("ClassName:xHeading02", "Colspan:10", "InnerText:" + xNodes.Item3);
                    --Rows;
                }
                foreach (XmlNode xml in ppoints)
                {
                    // Nodes that are not UsedPoint are skipped and get no row. Since the rowspan
                    // above counts every matched node, such a node still adds to that span.
                    var point = xml as UsedPoint;
                    if (point == null) continue;
                    // Only points that have a BasePoint get a photo block in section 五.
                    if (point.BasePoint != null) points.Add(point.BasePoint);
                    var tableRow = ActiveBody.NewRow("height:18.0pt");
                    // The edit row for an existing point; any change it reports rebuilds the whole
                    // body.
                    var tableCell = new 基準点入力(tableRow, point, collection);
                    tableCell.OnChange += InputH_DeletePoint;
                }
                {
                    var tableRow = ActiveBody.NewRow("height:18.0pt");
                    // Passing null as the point makes a blank row for adding a new point to this
                    // collection.
                    var tableCell = new 基準点入力(tableRow, null, collection);
                    _elementHandler.Add(tableCell);
                    tableCell.OnChange += InputH_DeletePoint;
                }
            }

            //五
            foreach (var p in points)
            {
                // Each photo block sits in its own try, so a failure shows a message box and the
                // next part still gets built.
                try
                {
                    var baseName = "";
                    if (p != null) baseName = p.BaseName;
                    {
                        // The photo row has two 214×150 drop targets. Their gray labels span three
                        // rows: this one, the date row and the remarks row.
                        var row = ActiveBody.NewRow("height:128.25pt");
                        row.CreateCell("background:#BFBFBF", "font-size:10.0pt", "Colspan:2", "RowSpan:3", "Border:t,r,b", "InnerText:遠景", "tx-align:CenterMiddle");
                        var cell = row.CreateCell("ClassName:xblank", "Colspan:14", "Border:t,r", "tx-align:CenterMiddle");
                        new PictureDropableImage(cell.Element, p, "遠景", 214, 150, "遠景景写真[" + baseName + "]をドロップしてください。");
                        row.CreateCell("background:#BFBFBF", "font-size:10.0pt", "Colspan:2", "RowSpan:3", "Border:t,r,b", "InnerText:近景", "tx-align:CenterMiddle");
                        var cell2 = row.CreateCell("ClassName:xblank", "Colspan:13", "Border:t,r", "tx-align:CenterMiddle");
                        new PictureDropableImage(cell2.Element, p, "近景", 214, 150, "近景写真[" + baseName + "]をドロップしてください。");
                    }
                }
                catch (Exception exc)
                { MsgBox.Show(exc); }

                try
                {
                    var row = ActiveBody.NewRow("height:14.25pt");

                    // One row holds the date cells for both 遠景 and 近景, in the same left-to-right
                    // order as the photo columns above.
                    foreach (var key in new[] { "遠景", "近景" })
                    {
                        row.CreateCell("ClassName:xblank", "Colspan:5", "InnerText:　　撮影年月日", "tx-align:LeftMiddle");
                        var cell = row.CreateCell("ClassName:xblank", "Colspan:9", "Border:r", "tx-align:LeftMiddle");
                        new 撮影日Cell(cell.Element, p, key, _document);
                    }
                }
                catch (Exception exc)
                { MsgBox.Show(exc); }

                {
                    var row = ActiveBody.NewRow("height:14.25pt");

                    row.CreateCell("ClassName:xblank", "Colspan:5", "Border:b", "InnerText:　　備　　　考", "tx-align:LeftMiddle");
                    // An empty remark is replaced with the point's BaseName before the text box is
                    // bound. The default is written to the point itself, so it stays after the
                    // rebuild.
                    if (p.遠景備考 == "") p.遠景備考 = p.BaseName;
                    var BKB = new HtmlXmlAttributeBindingTextBox(row.CreateCell("ClassName:xblank", "Colspan:9", "Border:b,r", "tx-align:LeftMiddle").Element, p, "遠景備考", "Border:0px");
                    _elementHandler.Add(BKB);
                    row.CreateCell("ClassName:xblank", "Colspan:5", "Border:b", "InnerText:　　備　　　考", "tx-align:LeftMiddle");
                    if (p.近景備考 == "") p.近景備考 = p.BaseName;
                    var BKB2 = new HtmlXmlAttributeBindingTextBox(row.CreateCell("ClassName:xblank", "Colspan:9", "Border:b,r", "tx-align:LeftMiddle").Element, p, "近景備考", "Border:0px");
                    _elementHandler.Add(BKB2);
                }
            }

            //六
            {
                var row = ActiveBody.NewRow("height:71.75pt");
                row.CreateCell("ClassName:xHeading02", "Colspan:6", "tx-align:CenterMiddle", "margine:0").SetMultiLineText("基本三角点等に\\基づく測量がで\\きない理由");
                var cell = row.CreateCell("ClassName:xCellInside F09", "Colspan:25", "tx-align:CenterMiddle");
                // The textarea edits the inner text of ReferencePointSurveyInfo itself, not an
                // attribute.
                new InputTextArea(cell.Element, _land.ReferencePointSurveyInfo);
            }

            //一
            {
                var row = ActiveBody.NewRow("height:17.25pt");
                // Title row that starts the parcel survey part; it spans all 31 columns.
                row.CreateCell("ClassName:xHeading02", "Colspan:31", "tx-align:CenterMiddle").SetMultiLineText("一　筆　地　測　量");
            }

            //二
            {
                {
                    var tableRow = ActiveBody.NewRow("height:17.25pt");
                    tableRow.CreateCell("ClassName:xHeading02", "Colspan:4", "InnerText:使用機器", "tx-align:CenterMiddle");
                    var TableCell = tableRow.CreateCell("ClassName:xCellInside F09", "Colspan:16", "border:b", "tx-align:RightMiddle", "display:flex");
                    // Same layout as the reference-point row, but bound to ParcelSurveyInfo.
                    AddRadioInLine(TableCell.Element, _land.ParcelSurveyInfo, "使用機器", "TS", "GNSS", "その他 ");
                    var EquInput = new HtmlXmlAttributeBindingTextBox(tableRow.CreateCell("ClassName:xblank", "Colspan:6", "Border:b,r", "tx-align:CenterMiddle").Element, _land.ParcelSurveyInfo, "使用機器適用", "");
                    _elementHandler.Add(EquInput);
                }
            }

            //三
            {
                var tableRow = ActiveBody.NewRow("height:18.0pt");
                tableRow.CreateCell("ClassName:xHeading02", "Colspan:4", "InnerText:観測日", "tx-align:CenterMiddle");
                var TableCell = tableRow.CreateCell("ClassName:xCellInside F09", "Colspan:27", "border:b", "tx-align:CenterMiddle", "display:flex");
                new InputTextAttribute(TableCell.Element, _land.ParcelSurveyInfo, "観測開始日");
                var span = _document.CreateElement("span");
                span.InnerText = " ～ ";
                TableCell.Element.AppendChild(span);
                new InputTextAttribute(TableCell.Element, _land.ParcelSurveyInfo, "観測終了日");
            }

            //四
            {
                {
                    var row = ActiveBody.NewRow("height:17.25pt");
                    // The rowspan of 5 covers this header row, the unit row, the data row and the
                    // two blank rows after it.
                    row.CreateCell("ClassName:xHeading02InSide", "border:r", "Colspan:4", "rowspan:5", "tx-align:CenterMiddle").SetMultiLineText("求積・誤差の\\許容限度の検証");
                    row.CreateCell("ClassName:xHeading02InSide", "border:r", "Colspan:3", "InnerText:地　番", "tx-align:CenterMiddle");
                    row.CreateCell("ClassName:xHeading02InSide", "border:r", "Colspan:4", "InnerText:登記地積", "tx-align:CenterMiddle");
                    row.CreateCell("ClassName:xHeading02InSide", "border:r", "Colspan:5", "InnerText:実測面積", "tx-align:CenterMiddle");
                    row.CreateCell("ClassName:xHeading02InSide", "border:r", "Colspan:5", "InnerText:較　差", "tx-align:CenterMiddle");
                    row.CreateCell("ClassName:xHeading02InSide", "border:r", "Colspan:5", "InnerText:公　差", "tx-align:CenterMiddle");
                    row.CreateCell("ClassName:xHeading02InSide", "border:r", "Colspan:5", "InnerText:地積更正の要否", "tx-align:CenterMiddle");
                }
                {
                    var row = ActiveBody.NewRow("height:17.25pt");
                    // The unit row puts a ㎡ cell after each of the registered, measured and
                    // difference columns.
                    row.CreateCell("ClassName:xHeading02InSide", "border:b,r", "Colspan:3", "tx-align:CenterMiddle");

                    var 登記地積Cell = row.CreateCell("ClassName:xHeading02InSide", "border:b", "Colspan:3", "tx-align:CenterMiddle");
                    row.CreateCell("ClassName:xHeading02InSide", "border:b,r", "InnerText:㎡", "tx-align:LeftMiddle");
                    row.CreateCell("ClassName:xHeading02InSide", "border:b", "Colspan:4", "tx-align:CenterMiddle");
                    row.CreateCell("ClassName:xHeading02InSide", "border:b,r", "InnerText:㎡", "tx-align:LeftMiddle");
                    row.CreateCell("ClassName:xHeading02InSide", "border:b", "Colspan:4", "tx-align:CenterMiddle");
                    row.CreateCell("ClassName:xHeading02InSide", "border:b,r", "InnerText:㎡", "tx-align:LeftMiddle");
                    row.CreateCell("ClassName:xHeading02InSide", "border:b,r", "Colspan:5", "tx-align:CenterMiddle");
                    row.CreateCell("ClassName:xHeading02InSide", "border:b,r", "Colspan:5", "tx-align:CenterMiddle");
                }
                {
                    var row = ActiveBody.NewRow("height:17.25pt");
                    // If reading or converting any attribute throws, the message box shows it and
                    // the rest of this row's cells are not created.
                    try
                    {
                        var 登記面積 = _land.GetAttributeHelper<double>("登記面積", 0);
                        var 現況面積 = _land.GetAttributeHelper<double>("現況面積", decimal.Parse("0"));
                        row.CreateCell("ClassName:xCellInside F09", "border:r", "Colspan:3", "InnerText:" + _land.GetAttributeHelper<string>("地番", "0"), "tx-align:CenterMiddle");
                        row.CreateCell("ClassName:xCellInside F09", "border:r", "Colspan:4", string.Format("InnerText:{0:F7}", 登記面積), "tx-align:RightMiddle");
                        row.CreateCell("ClassName:xCellInside F09", "border:r", "Colspan:5", string.Format("InnerText:{0:F7}", 現況面積), "tx-align:RightMiddle");
                        // The signed difference is registered area minus measured area. It is
                        // shown with its sign, but the decision below compares its absolute value.
                        var 較差 = 登記面積 - 現況面積;
                        row.CreateCell("ClassName:xCellInside F09", "border:r", "Colspan:5", string.Format("InnerText:{0:F7}", 較差), "tx-align:RightMiddle");
                        var 公差 = 0.0;
                        // The tolerance is (a + b·S^0.25)·√S, where S is the registered area and
                        // a, b depend on the accuracy class. Example: class 甲2 with S = 100 gives
                        // (0.05 + 0.01·3.1623)·10 = 0.81623.
                        switch (_land.GetAttributeHelper<string>("精度区分", null))
                        {
                            case "甲1":
                                公差 = (0.025 + 0.003 * Math.Pow(登記面積, 0.25)) * Math.Sqrt(登記面積);
                                break;

                            case "甲2":
                                公差 = (0.05 + 0.01 * Math.Pow(登記面積, 0.25)) * Math.Sqrt(登記面積);
                                break;

                            case "甲3":
                                公差 = (0.1 + 0.02 * Math.Pow(登記面積, 0.25)) * Math.Sqrt(登記面積);
                                break;

                            case "乙1":
                                公差 = (0.1 + 0.04 * Math.Pow(登記面積, 0.25)) * Math.Sqrt(登記面積);
                                break;

                            case "乙2":
                                公差 = (0.25 + 0.07 * Math.Pow(登記面積, 0.25)) * Math.Sqrt(登記面積);
                                break;

                            case "乙3":
                                公差 = (0.5 + 0.14 * Math.Pow(登記面積, 0.25)) * Math.Sqrt(登記面積);
                                break;

                            // A missing or unknown accuracy class gives a tolerance of 0.
                            default:
                                公差 = 0;
                                break;
                        }
                        if (公差 != 0.0)
                        {
                            // Truncates toward zero to three decimals, so 0.81623 becomes 0.816.
                            // This never rounds the tolerance up.
                            公差 = Math.Truncate(公差 * 1000) / 1000;
                        }

                        row.CreateCell("ClassName:xCellInside F09", "border:r", "Colspan:5", string.Format("InnerText:{0:F3}", 公差), "tx-align:RightMiddle");

                        // A zero tolerance leaves both boxes unchecked. Otherwise 要 is checked
                        // when the difference exceeds the tolerance: a difference of -0.9 against
                        // 0.816 gives 要, and -0.5 gives 否.
                        if (公差 == 0.0)
                        {
                            row.CreateCell("ClassName:xCellInside F09", "border:r", "Colspan:5", "InnerText:□要　□否", "tx-align:CenterMiddle");
                        }
                        else if (Math.Abs(較差) > 公差)
                        {
                            row.CreateCell("ClassName:xCellInside F09", "border:r", "Colspan:5", "InnerText:■要　□否", "tx-align:CenterMiddle");
                        }
                        else
                        {
                            row.CreateCell("ClassName:xCellInside F09", "border:r", "Colspan:5", "InnerText:□要　■否", "tx-align:CenterMiddle");
                        }
                    }
                    catch (Exception exc)
                    { MsgBox.Show(exc); }
                }

                {
                    // The two blank rows fill out the heading's rowspan of 5.
                    var row = ActiveBody.NewRow("height:17.25pt");
                    row.CreateCell("ClassName:xCell90Box", "Colspan:3", "tx-align:CenterMiddle");
                    row.CreateCell("ClassName:xCell90Box", "Colspan:4", "tx-align:CenterMiddle");
                    row.CreateCell("ClassName:xCell90Box", "Colspan:5", "tx-align:CenterMiddle");
                    row.CreateCell("ClassName:xCell90Box", "Colspan:5", "tx-align:CenterMiddle");
                    row.CreateCell("ClassName:xCell90Box", "Colspan:5", "tx-align:CenterMiddle");
                    row.CreateCell("ClassName:xCell90Box", "Colspan:5", "tx-align:CenterMiddle");
                }
                {
                    var row = ActiveBody.NewRow("height:17.25pt");
                    row.CreateCell("ClassName:xCell90Box", "Colspan:3", "tx-align:CenterMiddle");
                    row.CreateCell("ClassName:xCell90Box", "Colspan:4", "tx-align:CenterMiddle");
                    row.CreateCell("ClassName:xCell90Box", "Colspan:5", "tx-align:CenterMiddle");
                    row.CreateCell("ClassName:xCell90Box", "Colspan:5", "tx-align:CenterMiddle");
                    row.CreateCell("ClassName:xCell90Box", "Colspan:5", "tx-align:CenterMiddle");
                    row.CreateCell("ClassName:xCell90Box", "Colspan:5", "tx-align:CenterMiddle");
                }
            }
            // Called once, after every row of the rebuild has been appended.
            ActiveBody.AllRowSet();

            return;
        }

        /// <summary>
        /// Rebuilds only when the collection reports a change to "UsedPoint"; any other property
        /// name is ignored.
        /// </summary>
        private void PointCollection_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "UsedPoint":
                    InitBody();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Any OnChange from a point input row, whether an edit, an add or a delete, rebuilds the
        /// whole body.
        /// </summary>
        private void InputH_DeletePoint(object sender, EventArgs e)
        {
            InitBody();
            return;
        }

        /// <summary>
        /// Adds one radio and its label to a binder the caller already made and registered. Setting
        /// the name to binder.Key is what groups the radios in the browser, and SetRadio hands the
        /// input to the binder. The label ends with a full-width space to separate it from the next
        /// option.
        /// </summary>
        public void AddRadio(HtmlXmlAttributeBindingRadio binder, HtmlElement cell, string sKey)
        {
            var input = _document.CreateElement("input");
            input.SetAttribute("type", "radio");
            input.SetAttribute("name", binder.Key);
            input.SetAttribute("value", sKey);
            cell.AppendChild(input);
            var span = _document.CreateElement("span");
            span.InnerText = sKey + "　";
            cell.AppendChild(span);
            binder.SetRadio(input);
        }

        /// <summary>
        /// Creates the binder, adds one radio per value in the order given, and registers the
        /// binder only after all of its radios are attached.
        /// </summary>
        public void AddRadioInLine(HtmlElement cell, ItemBase land, string MemberName, params string[] Values)
        {
            var binder = new HtmlXmlAttributeBindingRadio(land, MemberName, land.Name + MemberName + "Radio");
            foreach (var value in Values)
            {
                var input = _document.CreateElement("input");
                input.SetAttribute("type", "radio");
                input.SetAttribute("name", binder.Key);
                input.SetAttribute("value", value);
                cell.AppendChild(input);
                var span = _document.CreateElement("span");
                span.InnerText = value + "　";
                cell.AppendChild(span);
                binder.SetRadio(input);
            }
            _elementHandler.Add(binder);
        }
    }

    /// <summary>
    /// Shows a text input holding an attribute's current value and writes edits back to that
    /// attribute. A missing attribute shows as empty.
    /// </summary>
    public class InputTextAttribute
    {
        protected string _member;
        protected HtmlElement _input;
        protected ItemBase _target;

        public InputTextAttribute(HtmlElement cell, ItemBase target, string member)
        {
            _member = member;
            _target = target;
            var s = target.GetAttributeHelper<string>(_member, "");
            _input = cell.Document.CreateElement("input");
            _input.SetAttribute("type", "text");
            _input.SetAttribute("value", s);
            // The browser raises onchange only after the user commits an edit, so the attribute is
            // not updated on every keystroke.
            _input.AttachEventHandler("onchange", OnTextChange);
            cell.AppendChild(_input);
        }

        private void OnTextChange(object sender, EventArgs e)
        {
            if (_input != null)
            {
                // Reads the input's value at change time and stores it under the same member name
                // it was loaded from.
                _target.SetAttributeHelper(_member, _input.GetAttribute("value"));
            }
        }
    }

    /// <summary>
    /// Binds a textarea to the element's inner text rather than to an attribute.
    /// </summary>
    public class InputTextArea
    {
        ItemBase _element;
        HtmlElement _textArea;

        public InputTextArea(HtmlElement cell, ItemBase element)
        {
            _element = element;
            // The textarea starts from the element's current inner text.
            var s = _element.InnerText;

            _textArea = cell.Document.CreateElement("textarea");
            _textArea.AttachEventHandler("onchange", OnPropertyChange);
            _textArea.Style = "Width:100%;height:100%";
            
            _textArea.InnerText = s;
            cell.AppendChild(_textArea);
        }

        private void OnPropertyChange(object sender, EventArgs e)
        {
            // Copies the textarea's text back into the element when onchange fires.
            _element.SetInnerText(_textArea.InnerText);
        }

        /// <summary>
        /// Exposes the created textarea to callers.
        /// </summary>
        public HtmlElement Element
        {
            get { return _textArea; }
        }
    }
}
