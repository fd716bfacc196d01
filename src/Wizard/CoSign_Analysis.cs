/*
 * Analysis step of the co-sign wizard. LoadTasks adapts the shared files grid: it adds a detached
 * column, relabels the columns, hides the certificates group, and then lists every task. DoProceed
 * goes through the tasks in order. For each one it opens the input file and, for a detached
 * signature, the source file, then lets CryptoRoutines.OpenSignedMessage fill the task's message
 * handle, issuer serials, certificates, signatures and signature statuses. Each task's
 * Result.State gates its own steps: a step runs only while the state is still None.
 * filesGrid_FileAddedEvent fills the detached cell of each row that the grid adds.
 */
using System;
using System.Collections.Generic;
using static DataGridViewsRoutines;
using static SPS.Crypto.CMS;
using System.Drawing;

namespace LordeNix.Wizard
{
  public class CoSign_Analysis : Base_Proceed<FileData_CoSign>
  {

    #region Overrides

    /// <summary>
    /// There is a single column instance per page. LoadTasks inserts it, and the event handler
    /// finds its cells through the Name set there.
    /// </summary>
    private DataGridViewImageColumn_WithHeaderImage Column_Detached = new DataGridViewImageColumn_WithHeaderImage();

    protected override void LoadTasks()
    {
      Settings.Trace(
        String.Format("[{0}] > [{1}] - ",
        System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString(),
        System.Reflection.MethodBase.GetCurrentMethod().ToString()));

      // Layout is suspended on the grid, the table, both group boxes and the page while columns
      // and rows change. It is resumed below with false, so no layout pass is forced at that
      // point.
      filesGrid.SuspendLayout();
      tableLayoutPanel.SuspendLayout();
      groupBox_Files.SuspendLayout();
      groupBox_Certificates.SuspendLayout();
      SuspendLayout();

      Column_Detached.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Control;
      Column_Detached.HeaderImage = global::LordeNix.Properties.Resources.sc_PapaerClip;
      Column_Detached.Image = global::LordeNix.Properties.Resources.EmptyIcon;
      Column_Detached.MinimumWidth = 25;
      Column_Detached.Name = "Column_Detached";
      Column_Detached.ReadOnly = true;
      Column_Detached.Resizable = System.Windows.Forms.DataGridViewTriState.False;
      Column_Detached.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
      Column_Detached.ToolTipText = global::LordeNix.Properties.Resources.Verify_Files_Column_Detached_ToolTipText;
      Column_Detached.Width = 25;
      // The column goes in at index 0 before any AddFile call, so the FileAddedEvent handler can
      // find the "Column_Detached" cell on every new row.
      filesGrid.Columns.Insert(0, Column_Detached);

      filesGrid.Column_InputFile.HeaderText = global::LordeNix.Properties.Resources.Sign_File;
      filesGrid.Column_InputFile.ToolTipText = global::LordeNix.Properties.Resources.Sign_File;

      filesGrid.Column_Length.HeaderText = global::LordeNix.Properties.Resources.Base_Files_Column_Length_HeaderText;
      filesGrid.Column_Length.ToolTipText = global::LordeNix.Properties.Resources.Verify_Files_Column_Length_ToolTipText_Attached;

      filesGrid.Column_OutputFile.HeaderText = global::LordeNix.Properties.Resources.Text_ResultFile;
      filesGrid.Column_OutputFile.ToolTipText = global::LordeNix.Properties.Resources.Text_ResultFile;

      // The handler is subscribed before the AddFile loop below, so it runs for each task row as
      // that row is added.
      filesGrid.FileAddedEvent += new FilesGrid.FileAddedDelegate(filesGrid_FileAddedEvent);
      filesGrid.SortCompare += new System.Windows.Forms.DataGridViewSortCompareEventHandler(DataGridViewsRoutines.Column_Detached_SortCompare);

      // The certificates group is hidden, and the second table row is set to an absolute height of
      // 0 so that it takes no space.
      groupBox_Certificates.Visible = false;

      tableLayoutPanel.RowStyles[1].SizeType = System.Windows.Forms.SizeType.Absolute;
      tableLayoutPanel.RowStyles[1].Height = 0;

      filesGrid.ResumeLayout(false);
      tableLayoutPanel.ResumeLayout(false);
      groupBox_Files.ResumeLayout(false);
      groupBox_Certificates.ResumeLayout(false);
      ResumeLayout(false);

      // Each row is added with its task ID, which is how filesGrid_FileAddedEvent maps the row
      // back to its task.
      foreach (FileData_CoSign task in Context.Tasks)
        filesGrid.AddFile(
          task.ID,
          task.InputFile,
          task.InputFileSize,
          new FilesGrid.CellText(false, task.OutputFile)
        );

      Settings.Trace(
        String.Format("[{0}] < [{1}] - ",
        System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString(),
        System.Reflection.MethodBase.GetCurrentMethod().ToString()));
    }

    protected override void DoProceed()
    {
      Settings.Trace(
        String.Format("[{0}] > [{1}] - ",
        System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString(),
        System.Reflection.MethodBase.GetCurrentMethod().ToString()));

      // The overall result starts as OK, and only an abort changes it. Errors on single files are
      // recorded on each task's own Result.
      ProceedResult result = new ProceedResult(
        ProceedState.OK,
        Properties.Resources.AllDone);

      foreach (FileData_CoSign task in Context.Tasks)
      {
        // If the Abort flag is set, or the progress update returns false, the run stops. The
        // remaining tasks keep their current state, and the overall result becomes Abort.
        if (Abort || !InvokeUpdateTaskProgress(task))
        {
          result.State = ProceedState.Abort;
          break;
        }

        // Only a task whose state is still None is processed. A task that already has a state on
        // entry skips every step, and input stays null.
        Base64BinaryStream input = null;
        if (task.Result.State == ProceedState.None)
          try
          {
            System.IO.FileStream tmpStream = new System.IO.FileStream(task.InputFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            // The input file is wrapped with the ToBinary conversion of Base64BinaryStream before
            // it is handed to OpenSignedMessage.
            input = new Base64BinaryStream(tmpStream, Base64BinaryStream.ConvertType.ToBinary);
          }
          catch (Exception error)
          {
            task.Result.State = ProceedState.Error;
            task.Result.Message = String.Format(
              Properties.Resources.Sign_Proceed_InputFileError,
              error.Message);
          }


        // For a detached signature the signed content lives in SourceFile. It is opened here and
        // passed as the separate content stream. An attached task passes null instead.
        System.IO.FileStream detachTmpStream = null;
        if (task.Result.State == ProceedState.None &&
            task.Detached)
          try
          {
            detachTmpStream = new System.IO.FileStream(task.SourceFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
          }
          catch (Exception error)
          {
            task.Result.State = ProceedState.Error;
            task.Result.Message = String.Format(
              Properties.Resources.Text_OpenSourceFileError,
              task.SourceFile,
              error.Message);
          }

        if (task.Result.State == ProceedState.None)
          try
          {
            SortedDictionary<SPS.Crypto.CMS.Signature, CryptoRoutines.SignatureStatus> signaturesStatus;

            // The out arguments write straight into the task's fields. Progress for the file is
            // reported through InvokeUpdateFileProgress.
            CryptoRoutines.OpenSignedMessage(
                input,
                task.Detached ? detachTmpStream : null,
                null,
                /* OUT    HCRYPTMSG */out task.HCRYPTMSG,
                /* OUT    List<X509IssuerSerial>            */ out task.IssuerSerials,
                /* OUT    X509Certificate2Collection        */ out task.Certificates,
                /* OUT    List<SPS.Crypto.CMS.Signature>    */ out task.Signatures,
                /* OUT    SortedDictionary<SignatureStatus> */ out signaturesStatus,
                /* IN     Delegate                          */ new ProgressNotifier(InvokeUpdateFileProgress)
            );
            task.SignaturesStatus = signaturesStatus;

            task.Result.State = ProceedState.OK;
            task.Result.Message = String.Format(
              Properties.Resources.Proceed_OK);
          }
          catch (OperationCanceledException)
          {
            task.Result.State = ProceedState.Abort;
            task.Result.Message = String.Format(
              Properties.Resources.Proceed_Pass);
            Pass = false;
          }
          catch (Exception error)
          {
            task.Result.State = ProceedState.Error;
            task.Result.Message = String.Format(
              Properties.Resources.Proceed_Error,
              error.Message);
          }

        // The exceptions in each step are caught above, so the streams are closed here after every
        // task, whether it succeeded or failed.
        if (input != null)
          input.Close();

        if (detachTmpStream != null)
          detachTmpStream.Close();

        Settings.Trace(
          String.Format("[{0}] | [{1}] - [task.InputFile = {2}]",
          System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString(),
          System.Reflection.MethodBase.GetCurrentMethod().ToString(),
          task.InputFile));
      }

      // InvokeProceedFinished runs exactly once with the overall result, including after a break
      // caused by an abort.
      InvokeProceedFinished(result);

      Settings.Trace(
        String.Format("[{0}] < [{1}] - ",
        System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString(),
        System.Reflection.MethodBase.GetCurrentMethod().ToString()));
    }
    
    /// <summary>
    /// A linear search matches the row's ID against Context.Tasks. If task is null afterwards, an
    /// exception is thrown rather than leaving the cell empty.
    /// </summary>
    void filesGrid_FileAddedEvent(object Sender, FilesGrid.FileEntry FileEntry)
    {
      FileData_CoSign task = null;

      for (int taskIndex = 0; taskIndex < Context.Tasks.Count; ++taskIndex)
        if ((task = Context.Tasks[taskIndex]).ID == FileEntry.ID)
          break;


      if (task == null)
        throw new Exception(Properties.Resources.TaskIsNull);

      // The icon mapping is the same as in AddSign_Results: detached shows the empty icon and
      // attached shows the paper clip. The Tag keeps the flag for sorting through
      // Column_Detached_SortCompare.
      FileEntry.Row.Cells["Column_Detached"].Value = task.Detached ? global::LordeNix.Properties.Resources.EmptyIcon : global::LordeNix.Properties.Resources.sc_PapaerClip;
      FileEntry.Row.Cells["Column_Detached"].ToolTipText = task.Detached ? Properties.Resources.Verify_Files_Detached_ToolTipText : Properties.Resources.Verify_Files_Attached_ToolTipText;
      FileEntry.Row.Cells["Column_Detached"].Tag = task.Detached;
    }

    #endregion
  }
}
