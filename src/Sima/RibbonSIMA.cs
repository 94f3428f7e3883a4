/*
 * Builds the SIMA ribbon page: a group that opens a SIMA file, text boxes and check boxes bound to
 * SysAD.Info settings, and a button that registers the selected lot under an entered 地番. The
 * constructor finds the edit page and its SIMA sub-page, which DoCommand tells to reload after a
 * file is read. DoCommand dispatches on the command text of the clicked item. Adding a lot checks
 * the entered name against existing lots and, through AddLand, against the Lands table, and
 * prompts again on a clash.
 */
using System;
using System.Windows.Forms;
using SiteSurveyReportMaker.ReportDocument;

namespace SiteSurveyReportMaker.Sima
{
    public class RibbonSIMA : RibbonPageEX
    {
        /// <summary>
        /// It is resolved once in the constructor, so PageEdit must already hold a "SIMA" sub-page
        /// when this ribbon is built.
        /// </summary>
        protected SubPageSIMA mvarSubPage;

        public RibbonSIMA()
        {
            Name = "SIMA";
            Text = "SIMA";

            ViewPage = SysAD.Pages.GetPage("PageEdit");
            mvarSubPage = (ViewPage as PageEdit).SubPages["SIMA"] as SubPageSIMA;

            // Each text box is bound to the SysAD.Info property named in its Binding. The two
            // borderless PictureBoxes only add 20-pixel-high empty space.
            AddGroup("SIMA",
                AddButton("SIMAﾌｧｲﾙを開く", SSRM.folder_Open_16xLG),
                AddTextBox("求積地接頭", 150, new Binding("Text", SysAD.Info, "求積地接頭")),
                AddTextBox("求積地接尾", 150, new Binding("Text", SysAD.Info, "求積地接尾")),
                new PictureBox { BorderStyle = BorderStyle.None, Height = 20 },
                new PictureBox { BorderStyle = BorderStyle.None, Height = 20 },
                AddTextBox("残地接頭", 150, new Binding("Text", SysAD.Info, "残地接頭")),
                AddTextBox("残地接尾", 150, new Binding("Text", SysAD.Info, "残地接尾")),
                AddTextBox("初期杭状態", 150, new Binding("Text", SysAD.Info, "初期杭状態")),
                AddTextBox("初期杭種類", 150, new Binding("Text", SysAD.Info, "初期杭種類"))
            );
            AddGroup("表示図形",
                CreateBindingCheckBox(true, SysAD.Info, "点記号を表示する", "点記号を表示する"),
                CreateBindingCheckBox(true, SysAD.Info, "求積地を表示する", "求積地を表示する"),
                CreateBindingCheckBox(false,SysAD.Info, "対象地に絞る", "対象地に絞る")
            );
            AddGroup("表示文字",
                CreateBindingCheckBox(true, SysAD.Info, "地番を表示する", "地番を表示する"),
                CreateBindingCheckBox(false,SysAD.Info, "点名を表示する", "点名を表示する"),
                CreateBindingCheckBox(true, SysAD.Info, "面積を表示する", "面積を表示する"),
                CreateBindingCheckBox(true, SysAD.Info, "地目を表示する", "地目を表示する"),
                CreateBindingCheckBox(true, SysAD.Info, "名前を表示する", "名前を表示する"),
                CreateBindingCheckBox(false, SysAD.Info, "選択筆に絞る", "選択筆に絞る")
            );

            // Enabled follows IsLotSelected, so the button is usable only while a lot is selected.
            var btnAdd = AddButton("筆一覧に追加", null, new Binding("Enabled", SysAD.Info, "IsLotSelected"));
            AddGroup("筆操作",
                btnAdd
            );
            // Mono の Binding は PropertyChanged で更新されないので、選択の変化で直接切り替える
            SysAD.Info.PropertyChanged += (s, e) => { if (e.PropertyName == "IsLotSelected") btnAdd.Enabled = SysAD.Info.IsLotSelected; };

            AddGroup("写真",
                CreateBindingCheckBox(false, SysAD.Info, "写真方向表示", "写真方向表示")
            );
        }
        /// <summary>
        /// The page can be selected only once a document exists, because the commands below read
        /// SysAD.Document.
        /// </summary>
        public override bool CanSelectAndOpen
        {
            get
            {
                return SysAD.Document != null;
            }
        }

        public override void DoCommand(object sender, EventArgs e)
        {
            // Commands are ignored unless the page shown is a PageEdit.
            if (ViewPage is PageEdit pePage)
            {
                switch (ConvCommand(sender))
                {
                    case "SIMAﾌｧｲﾙを開く":
                        // With no undo history the file loads without a prompt. Otherwise the user
                        // must confirm, because loading clears that history first.
                        if (!SysAD.Document.HasHistory || 
                            MinoLia.MsgBox.Show("SIMAを読み込むと作業を元に戻せません。実行しますか","確認",MessageBoxButtons.YesNo)==DialogResult.Yes
                            )
                        {
                            SysAD.Document.UndoHistory.Clear();
                            SysAD.Document.Information.LoadSIMA();

                            // The sub-page is told after LoadSIMA, so it works on the newly loaded
                            // data.
                            mvarSubPage.DoCommand("SIMAﾌｧｲﾙを開く");
                        }
                        break;
                    case "筆一覧に追加":
                        // The dialog is pre-filled with the selected lot's current name. Cancel
                        // returns an empty string, which the length check below treats as giving
                        // up.
                        var slname = Microsoft.VisualBasic.Interaction.InputBox("追加する地番を入力してください。","筆一覧に追加", SysAD.Info.SelectedLot.LotName);
                        if (slname.Length > 0)
                        {
                            // Collects the ID of every lot already using the entered name; entries
                            // that are not Lot are skipped.
                            var Ids = new System.Collections.Generic.List<long>();
                            foreach (var item in SysAD.Document.Lots)
                            {
                                if (item is SiteSurveyReportMaker.ReportDocument.Lot lot)
                                {
                                    if (lot.LotName == slname) Ids.Add(lot.ID);
                                }
                            }

                            var sLot = SysAD.Info.SelectedLot; 
                            // Zero matches means a new name. One match is accepted only if it is
                            // the selected lot itself. Two or more always clash.
                            switch (Ids.Count)
                            {
                                case 0: //存在しない地番なので新規
                                    // The lot is renamed only after AddLand has recorded the name.
                                    // A false result means the Lands table already has that 地番
                                    // even though no lot uses it.
                                    if (AddLand(slname, sLot))
                                    {
                                        sLot.LotName = slname;
                                        ViewParams.PBOX.Refresh();
                                        // Refresh redraws the view and Init rebuilds the lot list,
                                        // so both show the new name.
                                        SysAD.Info.LotListContainer.LotList.Init();
                                    }
                                    else
                                    {
                                        MinoLia.MsgBox.Show("地番：" + slname + " は既に使用されています。再入力してください。", "");
                                        // Re-prompting calls DoCommand recursively, so each
                                        // rejected entry nests one more call until the user enters
                                        // a free name or cancels.
                                        DoCommand(sender, e);//再入力
                                        SysAD.Info.OnPropertyChanged("筆一覧");
                                    }
                                    break;
                                case 1: //来そうな流れ：変更なしで選択筆を再設定。
                                    // Re-entering the lot's own name keeps it; AddLand then either
                                    // finds it in Lands and changes nothing, or records it.
                                    if (sLot.ID == Ids[0])
                                    {
                                        AddLand(slname, sLot);
                                    }
                                    else
                                    {
                                        MinoLia.MsgBox.Show("入力された地番は既に使用されています。", "");
                                        DoCommand(sender, e);//再入力
                                    }
                                    break;
                                default:
                                    MinoLia.MsgBox.Show("入力された地番は既に使用されています。", "");
                                    DoCommand(sender, e);//再入力
                                    break;
                            }
                        }
                        break;
                    default:
                        break;
                }

            }
        }

        /// <summary>
        /// Returns false without changes if any Lands row already has sName. A lot with a LandID
        /// has its row renamed, or a row with that ID created. A lot without one gets a new GUID
        /// row. Any lot type other than 対象地 then becomes その他.
        /// </summary>
        private bool AddLand(string sName, Lot pLot)
        {
            // Single quotes are doubled so a name like 12'3 stays one string literal in the
            // DataTable filter expression.
            if (SysAD.Document.Lands.Table.Select($"[地番] = '{sName.Replace("'", "''")}'").Length > 0)
            {
                return false;//地番登場済み
            }

            if(pLot.HasAttribute("LandID"))
            {
                var aLandID = pLot.GetAttributeHelper<System.Guid>("LandID");
                var rExisting = SysAD.Document.Lands.Table.Select($"[ID] = '{aLandID}'");
                if (rExisting.Length > 0)//存在すれば更新
                {
                    rExisting[0]["地番"] = sName;
                }
                else
                {
                    var rLand = SysAD.Document.Lands.Table.NewRow();
                    rLand["ID"] = aLandID;
                    // This writes back the same ID it just read, so the lot and the new row keep
                    // matching.
                    pLot.SetAttributeHelper("LandID", rLand["ID"]);
                    rLand["地番"] = sName;

                    SysAD.Document.Lands.Table.Rows.Add(rLand);
                }

            }
            else
            {
                var rLand = SysAD.Document.Lands.Table.NewRow();
                // A fresh GUID links the lot and its new Lands row through the LandID attribute.
                rLand["ID"] = Guid.NewGuid();
                pLot.SetAttributeHelper("LandID", rLand["ID"]);
                rLand["地番"] = sName;

                SysAD.Document.Lands.Table.Rows.Add(rLand);
            }
            if (pLot.LotType != LotType.対象地) pLot.LotType = LotType.その他;//画地になるように
            return true;
        }
    }
}
