/*
 * A collection node named RightsRelationalPersons. It reports any change within it to its ItemBase
 * parent as a change of property "RightsRelationalPersons", with the parent as sender; the
 * original property name is dropped.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
namespace SiteSurveyReportMaker.ReportDocument
{
    public class RightsRelationalPersons : ItemCollectionBase
    {
        #region constructor
        public RightsRelationalPersons(XmlDocument doc)
            : base("RightsRelationalPersons", doc)
        {
            PropertyChanged += new PropertyChangedEventHandler(RightsRelationalPersons_PropertyChanged);
        }
        #endregion

        private void RightsRelationalPersons_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ItemBase parent = ParentNode as ItemBase;
            if (parent != null)
            {
                parent.OnPropertyChanged(parent, "RightsRelationalPersons");
            }
        }
    }
}
