using System.IO;

namespace SiteSurveyReportMaker
{
    public partial class CReportToExcel : CDataToExcel
    {
        private bool SetPicture2(string ImagePath, int nColumn, int nRow)
        {
            if (ImagePath != "" && File.Exists(ImagePath))
            {
                dynamic RangeCell = (excelCell[nColumn, nRow]);
                dynamic width = RangeCell.MergeArea.Width;
                dynamic height = RangeCell.MergeArea.Height;
                double pixelsToPoints = 640, pixelsHeightToPoints = 480;

                dynamic left = RangeCell.Left, top = RangeCell.Top + 10;

                dynamic scale = width / pixelsToPoints;
                pixelsHeightToPoints = pixelsHeightToPoints * scale;

                var image = excelSheet.Shapes.AddPicture(ImagePath, true, true, left, top, width, pixelsHeightToPoints);
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
