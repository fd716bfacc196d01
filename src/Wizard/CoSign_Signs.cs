/*
 * Shows a wizard page that lists each co-sign task's file with the signatures it holds in a tree
 * grid, lets the user pick which signatures to co-sign, and checks certificates and signatures on
 * demand. Each grid row's Tag holds either a FileData_CoSign (a file row) or a Signature (a
 * signature row). Signature rows are appended right after their file row, so
 * FindTaskForSignatureRow finds the owning task by walking upward. Per-signature state lives in
 * each task's SignaturesStatus dictionary: the Get* methods compute a certificate or signature
 * result into it and then call the matching Set* method, which renders the cell and refreshes the
 * info box through ShowInfo. Activate builds the grid through LoadTasks, and CanGoNextPage copies
 * the checked rows into each task's CheckedSignatures.
 */
using SPS.Crypto;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Security.Cryptography.Xml;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using static DataGridViewsRoutines;
using System.Windows.Forms.VisualStyles;
using Signature = SPS.Crypto.CMS.Signature;
using TimeStamp = SPS.Crypto.CMS.TimeStamp;

namespace LordeNix.Wizard
{
    /// <summary>
    /// Context, used throughout, gives access to the wizard's navigation buttons and to Tasks,
    /// which every lookup here enumerates as FileData_CoSign.
    /// </summary>
    public class CoSign_Signs : CoSignDesignerHelper
    {
        /// <summary>
        /// Container for designer components; Dispose releases it only when it is set.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Tree grid holding file rows and their nested signature rows; row order matters because a
        /// row's owning task is found by position.
        /// </summary>
        private DataGridView dataGridView;

        private GroupBox groupBox_Info;

        /// <summary>
        /// Read-only text filled by ShowInfo with the messages for the selected row.
        /// </summary>
        private TextBox textBox_Info;

        /// <summary>
        /// When checked, certificates are validated as soon as a signature loads or gets a
        /// certificate; its state is copied to FileData_CoSign.CheckCertificates when the page is
        /// left.
        /// </summary>
        private CheckBox checkBox_Check;

        /// <summary>
        /// Enabled by LoadTasks only when some task has state OK.
        /// </summary>
        private Button button_CheckAll;

        private DataGridViewImageColumn_WithHeaderImage Column_Detached;

        /// <summary>
        /// Tree column whose cells carry the checkbox, icon, link text and child rows of each
        /// signature.
        /// </summary>
        private DataGridViewTextBoxColumn_Tree Column_FileSign;

        /// <summary>
        /// Link cells whose LinkEnabled shows whether a check or certificate choice is still
        /// available for that row.
        /// </summary>
        private DataGridViewLinkColumn_ColorFix Column_CertificateStatus;

        private DataGridViewLinkColumn_ColorFix Column_SignStatus;
        
        /// <summary>
        /// Hidden in the constructor; its handler validates only the selected row's certificate.
        /// </summary>
        private Button button_Check;

        /// <summary>
        /// Attached to the grid; offers checking or unchecking all selectable signatures.
        /// </summary>
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem toolStripMenuItem_Check;
        private ToolStripMenuItem toolStripMenuItem_Uncheck;

        /// <summary>
        /// Builds the controls, then adds a checkbox tooltip whose delays are in milliseconds: it
        /// appears after 1000 and stays for 4000.
        /// </summary>
        public CoSign_Signs()
        {
            InitializeComponent();

            ToolTip tooltip = new ToolTip();
            tooltip.AutoPopDelay = 4000;
            tooltip.InitialDelay = 1000;
            tooltip.ReshowDelay = 500;
            tooltip.ShowAlways = true;
            tooltip.SetToolTip(checkBox_Check, Properties.Resources.Text_AlwaysCheckCertificatesToolTip);

            // With button_Check hidden, the checkbox widens to 395, so it spans from x 5 to x 400,
            // just left of button_CheckAll at x 405.
            button_Check.Visible = false;
            checkBox_Check.Width = 395;
        }

        /// <summary>
        /// Runs when the page becomes current; backward navigation is disabled here and is also
        /// refused by CanGoPreviousPage.
        /// </summary>
        public override void Activate()
        {
            this.Context.Wizard.PrevButton.Enabled = false;
            this.Context.Wizard.NextButton.Enabled = true;
            this.Context.Wizard.FinishButton.Enabled = true;

            // LoadTasks may verify every signature, so the wait cursor is shown until it returns
            // and is restored when the using block disposes it.
            using (MouseRoutines.WaitCursor cursor = new MouseRoutines.WaitCursor())
            {
                LoadTasks();
            }
        }

        /// <summary>
        /// Refuses to advance unless at least one signature is checked, and records the chosen
        /// signatures in their tasks.
        /// </summary>
        public override bool CanGoNextPage()
        {
            FileData_CoSign.CheckCertificates = checkBox_Check.Checked;

            // Clearing every task first means rows unchecked since the last visit drop out, and
            // each list ends up holding only the rows checked now.
            foreach (FileData_CoSign task in Context.Tasks)
            {
                task.CheckedSignatures.Clear();
            }

            Boolean found = false;
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                Signature signature = row.Tag as Signature;
                // Timestamps have no checkbox, so only plain signatures and countersignatures
                // count.
                if (signature != null && !(signature is TimeStamp))
                {
                    DataGridViewTextBoxCell_Tree cell = row.Cells["Column_FileSign"] as DataGridViewTextBoxCell_Tree;
                    if (cell.Checked)
                    {
                        // Each checked row goes to the task that owns it, found by scanning upward
                        // to the nearest file row.
                        FileData_CoSign task = FindTaskForSignatureRow(row);
                        task.CheckedSignatures.Add(signature);
                        found = true;
                    }
                }
            }

            // With nothing checked the user gets an error box and the wizard stays on this page.
            if (found == false)
            {
                MessageBox.Show(String.Format(Properties.Resources.CoSign_Signs_NoSigns), Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Keeps the checkbox setting even though going back is always refused.
        /// </summary>
        public override bool CanGoPreviousPage()
        {
            FileData_CoSign.CheckCertificates = checkBox_Check.Checked;

            return false;
        }

        /// <summary>
        /// Adds one file row per task and, for tasks whose Result.State is OK, its signature tree
        /// below it, in depth-first order.
        /// </summary>
        private void LoadTasks()
        {
            // The checkbox is restored from the shared static setting before LoadSignature reads
            // it to decide whether to validate certificates.
            checkBox_Check.Checked = FileData_CoSign.CheckCertificates;
            button_CheckAll.Enabled = false;

            // Layout is suspended for the bulk row inserts and resumed after the last task.
            dataGridView.SuspendLayout();

            foreach (FileData_CoSign task in Context.Tasks)
            {
                // add file row
                int index = dataGridView.Rows.Add();
                DataGridViewRow row = dataGridView.Rows[index];
                // The Tag type marks this as a file row for FindTaskForSignatureRow,
                // SetColumn_FileSign and ShowInfo.
                row.Tag = task;

                // Attached signatures get the paper-clip icon; detached ones get an empty icon.
                row.Cells["Column_Detached"].Value = task.Detached ? Properties.Resources.EmptyIcon : Properties.Resources.sc_PapaerClip;
                row.Cells["Column_Detached"].ToolTipText = task.Detached ? Properties.Resources.Verify_Files_Detached_ToolTipText : Properties.Resources.Verify_Files_Attached_ToolTipText;

                row.Cells["Column_CertificateStatus"].Value = "";
                row.Cells["Column_CertificateStatus"].ToolTipText = "";

                DataGridViewLinkCell_ColorFix column_SignStatusCell = row.Cells["Column_SignStatus"] as DataGridViewLinkCell_ColorFix;
                // Signature status is computed only for signature rows, so the file row's link
                // stays off.
                column_SignStatusCell.LinkEnabled = false;

                // A file with zero signatures shows the absent text whatever its state; otherwise
                // the cell stays blank.
                if (task.Signatures.Count == 0)
                {
                    column_SignStatusCell.Value = Properties.Resources.Text_Absent;
                    column_SignStatusCell.ToolTipText = Properties.Resources.Text_NoSignsInFile;
                }
                else
                {
                    column_SignStatusCell.Value = "";
                    column_SignStatusCell.ToolTipText = "";
                }

                SetColumn_FileSign(row);

                // Only OK tasks get signature rows; Abort, Error and None leave the file row
                // alone, and ShowInfo shows Result.Message for them. Any other state throws.
                switch (task.Result.State)
                {
                    case ProceedState.OK:
                        {
                            DataGridViewTextBoxCell_Tree cell = row.Cells["Column_FileSign"] as DataGridViewTextBoxCell_Tree;
                            foreach (Signature signature in task.Signatures)
                            {
                                // add signature row
                                int subindex = dataGridView.Rows.Add();
                                DataGridViewRow subrow = dataGridView.Rows[subindex];
                                subrow.Tag = signature;

                                LoadSignature(subrow);
                                // The child is linked only after LoadSignature has filled it and
                                // appended its own nested rows, which therefore follow it directly
                                // in the grid.
                                cell.AddChild(subrow);
                            }

                            // Enabled once any task is OK, even one with zero signatures.
                            button_CheckAll.Enabled = true;
                        }
                        break;
                    case ProceedState.Abort:
                        break;
                    case ProceedState.Error:
                        break;
                    case ProceedState.None:
                        break;
                    default:
                        throw new NotSupportedException(Properties.Resources.NotSupportedProceedState);
                }
            }

            dataGridView.ResumeLayout();
        }

        /// <summary>
        /// Fills one signature row: resolves its certificate if none is stored yet, sets the name,
        /// certificate and signature cells, then recurses into inner signatures. Throws if the row
        /// holds no Signature or its status entry is missing.
        /// </summary>
        private void LoadSignature(DataGridViewRow Row)
        {
            Signature signature = Row.Tag as Signature;
            if (signature == null)
                throw new Exception("LoadSignature(): signature == null");

            FileData_CoSign task = FindTaskForSignatureRow(Row);

            CryptoRoutines.SignatureStatus sigStatus;
            if (task.SignaturesStatus.TryGetValue(signature, out sigStatus) == false)
                throw new Exception("LoadSignature(): Can not find SignatureStatus for signature");

            TimeStamp timestamp = signature as TimeStamp;
            // The lookup runs only while SignaturesStatus holds no certificate, so one found
            // earlier or picked by the user is kept.
            if (sigStatus.Certificate == null)
            {
                if (timestamp == null)
                {
                    // Non-timestamp entries are matched by issuer and serial against the task's
                    // certificates and the AddressBook and My stores.
                    sigStatus.Certificate = CryptoRoutines.FindCertificate(signature.IssuerSerial, task.Certificates, StoreName.AddressBook, StoreName.My);
                }
                else
                {
                    if (timestamp.TSACertificate == null)
                    {
                        // A timestamp without its own TSA certificate is matched against the
                        // task's certificates plus any certificates it carries.
                        X509Certificate2Collection certs = new X509Certificate2Collection(task.Certificates);
                        if (timestamp.Certificates != null)
                            certs.AddRange(timestamp.Certificates);

                        sigStatus.Certificate = CryptoRoutines.FindCertificate(signature.IssuerSerial, certs, StoreName.AddressBook, StoreName.My);
                    }
                    else
                    {
                        // A timestamp that carries a TSA certificate must match the signer's
                        // issuer and serial; a mismatch throws.
                        if (CryptoRoutines.CompareIssuerSerials(timestamp.TSACertificate, signature.IssuerSerial) == false)
                            throw new Exception("LoadSignature(): CompareIssuerSerials( timestamp.Certificate, signature.IssuerSerial ) == false");

                        sigStatus.Certificate = timestamp.TSACertificate;
                    }
                }

                // Whatever the lookup returned, even null, starts with no check result and no
                // error text.
                sigStatus.CertificateStatus = CryptoRoutines.Status.None;
                sigStatus.CertificateErrorMessage = "";
            }

            Row.Cells["Column_Detached"].Value = Properties.Resources.EmptyIcon;
            Row.Cells["Column_Detached"].ToolTipText = "";

            SetColumn_FileSign(Row);

            // With the checkbox on, the certificate is validated now; otherwise the cell only
            // shows the stored status with a link to check or choose.
            if (checkBox_Check.Checked)
                GetCertificateStatus(Row);
            else
                SetCertificateStatus(Row);

            // Signature verification always runs during load; without a certificate it only
            // renders the cell.
            GetSignStatus(Row);

            DataGridViewTextBoxCell_Tree column_FileSignCell = Row.Cells["Column_FileSign"] as DataGridViewTextBoxCell_Tree;
            // Inner signatures get rows right after this one, recursively, which keeps the
            // depth-first order FindTaskForSignatureRow relies on.
            foreach (Signature subSignature in signature.InnerSignatures)
            {
                int index = dataGridView.Rows.Add();
                DataGridViewRow subRow = dataGridView.Rows[index];
                subRow.Tag = subSignature;

                LoadSignature(subRow);
                column_FileSignCell.AddChild(subRow);
            }
        }

        /// <summary>
        /// Sets the tree cell's text, icon, checkbox and link for a file or signature row from the
        /// row's Tag. Throws on a null row, a missing tree cell, a Tag of neither type, or an
        /// unsupported Kind.
        /// </summary>
        private void SetColumn_FileSign(DataGridViewRow Row)
        {
            if (Row == null)
                throw new ArgumentNullException("SetColumn_FileSign(): Row == null");

            DataGridViewTextBoxCell_Tree cell = Row.Cells["Column_FileSign"] as DataGridViewTextBoxCell_Tree;
            if (cell == null)
                throw new Exception("SetColumn_FileSign(): cell == null");

            FileData_CoSign task = Row.Tag as FileData_CoSign;
            if (task == null) // Signatures
            {
                Signature signature = Row.Tag as Signature;
                if (signature == null)
                    throw new Exception("SetColumn_FileSign(): task == null && signature == null");

                task = FindTaskForSignatureRow(Row);

                CryptoRoutines.SignatureStatus sigStatus;
                if (task.SignaturesStatus.TryGetValue(signature, out sigStatus) == false)
                    throw new Exception("SetColumn_FileSign(): Can not find SignatureStatus for signature");

                var timestamp = signature as TimeStamp;

                // Kind is a set of flags; when no bit above the lowest eight is set, the entry is
                // treated as a plain signature and must not be a TimeStamp object.
                if ((signature.Kind & 0xFFFFFF00u) == 0u)
                {
                    if (timestamp != null)
                        throw new Exception("SetColumn_FileSign(): signature.Kind is Signarure but timestamp != null");

                    cell.ShowCheckBox = true;
                    // The checkbox follows the selection saved in CheckedSignatures, matched by
                    // ID, so a rebuilt grid shows the choices stored by CanGoNextPage.
                    cell.Checked = IsCheckedSignature(signature);

                    // The name is a link only when there is a certificate to display on click.
                    cell.Link = (sigStatus.Certificate != null);

                    cell.ShowImage = true;
                    cell.Image = Properties.Resources.Signature;

                    // Without a certificate the text is the quoted issuer name and the serial
                    // number; with one it is the subject's CN.
                    cell.Value = (sigStatus.Certificate == null) ?
                        String.Format("\"{0}\" - {1}", signature.IssuerSerial.IssuerName, signature.IssuerSerial.SerialNumber) :
                        Helper.GetNameComponent(sigStatus.Certificate.Subject, "CN");
                    cell.ToolTipText = String.Format(Properties.Resources.Text_Sign2, cell.Value);
                }
                else if ((signature.Kind & CMS.TypeSignatureKind.TimeStamp) == CMS.TypeSignatureKind.TimeStamp)
                {
                    // Timestamps get no checkbox and are always links, since a click shows
                    // timestamp info even without a certificate.
                    if (timestamp == null)
                        throw new Exception("SetColumn_FileSign(): signature.Kind is TimeStamp but timestamp == null");

                    cell.ShowCheckBox = false;

                    cell.Link = true;

                    cell.ShowImage = true;

                    // The text starts with the timestamp time as day.month.year and 24-hour time,
                    // followed by the quoted CN when a certificate exists or the quoted issuer
                    // name and serial when not.
                    cell.Value = (sigStatus.Certificate == null) ?
                        String.Format(@"{0} - ""{1}"" - {2}", timestamp.Time.ToString("dd.MM.yyyy HH:mm:ss"), signature.IssuerSerial.IssuerName, signature.IssuerSerial.SerialNumber) :
                        String.Format(@"{0} - ""{1}""", timestamp.Time.ToString("dd.MM.yyyy HH:mm:ss"), Helper.GetNameComponent(sigStatus.Certificate.Subject, "CN"));

                    // Sub-kinds are tested in the order file, signature, CAdES; the first flag
                    // found together with TimeStamp picks the icon and tooltip, and a timestamp
                    // with none of them throws.
                    if ((signature.Kind & (CMS.TypeSignatureKind.File | CMS.TypeSignatureKind.TimeStamp)) == (CMS.TypeSignatureKind.File | CMS.TypeSignatureKind.TimeStamp))
                    {
                        cell.Image = Properties.Resources.MessageTimeStamp;
                        cell.ToolTipText = String.Format(Properties.Resources.Text_MessageTimeStamp, cell.Value);
                    }
                    else if ((signature.Kind & (CMS.TypeSignatureKind.Signature | CMS.TypeSignatureKind.TimeStamp)) == (CMS.TypeSignatureKind.Signature | CMS.TypeSignatureKind.TimeStamp))
                    {
                        cell.Image = Properties.Resources.SignatureTimeStamp;
                        cell.ToolTipText = String.Format(Properties.Resources.Text_SignatureTimeStamp, cell.Value);
                    }
                    else  if((signature.Kind & (CMS.TypeSignatureKind.CAdES | CMS.TypeSignatureKind.TimeStamp)) == (CMS.TypeSignatureKind.CAdES | CMS.TypeSignatureKind.TimeStamp))
                    {
                        cell.Image = Properties.Resources.CAdESTimeStamp;
                        cell.ToolTipText = String.Format(Properties.Resources.Text_CAdESTimeStamp, cell.Value);
                    }
                    else
                    {
                        throw new NotSupportedException("SetColumn_FileSign(): Not supported signature.Kind");
                    }
                }
                else if ((signature.Kind & CMS.TypeSignatureKind.CounterSignature) == CMS.TypeSignatureKind.CounterSignature)
                {
                    // Countersignatures get the same checkbox, link and name rules as plain
                    // signatures, with their own icon and tooltip.
                    if (timestamp != null)
                        throw new Exception("SetColumn_FileSign(): signature.Kind is CounterSignarure but timestamp != null");

                    cell.ShowCheckBox = true;
                    cell.Checked = IsCheckedSignature(signature);

                    cell.Link = (sigStatus.Certificate != null);
                    
                    cell.ShowImage = true;
                    cell.Image = Properties.Resources.CounterSignature;

                    cell.Value = (sigStatus.Certificate == null) ?
                        String.Format("\"{0}\" - {1}", signature.IssuerSerial.IssuerName, signature.IssuerSerial.SerialNumber) :
                        Helper.GetNameComponent(sigStatus.Certificate.Subject, "CN");
                    cell.ToolTipText = String.Format(Properties.Resources.Text_CounterSignature, cell.Value);
                }
                else
                {
                    // Kinds with bits above the lowest eight but neither the timestamp nor the
                    // countersignature flag are rejected.
                    throw new NotSupportedException("SetColumn_FileSign(): Not supported signature.Kind");
                }
            }
            else // File
            {
                // File rows show the input path, with no checkbox.
                cell.ShowCheckBox = false;

                cell.Value = task.InputFile;
                cell.ToolTipText = task.InputFile;
            }
        }

        /// <summary>
        /// Searches every task's CheckedSignatures for an entry with the same ID, so a match under
        /// any task counts; empty lists give false.
        /// </summary>
        private Boolean IsCheckedSignature(Signature Signature)
        {
            foreach (FileData_CoSign task in Context.Tasks)
            {
                foreach (Signature signature in task.CheckedSignatures)
                {
                    if (signature.ID == Signature.ID)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Walks from the row upward to the nearest row tagged with a FileData_CoSign; a file row
        /// returns its own task. With rows 0 file A, 1 signature, 2 nested signature, 3 file B, 4
        /// signature, row 2 resolves to A and row 4 to B. Throws if no file row precedes it.
        /// </summary>
        private FileData_CoSign FindTaskForSignatureRow(DataGridViewRow Row)
        {
            for (Int32 i = Row.Index; i >= 0; i--)
            {
                FileData_CoSign task = dataGridView.Rows[i].Tag as FileData_CoSign;
                if (task != null)
                    return task;
            }

            throw new Exception("FindTaskForSignatureRow(): can not find task");
        }

        /// <summary>
        /// Renders the certificate cell from the stored status without checking anything, then
        /// refreshes the info box. No certificate offers a choose link, None offers a check link,
        /// and Error or OK turn the link off and set the text colour.
        /// </summary>
        private void SetCertificateStatus(DataGridViewRow Row)
        {
            Signature signature = Row.Tag as Signature;
            FileData_CoSign task = FindTaskForSignatureRow(Row);

            CryptoRoutines.SignatureStatus sigStatus;
            if (task.SignaturesStatus.TryGetValue(signature, out sigStatus) == false)
                throw new Exception("SetCertificateStatus(): Can not find SignatureStatus for signature");

            var cell = Row.Cells["Column_CertificateStatus"] as DataGridViewLinkCell_ColorFix;
            if (sigStatus.Certificate == null)
            {
                cell.Value = Properties.Resources.Text_ChooseCertificate;
                cell.ToolTipText = Properties.Resources.Text_ChooseCertificate;
                cell.LinkEnabled = true;
            }
            else
            {
                switch (sigStatus.CertificateStatus)
                {
                    case CryptoRoutines.Status.None:
                        cell.Value = Properties.Resources.Text_Check;
                        cell.ToolTipText = Properties.Resources.Text_Check;

                        cell.LinkEnabled = true;
                        break;
                    case CryptoRoutines.Status.Error:
                        cell.Value = Properties.Resources.Text_Error;
                        cell.ToolTipText = Properties.Resources.Text_Error;

                        cell.LinkEnabled = false;

                        cell.Style.ForeColor = System.Drawing.Color.Red;
                        cell.Style.SelectionForeColor = System.Drawing.Color.Red;
                        break;
                    case CryptoRoutines.Status.OK:
                        cell.Value = Properties.Resources.Text_Valid;
                        cell.ToolTipText = Properties.Resources.Text_Valid;

                        cell.LinkEnabled = false;

                        // Colours are reset for OK because the cell may still be red from an
                        // earlier failed check.
                        cell.Style.ForeColor = dataGridView.RowsDefaultCellStyle.ForeColor;
                        cell.Style.SelectionForeColor = dataGridView.RowsDefaultCellStyle.SelectionForeColor;
                        break;
                    default:
                        throw new NotSupportedException();
                }
            }

            ShowInfo(Row);
        }

        /// <summary>
        /// Validates the row's certificate, stores the outcome in its status and renders it. File
        /// rows are ignored; without a certificate no check runs and the cell is only rendered.
        /// </summary>
        private void GetCertificateStatus(DataGridViewRow Row)
        {
            Signature signature = Row.Tag as Signature;
            if (signature == null)
                return;

            FileData_CoSign task = FindTaskForSignatureRow(Row);

            CryptoRoutines.SignatureStatus sigStatus;
            if (task.SignaturesStatus.TryGetValue(signature, out sigStatus) == false)
                throw new Exception("GetCertificateStatus(): Can not find SignatureStatus for signature");

            if (sigStatus.Certificate != null)
            {
                var timestamp = signature as TimeStamp;
                if (timestamp == null)
                {
                    string message;
                    // Non-timestamp certificates are validated against the task's certificates; on
                    // failure the out message becomes the error text.
                    if (CryptoRoutines.ValidateCertificate(sigStatus.Certificate, task.Certificates, out message) == true)
                    {
                        sigStatus.CertificateStatus = CryptoRoutines.Status.OK;
                    }
                    else
                    {
                        sigStatus.CertificateStatus = CryptoRoutines.Status.Error;
                        sigStatus.CertificateErrorMessage = message;
                    }
                }
                else
                {
                    // For timestamps, a null or empty message means the TSA certificate passed;
                    // any text is the error.
                    sigStatus.CertificateErrorMessage = CryptoRoutines.VerifyTimeStampCertificate(timestamp, sigStatus.Certificate);
                    if (String.IsNullOrEmpty(sigStatus.CertificateErrorMessage))
                    {
                        sigStatus.CertificateStatus = CryptoRoutines.Status.OK;
                    }
                    else
                    {
                        sigStatus.CertificateStatus = CryptoRoutines.Status.Error;
                    }
                }
            }

            SetCertificateStatus(Row);
        }

        /// <summary>
        /// Renders the signature-status cell from the stored status; with no certificate it shows a
        /// dash because nothing can be verified. Like SetCertificateStatus it ends with ShowInfo.
        /// </summary>
        private void SetSignStatus(DataGridViewRow Row)
        {
            Signature signature = Row.Tag as Signature;
            FileData_CoSign task = FindTaskForSignatureRow(Row);

            CryptoRoutines.SignatureStatus sigStatus;
            if (task.SignaturesStatus.TryGetValue(signature, out sigStatus) == false)
                throw new Exception("SetSignStatus(): Can not find SignatureStatus for signature");

            var cell = Row.Cells["Column_SignStatus"] as DataGridViewLinkCell_ColorFix;
            if (sigStatus.Certificate == null)
            {
                cell.Value = Properties.Resources.Dash;
                cell.ToolTipText = Properties.Resources.Dash;

                cell.LinkEnabled = false;

                cell.Style.ForeColor = dataGridView.RowsDefaultCellStyle.ForeColor;
                cell.Style.SelectionForeColor = dataGridView.RowsDefaultCellStyle.SelectionForeColor;
            }
            else
            {
                switch (sigStatus.Status)
                {
                    case CryptoRoutines.Status.None:
                        cell.Value = Properties.Resources.Text_Check;
                        cell.ToolTipText = Properties.Resources.Text_Check;

                        cell.LinkEnabled = true;
                        break;
                    case CryptoRoutines.Status.Error:
                        cell.Value = Properties.Resources.Text_Error;
                        cell.ToolTipText = Properties.Resources.Text_Error;

                        cell.LinkEnabled = false;

                        cell.Style.ForeColor = System.Drawing.Color.Red;
                        cell.Style.SelectionForeColor = System.Drawing.Color.Red;
                        break;
                    case CryptoRoutines.Status.OK:
                        cell.Value = Properties.Resources.Text_SignOK;
                        cell.ToolTipText = Properties.Resources.Text_SignOK;

                        cell.LinkEnabled = false;

                        cell.Style.ForeColor = dataGridView.RowsDefaultCellStyle.ForeColor;
                        cell.Style.SelectionForeColor = dataGridView.RowsDefaultCellStyle.SelectionForeColor;
                        break;
                    default:
                        throw new NotSupportedException();
                }
            }

            ShowInfo(Row);
        }

        /// <summary>
        /// Verifies the signature or timestamp with its certificate, stores OK or Error with a
        /// message, then renders the cell. With no certificate no verification runs.
        /// </summary>
        private void GetSignStatus(DataGridViewRow Row)
        {
            Signature signature = Row.Tag as Signature;
            FileData_CoSign task = FindTaskForSignatureRow(Row);

            CryptoRoutines.SignatureStatus sigStatus;
            if (task.SignaturesStatus.TryGetValue(signature, out sigStatus) == false)
                throw new Exception("GetSignStatus(): Can not find SignatureStatus for signature");


            if (sigStatus.Certificate != null)
            {
                var timestamp = signature as TimeStamp;
                if (timestamp == null)
                {
                    try
                    {
                        // VerifySignature reports failure by throwing; the exception is caught so
                        // its message becomes ErrorMessage and the row shows Error.
                        CMS.VerifySignature(task.HCRYPTMSG, signature, sigStatus.Certificate);
                        sigStatus.Status = CryptoRoutines.Status.OK;
                        sigStatus.ErrorMessage = "";
                    }
                    catch (Exception excep)
                    {
                        sigStatus.Status = CryptoRoutines.Status.Error;
                        sigStatus.ErrorMessage = excep.Message;
                    }
                }
                else
                {
                    // VerifyTimeStamp returns the failure instead of throwing; null means the
                    // timestamp verified.
                    Exception excep = CryptoRoutines.VerifyTimeStamp(timestamp, sigStatus.Certificate);
                    if (excep == null)
                    {
                        sigStatus.Status = CryptoRoutines.Status.OK;
                        sigStatus.ErrorMessage = "";
                    }
                    else
                    {
                        sigStatus.Status = CryptoRoutines.Status.Error;
                        sigStatus.ErrorMessage = excep.Message;
                    }
                }
            }

            SetSignStatus(Row);
        }

        /// <summary>
        /// Writes the info text for a row; a null row clears it, which is what happens when nothing
        /// is selected.
        /// </summary>
        private void ShowInfo(DataGridViewRow Row)
        {
            if (Row == null)
            {
                textBox_Info.Text = "";
                return;
            }

            FileData_CoSign task = FindTaskForSignatureRow(Row);

            Signature signature = Row.Tag as Signature;
            // File rows show the task's result message for non-OK states, and for OK only a note
            // when the file has no signatures.
            if (signature == null)
            {
                switch (task.Result.State)
                {
                    case ProceedState.Abort:
                    case ProceedState.Error:
                    case ProceedState.None:
                        textBox_Info.Text = task.Result.Message;
                        break;
                    case ProceedState.OK:
                        if (task.Signatures.Count == 0)
                            textBox_Info.Text = Properties.Resources.Text_NoSignsInFile;
                        else
                            textBox_Info.Text = "";
                        break;
                    default:
                        throw new NotSupportedException(Properties.Resources.NotSupportedProceedState);
                }
                return;
            }

            CryptoRoutines.SignatureStatus sigStatus;
            if (task.SignaturesStatus.TryGetValue(signature, out sigStatus) == false)
                throw new Exception("ShowInfo(): Can not find SignatureStatus for signature");

            // Signature rows join two parts: a verify error for the signature or timestamp, then
            // either certificate-not-found or a certificate error. For example, a verified
            // signature whose certificate failed validation shows only the certificate error text.
            String message1, message2;
            switch (sigStatus.Status)
            {
                case CryptoRoutines.Status.None: message1 = ""; break;
                case CryptoRoutines.Status.Error:
                    TimeStamp timestamp = signature as TimeStamp;
                    if (timestamp == null)
                        message1 = String.Format(Properties.Resources.Text_SignatureVerifyError, sigStatus.ErrorMessage);
                    else
                        message1 = String.Format(Properties.Resources.Text_TimeStampCheckError, sigStatus.ErrorMessage);
                    break;
                case CryptoRoutines.Status.OK: message1 = ""; break;
                default: throw new NotSupportedException();
            }

            if (sigStatus.Certificate == null)
            {
                message2 = String.Format(Properties.Resources.Text_CertificateNotFound);
            }
            else
            {
                switch (sigStatus.CertificateStatus)
                {
                    case CryptoRoutines.Status.None: message2 = ""; break;
                    case CryptoRoutines.Status.Error: message2 = String.Format(Properties.Resources.Text_CertificateCheck_Error, sigStatus.CertificateErrorMessage); break;
                    case CryptoRoutines.Status.OK: message2 = ""; break;
                    default: throw new NotSupportedException();
                }
            }

            textBox_Info.Text = String.Format("{0}{1}", message1, message2);
        }

        /// <summary>
        /// Acts on content clicks in signature rows of OK tasks; header clicks, file rows and rows
        /// of other tasks are ignored. The clicked column picks the action.
        /// </summary>
        private void dataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
                return;

            // The cursor position is taken at once to hit-test the tree cell's text and image.
            Point mousePosition = Cursor.Position;

            DataGridViewRow row = dataGridView.Rows[e.RowIndex];
            FileData_CoSign task = FindTaskForSignatureRow(row);

            if (task.Result.State != ProceedState.OK)
                return;

            Signature signature = row.Tag as Signature;
            if (signature == null)
                return;

            CryptoRoutines.SignatureStatus sigStatus;
            if (task.SignaturesStatus.TryGetValue(signature, out sigStatus) == false)
                throw new Exception("dataGridView_CellContentClick(): Can not find SignatureStatus for signature");

            TimeStamp timestamp = signature as TimeStamp;

            if (e.ColumnIndex == Column_FileSign.Index)
            {
                var cell = row.Cells["Column_FileSign"] as DataGridViewTextBoxCell_Tree;
                Control control = sender as Control;
                if (control != null)
                {
                    // Timestamps open without a certificate; other signatures need one.
                    if (timestamp != null || sigStatus.Certificate != null)
                    {
                        if (cell.GetCellContentPart(mousePosition) == DataGridViewTextBoxCell_Tree.CellContentPart.Text || cell.GetCellContentPart(mousePosition) == DataGridViewTextBoxCell_Tree.CellContentPart.Image)
                        {
                            // Mouse capture is released before a modal window opens so the grid
                            // does not keep holding the mouse.
                            control.Capture = false;

                            if (timestamp == null)
                                SPS.UI.WinForms.CertificateStore.CertificateDetails.DisplayCertificate(sigStatus.Certificate, this.Handle);
                            else
                                CryptoRoutines.ShowTimeStampInfo(this, null, timestamp);
                        }
                    }
                }

                return;
            }

            // The certificate column acts only while the status is None, the only status for which
            // SetCertificateStatus leaves the link on.
            if (e.ColumnIndex == Column_CertificateStatus.Index)
            {
                if (sigStatus.CertificateStatus == CryptoRoutines.Status.None)
                {
                    if (sigStatus.Certificate == null)
                    {
                        // With no certificate, the store picker opens filtered to this signer's
                        // issuer and serial, and only a choice of exactly one certificate is
                        // taken.
                        List<X509IssuerSerial> lstIssuerSerial = new List<X509IssuerSerial>(1);
                        lstIssuerSerial.Add(signature.IssuerSerial);

                        X509Certificate2Collection foundSigCerts;
                        if (sigStatus.Certificate == null)
                            foundSigCerts = new X509Certificate2Collection();
                        else
                            foundSigCerts = new X509Certificate2Collection(sigStatus.Certificate);

                        SPS.UI.WinForms.CertificateStore.CertificateStore formCertificateStore = new SPS.UI.WinForms.CertificateStore.CertificateStore(SPS.UI.WinForms.CertificateStore.CertificateStore.StoreType.AddressBook, false, true, lstIssuerSerial, foundSigCerts);
                        if (formCertificateStore.ShowDialog() == DialogResult.OK && formCertificateStore.SelectedCertificates.Count == 1)
                        {
                            // The picked certificate resets both results, re-renders the
                            // certificate and name cells, then the signature is verified again
                            // with the new certificate.
                            sigStatus.Certificate = formCertificateStore.SelectedCertificates[0];
                            sigStatus.CertificateStatus = CryptoRoutines.Status.None;
                            sigStatus.CertificateErrorMessage = "";

                            if (checkBox_Check.Checked)
                                GetCertificateStatus(row);
                            else
                                SetCertificateStatus(row);

                            SetColumn_FileSign(row);

                            sigStatus.Status = CryptoRoutines.Status.None;
                            sigStatus.ErrorMessage = "";
                            GetSignStatus(row);
                        }
                        // The picker is disposed whatever the dialog returned.
                        formCertificateStore.Dispose();
                    }
                    else
                    {
                        // With a certificate already known, the link means check it now.
                        GetCertificateStatus(row);
                    }
                }

                return;
            }

            if (e.ColumnIndex == Column_SignStatus.Index)
            {
                // Verification runs only when a certificate exists and no result is stored yet.
                if (sigStatus.Certificate != null && sigStatus.Status == CryptoRoutines.Status.None)
                {
                    GetSignStatus(row);
                }

                return;
            }
        }

        /// <summary>
        /// MultiSelect is off, so one selected row shows its info and anything else clears the box.
        /// </summary>
        private void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            if (dataGridView.SelectedRows.Count == 1)
            {
                ShowInfo(dataGridView.SelectedRows[0]);
            }
            else
            {
                ShowInfo(null);
            }
        }

        /// <summary>
        /// Validates only the selected row's certificate; GetCertificateStatus ignores a file row.
        /// </summary>
        private void button_Check_Click(object sender, EventArgs e)
        {
            if (dataGridView.SelectedRows.Count == 1)
            {
                GetCertificateStatus(dataGridView.SelectedRows[0]);
            }
        }

        /// <summary>
        /// Validates the certificate of every signature row, timestamps included, then refreshes
        /// the info box because the selected row's status may have changed.
        /// </summary>
        private void button_CheckAll_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                Signature signature = row.Tag as Signature;
                if (signature != null)
                    GetCertificateStatus(row);
            }

            dataGridView_SelectionChanged(sender, e);
        }

        /// <summary>
        /// Copies the checkbox state into the loaded settings object.
        /// </summary>
        private void checkBox_Check_Click(object sender, EventArgs e)
        {
            Settings settings = Settings.Load();

            settings.CheckCertificatesCoSign = checkBox_Check.Checked;
        }

        /// <summary>
        /// Checks every signature and countersignature row; timestamp rows are skipped since they
        /// show no checkbox. Only the cells change here; CheckedSignatures is filled later by
        /// CanGoNextPage.
        /// </summary>
        private void toolStripMenuItem_Check_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                Signature signature = row.Tag as Signature;
                if (signature != null && !(signature is TimeStamp)) {
                    DataGridViewTextBoxCell_Tree cell = row.Cells["Column_FileSign"] as DataGridViewTextBoxCell_Tree;
                    cell.Checked = true;
                }
            }
        }

        /// <summary>
        /// Same walk as the check-all handler, clearing every selectable checkbox instead.
        /// </summary>
        private void toolStripMenuItem_Uncheck_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                Signature signature = row.Tag as Signature;
                if (signature != null && !(signature is TimeStamp))
                {
                    DataGridViewTextBoxCell_Tree cell = row.Cells["Column_FileSign"] as DataGridViewTextBoxCell_Tree;
                    cell.Checked = false;
                }
            }
        }

        /// <summary>
        /// Disposes the designer container when disposing and set, then lets the base class release
        /// the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a read-only, single-selection, full-row grid with four columns whose
        /// Name values must match the strings used in the Cells lookups, above the info box, the
        /// checkbox and two buttons, anchored so the grid and info box stretch with the page.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.Column_Detached = new DataGridViewsRoutines.DataGridViewImageColumn_WithHeaderImage();
            this.Column_FileSign = new DataGridViewsRoutines.DataGridViewTextBoxColumn_Tree();
            this.Column_CertificateStatus = new DataGridViewsRoutines.DataGridViewLinkColumn_ColorFix();
            this.Column_SignStatus = new DataGridViewsRoutines.DataGridViewLinkColumn_ColorFix();
            this.checkBox_Check = new System.Windows.Forms.CheckBox();
            this.groupBox_Info = new System.Windows.Forms.GroupBox();
            this.textBox_Info = new System.Windows.Forms.TextBox();
            this.button_CheckAll = new System.Windows.Forms.Button();
            this.button_Check = new System.Windows.Forms.Button();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            this.toolStripMenuItem_Check = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Uncheck = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.groupBox_Info.SuspendLayout();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_Check,
            this.toolStripMenuItem_Uncheck});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(153, 70);
            // 
            // toolStripMenuItem_Check
            // 
            this.toolStripMenuItem_Check.Name = "toolStripMenuItem_Check";
            this.toolStripMenuItem_Check.Size = new System.Drawing.Size(152, 22);
            this.toolStripMenuItem_Check.Text = Properties.Resources.Text_CheckAllSigns;
            this.toolStripMenuItem_Check.Click += new System.EventHandler(this.toolStripMenuItem_Check_Click);
            // 
            // toolStripMenuItem_Uncheck
            // 
            this.toolStripMenuItem_Uncheck.Name = "toolStripMenuItem_Uncheck";
            this.toolStripMenuItem_Uncheck.Size = new System.Drawing.Size(152, 22);
            this.toolStripMenuItem_Uncheck.Text = Properties.Resources.Text_UncheckAllSigns;
            this.toolStripMenuItem_Uncheck.Click += new System.EventHandler(this.toolStripMenuItem_Uncheck_Click);
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToOrderColumns = true;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column_Detached,
            this.Column_FileSign,
            this.Column_CertificateStatus,
            this.Column_SignStatus});
            this.dataGridView.ContextMenuStrip = this.contextMenuStrip;
            this.dataGridView.Location = new System.Drawing.Point(5, 5);
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.ReadOnly = true;
            this.dataGridView.RowHeadersVisible = false;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.LightGray;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            this.dataGridView.RowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.ShowCellErrors = false;
            this.dataGridView.ShowEditingIcon = false;
            this.dataGridView.ShowRowErrors = false;
            this.dataGridView.Size = new System.Drawing.Size(590, 260);
            this.dataGridView.TabIndex = 0;
            this.dataGridView.SelectionChanged += new System.EventHandler(this.dataGridView_SelectionChanged);
            this.dataGridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellContentClick);
            // 
            // Column_Detached
            // 
            this.Column_Detached.DefaultHeaderCellType = typeof(DataGridViewsRoutines.DataGridViewColumnHeaderCell_WithImage);
            this.Column_Detached.HeaderImage = Properties.Resources.sc_PapaerClip;
            this.Column_Detached.HeaderText = "Column_Detached";
            this.Column_Detached.Image = global::LordeNix.Properties.Resources.EmptyIcon;
            this.Column_Detached.MinimumWidth = 25;
            this.Column_Detached.Name = "Column_Detached";
            this.Column_Detached.ReadOnly = true;
            this.Column_Detached.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.Column_Detached.ToolTipText = Properties.Resources.Verify_Files_Column_Detached_ToolTipText;
            this.Column_Detached.Width = 25;
            // 
            // Column_FileSign
            // 
            this.Column_FileSign.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column_FileSign.HeaderText = Properties.Resources.Text_FilesAndSigns;
            this.Column_FileSign.Name = "Column_FileSign";
            this.Column_FileSign.ReadOnly = true;
            this.Column_FileSign.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Column_FileSign.ToolTipText = Properties.Resources.Text_FilesAndSigns2;
            // 
            // Column_CertificateStatus
            // 
            this.Column_CertificateStatus.ActiveLinkColor = System.Drawing.Color.Blue;
            this.Column_CertificateStatus.HeaderText = Properties.Resources.Text_Certificate;
            this.Column_CertificateStatus.Name = "Column_CertificateStatus";
            this.Column_CertificateStatus.ReadOnly = true;
            this.Column_CertificateStatus.ToolTipText = Properties.Resources.Text_CertificateStatus;
            this.Column_CertificateStatus.TrackVisitedState = false;
            this.Column_CertificateStatus.VisitedLinkColor = System.Drawing.Color.Blue;
            // 
            // Column_SignStatus
            // 
            this.Column_SignStatus.ActiveLinkColor = System.Drawing.Color.Blue;
            this.Column_SignStatus.HeaderText = Properties.Resources.Text_Sign;
            this.Column_SignStatus.Name = "Column_SignStatus";
            this.Column_SignStatus.ReadOnly = true;
            this.Column_SignStatus.ToolTipText = Properties.Resources.Text_SignStatus;
            this.Column_SignStatus.TrackVisitedState = false;
            this.Column_SignStatus.VisitedLinkColor = System.Drawing.Color.Blue;
            // 
            // checkBox_Check
            // 
            this.checkBox_Check.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBox_Check.Location = new System.Drawing.Point(5, 370);
            this.checkBox_Check.Name = "checkBox_Check";
            this.checkBox_Check.Size = new System.Drawing.Size(200, 25);
            this.checkBox_Check.TabIndex = 2;
            this.checkBox_Check.Text = Properties.Resources.Text_AlwaysCheckCertificates;
            this.checkBox_Check.UseVisualStyleBackColor = true;
            this.checkBox_Check.Click += new System.EventHandler(this.checkBox_Check_Click);
            // 
            // groupBox_Info
            // 
            this.groupBox_Info.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_Info.Controls.Add(this.textBox_Info);
            this.groupBox_Info.Location = new System.Drawing.Point(5, 270);
            this.groupBox_Info.Name = "groupBox_Info";
            this.groupBox_Info.Size = new System.Drawing.Size(590, 90);
            this.groupBox_Info.TabIndex = 1;
            this.groupBox_Info.TabStop = false;
            this.groupBox_Info.Text = Properties.Resources.Text_Information;
            // 
            // textBox_Info
            // 
            this.textBox_Info.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_Info.Location = new System.Drawing.Point(5, 20);
            this.textBox_Info.Multiline = true;
            this.textBox_Info.Name = "textBox_Info";
            this.textBox_Info.ReadOnly = true;
            this.textBox_Info.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBox_Info.Size = new System.Drawing.Size(580, 65);
            this.textBox_Info.TabIndex = 0;
            // 
            // button_CheckAll
            // 
            this.button_CheckAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_CheckAll.Location = new System.Drawing.Point(405, 370);
            this.button_CheckAll.Name = "button_CheckAll";
            this.button_CheckAll.Size = new System.Drawing.Size(190, 23);
            this.button_CheckAll.TabIndex = 4;
            this.button_CheckAll.Text = Properties.Resources.Text_CheckAllCertificates;
            this.button_CheckAll.UseVisualStyleBackColor = true;
            this.button_CheckAll.Click += new System.EventHandler(this.button_CheckAll_Click);
            // 
            // button_Check
            // 
            this.button_Check.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Check.Location = new System.Drawing.Point(230, 370);
            this.button_Check.Name = "button_Check";
            this.button_Check.Size = new System.Drawing.Size(170, 23);
            this.button_Check.TabIndex = 3;
            this.button_Check.Text = Properties.Resources.Text_CheckCertificate;
            this.button_Check.UseVisualStyleBackColor = true;
            this.button_Check.Click += new System.EventHandler(this.button_Check_Click);
            // 
            // CoSign_Signs
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.button_Check);
            this.Controls.Add(this.button_CheckAll);
            this.Controls.Add(this.checkBox_Check);
            this.Controls.Add(this.groupBox_Info);
            this.Controls.Add(this.dataGridView);
            this.Name = "CoSign_Signs";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.Size = new System.Drawing.Size(600, 400);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.groupBox_Info.ResumeLayout(false);
            this.groupBox_Info.PerformLayout();
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
