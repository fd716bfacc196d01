/*
 * Lists signed files in a wizard grid and turns each row into a FileData_CoSign task for
 * co-signing. The constructor adds three columns to the shared grid: a detached-state icon, an
 * editable source-file path and a browse button. It also connects the grid's callbacks and events
 * to this class. When a row is added, filesGrid_FileAddedEvent stores a bool in the
 * Column_Detached cell Tag and a FilesGrid.CellText in the Column_SourceFile cell Tag. Every later
 * handler casts these Tags, so that event must have run for a row first. The page-change methods
 * read the Tags back into Context.Tasks, and LoadTasks rebuilds grid entries from those tasks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace LordeNix.Wizard
{
    public class CoSign_Files : Base_Files<FileData_CoSign>
    {
        /// <summary>
        /// Holds the per-row detached flag. The visible image only marks the state; the real flag
        /// is the bool kept in the cell Tag.
        /// </summary>
        DataGridViewsRoutines.DataGridViewImageColumn_WithHeaderImage Column_Detached = new DataGridViewsRoutines.DataGridViewImageColumn_WithHeaderImage();
        /// <summary>
        /// Holds the data file a detached signature covers. The cell Tag holds a CellText whose
        /// Error flag means the text is a prompt, not a path.
        /// </summary>
        DataGridViewsRoutines.DataGridViewTextBoxColumn_FileNameEdit Column_SourceFile = new DataGridViewsRoutines.DataGridViewTextBoxColumn_FileNameEdit();
        /// <summary>
        /// Opens a file dialog to pick the source file. It only acts on rows whose Detached Tag is
        /// true.
        /// </summary>
        DataGridViewButtonColumn Column_SourceFileButton = new DataGridViewButtonColumn();

        public CoSign_Files()
        {
            DataGridViewCellStyle Column_SourceFile_DefaultCellStyle = new DataGridViewCellStyle();

            Column_SourceFile_DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            // Paired with ResumeLayout(false) at the end of the constructor, so the column inserts
            // and property changes cause no relayout in between.
            chooseFiles.filesGrid.SuspendLayout();

            Column_Detached.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Control;
            Column_Detached.HeaderImage = LordeNix.Properties.Resources.sc_PapaerClip;
            Column_Detached.Image = LordeNix.Properties.Resources.EmptyIcon;
            Column_Detached.MinimumWidth = 25;
            Column_Detached.Name = "Column_Detached";
            Column_Detached.ReadOnly = true;
            Column_Detached.Resizable = DataGridViewTriState.False;
            Column_Detached.SortMode = DataGridViewColumnSortMode.Automatic;
            Column_Detached.ToolTipText = LordeNix.Properties.Resources.Verify_Files_Column_Detached_ToolTipText;
            Column_Detached.Width = 25;

            Column_SourceFile.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            Column_SourceFile.DefaultCellStyle = Column_SourceFile_DefaultCellStyle;
            Column_SourceFile.FillWeight = 50F;
            Column_SourceFile.Name = "Column_SourceFile";
            Column_SourceFile.SortMode = DataGridViewColumnSortMode.Automatic;
            Column_SourceFile.HeaderText = LordeNix.Properties.Resources.Verify_Files_Column_OutputFile_HeaderText;
            Column_SourceFile.ToolTipText = LordeNix.Properties.Resources.Verify_Files_Column_OutputFile_HeaderText;

            Column_SourceFileButton.HeaderText = "";
            Column_SourceFileButton.Name = "Column_SourceFileButton";
            Column_SourceFileButton.ReadOnly = true;
            Column_SourceFileButton.Resizable = DataGridViewTriState.False;
            Column_SourceFileButton.Width = 25;
            Column_SourceFileButton.ToolTipText = LordeNix.Properties.Resources.Verify_Files_GetOutputFileButtonToolTip;

            // Column_Detached is inserted at index 0 first, so indexes 4 and 5 below already count
            // it. Reordering these inserts would place the source columns elsewhere.
            chooseFiles.filesGrid.Columns.Insert(0, Column_Detached);
            chooseFiles.filesGrid.Columns.Insert(4, Column_SourceFile);
            chooseFiles.filesGrid.Columns.Insert(5, Column_SourceFileButton);

            chooseFiles.filesGrid.Column_InputFile.HeaderText = LordeNix.Properties.Resources.Sign_File;
            chooseFiles.filesGrid.Column_InputFile.ToolTipText = LordeNix.Properties.Resources.Sign_File;

            chooseFiles.filesGrid.Column_Length.HeaderText = LordeNix.Properties.Resources.Base_Files_Column_Length_HeaderText;
            chooseFiles.filesGrid.Column_Length.ToolTipText = LordeNix.Properties.Resources.Verify_Files_Column_Length_ToolTipText_AttachedDetached;

            chooseFiles.filesGrid.Column_OutputFile.HeaderText = LordeNix.Properties.Resources.Text_ResultFile;
            chooseFiles.filesGrid.Column_OutputFile.ToolTipText = LordeNix.Properties.Resources.Text_ResultFile;
            chooseFiles.filesGrid.OutputFileButtonToolTip = LordeNix.Properties.Resources.Text_ChooseResultFile;
            // Output files default to the input file itself (see GetOutputFile), so the grid must
            // neither ask before overwriting nor flag equal input and output as an error.
            chooseFiles.filesGrid.ConfirmOverwriteOutputFile = false;
            chooseFiles.filesGrid.InputFileEqualOutputFileError = false;

            // The grid calls back into these methods to compute default output names and to
            // configure its file dialogs.
            chooseFiles.filesGrid.GetOutputFile = GetOutputFile;
            chooseFiles.filesGrid.SetupOutputFileDialog = SetupOutputFileDialog;
            chooseFiles.SetupInputFileDialog = SetupInputFileDialog;
            chooseFiles.filesGrid.FileAddedEvent += filesGrid_FileAddedEvent;
            // Lets the detached column sort even though its cells show images.
            chooseFiles.filesGrid.SortCompare += DataGridViewsRoutines.Column_Detached_SortCompare;
            chooseFiles.filesGrid.CellValidated += filesGrid_CellValidated;
            chooseFiles.filesGrid.CellValidating += filesGrid_CellValidating;
            chooseFiles.filesGrid.CellBeginEdit += filesGrid_CellBeginEdit;
            chooseFiles.filesGrid.CellContentClick += filesGrid_CellContentClick;
            // Any output-file change the grid reports, and the source changes raised below through
            // DoOutputFileChangedEvent, go to the handler that refreshes the length cell from the
            // source file.
            chooseFiles.filesGrid.OutputFileChangedEvent += filesGrid_SourceFileChangedEvent;
            chooseFiles.filesGrid.CellEndEdit += filesGrid_CellEndEdit;
            // The grid uses this check to accept input files, so only files CryptoRoutines reports
            // as signed enter the list.
            chooseFiles.filesGrid.CheckInputFile = CryptoRoutines.IsSignedFile;
            // Hides the browse button on attached rows. Clicks on those rows are ignored
            // separately in filesGrid_CellContentClick.
            chooseFiles.filesGrid.CellPainting += filesGrid_CellPainting;

            chooseFiles.filesGrid.ResumeLayout(false);
        }

        public override bool CanGoNextPage()
        {
            chooseFiles.filesGrid.ClearSelection();

            if (!CheckFileOverwrite())
                return false;

            // Tasks are rebuilt from the grid on every attempt. A false return partway leaves only
            // the rows processed before the failing one in the list.
            Context.Tasks.Clear();
            foreach (FilesGrid.FileEntry FileEntry in chooseFiles.filesGrid.FileEntries)
            {
                if (!CheckFileEntry(FileEntry, true))
                    return false;

                // Unboxing assumes filesGrid_FileAddedEvent already set the Tag for this row.
                bool Detached = (bool)FileEntry.Row.Cells["Column_Detached"].Tag;
                string SourceFile = "";
                if (Detached)
                {
                    FilesGrid.CellText SourceFileCell = FileEntry.Row.Cells["Column_SourceFile"].Tag as FilesGrid.CellText;
                    // An Error CellText holds the "choose source file" prompt rather than a path,
                    // so the page cannot advance until a real file is chosen.
                    if (SourceFileCell.Error)
                    {
                        MessageBox.Show(String.Format(Properties.Resources.Text_SourceFileNotSet), Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    SourceFile = SourceFileCell.Text;
                }
                // SourceFile stays "" for attached rows, because their signature already contains
                // the data.
                FileData_CoSign Task = new FileData_CoSign(FileEntry.ID, FileEntry.InputFile, FileEntry.InputFileSize, FileEntry.OutputFile.Text, Detached, SourceFile);
                Context.Tasks.Add(Task);
            }
            // Base64 is static, so one checkbox setting applies to every task at once.
            FileData_CoSign.Base64 = m_CheckBox_Base64.Checked;

            return CheckTasks();
        }

        /// <summary>
        /// Saves the grid state without blocking. CheckFileEntry's result is ignored, an Error
        /// source file is stored as "", and the method always returns true. LoadTasks can then
        /// restore the rows when the user comes back.
        /// </summary>
        public override bool CanGoPreviousPage()
        {
            Context.Tasks.Clear();
            foreach (FilesGrid.FileEntry FileEntry in chooseFiles.filesGrid.FileEntries)
            {
                CheckFileEntry(FileEntry, false);
                bool Detached = (bool)FileEntry.Row.Cells["Column_Detached"].Tag;
                string SourceFile = "";
                if (Detached)
                {
                    FilesGrid.CellText SourceFileCell = FileEntry.Row.Cells["Column_SourceFile"].Tag as FilesGrid.CellText;
                    if (!SourceFileCell.Error)
                        SourceFile = SourceFileCell.Text;
                }
                FileData_CoSign Task = new FileData_CoSign(FileEntry.ID, FileEntry.InputFile, FileEntry.InputFileSize, FileEntry.OutputFile.Text, Detached, SourceFile);
                Context.Tasks.Add(Task);
            }
            FileData_CoSign.Base64 = m_CheckBox_Base64.Checked;

            return true;
        }

        protected override void LoadTasks()
        {
            // Rows are rebuilt from saved tasks. Tasks whose input file Program.AllowAddFile
            // rejects are dropped from the grid.
            List<FilesGrid.FileEntry> FileEntries = new List<FilesGrid.FileEntry>(Context.Tasks.Count);
            foreach (FileData Task in Context.Tasks)
            {
                if (Program.AllowAddFile(Task.InputFile))
                {
                    // An empty saved output gets the default from GetOutputFile with no row, which
                    // is the input path itself.
                    if (String.IsNullOrEmpty(Task.OutputFile))
                        FileEntries.Add(new FilesGrid.FileEntry(Task.ID, Task.InputFile, Task.InputFileSize, GetOutputFile(Task.InputFile, false, null)));
                    else
                        FileEntries.Add(new FilesGrid.FileEntry(Task.ID, Task.InputFile, Task.InputFileSize, new FilesGrid.CellText(false, Task.OutputFile)));
                }
            }
            chooseFiles.filesGrid.FileEntries = FileEntries;
            // Restores the shared Base64 flag that the page-change methods stored.
            m_CheckBox_Base64.Checked = FileData_CoSign.Base64;
        }

        /// <summary>
        /// Returns the row's current output value unless it is empty or equals
        /// GetFilePath(InputFile), the text CellBeginEdit puts in empty cells. In every other case
        /// it returns the input file, and the result never has Error set. Example: input
        /// "C:\d\a.sig" with a row value of "C:\out\b.sig" gives "C:\out\b.sig"; with no row it
        /// gives "C:\d\a.sig".
        /// </summary>
        public static FilesGrid.CellText GetOutputFile(string InputFile, bool FileNameOnly, DataGridViewRow Row)
        {
            if (!FileNameOnly && Row != null)
            {
                string FileName = Row.Cells["Column_OutputFile"].Value as string;
                if (!String.IsNullOrEmpty(FileName))
                {
                    if (FileName != FileRoutines.GetFilePath(InputFile))
                        return new FilesGrid.CellText(false, FileName);
                }
            }
            return new FilesGrid.CellText(false, InputFile);
        }

        /// <summary>
        /// Existence checks are off so the user may name a new output file. The Row argument is
        /// unused here.
        /// </summary>
        void SetupOutputFileDialog(FileDialog FileDialog, DataGridViewRow Row)
        {
            FileDialog.Title = Properties.Resources.AddSign_Files_SetupOutputFileDialog;
            FileDialog.CheckFileExists = false;
            FileDialog.CheckPathExists = false;
        }

        void SetupInputFileDialog(FileDialog FileDialog)
        {
            FileDialog.Filter = Properties.Resources.Verify_Files_FileDialog_Filter;
        }

        void filesGrid_FileAddedEvent(object Sender, FilesGrid.FileEntry FileEntry)
        {
            string InputFile = FileEntry.InputFile;
            // The detached state is decided once, when the row is added, and is never recomputed
            // by the edit handlers.
            bool Detached = CryptoRoutines.IsDetached(FileEntry.InputFile);
            FilesGrid.CellText SourceFile;

            if (Detached)
            {
                // The icons are swapped relative to the header: detached rows show the empty icon,
                // attached rows show the paper clip.
                FileEntry.Row.Cells["Column_Detached"].Value = Properties.Resources.EmptyIcon;
                FileEntry.Row.Cells["Column_Detached"].ToolTipText = Properties.Resources.Verify_Files_Detached_ToolTipText;
                // When a saved task for this row has a source file, as after a return from a later
                // page, it is used instead of deriving a new one.
                FileData_CoSign Task = GetTaskByID(FileEntry.ID);
                if (Task != null && !String.IsNullOrEmpty(Task.SourceFile))
                    SourceFile = new FilesGrid.CellText(false, Task.SourceFile);
                else
                    SourceFile = GetSourceFile(InputFile, false, null);
                // For detached rows the length column shows the source file's size rather than the
                // signature's. An unresolved source leaves it blank.
                if (SourceFile.Error)
                {
                    FileEntry.Row.Cells["Column_Length"].Value = "";
                    FileEntry.Row.Cells["Column_Length"].ToolTipText = "";
                }
                else
                    try
                    {
                        FileInfo Info = new FileInfo(SourceFile.Text);
                        // The size is clamped at zero before the cast to ulong, so a negative
                        // value cannot wrap to a huge number in the tooltip.
                        long Length = Info.Length < 0L ? 0L : Info.Length;
                        FileEntry.Row.Cells["Column_Length"].Value = Length;
                        FileEntry.Row.Cells["Column_Length"].ToolTipText = ByteConverter.Convert((ulong)Length, ByteConverter.Target.Shlwapi);
                    }
                    catch
                    {
                        FileEntry.Row.Cells["Column_Length"].Value = "";
                        FileEntry.Row.Cells["Column_Length"].ToolTipText = "";
                    }
                FileEntry.Row.Cells["Column_SourceFileButton"].Value = Properties.Resources.Text_Ellipsis;
                FileEntry.Row.Cells["Column_SourceFileButton"].ToolTipText = Properties.Resources.Verify_Files_GetOutputFileButtonToolTip;
            }
            else
            {
                FileEntry.Row.Cells["Column_Detached"].Value = Properties.Resources.sc_PapaerClip;
                FileEntry.Row.Cells["Column_Detached"].ToolTipText = Properties.Resources.Verify_Files_Attached_ToolTipText;
                FileEntry.Row.Cells["Column_SourceFileButton"].ToolTipText = "";
                // Attached rows get an empty, non-error CellText, so the cell Tag is never null
                // for later casts.
                SourceFile = new FilesGrid.CellText(false, "");
            }

            // Every row gets both Tags here. All the other handlers and the page-change methods
            // rely on them.
            FileEntry.Row.Cells["Column_Detached"].Tag = Detached;
            FileEntry.Row.Cells["Column_SourceFile"].Value = SourceFile.Text;
            FileEntry.Row.Cells["Column_SourceFile"].Tag = SourceFile;
            if (SourceFile.Error)
            {
                FileEntry.Row.Cells["Column_SourceFile"].Style.ForeColor = DataGridViewsRoutines.ErrorForeColor;
                FileEntry.Row.Cells["Column_SourceFile"].Style.SelectionForeColor = DataGridViewsRoutines.ErrorSelectionForeColor;
            }
            else
            {
                FileEntry.Row.Cells["Column_SourceFile"].Style.ForeColor = chooseFiles.filesGrid.RowsDefaultCellStyle.ForeColor;
                FileEntry.Row.Cells["Column_SourceFile"].Style.SelectionForeColor = chooseFiles.filesGrid.RowsDefaultCellStyle.SelectionForeColor;
            }
            // Only detached rows accept typing in the source cell. This is per cell, since the
            // column itself stays editable.
            FileEntry.Row.Cells["Column_SourceFile"].ReadOnly = !Detached;
        }

        private void filesGrid_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            // Runs after filesGrid_CellValidating accepted the edit and turns the committed text
            // into a CellText. It re-derives the default name when the cell was left empty or
            // holds only GetFilePath(InputFile).
            if (e.ColumnIndex == Column_SourceFile.Index && !Column_SourceFile.ReadOnly)
            {
                DataGridViewRow Row = chooseFiles.filesGrid.Rows[e.RowIndex];
                if (!(bool)Row.Cells["Column_Detached"].Tag)
                    return;
                string InputFile = chooseFiles.filesGrid.GetRowsInputFile(Row);
                FilesGrid.CellText SourceFile = GetSourceFile(InputFile, false, Row);
                Row.Cells["Column_SourceFile"].Value = SourceFile.Text;
                // The Tag is replaced with a new CellText, so the Error flag and the error
                // colouring below always match the cell text.
                Row.Cells["Column_SourceFile"].Tag = SourceFile;
                if (SourceFile.Error)
                {
                    Row.Cells["Column_SourceFile"].Style.ForeColor = DataGridViewsRoutines.ErrorForeColor;
                    Row.Cells["Column_SourceFile"].Style.SelectionForeColor = DataGridViewsRoutines.ErrorSelectionForeColor;
                }
                else
                {
                    Row.Cells["Column_SourceFile"].Style.ForeColor = chooseFiles.filesGrid.RowsDefaultCellStyle.ForeColor;
                    Row.Cells["Column_SourceFile"].Style.SelectionForeColor = chooseFiles.filesGrid.RowsDefaultCellStyle.SelectionForeColor;
                }
            }
        }

        private void filesGrid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (e.ColumnIndex == Column_SourceFile.Index && !Column_SourceFile.ReadOnly)
            {
                DataGridViewRow Row = chooseFiles.filesGrid.Rows[e.RowIndex];
                if (!(bool)Row.Cells["Column_Detached"].Tag)
                    return;
                string InputFile = chooseFiles.filesGrid.GetRowsInputFile(Row);
                // FormattedValue is the text the user typed. An empty value, or one equal to
                // GetFilePath(InputFile), passes without checks and is resolved in
                // filesGrid_CellValidated.
                string FileName = e.FormattedValue as string;
                if (!String.IsNullOrEmpty(FileName) && FileName != FileRoutines.GetFilePath(InputFile))
                    if (FileRoutines.IsValidFileName(FileName, ref FileName))
                    {
                        if (FileName == InputFile)
                        {
                            MessageBox.Show(String.Format(Properties.Resources.FilesGrid_OutputFileEqualsInputFile), Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            // Cancelling keeps the editor open with the rejected text, so the user
                            // must correct it or cancel the edit.
                            e.Cancel = true;
                            return;
                        }
                        if (!File.Exists(FileName))
                        {
                            MessageBox.Show(String.Format(Properties.Resources.ChooseFiles_FileNotFound, FileName), Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            e.Cancel = true;
                            return;
                        }
                    }
                    else
                    {
                        MessageBox.Show(String.Format(Properties.Resources.FilesGrid_InvalidFileNameError), Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        e.Cancel = true;
                    }
            }
        }

        private void filesGrid_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (e.ColumnIndex == Column_SourceFile.Index && !Column_SourceFile.ReadOnly)
            {
                DataGridViewRow Row = chooseFiles.filesGrid.Rows[e.RowIndex];
                string InputFile = chooseFiles.filesGrid.GetRowsInputFile(Row);
                FilesGrid.CellText SourceFile = Row.Cells["Column_SourceFile"].Tag as FilesGrid.CellText;
                // Replaces a prompt or empty value with GetFilePath(InputFile) when editing
                // starts, so the user edits a path instead of the prompt message.
                if (SourceFile.Error || String.IsNullOrEmpty(SourceFile.Text))
                    Row.Cells["Column_SourceFile"].Value = FileRoutines.GetFilePath(InputFile);
            }
        }

        private void filesGrid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // A row index of -1 is the header row, which has no file behind it.
            if (e.RowIndex < 0)
                return;
            if (e.ColumnIndex == Column_SourceFileButton.Index)
            {
                DataGridViewRow Row = chooseFiles.filesGrid.Rows[e.RowIndex];
                if (!(bool)Row.Cells["Column_Detached"].Tag)
                    return;

                OpenFileDialog FileDialog = new OpenFileDialog();
                FileDialog.ValidateNames = true;
                FileDialog.Multiselect = false;
                FileDialog.CheckFileExists = true;
                FileDialog.Title = Properties.Resources.Verify_Files_Column_OutputFile_HeaderText;

                string InputFile = chooseFiles.filesGrid.GetRowsInputFile(Row);
                FilesGrid.CellText SourceFile = Row.Cells["Column_SourceFile"].Tag as FilesGrid.CellText;
                // The dialog's starting point, in order of preference: the current valid source,
                // then the input name with the sign extension removed (no existence check in this
                // mode), then the input file's folder when no extension matches.
                if (SourceFile.Error || String.IsNullOrEmpty(SourceFile.Text))
                {
                    FilesGrid.CellText FileName = GetSourceFile(InputFile, true, Row);
                    if (FileName.Error)
                        FileDialog.InitialDirectory = FileRoutines.GetFilePath(InputFile);
                    else
                        FileDialog.FileName = FileName.Text;
                }
                else
                    FileDialog.FileName = SourceFile.Text;

                if (FileDialog.ShowDialog() == DialogResult.OK)
                {
                    if (FileDialog.FileName == InputFile)
                    {
                        MessageBox.Show(String.Format(Properties.Resources.FilesGrid_OutputFileEqualsInputFile), Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        FileDialog.Dispose();
                        return;
                    }

                    // The CellText in the Tag is changed in place, so the Tag needs no
                    // reassignment and any Error from a prompt is cleared.
                    SourceFile.Error = false;
                    SourceFile.Text = FileDialog.FileName;
                    Row.Cells["Column_SourceFile"].Value = SourceFile.Text;
                    Row.Cells["Column_SourceFile"].Style.ForeColor = chooseFiles.filesGrid.RowsDefaultCellStyle.ForeColor;
                    Row.Cells["Column_SourceFile"].Style.SelectionForeColor = chooseFiles.filesGrid.RowsDefaultCellStyle.SelectionForeColor;

                    // Raising the grid's output-changed event is what updates the length column to
                    // the newly chosen file.
                    chooseFiles.filesGrid.DoOutputFileChangedEvent(new FilesGrid.FileEntry(Row));
                }
                FileDialog.Dispose();
            }
        }

        private void filesGrid_SourceFileChangedEvent(object Sender, FilesGrid.FileEntry FileEntry)
        {
            // Attached rows keep the length the grid gave them. Only detached rows show their
            // source file's size.
            if (!(bool)FileEntry.Row.Cells["Column_Detached"].Tag)
                return;
            FilesGrid.CellText SourceFile = FileEntry.Row.Cells["Column_SourceFile"].Tag as FilesGrid.CellText;
            if (SourceFile.Error)
            {
                FileEntry.Row.Cells["Column_Length"].Value = "";
                FileEntry.Row.Cells["Column_Length"].ToolTipText = "";
            }
            else
                try
                {
                    FileInfo Info = new FileInfo(SourceFile.Text);
                    long Length = Info.Length < 0L ? 0L : Info.Length;
                    FileEntry.Row.Cells["Column_Length"].Value = Length;
                    FileEntry.Row.Cells["Column_Length"].ToolTipText = ByteConverter.Convert((ulong)Length, ByteConverter.Target.Shlwapi);
                }
                catch
                {
                    FileEntry.Row.Cells["Column_Length"].Value = "";
                    FileEntry.Row.Cells["Column_Length"].ToolTipText = "";
                }
        }

        /// <summary>
        /// Has three modes. FileNameOnly strips the sign extension without checking existence and
        /// returns Error with "" otherwise. A null Row also requires the stripped file to exist,
        /// returning the prompt text as an Error. With a Row, the cell text is used as is unless it
        /// is empty or equals GetFilePath(InputFile).
        /// </summary>
        FilesGrid.CellText GetSourceFile(string InputFile, bool FileNameOnly, DataGridViewRow Row)
        {
            if (FileNameOnly)
            {
                string Extension = Path.GetExtension(InputFile);
                // The string comparison is ordinal and case-sensitive, so an extension that
                // differs from DefaultSignExtension only in case is not stripped.
                if (Extension == Properties.Resources.DefaultSignExtension)
                {
                    // Path.GetExtension returns the final extension, so LastIndexOf finds that
                    // trailing occurrence. An input like "C:\d\a.txt" followed by the
                    // DefaultSignExtension text yields "C:\d\a.txt".
                    string NewFileName = InputFile.Substring(0, InputFile.LastIndexOf(Extension));
                    return new FilesGrid.CellText(false, NewFileName);
                }
                return new FilesGrid.CellText(true, "");
            }
            else
            {
                if (Row == null)
                {
                    string Extension = Path.GetExtension(InputFile);
                    if (Extension == Properties.Resources.DefaultSignExtension)
                    {
                        string NewFileName = InputFile.Substring(0, InputFile.LastIndexOf(Extension));
                        if (!File.Exists(NewFileName))
                            return new FilesGrid.CellText(true, String.Format(Properties.Resources.Text_ChooseSourceFile));
                        return new FilesGrid.CellText(false, NewFileName);
                    }
                    return new FilesGrid.CellText(true, String.Format(Properties.Resources.Text_ChooseSourceFile));
                }

                string SourceFile = Row.Cells["Column_SourceFile"].Value as string;
                if (String.IsNullOrEmpty(SourceFile) || SourceFile == FileRoutines.GetFilePath(InputFile))
                {
                    string Extension = Path.GetExtension(InputFile);
                    if (Extension == Properties.Resources.DefaultSignExtension)
                    {
                        SourceFile = InputFile.Substring(0, InputFile.LastIndexOf(Extension));
                        if (!File.Exists(SourceFile))
                            return new FilesGrid.CellText(true, String.Format(Properties.Resources.Text_ChooseSourceFile));
                        return new FilesGrid.CellText(false, SourceFile);
                    }
                    return new FilesGrid.CellText(true, String.Format(Properties.Resources.Text_ChooseSourceFile));
                }

                // A typed path is returned without an existence check here, because
                // filesGrid_CellValidating already rejected missing files.
                return new FilesGrid.CellText(false, SourceFile);
            }
        }

        private void filesGrid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Raised for every row after a source-cell edit. The handler itself returns early for
            // attached rows.
            if (e.ColumnIndex == Column_SourceFile.Index)
                chooseFiles.filesGrid.DoOutputFileChangedEvent(new FilesGrid.FileEntry(chooseFiles.filesGrid.Rows[e.RowIndex]));
        }

        private void filesGrid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0)
                return;
            if (e.ColumnIndex == Column_SourceFileButton.Index)
            {
                if (!(bool)chooseFiles.filesGrid.Rows[e.RowIndex].Cells["Column_Detached"].Tag)
                {
                    // Draws only the background, the selection background when the cell is
                    // selected, the focus and the border, with no content, so attached rows show
                    // an empty cell instead of a button.
                    e.Paint(e.ClipBounds, DataGridViewPaintParts.Background | ((e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected ? DataGridViewPaintParts.SelectionBackground : DataGridViewPaintParts.Border) | DataGridViewPaintParts.Focus | DataGridViewPaintParts.Border);
                    // Setting Handled stops the grid's default painting, which would otherwise
                    // draw the button on top.
                    e.Handled = true;
                }
            }
        }
    }
}
