/*
 * Reads the land's 調査図ID attribute as a GUID, resolves it to an image path and places that picture
 * in the report.
 */
namespace SiteSurveyReportMaker
{
    public partial class CReportToExcel : CDataToExcel
    {
        private void SetTable12()
        {
            System.Nullable<System.Guid> surveyMapId = GetGuid(mvarLand.Land.GetAttribute("調査図ID"));
            string imagePath = GetImagePath(surveyMapId, "");
            SetPicture(imagePath, 163 + ICnt, 5);
        }
    }
}
