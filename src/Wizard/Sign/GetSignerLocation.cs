/*
 * Modal form that edits a signer's country, locality and six postal-address lines, prefilled from
 * the constructor and read back through properties after the dialog closes. The address boxes are
 * created in a loop into an array, so PostalAddressLines alone sets how many exist, where they sit
 * and which tab stops follow. The save-as-default choice is read separately through
 * SaveSignerLocation.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LordeNix.Wizard.Sign
{
    /// <summary>
    /// Ввод местоположения подписанта: страна, населённый пункт и до 6 строк почтового адреса.
    /// </summary>
    public class GetSignerLocation : Form
    {
        /// <summary>
        /// Settings keeps PostalAddress_1 to PostalAddress_6.
        /// </summary>
        private const int PostalAddressLines = 6;

        private Label label_Country;
        private TextBox textBox_Country;
        private Label label_Locality;
        private TextBox textBox_Locality;
        private Label label_PostalAddress;
        private TextBox[] textBox_PostalAddress;
        private CheckBox checkBox_SaveSignerLocation;
        private Button button_OK;
        private Button button_Cancel;

        public string Country
        {
            get { return textBox_Country.Text; }
        }

        public string Locality
        {
            get { return textBox_Locality.Text; }
        }

        /// <summary>
        /// Always 6 lines; an empty line is "".
        /// </summary>
        public string[] PostalAddress
        {
            get
            {
                string[] PostalAddress = new string[PostalAddressLines];
                for (int i = 0; i < PostalAddressLines; i++)
                    PostalAddress[i] = textBox_PostalAddress[i].Text;
                return PostalAddress;
            }
        }

        public GetSignerLocation(string Country, string Locality, string[] PostalAddress)
        {
            InitializeComponent();

            textBox_Country.Text = Country ?? "";
            textBox_Locality.Text = Locality ?? "";
            // Null arrays and null entries become empty boxes, and entries past the sixth are
            // dropped, so an 8-element input keeps items 0 to 5.
            for (int i = 0; PostalAddress != null && i < PostalAddress.Length && i < PostalAddressLines; i++)
                textBox_PostalAddress[i].Text = PostalAddress[i] ?? "";
        }

        /// <summary>
        /// True when the location is to be saved as the default.
        /// </summary>
        public bool SaveSignerLocation()
        {
            return checkBox_SaveSignerLocation.Checked;
        }

        /// <summary>
        /// Each address box sits 26 px below the previous one, starting at y 62. Box 6 lands at 62
        /// + 5 × 26 = 192, and the checkbox at 218 follows one step later. Tab indices 2 to 7
        /// likewise run into the checkbox's 8.
        /// </summary>
        private void InitializeComponent()
        {
            this.label_Country = new Label();
            this.textBox_Country = new TextBox();
            this.label_Locality = new Label();
            this.textBox_Locality = new TextBox();
            this.label_PostalAddress = new Label();
            this.textBox_PostalAddress = new TextBox[PostalAddressLines];
            this.checkBox_SaveSignerLocation = new CheckBox();
            this.button_OK = new Button();
            this.button_Cancel = new Button();
            this.SuspendLayout();
            this.ClientSize = new Size(400, 296);
            //
            // label_Country, textBox_Country
            //
            this.label_Country.Location = new Point(10, 10);
            this.label_Country.Name = "label_Country";
            this.label_Country.Size = new Size(120, 20);
            this.label_Country.Text = Properties.Resources.GetSignerLocation_Country;
            this.label_Country.TextAlign = ContentAlignment.MiddleRight;
            this.textBox_Country.Location = new Point(135, 10);
            this.textBox_Country.Name = "textBox_Country";
            this.textBox_Country.Size = new Size(255, 20);
            this.textBox_Country.TabIndex = 0;
            //
            // label_Locality, textBox_Locality
            //
            this.label_Locality.Location = new Point(10, 36);
            this.label_Locality.Name = "label_Locality";
            this.label_Locality.Size = new Size(120, 20);
            this.label_Locality.Text = Properties.Resources.GetSignerLocation_Locality;
            this.label_Locality.TextAlign = ContentAlignment.MiddleRight;
            this.textBox_Locality.Location = new Point(135, 36);
            this.textBox_Locality.Name = "textBox_Locality";
            this.textBox_Locality.Size = new Size(255, 20);
            this.textBox_Locality.TabIndex = 1;
            //
            // label_PostalAddress, textBox_PostalAddress
            //
            this.label_PostalAddress.Location = new Point(10, 62);
            this.label_PostalAddress.Name = "label_PostalAddress";
            this.label_PostalAddress.Size = new Size(120, 20);
            this.label_PostalAddress.Text = Properties.Resources.GetSignerLocation_PostalAddress;
            this.label_PostalAddress.TextAlign = ContentAlignment.MiddleRight;
            for (int i = 0; i < PostalAddressLines; i++)
            {
                this.textBox_PostalAddress[i] = new TextBox();
                this.textBox_PostalAddress[i].Location = new Point(135, 62 + i * 26);
                this.textBox_PostalAddress[i].Name = "textBox_PostalAddress_" + (i + 1).ToString();
                this.textBox_PostalAddress[i].Size = new Size(255, 20);
                this.textBox_PostalAddress[i].TabIndex = 2 + i;
                this.Controls.Add(this.textBox_PostalAddress[i]);
            }
            //
            // checkBox_SaveSignerLocation
            //
            this.checkBox_SaveSignerLocation.Location = new Point(135, 218);
            this.checkBox_SaveSignerLocation.Name = "checkBox_SaveSignerLocation";
            this.checkBox_SaveSignerLocation.Size = new Size(255, 24);
            this.checkBox_SaveSignerLocation.TabIndex = 8;
            this.checkBox_SaveSignerLocation.Text = Properties.Resources.GetSignerLocation_SaveAsDefault;
            this.checkBox_SaveSignerLocation.UseVisualStyleBackColor = true;
            //
            // button_OK
            //
            this.button_OK.DialogResult = DialogResult.OK;
            this.button_OK.Location = new Point(234, 263);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new Size(75, 23);
            this.button_OK.TabIndex = 9;
            this.button_OK.Text = Properties.Resources.Text_OK;
            this.button_OK.UseVisualStyleBackColor = true;
            //
            // button_Cancel
            //
            this.button_Cancel.DialogResult = DialogResult.Cancel;
            this.button_Cancel.Location = new Point(315, 263);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new Size(75, 23);
            this.button_Cancel.TabIndex = 10;
            this.button_Cancel.Text = Properties.Resources.Text_Abort;
            this.button_Cancel.UseVisualStyleBackColor = true;
            //
            // GetSignerLocation
            //
            this.AcceptButton = this.button_OK;
            this.CancelButton = this.button_Cancel;
            this.Controls.Add(this.label_Country);
            this.Controls.Add(this.textBox_Country);
            this.Controls.Add(this.label_Locality);
            this.Controls.Add(this.textBox_Locality);
            this.Controls.Add(this.label_PostalAddress);
            this.Controls.Add(this.checkBox_SaveSignerLocation);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_Cancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GetSignerLocation";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Properties.Resources.GetSignerLocation_Title;
            this.ResumeLayout(false);
        }
    }
}
