/*
 * Lets the user gather signed files for verification and splits them between two grids: files for
 * which CryptoRoutines.IsDetached is true go to the detached grid, and the rest go to the attached
 * grid. A row moves to the other grid when a FileAdded handler re-checks its input file. Each row
 * pairs an input file with an output path, derived by cutting the default sign extension off the
 * input. In the attached grid that path must not exist yet, or it holds a marker text meaning
 * nothing is saved; in the detached grid it must name an existing file. Context.Tasks is the state
 * shared with the rest of the wizard: Activate rebuilds both grids from it through LoadTasks, and
 * CanGoNextPage or CanGoPreviousPage write the grids back into it, dropping tasks whose IDs left
 * both grids. EnableButtons recomputes the add and remove controls, and every one of them is
 * switched off while a cell is being edited.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SPS.UI.WinForms.Wizard;
using LordeNix.Properties;
using System.IO;

namespace LordeNix.Wizard
{
    public partial class Verify_Files : WizardPageBase<WizardContext<FileData_Verify>>
    {
        /// <summary>
        /// Hands back the wizard's shared Next button as this page's initial control, not a control
        /// that belongs to the page.
        /// </summary>
        public override Control InitialControl
        {
            get
            {
                return Context.Wizard.NextButton;
            }
        }

        /// <summary>
        /// One dialog instance serves the whole page; button_Add_Click reassigns its title,
        /// existence checks, multiselect and filter before each showing.
        /// </summary>
        private OpenFileDialog openFileDialog = new OpenFileDialog();
        /// <summary>
        /// Extra button column appended to the attached grid only. Its name is looked up as a
        /// string in filesGrid_Attached_FileAddedEvent and its Index is compared in
        /// filesGrid_Attached_CellContentClick, so both must follow any rename.
        /// </summary>
        private DataGridViewButtonColumn Column_AttachedNotSaveButton = new DataGridViewButtonColumn();

        /// <summary>
        /// Configures both grids after the designer has built them: headers and tooltips, the
        /// output-path callbacks, the input check, and the event wiring that decides where a file
        /// lands.
        /// </summary>
        public Verify_Files()
        {
            InitializeComponent();

            // Layout of both grids is held off while columns and handlers are set up, and resumed
            // with a layout pass at the end.
            filesGrid_Attached.SuspendLayout();
            filesGrid_Detached.SuspendLayout();

            Column_AttachedNotSaveButton.HeaderText = "";
            Column_AttachedNotSaveButton.Name = "Column_AttachedNotSaveButton";
            Column_AttachedNotSaveButton.ReadOnly = true;
            Column_AttachedNotSaveButton.Resizable = DataGridViewTriState.False;
            Column_AttachedNotSaveButton.Text = Resources.Text_X;
            Column_AttachedNotSaveButton.ToolTipText = Resources.Verify_Files_Column_AttachedNotSaveButton_Text;
            // With UseColumnTextForButtonValue, every cell in the column shows the same Text_X
            // caption, so no row needs its own value.
            Column_AttachedNotSaveButton.UseColumnTextForButtonValue = true;
            Column_AttachedNotSaveButton.Width = 25;
            filesGrid_Attached.Columns.Add(Column_AttachedNotSaveButton);

            filesGrid_Attached.Column_InputFile.HeaderText = Resources.Sign_File;
            filesGrid_Attached.Column_InputFile.ToolTipText = Resources.Sign_File;
            filesGrid_Attached.Column_Length.HeaderText = Resources.Base_Files_Column_Length_HeaderText;
            filesGrid_Attached.Column_Length.ToolTipText = Resources.Verify_Files_Column_Length_ToolTipText_Attached;
            filesGrid_Attached.Column_OutputFile.HeaderText = Resources.Verify_Files_Column_OutputFile_HeaderText;
            filesGrid_Attached.Column_OutputFile.ToolTipText = Resources.Verify_Files_Column_OutputFile_ToolTipText_Attached;
            filesGrid_Attached.OutputFileButtonToolTip = Resources.Verify_Files_GetOutputFileButtonToolTip;
            // The grid calls these delegates to derive a row's output cell and to prepare its file
            // dialog. The attached variants treat the derived path as a file still to be written.
            filesGrid_Attached.GetOutputFile = GetOutputFile_Attached;
            filesGrid_Attached.SetupOutputFileDialog = SetupOutputFileDialog_Attached;
            filesGrid_Attached.CellContentClick +=filesGrid_Attached_CellContentClick;
            filesGrid_Attached.FileAddedEvent += filesGrid_Attached_FileAddedEvent;
            // Both grids screen added input files with the same IsSignedFile check.
            filesGrid_Attached.CheckInputFile = CryptoRoutines.IsSignedFile;

            filesGrid_Detached.Column_InputFile.HeaderText = Resources.Sign_File;
            filesGrid_Detached.Column_InputFile.ToolTipText = Resources.Sign_File;
            filesGrid_Detached.Column_Length.HeaderText = Resources.Base_Files_Column_Length_HeaderText;
            filesGrid_Detached.Column_Length.ToolTipText = Resources.Verify_Files_Column_Length_ToolTipText_Detached;
            filesGrid_Detached.Column_OutputFile.HeaderText = Resources.Verify_Files_Column_OutputFile_HeaderText;
            filesGrid_Detached.Column_OutputFile.ToolTipText = Resources.Verify_Files_Column_OutputFile_HeaderText;
            filesGrid_Detached.OutputFileButtonToolTip = Resources.Verify_Files_GetOutputFileButtonToolTip;
            // These two settings match the detached lookup, where the output column has to name a
            // file that already exists (see GetOutputFile_Detached and
            // SetupOutputFileDialog_Detached), not one to be written.
            filesGrid_Detached.ConfirmOverwriteOutputFile = false;
            filesGrid_Detached.OutputFileNotExistsError = true;
            filesGrid_Detached.GetOutputFile = GetOutputFile_Detached;
            filesGrid_Detached.SetupOutputFileDialog = SetupOutputFileDialog_Detached;
            filesGrid_Detached.FileAddedEvent += filesGrid_Detached_FileAddedEvent;
            // Output changes in the detached grid reuse the FileAdded handler. The Length cell
            // shows the size of the chosen output file, so it is refreshed whenever that file
            // changes.
            filesGrid_Detached.OutputFileChangedEvent += filesGrid_Detached_FileAddedEvent;
            filesGrid_Detached.CheckInputFile = CryptoRoutines.IsSignedFile;

            filesGrid_Attached.ResumeLayout(true);
            filesGrid_Detached.ResumeLayout(true);
            // Runs once here so the remove controls start disabled while both grids hold no rows.
            EnableButtons();
        }


        /// <summary>
        /// Runs when the page is shown: it enables both navigation buttons, rebuilds the grids from
        /// Context.Tasks, wires the edit, output and selection handlers, and sorts both grids.
        /// </summary>
        public override void Activate()
        {
            Context.Wizard.PrevButton.Enabled = true;
            Context.Wizard.NextButton.Enabled = true;

            LoadTasks();

            filesGrid_Attached.CellBeginEdit += filesGrid_CellBeginEdit;
            filesGrid_Attached.OutputFileChangedEvent += filesGrid_OutputFileChangedEvent;
            // The constructor has attached the FileAdded handlers already; each stays attached once.
            filesGrid_Attached.FileAddedEvent -= filesGrid_Attached_FileAddedEvent;
            filesGrid_Attached.FileAddedEvent += filesGrid_Attached_FileAddedEvent;
            filesGrid_Attached.SelectionChanged += filesGrid_SelectionChanged;
            filesGrid_Detached.CellBeginEdit += filesGrid_CellBeginEdit;
            filesGrid_Detached.OutputFileChangedEvent += filesGrid_OutputFileChangedEvent;
            filesGrid_Detached.FileAddedEvent -= filesGrid_Detached_FileAddedEvent;
            filesGrid_Detached.FileAddedEvent += filesGrid_Detached_FileAddedEvent;
            filesGrid_Detached.SelectionChanged += filesGrid_SelectionChanged;

            // Sorting follows LoadTasks, so rows restored from Context.Tasks appear ordered by
            // input file, ascending.
            filesGrid_Attached.Sort(filesGrid_Attached.Column_InputFile, System.ComponentModel.ListSortDirection.Ascending);
            filesGrid_Detached.Sort(filesGrid_Detached.Column_InputFile, System.ComponentModel.ListSortDirection.Ascending);
        }


        /// <summary>
        /// Validates both grids and commits them into Context.Tasks. On the first problem it
        /// selects the offending row, shows a message and returns false. Any pruning of
        /// Context.Tasks and any entries committed before the failing check are kept.
        /// </summary>
        public override bool CanGoNextPage()
        {
            // Selection is cleared first because the checks below mark offending rows by selecting
            // them; old selections would blur which rows are at fault.
            filesGrid_Attached.ClearSelection();
            filesGrid_Detached.ClearSelection();

            // Duplicate and colliding paths within the attached grid are rejected before anything
            // in Context.Tasks changes.
            if (!CheckFileOverwrite())
            {
                return false;
            }

            // Drops every task whose ID is in neither grid, such as files the user removed. After
            // each removal the scan restarts at index 0. For example, with tasks [A,B,C] and B
            // gone from both grids: A is kept (i=1), B is removed (i=0), then A and C are checked
            // again and kept, leaving [A,C].
            int i = 0;

            while (i < Context.Tasks.Count)
            {
                FileData_Verify task = Context.Tasks[i];
                bool isEntryExists = false;

                foreach (FilesGrid.FileEntry fe in filesGrid_Attached.FileEntries)
                {
                    if (task.ID == fe.ID)
                    {
                        isEntryExists = true;
                        break;
                    }
                }

                if (!isEntryExists)
                {
                    foreach (FilesGrid.FileEntry fe in filesGrid_Detached.FileEntries)
                    {
                        if (task.ID == fe.ID)
                        {
                            isEntryExists = true;
                            break;
                        }
                    }
                }

                if (isEntryExists)
                {
                    i++;
                }
                else
                {
                    Context.Tasks.Remove(task);
                    i = 0;
                }
            }

            foreach (FilesGrid.FileEntry fe in filesGrid_Attached.FileEntries)
            {
                // An entry without a row is treated as a broken grid state and raises an exception
                // instead of showing a message.
                if (fe.Row == null)
                {
                    throw new ArgumentNullException(Resources.RowIsNull);
                }

                // Each input file must still exist on disk at this point; the step stops at the
                // first one that doesn't and selects its row.
                if (!File.Exists(fe.InputFile))
                {
                    fe.Row.Selected = true;
                    MessageBox.Show(string.Format(Resources.Base_Files_InputFileNotFound, fe.InputFile), Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                // An output cell flagged as an error blocks moving on. GetOutputFile_Attached sets
                // that flag when the derived path already exists or the input lacks the default
                // sign extension.
                if (fe.OutputFile.Error)
                {
                    fe.Row.Selected = true;
                    MessageBox.Show(string.Format(Resources.Base_Files_OutputFileNotSet, fe.InputFile), Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                // The marker text set by the X button means nothing is saved. It is stored as an
                // empty OutputFile, and LoadTasks turns an empty committed output back into the
                // marker.
                if (fe.OutputFile.Text == Resources.Verify_Files_Column_AttachedNotSaveButton_Text)
                {
                    fe.OutputFile.Text = "";
                }

                // Compares this entry's output path with every other attached row. Matching rows
                // are selected and their input files listed after this entry's own, for example
                // "\"A\";\n\"B\";\n" for entry A clashing with row B.
                if (!string.IsNullOrEmpty(fe.OutputFile.Text))
                {
                    string errorList = "";

                    foreach (DataGridViewRow row in filesGrid_Attached.Rows)
                    {
                        FilesGrid.CellText ft = filesGrid_Attached.GetRowsOutputFile(row);

                        if (row != fe.Row && !ft.Error && ft.Text == fe.OutputFile.Text)
                        {
                            row.Selected = true;
                            errorList += string.Format("\"{0}\";\n", filesGrid_Attached.GetRowsInputFile(row));
                        }
                    }

                    if (!string.IsNullOrEmpty(errorList))
                    {
                        fe.Row.Selected = true;
                        errorList = string.Format("\"{0}\";\n", fe.InputFile) + errorList;
                        MessageBox.Show(string.Format(Resources.Base_Files_CheckFileEntry_OutputFilesIdentical, errorList), Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }

                // Updates the task with the same ID or adds a new one, and either way the task
                // ends up committed. Only size and output path are copied back, so a task's
                // InputFile stays as first created. The trailing flags (false, true) mark an
                // attached, committed task, matching how LoadTasks reads Detached and Commited.
                bool fileDataExists = false;

                foreach (FileData_Verify fileData in Context.Tasks)
                {
                    if (fe.ID == fileData.ID)
                    {
                        fileData.InputFileSize = fe.InputFileSize;
                        fileData.OutputFile = fe.OutputFile.Text;
                        fileData.Commited = true;
                        fileDataExists = true;
                        break;
                    }
                }

                if (!fileDataExists)
                {
                    FileData_Verify fileData = new FileData_Verify(fe.ID, fe.InputFile, fe.InputFileSize, fe.OutputFile.Text, false, true);
                    Context.Tasks.Add(fileData);
                }
            }

            // Detached entries get the same existence checks but not the duplicate-output check.
            // Clearing this grid's selection first leaves only the failing row selected.
            foreach (FilesGrid.FileEntry fe in filesGrid_Detached.FileEntries)
            {
                if (fe.Row == null)
                {
                    throw new ArgumentNullException(Resources.RowIsNull);
                }

                if (!File.Exists(fe.InputFile))
                {
                    filesGrid_Detached.ClearSelection();
                    fe.Row.Selected = true;
                    MessageBox.Show(string.Format(Resources.Base_Files_InputFileNotFound, fe.InputFile), Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                // For detached rows, the error flag means no existing file was found or chosen for
                // the output column, hence the different message.
                if (fe.OutputFile.Error)
                {
                    filesGrid_Detached.ClearSelection();
                    fe.Row.Selected = true;
                    MessageBox.Show(string.Format(Resources.Text_SourceFileNotSet), Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                bool fileDataExists = false;

                foreach (FileData_Verify fileData in Context.Tasks)
                {
                    if (fe.ID == fileData.ID)
                    {
                        fileData.InputFileSize = fe.InputFileSize;
                        fileData.OutputFile = fe.OutputFile.Text;
                        fileData.Commited = true;
                        fileDataExists = true;
                        break;
                    }
                }

                if (!fileDataExists)
                {
                    // The fifth argument is true here, so LoadTasks routes this task back to the
                    // detached grid.
                    FileData_Verify fileData = new FileData_Verify(fe.ID, fe.InputFile, fe.InputFileSize, fe.OutputFile.Text, true, true);
                    Context.Tasks.Add(fileData);
                }
            }

            // Reaching this point means every row passed; an empty task list (both grids empty)
            // still fails with a message.
            if (Context.Tasks.Count > 0)
            {
                return true;
            }

            MessageBox.Show(string.Format(Resources.Base_Files_NoFiles), Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        /// <summary>
        /// Saves the grids into Context.Tasks without any validation and always allows going back,
        /// so unfinished rows survive a trip through earlier pages.
        /// </summary>
        public override bool CanGoPreviousPage()
        {
            // Same pruning as in CanGoNextPage: tasks with no row in either grid are dropped, and
            // the scan restarts after each removal.
            int i = 0;

            while (i < Context.Tasks.Count)
            {
                FileData_Verify task = Context.Tasks[i];
                bool isEntryExists = false;

                foreach (FilesGrid.FileEntry fe in filesGrid_Attached.FileEntries)
                {
                    if (task.ID == fe.ID)
                    {
                        isEntryExists = true;
                        break;
                    }
                }

                if (!isEntryExists)
                {
                    foreach (FilesGrid.FileEntry fe in filesGrid_Detached.FileEntries)
                    {
                        if (task.ID == fe.ID)
                        {
                            isEntryExists = true;
                            break;
                        }
                    }
                }

                if (isEntryExists)
                {
                    i++;
                }
                else
                {
                    Context.Tasks.Remove(task);
                    i = 0;
                }
            }

            foreach (FilesGrid.FileEntry fe in filesGrid_Attached.FileEntries)
            {
                if (fe.Row == null)
                {
                    throw new ArgumentNullException(Resources.RowIsNull);
                }

                bool fileDataExists = false;

                foreach (FileData_Verify fileData in Context.Tasks)
                {
                    if (fe.ID == fileData.ID)
                    {
                        fileData.InputFileSize = fe.InputFileSize;
                        fileData.OutputFile = fe.OutputFile.Text;
                        // Commited follows the cell's error flag. LoadTasks later keeps a good
                        // output path as it is, but derives a fresh one for rows that had an
                        // error.
                        fileData.Commited = !fe.OutputFile.Error;
                        fileDataExists = true;
                        break;
                    }
                }

                if (!fileDataExists)
                {
                    // New tasks are stored uncommitted, so LoadTasks derives their output path
                    // again on the next Activate.
                    FileData_Verify fileData = new FileData_Verify(fe.ID, fe.InputFile, fe.InputFileSize, fe.OutputFile.Text, false, false);
                    Context.Tasks.Add(fileData);
                }
            }

            foreach (FilesGrid.FileEntry fe in filesGrid_Detached.FileEntries)
            {
                if (fe.Row == null)
                {
                    throw new ArgumentNullException(Resources.RowIsNull);
                }

                bool fileDataExists = false;

                foreach (FileData_Verify fileData in Context.Tasks)
                {
                    if (fe.ID == fileData.ID)
                    {
                        fileData.InputFileSize = fe.InputFileSize;
                        fileData.OutputFile = fe.OutputFile.Text;
                        fileData.Commited = !fe.OutputFile.Error;
                        fileDataExists = true;
                        break;
                    }
                }

                if (!fileDataExists)
                {
                    FileData_Verify fileData = new FileData_Verify(fe.ID, fe.InputFile, fe.InputFileSize, fe.OutputFile.Text, true, false);
                    Context.Tasks.Add(fileData);
                }
            }

            return true;
        }


        /// <summary>
        /// Turns Context.Tasks into entry lists for the two grids, routing each task by its
        /// Detached flag and skipping input files that Program.AllowAddFile rejects. Committed
        /// tasks keep their stored output; uncommitted ones get a freshly derived cell, with no row
        /// to read from.
        /// </summary>
        protected void LoadTasks()
        {
            List<FilesGrid.FileEntry> attachedFEL = new List<FilesGrid.FileEntry>();
            List<FilesGrid.FileEntry> detachedFEL = new List<FilesGrid.FileEntry>();

            foreach (FileData_Verify fileData in Context.Tasks)
            {
                if (Program.AllowAddFile(fileData.InputFile))
                {
                    if (fileData.Detached)
                    {
                        if (fileData.Commited)
                        {
                            detachedFEL.Add(new FilesGrid.FileEntry(fileData.ID, fileData.InputFile, fileData.InputFileSize, new FilesGrid.CellText(false, fileData.OutputFile)));
                        }
                        else
                        {
                            detachedFEL.Add(new FilesGrid.FileEntry(fileData.ID, fileData.InputFile, fileData.InputFileSize, GetOutputFile_Detached(fileData.InputFile, false, null)));
                        }
                    }
                    else
                    {
                        if (fileData.Commited)
                        {
                            // CanGoNextPage stores the no-output marker as an empty string; here
                            // an empty committed output is shown as the marker again.
                            if (string.IsNullOrEmpty(fileData.OutputFile))
                            {
                                attachedFEL.Add(new FilesGrid.FileEntry(fileData.ID, fileData.InputFile, fileData.InputFileSize, new FilesGrid.CellText(false, Resources.Verify_Files_Column_AttachedNotSaveButton_Text)));
                            }
                            else
                            {
                                attachedFEL.Add(new FilesGrid.FileEntry(fileData.ID, fileData.InputFile, fileData.InputFileSize, new FilesGrid.CellText(false, fileData.OutputFile)));
                            }
                        }
                        else
                        {
                            attachedFEL.Add(new FilesGrid.FileEntry(fileData.ID, fileData.InputFile, fileData.InputFileSize, GetOutputFile_Attached(fileData.InputFile, false, null)));
                        }
                    }
                }
            }

            // The lists are handed to the grids only after the loop, so each grid receives all its
            // entries in one assignment.
            filesGrid_Attached.FileEntries = attachedFEL;
            filesGrid_Detached.FileEntries = detachedFEL;
        }


        /// <summary>
        /// Derives the attached output cell from the input path. The input's last extension is cut
        /// off when it equals Resources.DefaultSignExtension, compared with == so case must match.
        /// For example, if that value were ".ext", "C:\d\a.txt.ext" would give "C:\d\a.txt". With
        /// FileNameOnly the result only seeds a dialog, so an existing file there is not checked.
        /// </summary>
        public static FilesGrid.CellText GetOutputFile_Attached(string InputFile, bool FileNameOnly, DataGridViewRow Row)
        {
            string ext = Path.GetExtension(InputFile);

            if (FileNameOnly) // in dialog - set default file name
            {
                if (ext == Resources.DefaultSignExtension)
                {
                    // GetExtension returns the trailing extension, so LastIndexOf finds that same
                    // occurrence at the end and Substring keeps everything before it.
                    string outputFile = InputFile.Substring(0, InputFile.LastIndexOf(ext));
                    return new FilesGrid.CellText(false, outputFile);
                }
                else
                {
                    // A non-matching extension gives an empty error cell, meaning there is no
                    // default name to propose.
                    return new FilesGrid.CellText(true, "");
                }
            }
            else
            {
                if (ext == Resources.DefaultSignExtension)
                {
                    if (Row == null)
                    {
                        string outputFile = InputFile.Substring(0, InputFile.LastIndexOf(ext));

                        // An existing file at the derived path is not reused; the cell carries a
                        // Text_FileExists error naming that path.
                        if (File.Exists(outputFile))
                        {
                            return new FilesGrid.CellText(true, string.Format(Resources.Text_FileExists, outputFile));
                        }
                        else
                        {
                            return new FilesGrid.CellText(false, outputFile);
                        }
                    }
                    else
                    {
                        // With a row, the user's current value wins unless it is empty or equal to
                        // FileRoutines.GetFilePath of the input. In that case the derivation is
                        // rerun through the Row == null path.
                        string outputFile = Row.Cells["Column_OutputFile"].Value as string;

                        if (string.IsNullOrEmpty(outputFile) || outputFile == FileRoutines.GetFilePath(InputFile))
                        {
                            return GetOutputFile_Attached(InputFile, FileNameOnly, null);
                        }
                        else
                        {
                            return new FilesGrid.CellText(false, outputFile);
                        }
                    }
                }
                else
                {
                    // An input without the default extension gets an error asking for an output
                    // file, whatever the row currently holds.
                    return new FilesGrid.CellText(true, string.Format(Resources.Text_ChooseOutputFile));
                }
            }
        }

        /// <summary>
        /// Same derivation as GetOutputFile_Attached with the existence test reversed: the derived
        /// path is accepted only if a file already exists there, and every other outcome is a
        /// Text_ChooseSourceFile error. With a row, a non-empty value other than
        /// FileRoutines.GetFilePath of the input is kept as the user's choice without checking that
        /// it exists.
        /// </summary>
        public static FilesGrid.CellText GetOutputFile_Detached(string InputFile, bool FileNameOnly, DataGridViewRow Row)
        {
            if (FileNameOnly) // in dialog - set default file name
            {
                string ext = Path.GetExtension(InputFile);

                if (ext == Resources.DefaultSignExtension)
                {
                    string outputFile = InputFile.Substring(0, InputFile.LastIndexOf(ext));
                    return new FilesGrid.CellText(false, outputFile);
                }
                else
                {
                    return new FilesGrid.CellText(true, "");
                }
            }
            else // in datagrid
            {
                // Without a row (new file or LoadTasks), only the derived path is considered.
                if (Row == null)
                {
                    string ext = Path.GetExtension(InputFile);

                    if (ext == Resources.DefaultSignExtension)
                    {
                        string outputFile = InputFile.Substring(0, InputFile.LastIndexOf(ext));

                        if (!File.Exists(outputFile))
                        {
                            return new FilesGrid.CellText(true, string.Format(Resources.Text_ChooseSourceFile));
                        }

                        return new FilesGrid.CellText(false, outputFile);
                    }
                    else
                    {
                        return new FilesGrid.CellText(true, string.Format(Resources.Text_ChooseSourceFile));
                    }
                }
                else
                {
                    // The row's current output value is read by the column name
                    // "Column_OutputFile", which must match the grid's column.
                    string outputFile = Row.Cells["Column_OutputFile"].Value as string;

                    if (string.IsNullOrEmpty(outputFile) || outputFile == FileRoutines.GetFilePath(InputFile))
                    {
                        string ext = Path.GetExtension(InputFile);

                        if (ext == Resources.DefaultSignExtension)
                        {
                            outputFile = InputFile.Substring(0, InputFile.LastIndexOf(ext));

                            if (!File.Exists(outputFile))
                            {
                                return new FilesGrid.CellText(true, string.Format(Resources.Text_ChooseSourceFile));
                            }

                            return new FilesGrid.CellText(false, outputFile);
                        }
                        else
                        {
                            return new FilesGrid.CellText(true, string.Format(Resources.Text_ChooseSourceFile));
                        }
                    }
                    else
                    {
                        return new FilesGrid.CellText(false, outputFile);
                    }
                }
            }
        }


        /// <summary>
        /// Attached output is a file to be written, so the dialog accepts file and folder names
        /// that do not exist yet.
        /// </summary>
        private void SetupOutputFileDialog_Attached(FileDialog FileDialog, DataGridViewRow Row)
        {
            FileDialog.Title = Resources.Verify_Files_SetupOutputFileDialog_Attached;
            FileDialog.CheckFileExists = false;
            FileDialog.CheckPathExists = false;
        }

        /// <summary>
        /// Detached output must be an existing file. If the grid supplies a SaveFileDialog, its
        /// overwrite prompt is turned off, since choosing an existing file is the expected case
        /// here.
        /// </summary>
        private void SetupOutputFileDialog_Detached(FileDialog FileDialog, DataGridViewRow Row)
        {
            FileDialog.Title = Resources.Verify_Files_Column_OutputFile_HeaderText;
            FileDialog.CheckFileExists = true;
            FileDialog.CheckPathExists = true;

            if (FileDialog is SaveFileDialog)
            {
                ((SaveFileDialog)FileDialog).OverwritePrompt = false;
            }
        }


        /// <summary>
        /// Handles the X button column: it replaces the row's output with the no-output marker and
        /// clears the error state. Clicks on the header row (RowIndex -1) are ignored.
        /// </summary>
        private void filesGrid_Attached_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) // no selection
            {
                return;
            }

            if (e.ColumnIndex == Column_AttachedNotSaveButton.Index) // x button - выключить вывод в файл
            {
                DataGridViewRow Row = filesGrid_Attached.Rows[e.RowIndex];
                // The row's CellText lives in the cell's Tag. It is changed in place and then
                // mirrored into the cell value and tooltip, and the fore and selection colours are
                // set back to the grid defaults.
                FilesGrid.CellText ft = Row.Cells["Column_OutputFile"].Tag as FilesGrid.CellText;

                ft.Error = false;
                ft.Text = Resources.Verify_Files_Column_AttachedNotSaveButton_Text;
                Row.Cells["Column_OutputFile"].Value = ft.Text;
                Row.Cells["Column_OutputFile"].ToolTipText = Resources.Verify_Files_Column_AttachedNotSaveButton_Text;
                Row.Cells["Column_OutputFile"].Style.ForeColor = filesGrid_Attached.RowsDefaultCellStyle.ForeColor;
                Row.Cells["Column_OutputFile"].Style.SelectionForeColor = filesGrid_Attached.RowsDefaultCellStyle.SelectionForeColor;
            }
        }

        /// <summary>
        /// Runs when a file lands in the attached grid. A file that CryptoRoutines.IsDetached
        /// reports as detached is moved: its row leaves the attached grid, and the same ID and
        /// input are added to the detached grid with an output cell from that grid's GetOutputFile.
        /// Otherwise the row, if still in the attached grid, gets its X-button tooltip and the
        /// buttons are refreshed. Any exception is shown as an add-file error naming the input.
        /// </summary>
        private void filesGrid_Attached_FileAddedEvent(object Sender, FilesGrid.FileEntry FileEntry)
        {
            // A row with a negative Index is not, or no longer, part of a grid, so there is
            // nothing to place.
            if (FileEntry.Row.Index < 0) // no selection
            {
                return;
            }

            try
            {
                if (CryptoRoutines.IsDetached(FileEntry.InputFile))
                {
                    if (filesGrid_Attached.Rows.Contains(FileEntry.Row))
                    {
                        filesGrid_Attached.Rows.Remove(FileEntry.Row);
                    }

                    if (!filesGrid_Detached.Rows.Contains(FileEntry.Row))
                    {
                        // The moved entry keeps its ID, so a task already in Context.Tasks stays
                        // matched to it.
                        filesGrid_Detached.AddFile(FileEntry.ID, FileEntry.InputFile, filesGrid_Detached.GetOutputFile(FileEntry.InputFile, false, null));
                    }
                }
                else // if not detached -> is attached
                {
                    if (!filesGrid_Attached.Rows.Contains(FileEntry.Row))
                    {
                        return;
                    }

                    FileEntry.Row.Cells["Column_AttachedNotSaveButton"].ToolTipText = Resources.Verify_Files_Column_AttachedNotSaveButton_Text;

                    EnableButtons();
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(string.Format(Resources.Text_AddFileError, FileEntry.InputFile, exc.Message), Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Handles both added files and output changes in the detached grid. For detached inputs,
        /// the Length cell gets the size of the file named in the output cell, not the input file.
        /// For example, a 2048-byte output file sets the value 2048 and a tooltip formatted by
        /// ByteConverter. Inputs that are not detached move to the attached grid with a freshly
        /// derived output, keeping their ID.
        /// </summary>
        private void filesGrid_Detached_FileAddedEvent(object Sender, FilesGrid.FileEntry FileEntry)
        {
            // A row outside any grid has Index -1, so the handler has nothing to update.
            if (FileEntry.Row.Index < 0) // no selection
            {
                return;
            }

            try
            {
                if (CryptoRoutines.IsDetached(FileEntry.InputFile))
                {
                    if (!filesGrid_Detached.Rows.Contains(FileEntry.Row))
                    {
                        return;
                    }

                    FilesGrid.CellText ft = FileEntry.Row.Cells["Column_OutputFile"].Tag as FilesGrid.CellText;

                    // An error cell names no usable file, so the Length cell is blanked instead of
                    // being measured.
                    if (ft.Error)
                    {
                        FileEntry.Row.Cells["Column_Length"].Value = "";
                        FileEntry.Row.Cells["Column_Length"].ToolTipText = "";
                    }
                    else
                    {
                        try
                        {
                            // FileInfo.Length throws for a file that does not exist; the catch
                            // below then blanks the Length cell instead of failing the add.
                            FileInfo fi = new FileInfo(ft.Text);
                            // Clamping to 0 stops the cast to ulong below from turning a negative
                            // number into a huge one.
                            long l = fi.Length < 0 ? 0 : fi.Length;
                            FileEntry.Row.Cells["Column_Length"].Value = l;
                            FileEntry.Row.Cells["Column_Length"].ToolTipText = ByteConverter.Convert((ulong)l, ByteConverter.Target.Shlwapi);
                        }
                        catch
                        {
                            FileEntry.Row.Cells["Column_Length"].Value = "";
                            FileEntry.Row.Cells["Column_Length"].ToolTipText = "";
                        }
                    }

                    EnableButtons();
                }
                else // if not detached -> is replaced
                {
                    if (filesGrid_Detached.Rows.Contains(FileEntry.Row))
                    {
                        filesGrid_Detached.Rows.Remove(FileEntry.Row);
                    }

                    if (!filesGrid_Attached.Rows.Contains(FileEntry.Row))
                    {
                        filesGrid_Attached.AddFile(FileEntry.ID, FileEntry.InputFile, filesGrid_Attached.GetOutputFile(FileEntry.InputFile, false, null));
                    }
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(string.Format(Resources.Text_AddFileError, FileEntry.InputFile, exc.Message), Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// Lets the user pick several files, routes each one by CryptoRoutines.IsDetached to the
        /// detached or attached grid under a new Guid, then sorts both grids.
        /// </summary>
        private void button_Add_Click(object sender, EventArgs e)
        {
            openFileDialog.Title = Resources.ChooseFiles_OpenFileDialog_Title;
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.Multiselect = true;
            openFileDialog.Filter = Resources.Verify_Files_FileDialog_Filter;

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                filesGrid_Attached.SuspendLayout();
                filesGrid_Detached.SuspendLayout();

                foreach (string fileName in openFileDialog.FileNames)
                {
                    // Files rejected by Program.AllowAddFile are skipped without a message; a
                    // failure on one file is reported and the loop goes on with the rest.
                    if (Program.AllowAddFile(fileName))
                    {
                        try
                        {
                            if (CryptoRoutines.IsDetached(fileName))
                            {
                                filesGrid_Detached.AddFile(Guid.NewGuid(), fileName, filesGrid_Detached.GetOutputFile(fileName, false, null));
                            }
                            else
                            {
                                filesGrid_Attached.AddFile(Guid.NewGuid(), fileName, filesGrid_Attached.GetOutputFile(fileName, false, null));
                            }
                        }
                        catch (Exception exc)
                        {
                            MessageBox.Show(string.Format(Resources.Text_AddFileError, fileName, exc.Message), Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }

                // Sorting runs once after the whole batch, and layout resumes only after that.
                filesGrid_Attached.Sort();
                filesGrid_Detached.Sort();

                filesGrid_Attached.ResumeLayout();
                filesGrid_Detached.ResumeLayout();
            }
        }

        /// <summary>
        /// Removes the selected attached rows after a Yes/No confirmation whose default is No.
        /// Matching tasks leave Context.Tasks only at the next CanGoNextPage or CanGoPreviousPage.
        /// </summary>
        private void button_Attached_Remove_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(string.Format(Resources.ChooseFiles_ConfirmRemove), Resources.MessageBox_Caption_Confirm, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                foreach (DataGridViewRow Row in filesGrid_Attached.SelectedRows)
                {
                    filesGrid_Attached.Rows.Remove(Row);
                }

                EnableButtons();
            }
        }

        /// <summary>
        /// Clears the attached grid after confirmation. The output column's ReadOnly value is
        /// saved, forced to true for the Clear and then restored, so afterwards the column has its
        /// earlier setting.
        /// </summary>
        private void button_Attached_RemoveAll_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(string.Format(Resources.ChooseFiles_ConfirmRemoveAll), Resources.MessageBox_Caption_Confirm, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                bool readOnly = filesGrid_Attached.Columns["Column_OutputFile"].ReadOnly;
                filesGrid_Attached.Columns["Column_OutputFile"].ReadOnly = true;
                filesGrid_Attached.Rows.Clear();
                filesGrid_Attached.Columns["Column_OutputFile"].ReadOnly = readOnly;

                EnableButtons();
            }
        }

        /// <summary>
        /// Same as button_Attached_Remove_Click, applied to the detached grid.
        /// </summary>
        private void button_Detached_Remove_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(string.Format(Resources.ChooseFiles_ConfirmRemove), Resources.MessageBox_Caption_Confirm, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                foreach (DataGridViewRow Row in filesGrid_Detached.SelectedRows)
                {
                    filesGrid_Detached.Rows.Remove(Row);
                }

                EnableButtons();
            }
        }

        /// <summary>
        /// Same as button_Attached_RemoveAll_Click, applied to the detached grid, including saving
        /// and restoring ReadOnly.
        /// </summary>
        private void button_Detached_RemoveAll_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(string.Format(Resources.ChooseFiles_ConfirmRemoveAll), Resources.MessageBox_Caption_Confirm, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                bool readOnly = filesGrid_Detached.Columns["Column_OutputFile"].ReadOnly;
                filesGrid_Detached.Columns["Column_OutputFile"].ReadOnly = true;
                filesGrid_Detached.Rows.Clear();
                filesGrid_Detached.Columns["Column_OutputFile"].ReadOnly = readOnly;

                EnableButtons();
            }
        }


        /// <summary>
        /// Starting to edit a cell in either grid disables every add and remove control. They stay
        /// off until EnableButtons runs again, after an output change or a selection change made
        /// outside edit mode.
        /// </summary>
        private void filesGrid_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            button_Add.Enabled = false;
            toolStripMenuItem_Attached_Add.Enabled = false;
            toolStripMenuItem_Detached_Add.Enabled = false;

            button_Attached_Remove.Enabled = false;
            toolStripMenuItem_Attached_Remove.Enabled = false;
            button_Attached_RemoveAll.Enabled = false;
            toolStripMenuItem_Attached_RemoveAll.Enabled = false;

            button_Detached_Remove.Enabled = false;
            toolStripMenuItem_Detached_Remove.Enabled = false;
            button_Detached_RemoveAll.Enabled = false;
            toolStripMenuItem_Detached_RemoveAll.Enabled = false;
        }

        /// <summary>
        /// Any output change in either grid reruns EnableButtons, which also ends the lock set by
        /// filesGrid_CellBeginEdit.
        /// </summary>
        private void filesGrid_OutputFileChangedEvent(object Sender, FilesGrid.FileEntry FileEntry)
        {
            EnableButtons();
        }

        /// <summary>
        /// Refreshes the buttons when the selection changes, but not while a cell is in edit mode,
        /// so the lock from filesGrid_CellBeginEdit holds. The handler is wired only to the two
        /// FilesGrid instances, so any other sender throws.
        /// </summary>
        private void filesGrid_SelectionChanged(object sender, EventArgs e)
        {
            FilesGrid fg = sender as FilesGrid;

            if (fg == null)
            {
                throw new Exception("Verify_Files.filesGrid_SelectionChanged: sender is not FilesGrid");
            }

            if (!fg.IsCurrentCellInEditMode)
            {
                EnableButtons();
            }
        }


        /// <summary>
        /// Resets all controls to a base state (Add on, removes off), then enables each grid's
        /// removes: Remove All when the grid has rows, Remove when it has selected rows. For
        /// example, with three unselected attached rows and an empty detached grid, only Add and
        /// the attached Remove All are on, with their menu items.
        /// </summary>
        private void EnableButtons()
        {
            button_Add.Enabled = true;
            toolStripMenuItem_Attached_Add.Enabled = true;
            toolStripMenuItem_Detached_Add.Enabled = true;

            button_Attached_Remove.Enabled = false;
            toolStripMenuItem_Attached_Remove.Enabled = false;
            button_Attached_RemoveAll.Enabled = false;
            toolStripMenuItem_Attached_RemoveAll.Enabled = false;

            button_Detached_Remove.Enabled = false;
            toolStripMenuItem_Detached_Remove.Enabled = false;
            button_Detached_RemoveAll.Enabled = false;
            toolStripMenuItem_Detached_RemoveAll.Enabled = false;

            if (filesGrid_Attached.Rows.Count > 0)
            {
                button_Attached_RemoveAll.Enabled = true;
                toolStripMenuItem_Attached_RemoveAll.Enabled = true;
            }

            if (filesGrid_Attached.SelectedRows.Count > 0)
            {
                button_Attached_Remove.Enabled = true;
                toolStripMenuItem_Attached_Remove.Enabled = true;
            }

            if (filesGrid_Detached.Rows.Count > 0)
            {
                button_Detached_RemoveAll.Enabled = true;
                toolStripMenuItem_Detached_RemoveAll.Enabled = true;
            }

            if (filesGrid_Detached.SelectedRows.Count > 0)
            {
                button_Detached_Remove.Enabled = true;
                toolStripMenuItem_Detached_Remove.Enabled = true;
            }
        }


        /// <summary>
        /// Checks every ordered pair of distinct attached rows for three clashes: the same input
        /// file, the same output path, or an output path equal to another row's input. Once a clash
        /// type is found, only that type is checked from then on, so every row in such a clash gets
        /// selected and one message is shown. For example, rows A and B sharing an input: pair
        /// (A,B) sets type 1 and selects A, then (B,A) selects B. Detached rows are not examined.
        /// </summary>
        private bool CheckFileOverwrite()
        {
            int errorType = 0;   // (1 - input file identical, 2 - output file identical, 3 - output file is entry)

            foreach (DataGridViewRow row1 in filesGrid_Attached.Rows)
            {
                string inputFile1 = filesGrid_Attached.GetRowsInputFile(row1);
                FilesGrid.CellText ft1 = filesGrid_Attached.GetRowsOutputFile(row1);

                foreach (DataGridViewRow row2 in filesGrid_Attached.Rows)
                {
                    string inputFile2 = filesGrid_Attached.GetRowsInputFile(row2);
                    FilesGrid.CellText ft2 = filesGrid_Attached.GetRowsOutputFile(row2);

                    if (row1 != row2)
                    {
                        if (errorType == 0 || errorType == 1)
                        {
                            // Paths are compared as exact strings, so "C:\a.txt" and "c:\A.TXT"
                            // count as different files here.
                            if (inputFile1 == inputFile2)
                            {
                                errorType = 1;
                                row1.Selected = true;
                            }
                        }

                        if (errorType == 0 || errorType == 2)
                        {
                            // Error cells, empty outputs and the no-output marker are not real
                            // paths, so they never count as clashing outputs.
                            if (!ft1.Error && !ft2.Error && !string.IsNullOrEmpty(ft1.Text) && ft1.Text != Resources.Verify_Files_Column_AttachedNotSaveButton_Text && ft1.Text == ft2.Text)
                            {
                                errorType = 2;
                                row1.Selected = true;
                            }
                        }

                        if (errorType == 0 || errorType == 3)
                        {
                            // Only row1's output is screened, because row2 takes part through its
                            // input path. Both rows are selected, since the clash links one row's
                            // output with the other's input.
                            if (!ft1.Error && !string.IsNullOrEmpty(ft1.Text) && ft1.Text != Resources.Verify_Files_Column_AttachedNotSaveButton_Text && ft1.Text == inputFile2)
                            {
                                errorType = 3;
                                row1.Selected = true;
                                row2.Selected = true;
                            }
                        }
                    }
                }
            }

            // Any non-zero type shows its message and returns false; true is returned only when no
            // pair clashed.
            switch (errorType)
            {
                case 1:
                    MessageBox.Show(string.Format(Resources.Text_IdenticalSignedFiles), Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                case 2:
                    MessageBox.Show(string.Format(Resources.Text_IdenticalSourceFiles), Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                case 3:
                    MessageBox.Show(string.Format(Resources.Text_IdenticalSignedSourceFiles), Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
            }

            return true;
        }
    }
}
