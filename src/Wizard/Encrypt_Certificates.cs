/*
 * A wizard page where the user builds the list of recipient certificates for encryption.
 * Certificates can be added from the certificate store or from a file, which may hold one
 * certificate or a PKCS#7 bundle. They can also be removed or inspected. Activate fills the grid
 * from FileData_Encrypt.Certificates, and both page-leaving methods write the grid back there, so
 * the list survives moving between pages. Moving forward is refused when the grid is empty or when
 * the certificates do not all share the first one's encryption algorithm OID. EnableButtons is
 * rerun after every change so the buttons and context-menu items match the grid's rows and
 * selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Windows.Forms;
using System.Xml.Serialization;

using SPS.Crypto;
using SPS.UI.WinForms.CertificateStore;


namespace LordeNix.Wizard
{
    /// <summary>
    /// Each button and its matching context-menu item share one click handler, wired in
    /// InitializeComponent, so the two always do the same work.
    /// </summary>
    public class Encrypt_Certificates : EncryptDesignerHelper
    {
        private IContainer components;
        protected Button button_AddFromFile;
        protected Button button_AddFromStore;
        private Button button_Properties;
        private CertificatesGrid certificatesGrid;
        private ContextMenuStrip contextMenuStrip;
        protected Button button_Remove;
        protected Button button_RemoveAll;
        private ToolStripMenuItem toolStripMenuItem_AddFromFile;
        private ToolStripMenuItem toolStripMenuItem_AddFromStore;
        private ToolStripMenuItem toolStripMenuItem_Properties;
        private ToolStripMenuItem toolStripMenuItem_Remove;
        private ToolStripMenuItem toolStripMenuItem_RemoveAll;


        public Encrypt_Certificates()
        {
            InitializeComponent();
        }


        public override void Activate()
        {
            Context.Wizard.PrevButton.Enabled = true;
            Context.Wizard.NextButton.Enabled = true;

            LoadTasks();

            // Selection changes rerun EnableButtons, so Remove and Properties follow what the user
            // currently has selected.
            certificatesGrid.dataGridView.SelectionChanged += dataGridView_SelectionChanged;
            certificatesGrid.Sort( "Column_Subject", ListSortDirection.Ascending );
            
            EnableButtons();
        }


        public override bool CanGoNextPage()
        {
            // An empty list shows an error box and keeps the user on this page.
            if ( certificatesGrid.Certificates.Count < 1 )
            {
                MessageBox.Show( String.Format( Properties.Resources.Encrypt_Certificates_NoCertificates ),
                                 Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error );
                return false;
            }

            X509Certificate2Collection collection = certificatesGrid.Certificates;

            // The first certificate's encryption algorithm OID is the reference that every
            // certificate is compared against. For example, if the grid holds A, B and C and only
            // B's OID differs from A's, rows becomes [B], and then A's row is appended.
            string cryptAlgOID = SPS.Crypto.CMS.GetCryptAlgOID( collection[ 0 ], WinCrypt.CRYPT_ENCRYPT_ALG_OID_GROUP_ID );

            // An empty reference OID is not reported to the user; it is thrown as an exception.
            if ( String.IsNullOrEmpty( cryptAlgOID ) ) // Assertion
                throw new Exception( "CanGoNextPage(): String.IsNullOrEmpty( cryptAlgOID )" );
            
            List<DataGridViewRow> rows = new List<DataGridViewRow>();
            
            // collection[0] always matches itself, so this loop can add only the mismatching
            // certificates.
            foreach ( X509Certificate2 certificate in collection )
                if ( SPS.Crypto.CMS.GetCryptAlgOID( certificate, WinCrypt.CRYPT_ENCRYPT_ALG_OID_GROUP_ID ) != cryptAlgOID )
                    rows.Add( certificatesGrid.GetRowByCertificate( certificate ) );
            
            if ( rows.Count > 0 )
            {
                // The reference row is added so the selection shows both sides of the mismatch:
                // the first certificate and every certificate that differs from it.
                rows.Add( certificatesGrid.GetRowByCertificate( collection[ 0 ] ) );
                certificatesGrid.SelectedRows = rows;
                
                MessageBox.Show( String.Format(
                                     Properties.Resources.Text_DifferentEncryptAlgorithms ),
                                 Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error );
                return false;
            }

            // Only a list that passed both checks is handed on for the following pages.
            FileData_Encrypt.Certificates = collection;
            return true;
        }


        public override bool CanGoPreviousPage()
        {
            // Going back saves the list without any checks, so an unfinished or mixed list is
            // still there when the user returns.
            FileData_Encrypt.Certificates = certificatesGrid.Certificates;
            return true;
        }


        private void LoadTasks()
        {
            // The shared list is copied into the grid each time the page activates.
            certificatesGrid.Certificates = FileData_Encrypt.Certificates;
            EnableButtons();
        }


        private void button_AddFromStore_Click( object sender, EventArgs e )
        {
            // The grid's current certificates are passed to the store dialog; the other arguments
            // are passed as they stand.
            SPS.UI.WinForms.CertificateStore.CertificateStore certificateStore =
                                                                                  new
                                                                                      SPS.UI.WinForms.CertificateStore.CertificateStore
                                                                                      ( CertificateStore.StoreType.ALL_USER, true,
                                                                                        true, null,
                                                                                        certificatesGrid.Certificates );

            if ( certificateStore.ShowDialog() == DialogResult.OK )
            {
                // Clearing the selection first means that afterwards only the newly added
                // certificates are selected.
                certificatesGrid.dataGridView.ClearSelection();

                // Each duplicate, found through GetRowByCertificate, gets its own error box naming
                // its CN; every other certificate is added and its new row selected.
                foreach ( X509Certificate2 certificate in certificateStore.SelectedCertificates )
                    if ( certificatesGrid.GetRowByCertificate( certificate ) == null )
                        certificatesGrid.dataGridView.Rows[ certificatesGrid.AddCertificate( certificate ) ].Selected
                            = true;
                    else
                        MessageBox.Show( String.Format( Properties.Resources.CertificateStore_CertificateExists,
                                                        Helper.GetNameComponent( certificate.Subject, "CN" ) ),
                                         Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error );

                certificatesGrid.Sort();
                EnableButtons();
            }
            // The dialog is disposed whether or not the user pressed OK.
            certificateStore.Dispose();
        }


        private void AddCertificateFromFile( X509Certificate2 Certificate, string FileName )
        {
            // When UseCertificateIfNotActive returns false, the certificate is dropped with no
            // message and no row.
            if ( !CryptoRoutines.UseCertificateIfNotActive( Certificate ) )
                return;

            DataGridViewRow certificateRow = certificatesGrid.GetRowByCertificate( Certificate );

            // A certificate already in the grid is not added twice; its existing row is selected
            // and an error box names it and the file.
            if ( certificateRow == null )
            {
                certificatesGrid.SelectRow( certificatesGrid.AddCertificate( Certificate ) );
                MessageBox.Show( String.Format( Properties.Resources.CertificateStore_CertificateAdded,
                                                Helper.GetNameComponent( Certificate.Subject, "CN" ), FileName ),
                                 Properties.Resources.Text_Success, MessageBoxButtons.OK, MessageBoxIcon.Information );
            }
            else
            {
                certificatesGrid.SelectRow( certificateRow );
                MessageBox.Show( String.Format( Properties.Resources.CertificateStore_CertificateFromFileExists,
                                                Helper.GetNameComponent( Certificate.Subject, "CN" ), FileName ),
                                 Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error );
            }
        }


        private void button_AddFromFile_Click( object sender, EventArgs e )
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.Title = Properties.Resources.OpenFileDialog_AddCertificate;
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.Multiselect = false;
            openFileDialog.Filter = Properties.Resources.CertificateStore_OpenFileDialog_Filter;

            if ( openFileDialog.ShowDialog() == DialogResult.OK )
            {
                X509Certificate2 certificate = null;

                try
                {
                    try
                    {
                        // The file is first read as a single certificate. If that throws a
                        // CryptographicException, the fallback below reads it as PKCS#7.
                        certificate = new X509Certificate2( openFileDialog.FileName );
                        AddCertificateFromFile( certificate, openFileDialog.FileName );
                    }
                    catch ( CryptographicException )
                    {
                        // Probably file contains PKCS7. Trying to read for more
                        // than one entry.

                        byte[]       content   = File.ReadAllBytes( openFileDialog.FileName );
                        // The file's bytes are decoded as SignedCms, and each embedded certificate
                        // goes through AddCertificateFromFile, so every one of them gets its own
                        // check and message.
                        ContentInfo  contentInfo = new ContentInfo( content );
                        SignedCms    signedCms   = new SignedCms( contentInfo );

                        signedCms.Decode( content );

                        foreach ( X509Certificate2 certificate2 in signedCms.Certificates )
                            AddCertificateFromFile( certificate2, openFileDialog.FileName );
                    }

                }
                catch ( CryptographicException )
                {
                    // A CryptographicException thrown inside the fallback lands here, so a file
                    // that is neither a certificate nor decodable PKCS#7 gets this message.
                    MessageBox.Show( String.Format(
                                         Properties.Resources.CertificateStore_CertificateFromFileCryptographicError,
                                         openFileDialog.FileName ),
                                     Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error );
                }

                catch ( Exception exc )
                {
                    // Any other exception, such as a failure reading the file, is shown with the
                    // file name and the exception's message.
                    MessageBox.Show( String.Format( Properties.Resources.CertificateStore_CertificateFromFileError,
                                                    openFileDialog.FileName, exc.Message ),
                                     Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error );
                }

                // Sorting and refreshing the buttons run after success and after failure alike.
                certificatesGrid.Sort();
                EnableButtons();
            }
            openFileDialog.Dispose();
        }


        private void button_Remove_Click( object sender, EventArgs e )
        {
            // The buttons are refreshed because removing rows can empty the grid or the selection.
            certificatesGrid.RemoveSelectedRows();
            EnableButtons();
        }


        private void button_RemoveAll_Click( object sender, EventArgs e )
        {
            certificatesGrid.RemoveAllRows();
            EnableButtons();
        }


        private void button_Properties_Click( object sender, EventArgs e )
        {
            // With nothing selected, the Properties command does nothing.
            if ( certificatesGrid.SelectedRows.Count < 1 )
                return;

            // When several rows are selected, the last entry in SelectedRows is the one shown.
            X509Certificate2 certificate =
                certificatesGrid.GetCertificate( certificatesGrid.SelectedRows[ certificatesGrid.SelectedRows.Count - 1 ]
                    );
            SPS.UI.WinForms.CertificateStore.CertificateDetails.DisplayCertificate( certificate, Handle );
        }


        private void dataGridView_SelectionChanged( object sender, EventArgs e )
        {
            EnableButtons();
        }


        /// <summary>
        /// Every button starts disabled and is then enabled as needed. RemoveAll needs at least one
        /// row, and Remove and Properties need at least one selected row. The Add commands are
        /// never touched, so they stay available.
        /// </summary>
        private void EnableButtons()
        {
            button_Remove.Enabled = false;
            toolStripMenuItem_Remove.Enabled = false;
            button_RemoveAll.Enabled = false;
            toolStripMenuItem_RemoveAll.Enabled = false;
            button_Properties.Enabled = false;
            toolStripMenuItem_Properties.Enabled = false;

            if ( certificatesGrid.dataGridView.Rows.Count > 0 )
            {
                button_RemoveAll.Enabled = true;
                toolStripMenuItem_RemoveAll.Enabled = true;
            }

            if ( certificatesGrid.SelectedRows.Count > 0 )
            {
                button_Remove.Enabled = true;
                toolStripMenuItem_Remove.Enabled = true;
                button_Properties.Enabled = true;
                toolStripMenuItem_Properties.Enabled = true;
            }
        }

        /// <summary>
        /// The context menu strip was created with the components container, so disposing that
        /// container also frees the menu.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
                components.Dispose();
            base.Dispose( disposing );
        }

        /// <summary>
        /// Builds the layout: the grid is anchored on all sides and allows multiple selection. The
        /// buttons sit along the bottom-left, and the context menu is attached to the grid's inner
        /// dataGridView, so right-clicking rows offers the same commands as the buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.certificatesGrid = new SPS.UI.WinForms.CertificateStore.CertificatesGrid();
            this.button_AddFromStore = new System.Windows.Forms.Button();
            this.button_AddFromFile = new System.Windows.Forms.Button();
            this.button_Remove = new System.Windows.Forms.Button();
            this.button_RemoveAll = new System.Windows.Forms.Button();
            this.button_Properties = new System.Windows.Forms.Button();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip( this.components );
            this.toolStripMenuItem_AddFromStore = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_AddFromFile = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Remove = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_RemoveAll = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Properties = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_AddFromStore,
            this.toolStripMenuItem_AddFromFile,
            this.toolStripMenuItem_Remove,
            this.toolStripMenuItem_RemoveAll,
            this.toolStripMenuItem_Properties} );
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size( 153, 70 );
            // 
            // toolStripMenuItem_AddFromStore
            // 
            this.toolStripMenuItem_AddFromStore.Name = "toolStripMenuItem_AddFromStore";
            this.toolStripMenuItem_AddFromStore.Size = new System.Drawing.Size( 152, 22 );
            this.toolStripMenuItem_AddFromStore.Text = global::LordeNix.Properties.Resources.Text_AddFromStore;
            this.toolStripMenuItem_AddFromStore.Click += new System.EventHandler( this.button_AddFromStore_Click );
            // 
            // toolStripMenuItem_AddFromFile
            // 
            this.toolStripMenuItem_AddFromFile.Name = "toolStripMenuItem_AddFromFile";
            this.toolStripMenuItem_AddFromFile.Size = new System.Drawing.Size( 152, 22 );
            this.toolStripMenuItem_AddFromFile.Text = global::LordeNix.Properties.Resources.Text_AddFromFile;
            this.toolStripMenuItem_AddFromFile.Click += new System.EventHandler( this.button_AddFromFile_Click );
            // 
            // toolStripMenuItem_Remove
            // 
            this.toolStripMenuItem_Remove.Name = "toolStripMenuItem_Remove";
            this.toolStripMenuItem_Remove.Size = new System.Drawing.Size( 152, 22 );
            this.toolStripMenuItem_Remove.Text = global::LordeNix.Properties.Resources.Text_Remove;
            this.toolStripMenuItem_Remove.Click += new System.EventHandler( this.button_Remove_Click );
            // 
            // toolStripMenuItem_RemoveAll
            // 
            this.toolStripMenuItem_RemoveAll.Name = "toolStripMenuItem_RemoveAll";
            this.toolStripMenuItem_RemoveAll.Size = new System.Drawing.Size( 152, 22 );
            this.toolStripMenuItem_RemoveAll.Text = global::LordeNix.Properties.Resources.Text_RemoveAll;
            this.toolStripMenuItem_RemoveAll.Click += new System.EventHandler( this.button_RemoveAll_Click );
            // 
            // toolStripMenuItem_Properties
            // 
            this.toolStripMenuItem_Properties.Name = "toolStripMenuItem_Properties";
            this.toolStripMenuItem_Properties.Size = new System.Drawing.Size( 152, 22 );
            this.toolStripMenuItem_Properties.Text = global::LordeNix.Properties.Resources.Text_Certificate_Properties;
            this.toolStripMenuItem_Properties.Click += new System.EventHandler( this.button_Properties_Click );

            // certificatesGrid
            this.certificatesGrid.Anchor = ( ( System.Windows.Forms.AnchorStyles )
                                             ( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
                                                     | System.Windows.Forms.AnchorStyles.Left )
                                                   | System.Windows.Forms.AnchorStyles.Right ) ) ) );
            this.certificatesGrid.DataGridView_BackgroundColor = System.Drawing.SystemColors.Window;
            this.certificatesGrid.DataGridView_DefaultCellStyle_BackColor = System.Drawing.SystemColors.Window;
            this.certificatesGrid.dataGridView.ContextMenuStrip = this.contextMenuStrip;
            this.certificatesGrid.Location = new System.Drawing.Point( 5, 5 );
            this.certificatesGrid.MultiSelect = true;
            this.certificatesGrid.Name = "certificatesGrid";
            this.certificatesGrid.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.certificatesGrid.Size = new System.Drawing.Size( 689, 360 );
            this.certificatesGrid.TabIndex = 0;
            // 
            // button_AddFromFile
            // 
            this.button_AddFromFile.Anchor = ( ( ( System.Windows.Forms.AnchorStyles )( ( System.Windows.Forms.AnchorStyles.Bottom
                                                                                           | System.Windows.Forms.AnchorStyles.Left ) ) ) );
            this.button_AddFromFile.Location = new System.Drawing.Point( 160, 370 );
            this.button_AddFromFile.Name = "button_AddFromFile";
            this.button_AddFromFile.Size = new System.Drawing.Size( 150, 23 );
            this.button_AddFromFile.TabIndex = 2;
            this.button_AddFromFile.Text = LordeNix.Properties.Resources.Text_AddFromFile;
            this.button_AddFromFile.UseVisualStyleBackColor = true;
            this.button_AddFromFile.Click += new System.EventHandler( this.button_AddFromFile_Click );
            // 
            // button_RemoveAll
            // 
            this.button_RemoveAll.Anchor = ( ( ( System.Windows.Forms.AnchorStyles )( ( System.Windows.Forms.AnchorStyles.Bottom
                                                                                         | System.Windows.Forms.AnchorStyles.Left ) ) ) );
            this.button_RemoveAll.Location = new System.Drawing.Point( 410, 370 );
            this.button_RemoveAll.Name = "button_RemoveAll";
            this.button_RemoveAll.Size = new System.Drawing.Size( 90, 23 );
            this.button_RemoveAll.TabIndex = 4;
            this.button_RemoveAll.Text = LordeNix.Properties.Resources.Text_RemoveAll;
            this.button_RemoveAll.UseVisualStyleBackColor = true;
            this.button_RemoveAll.Click += new System.EventHandler( this.button_RemoveAll_Click );
            // 
            // button_Remove
            // 
            this.button_Remove.Anchor = ( ( ( System.Windows.Forms.AnchorStyles )( ( System.Windows.Forms.AnchorStyles.Bottom
                                                                                      | System.Windows.Forms.AnchorStyles.Left ) ) ) );
            this.button_Remove.Location = new System.Drawing.Point( 315, 370 );
            this.button_Remove.Name = "button_Remove";
            this.button_Remove.Size = new System.Drawing.Size( 90, 23 );
            this.button_Remove.TabIndex = 3;
            this.button_Remove.Text = LordeNix.Properties.Resources.Text_Remove;
            this.button_Remove.UseVisualStyleBackColor = true;
            this.button_Remove.Click += new System.EventHandler( this.button_Remove_Click );
            // 
            // button_AddFromStore
            // 
            this.button_AddFromStore.Anchor = ( ( ( System.Windows.Forms.AnchorStyles )( ( System.Windows.Forms.AnchorStyles.Bottom
                                                                                            | System.Windows.Forms.AnchorStyles.Left ) ) ) );
            this.button_AddFromStore.Location = new System.Drawing.Point( 5, 370 );
            this.button_AddFromStore.Name = "button_AddFromStore";
            this.button_AddFromStore.Size = new System.Drawing.Size( 150, 23 );
            this.button_AddFromStore.TabIndex = 1;
            this.button_AddFromStore.Text = LordeNix.Properties.Resources.Text_AddFromStore;
            this.button_AddFromStore.UseVisualStyleBackColor = true;
            this.button_AddFromStore.Click += new System.EventHandler( this.button_AddFromStore_Click );
            // 
            // button_Properties
            // 
            this.button_Properties.Anchor = ( ( ( System.Windows.Forms.AnchorStyles )( ( System.Windows.Forms.AnchorStyles.Bottom
                                                                                         | System.Windows.Forms.AnchorStyles.Left ) ) ) );
            this.button_Properties.Location = new System.Drawing.Point( 505, 370 );
            this.button_Properties.Name = "button_Properties";
            this.button_Properties.Size = new System.Drawing.Size( 90, 23 );
            this.button_Properties.TabIndex = 5;
            this.button_Properties.Text = global::LordeNix.Properties.Resources.Text_Certificate_Properties;
            this.button_Properties.UseVisualStyleBackColor = true;
            this.button_Properties.Click += new System.EventHandler( this.button_Properties_Click );
            // 
            // this
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.button_Properties );
            this.Controls.Add( this.button_AddFromFile );
            this.Controls.Add( this.button_RemoveAll );
            this.Controls.Add( this.button_Remove );
            this.Controls.Add( this.button_AddFromStore );
            this.Controls.Add( this.certificatesGrid );
            this.Name = "Encrypt_Certificates";
            this.Padding = new System.Windows.Forms.Padding( 5 );
            this.Size = new System.Drawing.Size( 699, 400 );
            this.contextMenuStrip.ResumeLayout( false );
            this.ResumeLayout( false );

        }
    }
}
