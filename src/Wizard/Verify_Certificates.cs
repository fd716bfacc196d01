/*
 * Shows a wizard page that lists each verification task as a grid row, with its signatures,
 * timestamps and countersignatures nested beneath it as tree child rows. From this page the user
 * can pick signer certificates, check certificate chains and verify signatures. Activate runs
 * LoadTasks, which adds a task row and then, only for tasks whose result is OK, recurses through
 * LoadSignature to add signature rows in depth-first order. Each signature row finds its task by
 * scanning upward to the nearest row tagged with a task, so row order matters. Per-signature state
 * lives in the task's SignaturesStatus dictionary: the Get methods compute and store it there, and
 * the Set methods copy it into cells and refresh the info box.
 */
namespace LordeNix.Wizard
{
    using LordeNix.Properties;
    using SPS.Crypto;
    using static SPS.Crypto.CMS;
    using SPS.UI.WinForms.CertificateStore;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using static DataGridViewsRoutines;
    using System.Drawing;
    using System.Reflection;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Cryptography.Xml;
    using System.Windows.Forms;
    using MouseRoutines;
    using Signature = SPS.Crypto.CMS.Signature;

    /// <summary>
    /// Each grid row's Tag holds either a FileData_Verify (a file row) or a Signature (a signature
    /// row), and every method branches on which of the two it finds.
    /// </summary>
    public class Verify_Certificates : VerifyDesignerHelper
    {
        /// <summary>
        /// Disposed in Dispose only when it is not null.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// Column_FileSign is set NotSortable, so clicking its header never reorders rows, and
        /// signature rows stay below their task row as FindTaskForSignatureRow requires.
        /// </summary>
        private DataGridView dataGridView;
        private GroupBox groupBox_Info;
        /// <summary>
        /// Read-only multiline box that ShowInfo fills with the problems of one row.
        /// </summary>
        private TextBox textBox_Info;
        /// <summary>
        /// When checked, certificates are validated as soon as signature rows load or a certificate
        /// is picked; when unchecked, a Check link is left instead.
        /// </summary>
        private CheckBox checkBox_Check;
        /// <summary>
        /// Enabled by LoadTasks once any task reaches OK state.
        /// </summary>
        private Button button_CheckAll;
        private DataGridViewImageColumn_WithHeaderImage Column_Detached;
        /// <summary>
        /// Tree column: file rows show the input path, and signature rows show signer or timestamp
        /// text with an icon.
        /// </summary>
        private DataGridViewTextBoxColumn_Tree Column_FileSign;
        /// <summary>
        /// Link column whose text and link state SetCertificateStatus sets from the stored
        /// certificate status.
        /// </summary>
        private DataGridViewLinkColumn_ColorFix Column_CertificateStatus;
        /// <summary>
        /// Link column whose text and link state SetSignStatus sets from the stored signature
        /// status.
        /// </summary>
        private DataGridViewLinkColumn_ColorFix Column_SignStatus;
        /// <summary>
        /// Checks only the selected row; the constructor hides it.
        /// </summary>
        private Button button_Check;

        /// <summary>
        /// Builds the controls, attaches a tooltip to the checkbox, hides the single-row check
        /// button and widens the checkbox into the space that frees.
        /// </summary>
        public Verify_Certificates()
        {
            Settings.Trace(String.Format("[{0}] > [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString()));

            InitializeComponent();

            // The delays are in milliseconds: the tip appears after 1 s, stays for 4 s, and needs
            // 0.5 s between tips. ShowAlways lets it appear even when the form is inactive.
            ToolTip toolTip = new ToolTip();
            toolTip.AutoPopDelay = 4000;
            toolTip.InitialDelay = 1000;
            toolTip.ReshowDelay = 500;
            toolTip.ShowAlways = true;
            toolTip.SetToolTip(checkBox_Check, Resources.Text_AlwaysCheckCertificatesToolTip);

            // With button_Check hidden, the checkbox at x=5 can grow to 395 px and end at x=400,
            // just short of button_CheckAll at x=405.
            button_Check.Visible = false;
            checkBox_Check.Width = 395;

            Settings.Trace(String.Format("[{0}] < [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString()));
        }

        /// <summary>
        /// Going back is disabled. LoadTasks runs under a wait cursor because it may search
        /// certificate stores and verify every signature.
        /// </summary>
        public override void Activate()
        {
            Settings.Trace(String.Format("[{0}] > [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString()));

            Context.Wizard.PrevButton.Enabled = false;
            Context.Wizard.NextButton.Enabled = true;
            Context.Wizard.FinishButton.Enabled = true;

            using (new WaitCursor())
            {
                LoadTasks();
            }

            Settings.Trace(String.Format("[{0}] < [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString()));
        }

        /// <summary>
        /// Both navigation checks save the checkbox state into FileData_Verify.CheckCertificates,
        /// so the choice is kept when leaving the page; only forward navigation is allowed.
        /// </summary>
        public override bool CanGoNextPage()
        {
            FileData_Verify.CheckCertificates = checkBox_Check.Checked;
            return true;
        }

        /// <summary>
        /// Saves the checkbox like CanGoNextPage but always refuses, which matches the Prev button
        /// disabled in Activate.
        /// </summary>
        public override bool CanGoPreviousPage()
        {
            FileData_Verify.CheckCertificates = checkBox_Check.Checked;
            return false;
        }

        /// <summary>
        /// Adds one file row per task in Context.Tasks, and, only for OK tasks, a subtree of
        /// signature rows directly after it.
        /// </summary>
        private void LoadTasks()
        {
            Settings.Trace(String.Format("[{0}] > [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString()));

            // Set before any signature row loads, because LoadSignature reads the checkbox to
            // decide whether certificates are validated during the load.
            checkBox_Check.Checked = FileData_Verify.CheckCertificates;

            // Stays disabled unless some task below is in OK state.
            button_CheckAll.Enabled = false;

            // Layout is suspended while many rows are added and resumed once after the loop.
            dataGridView.SuspendLayout();

            foreach (FileData_Verify task in Context.Tasks)
            {
                int rowIndex = dataGridView.Rows.Add();
                DataGridViewRow row = dataGridView.Rows[rowIndex];
                row.Tag = task;
                // Attached files get the paper clip and detached ones an empty icon.
                row.Cells["Column_Detached"].Value = task.Detached ? Resources.EmptyIcon : Resources.sc_PapaerClip;
                row.Cells["Column_Detached"].ToolTipText = task.Detached ? Resources.Verify_Files_Detached_ToolTipText : Resources.Verify_Files_Attached_ToolTipText;
                row.Cells["Column_CertificateStatus"].Value = "";
                row.Cells["Column_CertificateStatus"].ToolTipText = "";
                // LinkEnabled is false so the file row's status cell can't be clicked; the click
                // handler also returns early for rows without a signature.
                DataGridViewLinkCell_ColorFix cell = row.Cells["Column_SignStatus"] as DataGridViewLinkCell_ColorFix;
                cell.LinkEnabled = false;
                // A file with no signatures shows Absent; otherwise the cell stays blank, since
                // file rows carry no signature status of their own.
                if (task.Signatures.Count == 0)
                {
                    cell.Value = Resources.Text_Absent;
                    cell.ToolTipText = Resources.Text_NoSignsInFile;
                }
                else
                {
                    cell.Value = "";
                    cell.ToolTipText = "";
                }
                // Row.Tag must be set before this call, because SetColumn_FileSign chooses between
                // file and signature display by the tag.
                SetColumn_FileSign(row);

                // Only OK tasks get signature rows. Error, Abort and None leave just the file row,
                // whose result message ShowInfo shows when it is selected. Any other state throws.
                switch (task.Result.State)
                {
                    case ProceedState.OK:
                        {
                            DataGridViewTextBoxCell_Tree cell_FileSign = row.Cells["Column_FileSign"] as DataGridViewTextBoxCell_Tree;
                            foreach (Signature signature in task.Signatures)
                            {
                                // Rows.Add appends at the bottom, so each signature row and its
                                // subtree land after the task row and before the next task. Tag is
                                // set first because LoadSignature reads the signature from it.
                                int newRowIndex = dataGridView.Rows.Add();
                                DataGridViewRow newRow = dataGridView.Rows[newRowIndex];
                                newRow.Tag = signature;
                                LoadSignature(newRow);
                                // Links the new row under the file cell in the tree column.
                                cell_FileSign.AddChild(newRow);
                            }
                            button_CheckAll.Enabled = true;
                        }
                        break;
                    case ProceedState.Error:
                    case ProceedState.Abort:
                    case ProceedState.None:
                        break;
                    default:
                        throw new NotSupportedException(Resources.NotSupportedProceedState);
                }
            }
            dataGridView.ResumeLayout();

            Settings.Trace(String.Format("[{0}] < [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString()));
        }

        /// <summary>
        /// Fills one signature row and then recurses into InnerSignatures, so nested
        /// countersignatures come out in depth-first order. The Tag must already hold the
        /// signature, and the task's SignaturesStatus must contain an entry for it, or this throws.
        /// </summary>
        private void LoadSignature(DataGridViewRow Row)
        {
            Signature signature = Row.Tag as Signature;
            if (signature == null)
                throw new Exception("LoadSignature(): signature == null");
            // Found by scanning upward, which works because this row was appended after its task
            // row.
            FileData_Verify task = FindTaskForSignatureRow(Row);

            Settings.Trace(String.Format("[{0}] > [{1}] - [task.InputFile = {2}]", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString(), task.InputFile));

            CryptoRoutines.SignatureStatus signatureStatus;
            if (!task.SignaturesStatus.TryGetValue(signature, out signatureStatus))
                throw new Exception("LoadSignature(): Can not find SignatureStatus for signature");
            TimeStamp timestamp = signature as TimeStamp;
            // The certificate is resolved only while the entry has none. An entry that already
            // holds one keeps it together with its stored statuses.
            if (signatureStatus.Certificate == null)
            {
                // Plain signatures pass the issuer and serial, task.Certificates and the
                // AddressBook and My store names to FindCertificate.
                if (timestamp == null)
                    signatureStatus.Certificate = CryptoRoutines.FindCertificate(signature.IssuerSerial, task.Certificates, StoreName.AddressBook, StoreName.My);
                else if (timestamp.TSACertificate == null)
                {
                    // A timestamp without a TSA certificate searches a new collection holding the
                    // task certificates plus the timestamp's own certificates, so
                    // task.Certificates itself is not extended.
                    X509Certificate2Collection collection = new X509Certificate2Collection(task.Certificates);
                    if (timestamp.Certificates != null)
                        collection.AddRange(timestamp.Certificates);
                    signatureStatus.Certificate = CryptoRoutines.FindCertificate(signature.IssuerSerial, collection, StoreName.AddressBook, StoreName.My);
                }
                else
                {
                    // An embedded TSA certificate is used directly, but only if it matches the
                    // timestamp's issuer and serial; a mismatch throws.
                    if (!CryptoRoutines.CompareIssuerSerials(timestamp.TSACertificate, signature.IssuerSerial))
                        throw new Exception("LoadSignature(): CompareIssuerSerials( timestamp.Certificate, signature.IssuerSerial ) == false");
                    signatureStatus.Certificate = timestamp.TSACertificate;
                }
                // A newly resolved certificate starts unchecked, and SetCertificateStatus shows
                // that as a Check link. This is reset even when FindCertificate found nothing.
                signatureStatus.CertificateStatus = CryptoRoutines.Status.None;
                signatureStatus.CertificateErrorMessage = "";
            }
            // Signature rows never show the attachment icon.
            Row.Cells["Column_Detached"].Value = Resources.EmptyIcon;
            Row.Cells["Column_Detached"].ToolTipText = "";
            SetColumn_FileSign(Row);
            // Checked box: validate now. Unchecked box: only display the current state.
            if (checkBox_Check.Checked)
                GetCertificateStatus(Row);
            else
                SetCertificateStatus(Row);
            // The signature is always verified during load when a certificate is known; without
            // one, GetSignStatus just leads to a dash.
            GetSignStatus(Row);
            DataGridViewTextBoxCell_Tree cell_FileSign = Row.Cells["Column_FileSign"] as DataGridViewTextBoxCell_Tree;
            // Each inner row is appended right after the current subtree, so it still lies below
            // the same task row.
            foreach (Signature s in signature.InnerSignatures)
            {
                int newRowIndex = dataGridView.Rows.Add();
                DataGridViewRow newRow = dataGridView.Rows[newRowIndex];
                newRow.Tag = s;
                LoadSignature(newRow);
                cell_FileSign.AddChild(newRow);
            }

            Settings.Trace(String.Format("[{0}] < [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString(), task.InputFile));
        }

        /// <summary>
        /// Sets the tree cell's text, icon, tooltip and link flag. A file row shows its input path;
        /// a signature row shows the signer CN, or the quoted issuer name and serial when no
        /// certificate is known. Throws on a missing row, cell, tag or status entry, or on a Kind
        /// it does not handle.
        /// </summary>
        private void SetColumn_FileSign(DataGridViewRow Row)
        {
            if (Row == null)
                throw new ArgumentNullException("SetColumn_FileSign(): Row == null");
            DataGridViewTextBoxCell_Tree cell = Row.Cells["Column_FileSign"] as DataGridViewTextBoxCell_Tree;
            if (cell == null)
                throw new Exception("SetColumn_FileSign(): cell == null");
            cell.ShowCheckBox = false;
            FileData_Verify task = Row.Tag as FileData_Verify;
            if (task == null)
            {
                Signature signature = Row.Tag as Signature;
                if (signature == null)
                    throw new Exception("SetColumn_FileSign(): task == null && signature == null");
                task = FindTaskForSignatureRow(Row);
                CryptoRoutines.SignatureStatus signatureStatus;
                if (!task.SignaturesStatus.TryGetValue(signature, out signatureStatus))
                    throw new Exception("SetColumn_FileSign(): Can not find SignatureStatus for signature");
                TimeStamp timestamp = signature as TimeStamp;
                // True only when Kind has no bits set above its lowest eight. That case is treated
                // as a plain signature and must not be a TimeStamp object.
                if ((signature.Kind & 0xFFFFFF00u) == 0)
                {
                    if (timestamp != null)
                        throw new Exception("SetColumn_FileSign(): signature.Kind is Signarure but timestamp != null");
                    // Shown as a link only when there is a certificate to open; the click handler
                    // needs one as well.
                    cell.Link = (signatureStatus.Certificate != null);
                    cell.ShowImage = true;
                    cell.Image = Resources.Signature;
                    // Example: with no certificate, an issuer named Test CA with serial 01 shows
                    // as "Test CA" - 01; with a certificate, only the CN from its subject is
                    // shown.
                    cell.Value = signatureStatus.Certificate == null ? String.Format("\"{0}\" - {1}", signature.IssuerSerial.IssuerName, signature.IssuerSerial.SerialNumber) : Helper.GetNameComponent(signatureStatus.Certificate.Subject, "CN");
                    cell.ToolTipText = String.Format(Resources.Text_Sign2, cell.Value);
                }
                else if ((signature.Kind & TypeSignatureKind.TimeStamp) == TypeSignatureKind.TimeStamp)
                {
                    if (timestamp == null)
                        throw new Exception("SetColumn_FileSign(): signature.Kind is TimeStamp but timestamp == null");
                    // Timestamps are always links, because a click opens timestamp info, which
                    // needs no certificate.
                    cell.Link = true;
                    cell.ShowImage = true;
                    // The time is written as day.month.year with a 24-hour clock, followed by the
                    // quoted issuer and serial when there is no certificate, or by the quoted CN
                    // when there is one.
                    cell.Value = signatureStatus.Certificate == null ? String.Format("{0} - \"{1}\" - {2}", timestamp.Time.ToString("dd.MM.yyyy HH:mm:ss"), signature.IssuerSerial.IssuerName, signature.IssuerSerial.SerialNumber) : String.Format("{0} - \"{1}\"", timestamp.Time.ToString("dd.MM.yyyy HH:mm:ss"), Helper.GetNameComponent(signatureStatus.Certificate.Subject, "CN"));
                    // Kind must also carry File, Signature or CAdES, tested in that order, to pick
                    // the icon and tooltip; a timestamp with none of them throws.
                    if ((signature.Kind & (TypeSignatureKind.File | TypeSignatureKind.TimeStamp)) == (TypeSignatureKind.File | TypeSignatureKind.TimeStamp))
                    {
                        cell.Image = Resources.MessageTimeStamp;
                        cell.ToolTipText = String.Format(Resources.Text_MessageTimeStamp, cell.Value);
                    }
                    else if ((signature.Kind & (TypeSignatureKind.Signature | TypeSignatureKind.TimeStamp)) == (TypeSignatureKind.Signature | TypeSignatureKind.TimeStamp))
                    {
                        cell.Image = Resources.SignatureTimeStamp;
                        cell.ToolTipText = String.Format(Resources.Text_SignatureTimeStamp, cell.Value);
                    }
                    else if ((signature.Kind & (TypeSignatureKind.CAdES | TypeSignatureKind.TimeStamp)) == (TypeSignatureKind.CAdES | TypeSignatureKind.TimeStamp))
                    {
                        cell.Image = Resources.CAdESTimeStamp;
                        cell.ToolTipText = String.Format(Resources.Text_CAdESTimeStamp, cell.Value);
                    }
                    else
                        throw new NotSupportedException("SetColumn_FileSign(): Not supported signature.Kind");
                }
                else if ((signature.Kind & TypeSignatureKind.CounterSignature) != 0)
                {
                    if (timestamp != null)
                        throw new Exception("SetColumn_FileSign(): signature.Kind is CounterSignarure but timestamp != null");
                    cell.Link = (signatureStatus.Certificate != null);
                    cell.ShowImage = true;
                    cell.Image = Resources.CounterSignature;
                    cell.Value = signatureStatus.Certificate == null ? String.Format("\"{0}\" - {1}", signature.IssuerSerial.IssuerName, signature.IssuerSerial.SerialNumber) : Helper.GetNameComponent(signatureStatus.Certificate.Subject, "CN");
                    cell.ToolTipText = String.Format(Resources.Text_CounterSignature, cell.Value);
                }
                else
                    throw new NotSupportedException("SetColumn_FileSign(): Not supported signature.Kind");
            }
            else
            {
                // File rows show the full input path both as text and as tooltip.
                cell.Value = task.InputFile;
                cell.ToolTipText = task.InputFile;
            }
        }

        /// <summary>
        /// Walks up from the row itself, so a file row returns its own task and a signature row
        /// returns the nearest task row above it. Throws if no task row exists at or above the row.
        /// </summary>
        private FileData_Verify FindTaskForSignatureRow(DataGridViewRow Row)
        {
            for (int index = Row.Index; index >= 0; index--)
            {
                FileData_Verify task = dataGridView.Rows[index].Tag as FileData_Verify;
                if (task != null)
                    return task;
            }
            throw new Exception("FindTaskForSignatureRow(): can not find task");
        }

        /// <summary>
        /// Copies the stored certificate state into the certificate column without checking
        /// anything. No certificate gives a Choose link, None a Check link, Error red text, and OK
        /// Valid text in normal colours. The info box is then refreshed for this row.
        /// </summary>
        private void SetCertificateStatus(DataGridViewRow Row)
        {
            Signature signature = Row.Tag as Signature;
            FileData_Verify task = FindTaskForSignatureRow(Row);
            CryptoRoutines.SignatureStatus signatureStatus;
            if (!task.SignaturesStatus.TryGetValue(signature, out signatureStatus))
                throw new Exception("SetCertificateStatus(): Can not find SignatureStatus for signature");
            DataGridViewLinkCell_ColorFix cell = Row.Cells["Column_CertificateStatus"] as DataGridViewLinkCell_ColorFix;
            if (signatureStatus.Certificate == null)
            {
                cell.Value = Resources.Text_ChooseCertificate;
                cell.ToolTipText = Resources.Text_ChooseCertificate;
                cell.LinkEnabled = true;
            }
            else
            {
                switch (signatureStatus.CertificateStatus)
                {
                    case CryptoRoutines.Status.None:
                        cell.Value = Resources.Text_Check;
                        cell.ToolTipText = Resources.Text_Check;
                        cell.LinkEnabled = true;
                        break;
                    case CryptoRoutines.Status.Error:
                        cell.Value = Resources.Text_Error;
                        cell.ToolTipText = Resources.Text_Error;
                        cell.LinkEnabled = false;
                        cell.Style.ForeColor = Color.Red;
                        cell.Style.SelectionForeColor = Color.Red;
                        break;
                    case CryptoRoutines.Status.OK:
                        cell.Value = Resources.Text_Valid;
                        cell.ToolTipText = Resources.Text_Valid;
                        cell.LinkEnabled = false;
                        // Colours are reset from the grid default because an earlier Error may
                        // have turned this cell red.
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
        /// Validates the row's certificate, stores the outcome and then displays it. Non-signature
        /// rows are ignored, so callers may pass any row. Without a certificate nothing is
        /// validated and the Choose link is shown.
        /// </summary>
        private void GetCertificateStatus(DataGridViewRow Row)
        {
            Signature signature = Row.Tag as Signature;
            if (signature == null)
                return;
            FileData_Verify task = FindTaskForSignatureRow(Row);
            CryptoRoutines.SignatureStatus signatureStatus;
            if (!task.SignaturesStatus.TryGetValue(signature, out signatureStatus))
                throw new Exception("GetCertificateStatus(): Can not find SignatureStatus for signature");
            if (signatureStatus.Certificate != null)
            {
                string message = "";
                // Starts as OK; each failing check below sets Error and adds a message.
                signatureStatus.CertificateStatus = CryptoRoutines.Status.OK;

                TimeStamp ts = signature as TimeStamp;
                // Timestamps also get a TSA certificate check, where a nonempty message means
                // failure.
                if (ts != null)
                {
                    message = CryptoRoutines.VerifyTimeStampCertificate(ts, signatureStatus.Certificate);
                    if (!String.IsNullOrEmpty(message))
                        signatureStatus.CertificateStatus = CryptoRoutines.Status.Error;
                }

                string statusString;
                // Chain validation against the task's certificates runs for every kind. Its
                // message is joined with CRLF after any timestamp message, so two failures give
                // two lines.
                if (!CryptoRoutines.ValidateCertificate(signatureStatus.Certificate, task.Certificates, out statusString))
                {
                    signatureStatus.CertificateStatus = CryptoRoutines.Status.Error;
                    if (message == "")
                        message = statusString;
                    else
                        message += "\r\n" + statusString;
                }

                // On success the earlier error message stays in the entry, but ShowInfo reads it
                // only when the status is Error.
                if (!String.IsNullOrEmpty(message))
                    signatureStatus.CertificateErrorMessage = message;
            }
            SetCertificateStatus(Row);
        }

        /// <summary>
        /// Renders the signature column the same way SetCertificateStatus does. A missing
        /// certificate shows a dash without a link, since there is nothing to verify with.
        /// </summary>
        private void SetSignStatus(DataGridViewRow Row)
        {
            Signature signature = Row.Tag as Signature;
            FileData_Verify task = FindTaskForSignatureRow(Row);
            CryptoRoutines.SignatureStatus signatureStatus;
            if (!task.SignaturesStatus.TryGetValue(signature, out signatureStatus))
                throw new Exception("SetSignStatus(): Can not find SignatureStatus for signature");
            DataGridViewLinkCell_ColorFix cell = Row.Cells["Column_SignStatus"] as DataGridViewLinkCell_ColorFix;
            if (signatureStatus.Certificate == null)
            {
                cell.Value = Resources.Dash;
                cell.ToolTipText = Resources.Dash;
                cell.LinkEnabled = false;
                cell.Style.ForeColor = dataGridView.RowsDefaultCellStyle.ForeColor;
                cell.Style.SelectionForeColor = dataGridView.RowsDefaultCellStyle.SelectionForeColor;
            }
            else
            {
                switch (signatureStatus.Status)
                {
                    case CryptoRoutines.Status.None:
                        cell.Value = Resources.Text_Check;
                        cell.ToolTipText = Resources.Text_Check;
                        cell.LinkEnabled = true;
                        break;
                    case CryptoRoutines.Status.Error:
                        cell.Value = Resources.Text_Error;
                        cell.ToolTipText = Resources.Text_Error;
                        cell.LinkEnabled = false;
                        cell.Style.ForeColor = Color.Red;
                        cell.Style.SelectionForeColor = Color.Red;
                        break;
                    case CryptoRoutines.Status.OK:
                        cell.Value = Resources.Text_SignOK;
                        cell.ToolTipText = Resources.Text_SignOK;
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
        /// Verifies the row's signature with its certificate and stores Status and ErrorMessage;
        /// without a certificate the stored status is left as is. Always ends by rendering through
        /// SetSignStatus.
        /// </summary>
        private void GetSignStatus(DataGridViewRow Row)
        {
            Signature signature = Row.Tag as Signature;
            FileData_Verify task = FindTaskForSignatureRow(Row);
            CryptoRoutines.SignatureStatus signatureStatus;
            if (!task.SignaturesStatus.TryGetValue(signature, out signatureStatus))
                throw new Exception("GetSignStatus(): Can not find SignatureStatus for signature");
            if (signatureStatus.Certificate != null)
            {
                TimeStamp timestamp = signature as TimeStamp;
                if (timestamp == null)
                {
                    try
                    {
                        // Plain signatures and countersignatures are checked against
                        // task.HCRYPTMSG. Any exception becomes an Error whose text is the
                        // exception message.
                        CMS.VerifySignature(task.HCRYPTMSG, signature, signatureStatus.Certificate);
                        signatureStatus.Status = CryptoRoutines.Status.OK;
                        signatureStatus.ErrorMessage = "";
                    }
                    catch (Exception ex)
                    {
                        signatureStatus.Status = CryptoRoutines.Status.Error;
                        signatureStatus.ErrorMessage = ex.Message;
                    }
                }
                else
                {
                    // Timestamps use a call that returns the failure as an exception object
                    // instead of throwing it.
                    Exception exception = CryptoRoutines.VerifyTimeStamp(timestamp, signatureStatus.Certificate);
                    if (exception == null)
                    {
                        signatureStatus.Status = CryptoRoutines.Status.OK;
                        signatureStatus.ErrorMessage = "";
                    }
                    else
                    {
                        signatureStatus.Status = CryptoRoutines.Status.Error;
                        signatureStatus.ErrorMessage = exception.Message;
                    }
                }
            }
            SetSignStatus(Row);
        }

        /// <summary>
        /// Writes one row's problems into the info box; a null row clears it. File rows show the
        /// task's result message, or a no-signatures note for OK tasks that have none.
        /// </summary>
        private void ShowInfo(DataGridViewRow Row)
        {
            if (Row == null)
            {
                textBox_Info.Text = "";
                return;
            }

            FileData_Verify task = FindTaskForSignatureRow(Row);
            Signature signature = Row.Tag as Signature;
            if (signature == null)
            {
                switch (task.Result.State)
                {
                    case ProceedState.Abort:
                    case ProceedState.Error:
                    case ProceedState.None:
                        {
                            textBox_Info.Text = task.Result.Message;
                        }
                        break;
                    case ProceedState.OK:
                        {
                            if (task.Signatures.Count == 0)
                                textBox_Info.Text = Resources.Text_NoSignsInFile;
                            else
                                textBox_Info.Text = "";
                        }
                        break;
                    default:
                        throw new NotSupportedException(Resources.NotSupportedProceedState);
                }
            }
            else
            {
                CryptoRoutines.SignatureStatus signatureStatus;
                if (!task.SignaturesStatus.TryGetValue(signature, out signatureStatus))
                    throw new Exception("ShowInfo(): Can not find SignatureStatus for signature");
                string signatureProblem;
                string certificateProblem;
                switch (signatureStatus.Status)
                {
                    case CryptoRoutines.Status.None:
                        signatureProblem = "";
                        break;
                    case CryptoRoutines.Status.Error:
                        // Timestamp failures use the timestamp-check wording, and all other
                        // signatures use the signature-verify wording.
                        if ((signature as TimeStamp) == null)
                            signatureProblem = String.Format(Resources.Text_SignatureVerifyError, signatureStatus.ErrorMessage);
                        else
                            signatureProblem = String.Format(Resources.Text_TimeStampCheckError, signatureStatus.ErrorMessage);
                        break;
                    case CryptoRoutines.Status.OK:
                        signatureProblem = "";
                        break;
                    default:
                        throw new NotSupportedException();
                }
                // A missing certificate is reported whatever the certificate status holds.
                if (signatureStatus.Certificate == null)
                    certificateProblem = String.Format(Resources.Text_CertificateNotFound);
                else
                {
                    switch (signatureStatus.CertificateStatus)
                    {
                        case CryptoRoutines.Status.None:
                            certificateProblem = "";
                            break;
                        case CryptoRoutines.Status.Error:
                            certificateProblem = String.Format(Resources.Text_CertificateCheck_Error, signatureStatus.CertificateErrorMessage);
                            break;
                        case CryptoRoutines.Status.OK:
                            certificateProblem = "";
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                }
                // The two parts are joined with no separator, so any spacing between them has to
                // come from the resource strings.
                textBox_Info.Text = String.Format("{0}{1}", signatureProblem, certificateProblem);
            }
        }

        /// <summary>
        /// Handles clicks on signature rows of OK tasks only; header clicks, file rows and tasks in
        /// other states are ignored.
        /// </summary>
        private void dataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
                return;
            // The mouse position is read first, so it can be tested against the text and image
            // parts of the tree cell.
            Point mousePos = Cursor.Position;
            DataGridViewRow row = dataGridView.Rows[e.RowIndex];
            FileData_Verify task = FindTaskForSignatureRow(row);
            if (task.Result.State != ProceedState.OK)
                return;
            Signature signature = row.Tag as Signature;
            if (signature == null)
                return;
            CryptoRoutines.SignatureStatus signatureStatus;
            if (!task.SignaturesStatus.TryGetValue(signature, out signatureStatus))
                throw new Exception("dataGridView_CellContentClick(): Can not find SignatureStatus for signature");
            TimeStamp ts = signature as TimeStamp;
            if (e.ColumnIndex == Column_FileSign.Index)
            {
                DataGridViewTextBoxCell_Tree cell = row.Cells["Column_FileSign"] as DataGridViewTextBoxCell_Tree;
                Control control = sender as Control;
                if (control != null && (ts != null || signatureStatus.Certificate != null) && (cell.GetCellContentPart(mousePos) == DataGridViewTextBoxCell_Tree.CellContentPart.Text || cell.GetCellContentPart(mousePos) == DataGridViewTextBoxCell_Tree.CellContentPart.Image))
                {
                    // Mouse capture is released before the dialog opens.
                    control.Capture = false;
                    // A certificate opens in a details dialog owned by this page; a timestamp
                    // opens the timestamp info view.
                    if (ts == null)
                        SPS.UI.WinForms.CertificateStore.CertificateDetails.DisplayCertificate(signatureStatus.Certificate, Handle);
                    else
                        CryptoRoutines.ShowTimeStampInfo(this, null, ts);
                }
            }
            else if (e.ColumnIndex == Column_CertificateStatus.Index)
            {
                // Nothing happens once the certificate status is OK or Error, which matches the
                // disabled link.
                if (signatureStatus.CertificateStatus == CryptoRoutines.Status.None)
                {
                    if (signatureStatus.Certificate == null)
                    {
                        // Opens the current user's store filtered to the signature's issuer and
                        // serial. Only a confirmed selection of exactly one certificate is
                        // accepted.
                        List<X509IssuerSerial> issuerSerials = new List<X509IssuerSerial>(1);
                        issuerSerials.Add(signature.IssuerSerial);
                        X509Certificate2Collection additionalCertificates = signatureStatus.Certificate == null ? new X509Certificate2Collection() : new X509Certificate2Collection(signatureStatus.Certificate);

                        CertificateStore store = new CertificateStore(CertificateStore.StoreType.CurrentUser, false, true, issuerSerials, additionalCertificates);
                        if (store.ShowDialog() == DialogResult.OK && store.SelectedCertificates.Count == 1)
                        {
                            // A picked certificate resets both the certificate and signature
                            // statuses. The certificate cell is then checked or redrawn, the tree
                            // cell text is refreshed, and the signature is verified with the new
                            // certificate.
                            signatureStatus.Certificate = store.SelectedCertificates[0]; 
                            signatureStatus.CertificateStatus = CryptoRoutines.Status.None;
                            signatureStatus.CertificateErrorMessage = "";
                            if (checkBox_Check.Checked)
                                GetCertificateStatus(row);
                            else
                                SetCertificateStatus(row);
                            SetColumn_FileSign(row);
                            signatureStatus.Status = CryptoRoutines.Status.None;
                            signatureStatus.ErrorMessage = "";
                            GetSignStatus(row);
                        }
                        // Disposed whether or not the dialog was accepted.
                        store.Dispose();
                    }
                    else
                        GetCertificateStatus(row);
                }
            }
            else if (e.ColumnIndex == Column_SignStatus.Index)
            {
                // Verification runs only when a certificate exists and the signature is still
                // unchecked.
                if (signatureStatus.Certificate != null && signatureStatus.Status == CryptoRoutines.Status.None)
                    GetSignStatus(row);
            }
        }

        /// <summary>
        /// With MultiSelect off, the count is 1 while a row is selected and 0 otherwise, which
        /// clears the box.
        /// </summary>
        private void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            if (dataGridView.SelectedRows.Count == 1)
                ShowInfo(dataGridView.SelectedRows[0]);
            else
                ShowInfo(null);
        }

        /// <summary>
        /// Runs the certificate check for the selected row; file rows are skipped inside
        /// GetCertificateStatus.
        /// </summary>
        private void button_Check_Click(object sender, EventArgs e)
        {
            if (dataGridView.SelectedRows.Count == 1)
                GetCertificateStatus(dataGridView.SelectedRows[0]);
        }

        /// <summary>
        /// Checks the certificate of every signature row, whatever its current state. Each check
        /// rewrites the info box for its own row, so the box is then refreshed for the selected
        /// row.
        /// </summary>
        private void button_CheckAll_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in dataGridView.Rows)
                if (row.Tag as Signature != null)
                    GetCertificateStatus(row);
            dataGridView_SelectionChanged(sender, e);
        }

        /// <summary>
        /// Saves the choice to the CheckCertificatesVerify setting on each click, separately from
        /// the FileData_Verify flag that is set when leaving the page.
        /// </summary>
        private void checkBox_Check_Click(object sender, EventArgs e)
        {
            Settings.Load().CheckCertificatesVerify = checkBox_Check.Checked;
        }

        /// <summary>
        /// Releases the component container and then lets the base class dispose the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the grid, info group, checkbox and buttons, and wires the grid's selection and
        /// click events and the button and checkbox click handlers. The layout is a 600 by 400 page
        /// with the grid on top, the info group below it and the controls along the bottom.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle = new DataGridViewCellStyle();
            dataGridView = new DataGridView();
            Column_Detached = new DataGridViewImageColumn_WithHeaderImage();
            Column_FileSign = new DataGridViewTextBoxColumn_Tree();
            Column_CertificateStatus = new DataGridViewLinkColumn_ColorFix();
            Column_SignStatus = new DataGridViewLinkColumn_ColorFix();
            checkBox_Check = new CheckBox();
            groupBox_Info = new GroupBox();
            textBox_Info = new TextBox();
            button_CheckAll = new Button();
            button_Check = new Button();
            ((ISupportInitialize)dataGridView).BeginInit();
            groupBox_Info.SuspendLayout();
            base.SuspendLayout();
            dataGridView.AllowUserToAddRows = false;
            dataGridView.AllowUserToDeleteRows = false;
            dataGridView.AllowUserToOrderColumns = true;
            dataGridView.AllowUserToResizeRows = false;
            dataGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            dataGridView.BackgroundColor = SystemColors.Window;
            dataGridView.BorderStyle = BorderStyle.Fixed3D;
            dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView.Columns.AddRange(new DataGridViewColumn[] { Column_Detached, Column_FileSign, Column_CertificateStatus, Column_SignStatus });
            dataGridView.Location = new System.Drawing.Point(5, 5);
            dataGridView.MultiSelect = false;
            dataGridView.Name = "dataGridView";
            dataGridView.ReadOnly = true;
            dataGridView.RowHeadersVisible = false;
            dataGridViewCellStyle.SelectionBackColor = Color.LightGray;
            dataGridViewCellStyle.SelectionForeColor = SystemColors.ControlText;
            dataGridView.RowsDefaultCellStyle = dataGridViewCellStyle;
            dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridView.ShowCellErrors = false;
            dataGridView.ShowEditingIcon = false;
            dataGridView.ShowRowErrors = false;
            dataGridView.Size = new System.Drawing.Size(590, 260);
            dataGridView.TabIndex = 0;
            dataGridView.SelectionChanged += new EventHandler(dataGridView_SelectionChanged);
            dataGridView.CellContentClick += new DataGridViewCellEventHandler(dataGridView_CellContentClick);
            Column_Detached.DefaultHeaderCellType = typeof(DataGridViewColumnHeaderCell_WithImage);
            Column_Detached.HeaderImage = Resources.sc_PapaerClip;
            Column_Detached.HeaderText = "Column_Detached";
            Column_Detached.Image = Resources.EmptyIcon;
            Column_Detached.MinimumWidth = 25;
            Column_Detached.Name = "Column_Detached";
            Column_Detached.ReadOnly = true;
            Column_Detached.Resizable = DataGridViewTriState.False;
            Column_Detached.ToolTipText = Resources.Verify_Files_Column_Detached_ToolTipText;
            Column_Detached.Width = 25;
            Column_FileSign.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            Column_FileSign.HeaderText = Resources.Text_FilesAndSigns;
            Column_FileSign.Name = "Column_FileSign";
            Column_FileSign.ReadOnly = true;
            Column_FileSign.SortMode = DataGridViewColumnSortMode.NotSortable;
            Column_FileSign.ToolTipText = Resources.Text_FilesAndSigns2;
            Column_CertificateStatus.ActiveLinkColor = Color.Blue;
            Column_CertificateStatus.HeaderText = Resources.Text_Certificate;
            Column_CertificateStatus.Name = "Column_CertificateStatus";
            Column_CertificateStatus.ReadOnly = true;
            Column_CertificateStatus.ToolTipText = Resources.Text_CertificateStatus;
            Column_CertificateStatus.TrackVisitedState = false;
            Column_CertificateStatus.VisitedLinkColor = Color.Blue;
            Column_SignStatus.ActiveLinkColor = Color.Blue;
            Column_SignStatus.HeaderText = Resources.Text_Sign;
            Column_SignStatus.Name = "Column_SignStatus";
            Column_SignStatus.ReadOnly = true;
            Column_SignStatus.ToolTipText = Resources.Text_SignStatus;
            Column_SignStatus.TrackVisitedState = false;
            Column_SignStatus.VisitedLinkColor = Color.Blue;
            checkBox_Check.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            checkBox_Check.Location = new System.Drawing.Point(5, 370);
            checkBox_Check.Name = "checkBox_Check";
            checkBox_Check.Size = new System.Drawing.Size(200, 25);
            checkBox_Check.TabIndex = 2;
            checkBox_Check.Text = Resources.Text_AlwaysCheckCertificates;
            checkBox_Check.UseVisualStyleBackColor = true;
            checkBox_Check.Click += new EventHandler(checkBox_Check_Click);
            groupBox_Info.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBox_Info.Controls.Add(textBox_Info);
            groupBox_Info.Location = new System.Drawing.Point(5, 270);
            groupBox_Info.Name = "groupBox_Info";
            groupBox_Info.Size = new System.Drawing.Size(590, 90);
            groupBox_Info.TabIndex = 1;
            groupBox_Info.TabStop = false;
            groupBox_Info.Text = Resources.Text_Information;
            textBox_Info.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            textBox_Info.Location = new System.Drawing.Point(5, 20);
            textBox_Info.Multiline = true;
            textBox_Info.Name = "textBox_Info";
            textBox_Info.ReadOnly = true;
            textBox_Info.ScrollBars = ScrollBars.Both;
            textBox_Info.Size = new System.Drawing.Size(580, 65);
            textBox_Info.TabIndex = 0;
            button_CheckAll.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            button_CheckAll.Location = new System.Drawing.Point(405, 370);
            button_CheckAll.Name = "button_CheckAll";
            button_CheckAll.Size = new System.Drawing.Size(190, 23);
            button_CheckAll.TabIndex = 4;
            button_CheckAll.Text = Resources.Text_CheckAllCertificates;
            button_CheckAll.UseVisualStyleBackColor = true;
            button_CheckAll.Click += new EventHandler(button_CheckAll_Click);
            button_Check.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            button_Check.Location = new System.Drawing.Point(230, 370);
            button_Check.Name = "button_Check";
            button_Check.Size = new System.Drawing.Size(170, 23);
            button_Check.TabIndex = 3;
            button_Check.Text = Resources.Text_CheckCertificate;
            button_Check.UseVisualStyleBackColor = true;
            button_Check.Click += new EventHandler(button_Check_Click);
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(button_Check);
            base.Controls.Add(button_CheckAll);
            base.Controls.Add(checkBox_Check);
            base.Controls.Add(groupBox_Info);
            base.Controls.Add(dataGridView);
            base.Name = "CoSign_Signs";
            base.Padding = new System.Windows.Forms.Padding(5);
            base.Size = new System.Drawing.Size(600, 400);
            ((ISupportInitialize)dataGridView).EndInit();
            groupBox_Info.ResumeLayout(false);
            groupBox_Info.PerformLayout();
            base.ResumeLayout(false);
        }
    }
}
