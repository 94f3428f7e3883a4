/*
 * Builds, inside a WinForms HtmlDocument, a three-row photo table for one survey point. The first
 * row holds a heading and a drop target for each of the 遠景 and 近景 views, one per kept WitnessPhoto
 * child of the structure item, and one empty witness slot. The second row holds shooting-date
 * cells and the third holds remark text boxes bound to XML attributes. Any property change from an
 * image cell reruns Init, which clears and rebuilds the whole table. A separate tool-strip item
 * wraps a DateTimePicker and forwards its value changes to a single assignable handler.
 */
using System;

namespace SiteSurveyReportMaker.HtmlBinders
{
    namespace 土地HtmlBinders
    {
        public class 測点写真 : HtmlGlowableTable
        {
            /// <summary>
            /// Structure item whose WitnessPhoto child nodes supply the witness columns; Init may
            /// remove children from it.
            /// </summary>
            protected ReportDocument.ItemBase _spt = null;
            /// <summary>
            /// Point whose attributes hold the 遠景 and 近景 images, dates and remarks.
            /// </summary>
            protected ReportDocument.PointSIMA _pt = null;

            public 測点写真(System.Windows.Forms.HtmlElement table, System.Windows.Forms.HtmlDocument doc, ReportDocument.ItemBase StructutePoint, ReportDocument.PointSIMA Pt) : base(table, doc)
            {
                this._spt = StructutePoint;
                this._pt = Pt;

                // Runs only after both fields are assigned, because Init reads them.
                Init();
            }

            public void Init()
            {
                // Init runs again after each image change, so the old rows are cleared first to
                // keep them from being duplicated.
                this.Clear();
                this.SetAttribute("border", "1");
                this.SetAttribute("frame", "box");
                this.SetAttribute("cellpadding", "0");
                this.SetAttribute("cellspacing", "0");
                this.Style = "border-color:black;border-collapse: collapse;table-layout:fixed;width:558pt";

                var childstruct = _spt.SelectNodes("WitnessPhoto");
                // Every heading cell in this row has RowSpan 3, so it also covers the date and
                // remark rows below. Each image cell has ColSpan 2, so it sits above the label and
                // value cells of those rows.
                HtmlGlowableTableRow dr = TBody.NewRow(this.V("Style", "height:128.25pt"));
                foreach (string str in new string[] { "遠景", "近景" })
                {
                    dr.CreateCell(this.V("ClassName", "xHeading02"), this.V("RowSpan", "3"), this.V("InnerText", str), this.V("Style", "border-right:solid 1px black;width:36px"));
                    dr.CreateDropableImageCell(this._pt, str, str + "写真をドロップしてください。", ImgBox_ChangeProperty, this.V("ColSpan", "2"), this.V("Style", "width:252pt"));
                }
                var witnessNo = 1;
                foreach (System.Xml.XmlNode n in childstruct)
                {
                    {
                        // Only elements that carry a 立会ID attribute get a slot, and witnessNo
                        // counts only those. With two such children the headings are 立会1 and 立会2,
                        // and the trailing empty slot becomes 立会3.
                        if (n is System.Xml.XmlElement s && s.HasAttribute("立会ID"))
                        {
                            dr.CreateCell(this.V("ClassName", "xHeading02"), this.V("RowSpan", "3"), this.V("InnerText", string.Format("立会{0}", witnessNo)), this.V("Style", "border-right:solid 1px black;width:36px"));
                            dr.CreateDropableImageCell(this._spt, n as ReportDocument.WitnessPhoto, "WitnessPhoto", "立会", "立会写真をドロップしてください。", ImgBox_ChangeProperty, this.V("ColSpan", "2"), this.V("Style", "width:252pt"));
                            witnessNo++;
                        }
                        else
                        {
                            // Children without 立会ID are deleted from the structure item rather
                            // than just skipped.
                            _spt.RemoveChild(n);
                        }
                    }
                }
                // A trailing slot with a null photo gives a target for dropping a new witness
                // photo. It gets no date or remark cell in the rows below.
                dr.CreateCell(this.V("ClassName", "xHeading02"), this.V("RowSpan", "3"), this.V("InnerText", string.Format("立会{0}", witnessNo)), this.V("Style", "border-right:solid 1px black;width:36px"));
                dr.CreateDropableImageCell(this._spt, null, "WitnessPhoto", "立会", "立会写真をドロップしてください。", ImgBox_ChangeProperty, this.V("ColSpan", "2"), this.V("Style", "width:252pt"));
                // An exception while building the date row is shown through DebugShow, and the
                // remark row is still built. The date row may then be incomplete.
                try
                {
                    var dr2 = TBody.NewRow(this.V("Style", "height:14.25pt"));
                    foreach (string str in new string[] { "遠景", "近景" })
                    {
                        dr2.CreateCell(this.V("Style", "width:81px"), this.V("InnerText", "撮影年月日"));
                        dr2.AppendCell(new 撮影日Cell(this._pt, str, this._doc, this.V("Style", "width:153px")));
                    }
                    foreach (System.Xml.XmlNode n in childstruct)
                    {
                        {
                            // Date and remark cells are created only for nodes that are
                            // WitnessPhoto instances, not for every element that passed the 立会ID
                            // check.
                            if (n is ReportDocument.WitnessPhoto witness)
                            {
                                dr2.CreateCell(this.V("Style", "width:81px"), this.V("InnerText", "撮影年月日"));
                                dr2.AppendCell(new 撮影日Cell(witness, "立会", this._doc, this.V("Style", "width:153px")));
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    MinoLia.MsgBox.DebugShow(exc, "");
                }
                var dr1 = TBody.NewRow(this.V("Style", "height:14.25pt"));
                foreach (string str in new string[] { "遠景", "近景" })
                {
                    dr1.CreateCell(this.V("Style", "width:81px"), this.V("InnerText", "　備　考　"));
                    var cell = dr1.CreateCell("width:153px");
                    // Binds the attribute named after the view plus 備考 on the point, for example
                    // 遠景備考.
                    new ReportDocument.HtmlXmlAttributeBindingTextBox(cell.Element, this._pt, str + "備考", "Border:0px");
                }
                foreach (System.Xml.XmlNode n in childstruct)
                {
                    {
                        if (n is ReportDocument.WitnessPhoto witness)
                        {
                            dr1.CreateCell(this.V("Style", "width:81px"), this.V("InnerText", "　備　考　"));
                            var cell = dr1.CreateCell("width:153px");
                            // Each witness keeps its remark in its own 立会備考 attribute.
                            new ReportDocument.HtmlXmlAttributeBindingTextBox(cell.Element, witness, "立会備考", "Border:0px");
                        }
                    }
                }
            }

            /// <summary>
            /// Rebuilding everything lets a newly dropped witness photo get its numbered slot and a
            /// fresh empty slot after it.
            /// </summary>
            private void ImgBox_ChangeProperty(object sender, EventArgs e)
            {
                this.Init();
            }
        }

        /// <summary>
        /// Hosts a DateTimePicker, not a month calendar, as the tool-strip control.
        /// </summary>
        public class ToolStripMonthCalendar : System.Windows.Forms.ToolStripControlHost
        {
            protected EventHandler _SelectDate = null;

            public ToolStripMonthCalendar() : base(new System.Windows.Forms.DateTimePicker())
            {
                (Control as System.Windows.Forms.DateTimePicker).ValueChanged += new EventHandler(ToolStripMonthCalendar_ValueChanged);
            }

            private void ToolStripMonthCalendar_ValueChanged(object sender, EventArgs e)
            {
                // Sends the hosted control as sender with empty EventArgs, and does nothing while
                // no handler is set.
                if (_SelectDate != null) this._SelectDate(this.Control, new System.EventArgs());
            }

            /// <summary>
            /// Write-only; assigning a handler replaces the previous one, so at most one receives
            /// the date changes.
            /// </summary>
            public System.EventHandler SelectDateHandler
            {
                set { _SelectDate = value; }
            }
        }
    }
}
