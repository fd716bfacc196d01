/*
 * Edits the CAdES part of the shared FileData_Sign object: a CAdES connection address, message and
 * signature timestamp authorities, and signer location. Activate copies FileData_Sign into the
 * controls through LoadTasks, and leaving the page in either direction copies them back through
 * SaveTasks. The connection settings for the CAdES address live in the group box's Tag, which
 * validation, the chooser and the settings dialog each replace. Checking CAdES clears and disables
 * both timestamp views. Signer location fields are filled from saved defaults at construction and
 * can be edited and optionally saved as new defaults.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace LordeNix.Wizard {
	public partial class Sign_CAdES : SignDesignerHelper {
		public Sign_CAdES() {
			InitializeComponent();
			// Starts unchecked; LoadTasks checks it only when FileData_Sign already holds
			// connection settings.
			collapsableGroupBox_CheckBox_CAdES.Checked = false;
			collapsableGroupBox_CheckBox_CAdES.Text = Properties.Resources.Text_IncludeCAdES;
			tsa_View_MessageTimestamp.Text = Properties.Resources.Text_IncludeMessageTimeStamp;
			tsa_View_SignatureTimestamp.Text = Properties.Resources.Text_IncludeSignatureTimeStamp;
			collapsableGroupBox_CheckBox_SignerLocation.Text = Properties.Resources.Text_IncludeSignerLocation;
			// Runs once at construction, so signer location fields are filled before the first
			// Activate.
			LoadSignerLocation();
		}
		public override bool SkeepMe() {
			return FileData_Sign.TokenGostMode;
		}
		public override void Activate() {
			Context.Wizard.PrevButton.Enabled = true;
			Context.Wizard.NextButton.Enabled = true;
			LoadTasks();
		}
		public override bool CanGoNextPage() {
			// Saving on both Next and Previous keeps FileData_Sign matching the controls whichever
			// way the user leaves; navigation is never blocked.
			SaveTasks();
			return true;
		}
		public override bool CanGoPreviousPage() {
			SaveTasks();
			return true;
		}
		private void LoadTasks() {
			if(FileData_Sign.CAdES_ConnectionSettings != null) {
				collapsableGroupBox_CheckBox_CAdES.Checked = true;
				textBox_CAdES_Address.Text = FileData_Sign.CAdES_ConnectionSettings.Uri;
				// Tag keeps the whole ConnectionSettings object, not just the Uri, so options
				// edited in the settings dialog survive.
				collapsableGroupBox_CheckBox_CAdES.Tag = FileData_Sign.CAdES_ConnectionSettings;
			}
			if(FileData_Sign.MessageTimestamp_TSA != null) {
				tsa_View_MessageTimestamp.TSA = FileData_Sign.MessageTimestamp_TSA;
				tsa_View_MessageTimestamp.Checked = true;
			}
			if(FileData_Sign.SignatureTimestamp_TSA != null) {
				tsa_View_SignatureTimestamp.TSA = FileData_Sign.SignatureTimestamp_TSA;
				tsa_View_SignatureTimestamp.Checked = true;
			}
			collapsableGroupBox_CheckBox_SignerLocation.Checked = FileData_Sign.SignerLocation;
		}
		private void SaveTasks() {
			// Cleared first so an unchecked group box leaves no settings behind. With an empty
			// address a default ConnectionSettings is stored; otherwise Tag is used, which yields
			// null if Tag is not a ConnectionSettings.
			FileData_Sign.CAdES_ConnectionSettings = null;
			if(collapsableGroupBox_CheckBox_CAdES.Checked) {
				FileData_Sign.CAdES_ConnectionSettings = string.IsNullOrEmpty(textBox_CAdES_Address.Text) ? new ConnectionSettings() : collapsableGroupBox_CheckBox_CAdES.Tag as ConnectionSettings;
			}
			// Both views are copied as they stand, null included.
			FileData_Sign.MessageTimestamp_TSA = tsa_View_MessageTimestamp.TSA;
			FileData_Sign.SignatureTimestamp_TSA = tsa_View_SignatureTimestamp.TSA;

			FileData_Sign.SignerLocation = collapsableGroupBox_CheckBox_SignerLocation.Checked;
		}
		#region Check UIs
		/// <summary>
		/// Empty text passes. A valid address is replaced by the form IsUriValid returns, and a
		/// fresh ConnectionSettings is built from it, dropping any options set earlier. Invalid
		/// text cancels, so focus stays in the box.
		/// </summary>
		private void textBox_CAdES_Address_Validating(object sender, CancelEventArgs e) {
			if(string.IsNullOrEmpty(textBox_CAdES_Address.Text)) {
				return;
			}
			string url;
			if(NetRoutines.IsUriValid(textBox_CAdES_Address.Text, out url, false)) {
				textBox_CAdES_Address.Text = url;
				collapsableGroupBox_CheckBox_CAdES.Tag = new ConnectionSettings(textBox_CAdES_Address.Text);
				return;
			}
			e.Cancel = true;
		}
		private void button_CAdES_Settings_Click(object sender, EventArgs e) {
			// The dialog opens only with CAdES checked and an address present; anything but OK
			// keeps the previous Tag.
			if(collapsableGroupBox_CheckBox_CAdES.Checked && !string.IsNullOrEmpty(textBox_CAdES_Address.Text)) {
				ConnectionSettingsUI connectionSettings_UI = new ConnectionSettingsUI(false, false, collapsableGroupBox_CheckBox_CAdES.Tag as ConnectionSettings);
				if(connectionSettings_UI.ShowDialog() == DialogResult.OK) {
					collapsableGroupBox_CheckBox_CAdES.Tag = connectionSettings_UI.ConnectionSettings;
				}
				connectionSettings_UI.Dispose();
			}
		}
		private void collapsableGroupBox_CheckBox_CAdES_CheckedChanged(object sender, EventArgs e) {
			// Checking CAdES unchecks both timestamp views and disables them; unchecking
			// re-enables them but leaves them unchecked.
			if(collapsableGroupBox_CheckBox_CAdES.Checked) {
				tsa_View_MessageTimestamp.Checked = tsa_View_SignatureTimestamp.Checked = false;
			}
			tsa_View_MessageTimestamp.Enabled = tsa_View_SignatureTimestamp.Enabled = !collapsableGroupBox_CheckBox_CAdES.Checked;
		}
		private void button_CAdES_Choose_Click(object sender, EventArgs e) {
			// The chosen entry's Uri fills the box and the entry itself seeds a new
			// ConnectionSettings.
			Settings settings = Settings.Load();
			ChooseTSA chooseTSA = new ChooseTSA(settings);
			if(chooseTSA.ShowDialog() == DialogResult.OK && !string.IsNullOrEmpty(chooseTSA.TSA_Name)) {
				textBox_CAdES_Address.Text = settings.TSA[chooseTSA.TSA_Name].Uri;
				collapsableGroupBox_CheckBox_CAdES.Tag = new ConnectionSettings(settings.TSA[chooseTSA.TSA_Name]);
			}
			chooseTSA.Dispose();
		}
		#endregion
		#region SignerLocation UI
		/// <summary>
		/// Returns false when the dialog is not confirmed, leaving FileData_Sign untouched. On OK
		/// the values are stored, and when SaveSignerLocation is true they also become defaults,
		/// postal lines keyed PostalAddress_1, PostalAddress_2 and so on in order.
		/// </summary>
		private bool GetSignerLocation() {
			Sign.GetSignerLocation getSignerLocation = new Sign.GetSignerLocation(FileData_Sign.SignerLocation_Country, FileData_Sign.SignerLocation_Locality, FileData_Sign.SignerLocation_PostalAddress);
			if(getSignerLocation.ShowDialog() != DialogResult.OK) {
				return false;
			}
			FileData_Sign.SignerLocation_Country = getSignerLocation.Country;
			FileData_Sign.SignerLocation_Locality = getSignerLocation.Locality;
			FileData_Sign.SignerLocation_PostalAddress = getSignerLocation.PostalAddress;
			if(getSignerLocation.SaveSignerLocation()) {
				Settings settings = Settings.Load();
				settings.DefaultSignerLocation["CountryName"] = getSignerLocation.Country;
				settings.DefaultSignerLocation["LocalityName"] = getSignerLocation.Locality;
				for(int i = 0; i < getSignerLocation.PostalAddress.Length; i++) {
					settings.DefaultSignerLocation["PostalAddress_" + (i + 1).ToString()] = getSignerLocation.PostalAddress[i];
				}
				Settings.Save();
			}
			return true;
		}
		private void button_EditSignerLocation_Click(object sender, EventArgs e) {
			// The result is ignored; the text is rebuilt either way.
			GetSignerLocation();
			UpdateSignerLocationString();
		}
		/// <summary>
		/// Fills only null fields, from saved defaults; the country falls back to "RU" when no
		/// default exists either. Empty strings count as set and are kept.
		/// </summary>
		private void LoadSignerLocation() {
			Settings settings = Settings.Load();
			if(FileData_Sign.SignerLocation_Country == null) {
				FileData_Sign.SignerLocation_Country = settings.DefaultSignerLocation["CountryName"];
			}
			if(FileData_Sign.SignerLocation_Country == null) {
				FileData_Sign.SignerLocation_Country = "RU";
			}
			if(FileData_Sign.SignerLocation_Locality == null) {
				FileData_Sign.SignerLocation_Locality = settings.DefaultSignerLocation["LocalityName"];
			}
			for(int i = 0; i <FileData_Sign.SignerLocation_PostalAddress.Length; i++) {
				if(FileData_Sign.SignerLocation_PostalAddress[i] == null) {
					FileData_Sign.SignerLocation_PostalAddress[i] = settings.DefaultSignerLocation["PostalAddress_" + (i + 1).ToString()];
				}
			}
			UpdateSignerLocationString();
		}
		/// <summary>
		/// Joins the non-empty parts with "; " and strips the trailing separator: country "RU",
		/// locality "Kazan" and no postal lines give "RU; Kazan".
		/// </summary>
		private void UpdateSignerLocationString() {
			string separator = "; ";
			textBox_SignerLocation.Text = string.Empty;
			if(!string.IsNullOrEmpty(FileData_Sign.SignerLocation_Country)) {
				textBox_SignerLocation.Text += FileData_Sign.SignerLocation_Country + separator;
			}
			if(!string.IsNullOrEmpty(FileData_Sign.SignerLocation_Locality)) {
				textBox_SignerLocation.Text += FileData_Sign.SignerLocation_Locality + separator;
			}
			foreach(string postalAddressPart in FileData_Sign.SignerLocation_PostalAddress) {
				if(!string.IsNullOrEmpty(postalAddressPart)) {
					textBox_SignerLocation.Text += postalAddressPart + separator;
				}
			}
			if(!string.IsNullOrEmpty(textBox_SignerLocation.Text) && textBox_SignerLocation.Text.Substring(textBox_SignerLocation.Text.Length - separator.Length, separator.Length) == separator) {
				textBox_SignerLocation.Text = textBox_SignerLocation.Text.Remove(textBox_SignerLocation.Text.Length - separator.Length);
			}
		}
		#endregion
	}
}
