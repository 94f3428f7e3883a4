using System.IO;
using System.Windows.Forms;


using VBTextBox = System.Windows.Forms.TextBox;

namespace SiteSurveyReportMaker
{
    public partial class CReportToExcel : CDataToExcel
    {
        private bool SetPicture( string ImagePath, int nColumn, int nRow )
        {            
            if ( ImagePath != "" && File.Exists( ImagePath ) )
            {
                var wCell = excelCell[ nColumn, nRow ].MergeArea.Width;
                var hCell = excelCell[ nColumn, nRow ].MergeArea.Height;
                double nRowHeight = 640;
                double nColumnWidth = 480;

                if ( wCell >= hCell )                    
                {
                    var l = excelCell[ nColumn, nRow ].Left + 10;
                    var t = excelCell[ nColumn, nRow ].Top + 1;
                    var deg = hCell / nColumnWidth;

                    nRowHeight = ( double )( nRowHeight * deg );

                    excelSheet.Shapes.AddPicture( ImagePath, true, true, l, t, nRowHeight, hCell );

                    return true;
                }
                else
                {
                    var l = excelCell[ nColumn, nRow ].Left;
                    var t = excelCell[ nColumn, nRow ].Top + 10;
                    var deg = wCell / nRowHeight;

                    nColumnWidth = ( double )( nColumnWidth * deg );

                    excelSheet.Shapes.AddPicture( ImagePath, true, true, l, t, wCell, nColumnWidth );

                    return true;
                }
            }

            return false;
        }

    }

}
