/*
 * Builds the report-table block for one survey point and inserts it into the page after a given
 * element. The constructor lays out a header row, then four rows holding the clickable point name,
 * a boundary-marker dropdown, a four-choice radio group, a free-text area and a ▼ template button,
 * then a last row with a horizontally scrolling photo table. Inputs are tied to the point and
 * structure-point data through binder objects. Clicking the name cell selects the matching point
 * in the application, and the ▼ button fills the text area from a template dialog.
 */
using MinoLia;
using SiteSurveyReportMaker.ReportDocument;
using SiteSurveyReportMaker.Windows;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SysAD = SiteSurveyReportMaker.SysAD;

namespace SiteSurveyReportMaker.HtmlBinders.土地HtmlBinders
{
    public class C07測点Point : ReportTableMultiRow
    {
        /// <summary>
        /// Text area for the structure point's 確認の状況; TemplateInput reads its value and overwrites
        /// its text.
        /// </summary>
        private HtmlElement input確認状況;
        /// <summary>
        /// Structure point that the text area, the template result and the photo table all work on.
        /// </summary>
        private ItemBase _structurePoint;
        protected PointSIMA _pt;
        /// <summary>
        /// Scrolling div in the last row that wraps the photo table.
        /// </summary>
        protected HtmlElementWrapper _panel;

        public C07測点Point(List<object> elementHandler, HtmlElement before, string 点区分, StructurePoint spt, PointSIMA pt, HtmlElement parent = null) : base(elementHandler, before, parent)
        {
            // Header spans 4 + 6 + 21 match the cells below: name 4, marker 3 + radio 1 + label 2
            // = 6, and text area 20 + button 1 = 21.
            var r = NewRow("height:14.25pt");
            _structurePoint = spt;
            _pt = pt;
            r.CreateCell("BK2","Colspan:4", "Border:L,T,B,r", "InnerText:点名", "tx-align:CenterMiddle");
            r.CreateCell("BK2", "Colspan:6", "Border:L,T,B,r", "InnerText:境界標", "tx-align:CenterMiddle");
            r.CreateCell("BK2", "Colspan:21", "Border:L,T,B,r", "InnerText:確認の状況", "tx-align:CenterMiddle");
            NewRow2("height:14.25pt");
            // Name cell spans all four radio rows. The class label is green when 点区分 is "分割点" and
            // navy for any other value, such as "境界点".
            var c1 = CreateCell(null, "ClassName:xblank10","Colspan:4", "RowSpan:4", "Border:b,r", "InnerHtml:<p>" + pt.BaseName + "</p><p><font color=\"" + (点区分 == "分割点" ? "green" : "navy") + "\">(" + 点区分 + ")</font></p>", "height:76;tx-align:CenterMiddle;cursor:pointer;");

            c1.Element.Click+= C測点Point_Click;
            // The point ID becomes the cell Id so that C測点Point_Click can parse it back into a
            // numeric ID.
            c1.Element.Id= pt.ID.ToString();

            AddComboCell(pt, "境界標");
            // One binder serves all four radios added below, so the 境界標の状態 attribute of pt follows
            // whichever value is checked.
            var binder = new HtmlXmlAttributeBindingRadio(pt, "境界標の状態", "設置" + pt.ID.ToString());
            AddRadio(binder, "新設");
            CreateCell(null, "ClassName:xblank","Colspan:2", "Border:r", "InnerText:新設", "height:76;tx-align:CenterMiddle");

            // Text area spans the four radio rows, and Target with MemberName send its edits to
            // spt's 確認の状況.
            var cell1 = CreateCell(null, "ClassName:xblank","Colspan:20", "RowSpan:4", "Border:b", "tx-align:LeftTop").Element;
            input確認状況 = _document.CreateElement("textarea");
            cell1.AppendChild(new TextArea(input確認状況) { Cols = 40, Rows = 4, Wrap = "Hard", Style = "Width:100%;Height:100%", Target = spt, MemberName = "確認の状況" }.Element);

            var cell2 = CreateCell(null, "RowSpan:4", "Border:L,R", "tx-align:LeftTop").Element;
            var btn = _document.CreateElement("button");
            btn.InnerText = "▼";
            btn.Style = "width:100%;font-size:9px;height:100%";
            btn.Click += TemplateInput;
            cell2.AppendChild(btn);
            // Each NewRow2 starts the next radio row, because the name, dropdown, text area and
            // button cells of the first row span all four rows.
            NewRow2("height:14.25pt");
            AddRadio(binder, "既存");
            CreateCell(null, "ClassName:xblank","Colspan:2", "Border:r", "InnerText:既存", "height:76;tx-align:CenterMiddle");
            NewRow2("height:14.25pt");
            AddRadio(binder, "復元");
            CreateCell(null, "ClassName:xblank", "Colspan:2", "Border:r", "InnerText:復元", "height:76;tx-align:CenterMiddle");
            NewRow2("height:14.25pt");
            AddRadio(binder, "入替え");
            CreateCell(null, "ClassName:xblank","Colspan:2", "Border:b,r", "InnerText:入替え", "height:76;tx-align:CenterMiddle");

            // The photo row spans 32 columns, which covers the 31 header columns plus the
            // one-column button cell.
            var row = NewRow(_vSS("Style","height:170pt")	);
            var cell3 = row.CreateCell(_vSS("ColSpan","32"),_vSS("Style","border-top:solid 1px black"));
            _panel = cell3.CreateElemet("div",_vSS("Style","width:100%;height:100%;position:static;overflow-x:scroll"));
            var wTable=new 測点写真(_document.CreateElement("table"),_document,_structurePoint,_pt);
            _panel.AppendChild(wTable.Element);
            cell3.AppendChild(_panel);
            row.AppendChild(cell3.Element);

            // Each row is inserted after the one before it, which keeps rowList order; inserting
            // every row after the first before element would reverse the rows.
            foreach (HtmlElement e in rowList)
            {
                before.InsertAdjacentElement(HtmlElementInsertionOrientation.AfterEnd, e);
                before = e;
            }

        }

        private void InitScrollTable()
        {
            try
            {
            }
            catch (Exception ex)
            {
                MsgBox.DebugShow(ex,"");
            }

        }
        
        /// <summary>
        /// Pairs an attribute name with its value for the row and cell builders used in the photo
        /// row.
        /// </summary>
        private Tuple<string,string> _vSS(string s1,string s2)
        {
            return new Tuple<string, string>(s1, s2);
        }
        /// <summary>
        /// ▼ボタンで呼ばれるイベント(テンプレート出力)
        /// </summary>
        private void TemplateInput(object sender, HtmlElementEventArgs e)
        {
            try
            {
                // The dialog opens with the current text and the selected land. On OK the result
                // replaces the text area and is also written to the structure point's 確認の状況, so
                // the stored data matches what is shown. Any exception is shown through
                // MsgBox.DebugShow and is not passed on.
                frmDocumentTemplate frm = new frmDocumentTemplate
                {
                    ActiveText = input確認状況.GetAttribute("value"),
                    SelectedLand = SysAD.Info.SelectedLand.Land,
                    TemplatePath = "土地実地調査書/K07現地の状況/確認の状況"
                };
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    input確認状況.InnerText = frm.ResultString;
                    _structurePoint.SetAttributeHelper("確認の状況", input確認状況.InnerText);


                }

            }
            catch (Exception ex)
            {
                MsgBox.DebugShow(ex, "");
            }
        }

        /// <summary>
        /// 点Idから点機能の取り出し
        /// </summary>
        private void C測点Point_Click(object sender, HtmlElementEventArgs e)
        {
            // The sender is the clicked name cell, whose Id is the point ID set in the
            // constructor; a missing sender or a non-numeric Id makes the click do nothing.
            var cell=sender as HtmlElement;
            if (cell!=null && long.TryParse(cell.Id, out long nId))
            {
                TargetObject.CPoint tp = SysAD.Document.Points.GetPoint(nId);
                if (tp != null)
                {
                    // When the land's 画地 is a Lot, it becomes the selected lot unless a lot with
                    // the same ID is already selected, and then the point is selected.
                    if (SysAD.Info.SelectedLand.Land.画地 is Lot lot)
                    {
                        if(SysAD.Info.SelectedLot == null || SysAD.Info.SelectedLot.ID != lot.ID) SysAD.Info.SelectedLot = lot;
                    }

                    SysAD.Info.SelectedPoint = tp;
                    // Switches the side panel to its プロパティ tab so that the chosen point can be
                    // seen there.
                    SysAD.SideToolTab.SelectedKey = "プロパティ";
                }
            }
        }

        /// <summary>
        /// 調査欄のラジオバインドを作成する
        /// </summary>
        /// <param name="binder">バインドするバインダー</param>
        /// <param name="sValue">nameで指定するもの</param>
        protected void AddRadio(HtmlXmlAttributeBindingRadio binder, string sValue)
        {
            // The radio takes binder.Key as its name, so all radios made from one binder form a
            // single group in which only one can be checked; sValue is the value the binder
            // matches.
            var cell = CreateCell(null, "CellCheckBox", "height:76;tx-align:CenterMiddle");
            var rd = _document.CreateElement("input");
            rd.SetAttribute("type", "radio");
            rd.SetAttribute("name", binder.Key);
            rd.SetAttribute("value", sValue);
            cell.Element.AppendChild(rd);
            binder.SetRadio(rd);
        }

        /// <summary>
        /// 調査欄の境界標のコンボボックスバインドを作成する
        /// </summary>
        protected HtmlElement AddComboCell(PointSIMA pt, string Attribute)
        {
            // The dropdown cell spans 3 columns and four rows; the option list is passed exactly
            // as written, including the "不明:Red" entry.
            var cell = CreateCell(null, "ClassName:xblank10","Colspan:3","RowSpan:4","Border:r,b", "height:76;tx-align:CenterMiddle");
            var selElement = _document.CreateElement("select");
            var comboBinder = new HtmlXmlAttributeBindingComboBox(pt, Attribute, selElement, new string[]{
            "不明:Red",
            "木杭",
            "プラスチック杭",
            "コンクリート杭",
            "金属標",
            "金属鋲",
            "マーキング",
            "その他"});
            // The combo binder is registered in the caller's _elementHandler list alongside the
            // other handlers.
            _elementHandler.Add(comboBinder);
            cell.Element.AppendChild(selElement);
            return cell.Element;
        }
    }
}
