using System;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

using SPS.UI.WinForms.CertificateStore;

using LordeNix.Properties;

using SPS.Crypto;


namespace LordeNix.Wizard
{
	/// <summary>
	/// CoSign_Certificates select X509-certificates which shell be cosigned.
	/// </summary>
	public partial class CoSign_Certificates : CoSignDesignerHelper
	{
		#region Konstruktor, Override-Methoden, Klonspezifikation

		/// <summary>
		/// CoSign_Certificates select X509-certificates which shell be cosigned.
		/// </summary>
		public CoSign_Certificates()
		{
			InitializeComponent();
		} // public CoSign_Certificates()

		/// <summary>
		/// Function that initializes and prepares the page for display.
		/// </summary>
		public override void Activate()
		{
			// Both navigation buttons are always enabled here. An empty certificate list is caught
			// in CanGoNextPage instead.
			Context.Wizard.PrevButton.Enabled = true;
			Context.Wizard.NextButton.Enabled = true;

			// load options
			this.LoadTasks();

			// Register events
			this.certificatesGrid.dataGridView.SelectionChanged += new EventHandler(this.dataGridView_SelectionChanged);

			// sort rows
			this.certificatesGrid.Sort("Column_Subject", ListSortDirection.Ascending);

			// Enable/Disable buttons
			this.EnableButtons();
		} // public override void Activate()

		/// <summary>
		/// Function to perform logic associated with going forward a page in the sequence. Verify all user input and return TRUE
		/// if validation passes and the user is able to go to the next page, FALSE otherwise. 
		/// </summary>
		/// <returns>TRUE if validation passes and the user is able to go to the next page; FALSE otherwise.</returns>
		public override bool CanGoNextPage()
		{
			// An empty list blocks the Next step. Nothing is stored to FileData_CoSign in that
			// case.
			if (this.certificatesGrid.Certificates.Count < 1)
			{
				System.Windows.Forms.MessageBox.Show(String.Format(Resources.Sign_Certificates_NoCertificates), Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			} // if

			// Store certificates
			FileData_CoSign.CoSignCertificates = this.certificatesGrid.Certificates;

			// Store X509 include option
			FileData_CoSign.X509IncludeOption = this.X509IncludeOption;

			return true;
		} // public override bool CanGoNextPage ()

		/// <summary>
		/// Function to perform logic associated with going back a page in the sequence. Verify all user input and return TRUE
		/// if validation passes and the user is able to go to the previous page, FALSE otherwise.
		/// </summary>
		/// <returns>TRUE if validation passes and the user is able to go to the previous page; FALSE otherwise.</returns>
		public override bool CanGoPreviousPage()
		{
			// Store certificates
			FileData_CoSign.CoSignCertificates = this.certificatesGrid.Certificates;

			// Store X509 include option
			FileData_CoSign.X509IncludeOption = this.X509IncludeOption;

			// Going back is never blocked. The current list and option are stored even when the
			// list is empty, so they are restored by LoadTasks on return.
			return true;
		} // public override bool CanGoPreviousPage ()

		#endregion Konstruktor, Override-Methoden, Klonspezifikation

		#region Eigene Funktionen

		/// <summary>
		/// Get or set X509 include option. Default is EndCertOnly.
		/// </summary>
		System.Security.Cryptography.X509Certificates.X509IncludeOption X509IncludeOption
		{
			// WholeChain is checked first, then None. Any other state, including none checked,
			// reads as EndCertOnly.
			get
			{
				// Get selected radio button
				if (this.radioButton_Include_WholeChain.Checked == true)
					return System.Security.Cryptography.X509Certificates.X509IncludeOption.WholeChain;
				else if (this.radioButton_Include_None.Checked == true)
					return System.Security.Cryptography.X509Certificates.X509IncludeOption.None;
				else
					return System.Security.Cryptography.X509Certificates.X509IncludeOption.EndCertOnly;
			}
			set
			{
				// Set correct radio button
				switch (value)
				{
					case System.Security.Cryptography.X509Certificates.X509IncludeOption.WholeChain:
						this.radioButton_Include_WholeChain.Checked = true;
						break;
					case System.Security.Cryptography.X509Certificates.X509IncludeOption.None:
						this.radioButton_Include_None.Checked = true;
						break;
					case System.Security.Cryptography.X509Certificates.X509IncludeOption.EndCertOnly:
					// ExcludeRoot has no radio button of its own and shows as EndCertOnly, so a
					// stored ExcludeRoot is saved back as EndCertOnly the next time the page is
					// left. A value outside these cases leaves the radio buttons as they are.
					case System.Security.Cryptography.X509Certificates.X509IncludeOption.ExcludeRoot:
						this.radioButton_Include_EndCertOnly.Checked = true;
						break;
				} // switch
			}
		} // System.Security.Cryptography.X509Certificates.X509IncludeOption X509IncludeOption

		#endregion Eigene Funktionen

		#region Eigene Ereignisbehandlungsroutinen
		/// <summary>
		/// Loads signature options into dialog.
		/// </summary>
		private void LoadTasks()
		{
			// Load certificates
			this.certificatesGrid.Certificates = FileData_CoSign.CoSignCertificates;

			// Load X509 include option
			this.X509IncludeOption = FileData_CoSign.X509IncludeOption;

			// Enable/Disable buttons on TOP of dialog box
			this.EnableButtons();
		} // private void LoadTasks()

		private void button_AddFromStore_Click(object sender, EventArgs e)
		{
			CertificateStore certificateStore = new CertificateStore(CertificateStore.StoreType.My, true, true, null, this.certificatesGrid.Certificates);

			// On Cancel the grid, its selection and the buttons stay unchanged.
			if (certificateStore.ShowDialog() == DialogResult.OK)
			{
				// Remove selection from grid
				this.certificatesGrid.dataGridView.ClearSelection();

				// The selection was cleared first, so afterwards only the newly added rows are
				// selected and Remove/Properties act on them.
				foreach (X509Certificate2 certificate in certificateStore.SelectedCertificates)
				{
					// A certificate already in the grid is not added twice. Each duplicate gets
					// its own error naming its CN, and the loop goes on with the remaining
					// certificates.
					if (this.certificatesGrid.GetRowByCertificate(certificate) == null)
					{
						// Add certificate to list of certificates
						this.certificatesGrid.dataGridView.Rows[this.certificatesGrid.AddCertificate(certificate)].Selected = true;
					} // if
					else
					{
						MessageBox.Show(String.Format(Resources.CertificateStore_CertificateExists, Helper.GetNameComponent(certificate.Subject, "CN")), Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
					} // else
				} // foreach

				// Sort rows
				this.certificatesGrid.Sort();

				// Enable/Disable buttons
				this.EnableButtons();
			} // if
			certificateStore.Dispose();
		} // private void button_AddFromStore_Click(object sender, EventArgs e)

		private void button_Remove_Click(object sender, EventArgs e)
		{
			// Remove rows
			this.certificatesGrid.RemoveSelectedRows();

			// Enable/Disable buttons
			this.EnableButtons();
		} // private void button_Remove_Click(object sender, EventArgs e)

		private void button_RemoveAll_Click(object sender, EventArgs e)
		{
			// Remove rows
			this.certificatesGrid.RemoveAllRows();

			// Enable/Disable buttons
			this.EnableButtons();
		} // private void button_RemoveAll_Click(object sender, EventArgs e)

		private void button_Properties_Click(object sender, EventArgs e)
		{
			// Nothing happens without a selection, even if this is reached from the context menu.
			if (this.certificatesGrid.SelectedRows.Count < 1)
				return;

			// With several rows selected, only the last entry of SelectedRows is shown.
			X509Certificate2 certificate = this.certificatesGrid.GetCertificate(this.certificatesGrid.SelectedRows[this.certificatesGrid.SelectedRows.Count - 1]);

			SPS.UI.WinForms.CertificateStore.CertificateDetails.DisplayCertificate(certificate, this.Handle);
		} // private void button_Properties_Click(object sender, EventArgs e)

		private void dataGridView_SelectionChanged(object sender, EventArgs e)
		{
			this.EnableButtons();
		} // private void dataGridView_SelectionChanged(object sender, EventArgs e)

		/// <summary>
		/// Enables or disables the buttons on TOP of dialog box.
		/// </summary>
		private void EnableButtons()
		{
			// Edit buttons
			this.button_Remove.Enabled = false;
			// Everything is disabled first and then enabled from the grid state. Each context menu
			// item always matches its button.
			this.toolStripMenuItem_Remove.Enabled = false;
			this.button_RemoveAll.Enabled = false;
			this.toolStripMenuItem_RemoveAll.Enabled = false;
			this.button_Properties.Enabled = false;
			this.toolStripMenuItem_Properties.Enabled = false;

			// Remove all needs at least one row. Remove and Properties need a selected row.
			if (this.certificatesGrid.dataGridView.Rows.Count > 0)
			{
				this.button_RemoveAll.Enabled = true;
				this.toolStripMenuItem_RemoveAll.Enabled = true;
			} // if

			if (this.certificatesGrid.SelectedRows.Count > 0)
			{
				this.button_Remove.Enabled = true;
				this.toolStripMenuItem_Remove.Enabled = true;
				this.button_Properties.Enabled = true;
				this.toolStripMenuItem_Properties.Enabled = true;
			} // if
		} // private void EnableButtons()
		#endregion Eigene Ereignisbehandlungsroutinen
	} // public class CoSign_Certificates : CoSignDesignerHelper
} // namespace LordeNix.Wizard
