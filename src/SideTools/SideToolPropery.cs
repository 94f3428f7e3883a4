/*
 * Property-grid side panel that shows the land or point SysAD.Infomation reports as selected,
 * updating on its PropertyChanged events.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace SiteSurveyReportMaker.SideTools
{
    public class SideToolPropery : PropertyEditView, ISideTool
    {
        public SideToolPropery():base()
        {
            Dock = System.Windows.Forms.DockStyle.Fill;
            Name = "プロパティ";
            Text = "詳細情報";
            SysAD.Infomation.PropertyChanged += Infomation_PropertyChanged;
        }

        private void Infomation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A SelectedLot change is ignored, so the grid keeps showing the last land or point.
            switch (e.PropertyName)
            {
                case nameof(SysAD.Infomation.SelectedLand):
                    SelectedObject = SysAD.Infomation.SelectedLand;
                    break;
                case nameof(SysAD.Infomation.SelectedPoint):
                    SelectedObject = SysAD.Infomation.SelectedPoint;
                    break;
                case nameof(SysAD.Infomation.SelectedLot):
                    break;
            }
        }
        #region ISideTool メンバー
        /// <summary>
        /// The explicit ISideTool.Name forwards to the control's Name, which the constructor sets.
        /// </summary>
        string ISideTool.Name
        {
            get => this.Name;
            set => this.Name = value;
        }
        #endregion
    }

}
