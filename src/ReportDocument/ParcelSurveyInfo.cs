/*
 * An ItemBase node named ParcelSurveyInfo. It passes each of its own PropertyChanged notifications
 * up to its parent when the parent is an ItemBase, with itself as sender and the same property
 * name.
 */
using System.ComponentModel;
using System.Xml;

namespace SiteSurveyReportMaker.ReportDocument
{
    public class ParcelSurveyInfo : ItemBase
    {
        public ParcelSurveyInfo(XmlDocument doc)
            : base("ParcelSurveyInfo", doc)
        {
            PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ParcelSurveyInfo_PropertyChanged);
        }
        private void ParcelSurveyInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ItemBase parent = ParentNode as ItemBase;
            if (parent != null)
            {
                parent.OnPropertyChanged(this, e.PropertyName);
            }
        }
    }
}
