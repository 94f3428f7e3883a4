/*
 * A Lot built from the same positional row that also carries a settable list of Lot objects,
 * starting empty.
 */
using System.Collections.Generic;
using System.Xml;

namespace SiteSurveyReportMaker.ReportDocument
{
    public class LotLoader : Lot
    {
        List<Lot> _usedLot;
        public LotLoader(XmlDocument doc, params string[] param)
            : base(doc, param)
        {
            _usedLot = new List<Lot>();
        }

        public List<Lot> UsedLot
        {
            get { return _usedLot; }
            set { _usedLot = value; }
        }
    }
}
