/*
 * Sets up the file-selection page for adding signatures. It extends the shared files grid with
 * three columns: a detached/attached marker, a source-file column and a browse button. It also
 * turns each grid row into a FileData_AddSign task. CryptoRoutines.IsDetached classifies each row
 * when it is added. Only detached rows get a source file, which can be derived from the input
 * name, typed and then validated, or picked with the button. Each row keeps its source file as a
 * FilesGrid.CellText in the source cell's Tag; its Error flag drives error colours, a blank length
 * and refusal to move forward. Forward navigation rebuilds Context.Tasks strictly, backward
 * navigation rebuilds it leniently, and LoadTasks rebuilds the grid from those tasks.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace LordeNix.Wizard
{
    /// <summary>
    /// Wizard page that fills Context.Tasks with FileData_AddSign entries, one per grid row, and
    /// adds source-file handling for detached inputs on top of the base files page.
    /// </summary>
    public class AddSign_Files : Base_Files<FileData_AddSign>
    {
        /// <summary>
        /// Marker column; FileAddedEvent stores the row's detached flag as a bool in its cell Tag,
        /// and every handler below casts that Tag to bool, so each row must have gone through
        /// FileAddedEvent first.
        /// </summary>
        DataGridViewsRoutines.DataGridViewImageColumn_WithHeaderImage Column_Detached = new DataGridViewsRoutines.DataGridViewImageColumn_WithHeaderImage();
        /// <summary>
        /// Holds the data file for a detached input: the cell Value shows the text, and the Tag
        /// holds the FilesGrid.CellText whose Error flag says whether a usable file is set.
        /// </summary>
        DataGridViewsRoutines.DataGridViewTextBoxColumn_FileNameEdit Column_SourceFile = new DataGridViewsRoutines.DataGridViewTextBoxColumn_FileNameEdit();
        /// <summary>
        /// Browse button for the source file; only detached rows react to it, and CellPainting
        /// hides its content on attached rows.
        /// </summary>
        DataGridViewButtonColumn Column_SourceFileButton = new DataGridViewButtonColumn();

        /// <summary>
        /// Builds the extra columns, inserts them into the base grid, relabels the base columns and
        /// wires the delegates and events the rest of the class relies on.
        /// </summary>
        public AddSign_Files()
            : base()
        {
            // Shared style for source-file cells, so paths read left-aligned in the middle of the
            // row.
            DataGridViewCellStyle selSourceFileCellStyle = new DataGridViewCellStyle();

            selSourceFileCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            // Layout is suspended while columns are inserted and configured, and resumed without a
            // forced layout at the end of the constructor.
            chooseFiles.filesGrid.SuspendLayout();

            Column_Detached.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Control;
            Column_Detached.HeaderImage = Properties.Resources.sc_PapaerClip;
            Column_Detached.Image = Properties.Resources.EmptyIcon;
            Column_Detached.MinimumWidth = 25;
            Column_Detached.Name = "Column_Detached";
            Column_Detached.ReadOnly = true;
            Column_Detached.Resizable = DataGridViewTriState.False;
            Column_Detached.SortMode = DataGridViewColumnSortMode.Automatic;
            Column_Detached.ToolTipText = Properties.Resources.Verify_Files_Column_Detached_ToolTipText;
            Column_Detached.Width = 25;
            // 
            // Column_SourceFile
            // 
            Column_SourceFile.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            // Fill mode with weight 50 lets this column share leftover width with other fill
            // columns instead of using a fixed width.
            Column_SourceFile.DefaultCellStyle = selSourceFileCellStyle;
            Column_SourceFile.FillWeight = 50F;
            Column_SourceFile.Name = "Column_SourceFile";
            Column_SourceFile.SortMode = DataGridViewColumnSortMode.Automatic;
            Column_SourceFile.HeaderText = Properties.Resources.Verify_Files_Column_OutputFile_HeaderText;
            Column_SourceFile.ToolTipText = Properties.Resources.Verify_Files_Column_OutputFile_HeaderText;
            // 
            // Column_SourceFileButton
            // 
            Column_SourceFileButton.HeaderText = "";
            Column_SourceFileButton.Name = "Column_SourceFileButton";
            Column_SourceFileButton.ReadOnly = true;
            Column_SourceFileButton.Resizable = DataGridViewTriState.False;
            Column_SourceFileButton.Width = 25;
            Column_SourceFileButton.ToolTipText = Properties.Resources.Verify_Files_GetOutputFileButtonToolTip;

            // Insert positions count from the grid as it stands after each earlier insert: the
            // marker goes first, which shifts the base columns right before the source column and
            // its button are placed at 4 and 5.
            chooseFiles.filesGrid.Columns.Insert(0, Column_Detached);
            chooseFiles.filesGrid.Columns.Insert(4, Column_SourceFile);
            chooseFiles.filesGrid.Columns.Insert(5, Column_SourceFileButton);

            chooseFiles.filesGrid.Column_InputFile.HeaderText = Properties.Resources.Sign_File;
            chooseFiles.filesGrid.Column_InputFile.ToolTipText = Properties.Resources.Sign_File;

            chooseFiles.filesGrid.Column_Length.HeaderText = Properties.Resources.Base_Files_Column_Length_HeaderText;
            chooseFiles.filesGrid.Column_Length.ToolTipText = Properties.Resources.Verify_Files_Column_Length_ToolTipText_AttachedDetached;

            chooseFiles.filesGrid.Column_OutputFile.HeaderText = Properties.Resources.Text_ResultFile;
            chooseFiles.filesGrid.Column_OutputFile.ToolTipText = Properties.Resources.Text_ResultFile;

            chooseFiles.filesGrid.OutputFileButtonToolTip = Properties.Resources.Text_ChooseResultFile;

            // The default output file is the input file itself (see GetOutputFile), so the grid's
            // overwrite confirmation and its input-equals-output error are both turned off here.
            chooseFiles.filesGrid.ConfirmOverwriteOutputFile = false;
            chooseFiles.filesGrid.InputFileEqualOutputFileError = false;

            // The grid calls back into this class to work out default output names and to set up
            // its output file dialog.
            chooseFiles.filesGrid.GetOutputFile = new FilesGrid.GetOutputFileDelegate(GetOutputFile);
            chooseFiles.filesGrid.SetupOutputFileDialog = new FilesGrid.SetupOutputFileDialogDelegate(SetupOutputFileDialog);

            chooseFiles.SetupInputFileDialog = new ChooseFiles.SetupInputFileDialogDelegate(SetupInputFileDialog);

            chooseFiles.filesGrid.FileAddedEvent += new FilesGrid.FileAddedDelegate(filesGrid_FileAddedEvent);

            // Sorting goes through a shared comparer so that the image column, whose cells hold
            // pictures, can still be ordered.
            chooseFiles.filesGrid.SortCompare += new DataGridViewSortCompareEventHandler(DataGridViewsRoutines.Column_Detached_SortCompare);

            chooseFiles.filesGrid.CellValidated += new DataGridViewCellEventHandler(filesGrid_CellValidated);
            chooseFiles.filesGrid.CellValidating += new DataGridViewCellValidatingEventHandler(filesGrid_CellValidating);
            chooseFiles.filesGrid.CellBeginEdit += new DataGridViewCellCancelEventHandler(filesGrid_CellBeginEdit);
            chooseFiles.filesGrid.CellContentClick += new DataGridViewCellEventHandler(filesGrid_CellContentClick);
            // The grid's output-changed event is reused to refresh a detached row's length after
            // its source file changes; this class raises it itself after a browse or an edit.
            chooseFiles.filesGrid.OutputFileChangedEvent += new FilesGrid.OutputFileChangedDelegate(filesGrid_SourceFileChangedEvent);
            chooseFiles.filesGrid.CellEndEdit += new DataGridViewCellEventHandler(filesGrid_CellEndEdit);

            // Only files that pass CryptoRoutines.IsSignedFile are accepted as inputs, so every
            // row is an existing signed file that gets a further signature.
            chooseFiles.filesGrid.CheckInputFile = new FilesGrid.CheckInputFileDelegate(CryptoRoutines.IsSignedFile);

            chooseFiles.filesGrid.CellPainting += new DataGridViewCellPaintingEventHandler(filesGrid_CellPainting);

            chooseFiles.filesGrid.ResumeLayout(false);
        }

        /// <summary>
        /// Rebuilds Context.Tasks from the grid and allows moving on only if every row is valid. It
        /// stops at the first failing row, leaving Tasks partly filled.
        /// </summary>
        public override bool CanGoNextPage()
        {
            // Clears the row selection before validation starts.
            chooseFiles.filesGrid.ClearSelection();

            // The overwrite check runs before Tasks is cleared, so if it fails the tasks from the
            // previous pass are left untouched.
            if (!CheckFileOverwrite())
            {
                return false;
            }

            Context.Tasks.Clear();

            foreach (FilesGrid.FileEntry fileEntry in chooseFiles.filesGrid.FileEntries)
            {
                if (!CheckFileEntry(fileEntry, true))
                {
                    return false;
                }

                // Requires the bool Tag set in FileAddedEvent; a row that never went through that
                // handler would fail this unboxing.
                bool Detached = (bool)fileEntry.Row.Cells["Column_Detached"].Tag;
                string SourceFile = "";

                if (Detached)
                {
                    FilesGrid.CellText sourceFile = fileEntry.Row.Cells["Column_SourceFile"].Tag as FilesGrid.CellText;

                    // An Error CellText means no usable source file was found or chosen, so a
                    // detached row cannot become a task; the user is told and the page stays.
                    if (sourceFile.Error)
                    {
                        MessageBox.Show(String.Format(LordeNix.Properties.Resources.Text_SourceFileNotSet), LordeNix.Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }

                    SourceFile = sourceFile.Text;
                }

                // Attached rows get an empty SourceFile; detached rows get the chosen path.
                FileData_AddSign fileData = new FileData_AddSign(fileEntry.ID, fileEntry.InputFile, fileEntry.InputFileSize, fileEntry.OutputFile.Text, Detached, SourceFile);

                Context.Tasks.Add(fileData);
            }

            // Base64 is a static on FileData_AddSign, so the checkbox state is shared by all tasks
            // rather than stored per file.
            FileData_AddSign.Base64 = m_CheckBox_Base64.Checked;

            // Final cross-task check from the base page; its result decides whether the wizard
            // moves on.
            return CheckTasks();
        }

        /// <summary>
        /// Lenient counterpart of CanGoNextPage: it saves every row as a task, whatever its state,
        /// so going back and returning restores the grid, and it always allows leaving.
        /// </summary>
        public override bool CanGoPreviousPage()
        {
            Context.Tasks.Clear();

            foreach (FilesGrid.FileEntry fileEntry in chooseFiles.filesGrid.FileEntries)
            {
                // The result is ignored here; the call runs with its second argument false and
                // nothing blocks going back.
                CheckFileEntry(fileEntry, false);

                bool Detached = (bool)fileEntry.Row.Cells["Column_Detached"].Tag;
                string SourceFile = "";

                if (Detached)
                {
                    FilesGrid.CellText sourceFile = fileEntry.Row.Cells["Column_SourceFile"].Tag as FilesGrid.CellText;

                    // A source cell in error is stored as an empty SourceFile, so FileAddedEvent
                    // derives the name again when the row is reloaded.
                    if (!sourceFile.Error)
                    {
                        SourceFile = sourceFile.Text;
                    }
                }

                FileData_AddSign fileData = new FileData_AddSign(fileEntry.ID, fileEntry.InputFile, fileEntry.InputFileSize, fileEntry.OutputFile.Text, Detached, SourceFile);

                Context.Tasks.Add(fileData);
            }

            FileData_AddSign.Base64 = m_CheckBox_Base64.Checked;

            return true;
        }

        /// <summary>
        /// Turns Context.Tasks back into grid rows. It skips inputs rejected by
        /// Program.AllowAddFile and restores the shared Base64 checkbox.
        /// </summary>
        protected override void LoadTasks()
        {
            List<FilesGrid.FileEntry> fileEntries = new List<FilesGrid.FileEntry>(Context.Tasks.Count);

            foreach (FileData fileData in Context.Tasks)
            {
                if (Program.AllowAddFile(fileData.InputFile))
                {
                    if (String.IsNullOrEmpty(fileData.OutputFile)) // For cryptoclient 1.0 compatibility
                    {
                        // With no stored output, GetOutputFile with a null row falls through to
                        // its last line and yields the input path itself, marked as no error.
                        fileEntries.Add(new FilesGrid.FileEntry(fileData.ID, fileData.InputFile, fileData.InputFileSize, AddSign_Files.GetOutputFile(fileData.InputFile, false, null)));
                    }
                    else
                    {
                        fileEntries.Add(new FilesGrid.FileEntry(fileData.ID, fileData.InputFile, fileData.InputFileSize, new FilesGrid.CellText(false, fileData.OutputFile)));
                    }
                }
            }

            // Assigning FileEntries is expected to create rows and raise FileAddedEvent for each
            // one, which sets up the marker, source and length cells.
            chooseFiles.filesGrid.FileEntries = fileEntries;
            m_CheckBox_Base64.Checked = FileData_AddSign.Base64;
        }

        /// <summary>
        /// Default output for a row. It keeps a non-empty output cell unless that cell holds only
        /// the input's directory, which counts as not set; otherwise it returns the input path, so
        /// by default the signature is added to the input file. FileNameOnly true skips the cell
        /// check. Example: input C:\d\a.sig with output cell "C:\d" gives C:\d\a.sig, while
        /// "C:\e\b.sig" is kept.
        /// </summary>
        public static FilesGrid.CellText GetOutputFile(string InputFile, bool FileNameOnly, DataGridViewRow Row)
        {
            if (!FileNameOnly && Row != null)
            {
                string outputFile = Row.Cells["Column_OutputFile"].Value as string;

                if (!String.IsNullOrEmpty(outputFile) && outputFile != FileRoutines.GetFilePath(InputFile))
                {
                    return new FilesGrid.CellText(false, outputFile);
                }
            }

            return new FilesGrid.CellText(false, InputFile);
        }

        /// <summary>
        /// The output may be a new file, so the dialog must not insist that the file or folder
        /// exists.
        /// </summary>
        private void SetupOutputFileDialog(FileDialog FileDialog, DataGridViewRow Row)
        {
            FileDialog.Title = LordeNix.Properties.Resources.AddSign_Files_SetupOutputFileDialog;
            FileDialog.CheckFileExists = false;
            FileDialog.CheckPathExists = false;
        }

        private void SetupInputFileDialog(FileDialog FileDialog)
        {
            FileDialog.Filter = LordeNix.Properties.Resources.Verify_Files_FileDialog_Filter;
        }

        /// <summary>
        /// Sets up a newly added row. It classifies the input as attached or detached, fills the
        /// marker, source, length and button cells, sets colours and makes the source cell editable
        /// only for detached rows.
        /// </summary>
        void filesGrid_FileAddedEvent(object Sender, FilesGrid.FileEntry FileEntry)
        {
            string textInputFile = FileEntry.InputFile;
            bool detached = CryptoRoutines.IsDetached(FileEntry.InputFile);
            FilesGrid.CellText sourceFile;

            if (detached)
            {
                FileEntry.Row.Cells["Column_Detached"].Value = Properties.Resources.EmptyIcon;
                FileEntry.Row.Cells["Column_Detached"].ToolTipText = Properties.Resources.Verify_Files_Detached_ToolTipText;

                // A task saved earlier with this row's ID and a SourceFile takes priority, so a
                // path the user chose survives going back and forth between pages.
                FileData_AddSign fileData = GetTaskByID(FileEntry.ID);
                if (fileData != null && !String.IsNullOrEmpty(fileData.SourceFile))
                {
                    sourceFile = new FilesGrid.CellText(false, fileData.SourceFile);
                }
                else
                {
                    // Without a row, GetSourceFile only derives the name by stripping the sign
                    // extension and checks that the file exists.
                    sourceFile = GetSourceFile(textInputFile, false, null);
                }

                if (sourceFile.Error)
                {
                    // For a detached row the length column shows the source file's size, the data
                    // that is actually signed; with no source file it is blanked.
                    FileEntry.Row.Cells["Column_Length"].Value = "";
                    FileEntry.Row.Cells["Column_Length"].ToolTipText = "";
                }
                else
                {
                    try
                    {
                        FileInfo fileInfo = new FileInfo(sourceFile.Text);
                        // Negative lengths are clamped to 0 so the later ulong cast cannot wrap
                        // around to a huge value.
                        long Length = fileInfo.Length < 0 ? 0 : fileInfo.Length;

                        FileEntry.Row.Cells["Column_Length"].Value = Length;
                        FileEntry.Row.Cells["Column_Length"].ToolTipText = ByteConverter.Convert((ulong)Length, ByteConverter.Target.Shlwapi);
                    }
                    catch
                    {
                        FileEntry.Row.Cells["Column_Length"].Value = "";
                        FileEntry.Row.Cells["Column_Length"].ToolTipText = "";
                    }
                }

                // Only detached rows get the ellipsis text on the button; attached rows keep an
                // empty button that CellPainting also hides.
                FileEntry.Row.Cells["Column_SourceFileButton"].Value = Properties.Resources.Text_Ellipsis;
                FileEntry.Row.Cells["Column_SourceFileButton"].ToolTipText = Properties.Resources.Verify_Files_GetOutputFileButtonToolTip;
            }
            else
            {
                FileEntry.Row.Cells["Column_Detached"].Value = Properties.Resources.sc_PapaerClip;
                FileEntry.Row.Cells["Column_Detached"].ToolTipText = Properties.Resources.Verify_Files_Attached_ToolTipText;
                FileEntry.Row.Cells["Column_SourceFileButton"].ToolTipText = "";

                // Attached rows carry an empty, non-error CellText, so the Tag is never null for
                // code that reads it.
                sourceFile = new FilesGrid.CellText(false, "");
            }

            // From here on every handler reads this Tag; it must be set for both kinds of row.
            FileEntry.Row.Cells["Column_Detached"].Tag = detached;

            FileEntry.Row.Cells["Column_SourceFile"].Value = sourceFile.Text;
            FileEntry.Row.Cells["Column_SourceFile"].Tag = sourceFile;

            if (sourceFile.Error)
            {
                FileEntry.Row.Cells["Column_SourceFile"].Style.ForeColor = DataGridViewsRoutines.ErrorForeColor;
                FileEntry.Row.Cells["Column_SourceFile"].Style.SelectionForeColor = DataGridViewsRoutines.ErrorSelectionForeColor;
            }
            else
            {
                FileEntry.Row.Cells["Column_SourceFile"].Style.ForeColor = chooseFiles.filesGrid.RowsDefaultCellStyle.ForeColor;
                FileEntry.Row.Cells["Column_SourceFile"].Style.SelectionForeColor = chooseFiles.filesGrid.RowsDefaultCellStyle.SelectionForeColor;
            }

            // Only detached rows can edit the source path in the cell; attached rows have no
            // source file.
            FileEntry.Row.Cells["Column_SourceFile"].ReadOnly = !detached;
        }

        /// <summary>
        /// After the source cell passes validation, it stores the cell's text again as a CellText
        /// in the Tag and sets the cell's colours. An empty cell, or one left holding the input's
        /// directory, is replaced with the derived name or an error prompt.
        /// </summary>
        void filesGrid_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            // The column-level ReadOnly flag is checked here; the per-row flag comes from
            // FileAddedEvent.
            if ((e.ColumnIndex == Column_SourceFile.Index) && !Column_SourceFile.ReadOnly)
            {
                DataGridViewRow Row = chooseFiles.filesGrid.Rows[e.RowIndex];

                if (!(bool)Row.Cells["Column_Detached"].Tag)
                {
                    return;
                }

                string inputFile = chooseFiles.filesGrid.GetRowsInputFile(Row);
                // Passing the row makes GetSourceFile read the edited cell Value: a real path is
                // kept as typed, and an empty value or the bare input directory means it should be
                // derived again.
                FilesGrid.CellText sourceFile = GetSourceFile(inputFile, false, Row);

                Row.Cells["Column_SourceFile"].Value = sourceFile.Text;
                Row.Cells["Column_SourceFile"].Tag = sourceFile;

                if (sourceFile.Error)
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

        /// <summary>
        /// Rejects a typed source path that is not a valid file name, is the input file itself or
        /// does not exist; setting e.Cancel keeps the user in the cell. An empty value or the
        /// input's directory is accepted here and resolved in CellValidated.
        /// </summary>
        void filesGrid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if ((e.ColumnIndex == Column_SourceFile.Index) && !Column_SourceFile.ReadOnly)
            {
                DataGridViewRow Row = chooseFiles.filesGrid.Rows[e.RowIndex];

                if (!(bool)Row.Cells["Column_Detached"].Tag)
                {
                    return;
                }

                string inputFile = chooseFiles.filesGrid.GetRowsInputFile(Row);
                string sourceFile = e.FormattedValue as string;

                if (!String.IsNullOrEmpty(sourceFile) &&
                    (sourceFile != FileRoutines.GetFilePath(inputFile))) // For cryptoclient 1.0 compatibility
                {
                    // IsValidFileName may rewrite sourceFile through the ref argument, so the
                    // equality and existence checks below use that returned form.
                    if (FileRoutines.IsValidFileName(sourceFile, ref sourceFile))
                    {
                        // Plain ordinal string comparison: only an exactly identical path string
                        // counts as the input file.
                        if (sourceFile == inputFile)
                        {
                            MessageBox.Show(String.Format(LordeNix.Properties.Resources.FilesGrid_OutputFileEqualsInputFile), LordeNix.Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            e.Cancel = true;
                            return;
                        }

                        if (!File.Exists(sourceFile))
                        {
                            MessageBox.Show(String.Format(LordeNix.Properties.Resources.ChooseFiles_FileNotFound, sourceFile), LordeNix.Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            e.Cancel = true;
                            return;
                        }
                    }
                    else
                    {
                        MessageBox.Show(String.Format(LordeNix.Properties.Resources.FilesGrid_InvalidFileNameError), LordeNix.Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// When editing starts on a source cell that has no usable file, the cell is pre-filled
        /// with the input's directory. CellValidating and GetSourceFile treat that value as not set
        /// if the user leaves it unchanged.
        /// </summary>
        void filesGrid_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if ((e.ColumnIndex == Column_SourceFile.Index) && !Column_SourceFile.ReadOnly)
            {
                DataGridViewRow Row = chooseFiles.filesGrid.Rows[e.RowIndex];

                string inputFile = chooseFiles.filesGrid.GetRowsInputFile(Row);
                FilesGrid.CellText sourceFile = Row.Cells["Column_SourceFile"].Tag as FilesGrid.CellText;

                if (sourceFile.Error || String.IsNullOrEmpty(sourceFile.Text))
                {
                    Row.Cells["Column_SourceFile"].Value = FileRoutines.GetFilePath(inputFile); // For cryptoclient 1.0 compatibility
                }
            }
        }

        /// <summary>
        /// Handles the browse button: it opens a file dialog pointed at the current or derived
        /// source file and, on OK, writes the chosen path into the row.
        /// </summary>
        void filesGrid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // A negative row index means the click was on the header, which has no row to act on.
            if (e.RowIndex < 0)
            {
                return;
            }

            if (e.ColumnIndex == Column_SourceFileButton.Index)
            {
                DataGridViewRow Row = chooseFiles.filesGrid.Rows[e.RowIndex];

                if (!(bool)Row.Cells["Column_Detached"].Tag)
                {
                    return;
                }

                OpenFileDialog openFileDialog = new OpenFileDialog();

                openFileDialog.ValidateNames = true;
                openFileDialog.Multiselect = false;
                // Unlike the output dialog, the source file is data that must already exist.
                openFileDialog.CheckFileExists = true;
                openFileDialog.Title = LordeNix.Properties.Resources.Verify_Files_Column_OutputFile_HeaderText;

                string inputFile = chooseFiles.filesGrid.GetRowsInputFile(Row);
                FilesGrid.CellText sourceFile = Row.Cells["Column_SourceFile"].Tag as FilesGrid.CellText;

                // With no current choice, the dialog is first pointed at the derived name, which
                // may not exist yet; if the input has no sign extension, it opens in the input's
                // folder instead.
                if (sourceFile.Error || String.IsNullOrEmpty(sourceFile.Text))
                {
                    // FileNameOnly true only strips the sign extension and does not check that the
                    // file exists. Example: C:\d\report.pdf plus the sign extension gives
                    // C:\d\report.pdf.
                    FilesGrid.CellText sourceFile_FileNameOnly = GetSourceFile(inputFile, true, Row);
                    if (sourceFile_FileNameOnly.Error)
                    {
                        openFileDialog.InitialDirectory = FileRoutines.GetFilePath(inputFile); // For cryptoclient 1.0 compatibility
                    }
                    else
                    {
                        openFileDialog.FileName = sourceFile_FileNameOnly.Text;
                    }
                }
                else
                {
                    openFileDialog.FileName = sourceFile.Text;
                }

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // A detached signature cannot be its own data file, so picking the input is
                    // refused and the row is left unchanged.
                    if (openFileDialog.FileName == inputFile)
                    {
                        MessageBox.Show(String.Format(LordeNix.Properties.Resources.FilesGrid_OutputFileEqualsInputFile), LordeNix.Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        // This changes the CellText object held in the Tag, so the Tag updates
                        // without being assigned again.
                        sourceFile.Error = false;
                        sourceFile.Text = openFileDialog.FileName;

                        Row.Cells["Column_SourceFile"].Value = sourceFile.Text;
                        Row.Cells["Column_SourceFile"].Style.ForeColor = chooseFiles.filesGrid.RowsDefaultCellStyle.ForeColor;
                        Row.Cells["Column_SourceFile"].Style.SelectionForeColor = chooseFiles.filesGrid.RowsDefaultCellStyle.SelectionForeColor;

                        // Raising the event lets filesGrid_SourceFileChangedEvent re-read the new
                        // file's length.
                        chooseFiles.filesGrid.DoOutputFileChangedEvent(new FilesGrid.FileEntry(Row));
                    }
                }
                // Disposed after use whether or not a file was picked.
                openFileDialog.Dispose();
            }
        }

        /// <summary>
        /// Refreshes a detached row's length column from the source file in its Tag, blanking it
        /// when the CellText is in error or the file cannot be read. Attached rows keep whatever
        /// length the base grid set.
        /// </summary>
        void filesGrid_SourceFileChangedEvent(object Sender, FilesGrid.FileEntry FileEntry)
        {
            if (!(bool)FileEntry.Row.Cells["Column_Detached"].Tag)
            {
                return;
            }

            FilesGrid.CellText sourceFile = FileEntry.Row.Cells["Column_SourceFile"].Tag as FilesGrid.CellText;

            if (sourceFile.Error)
            {
                FileEntry.Row.Cells["Column_Length"].Value = "";
                FileEntry.Row.Cells["Column_Length"].ToolTipText = "";

                return;
            }

            try
            {
                FileInfo fileInfo = new FileInfo(sourceFile.Text);
                // Clamped to 0 for the same reason as in FileAddedEvent, so the ulong cast stays
                // in range.
                long Length = fileInfo.Length < 0 ? 0 : fileInfo.Length;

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
        /// Works out a row's source file in one of three modes. FileNameOnly strips the sign
        /// extension without checking that the file exists. A null Row also strips the extension
        /// but needs the result to exist. Otherwise a cell value that is set and is not the input's
        /// directory is kept as it stands. Any failure returns an Error CellText.
        /// </summary>
        FilesGrid.CellText GetSourceFile(string InputFile, bool FileNameOnly, DataGridViewRow Row)
        {
            if (FileNameOnly)
            {
                string extension = Path.GetExtension(InputFile);
                if (extension == Properties.Resources.DefaultSignExtension)
                {
                    // Path.GetExtension returns the last extension, so LastIndexOf finds it at the
                    // end and only that suffix is removed.
                    string f = InputFile.Substring(0, InputFile.LastIndexOf(extension));

                    return new FilesGrid.CellText(false, f);
                }
                else
                {
                    // With no sign extension there is no name to derive; the empty error text
                    // makes callers fall back to the folder.
                    return new FilesGrid.CellText(true, "");
                }
            }
            if (Row == null)
            {
                string extension = Path.GetExtension(InputFile);
                if (extension == Properties.Resources.DefaultSignExtension)
                {
                    string f = InputFile.Substring(0, InputFile.LastIndexOf(extension));

                    if (!File.Exists(f))
                    {
                        // The error CellText carries a prompt instead of a path, and that prompt
                        // is shown in the cell with error colours.
                        return new FilesGrid.CellText(true, String.Format(LordeNix.Properties.Resources.Text_ChooseSourceFile));
                    }

                    return new FilesGrid.CellText(false, f);
                }
                else
                {
                    return new FilesGrid.CellText(true, String.Format(LordeNix.Properties.Resources.Text_ChooseSourceFile));
                }
            }

            // The cell Value, not the Tag, is read here so that text the user has just typed is
            // picked up.
            string sourceFile = Row.Cells["Column_SourceFile"].Value as string;

            if (String.IsNullOrEmpty(sourceFile) || (sourceFile == FileRoutines.GetFilePath(InputFile))) // For cryptoclient 1.0 compatibility
            {
                string extension = Path.GetExtension(InputFile);
                if (extension == Properties.Resources.DefaultSignExtension)
                {
                    sourceFile = InputFile.Substring(0, InputFile.LastIndexOf(extension));

                    if (!File.Exists(sourceFile))
                    {
                        return new FilesGrid.CellText(true, String.Format(LordeNix.Properties.Resources.Text_ChooseSourceFile));
                    }

                    return new FilesGrid.CellText(false, sourceFile);
                }
                else
                {
                    return new FilesGrid.CellText(true, String.Format(LordeNix.Properties.Resources.Text_ChooseSourceFile));
                }
            }

            // An explicit path is returned without an existence check; CellValidating already
            // checked it when it was typed.
            return new FilesGrid.CellText(false, sourceFile);
        }

        /// <summary>
        /// After a source cell edit ends, the changed event is raised so that the length column
        /// follows the new value in the Tag.
        /// </summary>
        void filesGrid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == Column_SourceFile.Index)
            {
                chooseFiles.filesGrid.DoOutputFileChangedEvent(new FilesGrid.FileEntry(chooseFiles.filesGrid.Rows[e.RowIndex]));
            }
        }

        /// <summary>
        /// On attached rows the browse button is drawn as an empty cell, and the button's own
        /// content is never painted.
        /// </summary>
        void filesGrid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }

            if ((e.ColumnIndex == Column_SourceFileButton.Index) &&
                !(bool)chooseFiles.filesGrid.Rows[e.RowIndex].Cells["Column_Detached"].Tag)
            {
                // Only background, focus and border are painted, plus the selection background
                // when the cell is selected, so the button face and text are left out.
                e.Paint(e.ClipBounds, DataGridViewPaintParts.Background |
                                        ((e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected ?
                                        DataGridViewPaintParts.SelectionBackground :
                                        DataGridViewPaintParts.Border) |
                                        DataGridViewPaintParts.Focus |
                                        DataGridViewPaintParts.Border);

                // Marking the event handled stops the grid from painting the default button over
                // this drawing.
                e.Handled = true;
            }
        }
    }
}
