/*
 * Lets the user pick signing certificates from the personal store and choose how much of each
 * certificate's chain to include. Activate loads the shared FileData_AddSign state into the grid
 * and the radio buttons, hooks grid selection changes and sorts by subject. CanGoNextPage and
 * CanGoPreviousPage write the grid's certificates and the include option back to that state; Next
 * is refused while the grid is empty. Each successful add, each remove and each selection change
 * ends in EnableButtons, which keeps the buttons and their context-menu items in step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using LordeNix.Properties;
using System.Security.Cryptography.Xml;
using SPS.Crypto;
using SPS.UI.WinForms.CertificateStore;
using SPS.UI.WinForms;

namespace LordeNix.Wizard
{
	public class AddSign_Certificates : LordeNix.Wizard.AddSignDesignerHelper
	{
		private System.ComponentModel.IContainer components;

		private SPS.UI.WinForms.CertificateStore.CertificatesGrid certificatesGrid;
		protected System.Windows.Forms.Button button_AddFromStore;
		private System.Windows.Forms.GroupBox groupBox_X509IncludeOption;
		private System.Windows.Forms.RadioButton radioButton_Include_None;
		private System.Windows.Forms.RadioButton radioButton_Include_WholeChain;
		private System.Windows.Forms.RadioButton radioButton_Include_EndCertOnly;
		private System.Windows.Forms.Button button_Properties;
		protected System.Windows.Forms.Button button_RemoveAll;
		protected System.Windows.Forms.Button button_Remove;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_AddFromStore;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Remove;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_RemoveAll;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Properties;

		/// <summary>
		/// Maps the three radio buttons to an X509IncludeOption and back. The getter falls through
		/// to EndCertOnly when neither WholeChain nor None is checked.
		/// </summary>
		private X509IncludeOption X509IncludeOption
		{
			get
			{
				if(radioButton_Include_WholeChain.Checked)
					return X509IncludeOption.WholeChain;

				if(radioButton_Include_None.Checked)
					return X509IncludeOption.None;

				return X509IncludeOption.EndCertOnly;
			}
			set
			{
				switch(value)
				{
					case X509IncludeOption.WholeChain:
						radioButton_Include_WholeChain.Checked = true;
						break;
					case X509IncludeOption.None:
						radioButton_Include_None.Checked = true;
						break;
					// ExcludeRoot has no button of its own, so it is shown as EndCertOnly, and
					// reading the property back then yields EndCertOnly. Any value not listed
					// leaves the radio buttons unchanged.
					case X509IncludeOption.ExcludeRoot:
					case X509IncludeOption.EndCertOnly:
						radioButton_Include_EndCertOnly.Checked = true;
						break;
				}
			}
		}

		public AddSign_Certificates()
		{
			InitializeComponent();
		}

		public override void Activate()
		{
			this.Context.Wizard.PrevButton.Enabled = true;
			this.Context.Wizard.NextButton.Enabled = true;
			// LoadTasks fills the grid from the stored state first, so the sort below orders the
			// stored certificates.
			LoadTasks();

			certificatesGrid.dataGridView.SelectionChanged += new EventHandler(dataGridView_SelectionChanged);
			this.certificatesGrid.Sort(
				"Column_Subject", ListSortDirection.Ascending);

			this.EnableButtons();
		}

		public override bool CanGoNextPage()
		{
			// With no certificates, an error box is shown and nothing is saved to
			// FileData_AddSign, so the page keeps its state and stays open.
			if(this.certificatesGrid.Certificates.Count < 1)
			{
				MessageBox.Show(
					String.Format(Resources.Sign_Certificates_NoCertificates), Resources.Text_Error,
					MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return false;
			}

			FileData_AddSign.Certificates = this.certificatesGrid.Certificates;
			FileData_AddSign.X509IncludeOption = this.X509IncludeOption;

			return true;
		}

		public override bool CanGoPreviousPage()
		{
			// Going back saves without checking, so an empty list is stored too and is reloaded
			// when the page is activated again.
			FileData_AddSign.Certificates = this.certificatesGrid.Certificates;
			FileData_AddSign.X509IncludeOption = this.X509IncludeOption;

			return true;
		}

		private void LoadTasks()
		{
			certificatesGrid.Certificates = FileData_AddSign.Certificates;
			this.X509IncludeOption = FileData_AddSign.X509IncludeOption;
			EnableButtons();
		}

		#region EventHandlers
		private void button_AddFromStore_Click(object sender, System.EventArgs e)
		{
			// Opens the personal ("My") store dialog and passes it the certificates already in the
			// grid.
			CertificateStore certStore = new CertificateStore(CertificateStore.StoreType.My, true, true,
				null, this.certificatesGrid.Certificates);
			if(DialogResult.OK == certStore.ShowDialog())
			{
				// Clears the old selection so that after the loop only the newly added rows are
				// selected.
				this.certificatesGrid.dataGridView.ClearSelection();
				foreach(X509Certificate2 cert in certStore.SelectedCertificates)
				{
					// A certificate already in the grid is not added; instead one error box per
					// duplicate names it by the CN part of its subject.
					if(this.certificatesGrid.GetRowByCertificate(cert) == null)
					{
						int rowIndex = this.certificatesGrid.AddCertificate(cert);
						DataGridViewRow row = this.certificatesGrid.dataGridView.Rows[rowIndex];
						row.Selected = true;
					}
					else
					{
						MessageBox.Show(
							String.Format(Resources.CertificateStore_CertificateExists,
							Helper.GetNameComponent(cert.Subject , "CN")),
							Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Stop);
					}
				}
				// Sorts once, after all additions, rather than once per added row.
				this.certificatesGrid.Sort();
				EnableButtons();
			}
			// Runs whether or not the dialog returned OK.
			certStore.Dispose();
		}

		private void button_Remove_Click(object sender, System.EventArgs e)
		{
			this.certificatesGrid.RemoveSelectedRows();
			EnableButtons();
		}

		private void button_RemoveAll_Click(object sender, System.EventArgs e)
		{
			this.certificatesGrid.RemoveAllRows();
			EnableButtons();
		}

		private void button_Properties_Click(object sender, System.EventArgs e)
		{
			if(certificatesGrid.SelectedRows.Count < 1)
			{
				return;
			}
			// With several rows selected, only the last entry of SelectedRows is shown.
			DataGridViewRow row = certificatesGrid.SelectedRows[certificatesGrid.SelectedRows.Count - 1];
			X509Certificate2 cert = this.certificatesGrid.GetCertificate(row);
			SPS.UI.WinForms.CertificateStore.CertificateDetails.DisplayCertificate(cert, this.Handle);
		}

		private void dataGridView_SelectionChanged(object sender, EventArgs e)
		{
			EnableButtons();
		}

		private void EnableButtons()
		{
			// Everything is disabled first and then re-enabled by need. For example, three rows
			// with none selected enable only Remove All; selecting one row also enables Remove and
			// Properties. Each context-menu item follows its button.
			button_Remove.Enabled = false;
			this.toolStripMenuItem_Remove.Enabled = false;
			button_RemoveAll.Enabled = false;
			this.toolStripMenuItem_RemoveAll.Enabled = false;
			button_Properties.Enabled = false;
			this.toolStripMenuItem_Properties.Enabled = false;

			if(certificatesGrid.dataGridView.Rows.Count > 0)
			{
				button_RemoveAll.Enabled = true;
				this.toolStripMenuItem_RemoveAll.Enabled = true;
			}
			if(certificatesGrid.SelectedRows.Count > 0)
			{
				button_Remove.Enabled = true;
				this.toolStripMenuItem_Remove.Enabled = true;
				button_Properties.Enabled = true;
				this.toolStripMenuItem_Properties.Enabled = true;
			}
		}
		#endregion


		#region Designer generated code
		/// <summary>
		/// components owns the context menu, so disposing it here also disposes the menu.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout. The context-menu items share the buttons' Click handlers. EndCertOnly
		/// starts checked, matching the getter's fallback value.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.certificatesGrid = new SPS.UI.WinForms.CertificateStore.CertificatesGrid();
			this.button_AddFromStore = new System.Windows.Forms.Button();
			this.groupBox_X509IncludeOption = new System.Windows.Forms.GroupBox();
			this.radioButton_Include_None = new System.Windows.Forms.RadioButton();
			this.radioButton_Include_WholeChain = new System.Windows.Forms.RadioButton();
			this.radioButton_Include_EndCertOnly = new System.Windows.Forms.RadioButton();
			this.button_Properties = new System.Windows.Forms.Button();
			this.button_RemoveAll = new System.Windows.Forms.Button();
			this.button_Remove = new System.Windows.Forms.Button();
			this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItem_AddFromStore = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_Remove = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_RemoveAll = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_Properties = new System.Windows.Forms.ToolStripMenuItem();
			this.groupBox_X509IncludeOption.SuspendLayout();
			this.SuspendLayout();
			this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] 
			{
				this.toolStripMenuItem_AddFromStore,
				this.toolStripMenuItem_Remove,
				this.toolStripMenuItem_RemoveAll,
				this.toolStripMenuItem_Properties});
			this.contextMenuStrip.Name = "contextMenuStrip";
			this.contextMenuStrip.Size = new System.Drawing.Size(153, 70);
			this.toolStripMenuItem_AddFromStore.Name = "toolStripMenuItem_AddFromStore";
			this.toolStripMenuItem_AddFromStore.Size = new System.Drawing.Size(152, 22);
			this.toolStripMenuItem_AddFromStore.Text = global::LordeNix.Properties.Resources.Text_AddFromStore;
			this.toolStripMenuItem_AddFromStore.Click += new System.EventHandler(this.button_AddFromStore_Click);
			this.toolStripMenuItem_Remove.Name = "toolStripMenuItem_Remove";
			this.toolStripMenuItem_Remove.Size = new System.Drawing.Size(152, 22);
			this.toolStripMenuItem_Remove.Text = global::LordeNix.Properties.Resources.Text_Remove;
			this.toolStripMenuItem_Remove.Click += new System.EventHandler(this.button_Remove_Click);
			this.toolStripMenuItem_RemoveAll.Name = "toolStripMenuItem_RemoveAll";
			this.toolStripMenuItem_RemoveAll.Size = new System.Drawing.Size(152, 22);
			this.toolStripMenuItem_RemoveAll.Text = global::LordeNix.Properties.Resources.Text_RemoveAll;
			this.toolStripMenuItem_RemoveAll.Click += new System.EventHandler(this.button_RemoveAll_Click);
			this.toolStripMenuItem_Properties.Name = "toolStripMenuItem_Properties";
			this.toolStripMenuItem_Properties.Size = new System.Drawing.Size(152, 22);
			this.toolStripMenuItem_Properties.Text = global::LordeNix.Properties.Resources.Text_Certificate_Properties;
			this.toolStripMenuItem_Properties.Click += new System.EventHandler(this.button_Properties_Click);
			this.certificatesGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.certificatesGrid.DataGridView_BackgroundColor = System.Drawing.SystemColors.Window;
			this.certificatesGrid.DataGridView_DefaultCellStyle_BackColor = System.Drawing.SystemColors.Window;
			this.certificatesGrid.dataGridView.ContextMenuStrip = this.contextMenuStrip;
			this.certificatesGrid.Location = new System.Drawing.Point(5, 5);
			this.certificatesGrid.MultiSelect = true;
			this.certificatesGrid.Name = "certificatesGrid";
			this.certificatesGrid.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
			this.certificatesGrid.Size = new System.Drawing.Size(690, 250);
			this.certificatesGrid.TabIndex = 0;
			this.button_AddFromStore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.button_AddFromStore.Location = new System.Drawing.Point(5, 260);
			this.button_AddFromStore.Name = "button_AddFromStore";
			this.button_AddFromStore.Size = new System.Drawing.Size(150, 23);
			this.button_AddFromStore.TabIndex = 1;
			this.button_AddFromStore.Text = global::LordeNix.Properties.Resources.Text_AddFromStore;
			this.button_AddFromStore.UseVisualStyleBackColor = true;
			this.button_AddFromStore.Click += new System.EventHandler(this.button_AddFromStore_Click);
			this.groupBox_X509IncludeOption.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox_X509IncludeOption.Controls.Add(this.radioButton_Include_None);
			this.groupBox_X509IncludeOption.Controls.Add(this.radioButton_Include_WholeChain);
			this.groupBox_X509IncludeOption.Controls.Add(this.radioButton_Include_EndCertOnly);
			this.groupBox_X509IncludeOption.Location = new System.Drawing.Point(5, 295);
			this.groupBox_X509IncludeOption.Name = "groupBox_X509IncludeOption";
			this.groupBox_X509IncludeOption.Size = new System.Drawing.Size(690, 100);
			this.groupBox_X509IncludeOption.TabIndex = 6;
			this.groupBox_X509IncludeOption.TabStop = false;
			this.radioButton_Include_None.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.radioButton_Include_None.Location = new System.Drawing.Point(5, 70);
			this.radioButton_Include_None.Name = "radioButton_Include_None";
			this.radioButton_Include_None.Size = new System.Drawing.Size(680, 25);
			this.radioButton_Include_None.TabIndex = 2;
			this.radioButton_Include_None.Text = global::LordeNix.Properties.Resources.radioButton_Include_None_Text;
			this.radioButton_Include_None.UseVisualStyleBackColor = true;
			this.radioButton_Include_WholeChain.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.radioButton_Include_WholeChain.Location = new System.Drawing.Point(5, 40);
			this.radioButton_Include_WholeChain.Name = "radioButton_Include_WholeChain";
			this.radioButton_Include_WholeChain.Size = new System.Drawing.Size(680, 25);
			this.radioButton_Include_WholeChain.TabIndex = 1;
			this.radioButton_Include_WholeChain.TabStop = true;
			this.radioButton_Include_WholeChain.Text = global::LordeNix.Properties.Resources.radioButton_Include_WholeChain_Text;
			this.radioButton_Include_WholeChain.UseVisualStyleBackColor = true;
			this.radioButton_Include_EndCertOnly.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.radioButton_Include_EndCertOnly.Checked = true;
			this.radioButton_Include_EndCertOnly.Location = new System.Drawing.Point(5, 10);
			this.radioButton_Include_EndCertOnly.Name = "radioButton_Include_EndCertOnly";
			this.radioButton_Include_EndCertOnly.Size = new System.Drawing.Size(680, 25);
			this.radioButton_Include_EndCertOnly.TabIndex = 0;
			this.radioButton_Include_EndCertOnly.TabStop = true;
			this.radioButton_Include_EndCertOnly.Text = global::LordeNix.Properties.Resources.radioButton_Include_EndCertOnly_Text;
			this.radioButton_Include_EndCertOnly.UseVisualStyleBackColor = true;
			this.button_Properties.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.button_Properties.Location = new System.Drawing.Point(370, 260);
			this.button_Properties.Name = "button_Properties";
			this.button_Properties.Size = new System.Drawing.Size(100, 23);
			this.button_Properties.TabIndex = 4;
			this.button_Properties.Text = global::LordeNix.Properties.Resources.Text_Certificate_Properties;
			this.button_Properties.UseVisualStyleBackColor = true;
			this.button_Properties.Click += new System.EventHandler(this.button_Properties_Click);
			this.button_RemoveAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.button_RemoveAll.Location = new System.Drawing.Point(265, 260);
			this.button_RemoveAll.Name = "button_RemoveAll";
			this.button_RemoveAll.Size = new System.Drawing.Size(100, 23);
			this.button_RemoveAll.TabIndex = 3;
			this.button_RemoveAll.Text = global::LordeNix.Properties.Resources.Text_RemoveAll;
			this.button_RemoveAll.UseVisualStyleBackColor = true;
			this.button_RemoveAll.Click += new System.EventHandler(this.button_RemoveAll_Click);
			this.button_Remove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.button_Remove.Location = new System.Drawing.Point(160, 260);
			this.button_Remove.Name = "button_Remove";
			this.button_Remove.Size = new System.Drawing.Size(100, 23);
			this.button_Remove.TabIndex = 2;
			this.button_Remove.Text = global::LordeNix.Properties.Resources.Text_Remove;
			this.button_Remove.UseVisualStyleBackColor = true;
			this.button_Remove.Click += new System.EventHandler(this.button_Remove_Click);
			base.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.Controls.Add(this.button_RemoveAll);
			base.Controls.Add(this.button_Remove);
			base.Controls.Add(this.button_Properties);
			base.Controls.Add(this.groupBox_X509IncludeOption);
			base.Controls.Add(this.button_AddFromStore);
			base.Controls.Add(this.certificatesGrid);
			base.Name = "Sign_Certificates";
			base.Padding = new System.Windows.Forms.Padding(5);
			base.Size = new System.Drawing.Size(700, 400);
			this.groupBox_X509IncludeOption.ResumeLayout(false);
			this.contextMenuStrip.ResumeLayout(false);
			base.ResumeLayout(false);
		}
		#endregion
	}
}
