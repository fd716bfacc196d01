/*
 * Shows each operation's options on its own tab and copies them between the controls and a
 * Settings object. The constructor builds the controls, then fills them from Settings.Load()
 * through LoadSettings. When OK is clicked, SaveSettings copies every control value back onto a
 * freshly loaded Settings instance. Cancel has no handler, so it writes nothing. LoadSettings and
 * SaveSettings mirror each other property by property, so a new option needs a line in both.
 */
using System;
using System.Windows.Forms;
using SPS.UI.WinForms;
using LordeNix.Properties;


namespace LordeNix
{
	public partial class SettingsForm : Form
	{
		public SettingsForm()
		{
			// InitializeComponent must run first, since LoadSettings writes into the controls it
			// creates.
			InitializeComponent();
			LoadSettings(Settings.Load());
			// Set after InitializeComponent, this replaces the designer's client height of 275;
			// the designer's minimum height is 300.
			this.Height = 400;
			tsA_View_Common.Text = Resources.Text_TSAs;
		}

		/// <summary>
		/// The parameter named Settings hides the Settings type inside this method, so every
		/// Settings.X here reads the passed instance. Decrypt has no Base64 box, and Verify and
		/// DeleteSign have no certificate chooser, so those tabs map fewer properties.
		/// </summary>
		private void LoadSettings(Settings Settings)
		{
			tsA_View_Common.TSA = Settings.TSA;

			checkBox_Encrypt_Greetings.Checked = Settings.ShowGreetingEncrypt;
			checkBox_Encrypt_Base64.Checked = Settings.Base64Encrypt;
			chooseCertificate_Encrypt_DefaultCertificate.Certificates = Settings.DefaultCertificatesEncrypt;

			checkBox_Decrypt_Greetings.Checked = Settings.ShowGreetingDecrypt;
			chooseCertificate_Decrypt_DefaultCertificate.Certificates = Settings.DefaultCertificatesDecrypt;

			checkBox_Sign_Greetings.Checked = Settings.ShowGreetingSign;
			checkBox_Sign_Base64.Checked = Settings.Base64Sign;
			checkBox_Sign_Attached.Checked = Settings.AttachedSign;
			chooseCertificate_Sign_DefaultCertificate.Certificates = Settings.DefaultCertificatesSign;

			checkBox_Verify_Greetings.Checked = Settings.ShowGreetingVerify;
			checkBox_Verify_AlwaysCheckCertificates.Checked = Settings.CheckCertificatesVerify;

			checkBox_AddSign_Greetings.Checked = Settings.ShowGreetingAddSign;
			checkBox_AddSign_Base64.Checked = Settings.Base64AddSign;
			chooseCertificate_AddSign_DefaultCertificate.Certificates = Settings.DefaultCertificatesAddSign;

			checkBox_CoSign_Greetings.Checked = Settings.ShowGreetingCoSign;
			checkBox_CoSign_Base64.Checked = Settings.Base64CoSign;
			checkBox_CoSign_AlwaysCheckCertificates.Checked = Settings.CheckCertificatesCoSign;
			chooseCertificate_CoSign_DefaultCertificate.Certificates = Settings.DefaultCertificatesCoSign;

			checkBox_DeleteSign_Greetings.Checked = Settings.ShowGreetingDeleteSign;
			checkBox_DeleteSign_Base64.Checked = Settings.Base64DeleteSign;
			checkBox_DeleteSign_AlwaysCheckCertificates.Checked = Settings.CheckCertificatesDeleteSign;

		}

		/// <summary>
		/// Writes the same properties LoadSettings reads, in the same order, taking each value from
		/// its control.
		/// </summary>
		private void SaveSettings(Settings Settings)
		{
			Settings.TSA = tsA_View_Common.TSA;

			Settings.ShowGreetingEncrypt = checkBox_Encrypt_Greetings.Checked;
			Settings.Base64Encrypt = checkBox_Encrypt_Base64.Checked;
			Settings.DefaultCertificatesEncrypt = chooseCertificate_Encrypt_DefaultCertificate.Certificates;

			Settings.ShowGreetingDecrypt = checkBox_Decrypt_Greetings.Checked;
			Settings.DefaultCertificatesDecrypt = chooseCertificate_Decrypt_DefaultCertificate.Certificates;

			Settings.ShowGreetingSign = checkBox_Sign_Greetings.Checked;
			Settings.Base64Sign = checkBox_Sign_Base64.Checked;
			Settings.AttachedSign = checkBox_Sign_Attached.Checked;
			Settings.DefaultCertificatesSign = chooseCertificate_Sign_DefaultCertificate.Certificates;

			Settings.ShowGreetingVerify = checkBox_Verify_Greetings.Checked;
			Settings.CheckCertificatesVerify = checkBox_Verify_AlwaysCheckCertificates.Checked;

			Settings.ShowGreetingAddSign = checkBox_AddSign_Greetings.Checked;
			Settings.Base64AddSign = checkBox_AddSign_Base64.Checked;
			Settings.DefaultCertificatesAddSign = chooseCertificate_AddSign_DefaultCertificate.Certificates;

			Settings.ShowGreetingCoSign = checkBox_CoSign_Greetings.Checked;
			Settings.Base64CoSign = checkBox_CoSign_Base64.Checked;
			Settings.CheckCertificatesCoSign = checkBox_CoSign_AlwaysCheckCertificates.Checked;
			Settings.DefaultCertificatesCoSign = chooseCertificate_CoSign_DefaultCertificate.Certificates;

			Settings.ShowGreetingDeleteSign = checkBox_DeleteSign_Greetings.Checked;
			Settings.Base64DeleteSign = checkBox_DeleteSign_Base64.Checked;
			Settings.CheckCertificatesDeleteSign = checkBox_DeleteSign_AlwaysCheckCertificates.Checked;

		}
		/// <summary>
		/// Runs before the dialog closes with DialogResult.OK, and also when Enter triggers the
		/// accept button.
		/// </summary>
		private void button_OK_Click(object sender, EventArgs e)
		{
			SaveSettings(Settings.Load());
		}
	}
}
