/*
 * Builds HTML table content for parts of the land survey report and ties the inputs back to the
 * land's XML data. 基準点入力 drives one row of a control-point list, with a name input, a picker
 * button and, for an existing entry, a delete button. It keeps the bound UsedPoint in step with
 * what the user types or picks and fills Kind and Material cells from the document's control
 * points. C10補足特記事項 renders the supplementary notes box bound to the land's Notices and can fill
 * it from a template dialog. C02調査土地 renders the two-row summary block for one surveyed land in a
 * given tbody.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using SiteSurveyReportMaker.ReportDocument;
using SiteSurveyReportMaker.TargetObject;
using SiteSurveyReportMaker.Windows;

using MinoLia;
namespace SiteSurveyReportMaker.HtmlBinders.土地HtmlBinders
{
    /// <summary>
    /// _usedPoint stays null for an empty row until the user types a name or opens the picker, at
    /// which point a new UsedPoint with a fresh Guid is appended to _Collection; from then on the
    /// row edits that same object.
    /// </summary>
    public class 基準点入力
    {
        /// <summary>
        /// Raised after every picker session and when an existing entry's text becomes null; typing
        /// a new name does not raise it.
        /// </summary>
        public event EventHandler OnChange = null;
        protected UsedPoint _usedPoint;
        protected UsedPointCollection _Collection;

        protected HtmlElement _input;
        /// <summary>
        /// Cells showing the chosen control point's Kind and Material; both the name handler and
        /// the picker rewrite them.
        /// </summary>
        protected HtmlElement cell4;
        protected HtmlElement cell5;

        public 基準点入力(TableRow row, UsedPoint usedPoint, UsedPointCollection UsedPoints)
        {
            _usedPoint = usedPoint;
            _Collection = UsedPoints;
            // An existing entry gets a 5-column name cell plus picker and delete buttons, while a
            // new empty row gets a 6-column name cell and no delete button.
            if (_usedPoint != null)
            {
                var cell1 = row.CreateCell(new string[] { "ClassName:xCell90Box", "Colspan:5", "tx-align:LeftMiddle" });
                var name = usedPoint.PointName;
                _input = row.CreateInputText(name, "width:100%;height:100%");
                cell1.Element.AppendChild(_input);

                var panCell = row.CreateCell(new string[] { "ClassName:xCell90Box", "tx-align:CenterMiddle" });

                var panBtn = row.CreateInputButton("▼", "width:100%;font-size:9px;height:100%");
                // Both buttons take the used point's ID attribute as their element Id, or an empty
                // Id when the attribute is absent.
                panBtn.Id = usedPoint.GetAttributeHelper<string>("ID", "");
                panBtn.Click += SelectButton_Click;
                panCell.Element.AppendChild(panBtn);


                var deleteCell = row.CreateCell(new string[] { "ClassName:xCell90Box", "tx-align:CenterMiddle" });

                var deleteBtn = row.CreateInputButton("✖", "width:100%;font-size:9px;height:100%");
                deleteBtn.Id = usedPoint.GetAttributeHelper<string>("ID", "");
                deleteBtn.Click += DeleteButton_Click;
                deleteCell.Element.AppendChild(deleteBtn);

                cell4 = row.CreateCell(new string[] { "ClassName:xCell90Box", "Colspan:10", "tx-align:CenterMiddle" }).Element;
                cell5 = row.CreateCell(new string[] { "ClassName:xCell90Box", "Colspan:10", "tx-align:CenterMiddle" }).Element;
                // Looks up the control point whose Name equals the entry's name by XPath; with no
                // match, the Kind and Material cells stay blank.
                var st = SysAD.Document.Detail.ControlPoints.SelectSingleNode($"ControlPoint[@Name='{name}']");
                if (st is ControlPoint controlPoint)
                {
                    cell4.InnerText = controlPoint.GetAttributeHelper<string>("Kind", null);
                    cell5.InnerText = controlPoint.GetAttributeHelper<string>("Material", null);
                }

            }
            else
            {
                var TableCell = row.CreateCell(new string[] { "ClassName:xCell90Box", "Colspan:6", "tx-align:LeftMiddle" });
                _input = row.CreateInputText("", "width:100%;height:100%");
                TableCell.Element.AppendChild(_input);

                var panCell = row.CreateCell(new string[] { "ClassName:xCell90Box", "tx-align:CenterMiddle" });
                var panBtn = row.CreateInputButton("▼", "width:100%;font-size:9px;height:100%");
                panBtn.Click += SelectButton_Click;
                panCell.Element.AppendChild(panBtn);


                cell4 = row.CreateCell(new string[] { "ClassName:xCell90Box", "Colspan:10", "tx-align:CenterMiddle" }).Element;
                cell4.InnerText = "";
                cell5 = row.CreateCell(new string[] { "ClassName:xCell90Box", "Colspan:11", "tx-align:CenterMiddle" }).Element;
                cell5.InnerText = "";
            }

            if (_input != null)
            {
                // The browser fires onchange when an edit to the text box is committed, which is
                // when Onchange syncs the data.
                _input.AttachEventHandler("onchange", Onchange);
            }

        }

        /// <summary>
        /// Only wired for existing entries. After a Yes answer the point is removed from the
        /// collection, but this handler neither removes the HTML row nor raises OnChange.
        /// </summary>
        private void DeleteButton_Click(object sender, HtmlElementEventArgs e)
        {
            if (_usedPoint != null)
            {
                if (MsgBox.Show("削除しますか", _usedPoint.PointName + "の削除", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    _Collection.RemoveElement(_usedPoint);
                }
            }
        }

        /// <summary>
        /// With a bound point, null text removes it and raises OnChange, while any other text
        /// renames it, resets 写真方向 to -1, and copies Kind and Material from a matching control
        /// point or blanks them. Without a bound point, non-null text creates and appends a new
        /// UsedPoint.
        /// </summary>
        private void Onchange(object sender, EventArgs e)
        {
            try
            {
                if (_usedPoint != null)
                {
                    if (_input.InnerText == null)
                    {
                        _Collection.RemoveElement(_usedPoint);
                        OnChange?.Invoke(this, new EventArgs());
                    }
                    else
                    {
                        var name = _input.InnerText;
                        var point = SysAD.Document.Detail.ControlPoints.GetControlPoint(name);
                        if (point != null)
                        {
                            _usedPoint.SetAttributeHelper("Name", name);
                            _usedPoint.写真方向 = -1;
                            cell4.InnerText = point.GetAttributeHelper<string>("Kind", "");
                            _usedPoint.SetAttributeHelper("Kind", cell4.InnerText);
                            cell5.InnerText = point.GetAttributeHelper<string>("Material", "");
                            _usedPoint.SetAttributeHelper("Material", cell5.InnerText);
                        }
                        else
                        {
                            // With no matching control point the typed name is still stored, and
                            // Kind and Material are written as empty attributes rather than
                            // removed, unlike in the picker.
                            _usedPoint.SetAttributeHelper("Name", name);
                            _usedPoint.写真方向 = -1;
                            cell4.InnerText = "";
                            _usedPoint.SetAttributeHelper("Kind", cell4.InnerText);
                            cell5.InnerText = "";
                            _usedPoint.SetAttributeHelper("Material", cell5.InnerText);
                        }
                    }
                }
                else
                {
                    // The first entry on an empty row creates the backing UsedPoint with a new
                    // Guid and adopts it, so later edits take the branch above.
                    if (_input.InnerText != null)
                    {
                        var point = new UsedPoint(_Collection.OwnerDocument);
                        point.ID = Guid.NewGuid();
                        point.PointName = _input.InnerText;
                        _Collection.AppendChild(point);
                        _usedPoint = point;
                    }
                }
            }

            catch (Exception ex)
            {
                MsgBox.DebugShow(ex);
            }
        }

        /// <summary>
        /// Opens the control-point picker at the click position. The mouse position is relative to
        /// the report's browser control, so it is converted to screen coordinates through that
        /// control, which is reached via the PageEdit page's 実地調査書 subpage.
        /// </summary>
        private void SelectButton_Click(object sender, HtmlElementEventArgs e)
        {
            var pageEdit = SysAD.Pages.GetPage("PageEdit") as PageEdit;
            var report = pageEdit.SubPages["実地調査書"] as SubPageReport;
            var brs = report.Brs;
            var pos = brs.PointToScreen(e.MousePosition);
            using (var selectBox = new 基準点SelectBoxView())
            {
                try
                {
                    selectBox.Width = 800;
                    selectBox.Height = 250;
                    selectBox.StartPosition = FormStartPosition.Manual;
                    selectBox.Left = pos.X;
                    selectBox.Top = pos.Y;
                    // The text box's current value is passed to the picker as the initial name.
                    var oldname = _input.GetAttribute("value");
                    // An empty row gets its UsedPoint before the dialog opens, so the new point
                    // stays in the collection even if the dialog is cancelled.
                    if (_usedPoint == null)
                    {
                        var point = new UsedPoint(_Collection.OwnerDocument);
                        point.ID = Guid.NewGuid();
                        _Collection.AppendChild(point);
                        _usedPoint = point;
                    }
                    string name;
                    if (selectBox.Show(SysAD.MainForm, oldname, out name) == DialogResult.OK)
                    {
                        _input.InnerText = name;
                        var point = SysAD.Document.Detail.ControlPoints.GetControlPoint(name);
                        // If the picked name has no control point, only the text box changes and
                        // the used point keeps its previous Name.
                        if (point != null)
                        {
                            _usedPoint.SetAttributeHelper("Name", name);
                            _usedPoint.写真方向 = -1;
                            var kind = point.GetAttributeHelper<string>("Kind", "");
                            // An empty Kind or Material removes the attribute rather than storing
                            // an empty string; the same applies to Material below.
                            if (kind != "")
                            {
                                cell4.InnerText = kind;
                                _usedPoint.SetAttributeHelper("Kind", kind);
                            }
                            else
                            {
                                cell4.InnerText = "";
                                _usedPoint.RemoveAttributeHelper("Kind");
                            }
                            var material = point.GetAttributeHelper<string>("Material", "");
                            if (material != "")
                            {
                                cell5.InnerText = material;
                                _usedPoint.SetAttributeHelper("Material", material);
                            }
                            else
                            {
                                cell5.InnerText = "";
                                _usedPoint.RemoveAttributeHelper("Material");
                            }

                        }
                    }

                    // Raised after every picker session, whether or not the choice was confirmed.
                    OnChange?.Invoke(this, new EventArgs());
                }
                catch (Exception ex)
                {
                    MsgBox.Show(ex);
                }
            }
        }
    }
    /// <summary>
    /// 10個目
    /// </summary>
    public class C10補足特記事項 : TableEelement
    {
        /// <summary>
        /// The land's notices node, which the text area is bound to and TemplateInput writes back
        /// to.
        /// </summary>
        private Notices _notices;
        protected InputTextArea textA;

        public C10補足特記事項(Land land, HtmlDocument doc)
            : base(doc, new string[] { "10Body" })
        {
            _notices = land.Notices;
            InitBody();
        }
        /// <summary>
        /// ボディ再初期化
        /// </summary>
        private void InitBody()
        {
            // Clears 10Body and rebuilds a single 72pt row: a 30-column text area bound to the
            // notices and a narrow ▼ button that opens the templates.
            ActiveKey = "10Body";
            ActiveBody.Clear();
            var row = ActiveBody.NewRow(new string[] { "height:72.0pt" });

            var cell1 = row.CreateCell(new string[] { "Colspan:30", "tx-align:CenterMiddle", });
            textA = new InputTextArea(cell1.Element, _notices);

            var panCell = row.CreateCell(new string[] { "Border:L,R", "tx-align:LeftTop" });
            var panBtn = _document.CreateElement("button");
            panBtn.InnerText = "▼";
            panBtn.Style = "width:100%;font-size:9px;height:100%";
            panBtn.Click += TemplateInput;
            panCell.Element.AppendChild(panBtn);

            ActiveBody.AllRowSet();
        }
        /// <summary>
        /// テンプレートの挿入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TemplateInput(object sender, HtmlElementEventArgs e)
        {
            // Opens the template dialog seeded with the current text and the selected land, using
            // the K10 template path. On OK the result replaces both the visible text and the
            // notices node; cancelling changes nothing.
            try
            {
                var box = new frmDocumentTemplate();
                box.ActiveText = textA.Element.InnerText;
                box.SelectedLand = SysAD.Info.SelectedLand.Land;
                box.TemplatePath = "土地実地調査書/K10補足特記事項";
                //表示
                if (box.ShowDialog() == DialogResult.OK)
                {
                    textA.Element.InnerText = box.ResultString;
                    _notices.InnerText = box.ResultString;
                }
            }
            catch (Exception ex)
            {
                MsgBox.DebugShow(ex);
            }
        }



    }
    /// <summary>
    /// Each surveyed land takes two rows in its own tbody. TargetNo 1 marks the target land, and 0
    /// marks an adjacent land, shown as "-" in the number column.
    /// </summary>
    public class C02調査土地 : TableEelement
    {
        public C02調査土地(HtmlDocument doc, Land land,int TargetNo,string bodyID) : base (doc,new string[] { bodyID })
        {

            try
            {


                ActiveKey = bodyID;
                ActiveBody.Clear();
                // Column spans of the ten first-row cells, 31 columns in all.
                var styleResource = new int[] { 4, 9, 3, 3, 3, 2, 1, 3, 2, 1 };
                // A 2 makes the cell span both rows; the 0 entries (indexes 5, 6, 8 and 9) are
                // box-plus-label pairs that appear again in the second row, giving a 有 line above
                // a 無 line.
                var rowspanResource = new int[] { 2, 2, 2, 2, 2, 0, 0, 2, 0, 0 };
                var styleString = new System.Text.StringBuilder();

                //↓↓１行目↓↓
                var firstRow = ActiveBody.NewRow(new string[] { "height:12.0pt" });
                for (int ind = 0; ind < styleResource.Length; ind++)
                {
                    styleString.Clear();
                    string cellText = "";
                    switch (ind)
                    {
                        case 0:
                            if (TargetNo == 0)
                            {
                                cellText = "-";
                            }
                            else
                            {
                                cellText = TargetNo.ToString();
                            }
                            styleString.Append("height:22.5pt;text-align:center;border-left:1.0pt solid black;");
                            break;
                        case 1:
                            styleString.Append("font-family: \"ＭＳ ゴシック\", monospace;border-left:0.5pt solid black;text-align:left;");
                            // Joins 大字 and 小字 with 字 when 小字 is non-empty: 大字 "A" with 小字 "B"
                            // gives "A字B", and with an empty 小字 the result is just "A".
                            cellText = land.大字 + (land.小字.Length > 0? "字" + land.小字:"");
                            break;
                        case 2:
                            styleString.Append("font-family: \"ＭＳ ゴシック\", monospace;border-left:0.5pt solid black;text-align:left;");
                            cellText = land.地番;
                            break;
                        case 3:
                            styleString.Append("font-family: \"ＭＳ ゴシック\", monospace;border-left:0.5pt solid black;text-align:center;");
                            cellText = land.地目;
                            break;
                        case 4:
                            styleString.Append("font-family: \"ＭＳ ゴシック\", monospace;border-left:0.5pt solid black;text-align:right;");
                            cellText = land.登記面積.ToString();
                            break;
                        case 5:
                            styleString.Append("font-size: 12.0pt;text-align:right;height:13.3pt;border-left:0.5pt solid black;");
                            // Third-party rights are marked only for the target land; adjacent
                            // lands leave both boxes blank.
                            if (TargetNo == 1)
                            {
                                cellText = land.第三者の権利 ? "■" : "□";
                            }
                            break;
                        case 6:
                            styleString.Append("text-align:left;height:13.3pt;border-right:0.5pt solid black;");
                            cellText = "有";
                            break;
                        case 7:
                            styleString.Append("font-family: \"ＭＳ ゴシック\", monospace;border-left:0.5pt solid black;text-align:center;");
                            if (TargetNo == 0) { cellText = land.利用状況; }
                            else { cellText = land.利用状況; }
                            break;
                        case 8:
                            styleString.Append("font-size: 12.0pt;text-align:right;height:13.3pt;border-left:0.5pt solid black;");
                            // The survey-map box on the 有 line is ticked when the land has a 地目
                            // and either the map date or the method is non-empty; with an empty 地目
                            // both lines show □.
                            if (land.地目 != "")
                            {
                                if ((land.地積測量図作成年月日 + land.地積測量図求積方法) != "") cellText = "■";
                                else cellText = "□";
                            }
                            else { cellText = "□"; }
                            break;
                        case 9:
                            styleString.Append("text-align:left;height:13.3pt;border-right:1.0pt solid black;");
                            cellText = "有";
                            break;
                        default:
                            styleString.Append("border-left:0.5pt solid black;text-align:center;");
                            break;
                    }
                    // Every first-row cell gets a top border, which opens the block's frame.
                    styleString.Append("vertical-align:middle;border-top:0.5pt solid black;");
                    var TableCell = firstRow.CreateCell(new Tuple<string, string>("Style", styleString.ToString()));
                    TableCell.Element.SetAttribute("colspan", styleResource[ind].ToString());
                    // Cells with rowspan 2 cover the second row too, which is why that row only
                    // emits the four remaining cells.
                    if (rowspanResource[ind] != 0) TableCell.SetAttribute("rowspan", rowspanResource[ind].ToString());
                    if (cellText.Length > 0) TableCell.Element.InnerText = cellText;
                }
                //↑↑１行目↑↑
                //↓↓２行目↓↓
                var SecondRow = ActiveBody.NewRow(new string[] { "height:12.0pt" });
                for (int ind = 0; ind < styleResource.Length; ind++)
                {
                    styleString.Clear();
                    string cellText = "";
                    // Only the single-row cells are emitted here, and each gets the opposite mark
                    // from its 有 cell above.
                    if (rowspanResource[ind] == 0)
                    {
                        switch (ind)
                        {
                            case 5:
                                if (TargetNo == 1)
                                {
                                    // Inverse of the 有 box, so exactly one of the two boxes is
                                    // filled for the target land.
                                    cellText = land.第三者の権利 ? "□" : "■";
                                }
                                styleString.Append("font-size: 12.0pt;text-align:right;height:13.3pt;border-left:0.5pt solid black;");
                                break;
                            case 6:
                                styleString.Append("text-align:left;height:13.3pt;");
                                cellText = "無";
                                break;
                            case 8:
                                styleString.Append("font-size: 12.0pt;text-align:right;border-left:0.5pt solid black;height:13.3pt;");
                                if (land.地目 != "")
                                {
                                    if ((land.地積測量図作成年月日 + land.地積測量図求積方法) != "") cellText = "□";
                                    else cellText = "■";
                                }
                                else { cellText = "□"; }
                                break;
                            case 9:
                                styleString.Append("text-align:left;height:13.3pt;border-right:1.0pt solid black;");
                                cellText = "無";
                                break;
                            default:
                                styleString.Append("text-align:center;border-left:0.5pt solid black;border-right:0.5pt solid black;");
                                break;
                        }
                        styleString.Append("vertical-align:middle;");

                        var TableCell = SecondRow.CreateCell(new Tuple<string, string>("Style", styleString.ToString()));
                        TableCell.Element.SetAttribute("colspan", styleResource[ind].ToString());
                        if (cellText.Length > 0) TableCell.Element.InnerText = cellText;
                    }
                }
                //↑↑２行目↑↑
                ActiveBody.AllRowSet();
            }
            catch (Exception ex)
            {
                MsgBox.DebugShow(ex);
            }
        }
    }
}
