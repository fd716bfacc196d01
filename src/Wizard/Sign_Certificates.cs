/*
 * Wizard page where the user collects the signing certificates, either from the address-book store
 * or from a GOST token, and chooses how much of each chain to embed. The grid is the page's only
 * state. Activate loads it from FileData_Sign, every add, remove or selection change reruns
 * EnableButtons, and the page buttons write the grid and include option back to FileData_Sign.
 * Token mode is derived from the first certificate in the list. EnableButtons uses it to keep
 * store and token certificates from being mixed and to forbid whole-chain inclusion for tokens.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Drawing;
using SPS.UI.WinForms.CertificateStore;
using System.Security.Cryptography.Xml;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.Cms;
using SPS.Crypto;

namespace LordeNix.Wizard
{
    public class Sign_Certificates : SignDesignerHelper
    {
        #region Variable Declarations
        private System.ComponentModel.IContainer components;

        private CertificatesGrid certificatesGrid;
        protected Button button_AddFromStore;
        private System.Windows.Forms.GroupBox groupBox_X509IncludeOption;
        private System.Windows.Forms.RadioButton radioButton_Include_None;
        private System.Windows.Forms.RadioButton radioButton_Include_WholeChain;
        private System.Windows.Forms.RadioButton radioButton_Include_EndCertOnly;
        private System.Windows.Forms.Button button_Properties;
        protected Button button_RemoveAll;
        protected Button button_Remove;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_AddFromStore;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Remove;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_RemoveAll;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Properties;
        protected Button button_AddFromTokenGost;
        #endregion
        #region Properties
        /// <summary>
        /// Maps the three radio buttons to an option. ExcludeRoot has no button and is shown as
        /// end-certificate only, so setting ExcludeRoot and reading back yields EndCertOnly. Any
        /// unchecked state also reads as EndCertOnly.
        /// </summary>
        private X509IncludeOption X509IncludeOption
        {
            get
            {
                if (radioButton_Include_WholeChain.Checked)
                    return X509IncludeOption.WholeChain;
                if (this.radioButton_Include_None.Checked)
                    return X509IncludeOption.None;
                return X509IncludeOption.EndCertOnly;
            }
            set
            {
                switch (value)
                {
                    case X509IncludeOption.WholeChain: radioButton_Include_WholeChain.Checked = true; break;
                    case X509IncludeOption.None: radioButton_Include_None.Checked = true; break;
                    case X509IncludeOption.ExcludeRoot:
                    case X509IncludeOption.EndCertOnly: radioButton_Include_EndCertOnly.Checked = true; break;
                }
            }
        }
        #endregion
        #region Constructors/Destructors
        public Sign_Certificates()
        {
            InitializeComponent();
        }
        #endregion
        #region SignDesignerHelper members
        /// <summary>
        /// Enables both wizard buttons, then loads the grid, hooks selection tracking and sorts by
        /// subject before a final button refresh on the sorted grid.
        /// </summary>
        public override void Activate()
        {
            this.Context.Wizard.PrevButton.Enabled = true;
            this.Context.Wizard.NextButton.Enabled = true;
            LoadTasks();
            this.certificatesGrid.dataGridView.SelectionChanged += new EventHandler(dataGridView_SelectionChanged);
            this.certificatesGrid.Sort("Column_Subject", System.ComponentModel.ListSortDirection.Ascending);
            EnableButtons();
        }
        public override bool CanGoNextPage()
        {
            // Check for at least one selected certificates
            bool? tokenGostMode = this.IsTokenGostMode();
            // tokenGostMode is null only when the grid is empty, so both checks refuse the same
            // empty list. On success the certificates, include option and token flag are copied to
            // FileData_Sign for the next pages.
            if ((this.certificatesGrid.Certificates.Count < 1) || (tokenGostMode == null))
            {
                MessageBox.Show(string.Format(LordeNix.Properties.Resources.Sign_Certificates_NoCertificates), LordeNix.Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            FileData_Sign.Certificates = this.certificatesGrid.Certificates;
            FileData_Sign.X509IncludeOption = this.X509IncludeOption;
            FileData_Sign.TokenGostMode = (bool)tokenGostMode;
            return true;
        }
        public override bool CanGoPreviousPage()
        {
            // Going back never blocks. The current list and include option are kept even when
            // empty, so returning to this page restores them through LoadTasks.
            FileData_Sign.Certificates = this.certificatesGrid.Certificates;
            FileData_Sign.X509IncludeOption = this.X509IncludeOption;
            return true;
        }
        #endregion
        #region LoadSettings
        /// <summary>
        /// Load initial details
        /// </summary>
        private void LoadTasks()
        {
            this.certificatesGrid.Certificates = FileData_Sign.Certificates;
            this.X509IncludeOption = FileData_Sign.X509IncludeOption;
            // The refresh also downgrades a stored WholeChain to EndCertOnly when the loaded list
            // is a token list.
            EnableButtons();
        }
        #endregion
        #region Event Handlers
        private void button_AddFromStore_Click(object sender, EventArgs e)
        {
            // The context-menu item calls this handler too, and EnableButtons never disables it.
            // This check is what keeps store certificates out of a token list.
            if (this.IsTokenGostMode() == true)
                return;

            CertificateStore certificateStore = new CertificateStore(CertificateStore.StoreType.CurrentUser_AddressBook, true, true, null, this.certificatesGrid.Certificates);
            if (certificateStore.ShowDialog() == DialogResult.OK)
            {
                // Clears the old selection so that only the rows added now end up selected. A
                // certificate already in the grid is not added again and is reported by its CN.
                this.certificatesGrid.dataGridView.ClearSelection();
                foreach (X509Certificate2 certificate in certificateStore.SelectedCertificates)
                {
                    if (certificatesGrid.GetRowByCertificate(certificate) == null)
                        certificatesGrid.dataGridView.Rows[this.certificatesGrid.AddCertificate(certificate)].Selected = true;
                    else
                        MessageBox.Show(string.Format(LordeNix.Properties.Resources.CertificateStore_CertificateExists, Helper.GetNameComponent(certificate.Subject, "CN")), LordeNix.Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                this.certificatesGrid.Sort();
                EnableButtons();
            }
            certificateStore.Dispose();
        }
        private void button_Remove_Click(object sender, EventArgs e)
        {
            this.certificatesGrid.RemoveSelectedRows();
            EnableButtons();
        }
        private void button_RemoveAll_Click(object sender, EventArgs e)
        {
            this.certificatesGrid.RemoveAllRows();
            EnableButtons();
        }
        private void button_Properties_Click(object sender, EventArgs e)
        {
            if (this.certificatesGrid.SelectedRows.Count < 1)
                return;
            // With several rows selected, the last entry of SelectedRows is shown.
            X509Certificate2 certificate = this.certificatesGrid.GetCertificate(this.certificatesGrid.SelectedRows[this.certificatesGrid.SelectedRows.Count - 1]);
            SPS.UI.WinForms.CertificateStore.CertificateDetails.DisplayCertificate(certificate, Handle);
        }
        #endregion
        #region Private Methods
        private void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            EnableButtons();
        }
        private void EnableButtons()
        {
            // Every button starts disabled and is switched on only by the conditions below.
            button_Remove.Enabled = false;
            toolStripMenuItem_Remove.Enabled = false;
            button_RemoveAll.Enabled = false;
            toolStripMenuItem_RemoveAll.Enabled = false;
            button_Properties.Enabled = false;
            toolStripMenuItem_Properties.Enabled = false;

            if (this.certificatesGrid.dataGridView.Rows.Count > 0)
            {
                button_RemoveAll.Enabled = true;
                toolStripMenuItem_RemoveAll.Enabled = true;
            }
            if (this.certificatesGrid.SelectedRows.Count > 0)
            {
                button_Remove.Enabled = true;
                toolStripMenuItem_Remove.Enabled = true;
                button_Properties.Enabled = true;
                toolStripMenuItem_Properties.Enabled = true;
            }
            // With token certificates listed (true), the store button and whole-chain option are
            // off and a checked WholeChain drops to EndCertOnly. With store certificates (false),
            // only the token button is off. With an empty grid (null), both add buttons are on.
            bool? tokenGostMode = this.IsTokenGostMode();
            button_AddFromStore.Enabled = !(tokenGostMode ?? false);
            button_AddFromTokenGost.Enabled = tokenGostMode ?? true;
            radioButton_Include_WholeChain.Enabled = !(tokenGostMode ?? false);
            if ((tokenGostMode ?? false) == true)
                if (radioButton_Include_WholeChain.Checked)
                {
                    X509IncludeOption = X509IncludeOption.EndCertOnly;
                }
        }
        private void button_AddFromTokenGost_Click(object sender, EventArgs e)
        {
            // Only a list of store certificates blocks this. An empty grid (null) is allowed, so
            // the first token certificate added switches the page into token mode.
            if (this.IsTokenGostMode() == false)
                return;

            CertificateStoreTokenGost certificateStore = new CertificateStoreTokenGost(true);
            if (certificateStore.ShowDialog() == DialogResult.OK)
            {
                this.certificatesGrid.dataGridView.ClearSelection();
                foreach (X509Certificate2 certificate in certificateStore.SelectedCertificates)
                {
                    if (certificatesGrid.GetRowByCertificate(certificate) == null)
                        certificatesGrid.dataGridView.Rows[this.certificatesGrid.AddCertificate(certificate)].Selected = true;
                    else
                        MessageBox.Show(string.Format(LordeNix.Properties.Resources.CertificateStore_CertificateExists, Helper.GetNameComponent(certificate.Subject, "CN")), LordeNix.Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                this.certificatesGrid.Sort();
                EnableButtons();
            }
            certificateStore.Dispose();
        }
        private bool? IsTokenGostMode()
        {
            // Returns from inside the loop on the first certificate, so the type of that one
            // certificate decides the mode. Null means the grid is empty.
            foreach (X509Certificate2 certificate in this.certificatesGrid.Certificates)
            {
                return (certificate is TokenGost.Certificate);
            }
            return null;
        }
        #endregion
        protected override void Dispose(bool disposing)
        {
            // components owns the context menu strip created in InitializeComponent.
            if (disposing && (this.components != null))
                this.components.Dispose();
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// The context-menu items reuse the button click handlers. End certificate only is checked
        /// by default, which is also what the X509IncludeOption getter returns when no radio button
        /// is checked.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.certificatesGrid = new SPS.UI.WinForms.CertificateStore.CertificatesGrid();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem_AddFromStore = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Remove = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_RemoveAll = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Properties = new System.Windows.Forms.ToolStripMenuItem();
            this.button_AddFromStore = new System.Windows.Forms.Button();
            this.groupBox_X509IncludeOption = new System.Windows.Forms.GroupBox();
            this.radioButton_Include_None = new System.Windows.Forms.RadioButton();
            this.radioButton_Include_WholeChain = new System.Windows.Forms.RadioButton();
            this.radioButton_Include_EndCertOnly = new System.Windows.Forms.RadioButton();
            this.button_Properties = new System.Windows.Forms.Button();
            this.button_RemoveAll = new System.Windows.Forms.Button();
            this.button_Remove = new System.Windows.Forms.Button();
            this.button_AddFromTokenGost = new System.Windows.Forms.Button();
            this.contextMenuStrip.SuspendLayout();
            this.groupBox_X509IncludeOption.SuspendLayout();
            this.SuspendLayout();
            // 
            // certificatesGrid
            // 
            this.certificatesGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.certificatesGrid.DataGridView_BackgroundColor = System.Drawing.SystemColors.Window;
            this.certificatesGrid.DataGridView_DefaultCellStyle_BackColor = System.Drawing.SystemColors.Window;
            this.certificatesGrid.dataGridView.ContextMenuStrip = this.contextMenuStrip;
            this.certificatesGrid.Filter = null;
            this.certificatesGrid.Location = new System.Drawing.Point(5, 5);
            this.certificatesGrid.MultiSelect = true;
            this.certificatesGrid.Name = "certificatesGrid";
            this.certificatesGrid.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.certificatesGrid.ShowSerialNumber = true;
            this.certificatesGrid.ShowThumbprint = false;
            this.certificatesGrid.Size = new System.Drawing.Size(690, 250);
            this.certificatesGrid.TabIndex = 0;
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_AddFromStore,
            this.toolStripMenuItem_Remove,
            this.toolStripMenuItem_RemoveAll,
            this.toolStripMenuItem_Properties});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(217, 92);
            // 
            // toolStripMenuItem_AddFromStore
            // 
            this.toolStripMenuItem_AddFromStore.Name = "toolStripMenuItem_AddFromStore";
            this.toolStripMenuItem_AddFromStore.Size = new System.Drawing.Size(216, 22);
            this.toolStripMenuItem_AddFromStore.Text = global::LordeNix.Properties.Resources.Text_AddFromStore;
            this.toolStripMenuItem_AddFromStore.Click += new System.EventHandler(this.button_AddFromStore_Click);
            // 
            // toolStripMenuItem_Remove
            // 
            this.toolStripMenuItem_Remove.Name = "toolStripMenuItem_Remove";
            this.toolStripMenuItem_Remove.Size = new System.Drawing.Size(216, 22);
            this.toolStripMenuItem_Remove.Text = global::LordeNix.Properties.Resources.Text_Remove;
            this.toolStripMenuItem_Remove.Click += new System.EventHandler(this.button_Remove_Click);
            // 
            // toolStripMenuItem_RemoveAll
            // 
            this.toolStripMenuItem_RemoveAll.Name = "toolStripMenuItem_RemoveAll";
            this.toolStripMenuItem_RemoveAll.Size = new System.Drawing.Size(216, 22);
            this.toolStripMenuItem_RemoveAll.Text = global::LordeNix.Properties.Resources.Text_RemoveAll;
            this.toolStripMenuItem_RemoveAll.Click += new System.EventHandler(this.button_RemoveAll_Click);
            // 
            // toolStripMenuItem_Properties
            // 
            this.toolStripMenuItem_Properties.Name = "toolStripMenuItem_Properties";
            this.toolStripMenuItem_Properties.Size = new System.Drawing.Size(216, 22);
            this.toolStripMenuItem_Properties.Text = global::LordeNix.Properties.Resources.Text_Certificate_Properties;
            this.toolStripMenuItem_Properties.Click += new System.EventHandler(this.button_Properties_Click);
            // 
            // button_AddFromStore
            // 
            this.button_AddFromStore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_AddFromStore.Location = new System.Drawing.Point(5, 260);
            this.button_AddFromStore.Name = "button_AddFromStore";
            this.button_AddFromStore.Size = new System.Drawing.Size(150, 23);
            this.button_AddFromStore.TabIndex = 1;
            this.button_AddFromStore.Text = global::LordeNix.Properties.Resources.Text_AddFromStore;
            this.button_AddFromStore.UseVisualStyleBackColor = true;
            this.button_AddFromStore.Click += new System.EventHandler(this.button_AddFromStore_Click);
            // 
            // groupBox_X509IncludeOption
            // 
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
            // 
            // radioButton_Include_None
            // 
            this.radioButton_Include_None.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.radioButton_Include_None.Location = new System.Drawing.Point(5, 70);
            this.radioButton_Include_None.Name = "radioButton_Include_None";
            this.radioButton_Include_None.Size = new System.Drawing.Size(680, 25);
            this.radioButton_Include_None.TabIndex = 2;
            this.radioButton_Include_None.Text = global::LordeNix.Properties.Resources.radioButton_Include_None_Text;
            this.radioButton_Include_None.UseVisualStyleBackColor = true;
            // 
            // radioButton_Include_WholeChain
            // 
            this.radioButton_Include_WholeChain.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.radioButton_Include_WholeChain.Location = new System.Drawing.Point(5, 40);
            this.radioButton_Include_WholeChain.Name = "radioButton_Include_WholeChain";
            this.radioButton_Include_WholeChain.Size = new System.Drawing.Size(680, 25);
            this.radioButton_Include_WholeChain.TabIndex = 1;
            this.radioButton_Include_WholeChain.TabStop = true;
            this.radioButton_Include_WholeChain.Text = global::LordeNix.Properties.Resources.radioButton_Include_WholeChain_Text;
            this.radioButton_Include_WholeChain.UseVisualStyleBackColor = true;
            // 
            // radioButton_Include_EndCertOnly
            // 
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
            // 
            // button_Properties
            // 
            this.button_Properties.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_Properties.Location = new System.Drawing.Point(505, 260);
            this.button_Properties.Name = "button_Properties";
            this.button_Properties.Size = new System.Drawing.Size(80, 23);
            this.button_Properties.TabIndex = 5;
            this.button_Properties.Text = global::LordeNix.Properties.Resources.Text_Certificate_Properties;
            this.button_Properties.UseVisualStyleBackColor = true;
            this.button_Properties.Click += new System.EventHandler(this.button_Properties_Click);
            // 
            // button_RemoveAll
            // 
            this.button_RemoveAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_RemoveAll.Location = new System.Drawing.Point(400, 260);
            this.button_RemoveAll.Name = "button_RemoveAll";
            this.button_RemoveAll.Size = new System.Drawing.Size(100, 23);
            this.button_RemoveAll.TabIndex = 4;
            this.button_RemoveAll.Text = global::LordeNix.Properties.Resources.Text_RemoveAll;
            this.button_RemoveAll.UseVisualStyleBackColor = true;
            this.button_RemoveAll.Click += new System.EventHandler(this.button_RemoveAll_Click);
            // 
            // button_Remove
            // 
            this.button_Remove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_Remove.Location = new System.Drawing.Point(315, 260);
            this.button_Remove.Name = "button_Remove";
            this.button_Remove.Size = new System.Drawing.Size(80, 23);
            this.button_Remove.TabIndex = 3;
            this.button_Remove.Text = global::LordeNix.Properties.Resources.Text_Remove;
            this.button_Remove.UseVisualStyleBackColor = true;
            this.button_Remove.Click += new System.EventHandler(this.button_Remove_Click);
            // 
            // button_AddFromTokenGost
            // 
            this.button_AddFromTokenGost.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_AddFromTokenGost.Location = new System.Drawing.Point(160, 260);
            this.button_AddFromTokenGost.Name = "button_AddFromTokenGost";
            this.button_AddFromTokenGost.Size = new System.Drawing.Size(150, 23);
            this.button_AddFromTokenGost.TabIndex = 2;
            this.button_AddFromTokenGost.Text = "Добавить с токена Гост...";
            this.button_AddFromTokenGost.UseVisualStyleBackColor = true;
            this.button_AddFromTokenGost.Click += new System.EventHandler(this.button_AddFromTokenGost_Click);
            // 
            // Sign_Certificates
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.button_AddFromTokenGost);
            this.Controls.Add(this.button_RemoveAll);
            this.Controls.Add(this.button_Remove);
            this.Controls.Add(this.button_Properties);
            this.Controls.Add(this.groupBox_X509IncludeOption);
            this.Controls.Add(this.button_AddFromStore);
            this.Controls.Add(this.certificatesGrid);
            this.Name = "Sign_Certificates";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.Size = new System.Drawing.Size(700, 400);
            this.contextMenuStrip.ResumeLayout(false);
            this.groupBox_X509IncludeOption.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
