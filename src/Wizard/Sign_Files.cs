/*
 * Lets the user pick files to sign, choose an output path for each, and set the attached, zip and
 * Base64 options. The constructor points the grid's output-file callbacks at GetOutputFile and
 * SetupOutputFileDialog, and places the checkboxes below a shortened file chooser. LoadTasks fills
 * the grid from Context.Tasks and the static FileData_Sign options. CanGoNextPage and
 * CanGoPreviousPage rebuild Context.Tasks from the grid and write the options back. The static
 * DefaultExtension is changed by the zip checkbox, so default output names follow its state.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace LordeNix.Wizard
{
  public class Sign_Files : Base_Files<FileData_Sign>
  {
    /// <summary>
    /// Static and mutable: the zip handler rewrites it and GetOutputFile reads it, so every user of
    /// the static GetOutputFile sees the current zip choice.
    /// </summary>
    private static string DefaultExtension = Properties.Resources.DefaultSignExtension;
    private CheckBox checkBox_Attached = new CheckBox();
    private CheckBox checkBox_Zip = new CheckBox();

    public Sign_Files()
    {
      chooseFiles.filesGrid.Column_InputFile.HeaderText = Properties.Resources.Base_Files_Column_InputFile_HeaderText;
      chooseFiles.filesGrid.Column_InputFile.ToolTipText = Properties.Resources.Base_Files_Column_InputFile_HeaderText;
      chooseFiles.filesGrid.Column_Length.HeaderText = Properties.Resources.Base_Files_Column_Length_HeaderText;
      chooseFiles.filesGrid.Column_Length.ToolTipText = Properties.Resources.Base_Files_Column_Length_ToolTipText;

      chooseFiles.filesGrid.Column_OutputFile.HeaderText = Properties.Resources.Sign_File;
      chooseFiles.filesGrid.Column_OutputFile.ToolTipText = Properties.Resources.Sign_File;
      chooseFiles.filesGrid.OutputFileButtonToolTip = Properties.Resources.Sign_Files_GetOutputFileButtonToolTip;

      chooseFiles.filesGrid.GetOutputFile = GetOutputFile;
      chooseFiles.filesGrid.SetupOutputFileDialog = SetupOutputFileDialog;

      // Frees 50 pixels for the two checkboxes at Height-45 and Height-25, and the Base64 box is
      // moved up to Height-80.
      chooseFiles.Height -= 50;

      checkBox_Attached.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      // Checked means an attached signature; FileData_Sign.Detached holds the negation of this
      // value.
      checkBox_Attached.Checked = true;
      checkBox_Attached.Location = new Point(5, this.Height - 45);
      checkBox_Attached.Name = "checkBox_Attached";
      checkBox_Attached.Size = new Size(this.Width - 10, 25);
      checkBox_Attached.TabIndex = 1;
      checkBox_Attached.Text = Properties.Resources.Sign_Files_checkBox_Detached_Text;
      checkBox_Attached.UseVisualStyleBackColor = true;
      checkBox_Attached.CheckedChanged += CheckBox_Attached_CheckedChanged;
      checkBox_Zip.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      checkBox_Zip.Checked = false;
      checkBox_Zip.Location = new Point(5, this.Height - 25);
      checkBox_Zip.Name = "checkBox_Zip";
      checkBox_Zip.Size = new Size(this.Width - 10, 25);
      checkBox_Zip.TabIndex = 2;
      checkBox_Zip.Text = Properties.Resources.Encrypt_Files_Zip;
      checkBox_Zip.UseVisualStyleBackColor = true;
      checkBox_Zip.CheckedChanged += CheckBox_Zip_CheckedChanged;
      m_CheckBox_Base64.Location = new Point(m_CheckBox_Base64.Left, this.Height - 80);

      this.Controls.Add(checkBox_Attached);
      this.Controls.Add(checkBox_Zip);
    }

    private void CheckBox_Attached_CheckedChanged(object sender, EventArgs e)
    {
      // Zip is only offered for attached signatures. Unchecking attached also clears zip, which
      // fires the zip handler and restores the plain sign extension.
      this.checkBox_Zip.Enabled = checkBox_Attached.Checked;
      if (!checkBox_Attached.Checked)
        this.checkBox_Zip.Checked = false;
    }

    private void CheckBox_Zip_CheckedChanged(object sender, EventArgs e)
    {
      // The zip extension is appended after the sign extension rather than replacing it.
      DefaultExtension = checkBox_Zip.Checked ? Properties.Resources.DefaultSignExtension + Properties.Resources.DefaultZipExtension : Properties.Resources.DefaultSignExtension;
      List<FilesGrid.FileEntry> fileEntries = new List<FilesGrid.FileEntry>();
      foreach (FilesGrid.FileEntry fileEntry in chooseFiles.filesGrid.FileEntries)
      {
        // Every row is recomputed with Row null, so a path typed by hand is replaced by the
        // default name for the new extension, or by a marker if that file already exists.
        fileEntries.Add(new FilesGrid.FileEntry(fileEntry.ID, fileEntry.InputFile, fileEntry.InputFileSize, GetOutputFile(fileEntry.InputFile, false, null)));
      }
      chooseFiles.filesGrid.FileEntries = fileEntries;
    }

    public override bool CanGoNextPage()
    {
      chooseFiles.filesGrid.ClearSelection();

      // The overwrite check runs before Context.Tasks is cleared, so a refusal leaves the earlier
      // tasks intact.
      if (!CheckFileOverwrite())
        return false;
      Context.Tasks.Clear();
      // On the first entry that fails CheckFileEntry, this returns false. Context.Tasks then holds
      // only the entries before it, and the static options are not written.
      foreach (FilesGrid.FileEntry fileEntry in chooseFiles.filesGrid.FileEntries)
        if (!CheckFileEntry(fileEntry, true))
          return false;
        else
        {
          FileData_Sign task = new FileData_Sign(fileEntry.ID, fileEntry.InputFile, fileEntry.InputFileSize, fileEntry.OutputFile.Text);
          Context.Tasks.Add(task);
        }
      // These options are static, so they are shared by all tasks. LoadTasks reads them back.
      FileData_Sign.Detached = !checkBox_Attached.Checked;
      FileData_Sign.Zip = checkBox_Zip.Checked;
      FileData_Sign.Base64 = m_CheckBox_Base64.Checked;
      return CheckTasks();
    }

    public override bool CanGoPreviousPage()
    {
      // Going back always succeeds. The result of CheckFileEntry is ignored, and every row becomes
      // a task even if it is invalid.
      Context.Tasks.Clear();
      foreach (FilesGrid.FileEntry fileEntry in chooseFiles.filesGrid.FileEntries)
      {
        CheckFileEntry(fileEntry, false);
        FileData_Sign task = new FileData_Sign(fileEntry.ID, fileEntry.InputFile, fileEntry.InputFileSize, fileEntry.OutputFile.Text);
        Context.Tasks.Add(task);
      }
      FileData_Sign.Detached = !checkBox_Attached.Checked;
      FileData_Sign.Zip = checkBox_Zip.Checked;
      FileData_Sign.Base64 = m_CheckBox_Base64.Checked;
      return true;
    }

    protected override void LoadTasks()
    {
      List<FilesGrid.FileEntry> fileEntries = new List<FilesGrid.FileEntry>(Context.Tasks.Count);
      // Tasks rejected by Program.AllowAddFile are dropped. A task with no output path gets the
      // default name, and any other task keeps its stored path.
      foreach (FileData task in Context.Tasks)
        if (Program.AllowAddFile(task.InputFile))
          if (string.IsNullOrEmpty(task.OutputFile))
            fileEntries.Add(new FilesGrid.FileEntry(task.ID, task.InputFile, task.InputFileSize,
              GetOutputFile(task.InputFile, false, null)));
          else
            fileEntries.Add(new FilesGrid.FileEntry(task.ID, task.InputFile, task.InputFileSize,
              new FilesGrid.CellText(false, task.OutputFile)));
      chooseFiles.filesGrid.FileEntries = fileEntries;
      // Setting attached first runs its handler, which may clear zip. The saved zip state is
      // restored afterwards so that it is not lost.
      checkBox_Attached.Checked = !FileData_Sign.Detached;
      checkBox_Zip.Enabled = checkBox_Attached.Checked;
      checkBox_Zip.Checked = FileData_Sign.Zip;
      this.m_CheckBox_Base64.Checked = FileData_Sign.Base64;
    }

    /// <summary>
    /// FileNameOnly returns InputFile + DefaultExtension without checking the disk. With no Row,
    /// the same path is returned, or, if that file exists, a flagged message. With a Row, the cell
    /// value is used unless it is empty or equal to GetFilePath(InputFile); in that case the
    /// default is used.
    /// </summary>
    public static FilesGrid.CellText GetOutputFile(string InputFile, bool FileNameOnly, DataGridViewRow Row)
    {
      if (FileNameOnly)
      {
        string text = InputFile + DefaultExtension;
        return new FilesGrid.CellText(false, text);
      }
      if (Row == null)
      {
        string defaultOutputFile = InputFile + DefaultExtension;
        if (File.Exists(defaultOutputFile))
          return new FilesGrid.CellText(true, string.Format(Properties.Resources.Text_FileExists, defaultOutputFile));
        return new FilesGrid.CellText(false, defaultOutputFile);
      }
      string path = Row.Cells["Column_OutputFile"].Value as string;
      if (string.IsNullOrEmpty(path) || path == FileRoutines.GetFilePath(InputFile))
        return GetOutputFile(InputFile, FileNameOnly, null);
      return new FilesGrid.CellText(false, path);
    }

    private void SetupOutputFileDialog(FileDialog FileDialog, DataGridViewRow Row)
    {
      FileDialog.Title = Properties.Resources.Sign_Files_SetupOutputFileDialog;
      // Both checks are off so the user can name a signature file that does not exist yet.
      FileDialog.CheckFileExists = false;
      FileDialog.CheckPathExists = false;
    }
  }
}
