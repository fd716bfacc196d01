// Shared dialog layout of the CertificateStore and CertificateStoreTokenGost stand-ins: a certificate list with OK/Cancel.
using System;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace SPS.UI.WinForms.CertificateStore
{
    /// <summary>
    /// A modal certificate picker; OK (or a double click on a row) accepts the selected rows.
    /// </summary>
    public class CertificateListForm : Form
    {
        protected readonly CertificatesGrid m_Grid = new CertificatesGrid();
        private readonly X509Certificate2Collection m_Selected = new X509Certificate2Collection();

        internal CertificateListForm(string title, bool multiSelect)
        {
            Button ok = new Button();
            Button cancel = new Button();

            Text = title;
            ClientSize = new Size(640, 340);
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;

            m_Grid.Location = new Point(8, 8);
            m_Grid.Size = new Size(624, 286);
            m_Grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_Grid.MultiSelect = multiSelect;
            m_Grid.ShowSerialNumber = true;
            m_Grid.DataGridView_BackgroundColor = SystemColors.Window;
            m_Grid.dataGridView.CellDoubleClick += (sender, e) =>
            {
                if (e.RowIndex >= 0)
                    ok.PerformClick();
            };

            ok.Text = "OK";
            ok.SetBounds(452, 304, 86, 26);
            ok.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            ok.Click += (sender, e) =>
            {
                m_Selected.Clear();
                foreach (DataGridViewRow row in m_Grid.SelectedRows)
                    m_Selected.Add(m_Grid.GetCertificate(row));
                DialogResult = DialogResult.OK;
            };

            cancel.Text = "Cancel";
            cancel.SetBounds(546, 304, 86, 26);
            cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cancel.DialogResult = DialogResult.Cancel;

            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { m_Grid, ok, cancel });
        }

        /// <summary>
        /// The certificates chosen with OK, as the same objects the list holds.
        /// </summary>
        public X509Certificate2Collection SelectedCertificates
        {
            get { return m_Selected; }
        }

        protected override void OnShown(EventArgs e)
        {
            m_Grid.Sort();
            base.OnShown(e);
        }
    }
}
