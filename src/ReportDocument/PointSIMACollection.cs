/*
 * Typed Points element of the report. It holds Point children and three photo-name suffix
 * attributes whose defaults are F, N and T.
 */
namespace SiteSurveyReportMaker.ReportDocument
{
    public class PointSIMACollection : ItemCollectionBase
    {
        public PointSIMACollection(System.Xml.XmlDocument doc): base ("Points",doc)
        { 
        }

        /// <summary>
        /// Creates a new Points element in the same document and carries over the three suffixes,
        /// using the defaults where they are missing; child points are not copied.
        /// </summary>
        public PointSIMACollection(PointSIMACollection before) : base( "Points", before.OwnerDocument) {

            SetAttributeHelper("遠景写真接尾", before.GetAttributeHelper<string>("遠景写真接尾","F"));
            SetAttributeHelper("近景写真接尾", before.GetAttributeHelper<string>("近景写真接尾", "N"));
            SetAttributeHelper("立会写真接尾", before.GetAttributeHelper<string>("立会写真接尾", "T"));

        }

        /// <summary>
        /// The numeric ID is turned into text for the lookup among Point elements.
        /// </summary>
        public PointSIMA GetPointSIMA(long ID)
        {
            return (PointSIMA)GetElementByID("Point", ID.ToString());
        }

        /// <summary>
        /// Goes through the global SysAD.Document rather than this element's owner document.
        /// </summary>
        public SiteSurveyReportMaker.TargetObject.CPoint GetPoint(long ID)
        {
            return SysAD.Document.PointObjects.CreatePointObject(ID);
        }

        public string 遠景写真接尾 { get { return GetAttributeHelper<string>("遠景写真接尾", "F"); } set { SetAttributeHelper("遠景写真接尾", value); } }
        public string 近景写真接尾 { get { return GetAttributeHelper<string>("近景写真接尾", "N"); } set { SetAttributeHelper("近景写真接尾", value); } }
        public string 立会写真接尾 { get { return GetAttributeHelper<string>("立会写真接尾", "T"); } set { SetAttributeHelper("立会写真接尾", value); } }
    }

}
