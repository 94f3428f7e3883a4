/*
 * Shows the system and site template lists side by side, copies a chosen template into an editable
 * box, and can add the box's text to either list. The lists are built in the constructor but
 * filled in OnLoad, so TemplatePath must be set before the form is shown. Callers read
 * ResultString after the form closes.
 */
using System;
using System.Windows.Forms;
using SiteSurveyReportMaker.ReportDocument;
using SiteSurveyReportMaker.SystemAdmin;

namespace SiteSurveyReportMaker.Windows
{
    /// <summary>
    /// 文書テンプレートから文字列を選択・編集し、テンプレートとして追加するフォーム
    /// </summary>
    public class frmDocumentTemplate : Form
    {
        protected CTemplateData _systemTemplate;    //!< システムテンプレート
        protected CTemplateData _siteTemplate;      //!< 現場テンプレート
        protected TextBox _text;                    //!< 編集中の文字列
        protected Land _land;

        public frmDocumentTemplate()
        {
            Text = "テンプレート";
            Width = 800;
            Height = 600;
            StartPosition = FormStartPosition.CenterParent;

            SplitContainer templates = new SplitContainer { Dock = DockStyle.Fill };
            _text = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Bottom, Height = 120 };
            ToolStrip tool = new ToolStrip { Name = "toolTemplate", Dock = DockStyle.Bottom, GripStyle = ToolStripGripStyle.Hidden };
            //ToolStripButtonはフォーカスを奪わないため、選択中のテンプレートが取得できる
            tool.Items.Add(new ToolStripButton("テンプレートを選択", null, BtnSelect_Click, "BtnSelect"));
            // TemplatePath and _text.Text are read when the button is clicked, not when the button
            // is created.
            tool.Items.Add(new ToolStripButton("現場テンプレートに追加", null, (s, e) => _siteTemplate.AddTemplate(TemplatePath, _text.Text), "BtnAddSite"));
            tool.Items.Add(new ToolStripButton("システムテンプレートに追加", null, (s, e) => _systemTemplate.AddTemplate(TemplatePath, _text.Text), "BtnAddSystem"));
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            Button cancel = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            // _text keeps AcceptsReturn false, so Enter in it clicks OK. Ctrl+Enter inserts a line
            // break instead.
            AcceptButton = ok;
            CancelButton = cancel;
            // WinForms docks from the end of Controls backward. So buttons take the very bottom,
            // then the text box, then the toolbar, and the SplitContainer, added first, fills what
            // remains.
            Controls.Add(templates);
            Controls.Add(tool);
            Controls.Add(_text);
            Controls.Add(buttons);

            _systemTemplate = new CTemplateData(TemlateType.System, "");
            _siteTemplate = new CTemplateData(TemlateType.Site, SysAD.Info.DocumentDirectory.AbsolutePath);
            templates.Panel1.Controls.Add(_systemTemplate.TemplateContainer);
            templates.Panel2.Controls.Add(_siteTemplate.TemplateContainer);
        }

        /// <summary>
        /// 編集対象の文字列
        /// </summary>
        public string ActiveText
        {
            get { return _text.Text; }
            set { _text.Text = value; }
        }

        /// <summary>
        /// 対象の土地
        /// </summary>
        public Land SelectedLand
        {
            get { return _land; }
            set
            {
                _land = value;
                // For a null land, ?. yields null, which concatenates as empty and leaves the
                // caption with a trailing space.
                Text = "テンプレート " + value?.地番;
            }
        }

        /// <summary>
        /// テンプレートのXPath（例："土地実地調査書/K07現地の状況/確認の状況"）
        /// </summary>
        public string TemplatePath { get; set; }

        /// <summary>
        /// 決定した文字列
        /// </summary>
        public string ResultString
        {
            get { return _text.Text; }
        }

        protected override void OnLoad(EventArgs e)
        {
            _systemTemplate.TemplatePanelInit("システム", TemplatePath);
            _siteTemplate.TemplatePanelInit("現場", TemplatePath);
            base.OnLoad(e);
        }

        /// <summary>
        /// 選択中のテンプレートを（地番を置き換えて）編集欄へ写す
        /// </summary>
        private void BtnSelect_Click(object sender, EventArgs e)
        {
            // The site selection wins, and the system list is asked only when the site one returns
            // "". If both are empty, the editor keeps its text.
            string s = _siteTemplate.TemplateContainer.GetSelectTemplateString();
            if (s == "") s = _systemTemplate.TemplateContainer.GetSelectTemplateString();
            if (s != "") _text.Text = s;
        }
    }
}
