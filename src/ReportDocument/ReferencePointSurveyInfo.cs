/*
 * An ItemBase node named ReferencePointSurveyInfo. It passes each of its own PropertyChanged
 * notifications to its parent when the parent is an ItemBase, keeping the property name and giving
 * itself as sender.
 */
using System.ComponentModel;
using System.Xml;

namespace SiteSurveyReportMaker.ReportDocument
{
    public class ReferencePointSurveyInfo : ItemBase
    {
        public ReferencePointSurveyInfo(XmlDocument doc)
            : base("ReferencePointSurveyInfo", doc)
        {
            PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ReferencePointSurveyInfo_PropertyChanged);
        }
        private void ReferencePointSurveyInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ItemBase parent = ParentNode as ItemBase;
            if (parent != null)
            {
                parent.OnPropertyChanged(this, e.PropertyName);
            }
        }
    }
}
