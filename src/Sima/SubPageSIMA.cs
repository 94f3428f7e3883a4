/*
 * Hosts a SIMA drawing control on a tab page and fits its view to the extent of the document's
 * SIMA points the first time the page is activated. The open-file command clears the guard, so the
 * extent is recomputed before the control is reinitialised.
 */
using SiteSurveyReportMaker.SystemAdmin;
using SiteSurveyReportMaker.ReportDocument;
using System.Xml;

namespace SiteSurveyReportMaker.Sima
{
    public class SubPageSIMA:TabPageBase
    {
        public SIMAControl SimaCtrl { get; }
        public SubPageSIMA():base()
        {
            SimaCtrl = new SIMAControl()
            {
                Dock = System.Windows.Forms.DockStyle.Fill
            };
            Content = SimaCtrl;
        }
        protected bool IsCreate = false;
        public override void Active()
        {
            if (!IsCreate)
            {
                decimal? maxy=null;
                decimal? miny=null;
                decimal? maxx=null;
                decimal? minx=null;
                // Bounding box over PointSIMA nodes only; for points (X,Y) (10,5) and (3,8) it
                // gives minx 3, maxx 10, miny 5, maxy 8.
                foreach (XmlNode x in SysAD.Document.Points)
                {
                    if (x is PointSIMA ps)
                    {
                        if (maxy == null || maxy < ps.Y)
                            maxy = ps.Y;
                        if (miny == null || miny > ps.Y)
                            miny = ps.Y;
                        if (maxx == null || maxx < ps.X)
                            maxx = ps.X;
                        if (minx == null || minx > ps.X)
                            minx = ps.X;
                    }
                }
                // All four are set together, so when there is no PointSIMA the view is left as it
                // was; note that the Y bounds are passed before the X bounds.
                if (maxx != null && maxy != null && minx != null && miny != null)
                    SimaCtrl.SetViewOrign((double)miny, (double)maxy, (double)minx, (double)maxx);
                IsCreate = true;
            }
        }
        public override object DoCommand(string Command, params object[] param)
        {
            switch (Command)
            {
                case "SIMAﾌｧｲﾙを開く":
                    IsCreate= false;
                    Active();
                    SimaCtrl.InitSimaCotrol();
                    return null;
                default:
                    return base.DoCommand(Command, param);
            }
        }
    }
}
