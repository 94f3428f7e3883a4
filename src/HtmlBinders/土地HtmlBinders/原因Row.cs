/*
 * One table row that edits a single Cause through three text inputs: 原因日付, 原因 and 理由. Each input
 * is loaded from the cause's attribute, written back on every change, and set to an empty string
 * on clear. The last cell holds a ▼ button that opens frmDocumentTemplate seeded with the current
 * 理由 text. On OK, the returned text is stored in both the input and the cause. Edits go straight
 * into the given Cause, so the model updates without C04登記原因 rebuilding.
 */
using MinoLia;
using SiteSurveyReportMaker.ReportDocument;
using System;
using System.Windows.Forms;
using static SiteSurveyReportMaker.SysAD;
namespace SiteSurveyReportMaker.HtmlBinders.土地HtmlBinders
{
    /// <summary>
    /// 原因行
    /// </summary>
    public class 原因Row : TableRow
    {
        private Cause _cause;
        /// <summary>
        /// Only the 理由 input is kept as a field, because TemplateInput must read and overwrite it
        /// after construction. The other handlers reach their input through sender.
        /// </summary>
        private InputTextElement input理由;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="cause"></param>
        /// <param name="styles"></param>
        public 原因Row(HtmlDocument doc, Cause cause, params string[] styles) : base(doc, styles)
        {
            _cause = cause;

            // The first two cells stay empty. Spans 3+4+4+4+15 plus the one-column button cell
            // total 31, matching the blank row in C04登記原因.
            CreateCell("Colspan:3", "Border:b,r", "tx-align:CenterMiddle");

            CreateCell(("Colspan", "4"), ("Border", "b,r"), ("tx-align", "CenterMiddle"));

            var input原因日付 = CreateCell(("Colspan", "4"), ("Border", "b,r"), ("tx-align", "CenterMiddle")).CreateTextElement("width:100%");
            // Text is loaded before the handlers attach, so this initial value is not written back
            // into the cause.
            input原因日付.Text = cause.GetAttributeHelper<string>("原因日付");
            input原因日付.TextChange += Text原因日付_TextChange;
            input原因日付.TextClear += Text原因日付_TextClear;

            InputTextElement input原因 = CreateCell(("Colspan", "4"), ("Border", "b,r"), ("tx-align", "CenterMiddle")).CreateTextElement("width:100%");
            input原因.Text = cause.GetAttributeHelper<string>("原因");
            input原因.TextChange += Text原因_TextChange;
            input原因.TextClear += Text原因_TextClear;

            input理由 = CreateCell(("Colspan", "15"), ("Border", "b,r"), ("tx-align", "CenterMiddle")).CreateTextElement("width:100%");
            input理由.Text = cause.GetAttributeHelper<string>("理由");
            input理由.TextChange += Text理由_TextChange;
            input理由.TextClear += Text理由_TextClear;

            // The button is a plain button element filling this cell. Its Click goes to
            // TemplateInput through HtmlElement events.
            HtmlElement templateCell = CreateCell("Border:L,R", "tx-align:LeftTop").Element;
            HtmlElement button = doc.CreateElement("button");
            button.InnerText = "▼";
            button.Style = "width:100%;font-size:9px;height:100%";
            button.Click += TemplateInput;
            templateCell.AppendChild(button);
        }

        /// <summary>
        /// 原因日付テキストクリア
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Text原因日付_TextClear(object sender, EventArgs e)
        {
            _cause.SetAttributeHelper("原因日付", "");
        }

        /// <summary>
        /// 原因日付テキスト変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Text原因日付_TextChange(object sender, EventArgs e)
        {
            // This handler is attached only to the 原因日付 input, so sender is that element.
            var x = sender as InputTextElement;
            _cause.SetAttributeHelper("原因日付", x.Text);
        }

        /// <summary>
        /// 原因テキスト変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Text原因_TextChange(object sender, EventArgs e)
        {
            var x = sender as InputTextElement;
            _cause.SetAttributeHelper("原因", x.Text);
        }

        /// <summary>
        /// 原因テキストクリア
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Text原因_TextClear(object sender, EventArgs e)
        {
            _cause.SetAttributeHelper("原因", "");
        }

        /// <summary>
        /// 理由テキストクリア
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Text理由_TextClear(object sender, EventArgs e)
        {
            _cause.SetAttributeHelper("理由", "");
        }

        /// <summary>
        /// 理由テキスト変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Text理由_TextChange(object sender, EventArgs e)
        {
            var x = sender as InputTextElement;
            _cause.SetAttributeHelper("理由", x.Text);
        }

        /// <summary>
        /// テンプレートウインドウからの入力
        /// </summary>
        private void TemplateInput(object sender, HtmlElementEventArgs e)
        {
            // Errors from building or showing the dialog go to MsgBox.DebugShow instead of
            // propagating into the click.
            try
            {
                // ActiveText seeds the dialog with the current 理由. SelectedLand comes from
                // SysAD.Info, not from this row's cause.
                var template = new Windows.frmDocumentTemplate()
                {
                    ActiveText = input理由.Text,
                    SelectedLand = SysAD.Info.SelectedLand.Land,
                    TemplatePath = "土地実地調査書/K04登記原因及びその日付/登記原因及びその日付の具体的判断理由"
                };
                if (template.ShowDialog() == DialogResult.OK)
                {
                    input理由.Text = template.ResultString;
                    // Setting the attribute here keeps the cause in step whether or not assigning
                    // Text raises TextChange.
                    _cause.SetAttributeHelper("理由", input理由.Text);
                }
            }
            catch (Exception ex) { MsgBox.DebugShow(ex); }
            return;
        }
    }
}
