/*
 * Lets the user tick lands from the open document in a grid and writes each ticked land to an
 * Excel workbook, either as a site survey report or as a witness certificate, as chosen by the
 * number given to the constructor. On load the status label is created first, then SetDataTable
 * fills a table and sets the label text, then the grid gets explicit columns and is bound to a
 * sorted view of that table. The print button commits the pending edit, closes the dialog, and
 * then maps each ticked row's hidden ID back to a land object for export. After the loop it shows
 * a message and activates the matching ribbon.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using MinoLia;
using SiteSurveyReportMaker.TargetObject;

namespace SiteSurveyReportMaker
{
    public class SelectLandsToExcelForm : Form
    {
        /// <summary>
        /// 選択
        /// </summary>
        private DataGridView pGrid;
        /// <summary>
        /// Values 1 and 2 match the integers callers pass to the constructor.
        /// </summary>
        public enum 様式 { 土地実地調査書 = 1, 立会証明書 = 2 }

        private ToolStripLabel TSLabel;
        private 様式 mvar様式;
        public SelectLandsToExcelForm(int n様式)
        {
            InitializeComponent();
            // The integer is cast without a check, so any number other than 1 or 2 matches neither
            // switch in the print handler and produces no output and no ribbon change.
            this.mvar様式 = (様式)n様式;
        }
        private void SelectLandsToExcelForm_Load(object sender, EventArgs e)
        {
            // The label must exist before SetDataTable runs, because that method writes its text.
            TSLabel = new ToolStripLabel();
            SStrip.Items.Add(TSLabel);

            DataTable tbl = new DataTable();
            tbl = SetDataTable(tbl);
            //データグリッドビューの作成
            pGrid = new DataGridView()
            {
                Dock = DockStyle.Fill,
                //データは手動で設定する
                AutoGenerateColumns = false,
                //列ヘッダは動的に設定
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells,
                //行追加禁止
                AllowUserToAddRows = false,
                //行削除禁止
                AllowUserToDeleteRows = false
            };
            // Columns are built by hand since AutoGenerateColumns is off. The check column's name
            // matches no table column, so its cell value stays null until the user ticks it.
            CreateCheckColumn("選択");
            CreateTextColumn("整理番号");
            CreateTextColumn("土地所在");
            CreateTextColumn("地目");
            CreateTextColumn("登記面積");
            // Holds the land Guid that the print handler uses to find the land object again.
            CreateTextColumn("ID", hidden: true);
            // The sort is on a string column, so numbers sort as text: "10" comes before "2".
            pGrid.DataSource = new DataView(tbl, "", "[整理番号]", DataViewRowState.CurrentRows);
            //グリッドビューだけコンテンツパネルに置く
            TSContainer.ContentPanel.Controls.Add(pGrid);
            //印刷ボタン
            ToolStripButton TSBtnPrint = new ToolStripButton()
            {
                Text = "印刷"
            };
            TSBtnPrint.Click += TSBtnPrint_Click;
            TStrip.Items.Add(TSBtnPrint);
        }
        #region "イベント処理"
        private void TSBtnPrint_Click(object sender, EventArgs e)
        {
            pGrid.EndEdit();   // 最後に付けたチェックはまだ編集中で、値に入っていない
            this.Hide();
            this.DialogResult = DialogResult.OK;   // Mono では Hide で ShowDialog が終わらず、メインウィンドウが無効のまま残る
            foreach (DataGridViewRow item in pGrid.Rows)
            {
                // Null means the box was never touched, and a null value cannot be cast to bool.
                if (item.Cells["選択"].Value != null && (bool)item.Cells["選択"].Value == true)
                {
                    // Rows whose ID no longer resolves to a land are skipped silently, and their
                    // tick is kept.
                    CLand aLand = CLand.LandDictionary.GetLandByID((Guid)item.Cells["ID"].Value);
                    if (aLand != null)
                    {
                        switch (mvar様式)
                        {
                            case 様式.土地実地調査書:
                                var r = new CReportToExcel(aLand, "SiteSurveyReport.xlsx");
                                r.ReportToExcel();
                                break;
                            case 様式.立会証明書:
                                var c = new CCertificateToExcel(aLand, "WitnessCertificate.xlsx");
                                c.ReportToExcel();
                                break;
                        }
                        // Clearing the tick after export means a second press of Print does not
                        // write the same land again.
                        item.Cells["選択"].Value = false;
                    }
                }
            }
            MsgBox.Show("終了しました。","");
            // Runs after the loop whatever was exported, including when nothing was ticked.
            switch (mvar様式)
            {
                case 様式.土地実地調査書:
                    SysAD.MainRibbon.SetActiveRibbon("土地実地調査書");
                    break;
                case 様式.立会証明書:
                    SysAD.MainRibbon.SetActiveRibbon("立会証明書");
                    break;
            }

        }

        #endregion

        #region "データグリッドビューの設定"
        /// <summary>
        /// 出力するデータテーブル
        /// </summary>
        /// <param name="pTBL"></param>
        /// <returns></returns>
        private DataTable SetDataTable(DataTable pTBL)
        {
            pTBL.Columns.Add("整理番号", typeof(string));
            pTBL.Columns.Add("土地所在", typeof(string));
            pTBL.Columns.Add("地目", typeof(string));
            // Stored as decimal, so the area column keeps the land's value without conversion to
            // text.
            pTBL.Columns.Add("登記面積", typeof(decimal));
            pTBL.Columns.Add("ID", typeof(Guid));
            foreach (DataRow item in SysAD.Document.Lands.Table.Rows)
            {
                // Each row of the document's land table is used only for its ID. All displayed
                // values come from the land object that this ID returns.
                var aLand = SysAD.Info.Document.Lands.GetLand((Guid)item["ID"]);

                DataRow newRow = pTBL.NewRow();
                newRow["整理番号"] = aLand.整理番号;
                // The location joins 大字, then "字" plus 小字 only when 小字 is non-empty, then 地番. For
                // example, "A", "B" and "12" give "A字B12", while "A", "" and "12" give "A12".
                newRow["土地所在"] = aLand.大字 + (aLand.小字.Length>0?"字"+ aLand.小字:"") + aLand.地番;
                newRow["地目"] = aLand.地目;
                newRow["登記面積"] = aLand.登記面積;
                newRow["ID"] = aLand.ID;
                pTBL.Rows.Add(newRow);
            }
            // The count is taken from the source table, so it equals the number of rows added
            // above.
            TSLabel.Text = string.Format("{0}件表示", SysAD.Document.Lands.Table.Rows.Count);
            // When the document has no lands, the grid instead shows the currently selected land
            // as its only row, and the label explains this.
            if (pTBL.Rows.Count == 0)
            {
                var aLand = SysAD.Info.SelectedLand;
                DataRow newRow = pTBL.NewRow();
                newRow["整理番号"] = aLand.整理番号;
                newRow["土地所在"] = aLand.大字 + (aLand.小字.Length > 0 ? "字" + aLand.小字 : "") + aLand.地番;
                newRow["地目"] = aLand.地目;
                newRow["登記面積"] = aLand.登記面積;
                newRow["ID"] = aLand.ID;
                pTBL.Rows.Add(newRow);
                TSLabel.Text = "対象の土地が見つからなかったため、選択土地のみ表示しています。";
            }
            return pTBL;
        }

        /// <summary>
        /// チェックボックスカラム作成
        /// </summary>
        /// <param name="sName">カラムの名前</param>
        /// <param name="sHeaderName">DataPropertyName・itle・ColumnName</param>
        private void CreateCheckColumn(string sName, string sHeaderName = "", string sDataPropertyName = "")
        {
            DataGridViewCheckBoxColumn chk = new DataGridViewCheckBoxColumn();
            chk.Name = sName;
            chk.HeaderText = sHeaderName != "" ? sHeaderName : sName;
            // When no data property name is given, the column name is used to bind to the table
            // column of the same name.
            chk.DataPropertyName = sDataPropertyName != "" ? sHeaderName : sName;
            pGrid.Columns.Add(chk);
        }
        /// <summary>
        /// テキストボックスカラム作成
        /// </summary>
        /// <param name="sName">カラムの名前</param>
        /// <param name="sHeaderName">DataPropertyName・itle・ColumnName</param>
        /// <param name="hidden">真の場合表示しない</param>
        private void CreateTextColumn(string sName, string sHeaderName = "", string sDataPropertyName = "", bool hidden = false)
        {
            DataGridViewTextBoxColumn text = new DataGridViewTextBoxColumn();
            text.Name = sName;
            text.HeaderText = sHeaderName != "" ? sHeaderName : sName;
            text.DataPropertyName = sDataPropertyName != "" ? sHeaderName : sName;
            // Hidden columns still bind and keep their values, which the print handler reads by
            // name.
            if (hidden) text.Visible = false;
            pGrid.Columns.Add(text);
        }
        #endregion


        #region Windows フォーム デザイナーで生成されたコード

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here. The grid and the tool strip items
            // added at load are children of the form's controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.TSContainer = new System.Windows.Forms.ToolStripContainer();
            this.TStrip = new System.Windows.Forms.ToolStrip();
            this.SStrip = new System.Windows.Forms.StatusStrip();
            this.TSContainer.BottomToolStripPanel.SuspendLayout();
            this.TSContainer.TopToolStripPanel.SuspendLayout();
            this.TSContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // TSContainer
            // 
            // 
            // TSContainer.BottomToolStripPanel
            // 
            this.TSContainer.BottomToolStripPanel.Controls.Add(this.SStrip);
            // 
            // TSContainer.ContentPanel
            // 
            this.TSContainer.ContentPanel.Size = new System.Drawing.Size(574, 335);
            this.TSContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TSContainer.Location = new System.Drawing.Point(0, 0);
            this.TSContainer.Name = "TSContainer";
            this.TSContainer.Size = new System.Drawing.Size(574, 382);
            this.TSContainer.TabIndex = 0;
            this.TSContainer.Text = "toolStripContainer1";
            // 
            // TSContainer.TopToolStripPanel
            // 
            this.TSContainer.TopToolStripPanel.Controls.Add(this.TStrip);
            // 
            // TStrip
            // 
            this.TStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.TStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.TStrip.Location = new System.Drawing.Point(0, 0);
            this.TStrip.Name = "TStrip";
            this.TStrip.Size = new System.Drawing.Size(574, 25);
            this.TStrip.Stretch = true;
            this.TStrip.TabIndex = 0;
            // 
            // SStrip
            // 
            this.SStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.SStrip.Location = new System.Drawing.Point(0, 0);
            this.SStrip.Name = "SStrip";
            this.SStrip.Size = new System.Drawing.Size(574, 22);
            this.SStrip.TabIndex = 0;
            // 
            // SelectLandsToExcelForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(574, 382);
            this.Controls.Add(this.TSContainer);
            this.Name = "SelectLandsToExcelForm";
            this.Text = "出力土地選択";
            this.Load += new System.EventHandler(this.SelectLandsToExcelForm_Load);
            this.TSContainer.BottomToolStripPanel.ResumeLayout(false);
            this.TSContainer.BottomToolStripPanel.PerformLayout();
            this.TSContainer.TopToolStripPanel.ResumeLayout(false);
            this.TSContainer.TopToolStripPanel.PerformLayout();
            this.TSContainer.ResumeLayout(false);
            this.TSContainer.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        /// <summary>
        /// Created in InitializeComponent. Its content panel hosts the grid, its top panel holds
        /// TStrip with the print button, and its bottom panel holds SStrip with the status label.
        /// </summary>
        private ToolStripContainer TSContainer;
        private ToolStrip TStrip;
        private StatusStrip SStrip;
        #endregion
    }
}
