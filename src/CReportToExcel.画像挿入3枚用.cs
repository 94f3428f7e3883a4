/*
 * Places an image over a cell, stretched to the cell's merged width with a 4:3 height, and returns
 * false when the file does not exist.
 */
using System.IO;

namespace SiteSurveyReportMaker
{
    public partial class CReportToExcel : CDataToExcel
    {
        private bool SetPicture2(string ImagePath, int nRow, int nColumn)
        {
            if (ImagePath != "" && File.Exists(ImagePath))
            {
                dynamic RangeCell = (excelCell[nRow, nColumn]);
                dynamic width = RangeCell.MergeArea.Width;
                dynamic height = RangeCell.MergeArea.Height;
                double nPictureWidth = 640, nPictureHeight = 480;

                // The picture starts 10 points below the cell's top edge.
                dynamic left = RangeCell.Left, top = RangeCell.Top + 10;

                // Assumes a 640x480 ratio rather than the file's real size, so a 320-point merge
                // width gives scale 0.5 and height 240.
                dynamic scale = width / nPictureWidth;
                nPictureHeight = nPictureHeight * scale;

                var image = excelSheet.Shapes.AddPicture(ImagePath, true, true, left, top, width, nPictureHeight);
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
