/*
 * Keeps an editable list of certificates in a grid. The parent reads and writes the list through
 * Certificates, and the buttons add entries picked from the current user's store or remove rows.
 * EnableButtons alone sets the enabled state of Remove and Remove all, so every path that changes
 * the rows or the selection ends by calling it.
 */
using System;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using SPS.Crypto;
using SPS.UI.WinForms.CertificateStore;

namespace LordeNix
{
    /// <summary>
    /// Список сертификатов по умолчанию с кнопками "Добавить", "Удалить", "Удалить все".
    /// </summary>
    public class ChooseCertificate : UserControl
    {
        private GroupBox groupBox;
        private CertificatesGrid certificatesGrid;
        private Button button_AddFromStore;
        private Button button_Remove;
        private Button button_RemoveAll;

        /// <summary>
        /// The setter copies the collection, so edits never reach the caller's object and Cancel
        /// in SettingsForm discards them.
        /// </summary>
        public X509Certificate2Collection Certificates
        {
            get
            {
                return certificatesGrid.Certificates;
            }
            set
            {
                // A null value is passed on as null, not as an empty collection.
                certificatesGrid.Certificates = value == null ? null : new X509Certificate2Collection(value);
                EnableButtons();
            }
        }

        public ChooseCertificate()
        {
            InitializeComponent();
            // This is subscribed after InitializeComponent, because dataGridView exists only once
            // certificatesGrid has been created there.
            certificatesGrid.dataGridView.SelectionChanged += new EventHandler(dataGridView_SelectionChanged);
            EnableButtons();
        }

        private void button_AddFromStore_Click(object sender, EventArgs e)
        {
            CertificateStore certificateStore = new CertificateStore(CertificateStore.StoreType.CurrentUser, true, true, null, null);
            if (certificateStore.ShowDialog() == DialogResult.OK)
            {
                // Only the rows added in this pass end up selected, so Remove acts on exactly what
                // was just added.
                certificatesGrid.dataGridView.ClearSelection();
                foreach (X509Certificate2 certificate in certificateStore.SelectedCertificates)
                {
                    // A certificate already in the grid is not added again. An error naming its CN
                    // is shown for it, and the loop goes on with the remaining certificates.
                    if (certificatesGrid.GetRowByCertificate(certificate) == null)
                        certificatesGrid.dataGridView.Rows[certificatesGrid.AddCertificate(certificate)].Selected = true;
                    else
                        MessageBox.Show(string.Format(Properties.Resources.CertificateStore_CertificateExists, Helper.GetNameComponent(certificate.Subject, "CN")), Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                certificatesGrid.Sort();
                EnableButtons();
            }
        }

        private void button_Remove_Click(object sender, EventArgs e)
        {
            certificatesGrid.RemoveSelectedRows();
            EnableButtons();
        }

        private void button_RemoveAll_Click(object sender, EventArgs e)
        {
            certificatesGrid.RemoveAllRows();
            EnableButtons();
        }

        private void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            EnableButtons();
        }

        private void EnableButtons()
        {
            // Remove needs a selected row and Remove all needs only a non-empty grid, while Add
            // from store is never disabled.
            button_Remove.Enabled = certificatesGrid.SelectedRows.Count > 0;
            button_RemoveAll.Enabled = certificatesGrid.dataGridView.Rows.Count > 0;
        }

        private void InitializeComponent()
        {
            this.groupBox = new GroupBox();
            this.certificatesGrid = new CertificatesGrid();
            this.button_AddFromStore = new Button();
            this.button_Remove = new Button();
            this.button_RemoveAll = new Button();
            this.groupBox.SuspendLayout();
            this.SuspendLayout();
            // Sizes are set before the children are added, so the anchors keep these distances.
            this.Size = new Size(570, 125);
            //
            // groupBox
            //
            this.groupBox.Dock = DockStyle.Fill;
            this.groupBox.Name = "groupBox";
            this.groupBox.Size = this.Size;
            this.groupBox.Text = Properties.Resources.Text_DefaultCertificates;
            //
            // certificatesGrid
            //
            this.certificatesGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.certificatesGrid.Location = new Point(6, 19);
            this.certificatesGrid.MultiSelect = true;
            this.certificatesGrid.Name = "certificatesGrid";
            this.certificatesGrid.ShowSerialNumber = true;
            this.certificatesGrid.Size = new Size(432, 100);
            this.certificatesGrid.TabIndex = 0;
            //
            // button_AddFromStore
            //
            this.button_AddFromStore.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.button_AddFromStore.Location = new Point(444, 19);
            this.button_AddFromStore.Name = "button_AddFromStore";
            this.button_AddFromStore.Size = new Size(120, 23);
            this.button_AddFromStore.TabIndex = 1;
            this.button_AddFromStore.Text = Properties.Resources.Text_AddFromStore;
            this.button_AddFromStore.UseVisualStyleBackColor = true;
            this.button_AddFromStore.Click += new EventHandler(this.button_AddFromStore_Click);
            //
            // button_Remove
            //
            this.button_Remove.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.button_Remove.Location = new Point(444, 48);
            this.button_Remove.Name = "button_Remove";
            this.button_Remove.Size = new Size(120, 23);
            this.button_Remove.TabIndex = 2;
            this.button_Remove.Text = Properties.Resources.Text_Remove;
            this.button_Remove.UseVisualStyleBackColor = true;
            this.button_Remove.Click += new EventHandler(this.button_Remove_Click);
            //
            // button_RemoveAll
            //
            this.button_RemoveAll.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.button_RemoveAll.Location = new Point(444, 77);
            this.button_RemoveAll.Name = "button_RemoveAll";
            this.button_RemoveAll.Size = new Size(120, 23);
            this.button_RemoveAll.TabIndex = 3;
            this.button_RemoveAll.Text = Properties.Resources.Text_RemoveAll;
            this.button_RemoveAll.UseVisualStyleBackColor = true;
            this.button_RemoveAll.Click += new EventHandler(this.button_RemoveAll_Click);
            this.groupBox.Controls.Add(this.certificatesGrid);
            this.groupBox.Controls.Add(this.button_AddFromStore);
            this.groupBox.Controls.Add(this.button_Remove);
            this.groupBox.Controls.Add(this.button_RemoveAll);
            //
            // ChooseCertificate
            //
            this.Controls.Add(this.groupBox);
            this.Name = "ChooseCertificate";
            this.groupBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
