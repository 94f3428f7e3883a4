/*
 * Builds an Excel witness certificate for one land parcel and its adjacent parcels, then saves and
 * opens the workbook. OutPutToExcel writes the rights-holder summary, chooses how many annex
 * sheets the number of adjacent parcels needs and deletes the unused sheets. SetExcellCells then
 * writes the address, the date and one row per adjacent parcel, moving to sheet 2 after the 8th
 * parcel and to sheet 3 after the 30th. SetExcellRow and Set地番 fill each row, while the fields
 * mvarRowNo, nLoop and mvar別紙 carry the current row, the 1-based parcel position and the annex
 * choice between these methods.
 */
using MinoLia;
using SiteSurveyReportMaker.TargetObject;

namespace SiteSurveyReportMaker
{
    /// <summary>
    ///   立会証明書作成　
    /// </summary>
    public class CCertificateToExcel:CDataToExcel
    {
        //別紙
        private 別紙 mvar別紙;
        //行番号
        private int mvarRowNo = 0;
        //ループカウンター
        private int nLoop = 1;

        /// <summary>
        ///   インスタンスの初期化
        /// </summary>
        /// <param name="cLand">対象の土地</param>
        /// <param name="sPath">出力先パス名</param>
        public CCertificateToExcel(CLand cLand,string sPath) : base(sPath)
        {
            // Stores the target parcel in the inherited mvarLand field, which OutPutToExcel,
            // SetExcellCells and Set地番 all read.
            mvarLand = cLand;
        }

        /// <summary>
        ///   立会証明書を　Excel形式で出力
        /// </summary>
        public override void OutPutToExcel()
        {

            //原本印　他、名
            int n他人数 = 0;
            string s権利者 = "";
            // Only holders with a Person count: the first such name is kept and each later one
            // raises the count, so holders [A, null, B, C] give "A 他2名".
            foreach (CRightsHolderInfo r in mvarLand.権利者一覧)
            {
                if (r.Person != null)
                {
                    if (s権利者.Length == 0)
                        s権利者 = r.Person.氏名;
                    else
                        n他人数++;
                }
            }
            // If no holder has a Person, the cell gets an empty string.
            excelCell[10, 5] = s権利者 + (n他人数 > 0 ? $" 他{n他人数}名" : "");

            // Up to 8 parcels fit the main sheet, 9 to 30 also need annex sheet 2, and more than
            // 30 need sheet 3 as well.
            int n件数 = mvarLand.隣接地().Length;
            if (n件数>30)
            {
                mvar別紙 = 別紙.あり2枚;
            }
            else if (n件数 > 8)
            {
                mvar別紙 = 別紙.あり1枚;

                // Turning alerts off lets the sheet deletions below run without a confirmation
                // prompt.
                excelApp.DisplayAlerts = false;
                if (excelSheets[3].Delete != true)
                    MsgBox.Show("別紙の削除処理に失敗しました。","");
            }
            else
            {
                //別紙　不要
                mvar別紙 = 別紙.なし;
                excelApp.DisplayAlerts = false;
                // Sheet 3 is deleted before sheet 2, so index 2 still names the first annex when
                // it is deleted; with ||, sheet 2 is not tried if sheet 3 fails.
                if (excelSheets[3].Delete != true || excelSheets[2].Delete != true) 
                    MsgBox.Show("別紙の削除処理に失敗しました。", "");
            }

            //セルに文字設定
            SetExcellCells();

            //Excelの内容を保存し、開く
            SaveAndOpen($"立会証明書({mvarLand.地番}).xlsx");
        }


        /// <summary>
        ///   セルに文字を設定
        /// </summary>
        private void SetExcellCells()
        {
            // These stay null unless the loop reaches the matching annex branch, and all four are
            // released at the end.
            dynamic Excel別紙1 = null;
            dynamic excel別紙1Cells = null;
            dynamic Excel別紙2 = null;
            dynamic excel別紙2Cells = null;

            //Excellの宛先頭
            string s地番  = $"{mvarLand.大字}{(mvarLand.小字 == "" ? "" : "字" + mvarLand.小字)}{Get地番(mvarLand.地番)}";
            excelCell[5, 4] = s地番;



            //日付
            this.SetDateTime (excelCell, 42, 7, false);

            // Reset to 0 so that the first parcel's branch sets the starting row, 23 on the main
            // sheet.
            mvarRowNo = 0;
            foreach (CLand l in mvarLand.隣接地())
            {
                switch (mvar別紙)
                {
                    // Main sheet rows run 23, 25, …: with 3 parcels, rows 23, 25 and 27 are
                    // written and mvarRowNo ends at 29.
                    case 別紙.なし:
                        //line24から書き始め
                        if (mvarRowNo == 0)
                            mvarRowNo = 23;
                        //権利者替え
                        SetExcellRow(l,excelCell, mvarRowNo,1);
                        break;
                    case 別紙.あり1枚:
                        // Parcels 1 to 8 go on the main sheet, and parcel 9 onward goes on sheet 2
                        // starting at row 5, so 22 parcels fill rows 5 to 47.
                        if (nLoop<=8)
                        {
                            excelCell[1, 12] = "1/2";

                            //line24から書き始め
                            if (mvarRowNo == 0)
                                mvarRowNo = 23;
                            //権利者替え
                            SetExcellRow(l, excelCell, mvarRowNo, 1);
                        }
                        else
                        {
                            //別紙１はワークシート2
                            Excel別紙1 = excelSheets[2];
                            excel別紙1Cells = Excel別紙1.Cells;

                            excel別紙1Cells[2, 12] = "2/2";

                            excel別紙1Cells[2, 5] = s地番;

                            //line5から書き始め
                            if (nLoop == 9)
                                mvarRowNo = 5;
                            //権利者替え
                            SetExcellRow(l, excel別紙1Cells, mvarRowNo, 1);
                        }
                        break;
                    case 別紙.あり2枚:
                        // Same split as the one-annex case, except that parcels 31 and later go on
                        // sheet 3, again starting at row 5.
                        if (nLoop <= 8)
                        {
                            excelCell[1, 12] = "1/3";

                            //line24から書き始め
                            if (mvarRowNo == 0)
                                mvarRowNo = 23;
                            //権利者替え
                            SetExcellRow(l, excelCell, mvarRowNo, 1);
                        }
                        else if (nLoop <= 30)
                        {
                            //別紙１はワークシート2
                            Excel別紙1 = excelSheets[2];
                            excel別紙1Cells = Excel別紙1.Cells;

                            excel別紙1Cells[2, 12] = "2/3";
                            excel別紙1Cells[2, 5] = s地番;

                            //line5から書き始め
                            if (nLoop == 9)
                                mvarRowNo = 5;
                            //権利者替え
                            SetExcellRow(l, excel別紙1Cells, mvarRowNo, 1);
                        }
                        else
                        {
                            //別紙２はワークシート3
                            Excel別紙2 = excelSheets[3];
                            excel別紙2Cells = Excel別紙2.Cells;

                            excel別紙2Cells[2, 12] = "3/3";
                            excel別紙2Cells[2, 5] = s地番;

                            //line5から書き始め
                            if (nLoop == 31)
                                mvarRowNo = 5;
                            //権利者替え
                            SetExcellRow(l, excel別紙2Cells, mvarRowNo, 1);
                        }

                        break;
                }

                //下の行に下がる
                mvarRowNo += 2;
                // Each parcel uses two sheet rows, and nLoop keeps the parcel's 1-based position
                // in the list for the branch tests above.
                nLoop++;
            }//for



            // After the last parcel, SetDateTime is called at column 11 for each remaining row of
            // the last sheet used, up to row 37 on the main sheet or row 47 on an annex.
            switch (mvar別紙)
            {
                case 別紙.なし:
                    // With no adjacent parcels, mvarRowNo is still 0, so the fill starts at row 23
                    // and covers all eight rows.
                    for (int rowno = (mvarRowNo == 0 ? 23 : mvarRowNo); rowno <= 37; rowno += 2)
                        this.SetDateTime(excelCell, rowno, 11);
                    break;
                case 別紙.あり1枚:

                    // For example, 12 parcels leave mvarRowNo at 13 on sheet 2, so rows 13 to 47
                    // are filled; this case implies more than 8 parcels, so excel別紙1Cells is set
                    // by now.
                    for (int rowno = mvarRowNo; rowno <= 47; rowno += 2)
                        this.SetDateTime(excel別紙1Cells, rowno, 11);

                    break;
                case 別紙.あり2枚:
                    // More than 30 parcels means sheet 3 was reached, so excel別紙2Cells is set
                    // here.
                    for (int rowno = mvarRowNo; rowno <= 47; rowno += 2)
                        this.SetDateTime(excel別紙2Cells, rowno, 11);


                    break;
            }


            //オブジェクトの開放
            _releaseObject(excel別紙2Cells);
            // Each cell collection is released before its sheet, and the variables for an annex
            // that was never used are still null.
            _releaseObject(Excel別紙2);
            _releaseObject(excel別紙1Cells);
            _releaseObject(Excel別紙1);
        }


        /// <summary>
        ///   Excelのセルに設定
        /// </summary>
        /// <param name="land">隣接地</param>
        /// <param name="mvarCell">セル集合</param>
        /// <param name="rowno">行</param>
        /// <param name="colno">列</param>
        private void SetExcellRow (CLand land,dynamic mvarCell,int rowno,int colno )
        {
            // Columns are relative to colno: the lot goes at colno, the name at colno+6 and the
            // date at colno+10, which is columns 1, 7 and 11 for colno 1 and matches the fill loop
            // in SetExcellCells.
            if (land.権利者一覧.Length != 0)
            {
                foreach (CRightsHolderInfo r in land.権利者一覧)
                {
                    Set地番(land,mvarCell, rowno, colno);
                    if (r.Person != null)
                    {
                        // Unlike the summary in OutPutToExcel, this count also includes holders
                        // whose Person is null, so three holders give "name 他2名".
                        if(land.権利者一覧.Length > 1)
                            mvarCell[rowno, colno + 6] = r.Person.氏名 + $" 他{land.権利者一覧.Length - 1}名";
                        else
                            mvarCell[rowno, colno + 6] = r.Person.氏名;
                    }
                    else
                    {
                        mvarCell[rowno, colno + 6] = "";
                    }

                    this.SetDateTime(mvarCell, rowno, colno + 10);

                    // Only the first holder is used, so if its Person is null the name cell stays
                    // empty even when later holders have names.
                    break;//権利者一件のみ取得
                }//foreach
            }
            else
            {
                // A parcel with no holders still gets its lot and date cells, with an empty name.
                Set地番(land, mvarCell, rowno, colno);
                mvarCell[rowno, colno + 6] = "";
                this.SetDateTime(mvarCell, rowno, colno + 10);
            }

        }//SetExcell(

        /// <summary>
        ///   地番をセット
        /// </summary>
        /// <param name="land">隣接地</param>
        /// <param name="mvarCell">Excelのセルオブジェクト</param>
        /// <param name="rowno">行</param>
        /// <param name="colno">列</param>
        private void Set地番(CLand land,dynamic mvarCell,int rowno,int colno)
        {
            // The label is shortened by what the neighbour shares with the target parcel: the same
            // 大字 and 小字 give just the lot, the same 大字 alone gives "字" plus 小字 and the lot, and
            // otherwise 大字 is added in front; an empty 小字 adds no "字" part.
            if (mvarLand.大字 == land.大字 && mvarLand.小字 == land.小字)
            {
                mvarCell[rowno, colno] = Get地番(land.地番);
            }
            else if (mvarLand.大字 == land.大字 && mvarLand.小字 != land.小字)
            {
                mvarCell[rowno, colno] = $"{ (land.小字 == ""?"":"字" + land.小字) }{Get地番(land.地番)}";
            }
            else
            {
                mvarCell[rowno, colno] = $"{land.大字}{(land.小字 == "" ? "" : "字" + land.小字)}{Get地番(land.地番)}";
            }
        }


        //別紙の枚数
        private enum 別紙
        {
            /// <summary>
            /// OutPutToExcel picks the value from the number of adjacent parcels: no annex, sheet 2
            /// only, or sheets 2 and 3.
            /// </summary>
            なし,
            あり1枚,
            あり2枚
        }

    }//CCertificateToExcel
}
