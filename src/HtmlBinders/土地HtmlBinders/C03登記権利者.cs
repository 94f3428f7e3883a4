/*
 * Builds the HTML table rows for one registered owner of a parcel in the land survey report: the
 * parcel number, the owner's address, name, identity check and share, the contact details, the
 * witness section, the date and a free-text status field with a template picker. The main
 * constructor builds rows through the base helpers and then inserts every row after the given
 * anchor element, in order. Whether a witness name is present decides the header checkbox mark and
 * which of the two identity-check rows gets the editable selector. `C03登記権利者TB` builds only the
 * header row into a keyed table body. `立会者関係` adds the witness-relation picker cells.
 * `TextInputWithTemplate` keeps a textarea and its bound target value in step in both directions.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MinoLia;
using MinoLia.XmlExtension;
using SiteSurveyReportMaker.Windows;
using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker.HtmlBinders.土地HtmlBinders
{
    /// <summary>
    /// Row builder for the owner block; the rows are created into rowList and placed into the page
    /// only at the end of the constructor.
    /// </summary>
    public class C03登記権利者 : ReportTableMultiRow
    {
        /// <summary>
        /// XML element of relation.Info; it is the bound target of the status textarea, and its
        /// InnerText seeds that textarea.
        /// </summary>
        XmlElementEX relationInfo;
        /// <summary>
        /// Status textarea created in the constructor; TemplateInput reads its value and writes the
        /// chosen template text back into it.
        /// </summary>
        protected HtmlElement textarea確認状況;

        /// <summary>
        /// elementHandler is handed to every textbox binding. before is the element the new rows
        /// are inserted after. parent is passed to the base class.
        /// </summary>
        public C03登記権利者(List<object> elementHandler, HtmlElement before, CRelation relation, int TargetNo, HtmlElement parent = null) : base(elementHandler, before, parent)
        {
            //登記権利者ブロックのエレメントをテーブル表示
            //登記権利者のエレメントをテーブル表示
            relationInfo = relation.Info.Element;
            // bRights is true when the witness name is non-empty. Example: 立会者氏名 is "". The header
            // shows ■, the owner identity row gets the selector, and the witness identity row
            // shows ※記入不要.
            bool bRights = false;
            if (relation.Person.立会者氏名 != "") bRights = true;
            _thisElement.Style = "height:14.25pt";

            CreateCell(null, "BK2", "Colspan:4", "Border:L,T,B,r", "InnerText:地　番", "tx-align:CenterMiddle");
            CreateCell(null, "BK2", "Colspan:15", "Border:T,B", "InnerText:所有権登記名義人（", "tx-align:RightMiddle");
            // The mark is □ when a witness is named and ■ when there is none.
            if (bRights) CreateCell(null, "BK2CheckBox", "Border:T,B", "InnerText:□", "tx-align:CenterMiddle");
            else CreateCell(null, "BK2CheckBox", "Border:T,B", "InnerText:■", "tx-align:CenterMiddle");
            CreateCell(null, "BK2", "Colspan:11", "Border:T,B,R", "InnerText:立会人)", "tx-align:LeftMiddle");
            NewRow2("height:14.25pt");

            // The parcel cell spans 14 rows down the left edge of the block.
            CreateCell(null, "Colspan:4", "RowSpan:14", "Border:L,b,r", "InnerText:" + relation.所有地, "tx-align:leftMiddle");
            CreateCell(null, "BK2", "Colspan:6", "Border:L,T,R", "InnerText:住所", "tx-align:CenterMiddle");
            // The address cell is left blank when the current owner address matches the registered
            // address or is empty. It shows the current address only when that address differs.
            // Example: 住所 "A" and 現所有者住所 "B" shows B.
            if (relation.Person.住所.ToString() == relation.Person.現所有者住所.ToString() || relation.Person.現所有者住所.Length == 0)
                CreateCell(null, "ColSpan:21", "RowSpan:2", "Border:L,T,R", "tx-align:LeftMiddle");
            else if (relation.Person.現所有者住所.Length > 0)
                CreateCell(null, "ColSpan:21", "RowSpan:2", "Border:L,T,R", "InnerText:" + relation.Person.現所有者住所, "tx-align:LeftMiddle");
            NewRow2();//２０住所
            CreateCell(null, "BK2", "Colspan:6", "font-size:7pt;", "Border:L,R", "InnerText:（登記記載と異なる場合）", "tx-align:CenterMiddle");
            NewRow2("height:17.25pt");//２１登記記載と異なるので

            CreateCell(null, "BK2", "Colspan:6", "Border:L,T,R", "InnerText:氏名", "tx-align:CenterMiddle");//２２現所有権登記名義人　氏　名
            // The name is shown as a label bound to the person element's 氏名, not as an editable
            // textbox.
            CreateCell(null, "ColSpan:21", "Border:L,T,R,B", "tx-align:LeftMiddle").ChildControl = new HtmlLabel(_document, relation.Person.Element as ReportDocument.ItemBase, "氏名");//２３
            // NewRow returns the row object, so its cells are added through R1 rather than through
            // CreateCell(null, ...).
            var R1 = NewRow(AStyle("height:17.25pt"));
            R1.CreateCell("BK2", "Colspan:6", "Border:L,T,R,B", "InnerText:本人確認方法", "tx-align:CenterMiddle");//２４本人確認方法
            // The owner row gets the identity-check selector only when no witness is named.
            // Otherwise it shows a note that points to the witness section.
            if (bRights)
            {
                R1.CreateCell("BK2", "Colspan:25", "Border:L,T,R", "InnerText:※立会者へ記入", "tx-align:CenterMiddle");//２４本人確認方法
            }
            else
            {
                var C0 = R1.CreateCell("ClassName:xCellInside F09", "Colspan:25", "border:b,t", "tx-align:CenterMiddle", "display:flex");//２４本人確認方法
                // The selector offers three fixed choices plus その他 and binds to 本人確認方法 on
                // relation.Person.Person. The witness row binds the same member, and only one of
                // the two rows creates a selector.
                new HtmlMultiSelect(C0.Element, "本人確認方法", "その他", relation.Person.Person, new string[] { "運転免許証", "個人番号カード", "面識有り" });
            }
            NewRow2("height:17.25pt");
            CreateCell(null, "BK2", "Colspan:6", "Border:L,T,R", "InnerText:持分", "tx-align:CenterMiddle");
            string sHoyuu = relation.Info.持分;
            // The checkbox marks are static text chosen at build time. "1/1" checks 単有. Any other
            // non-empty share, such as "1/2", checks the 共有 box. An empty share checks neither.
            if (sHoyuu == "1/1")
            {
                CreateCell(null, "CellCheckBox", "Border:T", "InnerText:■", "tx-align:CenterMiddle");
                CreateCell(null, "ColSpan:2", "Border:T", "InnerText:単有", "tx-align:LeftMiddle");
                CreateCell(null, "CellCheckBox", "Border:T", "InnerText:□", "tx-align:CenterMiddle");
            }
            else if (sHoyuu.Length > 0)
            {
                CreateCell(null, "CellCheckBox", "Border:T", "InnerText:□", "tx-align:CenterMiddle");
                CreateCell(null, "ColSpan:2", "Border:T", "InnerText:単有", "tx-align:LeftMiddle");
                CreateCell(null, "CellCheckBox", "Border:T", "InnerText:■", "tx-align:CenterMiddle");
            }
            else
            {
                CreateCell(null, "CellCheckBox", "Border:T", "InnerText:□", "tx-align:CenterMiddle");
                CreateCell(null, "ColSpan:2", "Border:T", "InnerText:単有", "tx-align:LeftMiddle");
                CreateCell(null, "CellCheckBox", "Border:T", "InnerText:□", "tx-align:CenterMiddle");
            }
            CreateCell(null, "ColSpan:7", "Border:T", "InnerText:共有（持分", "tx-align:LeftMiddle");
            // Share textbox bound to 持分 on relation.Info; editing it does not redraw the marks
            // above.
            CreateCell(null, "ColSpan:9", "Border:T", "InnerText:", "tx-align:LeftMiddle").CreateTextBoxBinding(elementHandler, relation.Info, "持分");
            CreateCell(null, "ColSpan:1", "Border:T", "InnerText:)", "tx-align:LeftMiddle");
            NewRow2("height:17.25pt");
            CreateCell(null, "BK2", "Colspan:6", "Border:L,T,R,B", "InnerText:連絡先（電話番号等）", "tx-align:CenterMiddle");//２６電話番号
            CreateCell(null, "ColSpan:21", "Border:L,T,R", "tx-align:LeftMiddle").CreateTextBoxBinding(elementHandler, relation.Person, "連絡先");//２７
            NewRow2("height:17.25pt");
            CreateCell(null, "BK2", "Colspan:27", "Border:L,T,R,B", "InnerText:立会人", "tx-align:CenterMiddle");//２８立会人
            NewRow2("height:17.25pt");//２９
            CreateCell(null, "BK2", "Colspan:6", "Border:L,T,R", "InnerText:住所", "tx-align:CenterMiddle");//２９
            CreateCell(null, "ColSpan:21", "Border:L,T,R", "tx-align:LeftMiddle").CreateTextBoxBinding(elementHandler, relation.Person, "立会者住所");//３０
            NewRow2("height:17.25pt");//３２
            CreateCell(null, "BK2", "Colspan:6", "Border:L,T,R", "InnerText:氏名", "tx-align:CenterMiddle");//３３
            CreateCell(null, "ColSpan:21", "Border:L,T,R,B", "tx-align:LeftMiddle").CreateTextBoxBinding(elementHandler, relation.Person, "立会者氏名");//３４
            var R2 = NewRow(AStyle("height:17.25pt"));//３５
            R2.CreateCell("BK2", "Colspan:6", "Border:L,T,R", "InnerText:本人確認方法", "tx-align:CenterMiddle");//３６本人確認方法
            // The witness identity-check selector appears only when a witness is named, which
            // mirrors the owner row above.
            if (bRights)
            {
                var C0 = R2.CreateCell("ClassName:xCellInside F09", "Colspan:25", "border:b", "tx-align:CenterMiddle", "display:flex");//２４本人確認方法
                new HtmlMultiSelect(C0.Element, "本人確認方法", "その他", relation.Person.Person, new string[] { "運転免許証", "個人番号カード", "面識有り" });
            }
            else
            {
                R2.CreateCell("BK2", "Colspan:25", "Border:L,T,R", "InnerText:※記入不要", "tx-align:CenterMiddle");//２４本人確認方法
            }
            var R4 = NewRow(AStyle("height:21.25pt"));
            R4.CreateCell(null, "BK2", "Colspan:6", "Border:L,T,R", "InnerText:所有権登記名義人との関係", "tx-align:CenterMiddle");//３６所有権登記名義人との関
            // Adds the relation text, drop-down button and detail textbox cells to R4.
            new 立会者関係(R4, relation.Person.Person);
            NewRow2("height:17.25pt");//３８
            CreateCell(null, "BK2", "Colspan:6", "Border:L,T,B", "InnerText:連絡先（電話番号等）", "tx-align:CenterMiddle");//３７電話番号
            CreateCell(null, "ColSpan:21", "Border:L,T,R,B", "tx-align:LeftMiddle").CreateTextBoxBinding(elementHandler, relation.Person, "立会者連絡先");//３８
            //日付ブロック
            var R3 = NewRow(AStyle("height:17.25pt"));//３９
            R3.CreateCell("BK2", "Colspan:6", "Rowspan:2", "Border:L,T,R", "InnerText:立会・確認状況等", "tx-align:CenterMiddle");//４０
            // Date cell bound to 立会年月日 on RightsHolderInfo.
            R3.AppendCell(new 日付Cell(relation.Info.RightsHolderInfo, "立会年月日", _document, ColSpan("21"),
                AStyle("white-space: nowrap;height:17.25pt")));
            NewRow2("height:40.25pt");
            var TCell確認状況 = CreateCell(null, "ColSpan:20", "Border:L,R", "tx-align:LeftMiddle");
            textarea確認状況 = _document.CreateElement("textarea");
            // The wrapper binds the textarea to relationInfo under its own element name, so
            // onchange writes the text back into that element.
            TCell確認状況.Element.AppendChild(new TextInputWithTemplate(textarea確認状況) { Cols = 40, Rows = 4, Wrap = "Hard", Style = "Width:100%;Height:100%", Target = relationInfo as ReportDocument.ItemBase, MemberName = relationInfo.Name }.Element);
            // The initial text is copied from the bound element's content.
            textarea確認状況.InnerText = relationInfo.InnerText;

            var TCell参照 = CreateCell(null, "Border:L,R", "tx-align:LeftMiddle");
            var ButtonPen = _document.CreateElement("button");
            ButtonPen.InnerText = "▼";
            ButtonPen.Style = "width:100%;font-size:9px;height:100%";
            // The button opens the template dialog for the status text.
            ButtonPen.Click += TemplateInput;
            TCell参照.Element.AppendChild(ButtonPen);

            // Each inserted row becomes the new anchor, so the rows keep their build order after
            // `before`. This must run after every row has been created.
            foreach (HtmlElement TmpRow in rowList)
            {
                before.InsertAdjacentElement(HtmlElementInsertionOrientation.AfterEnd, TmpRow);
                before = TmpRow;
            }
        }
        /// <summary>
        /// Opens the template dialog seeded with the current text and the selected land. On OK it
        /// replaces the text. On cancel nothing changes. Exceptions go to DebugShow.
        /// </summary>
        private void TemplateInput(object sender, HtmlElementEventArgs e)
        {
            try
            {
                frmDocumentTemplate TmpForm = new frmDocumentTemplate();
                TmpForm.ActiveText = textarea確認状況.GetAttribute("value");
                TmpForm.SelectedLand = SysAD.Info.SelectedLand.Land;
                TmpForm.TemplatePath = @"土地実地調査書/K03登記権利者/確認状況";
                if (TmpForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    textarea確認状況.InnerText = TmpForm.ResultString;
                    // The text is set by code, so onchange is raised here explicitly to make
                    // OnTextChange copy it into the bound target.
                    textarea確認状況.RaiseEvent("onchange");
                }
            }
            catch (Exception Err)
            {
                MsgBox.DebugShow(Err, "");
            }
        }
    }
    /// <summary>
    /// Variant that writes only the header row, with the same checkbox rule, into the table body
    /// keyed by IDs.
    /// </summary>
    public class C03登記権利者TB : TableEelement
    {
        XmlElementEX relationInfo;
        protected HtmlElement textarea確認状況;

        public C03登記権利者TB(HtmlDocument doc, string IDs, CRelation relation, int TargetNo)
            : base(doc, IDs)
        {
            //登記権利者ブロックのエレメントをテーブル表示
            //登記権利者のエレメントをテーブル表示
            relationInfo = relation.Info.Element;
            ActiveKey = IDs;
            // Clearing first keeps a rebuild from stacking a second header row.
            ActiveBody.Clear();
            bool bRights = false;
            if (relation.Person.立会者氏名 != "") bRights = true;
            TableRow Line = ActiveBody.NewRow("height:14.25pt");
            Line.CreateCell("BK2", "Colspan:4", "Border:L,T,B,r", "InnerText:地　番", "tx-align:CenterMiddle");
            Line.CreateCell("BK2", "Colspan:15", "Border:T,B", "InnerText:所有権登記名義人（", "tx-align:RightMiddle");
            if (bRights) Line.CreateCell("BK2CheckBox", "Border:T,B", "InnerText:□", "tx-align:CenterMiddle");
            else Line.CreateCell("BK2CheckBox", "Border:T,B", "InnerText:■", "tx-align:CenterMiddle");
            Line.CreateCell("BK2", "Colspan:11", "Border:T,B,R", "InnerText:立会人)", "tx-align:LeftMiddle");
            ActiveBody.AllRowSet();
        }
        private void TemplateInput(object sender, HtmlElementEventArgs e)
        {
            try
            {
                frmDocumentTemplate TmpForm = new frmDocumentTemplate();
                TmpForm.ActiveText = textarea確認状況.GetAttribute("value");
                TmpForm.SelectedLand = SysAD.Info.SelectedLand.Land;
                TmpForm.TemplatePath = @"土地実地調査書/K03登記権利者/確認状況";
                if (TmpForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    textarea確認状況.InnerText = TmpForm.ResultString;
                    textarea確認状況.RaiseEvent("onchange");
                }
            }
            catch (Exception Err)
            {
                MsgBox.DebugShow(Err, "");
            }
        }
    }
    /// <summary>
    /// 立会者関係
    /// </summary>
    public class 立会者関係
    {
        /// <summary>
        /// Cell that shows the chosen relation; the menu handler rewrites it.
        /// </summary>
        HtmlGlowableTableCell c1;
        ReportDocument.Person _person;
        protected HtmlXmlAttributeBindingTextBox _詳細;

        /// <summary>
        /// Adds three cells of 7, 1 and 13 columns: the current relation text, a drop-down button,
        /// and a textbox bound to 立会者の詳細.
        /// </summary>
        public 立会者関係(HtmlGlowableTableRow line, ReportDocument.Person person)
        {
            _person = person;
            c1 = line.CreateCell("ColSpan:7", "Border:T", "tx-align:LeftMiddle");
            var c2 = line.CreateCell("ColSpan:1", "Border:T", "tx-align:LeftMiddle");
            var c3 = line.CreateCell("ColSpan:13", "Border:T", "tx-align:LeftMiddle");
            c1.InnerText = person.立会者の関係;
            HtmlElement ButtonPen = line.CreateElement("button");
            ButtonPen.InnerText = "▼";
            ButtonPen.Style = "width:100%;font-size:9px;height:100%";
            ButtonPen.Click += Button_Click;
            c2.AppendChild(ButtonPen);
            _詳細 = new HtmlXmlAttributeBindingTextBox(c3.Element, _person, "立会者の詳細", "Border:0px");
        }

        /// <summary>
        /// Builds a fresh context menu on each click, with four fixed choices, at the cursor
        /// position.
        /// </summary>
        private void Button_Click(object sender, HtmlElementEventArgs e)
        {
            ContextMenuStrip cm = new ContextMenuStrip();
            cm.Items.Add("親族").Click += 立会者関係_Click;
            cm.Items.Add("管理者").Click += 立会者関係_Click;
            cm.Items.Add("代表者").Click += 立会者関係_Click;
            cm.Items.Add("その他").Click += 立会者関係_Click;
            cm.Show(Cursor.Position.X, Cursor.Position.Y);
        }

        /// <summary>
        /// Writes the chosen item text to both the display cell and the person's 立会者の関係; senders
        /// that are not menu items are ignored.
        /// </summary>
        private void 立会者関係_Click(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem tItem)
            {
                c1.InnerText = tItem.Text;
                _person.立会者の関係 = tItem.Text;
            }
        }
    }
    /// <summary>
    /// テンプレート入力付き
    /// </summary>
    public class TextInputWithTemplate : HtmlCtrlHelper
    {
        /// <summary>
        /// Attaches onchange so that user edits reach the bound target.
        /// </summary>
        public TextInputWithTemplate(HtmlElement textArea)
            : base(textArea)
        {
            _body.AttachEventHandler("onchange", OnTextChange);
        }
        /// <summary>
        /// When the bound member changes, the target text is copied into the textarea only if it
        /// differs, which avoids rewriting identical text.
        /// </summary>
        public override void TargetPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == _memberName)
            {
                if (_body.InnerText != _target.TextValue)
                {
                    _body.InnerText = _target.TextValue;
                }
            }
        }
        /// <summary>
        /// 列数
        /// </summary>
        public int Cols
        {
            // Cols and Rows are stored as attributes on the wrapped element through the base
            // helpers.
            get { return GetAttributeInt("Cols"); }
            set { SetAttributeHelper("Cols", value); }
        }
        /// <summary>
        /// 行数
        /// </summary>
        public int Rows
        {
            get { return GetAttributeInt("Rows"); }
            set { SetAttributeHelper("Rows", value); }
        }
        /// <summary>
        /// Wrap
        /// </summary>
        public string Wrap
        {
            get { return _body.GetAttribute("Wrap"); }
            set { SetAttributeHelper("Wrap", value); }
        }

        /// <summary>
        /// テキストの変更検出
        /// </summary>
        public void OnTextChange(object sender, EventArgs e)
        {
            // Copies the textarea's InnerText into the target's TextValue; any exception is shown
            // through DebugShow.
            try
            {
                var itemObject = _body;
                if ((itemObject is HtmlElement tCtrl) && tCtrl == _body)
                    _target.TextValue = tCtrl.InnerText;
            }
            catch (Exception Err)
            {
                MsgBox.DebugShow(Err, "");
            }
        }
    }
}
