/*
 * Проверка.
 * 
 *           +--------0 (Files)----------+
 *           |  Files                    |
 *           +---------------------------+
 *                       |
 *           +--------1 (Results)--------+
 *           |  Results                  |
 *           +---------------------------+
 * 
 * Result: NULL
 */

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Reflection;
using System.Web.Services.Protocols;
using SPS.UI.WinForms.Wizard;
using static SPS.Crypto.CMS;
using System.Diagnostics;
using SPS.UI.WinForms.BaseRoutines;


namespace LordeNix.Wizard
{
    /// <summary>
    /// Runs the verify step over every committed task on a worker. Each task ends as OK, Error or
    /// Abort, and one failing file never stops the others.
    /// </summary>
    public class Verify_Proceed : Base_Proceed<FileData_Verify>
    {
        protected override void LoadTasks()
        {
            Settings.Trace( String.Format( "[{0}] > [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString() ) );

            filesGrid.SuspendLayout();
            tableLayoutPanel.SuspendLayout();
            groupBox_Files.SuspendLayout();
            groupBox_Certificates.SuspendLayout();
            SuspendLayout();

            Column_Detached.DefaultCellStyle.BackColor = SystemColors.Control;
            Column_Detached.HeaderImage = Properties.Resources.sc_PapaerClip;
            Column_Detached.Image = Properties.Resources.EmptyIcon;
            Column_Detached.MinimumWidth = 25;
            Column_Detached.Name = "Column_Detached";
            Column_Detached.ReadOnly = true;
            Column_Detached.Resizable = DataGridViewTriState.False;
            Column_Detached.SortMode = DataGridViewColumnSortMode.Automatic;
            Column_Detached.ToolTipText = Properties.Resources.Verify_Files_Column_Detached_ToolTipText;
            Column_Detached.Width = 25;

            filesGrid.Columns.Insert( 0, Column_Detached );
            filesGrid.Column_InputFile.HeaderText = Properties.Resources.Sign_File;
            filesGrid.Column_InputFile.ToolTipText = Properties.Resources.Sign_File;
            filesGrid.Column_Length.HeaderText = Properties.Resources.Base_Files_Column_Length_HeaderText;
            filesGrid.Column_Length.ToolTipText = Properties.Resources.Verify_Files_Column_Length_ToolTipText_AttachedDetached;
            filesGrid.Column_OutputFile.HeaderText = Properties.Resources.Verify_Files_Column_OutputFile_HeaderText;
            filesGrid.Column_OutputFile.ToolTipText = Properties.Resources.Verify_Files_Column_OutputFile_HeaderText;
            filesGrid.FileAddedEvent += new FilesGrid.FileAddedDelegate( filesGrid_FileAddedEvent );
            filesGrid.SortCompare += new DataGridViewSortCompareEventHandler( DataGridViewsRoutines.Column_Detached_SortCompare );

            tableLayoutPanel.RowStyles[ 1 ].SizeType = SizeType.Absolute;
            tableLayoutPanel.RowStyles[ 1 ].Height = 0F;

            groupBox_Certificates.Visible = false;

            filesGrid.ResumeLayout( false );
            tableLayoutPanel.ResumeLayout( false );
            groupBox_Files.ResumeLayout( false );
            groupBox_Certificates.ResumeLayout( false );
            ResumeLayout( false );

            // The Files page is expected to hand over only committed tasks. A detached task must
            // also name the file that holds the signed content. Either breach throws here instead
            // of failing later in DoProceed.
            foreach ( FileData_Verify task in Context.Tasks )
            {
                if ( !task.Commited )
                    throw new Exception( "Verify_Proceed.LoadTasks: task.Commited = false" );

                if ( task.Detached && String.IsNullOrEmpty( task.OutputFile ) )
                    throw new Exception( "Verify_Proceed.LoadTasks: task.Detached && String.IsNullOrEmpty( task.OutputFile )" );

                // An attached signature with no output path is checked without saving the
                // extracted content. That row shows a "not saved" text in place of a path.
                if ( !task.Detached && String.IsNullOrEmpty( task.OutputFile ) )
                    filesGrid.AddFile( task.ID, task.InputFile, task.InputFileSize, new FilesGrid.CellText( false, Properties.Resources.Verify_Files_Column_AttachedNotSaveButton_Text ) );
                else
                    filesGrid.AddFile( task.ID, task.InputFile, task.InputFileSize, new FilesGrid.CellText( false, task.OutputFile ) );
            }

            Settings.Trace( String.Format( "[{0}] < [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString() ) );
        }
        protected override void DoProceed()
        {
            Settings.Trace( String.Format( "[{0}] > [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString() ) );

            ProceedResult result = new ProceedResult( ProceedState.OK, Properties.Resources.AllDone );

            foreach ( FileData_Verify task in Context.Tasks )
            {
                Settings.Trace( String.Format( "[{0}] | [{1}] - [task.InputFile = {2}]", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString(), task.InputFile ) );

                DateTime time = DateTime.Now;

                // On abort the loop breaks, so every later task keeps ProceedState.None. The
                // results page shows None the same way as Abort.
                if ( Abort || !InvokeUpdateTaskProgress( task ) )
                {
                    result.State = ProceedState.Abort;
                    task.ProceedTime = DateTime.Now - time;
                    break;
                }

                Base64BinaryStream inputStream = null;

                // Each stage runs only while the state is still None. The first failure records
                // its message, and the later stages are skipped for that file.
                if ( task.Result.State == ProceedState.None )
                {
                    try
                    {
                        FileStream fileStream = new FileStream( task.InputFile, FileMode.Open, FileAccess.Read );
                        // The input goes through Base64BinaryStream with ToBinary, so the
                        // signature file may be either Base64 text or raw binary.
                        inputStream = new Base64BinaryStream( fileStream, Base64BinaryStream.ConvertType.ToBinary );
                    }
                    catch ( Exception ex )
                    {
                        task.Result.State = ProceedState.Error;
                        task.Result.Message = String.Format( Properties.Resources.Sign_Proceed_InputFileError, ex.Message );
                    }
                }

                FileStream outputStream = null;

                if ( task.Result.State == ProceedState.None )
                {
                    // For a detached signature, OutputFile is the existing original content and is
                    // opened read-only. For an attached one it is the destination for the
                    // extracted content and is created or overwritten.
                    if ( task.Detached )
                    {
                        try
                        {
                            outputStream = new FileStream( task.OutputFile, FileMode.Open, FileAccess.Read );
                        }
                        catch ( Exception ex )
                        {
                            task.Result.State = ProceedState.Error;
                            task.Result.Message = String.Format( Properties.Resources.Text_OpenSourceFileError, task.OutputFile, ex.Message );
                        }
                    }
                    else
                    {
                        try
                        {
                            // An attached task with an empty OutputFile leaves outputStream null,
                            // and only verification happens.
                            if ( !String.IsNullOrEmpty( task.OutputFile ) )
                                outputStream = new FileStream( task.OutputFile, FileMode.Create, FileAccess.Write );
                        }
                        catch ( Exception ex )
                        {
                            task.Result.State = ProceedState.Error;
                            task.Result.Message = String.Format( Properties.Resources.Decrypt_Proceed_OutputFileError, task.OutputFile, ex.Message );
                        }
                    }
                }

                if ( task.Result.State == ProceedState.None )
                {
                    try
                    {                /// Открываем CMS

                        SPS.Crypto.CMS.ProgressNotifier progressNotifier = new SPS.Crypto.CMS.ProgressNotifier( InvokeUpdateFileProgress );
                        SortedDictionary<SPS.Crypto.CMS.Signature, CryptoRoutines.SignatureStatus> signaturesStatus;
                        // The same stream fills one of two roles. It is the detached content
                        // source when Detached is true, or the extraction target otherwise. The
                        // other argument is always null.
                        CryptoRoutines.OpenSignedMessage( inputStream, task.Detached ? outputStream : null, !task.Detached ? outputStream : null, out task.HCRYPTMSG, out task.IssuerSerials, out task.Certificates, out task.Signatures, out signaturesStatus, progressNotifier );

                        task.SignaturesStatus = signaturesStatus;

                        // OK here means only that the message was opened. The per-signature
                        // outcome lives in SignaturesStatus and is judged on the results page.
                        task.Result.State = ProceedState.OK;
                        task.Result.Message = string.Format( Properties.Resources.Proceed_OK );
                    }
                    catch ( OperationCanceledException )
                    {
                        task.Result.State = ProceedState.Abort;
                        task.Result.Message = string.Format( Properties.Resources.Proceed_Pass );
                        // Cancellation from the progress notifier also clears Pass.
                        Pass = false;
                    }
                    catch ( Exception ex )
                    {
                        task.Result.State = ProceedState.Error;
                        task.Result.Message = string.Format( Properties.Resources.Proceed_Error, ex.Message );
                    }
                }


                // The streams are closed before the partial output is deleted, because an open
                // FileStream would block File.Delete.
                if ( inputStream != null )
                    inputStream.Close();

                if ( outputStream != null )
                {
                    outputStream.Close();

                    // A failed or aborted attached task removes its half-written extracted file. A
                    // detached task never deletes its OutputFile, since that is the user's
                    // original content. A failed delete is ignored.
                    if ( task.Result.State == ProceedState.Abort || task.Result.State == ProceedState.Error )
                        if ( !task.Detached )
                        {
                            try
                            {
                                File.Delete( task.OutputFile );
                            }
                            catch
                            {
                            }
                        }
                }

                task.ProceedTime = DateTime.Now - time;

                // A run shorter than one second is logged as one second, so the trace never shows
                // zero time.
                Settings.Trace( String.Format( "[{0}] | [{1}] - [task.InputFile = {2}], [task.ProceedTime = {3}], [task.Result.State = {4}], [task.Result.Message = {5}]", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString(), task.InputFile, TimeSpanRoutines.ToString( (int) task.ProceedTime.TotalSeconds == 0 ? new TimeSpan( 0, 0, 1 ) : task.ProceedTime, "HH:mm:ss" ), EnumRoutines.GetVariantName( task.Result.State ), task.Result.Message ) );
            }

            InvokeProceedFinished( result );

            Settings.Trace( String.Format( "[{0}] < [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString() ) );
        }


        /// <summary>
        /// Decorates a newly added grid row with the attached or detached icon. The row is matched
        /// to its task by ID.
        /// </summary>
        private void filesGrid_FileAddedEvent( object Sender, FilesGrid.FileEntry FileEntry )
        {
            FileData_Verify task = null;
            // If no ID matches, the loop leaves task set to the last element. The null check only
            // catches an empty task list.
            for ( int c = 0; c < Context.Tasks.Count; c++ )
            {
                task = Context.Tasks[ c ];

                if ( task.ID == FileEntry.ID )
                    break;
            }

            if ( task == null )
                throw new Exception(Properties.Resources.TaskIsNull);

            if ( !task.Commited )
                throw new Exception( "Verify_Proceed.filesGrid_FileAddedEvent: task is not Commited" );

            FileEntry.Row.Cells[ "Column_Detached" ].Value = task.Detached ? Properties.Resources.EmptyIcon : Properties.Resources.sc_PapaerClip;
            FileEntry.Row.Cells[ "Column_Detached" ].ToolTipText = task.Detached ? Properties.Resources.Verify_Files_Detached_ToolTipText : Properties.Resources.Verify_Files_Attached_ToolTipText;
            // The Tag keeps the bool that the Column_Detached sort comparer orders by.
            FileEntry.Row.Cells[ "Column_Detached" ].Tag = task.Detached;
        }

        DataGridViewsRoutines.DataGridViewImageColumn_WithHeaderImage Column_Detached = new DataGridViewsRoutines.DataGridViewImageColumn_WithHeaderImage();
    }
    /// <summary>
    /// The last page of the verify wizard, with one row per task showing its verification result.
    /// </summary>
    internal class Verify_Results : Base_Results<FileData_Verify>
    {
		
        public override void Activate()
        {
            Context.Wizard.PrevButton.Enabled = true;
            Context.Wizard.NextButton.Enabled = false;
            Context.Wizard.FinishButton.Enabled = true;
            Context.Wizard.FinishButton.Text = Properties.Resources.Text_Close;

            LoadTasks();

            dataGridView.Sort( Column_InputFile, ListSortDirection.Ascending );
        }
        public override bool CanGoPreviousPage()
        {
            return true;
        }


        /// <summary>
        /// This runs on every Activate, but it inserts Column_Detached and subscribes the handlers
        /// each time.
        /// </summary>
        protected override void LoadTasks()
        {
            /// Вставляем колонку Column_Detached ( открепленная подпись )

            Column_Detached.DefaultCellStyle.BackColor = SystemColors.Control;
            Column_Detached.HeaderImage = Properties.Resources.sc_PapaerClip;
            Column_Detached.Image = Properties.Resources.EmptyIcon;
            Column_Detached.MinimumWidth = 25;
            Column_Detached.Name = "Column_Detached";
            Column_Detached.ReadOnly = true;
            Column_Detached.Resizable = DataGridViewTriState.False;
            Column_Detached.SortMode = DataGridViewColumnSortMode.Automatic;
            Column_Detached.ToolTipText = Properties.Resources.Verify_Files_Column_Detached_ToolTipText;
            Column_Detached.Width = 25;

            dataGridView.Columns.Insert( 0, Column_Detached );
            dataGridView.CellContentClick += new DataGridViewCellEventHandler( dataGridView_CellContentClick );
            dataGridView.CellPainting += new DataGridViewCellPaintingEventHandler( dataGridView_CellPainting );

            Column_InputFile.HeaderText = Properties.Resources.Sign_File;
            Column_InputFile.ToolTipText = Properties.Resources.Sign_File;
            Column_OutputFile.HeaderText = Properties.Resources.Text_SourceFile;
            Column_OutputFile.ToolTipText = Properties.Resources.Text_SourceFile;

            Column_OpenFolder.Visible = true;
            Column_OpenFolder.ToolTipText = Properties.Resources.Text_OpenSourceFileFolder;

            Column_ProceedTime.Visible = false;
			///выводим результат проверки подписи
            foreach ( FileData_Verify task in Context.Tasks )
            {
                int rowIndex = dataGridView.Rows.Add();
                DataGridViewRow row = dataGridView.Rows[ rowIndex ];

                // row.Tag holds the task ID, which GetTask uses in the click handler to find the
                // task again.
                row.Tag = task.ID;

                if ( task.Detached )
                {
                    row.Cells[ "Column_Detached" ].Value = Properties.Resources.EmptyIcon;
                    row.Cells[ "Column_Detached" ].ToolTipText = Properties.Resources.Verify_Files_Detached_ToolTipText;
                }
                else
                {
                    row.Cells[ "Column_Detached" ].Value = Properties.Resources.sc_PapaerClip;
                    row.Cells[ "Column_Detached" ].ToolTipText = Properties.Resources.Verify_Files_Attached_ToolTipText;
                }
                row.Cells[ "Column_Detached" ].Tag = task.Detached;

                row.Cells[ "Column_InputFile" ].Value = task.InputFile;

                //  Анализируем состояние задачи:
                //  ОК       : сообщаем, что все ок
                //  Error    : сообщаем, что произошла ошибка
                //  Abort    : сообщаем, что задача прервана пользователем
                //  None     : сообщаем, что задача прервана пользователем
				///проверка результата о проверки подписи
                switch ( task.Result.State )
                {
                    case ProceedState.OK:
                        DataGridViewsRoutines.DataGridViewLinkCell_ColorFix cell = row.Cells[ "Column_OutputFile" ] as DataGridViewsRoutines.DataGridViewLinkCell_ColorFix;
                        cell.Value = task.OutputFile;
                        cell.LinkEnabled = true;

						////дальше обработка подписи
                        if ( !String.IsNullOrEmpty( task.OutputFile ) )
                            row.Cells[ "Column_OpenFolder" ].ToolTipText = Properties.Resources.Text_OpenSourceFileFolder;

                        // The overall state is the worst one across the top-level signatures. 0
                        // means all good, 1 means a certificate was not checked, and 2 means an
                        // error. The first 2 ends the scan.
                        int state = 0;
                        foreach ( SPS.Crypto.CMS.Signature signature in task.Signatures )
                        {
                            int curState = GetSignatureState( task, signature );

                            if ( curState == 1 && state == 0 )
                                state = 1;
                            else if ( curState == 2 )
                            {
                                state = 2;
                                break;
                            }
                        }

                        switch ( state )
                        {
                            case 0:
                                row.Cells[ "Column_Result" ].Value = Properties.Resources.Text_Success;
                                break;
                            case 1:
                                row.Cells[ "Column_Result" ].Style.ForeColor = DataGridViewsRoutines.ErrorForeColor;
                                row.Cells[ "Column_Result" ].Style.SelectionForeColor = DataGridViewsRoutines.ErrorSelectionForeColor;
                                row.Cells[ "Column_Result" ].Value = "Сертификат не проверен";
                                break;
                            case 2:
                                row.Cells[ "Column_Result" ].Style.ForeColor = DataGridViewsRoutines.ErrorForeColor;
                                row.Cells[ "Column_Result" ].Style.SelectionForeColor = DataGridViewsRoutines.ErrorSelectionForeColor;
                                row.Cells[ "Column_Result" ].Value = Properties.Resources.Text_Error;
                                break;
                            default:
                                throw new NotSupportedException();
                        }

                        break;
                    case ProceedState.Error:
                        row.Cells[ "Column_Result" ].Style.ForeColor = DataGridViewsRoutines.ErrorForeColor;
                        row.Cells[ "Column_Result" ].Style.SelectionForeColor = DataGridViewsRoutines.ErrorSelectionForeColor;
                        row.Cells[ "Column_Result" ].Value = Properties.Resources.Text_Error;
                        break;
                    // None can only follow an abort in DoProceed, so it is reported as aborted
                    // too.
                    case ProceedState.Abort:
                    case ProceedState.None:
                        row.Cells[ "Column_Result" ].Style.ForeColor = DataGridViewsRoutines.ErrorForeColor;
                        row.Cells[ "Column_Result" ].Style.SelectionForeColor = DataGridViewsRoutines.ErrorSelectionForeColor;
                        row.Cells[ "Column_Result" ].Value = Properties.Resources.Text_Abort;
                        break;
                    default:
                        throw new NotSupportedException( Properties.Resources.NotSupportedProceedState );
                }
            }
        }


        /// <summary>
        /// Gives the boolean form of the check: a signature and its whole inner tree pass only if
        /// every node is OK and has an OK certificate.
        /// </summary>
        private bool GetTaskState( FileData_Verify Task, SPS.Crypto.CMS.Signature Signature )
        {
            if ( Task == null || Signature == null )
                throw new ArgumentNullException( "GetTaskState(): Task == null || Signature == null" );

            CryptoRoutines.SignatureStatus signatureStatus;
            if ( !Task.SignaturesStatus.TryGetValue( Signature, out signatureStatus ) )
                throw new Exception( "Can not find SignatureStatus for signature" );

            if ( signatureStatus.Status != CryptoRoutines.Status.OK || signatureStatus.Certificate == null || signatureStatus.CertificateStatus != CryptoRoutines.Status.OK )
                return false;

            foreach ( SPS.Crypto.CMS.Signature innerSignature in Signature.InnerSignatures )
                if ( !GetTaskState( Task, innerSignature ) )
                    return false;

            return true;
        }
        /// <summary>
        /// Returns 0, 1 or 2 for a signature and its inner (counter)signatures. 0 means the
        /// signature, certificate and all inner ones are OK. 1 means the signature is OK, but the
        /// certificate is absent or was not verified. 2 means a bad signature, a bad certificate,
        /// or any inner 2.
        /// </summary>
        private int GetSignatureState( FileData_Verify Task, SPS.Crypto.CMS.Signature Signature )
        {
            if ( Task == null || Signature == null )
                throw new ArgumentNullException();

            CryptoRoutines.SignatureStatus signatureStatus;
            // Every signature, inner ones included, must have an entry in SignaturesStatus, or
            // this throws.
            if ( !Task.SignaturesStatus.TryGetValue( Signature, out signatureStatus ) )
                throw new Exception( "Can not find SignatureStatus for signature" );

            int state = 2;

            if ( signatureStatus.Status == CryptoRoutines.Status.OK && signatureStatus.Certificate != null && signatureStatus.CertificateStatus == CryptoRoutines.Status.OK )
            {
                state = 0;

                foreach ( SPS.Crypto.CMS.Signature innerSignature in Signature.InnerSignatures )
                {
                    int curState = GetSignatureState( Task, innerSignature );

                    switch ( curState )
                    {
                        case 1:
                            if ( state == 0 )
                                state = 1;
                            break;
                        case 2:
                            state = 2;
                            return state;
                        default:
                            throw new NotSupportedException();
                        case 0:
                            break;
                    }
                }
            }
            else if ( signatureStatus.Status == CryptoRoutines.Status.OK )
            {
                // An absent or unchecked certificate gives 1; a failed certificate check leaves
                // state at 2.
                if ( signatureStatus.Certificate == null || signatureStatus.CertificateStatus == CryptoRoutines.Status.None )
                {
                    state = 1;

                    foreach ( SPS.Crypto.CMS.Signature innerSignature in Signature.InnerSignatures )
                    {
                        int curState = GetSignatureState( Task, innerSignature );

                        switch ( curState )
                        {
                            case 2:
                                state = 2;
                                return state;
                            // In this branch an inner result of 0 or 1 leaves state at 1, and only
                            // 2 raises it.
                            default:
                                throw new NotSupportedException();
                            case 0:
                                break;
                            case 1:
                                break;
                        }
                    }
                }
            }

            return state;
        }

        private void dataGridView_CellContentClick( object sender, DataGridViewCellEventArgs e )
        {
            /// Проверяем существование файла при нажатии на ссылке

            if ( e.RowIndex < 0 )
                return;

            DataGridViewRow row = dataGridView.Rows[ e.RowIndex ];

            // The cast result is not null-checked, so every row must map to a FileData_Verify
            // task.
            FileData_Verify task = GetTask( row ) as FileData_Verify;

            if ( task.Result.State != ProceedState.OK || String.IsNullOrEmpty( task.OutputFile ) )
                return;

            if ( e.ColumnIndex == Column_OutputFile.Index )
            {
                Control senderControl = sender as Control;
                if ( senderControl != null )
                {
                    // Capture is released before the shell launches the file, so the grid does not
                    // keep the mouse. If no program is associated, the Open With dialog is tried
                    // instead, and both failures are swallowed.
                    senderControl.Capture = false;

                    try
                    {
                        ProcessStartInfo psi = new ProcessStartInfo();
                        psi.FileName = task.OutputFile;
                        psi.UseShellExecute = true;
                        Process.Start( psi );
                    }
                    catch
                    {
                        try
                        {
                            FileRoutines.OpenWithDialog( task.OutputFile );
                        }
                        catch
                        {
                        }
                    }
                }
            }

            if ( e.ColumnIndex == Column_OpenFolder.Index )
            {
                ProcessStartInfo psi = null;

                try
                {
                    psi = new ProcessStartInfo( "Explorer" );
                    psi.UseShellExecute = false;
                    // /select opens Explorer at the containing folder with the output file
                    // highlighted. The path is quoted in case it contains spaces.
                    psi.Arguments = "/select,\"" + task.OutputFile + "\"";
                    Process.Start( psi );
                }
                catch
                {
                }
                finally
                {
                    if ( psi != null )
                        psi = null;
                }
            }
        }

        private void dataGridView_CellPainting( object sender, DataGridViewCellPaintingEventArgs e )
        {
            if ( e.RowIndex < 0 )
                return;

            // A row with no output path gets an open-folder cell drawn with only background,
            // selection and border, which hides the button image.
            if ( e.ColumnIndex == Column_OpenFolder.Index )
                if ( String.IsNullOrEmpty( dataGridView.Rows[ e.RowIndex ].Cells[ "Column_OutputFile" ].Value as string ) )
                {
                    e.Paint( e.ClipBounds, DataGridViewPaintParts.Background | ( ( e.State & DataGridViewElementStates.Selected ) == DataGridViewElementStates.Selected ? DataGridViewPaintParts.SelectionBackground : DataGridViewPaintParts.Border ) | DataGridViewPaintParts.Focus | DataGridViewPaintParts.Border );

                    e.Handled = true;
                }
        }

        /// <summary>
        /// Passes null, so no per-row details are shown on this page.
        /// </summary>
        protected override void ShowInfo( DataGridViewRow Row )
        {
            base.ShowInfo( null );
        }

        DataGridViewsRoutines.DataGridViewImageColumn_WithHeaderImage Column_Detached = new DataGridViewsRoutines.DataGridViewImageColumn_WithHeaderImage();
    }
}
