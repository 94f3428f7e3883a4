/*
 * Places an image file on the Excel sheet over a merged cell, sized by a fixed 4:3 ratio to fill
 * the cell's height or width.
 */
using System.IO;
using System.Windows.Forms;


using VBTextBox = System.Windows.Forms.TextBox;

namespace SiteSurveyReportMaker
{
    public partial class CReportToExcel : CDataToExcel
    {
        /// <summary>
        /// Returns false without touching the sheet when the path is empty or the file does not
        /// exist.
        /// </summary>
        private bool SetPicture( string ImagePath, int nRow, int nColumn )
        {            
            if ( ImagePath != "" && File.Exists( ImagePath ) )
            {
                var wCell = excelCell[ nRow, nColumn ].MergeArea.Width;
                var hCell = excelCell[ nRow, nColumn ].MergeArea.Height;
                double nPictureWidth = 640;
                double nPictureHeight = 480;

                // Wide or square cells scale to the cell height, e.g. hCell 240 gives deg 0.5 and
                // width 320, shifted 10 right.
                if ( wCell >= hCell )                    
                {
                    var l = excelCell[ nRow, nColumn ].Left + 10;
                    var t = excelCell[ nRow, nColumn ].Top + 1;
                    var deg = hCell / nPictureHeight;

                    nPictureWidth = nPictureWidth * deg;

                    // The two true arguments link the picture to its file and also save it within
                    // the workbook.
                    excelSheet.Shapes.AddPicture( ImagePath, true, true, l, t, nPictureWidth, hCell );

                    return true;
                }
                else
                {
                    // Tall cells scale to the width, e.g. wCell 320 gives height 240, shifted 10
                    // down.
                    var l = excelCell[ nRow, nColumn ].Left;
                    var t = excelCell[ nRow, nColumn ].Top + 10;
                    var deg = wCell / nPictureWidth;

                    nPictureHeight = nPictureHeight * deg;

                    excelSheet.Shapes.AddPicture( ImagePath, true, true, l, t, wCell, nPictureHeight );

                    return true;
                }
            }

            return false;
        }

    }

}
