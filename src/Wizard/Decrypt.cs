/*
 * Implements the three decryption wizard pages: file selection, processing and results. All three
 * read and write the shared Context.Tasks list of FileData_Decrypt. The selection page keeps that
 * list in step with its file grid: it adds a task for each new grid entry, drops tasks whose entry
 * was removed, and derives default output names by stripping the encrypted-file extension. The
 * processing page decrypts each task's input through a Base64BinaryStream into its output file
 * with task.Certificate, recording state, message and elapsed time on the task. The results page
 * shows those outcomes and lets the user open the output file or its folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Security.Cryptography.Xml;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using LordeNix.Properties;
using SPS.Crypto;
using SPS.UI.WinForms.Wizard;
using System.IO;
using SPS.UI.WinForms;
using SPS.UI.WinForms.BaseRoutines;

namespace LordeNix.Wizard
{
	#region Decrypt_Files

	/// <summary>
	/// File-selection page for decryption; its constructor plugs output-name, dialog and
	/// input-check callbacks into the shared grid.
	/// </summary>
	public class Decrypt_Files: Base_Files<LordeNix.FileData_Decrypt>
	{
		/// <summary>
		/// Runs when the user moves forward. It validates overwrites and every grid entry, then
		/// brings Context.Tasks into line with the grid before CheckTasks gives the final verdict;
		/// any failed check returns false and keeps the user on this page.
		/// </summary>
		public override Boolean CanGoNextPage()
		{
			chooseFiles.filesGrid.ClearSelection();

			if (!CheckFileOverwrite()) return false;

			// Синхронизация Context.Tasks
			{
				// A removal restarts the scan at index 0 instead of keeping i. For example, with
				// tasks [A,B,C] and B gone from the grid, i reaches 1, B is removed, i resets to 0
				// and A and C are checked again, so the loop ends only once every remaining task
				// has a grid entry.
				for (Int32 i = 0; i < Context.Tasks.Count; )
				{
					FileData_Decrypt fileData = Context.Tasks[i];

					Boolean found = false;
					// Each lookup is a linear scan over all grid entries, so the sync costs about
					// tasks × entries ID comparisons.
					foreach (FilesGrid.FileEntry fe in chooseFiles.filesGrid.FileEntries)
						if (fileData.ID == fe.ID)
						{
							found = true;
							break;
						}

					if (found) i++;
					else
					{
						Context.Tasks.Remove(fileData);
						i = 0;
					}
				}
			}

			Boolean taskExists;

			foreach (FilesGrid.FileEntry fe in chooseFiles.filesGrid.FileEntries)
			{
				// A failing entry returns here, after the entries before it have already been
				// merged into Context.Tasks below.
				if (!CheckFileEntry(fe, true)) return false;

				taskExists = false;

				// A matching task takes only the entry's size and output path, so any other fields
				// already set on the task are kept.
				foreach (FileData_Decrypt fileData in Context.Tasks)
					if (fe.ID == fileData.ID)
					{
						fileData.InputFileSize = fe.InputFileSize;
						fileData.OutputFile = fe.OutputFile.Text;

						taskExists = true;
						break;
					}

				// An entry with no task of the same ID becomes a new task built from the grid
				// values, with null as the final constructor argument.
				if (!taskExists)
				{
					FileData_Decrypt _task = new FileData_Decrypt(fe.ID, fe.InputFile, fe.InputFileSize, fe.OutputFile.Text, null);
					Context.Tasks.Add(_task);
				}
			}

			// CheckTasks runs only after the task list matches the grid.
			return CheckTasks();
		}

		/// <summary>
		/// Runs the same synchronisation as CanGoNextPage but skips the overwrite check and ignores
		/// each entry check's result (passed false), so going back is never blocked and the page's
		/// edits are still kept in Context.Tasks.
		/// </summary>
		public override Boolean CanGoPreviousPage()
		{
			// Синхронизация Context.Tasks
			{
				for (Int32 i = 0; i < Context.Tasks.Count; )
				{
					FileData_Decrypt data = Context.Tasks[i];

					Boolean found = false;
					foreach (FilesGrid.FileEntry fileEntry in chooseFiles.filesGrid.FileEntries)
						if (data.ID == fileEntry.ID)
						{
							found = true;
							break;
						}

					if (found) i++;
					else
					{
						Context.Tasks.Remove(data);
						i = 0;
					}
				}
			}

			Boolean taskExists;

			foreach (FilesGrid.FileEntry fe in chooseFiles.filesGrid.FileEntries)
			{
				CheckFileEntry(fe, false);

				taskExists = false;

				foreach (FileData_Decrypt fileData in Context.Tasks)
					if (fe.ID == fileData.ID)
					{
						fileData.InputFileSize = fe.InputFileSize;
						fileData.OutputFile = fe.OutputFile.Text;

						taskExists = true;
						break;
					}

				if (!taskExists)
				{
					FileData_Decrypt _task = new FileData_Decrypt(fe.ID, fe.InputFile, fe.InputFileSize, fe.OutputFile.Text, null);
					Context.Tasks.Add(_task);
				}
			}

			return true;
		}

		/// <summary>
		/// The first CellText argument is false when the text is a usable path and true when it is
		/// a message or empty. For example, if DefaultEncryptExtension were .X, input
		/// C:\d\report.txt.X would give the path C:\d\report.txt.
		/// </summary>
		public static FilesGrid.CellText GetOutputFile(String InputFile, Boolean FileNameOnly, DataGridViewRow Row)
		{
			String inputFileExt = Path.GetExtension(InputFile);

			// FileNameOnly only strips the extension, with no existence check and no row override;
			// any other extension gives empty text flagged true.
			if (FileNameOnly)
			{
				if (inputFileExt == Resources.DefaultEncryptExtension)
				{
					// Path.GetExtension returns only the final extension, which sits at the end of
					// the path, so LastIndexOf cuts exactly that suffix. The == comparison above
					// is case-sensitive.
					String outputFile = InputFile.Substring(0, InputFile.LastIndexOf(inputFileExt));
					return new FilesGrid.CellText(false, outputFile);
				}
				return new FilesGrid.CellText(true, "");
			}

			if (inputFileExt == Resources.DefaultEncryptExtension)
			{
				if (Row == null)
				{
					String outputFile = InputFile.Substring(0, InputFile.LastIndexOf(inputFileExt));
					// If the stripped path already exists, the cell shows the file-exists message,
					// flagged true, instead of the path.
					if (File.Exists(outputFile))
						return new FilesGrid.CellText(true, String.Format(Resources.Text_FileExists, outputFile));
					else
						return new FilesGrid.CellText(false, outputFile);
				}
				else
				{	// Проверяем наличие пользовательского имени выходного файла
					String userOutputFile = Row.Cells["Column_OutputFile"].Value as String;

					// если пользователь не задал имя выходного файла или задал тот же путь с тем же именем, без расширения
					if (String.IsNullOrEmpty(userOutputFile) || userOutputFile == FileRoutines.GetFilePath(InputFile))
						return GetOutputFile(InputFile, FileNameOnly, null);

					// An empty value, or one equal to the input's directory, falls back to the
					// derived name through the Row == null branch, including its existence check.
					// Any other user value is accepted as-is without that check.
					return new FilesGrid.CellText(false, userOutputFile);
				}
			}
			// An input without the encrypted-file extension gets a prompt text flagged true
			// instead of a path.
			return new FilesGrid.CellText(true, String.Format(Resources.Text_ChooseOutputFile));
		}

		/// <summary>
		/// Turns off the dialog's file and path existence checks so that an output file which does
		/// not exist yet can be chosen.
		/// </summary>
		void SetupOutputFileDialog(FileDialog FileDialog, DataGridViewRow Row)
		{
			FileDialog.Title = Resources.Decrypt_Files_SetupOutputFileDialog;
			FileDialog.CheckFileExists = false;
			FileDialog.CheckPathExists = false;
		}

		void SetupInputFileDialog(FileDialog FileDialog)
		{
			FileDialog.Filter = Resources.Decrypt_Files_FileDialog_Filter;
		}

		/// <summary>
		/// Routes the grid's output naming, input checking and dialog setup to this class's
		/// methods, and hides the Base64 option, which this page does not use.
		/// </summary>
		public Decrypt_Files()
		{
			chooseFiles.filesGrid.Column_InputFile.HeaderText = Resources.Encrypt_File;
			chooseFiles.filesGrid.Column_InputFile.ToolTipText = Resources.Encrypt_File;
			chooseFiles.filesGrid.Column_Length.HeaderText = Resources.Base_Files_Column_Length_HeaderText;
			chooseFiles.filesGrid.Column_Length.ToolTipText = Resources.Decrypt_Files_Column_Length_ToolTipText;
			chooseFiles.filesGrid.Column_OutputFile.HeaderText = Resources.Decrypt_File;
			chooseFiles.filesGrid.Column_OutputFile.ToolTipText = Resources.Decrypt_File;

			chooseFiles.filesGrid.OutputFileButtonToolTip = Resources.Decrypt_Files_GetOutputFileButtonToolTip;

			chooseFiles.filesGrid.GetOutputFile = new FilesGrid.GetOutputFileDelegate(GetOutputFile);
			chooseFiles.filesGrid.SetupOutputFileDialog = new FilesGrid.SetupOutputFileDialogDelegate(SetupOutputFileDialog);
			chooseFiles.filesGrid.CheckInputFile = new FilesGrid.CheckInputFileDelegate(CheckInputFile);
			chooseFiles.SetupInputFileDialog = new ChooseFiles.SetupInputFileDialogDelegate(SetupInputFileDialog);

			m_CheckBox_Base64.Visible = false;
		}

		/// <summary>
		/// Rebuilds the grid entries from Context.Tasks. A task's stored output path is kept if
		/// set; otherwise one is derived without a row.
		/// </summary>
		protected override void LoadTasks()
		{
			List<FilesGrid.FileEntry> fileEntries = new List<FilesGrid.FileEntry>(Context.Tasks.Count);

			foreach (FileData fd in Context.Tasks)
			{
				// Files that Program.AllowAddFile rejects, or for which GetIssuerSerials returns
				// null, get no row.
				if (!Program.AllowAddFile(fd.InputFile)) continue;

				List<X509IssuerSerial> issuerSerials = CryptoRoutines.GetIssuerSerials(fd.InputFile);

				if (issuerSerials != null)
				{
					if (String.IsNullOrEmpty(fd.OutputFile))
						fileEntries.Add(new FilesGrid.FileEntry(fd.ID, fd.InputFile, fd.InputFileSize, GetOutputFile(fd.InputFile, false, null)));
					else
						fileEntries.Add(new FilesGrid.FileEntry(fd.ID, fd.InputFile, fd.InputFileSize, new FilesGrid.CellText(false, fd.OutputFile)));
				}
			}

			// Assigning the whole list replaces the grid's entries. Tasks skipped above stay in
			// Context.Tasks until the next page transition syncs them away.
			chooseFiles.filesGrid.FileEntries = fileEntries;
		}

		/// <summary>
		/// Applies the same test as LoadTasks: only a null issuer-serial list rejects the file, so
		/// an empty list still passes.
		/// </summary>
		Boolean CheckInputFile(String InputFile)
		{
			List<X509IssuerSerial> issuerSerials = CryptoRoutines.GetIssuerSerials(InputFile);

			if (issuerSerials == null) return false;
			return true;
		}
	}

	#endregion Decrypt_Files

	#region Decrypt_Proceed

	/// <summary>
	/// Processing page for decryption. LoadTasks lists the tasks with an extra certificate column,
	/// and DoProceed does the decryption.
	/// </summary>
	public class Decrypt_Proceed: LordeNix.Wizard.Base_Proceed<LordeNix.FileData_Decrypt>
	{
		protected override void LoadTasks()
		{
			Settings.Trace( String.Format( "[{0}] > [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString() ) );

			((System.ComponentModel.ISupportInitialize)this.filesGrid).BeginInit();

			// Column setup runs between the grid's BeginInit and EndInit, so the grid takes the
			// changes as one batch.
			Column_Certificate.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			Column_Certificate.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Control;
			Column_Certificate.FillWeight = 50F;
			Column_Certificate.HeaderText = Resources.Text_Certificate;
			Column_Certificate.Name = "Column_Certificate";
			Column_Certificate.ReadOnly = true;
			Column_Certificate.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			Column_Certificate.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			Column_Certificate.ToolTipText = Resources.Text_Certificate;

			filesGrid.Column_InputFile.HeaderText = Resources.Encrypt_File;
			filesGrid.Column_InputFile.ToolTipText = Resources.Encrypt_File;
			filesGrid.Column_Length.HeaderText = Resources.Base_Files_Column_Length_HeaderText;
			filesGrid.Column_Length.ToolTipText = Resources.Decrypt_Files_Column_Length_ToolTipText;
			filesGrid.Column_OutputFile.HeaderText = Resources.Decrypt_File;
			filesGrid.Column_OutputFile.ToolTipText = Resources.Decrypt_File;

			// The certificate column is appended after the built-in columns, and rows below
			// address it by its Name.
			filesGrid.Columns.Add(Column_Certificate);

			((System.ComponentModel.ISupportInitialize)(this.filesGrid)).EndInit();

			tableLayoutPanel.RowStyles[1].SizeType = SizeType.Absolute;
			tableLayoutPanel.RowStyles[1].Height = 0F;

			groupBox_Certificates.Visible = false;

			Int32 rowIndex;

			foreach (FileData_Decrypt task in Context.Tasks)
			{
				rowIndex = filesGrid.AddFile(task.ID, task.InputFile, new FilesGrid.CellText( false, task.OutputFile) );
				// Only the CN component of the certificate subject is shown; task.Certificate must
				// be non-null here, since it is dereferenced.
				filesGrid.Rows[rowIndex].Cells[Column_Certificate.Name].Value = SPS.Crypto.Helper.GetNameComponent(task.Certificate.Subject, "CN");
			}

			Settings.Trace( String.Format( "[{0}] < [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString() ) );
		}

		DataGridViewTextBoxColumn Column_Certificate = new DataGridViewTextBoxColumn();

		/// <summary>
		/// Processes Context.Tasks in order. Each task goes through three stages: open input, open
		/// output, decrypt. Each stage runs only while the task's state is still None, so the first
		/// failure skips the rest for that task. The overall result stays OK unless the loop stops;
		/// per-task errors are recorded only on the tasks.
		/// </summary>
		protected override void DoProceed()
		{
			Settings.Trace( String.Format( "[{0}] > [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString() ) );

			ProceedResult proceedResult = new ProceedResult(ProceedState.OK, Resources.AllDone);

			foreach (FileData_Decrypt task in Context.Tasks)
			{
				Settings.Trace( String.Format( "[{0}] | [{1}] - [task.InputFile = {2}]", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString(), task.InputFile ) );

				DateTime fileProceedStart = DateTime.Now;

				// A stop checks Abort, or InvokeUpdateTaskProgress returning false, before each
				// task. The current task gets its elapsed time, later tasks are left untouched,
				// and the overall state becomes Abort.
				if (Abort || !InvokeUpdateTaskProgress(task))
				{
					proceedResult.State = ProceedState.Abort;
					task.ProceedTime = DateTime.Now - fileProceedStart;
					break;
				}

				FileStream inputFile = null;

				// A task whose state is not None on entry is neither opened nor decrypted, but it
				// still gets a new ProceedTime and a trace line.
				if (task.Result.State == ProceedState.None)
				{
					try
					{
						inputFile = new FileStream(task.InputFile, FileMode.Open, FileAccess.Read);
					}
					catch (Exception exc)
					{
						task.Result.State = ProceedState.Error;
						task.Result.Message = String.Format(Resources.Decrypt_Proceed_InputFileError, exc.Message);
					}
				}

				FileStream outputFile = null;

				if (task.Result.State == ProceedState.None)
				{
					try
					{
						// FileMode.Create replaces any existing file at the output path.
						outputFile = new FileStream(task.OutputFile, FileMode.Create, FileAccess.Write);
					}
					catch (Exception exc)
					{
						task.Result.State = ProceedState.Error;
						task.Result.Message = String.Format(Resources.Decrypt_Proceed_OutputFileError, task.OutputFile, exc.Message);
					}
				}

				if (task.Result.State == ProceedState.None)
				{
					try
					{
						// The input is decoded through Base64BinaryStream in ToBinary mode, and
						// the decrypted content is streamed into outputFile while progress goes to
						// InvokeUpdateFileProgress.
						Base64BinaryStream bbs = new Base64BinaryStream(inputFile, Base64BinaryStream.ConvertType.ToBinary);
						SPS.Crypto.CMS.ProgressNotifier progressNotify = new SPS.Crypto.CMS.ProgressNotifier(InvokeUpdateFileProgress);
                        SPS.Crypto.CMS.Decrypt(task.Certificate, bbs, outputFile, progressNotify);
                        bbs.Close();

						task.Result.State = ProceedState.OK;
						task.Result.Message = String.Format(Resources.Proceed_OK_ResultSavedInFile, task.OutputFile);
					}
					catch (OperationCanceledException)
					{
						// A cancellation marks only this task as Abort and clears Pass; the loop
						// moves on to the next task, and the overall state is not changed here.
						task.Result.State = ProceedState.Abort;
						task.Result.Message = String.Format(Resources.Proceed_Pass);
						this.Pass = false;
					}
					catch (Exception exc)
					{
						task.Result.State = ProceedState.Error;
						task.Result.Message = String.Format(Resources.Proceed_Error, exc.Message);
					}
				}

				if (inputFile != null) inputFile.Close();

				if (outputFile != null)
				{
					outputFile.Close();

					// Failed or aborted tasks lose their partial output file; a failure to delete
					// is ignored so the loop continues.
					if (task.Result.State == ProceedState.Abort || task.Result.State == ProceedState.Error)
						try
						{
							File.Delete(task.OutputFile);
						}
						catch { }
				}

				task.ProceedTime = DateTime.Now - fileProceedStart;

				// Times under one whole second are logged as one second. For example, 0.4 s gives
				// TotalSeconds cast to 0, so a one-second TimeSpan is formatted instead.
				Settings.Trace( String.Format( "[{0}] | [{1}] - [task.InputFile = {2}], [task.ProceedTime = {3}], [task.Result.State = {4}], [task.Result.Message = {5}]", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString(), task.InputFile, (Int32)task.ProceedTime.TotalSeconds == 0 ? TimeSpanRoutines.ToString(new TimeSpan(0, 0, 1), "HH:mm:ss") : TimeSpanRoutines.ToString(task.ProceedTime, "HH:mm:ss"), EnumRoutines.GetVariantName(task.Result.State), task.Result.Message ) );
			}

			// Reported once after the loop, including when a stop has broken out of it.
			InvokeProceedFinished(proceedResult);

			Settings.Trace( String.Format( "[{0}] < [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString() ) );
		}
	}

	#endregion Decrypt_Proceed

	#region Decrypt_Results

	/// <summary>
	/// Results page. Rows with state OK get a clickable output link and an open-folder cell.
	/// </summary>
	class Decrypt_Results: Base_Results<FileData_Decrypt>
	{
		protected override void LoadTasks()
		{
			dataGridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(dataGridView_CellContentClick);
			dataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(dataGridView_CellPainting);

			Column_InputFile.HeaderText = Resources.Encrypt_File;
			Column_InputFile.ToolTipText = Resources.Encrypt_File;
			Column_OutputFile.HeaderText = Resources.Decrypt_File;
			Column_OutputFile.ToolTipText = Resources.Decrypt_File;

			Column_OpenFolder.Visible = true;
			Column_OpenFolder.ToolTipText = Resources.Text_OpenDecryptFileFolder;

			foreach (FileData_Decrypt task in Context.Tasks)
			{
				Int32 index = dataGridView.Rows.Add();

				DataGridViewRow row = dataGridView.Rows[index];
				row.Tag = task.ID;
				row.Cells[Column_InputFile.Index].Value = task.InputFile;

				// Abort and None share the abort label, so a task that was never reached because
				// of an earlier stop shows as aborted; an unknown state throws.
				switch (task.Result.State)
				{
					case ProceedState.OK:
						// The cast expects the output column to hold DataGridViewLinkCell_ColorFix
						// cells. Only OK rows get an output value, and CellPainting relies on the
						// empty cell of other rows to hide their folder button.
						DataGridViewsRoutines.DataGridViewLinkCell_ColorFix cell = row.Cells[Column_OutputFile.Index] as DataGridViewsRoutines.DataGridViewLinkCell_ColorFix;
						cell.Value = task.OutputFile;
						cell.LinkEnabled = true;
						if (!String.IsNullOrEmpty(task.OutputFile)) row.Cells[Column_OpenFolder.Index].ToolTipText = Resources.Text_OpenDecryptFileFolder;
						row.Cells[Column_Result.Index].Value = Resources.Text_Success;
						break;
					case ProceedState.Error:
						row.Cells[Column_Result.Index].Style.ForeColor = DataGridViewsRoutines.ErrorForeColor;
						row.Cells[Column_Result.Index].Style.SelectionForeColor = DataGridViewsRoutines.ErrorSelectionForeColor;
						row.Cells[Column_Result.Index].Value = Resources.Text_Error;
						break;
					case ProceedState.Abort:
					case ProceedState.None:
						row.Cells[Column_Result.Index].Style.ForeColor = DataGridViewsRoutines.ErrorForeColor;
						row.Cells[Column_Result.Index].Style.SelectionForeColor = DataGridViewsRoutines.ErrorSelectionForeColor;
						row.Cells[Column_Result.Index].Value = Resources.Text_Abort;
						break;
					default:
						throw new NotSupportedException(Resources.NotSupportedProceedState);
				}
				row.Cells[Column_ProceedTime.Index].Value = TimeSpanRoutines.ToString(task.ProceedTime, "HH:mm:ss");
			}
		}

		/// <summary>
		/// Clicks on the header row are ignored. Clicks act only for tasks with state OK and a
		/// non-empty output path.
		/// </summary>
		void dataGridView_CellContentClick(Object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0) return;

			DataGridViewRow row = dataGridView.Rows[e.RowIndex];

			FileData_Decrypt fileData = GetTask(row) as FileData_Decrypt;
			if (fileData.Result.State != ProceedState.OK || String.IsNullOrEmpty(fileData.OutputFile)) return;

			if (e.ColumnIndex == Column_OutputFile.Index)
			{
				Control control = sender as Control;
				if (control != null)
				{
					// Mouse capture is released before the launched program takes focus.
					control.Capture = false;

					// Tries to open the file with its associated program; if that throws, the Open
					// With dialog is tried, and a failure there is swallowed.
					try
					{
						ProcessStartInfo info = new ProcessStartInfo();
						info.FileName = fileData.OutputFile;
						info.UseShellExecute = true;
						Process.Start(info);
					}
					catch
					{
						try
						{
							FileRoutines.OpenWithDialog(fileData.OutputFile);
						}
						catch { }
					}
				}
			}

			if (e.ColumnIndex == Column_OpenFolder.Index)
			{
				ProcessStartInfo psi = null;
				// Открываем папку с выделенным файлом.
				try
				{
					// Explorer's /select switch opens the containing folder with the output file
					// highlighted. The quotes keep paths with spaces intact, and any launch error
					// is swallowed.
					psi = new ProcessStartInfo("Explorer");
					psi.UseShellExecute = false;
					psi.Arguments = "/select,\"" + fileData.OutputFile + "\"";
					Process.Start(psi);
				}
				catch { } finally
				{
					if (psi != null) psi = null;
				}
			}
		}

		/// <summary>
		/// In the folder column, rows with an empty output cell are painted with background, border
		/// and focus only, plus the selection background when selected. This leaves out the button
		/// content, and e.Handled stops the default painting.
		/// </summary>
		void dataGridView_CellPainting(Object sender, DataGridViewCellPaintingEventArgs e)
		{
			if (e.RowIndex < 0) return;

			if (e.ColumnIndex == Column_OpenFolder.Index)
			{
				DataGridViewRow row = dataGridView.Rows[e.RowIndex];

				if (String.IsNullOrEmpty(row.Cells["Column_OutputFile"].Value as String))
				{
					e.Paint(e.ClipBounds,
								DataGridViewPaintParts.Background |
								((e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected ?
								  DataGridViewPaintParts.SelectionBackground :
								  DataGridViewPaintParts.Border) |
								DataGridViewPaintParts.Focus |
								DataGridViewPaintParts.Border);
					e.Handled = true;
				}
			}
		}
	}

	#endregion Decrypt_Results
}
