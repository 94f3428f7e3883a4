/*
 * Combo box that, when given a target object, writes each newly selected item back to the target's
 * named member through SetProperty.
 */
using SiteSurveyReportMaker.TargetObject;
using System;
using System.Windows.Forms;
namespace SiteSurveyReportMaker.SideTools
{
    public class ComboBoxEx : ComboBox
    {
        protected string _member;

        protected CTargetObject _target;

        public ComboBoxEx( CTargetObject target, string Member)
        {
            _member = Member;
            // With a null target no handlers are attached, so the selection reaches the object
            // only through any data binding.
            if (target != null)
            {
                _target = target;
                SelectedValueChanged += ComboBoxEx_SelectedValueChanged;
                target.PropertyChanged += Target_PropertyChanged;
            }
        }

        private void ComboBoxEx_SelectedValueChanged(object sender, EventArgs e)
        {
            _target?.SetProperty(_member, SelectedItem);
        }

        private void Target_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }
    }
}
