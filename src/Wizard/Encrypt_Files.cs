/*
 * Lets the user pick files to encrypt in a grid and turns each grid row into a FileData_Encrypt
 * task on the shared wizard context. The constructor sets the grid's column captions and plugs in
 * the output-name and file-dialog callbacks. LoadTasks fills the grid from the existing tasks.
 * CanGoNextPage and CanGoPreviousPage rebuild Context.Tasks from the grid when the page is left.
 * The Base64 checkbox is kept in a static flag on FileData_Encrypt that every task shares.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using LordeNix.Properties;
using SPS.UI.WinForms;
using SPS.UI.WinForms.Wizard;

namespace LordeNix.Wizard
{
  public class Encrypt_Files : Base_Files<FileData_Encrypt>
  {
    public Encrypt_Files()
    {
      chooseFiles.filesGrid.Column_InputFile.HeaderText = Resources.Base_Files_Column_InputFile_HeaderText;
      chooseFiles.filesGrid.Column_InputFile.ToolTipText = Resources.Base_Files_Column_InputFile_HeaderText;
      chooseFiles.filesGrid.Column_Length.HeaderText = Resources.Base_Files_Column_Length_HeaderText;
      chooseFiles.filesGrid.Column_Length.ToolTipText = Resources.Base_Files_Column_Length_ToolTipText;

      chooseFiles.filesGrid.Column_OutputFile.HeaderText = Resources.Encrypt_File;
      chooseFiles.filesGrid.Column_OutputFile.ToolTipText = Resources.Encrypt_File;

      chooseFiles.filesGrid.OutputFileButtonToolTip = Resources.Encrypt_Files_GetOutputFileButtonToolTip;

      // The grid calls back into these to suggest an output name for each row and to configure its
      // output file dialog.
      chooseFiles.filesGrid.GetOutputFile = GetOutputFile;
      chooseFiles.filesGrid.SetupOutputFileDialog = SetupOutputFileDialog;
    }

    public override bool CanGoNextPage()
    {
      chooseFiles.filesGrid.ClearSelection();
      // A failed overwrite check keeps the user on this page before the task list is touched.
      if (!CheckFileOverwrite()) return false;

      // Tasks are rebuilt from scratch so rows removed from the grid do not survive; if an entry
      // fails its check part-way, the list is left holding only the entries before it.
      Context.Tasks.Clear();
      foreach (FilesGrid.FileEntry fileEntry in chooseFiles.filesGrid.FileEntries)
      {
        if (!CheckFileEntry(fileEntry, true)) return false;
        FileData_Encrypt task = new FileData_Encrypt(fileEntry.ID,
                                                     fileEntry.InputFile,
                                                     fileEntry.InputFileSize,
                                                     fileEntry.OutputFile.Text);
        Context.Tasks.Add(task);
      }

      // Static, so one Base64 choice applies to every task of the run.
      FileData_Encrypt.Base64 = m_CheckBox_Base64.Checked;

      return CheckTasks();
    }

    public override bool CanGoPreviousPage()
    {
      // Unlike CanGoNextPage, this saves the grid into Context.Tasks without blocking: the
      // CheckFileEntry result is ignored, no overwrite check runs, and going back is always
      // allowed.
      Context.Tasks.Clear();
      foreach (FilesGrid.FileEntry fileEntry in chooseFiles.filesGrid.FileEntries)
      {
        CheckFileEntry(fileEntry, false);
        FileData_Encrypt task = new FileData_Encrypt(fileEntry.ID,
                                                     fileEntry.InputFile,
                                                     fileEntry.InputFileSize,
                                                     fileEntry.OutputFile.Text);
        Context.Tasks.Add(task);
      }

      FileData_Encrypt.Base64 = m_CheckBox_Base64.Checked;

      return true;
    }

    protected override void LoadTasks()
    {
      List<FilesGrid.FileEntry> fileEntries = new List<FilesGrid.FileEntry>(Context.Tasks.Count);
      foreach (FileData task in Context.Tasks)
      {
        // Files that Program.AllowAddFile rejects are left out of the grid, and so out of the
        // tasks rebuilt when the page is left.
        if (Program.AllowAddFile(task.InputFile))
        {
          // A task with no output name gets the default suggestion, which comes back flagged if
          // that file already exists; a stored name is shown as it is, unflagged.
          if (string.IsNullOrEmpty(task.OutputFile))
            fileEntries.Add(new FilesGrid.FileEntry(task.ID, task.InputFile, task.InputFileSize,
                                                    GetOutputFile(task.InputFile, false, null)));
          else
            fileEntries.Add(new FilesGrid.FileEntry(task.ID, task.InputFile, task.InputFileSize,
                                                    new FilesGrid.CellText(false, task.OutputFile)));
        }
      }

      chooseFiles.filesGrid.FileEntries = fileEntries;
      m_CheckBox_Base64.Checked = FileData_Encrypt.Base64;
    }

    /// <summary>
    /// Suggests the output name for an input file. With FileNameOnly it appends
    /// Resources.DefaultEncryptExtension and does no existence check. With no row it appends the
    /// same suffix but returns a cell flagged true, holding the Text_FileExists message, when that
    /// file already exists. With a row it keeps the name typed in the Column_OutputFile cell unless
    /// that name is empty or equals FileRoutines.GetFilePath of the input, in which case the no-row
    /// default is used. For input doc.txt the default is doc.txt followed by the extension.
    /// </summary>
    public static FilesGrid.CellText GetOutputFile(string InputFile, bool FileNameOnly, DataGridViewRow Row)
    {
      if (FileNameOnly)
      {
        string fileName = InputFile + Resources.DefaultEncryptExtension;
        return new FilesGrid.CellText(false, fileName);
      }

      if (Row == null)
      {
        string fileName = InputFile + Resources.DefaultEncryptExtension;
        if (File.Exists(fileName))
        {
          return new FilesGrid.CellText(true, string.Format(Resources.Text_FileExists, fileName));
        }
        else
        {
          return new FilesGrid.CellText(false, fileName);
        }
      }
      else
      {
        string outputFile = Row.Cells["Column_OutputFile"].Value as string;
        if (string.IsNullOrEmpty(outputFile) || outputFile == FileRoutines.GetFilePath(InputFile))
        {
          // FileNameOnly is false at this point, so the recursive call always lands in the Row ==
          // null branch.
          return GetOutputFile(InputFile, FileNameOnly, null);
        }
        else
        {
          return new FilesGrid.CellText(false, outputFile);
        }
      }
    }

    private void SetupOutputFileDialog(FileDialog FileDialog, DataGridViewRow Row)
    {
      FileDialog.Title = Resources.Encrypt_Files_SetupOutputFileDialog;
      // Both checks are off so the user can name an output file, or a path, that does not exist
      // yet.
      FileDialog.CheckFileExists = false;
      FileDialog.CheckPathExists = false;
    }
  }
}
