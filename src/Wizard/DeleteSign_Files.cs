/*
 * Provides the wizard page where signed files are listed so their signatures can be removed, and
 * builds one FileData_DeleteSign task per grid row. The constructor adds a detached-marker column,
 * a source-file column and a browse-button column, then hooks the grid's events. When a file is
 * added, filesGrid_FileAddedEvent stores a bool in the marker cell's Tag and a FilesGrid.CellText
 * in the source cell's Tag. The edit, validation, click and paint handlers read those Tags, so
 * that handler must run on a row before any of the others. CanGoNextPage and CanGoPreviousPage
 * turn the rows back into Context.Tasks, and LoadTasks rebuilds the rows from them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Globalization;
using LordeNix.Properties;
using static DataGridViewsRoutines;

namespace LordeNix.Wizard
{
    public class DeleteSign_Files : Base_Files <FileData_DeleteSign>
    {
        /// <summary>
        /// Shows an icon per row; the real detached flag lives in each cell's Tag, not in the
        /// image.
        /// </summary>
        DataGridViewImageColumn_WithHeaderImage Column_Detached = new DataGridViewImageColumn_WithHeaderImage();
        /// <summary>
        /// Editable only on rows whose signature is detached; the cell Tag holds the CellText with
        /// the chosen path or an error prompt.
        /// </summary>
        DataGridViewTextBoxColumn_FileNameEdit Column_SourceFile = new DataGridViewTextBoxColumn_FileNameEdit();
        /// <summary>
        /// Opens a file picker for the source file; it is drawn empty on attached rows by
        /// filesGrid_CellPainting.
        /// </summary>
        DataGridViewButtonColumn Column_SourceFileButton = new DataGridViewButtonColumn();

        public DeleteSign_Files()
            : base()
        {
            DataGridViewCellStyle style = new DataGridViewCellStyle();
            style.Alignment = DataGridViewContentAlignment.MiddleLeft;

            // Layout stays suspended while columns are inserted and configured, and is resumed
            // without forcing an immediate layout at the end.
            chooseFiles.filesGrid.SuspendLayout();

            Column_Detached.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Control;
            Column_Detached.HeaderImage = Resources.sc_PapaerClip;
            Column_Detached.Image = Resources.EmptyIcon;
            Column_Detached.MinimumWidth = 25;
            Column_Detached.Name = "Column_Detached";
            Column_Detached.ReadOnly = true;
            Column_Detached.Resizable = DataGridViewTriState.False;
            Column_Detached.SortMode = DataGridViewColumnSortMode.Automatic;
            Column_Detached.ToolTipText = Resources.Verify_Files_Column_Detached_ToolTipText;
            Column_Detached.Width = 25;

            Column_SourceFile.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            Column_SourceFile.DefaultCellStyle = style;
            Column_SourceFile.FillWeight = 50;
            Column_SourceFile.Name = "Column_SourceFile";
            Column_SourceFile.SortMode = DataGridViewColumnSortMode.Automatic;
            Column_SourceFile.HeaderText =
                Resources.Verify_Files_Column_OutputFile_HeaderText;
            Column_SourceFile.ToolTipText = Resources.Verify_Files_Column_OutputFile_HeaderText;

            Column_SourceFileButton.HeaderText = "";
            Column_SourceFileButton.Name = "Column_SourceFileButton";
            Column_SourceFileButton.ReadOnly = true;
            Column_SourceFileButton.Resizable = DataGridViewTriState.False;
            Column_SourceFileButton.Width = 25;
            Column_SourceFileButton.ToolTipText =
                Resources.Verify_Files_GetOutputFileButtonToolTip;

            // The marker column goes first; the next two indices are counted after this insert has
            // shifted the base grid's columns right by one.
            chooseFiles.filesGrid.Columns.Insert(0, Column_Detached);
            chooseFiles.filesGrid.Columns.Insert(4, Column_SourceFile);
            chooseFiles.filesGrid.Columns.Insert(5, Column_SourceFileButton);

            chooseFiles.filesGrid.Column_InputFile.HeaderText =
                Resources.Sign_File;
            chooseFiles.filesGrid.Column_InputFile.ToolTipText =
                Resources.Sign_File;

            chooseFiles.filesGrid.Column_Length.HeaderText =
                Resources.Base_Files_Column_Length_HeaderText;
            chooseFiles.filesGrid.Column_Length.ToolTipText =
                Resources.Verify_Files_Column_Length_ToolTipText_AttachedDetached;

            chooseFiles.filesGrid.Column_OutputFile.HeaderText =
                Resources.Text_ResultFile;
            chooseFiles.filesGrid.Column_OutputFile.ToolTipText =
                Resources.Text_ResultFile;

            chooseFiles.filesGrid.OutputFileButtonToolTip =
                Resources.Text_ChooseResultFile;
            // Overwrite prompts and the input-equals-output error are off because the default
            // result file is the input file itself, as GetOutputFile returns it.
            chooseFiles.filesGrid.ConfirmOverwriteOutputFile = false;
            chooseFiles.filesGrid.InputFileEqualOutputFileError = false;
            chooseFiles.filesGrid.GetOutputFile =
                new FilesGrid.GetOutputFileDelegate
                    (GetOutputFile);
            chooseFiles.filesGrid.SetupOutputFileDialog =
                new FilesGrid.SetupOutputFileDialogDelegate
                    (SetupOutputFileDialog);

            chooseFiles.SetupInputFileDialog =
                new ChooseFiles.SetupInputFileDialogDelegate(SetupInputFileDialog);
            chooseFiles.filesGrid.FileAddedEvent +=
                new FilesGrid.FileAddedDelegate(filesGrid_FileAddedEvent);

            // Lets the grid sort the marker column with the shared comparer from
            // DataGridViewsRoutines.
            chooseFiles.filesGrid.SortCompare +=
                new DataGridViewSortCompareEventHandler(DataGridViewsRoutines.Column_Detached_SortCompare);

            chooseFiles.filesGrid.CellValidated +=
                new DataGridViewCellEventHandler(filesGrid_CellValidated);
            chooseFiles.filesGrid.CellValidating +=
                new DataGridViewCellValidatingEventHandler(filesGrid_CellValidating);
            chooseFiles.filesGrid.CellBeginEdit +=
                new DataGridViewCellCancelEventHandler(filesGrid_CellBeginEdit);
            chooseFiles.filesGrid.CellContentClick +=
                new DataGridViewCellEventHandler(filesGrid_CellContentClick);
            chooseFiles.filesGrid.OutputFileChangedEvent +=
                new FilesGrid.OutputFileChangedDelegate(filesGrid_SourceFileChangedEvent);
            chooseFiles.filesGrid.CellEndEdit +=
                new DataGridViewCellEventHandler(filesGrid_CellEndEdit);
            // Only files that CryptoRoutines.IsSignedFile accepts are let into the grid.
            chooseFiles.filesGrid.CheckInputFile =
                new FilesGrid.CheckInputFileDelegate(CryptoRoutines.IsSignedFile);
            chooseFiles.filesGrid.CellPainting +=
                new DataGridViewCellPaintingEventHandler(filesGrid_CellPainting);

            chooseFiles.filesGrid.ResumeLayout(false);
        }

        /// <summary>
        /// Validates every row and rebuilds Context.Tasks from the grid; returns false, keeping the
        /// user on this page, at the first problem found.
        /// </summary>
        public override bool CanGoNextPage()
        {
            chooseFiles.filesGrid.ClearSelection();

            // Overwrite checks run before Context.Tasks is cleared, so a refusal here leaves the
            // previous task list intact.
            if (!CheckFileOverwrite())
            {
                return false;
            }
            Context.Tasks.Clear();

            bool Detached;
            string SourceFileName;
            FilesGrid.CellText SourceFile;
            FileData_DeleteSign Task;

            foreach (FilesGrid.FileEntry FileEntry in chooseFiles.filesGrid.FileEntries)
            {
                // On any failure the method returns with Context.Tasks holding only the tasks
                // built for earlier rows.
                if (!CheckFileEntry(FileEntry, true))
                {
                    return false;
                }
                // The Tag was set to a bool in filesGrid_FileAddedEvent; this cast relies on that
                // handler having run for every row.
                Detached = (bool)(FileEntry.Row.Cells[Column_Detached.Name].Tag);
                SourceFileName = "";
                if (Detached)
                {
                    SourceFile =
                        FileEntry.Row.Cells[Column_SourceFile.Name].Tag as FilesGrid.CellText;
                    // A detached signature with no usable source file cannot be processed, so the
                    // page refuses to advance.
                    if (SourceFile.Error)
                    {
                        MessageBox.Show(
                           string.Format(CultureInfo.CurrentCulture,
                               Resources.Text_SourceFileNotSet),
                           Resources.Text_Error, MessageBoxButtons.OK,
                           MessageBoxIcon.Error);
                        return false;
                    }
                    else
                    {
                        SourceFileName = SourceFile.Text;
                    }
                }
                Task = new FileData_DeleteSign
                    (FileEntry.ID, FileEntry.InputFile, FileEntry.InputFileSize,
                       FileEntry.OutputFile.Text, Detached, SourceFileName);
                Context.Tasks.Add(Task);
            }
            // Base64 is static on FileData_DeleteSign, so the checkbox state applies to all tasks
            // at once.
            FileData_DeleteSign.Base64 = m_CheckBox_Base64.Checked;
            return CheckTasks();
        }

        /// <summary>
        /// Saves the grid into Context.Tasks without blocking: entry check results are ignored and
        /// it always returns true.
        /// </summary>
        public override bool CanGoPreviousPage()
        {
            Context.Tasks.Clear();

            bool Detached;
            string SourceFileName;
            FilesGrid.CellText SourceFile;
            FileData_DeleteSign Task;

            foreach (FilesGrid.FileEntry FileEntry in chooseFiles.filesGrid.FileEntries)
            {
                CheckFileEntry(FileEntry, false);
                Detached = (bool)(FileEntry.Row.Cells[Column_Detached.Name].Tag);
                SourceFileName = "";
                if (Detached)
                {
                    SourceFile =
                        FileEntry.Row.Cells[Column_SourceFile.Name].Tag as FilesGrid.CellText;
                    // An unresolved source becomes an empty string, so going back never stops on a
                    // missing source file.
                    if (!SourceFile.Error)
                    {
                        SourceFileName = SourceFile.Text;
                    }
                }
                Task = new FileData_DeleteSign
                    (FileEntry.ID, FileEntry.InputFile, FileEntry.InputFileSize,
                       FileEntry.OutputFile.Text, Detached, SourceFileName);
                Context.Tasks.Add(Task);
            }
            FileData_DeleteSign.Base64 = m_CheckBox_Base64.Checked;
            return true;
        }

        /// <summary>
        /// Rebuilds the grid rows from Context.Tasks, skipping any input file that
        /// Program.AllowAddFile rejects.
        /// </summary>
        protected override void LoadTasks()
        {
            List<FilesGrid.FileEntry> FileList = new List<FilesGrid.FileEntry>(Context.Tasks.Count);
            foreach (FileData Task in Context.Tasks)
            {
                if (Program.AllowAddFile(Task.InputFile))
                {
                    // A task with no result file gets the default from GetOutputFile; with a null
                    // Row that default is the input path itself.
                    if (string.IsNullOrEmpty(Task.OutputFile))
                    {

                        FileList.Add(new FilesGrid.FileEntry(Task.ID, Task.InputFile, Task.InputFileSize, GetOutputFile(Task.InputFile, false, null)));
                    }
                    else
                    {
                        FileList.Add(new FilesGrid.FileEntry(Task.ID, Task.InputFile, Task.InputFileSize, new FilesGrid.CellText(false, Task.OutputFile)));
                    }
                }
            }
            chooseFiles.filesGrid.FileEntries = FileList;
            m_CheckBox_Base64.Checked = FileData_DeleteSign.Base64;
        }

        /// <summary>
        /// Chooses the result file for a row; the returned CellText never carries an error.
        /// </summary>
        public static FilesGrid.CellText GetOutputFile(string InputFile, bool FileNameOnly, DataGridViewRow Row)
        {
            // With FileNameOnly set or no row, any existing cell value is ignored; e.g. input
            // C:\d\a.txt plus the sign extension gives that same path back.
            if (!FileNameOnly && (Row != null))
            {
                string OutputFile = Row.Cells["Column_OutputFile"].Value as string;
                // A cell holding only the input's directory, which is what filesGrid_CellBeginEdit
                // puts in an empty cell, counts as unset and falls back to the input path.
                if (!string.IsNullOrEmpty(OutputFile) && (OutputFile != FileRoutines.GetFilePath(InputFile)))
                {
                    return new FilesGrid.CellText(false, OutputFile);
                }
            }
            return new FilesGrid.CellText(false, InputFile);
        }

        /// <summary>
        /// The existence checks are off so the user can name a result file that does not exist yet.
        /// </summary>
        void SetupOutputFileDialog(FileDialog FileDialog, DataGridViewRow Row)
        {
            FileDialog.Title = Resources.AddSign_Files_SetupOutputFileDialog;
            FileDialog.CheckFileExists = false;
            FileDialog.CheckPathExists = false;
        }

        void SetupInputFileDialog(FileDialog FileDialog)
        {
            FileDialog.Filter = Resources.Verify_Files_FileDialog_Filter;
        }

        /// <summary>
        /// Fills the page's own cells for a newly added row and sets the Tags that every other
        /// handler reads.
        /// </summary>
        void filesGrid_FileAddedEvent(object Sender, FilesGrid.FileEntry FileEntry)
        {
            string InputFileName = FileEntry.InputFile;
            // The row's detached state is decided once here from the file content and is kept in
            // the Tag below.
            bool Detached = CryptoRoutines.IsDetached(FileEntry.InputFile);
            FilesGrid.CellText SourceFile;
            if (Detached)
            {
                FileEntry.Row.Cells[Column_Detached.Name].Value = Resources.EmptyIcon;
                FileEntry.Row.Cells[Column_Detached.Name].ToolTipText =
                    Resources.Verify_Files_Detached_ToolTipText;

                // A task with the same ID, which is present when rows are rebuilt from
                // Context.Tasks, supplies a previously chosen source file; otherwise one is
                // derived from the input name.
                FileData_DeleteSign Task = GetTaskByID(FileEntry.ID);
                if ((Task != null) && !string.IsNullOrEmpty(Task.SourceFile))
                {
                    SourceFile = new FilesGrid.CellText(false, Task.SourceFile);
                }
                else
                {
                    SourceFile = GetSourceFile(InputFileName, false, null);
                }

                // On detached rows the length column shows the source file's size, not the
                // signature file's, so an unresolved source blanks it.
                if (SourceFile.Error)
                {
                    FileEntry.Row.Cells["Column_Length"].Value = "";
                    FileEntry.Row.Cells["Column_Length"].ToolTipText = "";
                }
                else
                {
                    try
                    {
                        FileInfo Info = new FileInfo(SourceFile.Text);
                        // Negative lengths are clamped to 0 before the cast to ulong, keeping the
                        // formatted size in range.
                        long FileLen = Info.Length < 0 ? 0 : Info.Length;
                        FileEntry.Row.Cells["Column_Length"].Value = FileLen;
                        FileEntry.Row.Cells["Column_Length"].ToolTipText =
                            ByteConverter.Convert((ulong)FileLen, ByteConverter.Target.Shlwapi);
                    }
                    catch
                    {
                        FileEntry.Row.Cells["Column_Length"].Value = "";
                        FileEntry.Row.Cells["Column_Length"].ToolTipText = "";
                    }
                }

                FileEntry.Row.Cells[Column_SourceFileButton.Name].Value = Resources.Text_Ellipsis;
                FileEntry.Row.Cells[Column_SourceFileButton.Name].ToolTipText =
                    Resources.Verify_Files_GetOutputFileButtonToolTip;
            }
            else
            {
                FileEntry.Row.Cells[Column_Detached.Name].Value = Resources.sc_PapaerClip;
                FileEntry.Row.Cells[Column_Detached.Name].ToolTipText =
                    Resources.Verify_Files_Attached_ToolTipText;

                // Attached rows get no button text or tip; filesGrid_CellPainting also suppresses
                // the button's drawing on them.
                FileEntry.Row.Cells[Column_SourceFileButton.Name].ToolTipText = "";

                // Attached rows get an empty, error-free source, so CanGoNextPage never rejects
                // them over a source file.
                SourceFile = new FilesGrid.CellText(false, "");
            }

            FileEntry.Row.Cells[Column_Detached.Name].Tag = Detached;

            // Value is what is shown, possibly the error prompt; Tag keeps the Error flag that
            // CanGoNextPage checks.
            FileEntry.Row.Cells[Column_SourceFile.Name].Value = SourceFile.Text;
            FileEntry.Row.Cells[Column_SourceFile.Name].Tag = SourceFile;
            if (SourceFile.Error)
            {
                FileEntry.Row.Cells[Column_SourceFile.Name].Style.ForeColor = DataGridViewsRoutines.ErrorForeColor;
                FileEntry.Row.Cells[Column_SourceFile.Name].Style.SelectionForeColor = DataGridViewsRoutines.ErrorSelectionForeColor;
            }
            else
            {
                FileEntry.Row.Cells[Column_SourceFile.Name].Style.ForeColor =
                    chooseFiles.filesGrid.RowsDefaultCellStyle.ForeColor;
                FileEntry.Row.Cells[Column_SourceFile.Name].Style.SelectionForeColor =
                    chooseFiles.filesGrid.RowsDefaultCellStyle.SelectionForeColor;
            }

            // Making the cell read-only on attached rows also keeps filesGrid_CellBeginEdit from
            // firing for them, since read-only cells do not enter edit mode.
            FileEntry.Row.Cells[Column_SourceFile.Name].ReadOnly = !Detached;
        }

        /// <summary>
        /// After an edit passes validation, re-resolves the source through GetSourceFile with the
        /// row, so the cell's typed text is used and an empty or directory-only entry falls back to
        /// the derived name.
        /// </summary>
        void filesGrid_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            // The ReadOnly test is on the whole column; rows with attached signatures are excluded
            // per row through the Tag below.
            if ((e.ColumnIndex == Column_SourceFile.Index)
                && !Column_SourceFile.ReadOnly)
            {
                DataGridViewRow Row = chooseFiles.filesGrid.Rows[e.RowIndex];
                if (!(bool)(Row.Cells[Column_Detached.Name].Tag))
                {
                    return;
                }
                string InputFileName = chooseFiles.filesGrid.GetRowsInputFile(Row);

                FilesGrid.CellText SourceFile = GetSourceFile(InputFileName, false, Row);
                Row.Cells[Column_SourceFile.Name].Value = SourceFile.Text;
                Row.Cells[Column_SourceFile.Name].Tag = SourceFile;
                if (SourceFile.Error)
                {
                    Row.Cells[Column_SourceFile.Name].Style.ForeColor = DataGridViewsRoutines.ErrorForeColor;
                    Row.Cells[Column_SourceFile.Name].Style.SelectionForeColor = DataGridViewsRoutines.ErrorSelectionForeColor;
                }
                else
                {
                    Row.Cells[Column_SourceFile.Name].Style.ForeColor =
                        chooseFiles.filesGrid.RowsDefaultCellStyle.ForeColor;
                    Row.Cells[Column_SourceFile.Name].Style.SelectionForeColor =
                        chooseFiles.filesGrid.RowsDefaultCellStyle.SelectionForeColor;
                }
            }
        }

        /// <summary>
        /// Rejects a typed source path that is malformed, equal to the input file or not on disk;
        /// setting e.Cancel keeps the cell in edit mode.
        /// </summary>
        void filesGrid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if ((e.ColumnIndex == Column_SourceFile.Index)
                && !Column_SourceFile.ReadOnly)
            {
                DataGridViewRow Row = chooseFiles.filesGrid.Rows[e.RowIndex];
                if (!(bool)(Row.Cells[Column_Detached.Name].Tag))
                {
                    return;
                }
                string InputFileName = chooseFiles.filesGrid.GetRowsInputFile(Row);

                string SourceFileName = e.FormattedValue as string;
                // Empty text and text equal to the input's directory, the prefill from
                // filesGrid_CellBeginEdit, pass unchecked and are resolved later by GetSourceFile.
                if (!string.IsNullOrEmpty(SourceFileName)
                   && (SourceFileName != FileRoutines.GetFilePath(InputFileName)))
                {
                    // IsValidFileName may rewrite SourceFileName through the ref argument, and the
                    // later checks use the rewritten value.
                    if (FileRoutines.IsValidFileName(SourceFileName, ref SourceFileName))
                    {
                        if (SourceFileName == InputFileName)
                        {
                            MessageBox.Show(
                               string.Format(CultureInfo.CurrentCulture,
                                   Resources.FilesGrid_OutputFileEqualsInputFile),
                               Resources.Text_Error, MessageBoxButtons.OK,
                               MessageBoxIcon.Error);
                            e.Cancel = true;
                            return;
                        }
                        else if (!File.Exists(SourceFileName))
                        {
                            MessageBox.Show(
                               string.Format(CultureInfo.CurrentCulture,
                                   Resources.ChooseFiles_FileNotFound, SourceFileName),
                               Resources.Text_Error, MessageBoxButtons.OK,
                               MessageBoxIcon.Error);
                            e.Cancel = true;
                            return;
                        }
                    }
                    else
                    {
                        MessageBox.Show(
                           string.Format(CultureInfo.CurrentCulture,
                               Resources.FilesGrid_InvalidFileNameError),
                           Resources.Text_Error, MessageBoxButtons.OK,
                           MessageBoxIcon.Error);
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// When the source is unset or in error, starts the edit with the input file's directory so
        /// only the file name needs typing.
        /// </summary>
        void filesGrid_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if ((e.ColumnIndex == Column_SourceFile.Index)
                && !Column_SourceFile.ReadOnly)
            {
                DataGridViewRow Row = chooseFiles.filesGrid.Rows[e.RowIndex];
                string InputFileName = chooseFiles.filesGrid.GetRowsInputFile(Row);

                FilesGrid.CellText SourceFile = Row.Cells[Column_SourceFile.Name].Tag as FilesGrid.CellText;
                // Without this, editing would start from the error prompt text shown in the cell.
                if (SourceFile.Error || string.IsNullOrEmpty(SourceFile.Text))
                {
                    Row.Cells[Column_SourceFile.Name].Value = FileRoutines.GetFilePath(InputFileName);
                }
            }
        }

        /// <summary>
        /// Handles the browse button: lets the user pick an existing source file and writes it into
        /// the row.
        /// </summary>
        void filesGrid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // A negative row index is the header row, which has no button.
            if (e.RowIndex < 0)
            {
                return;
            }
            else if ((e.ColumnIndex == Column_SourceFileButton.Index))
            {
                DataGridViewRow Row = chooseFiles.filesGrid.Rows[e.RowIndex];
                string InputFileName = chooseFiles.filesGrid.GetRowsInputFile(Row);

                if (!(bool)(Row.Cells[Column_Detached.Name].Tag))
                {
                    return;
                }
                OpenFileDialog FileDialog = new OpenFileDialog();
                FileDialog.ValidateNames = true;
                FileDialog.Multiselect = false;
                FileDialog.CheckFileExists = true;
                FileDialog.Title = Resources.Verify_Files_Column_OutputFile_HeaderText;

                FilesGrid.CellText SourceFile = Row.Cells[Column_SourceFile.Name].Tag as FilesGrid.CellText;
                // The dialog starts at the current source if there is one, else at the name
                // derived from the input without an existence check, else in the input's
                // directory.
                if (SourceFile.Error || string.IsNullOrEmpty(SourceFile.Text))
                {
                    FilesGrid.CellText NewSourceFile =
                        GetSourceFile(InputFileName, true, Row);
                    if (NewSourceFile.Error)
                    {
                        FileDialog.InitialDirectory =
                            FileRoutines.GetFilePath(InputFileName);
                    }
                    else
                    {
                        FileDialog.FileName = NewSourceFile.Text;
                    }

                }
                else
                {
                    FileDialog.FileName = SourceFile.Text;
                }

                if (FileDialog.ShowDialog() == DialogResult.OK)
                {
                    // A signature file cannot serve as its own source, so that choice is refused
                    // and the row is left unchanged.
                    if (FileDialog.FileName == InputFileName)
                    {
                        MessageBox.Show(
                           string.Format(CultureInfo.CurrentCulture,
                               Resources.FilesGrid_OutputFileEqualsInputFile),
                           Resources.Text_Error, MessageBoxButtons.OK,
                           MessageBoxIcon.Error);
                        FileDialog.Dispose();
                        return;
                    }
                    // The CellText stored in the Tag is updated in place, so the Tag keeps
                    // referring to the same object.
                    SourceFile.Error = false;
                    SourceFile.Text = FileDialog.FileName;
                    Row.Cells[Column_SourceFile.Name].Value = SourceFile.Text;
                    Row.Cells[Column_SourceFile.Name].Style.ForeColor =
                        chooseFiles.filesGrid.RowsDefaultCellStyle.ForeColor;
                    Row.Cells[Column_SourceFile.Name].Style.SelectionForeColor =
                        chooseFiles.filesGrid.RowsDefaultCellStyle.SelectionForeColor;
                    // Hands the row to DoOutputFileChangedEvent, the same step
                    // filesGrid_CellEndEdit takes after a typed edit.
                    chooseFiles.filesGrid.DoOutputFileChangedEvent(new FilesGrid.FileEntry(Row));
                }
                FileDialog.Dispose();
            }
        }

        /// <summary>
        /// Refreshes the length column from the source file of a detached row; attached rows keep
        /// the length set elsewhere.
        /// </summary>
        void filesGrid_SourceFileChangedEvent(
            object Sender, FilesGrid.FileEntry FileEntry)
        {
            if (!(bool)(FileEntry.Row.Cells[Column_Detached.Name].Tag))
            {
                return;
            }

            FilesGrid.CellText SourceFile =
                FileEntry.Row.Cells[Column_SourceFile.Name].Tag as FilesGrid.CellText;
            // With no valid source there is no size to show, so the cell is blanked.
            if (SourceFile.Error)
            {
                FileEntry.Row.Cells["Column_Length"].Value = "";
                FileEntry.Row.Cells["Column_Length"].ToolTipText = "";
                return;
            }
            try
            {
                FileInfo Info = new FileInfo(SourceFile.Text);
                // Same clamp and formatting as in filesGrid_FileAddedEvent, so both paths show
                // sizes alike.
                long FileLen = Info.Length < 0 ? 0 : Info.Length;
                FileEntry.Row.Cells["Column_Length"].Value = FileLen;
                FileEntry.Row.Cells["Column_Length"].ToolTipText =
                    ByteConverter.Convert((ulong)FileLen, ByteConverter.Target.Shlwapi);
            }
            catch
            {
                FileEntry.Row.Cells["Column_Length"].Value = "";
                FileEntry.Row.Cells["Column_Length"].ToolTipText = "";
            }
        }

        /// <summary>
        /// Works out a detached signature's source file by removing the default sign extension from
        /// the input name, e.g. X plus that extension gives X. The comparison is ordinal, so an
        /// extension that differs only in letter case takes the error branch.
        /// </summary>
        FilesGrid.CellText GetSourceFile(string InputFile, bool FileNameOnly, DataGridViewRow Row)
        {
            // This mode, used to seed the browse dialog, does not check that the file exists and
            // returns an empty error text.
            if (FileNameOnly)
            {
                string Ext = Path.GetExtension(InputFile);
                if (Ext == Resources.DefaultSignExtension)
                {
                    // GetExtension matched Ext, so its last occurrence is the trailing extension
                    // and only that part is cut off.
                    string Result = InputFile.Substring(0, InputFile.LastIndexOf(Ext));
                    return new FilesGrid.CellText(false, Result);
                }
                else
                {
                    return new FilesGrid.CellText(true, "");
                }
            }
            else if (Row == null)
            {
                string Ext = Path.GetExtension(InputFile);
                if (Ext == Resources.DefaultSignExtension)
                {
                    string Result = InputFile.Substring(0, InputFile.LastIndexOf(Ext));
                    if (!File.Exists(Result))
                    {
                        return new FilesGrid.CellText(true,
                            string.Format(CultureInfo.CurrentCulture,
                                Resources.Text_ChooseSourceFile));
                    }
                    return new FilesGrid.CellText(false, Result);
                }
                else
                {
                    return new FilesGrid.CellText(true,
                        string.Format(CultureInfo.CurrentCulture,
                            Resources.Text_ChooseSourceFile));
                }
            }
            else
            {
                // With a row, whatever the cell holds wins unless it is empty or only the input's
                // directory, the prefill from filesGrid_CellBeginEdit.
                string Result = Row.Cells[Column_SourceFile.Name].Value as string;
                if (string.IsNullOrEmpty(Result) || (Result == FileRoutines.GetFilePath(InputFile)))
                {
                    string Ext = Path.GetExtension(InputFile);
                    if (Ext == Resources.DefaultSignExtension)
                    {
                        Result = InputFile.Substring(0, InputFile.LastIndexOf(Ext));
                        if (!File.Exists(Result))
                        {
                            return new FilesGrid.CellText(true,
                                string.Format(CultureInfo.CurrentCulture,
                                    Resources.Text_ChooseSourceFile));
                        }
                        return new FilesGrid.CellText(false, Result);
                    }
                    else
                    {
                        return new FilesGrid.CellText(true,
                            string.Format(CultureInfo.CurrentCulture,
                                Resources.Text_ChooseSourceFile));
                    }
                }
                return new FilesGrid.CellText(false, Result);
            }
        }


        /// <summary>
        /// Any finished edit of the source cell is passed on so filesGrid_SourceFileChangedEvent
        /// can refresh the size shown.
        /// </summary>
        void filesGrid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == Column_SourceFile.Index)
            {
                chooseFiles.filesGrid.DoOutputFileChangedEvent(new FilesGrid.FileEntry(chooseFiles.filesGrid.Rows[e.RowIndex]));
            }
        }

        /// <summary>
        /// Hides the browse button on attached rows by painting the cell without its content part.
        /// </summary>
        void filesGrid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }

            if ((e.ColumnIndex == Column_SourceFileButton.Index)
               && !(bool)(chooseFiles.filesGrid.Rows[e.RowIndex].Cells[Column_Detached.Name].Tag))
            {
                // Background, border and focus are drawn, plus the selection background when the
                // cell is selected, so the empty cell still matches its row's look.
                e.Paint(e.ClipBounds, DataGridViewPaintParts.Background |
                    ((e.State & DataGridViewElementStates.Selected) ==
                        DataGridViewElementStates.Selected ?
                        DataGridViewPaintParts.SelectionBackground : DataGridViewPaintParts.Border) |
                        DataGridViewPaintParts.Focus | DataGridViewPaintParts.Border);
                // Marking the event handled stops the grid's default painting, which would
                // otherwise draw the button.
                e.Handled = true;
            }
        }
    }
}
