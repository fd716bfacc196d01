using System;
using System.Collections.Generic;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Windows.Forms;
using LordeNix.Properties;
using SPS.UI.WinForms.CertificateStore;
using SPS.UI.WinForms.Wizard;

namespace LordeNix.Wizard
{
	/// <summary>
	/// Certificates page of the decrypt wizard: picks for every task the certificate (with a private
	/// key) of one of the file's recipients, first among the default decrypt certificates, then in
	/// the personal store; the user can choose another one. Next stays blocked while a task has
	/// none, because Decrypt_Proceed needs task.Certificate.
	/// </summary>
	public class Decrypt_Certificates : WizardPageBase<WizardContext<FileData_Decrypt>>
	{
		#region Controls

		private DataGridView dataGridView;
		private DataGridViewTextBoxColumn Column_InputFile;
		private DataGridViewTextBoxColumn Column_Certificate;
		private DataGridViewButtonColumn Column_Choose;

		#endregion

		#region Constructors

		public Decrypt_Certificates()
		{
			InitializeComponent();
		}

		#endregion

		#region Properties

		public override Control InitialControl
		{
			get { return Context.Wizard.NextButton; }
		}

		#endregion

		#region Methods

		public override void Activate()
		{
			Context.Wizard.PrevButton.Enabled = true;
			Context.Wizard.NextButton.Enabled = true;
			LoadTasks();
		}

		public override bool CanGoNextPage()
		{
			foreach (FileData_Decrypt task in Context.Tasks)
			{
				if (task.Certificate == null)
				{
					dataGridView.ClearSelection();
					DataGridViewRow row = GetRow(task);
					if (row != null)
						row.Selected = true;
					MessageBox.Show(string.Format(Resources.Decrypt_Certificates_NoCertificate, task.InputFile), Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Reads the recipients of every file again (the files page may have changed them) and keeps
		/// a certificate chosen earlier while it still suits them.
		/// </summary>
		private void LoadTasks()
		{
			dataGridView.Rows.Clear();
			foreach (FileData_Decrypt task in Context.Tasks)
			{
				// Null when the recipients cannot be read; GetIssuerSerials has shown the error.
				task.IssuerSerials = CryptoRoutines.GetIssuerSerials(task.InputFile);
				if (task.IssuerSerials == null)
					task.Certificate = null;
				else if (task.Certificate == null || !task.Certificate.HasPrivateKey || !CryptoRoutines.CertificateSuitsIssuerSerials(task.Certificate, task.IssuerSerials))
					task.Certificate = FindCertificate(task.IssuerSerials);

				DataGridViewRow row = dataGridView.Rows[dataGridView.Rows.Add()];
				row.Tag = task.ID;
				row.Cells[Column_InputFile.Index].Value = task.InputFile;
				row.Cells[Column_InputFile.Index].ToolTipText = task.InputFile;
				ShowCertificate(row, task);
			}
			dataGridView.ClearSelection();
		}

		/// <summary>
		/// The first certificate with a private key for one of the recipients: from the default
		/// decrypt certificates, then from the personal store. Null if there is none.
		/// </summary>
		private static X509Certificate2 FindCertificate(List<X509IssuerSerial> IssuerSerials)
		{
			foreach (X509Certificate2 certificate in Settings.Load().DefaultCertificatesDecrypt)
			{
				if (certificate.HasPrivateKey && CryptoRoutines.CertificateSuitsIssuerSerials(certificate, IssuerSerials))
					return certificate;
			}
			foreach (X509IssuerSerial issuerSerial in IssuerSerials)
			{
				X509Certificate2 certificate = CryptoRoutines.FindCertificate(issuerSerial, StoreName.My);
				if (certificate != null && certificate.HasPrivateKey)
					return certificate;
			}
			return null;
		}

		private void ShowCertificate(DataGridViewRow row, FileData_Decrypt task)
		{
			DataGridViewCell cell = row.Cells[Column_Certificate.Index];
			if (task.Certificate != null)
			{
				cell.Value = SPS.Crypto.Helper.GetNameComponent(task.Certificate.Subject, "CN");
				cell.ToolTipText = task.Certificate.Subject;
				cell.Style.ForeColor = Color.Empty;
				cell.Style.SelectionForeColor = Color.Empty;
				return;
			}
			cell.Value = task.IssuerSerials == null ? Resources.Decrypt_Certificates_RecipientsNotRead : Resources.Text_CertificateNotFound;
			cell.ToolTipText = "";
			cell.Style.ForeColor = DataGridViewsRoutines.ErrorForeColor;
			cell.Style.SelectionForeColor = DataGridViewsRoutines.ErrorSelectionForeColor;
		}

		/// <summary>
		/// Lets the user pick, from the personal store, a certificate of one of the file's recipients.
		/// </summary>
		private void ChooseCertificate(DataGridViewRow row)
		{
			FileData_Decrypt task = GetTask(row);
			// Without the recipients nothing could decrypt the file.
			if (task == null || task.IssuerSerials == null)
				return;
			using (CertificateStore certificateStore = new CertificateStore(CertificateStore.StoreType.My, false, true, task.IssuerSerials, null))
			{
				if (certificateStore.ShowDialog() == DialogResult.OK && certificateStore.SelectedCertificates.Count == 1)
				{
					task.Certificate = certificateStore.SelectedCertificates[0];
					ShowCertificate(row, task);
				}
			}
		}

		private FileData_Decrypt GetTask(DataGridViewRow row)
		{
			foreach (FileData_Decrypt task in Context.Tasks)
			{
				if (row.Tag is Guid && task.ID == (Guid)row.Tag)
					return task;
			}
			return null;
		}

		private DataGridViewRow GetRow(FileData_Decrypt task)
		{
			foreach (DataGridViewRow row in dataGridView.Rows)
			{
				if (row.Tag is Guid && (Guid)row.Tag == task.ID)
					return row;
			}
			return null;
		}

		private void dataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex >= 0 && e.ColumnIndex == Column_Choose.Index)
				ChooseCertificate(dataGridView.Rows[e.RowIndex]);
		}

		private void InitializeComponent()
		{
			dataGridView = new DataGridView();
			Column_InputFile = new DataGridViewTextBoxColumn();
			Column_Certificate = new DataGridViewTextBoxColumn();
			Column_Choose = new DataGridViewButtonColumn();
			((System.ComponentModel.ISupportInitialize)dataGridView).BeginInit();
			SuspendLayout();
			// The design size is set first, so the anchored children keep their distances to the edges.
			Size = new Size(700, 400);
			// 
			// Column_InputFile
			// 
			Column_InputFile.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			Column_InputFile.FillWeight = 50F;
			Column_InputFile.HeaderText = Resources.Encrypt_File;
			Column_InputFile.Name = "Column_InputFile";
			Column_InputFile.ReadOnly = true;
			Column_InputFile.ToolTipText = Resources.Encrypt_File;
			// 
			// Column_Certificate
			// 
			Column_Certificate.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			Column_Certificate.FillWeight = 50F;
			Column_Certificate.HeaderText = Resources.Text_Certificate;
			Column_Certificate.Name = "Column_Certificate";
			Column_Certificate.ReadOnly = true;
			Column_Certificate.ToolTipText = Resources.Text_Certificate;
			// 
			// Column_Choose
			// 
			Column_Choose.HeaderText = "";
			Column_Choose.Name = "Column_Choose";
			Column_Choose.ReadOnly = true;
			Column_Choose.Resizable = DataGridViewTriState.False;
			Column_Choose.Text = Resources.Text_Ellipsis;
			Column_Choose.ToolTipText = Resources.Text_ChooseCertificate;
			Column_Choose.UseColumnTextForButtonValue = true;
			Column_Choose.Width = 25;
			// 
			// dataGridView
			// 
			dataGridView.AllowUserToAddRows = false;
			dataGridView.AllowUserToDeleteRows = false;
			dataGridView.AllowUserToResizeRows = false;
			dataGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			dataGridView.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
			dataGridView.BackgroundColor = SystemColors.Window;
			dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dataGridView.Columns.AddRange(new DataGridViewColumn[] {
				Column_InputFile,
				Column_Certificate,
				Column_Choose
			});
			dataGridView.EditMode = DataGridViewEditMode.EditProgrammatically;
			dataGridView.Location = new Point(5, 5);
			dataGridView.MultiSelect = false;
			dataGridView.Name = "dataGridView";
			dataGridView.ReadOnly = true;
			dataGridView.RowHeadersVisible = false;
			dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			dataGridView.ShowCellToolTips = true;
			dataGridView.Size = new Size(690, 390);
			dataGridView.TabIndex = 0;
			dataGridView.CellContentClick += dataGridView_CellContentClick;
			// 
			// Decrypt_Certificates
			// 
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(dataGridView);
			Name = "Decrypt_Certificates";
			Padding = new Padding(5);
			((System.ComponentModel.ISupportInitialize)dataGridView).EndInit();
			ResumeLayout(false);
		}

		#endregion
	}
}
