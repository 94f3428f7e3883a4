/*
 * Defines an empty dialog form: its setup code only sets font scaling, a 630 by 349 client size,
 * its name and its caption, and Dispose releases the components container.
 */
namespace SiteSurveyReportMaker
{
    using System.Windows.Forms;

    public class frmFileFolderDialog : Form
    {
        private System.ComponentModel.IContainer components = null;

        public frmFileFolderDialog()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // frmFileFolderDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(630, 349);
            this.Name = "frmFileFolderDialog";
            this.Text = "frmFileFolderDialog";
            this.ResumeLayout(false);

        }
    }
}
