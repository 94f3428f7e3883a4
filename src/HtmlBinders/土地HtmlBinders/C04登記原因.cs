/*
 * Renders the 04Body section from the land's RegistrationCause children. It adds one 原因Row per
 * Cause with more than one attribute, then a blank input row for a new cause. Causes with at most
 * one attribute are removed from the model during the rebuild. Typing into either blank input
 * appends a Cause with a fresh ID and that text, then calls InitBody again. The new cause then
 * shows as a normal row, with a fresh blank row after it.
 */
namespace SiteSurveyReportMaker.HtmlBinders.土地HtmlBinders
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using MinoLia;
    using ReportDocument;
    /// <summary>
    /// 04登記原因
    /// </summary>
    public class C04登記原因 : TableEelement
    {
        /// <summary>
        /// Kept so the event handlers can reread RegistrationCause and OwnerDocument later.
        /// </summary>
        private Land _land;
        private RegistrationCause _registrationCause;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="doc"></param>
        public C04登記原因(Land land, HtmlDocument doc) : base(doc, "04Body")
        {
            _land = land;
            _registrationCause = _land.RegistrationCause;
            InitBody();
        }

        /// <summary>
        /// ボディのセットを更新する
        /// </summary>
        public void InitBody()
        {
            ActiveKey = "04Body";
            try
            {
                ActiveBody.Clear();
                // Causes to drop are collected here and removed after the loop, so the collection
                // is not changed while it is being enumerated.
                List<Cause> emptyCauses = new List<Cause>();
                foreach (var item in _registrationCause)
                {
                    if (item is Cause cause)
                    {
                        // A cause from the handlers below has ID plus one text attribute, a count
                        // of 2, so it is kept. A cause holding only ID has a count of 1 and is
                        // dropped.
                        if (cause.Attributes.Count > 1)
                        {
                            var line = new 原因Row(_document, cause, "height:15.75pt");
                            //目的行追加
                            ActiveBody.AddRow(line);
                        }
                        else
                        {
                            emptyCauses.Add(cause);
                        }
                    }
                }
                foreach (var item in emptyCauses)
                {
                    _registrationCause.RemoveChild(item);
                }
                //新規行
                var newRow = ActiveBody.NewRow("height:15.75pt");
                // The blank row mirrors 原因Row's spans 3, 4, 4, 4 but ends in one 16-column cell.
                // 原因Row instead has 15 plus a one-column button cell, so both total 31.
                newRow.CreateCell("Colspan:3", "Border:b,r", "tx-align:CenterMiddle");
                newRow.CreateCell(("Colspan", "4"), ("Border", "b,r"), ("tx-align", "CenterMiddle"));

                //初回
                var input原因日付 = newRow.CreateCell(("Colspan", "4"), ("Border", "b,r"), ("tx-align", "CenterMiddle")).CreateTextElement("width:100%");
                // Both blank inputs are recreated on every InitBody, so each handler is attached
                // to the new element.
                input原因日付.TextChange += new EventHandler(原因日付初回_TextChange);

                var input原因 = newRow.CreateCell(("Colspan", "4"), ("Border", "b,r"), ("tx-align", "CenterMiddle")).CreateTextElement("width:100%");

                input原因.TextChange += new EventHandler(原因初回_TextChange);
                newRow.CreateCell(("Colspan", "16"), ("Border", "b,r"), ("tx-align", "CenterMiddle"));
            }
            catch (Exception e) { MsgBox.Show(e, ""); }
            // AllRowSet still runs when an exception was caught inside the try.
            ActiveBody.AllRowSet();
        }

        /// <summary>
        /// 原因日付初回変更イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 原因日付初回_TextChange(object sender, EventArgs e)
        {
            if (sender is InputTextElement element)
            {
                var registrationCause = _land.RegistrationCause;
                // Only 原因日付 is set, which gives ID and 原因日付, two attributes, enough to pass the
                // count test in InitBody.
                var line = new Cause(_land.OwnerDocument);
                registrationCause.AppendChild(line);
                line.SetAttributeHelper("ID", Guid.NewGuid());
                line.SetAttributeHelper("原因日付", element.Text);
                // Rebuilds the whole body, replacing the blank input that raised this event.
                InitBody();
            }
        }

        /// <summary>
        /// テキスト変更イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 原因初回_TextChange(object sender, EventArgs e)
        {
            if (sender is InputTextElement element)
            {
                var registrationCause = _land.RegistrationCause;
                var line = new Cause(_land.OwnerDocument);
                registrationCause.AppendChild(line);
                line.SetAttributeHelper("ID", Guid.NewGuid());
                line.SetAttributeHelper("原因", element.Text);
                // The same rebuild as for the date, here with only 原因 set beside ID.
                InitBody();
            }
        }
    }
}
