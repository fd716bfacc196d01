/*
 * Shows a fixed-size dialog with the program name from the loaded settings, the assembly version
 * and the license state. The OK button is both the accept and the cancel button, so Enter and
 * Escape close it the same way.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SPS.UI.License;

namespace LordeNix
{
    /// <summary>
    /// О программе: название, версия и состояние лицензии.
    /// </summary>
    public class About : Form
    {
        private Label label_ProgramName;
        private Label label_Version;
        private Label label_License;
        private Button button_OK;

        public About()
        {
            InitializeComponent();

            label_ProgramName.Text = Settings.Load().ProgramName;
            label_Version.Text = string.Format(Properties.Resources.About_Version, typeof(About).Assembly.GetName().Version);
            // Every license state other than Compliant shows the no-license text.
            label_License.Text = new License().LoadAndVerifyLicense(Product.LordeNix) == LicenseState.Compliant
                ? Properties.Resources.About_LicenseActive
                : Properties.Resources.About_NoLicense;
        }

        private void InitializeComponent()
        {
            this.label_ProgramName = new Label();
            this.label_Version = new Label();
            this.label_License = new Label();
            this.button_OK = new Button();
            this.SuspendLayout();
            //
            // label_ProgramName
            //
            this.label_ProgramName.Font = new Font("Arial", 14.25F, FontStyle.Bold, GraphicsUnit.Point);
            this.label_ProgramName.Location = new Point(10, 10);
            this.label_ProgramName.Name = "label_ProgramName";
            this.label_ProgramName.Size = new Size(330, 30);
            //
            // label_Version
            //
            this.label_Version.Location = new Point(10, 45);
            this.label_Version.Name = "label_Version";
            this.label_Version.Size = new Size(330, 20);
            //
            // label_License
            //
            this.label_License.Location = new Point(10, 70);
            this.label_License.Name = "label_License";
            this.label_License.Size = new Size(330, 40);
            //
            // button_OK
            //
            this.button_OK.DialogResult = DialogResult.OK;
            this.button_OK.Location = new Point(265, 115);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new Size(75, 23);
            this.button_OK.TabIndex = 0;
            this.button_OK.Text = Properties.Resources.Text_OK;
            this.button_OK.UseVisualStyleBackColor = true;
            //
            // About
            //
            this.AcceptButton = this.button_OK;
            this.CancelButton = this.button_OK;
            this.ClientSize = new Size(350, 150);
            this.Controls.Add(this.label_ProgramName);
            this.Controls.Add(this.label_Version);
            this.Controls.Add(this.label_License);
            this.Controls.Add(this.button_OK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "About";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Properties.Resources.Command_About;
            this.ResumeLayout(false);
        }
    }
}
