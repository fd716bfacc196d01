/*
 * Runs the encryption step of the wizard: LoadTasks shows each task's input and output file along
 * with the chosen certificates, then DoProceed encrypts the tasks one after another. Each task
 * moves through opening the input, creating the output and calling CMS.Encrypt. Every stage runs
 * only while the task's Result.State is still None, so the first failure skips the remaining
 * stages. Output is written according to the static FileData_Encrypt.Base64 flag, and the output
 * file is deleted after an error or cancel. InvokeProceedFinished reports the overall result once
 * the loop ends.
 */
using System;
using System.IO;
using System.Reflection;
using SPS.UI.WinForms.BaseRoutines;
using SPS.Crypto;
using LordeNix.Properties;

namespace LordeNix.Wizard
{
  public class Encrypt_Proceed : Base_Proceed<FileData_Encrypt>
  {
    protected override void LoadTasks()
    {
      Settings.Trace(string.Format("[{0}] > [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod()));

      filesGrid.Column_InputFile.HeaderText  = Resources.Base_Files_Column_InputFile_HeaderText;
      filesGrid.Column_InputFile.ToolTipText = Resources.Base_Files_Column_InputFile_HeaderText;
      filesGrid.Column_Length.HeaderText     = Resources.Base_Files_Column_Length_HeaderText;
      filesGrid.Column_Length.ToolTipText    = Resources.Base_Files_Column_Length_ToolTipText;

      filesGrid.Column_OutputFile.HeaderText  = Resources.Encrypt_File;
      filesGrid.Column_OutputFile.ToolTipText = Resources.Encrypt_File;

      foreach (FileData_Encrypt task in Context.Tasks)
      {
        filesGrid.AddFile(task.ID, task.InputFile, new FilesGrid.CellText(false, task.OutputFile));
      }

      // Certificates are static on FileData_Encrypt, so one certificate list serves every task.
      certificatesGrid.Certificates = FileData_Encrypt.Certificates;
      Settings.Trace(string.Format("[{0}] < [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod()));
    }

    protected override void DoProceed()
    {
      Settings.Trace(string.Format("[{0}] > [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod()));
      // The overall result stays OK unless the loop is aborted; per-task errors and cancellations
      // are recorded only on each task.
      ProceedResult procRes = new ProceedResult(ProceedState.OK, Resources.AllDone);
      foreach (FileData_Encrypt task in Context.Tasks)
      {
        Settings.Trace(string.Format("[{0}] | [{1}] - [task.InputFile = {2}]", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod(), task.InputFile));

        DateTime startTime = DateTime.Now;

        // Checked before each file, so an abort stops between files and leaves the later tasks
        // unprocessed.
        if (Abort || !InvokeUpdateTaskProgress(task))
        {
          // Aborted
          procRes.State = ProceedState.Abort;
          task.ProceedTime = DateTime.Now - startTime;
          break;
        }

        // Open input file
        FileStream inputFile = null;
        // A task whose state is already set when it arrives skips every stage and only gets its
        // time and trace entry.
        if (task.Result.State == ProceedState.None)
        {
          try
          {
            inputFile = new FileStream(task.InputFile, FileMode.Open, FileAccess.Read);
          }
          catch (Exception e)
          {
            task.Result.State = ProceedState.Error;
            task.Result.Message = string.Format(Resources.Encrypt_Proceed_InputFileError, e.Message);
          }
        }

        // Open output file
        Base64BinaryStream outputFile = null;
        if (task.Result.State == ProceedState.None)
        {
          try
          {
            // FileMode.Create truncates any existing file of that name; the wrapper's ConvertType
            // follows the Base64 checkbox flag.
            outputFile = new Base64BinaryStream(new FileStream(task.OutputFile, FileMode.Create, FileAccess.Write),
                                                FileData_Encrypt.Base64 ? Base64BinaryStream.ConvertType.ToBase64 : Base64BinaryStream.ConvertType.ToBinary);
          }
          catch (Exception e)
          {
            task.Result.State = ProceedState.Error;
            task.Result.Message = string.Format(Resources.Encrypt_Proceed_OutputFileError, task.OutputFile, e.Message);
          }
        }

        // Перекодируем
        if (task.Result.State == ProceedState.None)
        {
          try
          {
            // InvokeUpdateFileProgress serves as the progress callback; a cancel during encryption
            // arrives as OperationCanceledException.
            CMS.Encrypt(FileData_Encrypt.Certificates, inputFile, outputFile, InvokeUpdateFileProgress);
            task.Result.State   = ProceedState.OK;
            task.Result.Message = string.Format(Resources.Proceed_OK_ResultSavedInFile, task.OutputFile);
          }
          catch (OperationCanceledException)
          {
            // Отмена
            task.Result.State   = ProceedState.Abort;
            // A cancel marks only this task as aborted and clears Pass; the loop then goes on to
            // the next task, where the Abort check may stop it.
            task.Result.Message = string.Format(Resources.Proceed_Pass);
            Pass = false;
          }
          catch (Exception e)
          {
            task.Result.State = ProceedState.Error;
            task.Result.Message = string.Format(Resources.Proceed_Error, e.Message);
          }
        }


        // Закрываем входной файл
        if (inputFile != null)
        {
          // Closed whether or not encryption succeeded; it is null when opening failed or was
          // skipped.
          inputFile.Close();
        }

        // Закрываем выходной файл и удаляем его если ошибка или отмена
        if (outputFile != null)
        {
          // The stream is closed first so the file is no longer held open when it is deleted; a
          // failed delete is ignored.
          outputFile.Close();
          if (task.Result.State == ProceedState.Abort || task.Result.State == ProceedState.Error)
          {
            try { File.Delete(task.OutputFile); } catch { }
          }
        }

        task.ProceedTime = DateTime.Now - startTime;
        // Durations under one whole second are logged as one second, e.g. 0.4 s truncates to 0 and
        // is replaced by a one-second span.
        Settings.Trace(string.Format("[{0}] | [{1}] - [task.InputFile = {2}], [task.ProceedTime = {3}], [task.Result.State = {4}], [task.Result.Message = {5}]",
          MethodBase.GetCurrentMethod().DeclaringType.ToString(),
          MethodBase.GetCurrentMethod(),
          task.InputFile,
          TimeSpanRoutines.ToString((int)task.ProceedTime.TotalSeconds == 0 ? new TimeSpan(0, 0, 1) : task.ProceedTime, "HH:mm:ss"),
          SPS.UI.WinForms.BaseRoutines.EnumRoutines.GetVariantName(task.Result.State),
          task.Result.Message));
      }

      // Означает, что задачи выполнены
      InvokeProceedFinished(procRes);
      Settings.Trace(string.Format("[{0}] < [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod()));
    }
  }
}
