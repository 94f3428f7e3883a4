using MinoLia.ManageToolStrip;


using System.Windows.Forms;

namespace SiteSurveyReportMaker.SideTools
{
    /// <summary>
    /// サイドツールインターフェイス
    /// </summary>
    public interface ISideTool
    {
        string Name { get; set; }

    }
}
