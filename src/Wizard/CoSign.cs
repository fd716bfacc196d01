/*
 * Co-signing pages for a file wizard. The proceed page adds a marker column showing whether each
 * file is attached or detached, then lists the tasks and the co-sign certificates. When the user
 * moves on, it marks eligible tasks as waiting, weights their sizes for progress and starts a
 * worker thread. That thread co-signs each waiting file and writes the result to its output file,
 * using a temporary file when the output path is the input path. The results page adds the same
 * marker column. The progress counters and the Pass and Abort flags are shared between the UI
 * calls and the worker thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Threading;
using SPS.Crypto;
using static SPS.Crypto.CMS;
using SPS.UI.WinForms.BaseRoutines;

namespace LordeNix.Wizard
{
	/// <summary>
	/// Proceed page for co-signing; each task is a FileData_CoSign taken from Context.Tasks.
	/// </summary>
	public class CoSign_Proceed : Base_Proceed<FileData_CoSign>
	{
		#region Implementation

		/// <summary>
		/// Builds the marker column and grid headers while layout is suspended, then fills the
		/// grid. The FileAddedEvent handler is attached before any AddFile call, so it can set the
		/// marker cell for rows added here.
		/// </summary>
		protected override void LoadTasks()
		{
			Settings.Trace(String.Format("[{0}] > [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType, MethodBase.GetCurrentMethod()));

			filesGrid.SuspendLayout();
			tableLayoutPanel.SuspendLayout();
			groupBox_Files.SuspendLayout();
			groupBox_Certificates.SuspendLayout();
			SuspendLayout();

			Column_Detached.DefaultCellStyle.BackColor = SystemColors.Control;
			Column_Detached.HeaderImage = global::LordeNix.Properties.Resources.sc_PapaerClip;
			Column_Detached.Image = global::LordeNix.Properties.Resources.EmptyIcon;
			Column_Detached.MinimumWidth = 25;
			Column_Detached.Name = "Column_Detached";
			Column_Detached.ReadOnly = true;
			Column_Detached.Resizable = DataGridViewTriState.False;
			Column_Detached.SortMode = DataGridViewColumnSortMode.Automatic;
			Column_Detached.ToolTipText = Properties.Resources.Verify_Files_Column_Detached_ToolTipText;
			Column_Detached.Width = 25;
			// Inserting at index 0 puts the marker column before the grid's own columns.
			filesGrid.Columns.Insert(0, Column_Detached);

			filesGrid.Column_InputFile.HeaderText = Properties.Resources.Sign_File;
			filesGrid.Column_InputFile.ToolTipText = filesGrid.Column_InputFile.HeaderText;
			filesGrid.Column_Length.HeaderText = Properties.Resources.Base_Files_Column_Length_HeaderText;
			filesGrid.Column_Length.ToolTipText = Properties.Resources.Verify_Files_Column_Length_ToolTipText_Attached;
			filesGrid.Column_OutputFile.HeaderText = Properties.Resources.Text_ResultFile;
			filesGrid.Column_OutputFile.ToolTipText = filesGrid.Column_OutputFile.HeaderText;
			filesGrid.FileAddedEvent += new FilesGrid.FileAddedDelegate(filesGrid_FileAddedEvent);
			// Sorting on the marker column goes through a shared comparer instead of the default
			// cell comparison.
			filesGrid.SortCompare += DataGridViewsRoutines.Column_Detached_SortCompare;

			filesGrid.ResumeLayout(false);
			tableLayoutPanel.ResumeLayout(false);
			groupBox_Files.ResumeLayout(false);
			groupBox_Certificates.ResumeLayout(false);
			ResumeLayout(false);

			// The task ID passed here is the key filesGrid_FileAddedEvent uses to find the task
			// again.
			foreach (FileData_CoSign Task in Context.Tasks)
			{
				filesGrid.AddFile(Task.ID, Task.InputFile, Task.InputFileSize, new FilesGrid.CellText(false, Task.OutputFile));
			}

			certificatesGrid.Certificates = FileData_CoSign.CoSignCertificates;

			Settings.Trace(String.Format("[{0}] < [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType, MethodBase.GetCurrentMethod()));
		}

		/// <summary>
		/// Does the setup work only while Proceeded is false: it disables wizard navigation,
		/// prepares the tasks, totals the progress length and starts the worker. It returns
		/// Proceeded, so the page stays open until processing has finished.
		/// </summary>
		public override Boolean CanGoNextPage()
		{
			Settings.Trace(String.Format("[{0}] > [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType, MethodBase.GetCurrentMethod()));

			if (!Proceeded)
			{
				Context.Wizard.PrevButton.Enabled = false;
				Context.Wizard.NextButton.Enabled = false;
				Context.Wizard.FinishButton.Enabled = false;
				button_Pass.Enabled = true;
				button_Abort.Enabled = true;

				foreach (FileData_CoSign Task in Context.Tasks)
				{
					// Only tasks that are OK and have at least one checked signature become Wait;
					// DoProceed skips every other task.
					if (Task.Result.State == ProceedState.OK && Task.CheckedSignatures.Count > 0)
						Task.Result.State = ProceedState.Wait;
					if (Task.InputFileSize > 0)
					{
						// Progress weight: a task counts once when it is detached, or when no
						// CAdES or TSA setting is present; otherwise it counts twice. For example,
						// an attached 10 MB file with a TSA set adds 20 MB, and a detached one
						// adds 10 MB. This test must stay the same as the one in
						// DoUpdateTaskProgress, or the totals will not match.
						if ((Task.Detached) || ((FileData_CoSign.CAdES_ConnectionSettings == null) && (FileData_CoSign.MessageTimestamp_TSA == null) && (FileData_CoSign.SignatureTimestamp_TSA == null)))
						{
							AllFilesLength += Task.InputFileSize;
						}
						else
						{
							AllFilesLength += Task.InputFileSize * 2;
						}
					}
				}

				// The flags are cleared before the thread starts, so a stale Pass or Abort cannot
				// stop the new run.
				Pass = false;
				Abort = false;

				(new Thread(DoProceed)).Start();
			}

			Settings.Trace(String.Format("[{0}] < [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType, MethodBase.GetCurrentMethod()));

			return Proceeded;
		}

		/// <summary>
		/// Called as each task begins. It first adds the previous task's weighted length to
		/// AllFilesDone, then sets CurrentFileLength for the new task with the same weighting as
		/// CanGoNextPage. Returning false tells the caller to stop because Abort is set.
		/// </summary>
		protected override Boolean DoUpdateTaskProgress(FileData Task)
		{
			Settings.Trace(String.Format("[{0}] > [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType, MethodBase.GetCurrentMethod()));

			FileData_CoSign TaskX = Task as FileData_CoSign;

			AllFilesDone += CurrentFileLength;

			if (TaskX != null)
			{
				if ((TaskX.Detached) || ((FileData_CoSign.CAdES_ConnectionSettings == null) && (FileData_CoSign.MessageTimestamp_TSA == null) && (FileData_CoSign.SignatureTimestamp_TSA == null)))
				{
					CurrentFileLength = TaskX.InputFileSize;
				}
				else
				{
					CurrentFileLength = TaskX.InputFileSize * 2;
				}

				label_FileName.Text = TaskX.InputFile;
			}
			else
			{
				// A task that is not a FileData_CoSign gets its plain size as its weight.
				CurrentFileLength = Task.InputFileSize;
				label_FileName.Text = Task.InputFile;
			}

			Settings.Trace(String.Format("[{0}] < [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType, MethodBase.GetCurrentMethod()));

			return !Abort;
		}

		/// <summary>
		/// Runs on the worker thread. Each phase for a task (open input, open output, open source,
		/// co-sign) runs only while the task's state is still None, so the first failure skips the
		/// later phases. The streams that did open are still closed afterwards.
		/// </summary>
		protected override void DoProceed()
		{
			Settings.Trace(String.Format("[{0}] > [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType, MethodBase.GetCurrentMethod()));

			ProceedResult Result = new ProceedResult(ProceedState.OK, Properties.Resources.AllDone);

			foreach (FileData_CoSign Task in Context.Tasks)
			{
				Settings.Trace(String.Format("[{0}] | [{1}] - [task.InputFile = {2}]", MethodBase.GetCurrentMethod().DeclaringType, MethodBase.GetCurrentMethod(), Task.InputFile));

				DateTime StartTime = DateTime.Now;

				if (Task.Result.State == ProceedState.Wait)
				{
					#region Proceed

					#region Invoke update progress

					// None marks the task as in progress; every later phase checks for it.
					Task.Result.State = ProceedState.None;

					// An abort here ends the whole loop, leaves the remaining tasks in Wait, and
					// sets the overall result to Abort.
					if (Abort || !InvokeUpdateTaskProgress(Task))
					{
						Result.State = ProceedState.Abort;
						Task.ProceedTime = DateTime.Now - StartTime;
						break;
					}

					#endregion

					#region Open input file

					Base64BinaryStream InputStream = null;

					if (Task.Result.State == ProceedState.None)
					{
						try
						{
							FileStream IStream = new FileStream(Task.InputFile, FileMode.Open, FileAccess.Read);
							InputStream = new Base64BinaryStream(IStream, Base64BinaryStream.ConvertType.ToBinary);
						}
						catch (Exception Ex)
						{
							Task.Result.State = ProceedState.Error;
							Task.Result.Message = String.Format(Properties.Resources.Sign_Proceed_InputFileError, Ex.Message);
						}
					}

					#endregion

					#region Open output stream

					String OutputFile = Task.OutputFile;
					Base64BinaryStream OutputTempStream = null;

					if (Task.Result.State == ProceedState.None)
					{
						try
						{
							// When the input is also the output, the result goes to a temporary
							// file so that the input is not truncated while it is still being
							// read.
							if (Task.InputFile == Task.OutputFile)
							{
								OutputFile = Path.GetTempFileName();
							}

							FileStream OStream = new FileStream(OutputFile, FileMode.Create, FileAccess.Write);
							// The output encoding depends on the shared Base64 setting.
							OutputTempStream = new Base64BinaryStream(OStream, FileData_CoSign.Base64 ? Base64BinaryStream.ConvertType.ToBase64 : Base64BinaryStream.ConvertType.ToBinary);
						}
						catch (Exception Ex)
						{
							Task.Result.State = ProceedState.Error;
							Task.Result.Message = String.Format(Properties.Resources.Sign_Proceed_OutputFileError, Task.OutputFile, Ex.Message);
						}
					}

					#endregion

					#region Open source file

					FileStream SourceStream = null;

					// Only detached signatures need the separate source file; for attached ones
					// SourceStream stays null.
					if ((Task.Result.State == ProceedState.None) && (Task.Detached))
					{
						try
						{
							SourceStream = new FileStream(Task.SourceFile, FileMode.Open, FileAccess.Read);
						}
						catch (Exception Ex)
						{
							Task.Result.State = ProceedState.Error;
							Task.Result.Message = String.Format(Properties.Resources.Text_OpenSourceFileError, Task.SourceFile, Ex.Message);
						}
					}

					#endregion

					#region CoSign

					if (Task.Result.State == ProceedState.None)
					{
						try
						{
							// Adds signatures with the chosen certificates and timestamp settings,
							// and reports byte progress through InvokeUpdateFileProgress.
							CryptoRoutines.CoSign(InputStream,
												  OutputTempStream,
												  SourceStream,
												  Task.HCRYPTMSG,
												  Task.Certificates,
												  FileData_CoSign.CoSignCertificates,
												  FileData_CoSign.X509IncludeOption,
												  Task.Signatures,
												  Task.CheckedSignatures,
												  FileData_CoSign.MessageTimestamp_TSA,
												  FileData_CoSign.SignatureTimestamp_TSA,
												  FileData_CoSign.CAdES_ConnectionSettings,
												  new ProgressNotifier(InvokeUpdateFileProgress));
							Task.Result.State = ProceedState.OK;
							Task.Result.Message = String.Format(Properties.Resources.Proceed_OK_ResultSavedInFile, Task.OutputFile);
						}
						catch (OperationCanceledException)
						{
							Task.Result.State = ProceedState.Abort;
							Task.Result.Message = String.Format(Properties.Resources.Proceed_Pass);
							Pass = false;
						}
						catch (Exception Ex)
						{
							Task.Result.State = ProceedState.Error;
							Task.Result.Message = String.Format(Properties.Resources.Proceed_Error, Ex.Message);
						}
					}

					#endregion

					#region Close streams

					// Streams are closed whatever the outcome, so that the output can be deleted
					// or copied below.
					if (InputStream != null)
					{
						InputStream.Close();
					}

					if (OutputTempStream != null)
					{
						OutputTempStream.Close();

						// On failure or abort, the output is removed: a separate output file, or the
						// temp file when the output is the input, whose original is left in place.
						if ((Task.Result.State == ProceedState.Abort) || (Task.Result.State == ProceedState.Error))
						{
							try
							{
								File.Delete(OutputFile);
							}
							catch
							{
							}
						}
						else if (Task.InputFile == Task.OutputFile)
						{
							// Copy the temp result over the original only after the streams are
							// closed and the signing succeeded; a file that cannot be written keeps
							// its original and the failure is this file's error.
							try
							{
								File.Copy(OutputFile, Task.InputFile, true);
							}
							catch (Exception Ex)
							{
								Task.Result.State = ProceedState.Error;
								Task.Result.Message = String.Format(Properties.Resources.Sign_Proceed_OutputFileError, Task.OutputFile, Ex.Message);
							}
							// The temporary file is removed whether or not the copy succeeded.
							File.Delete(OutputFile);
						}
					}

					if (SourceStream != null)
					{
						SourceStream.Close();
					}

					#endregion

					Task.ProceedTime = DateTime.Now - StartTime;

					// A run shorter than one second is logged as 00:00:01.
					Settings.Trace(String.Format("[{0}] | [{1}] - [task.InputFile = {2}], [task.ProceedTime = {3}], [task.Result.State = {4}], [task.Result.Message = {5}]",
						MethodBase.GetCurrentMethod().DeclaringType,
						MethodBase.GetCurrentMethod(),
						Task.InputFile,
						TimeSpanRoutines.ToString(((int)Task.ProceedTime.TotalSeconds == 0) ? new TimeSpan(0, 0, 1) : Task.ProceedTime, "HH:mm:ss"),
						EnumRoutines.GetVariantName(Task.Result.State),
						Task.Result.Message));

					#endregion
				}
			}

			// The overall result stays OK even when some tasks failed; it changes only when the
			// loop is aborted. Per-task outcomes stay in each Task.Result.
			InvokeProceedFinished(Result);

			Settings.Trace(String.Format("[{0}] < [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType, MethodBase.GetCurrentMethod()));
		}

		/// <summary>
		/// Finds the task whose ID matches the added row by a linear search, then sets that row's
		/// marker cell.
		/// </summary>
		private void filesGrid_FileAddedEvent(Object Sender, FilesGrid.FileEntry FileEntry)
		{
			FileData_CoSign Task = null;
			for (Int32 i = 0; i < Context.Tasks.Count; i++)
			{
				if ((Task = Context.Tasks[i]).ID == FileEntry.ID)
				{
					break;
				}
			}
			if (Task == null)
			{
				throw new Exception(Properties.Resources.TaskIsNull);
			}

			// A detached task shows the empty icon and an attached one shows the paper clip. The
			// Tag keeps the flag as a Boolean next to the image.
			FileEntry.Row.Cells["Column_Detached"].Value = Task.Detached ? global::LordeNix.Properties.Resources.EmptyIcon : global::LordeNix.Properties.Resources.sc_PapaerClip;
			FileEntry.Row.Cells["Column_Detached"].ToolTipText = Task.Detached ? Properties.Resources.Verify_Files_Detached_ToolTipText : Properties.Resources.Verify_Files_Attached_ToolTipText;
			FileEntry.Row.Cells["Column_Detached"].Tag = Task.Detached;
		}

		/// <summary>
		/// One column instance per page; LoadTasks inserts it into filesGrid.
		/// </summary>
		private DataGridViewsRoutines.DataGridViewImageColumn_WithHeaderImage Column_Detached = new DataGridViewsRoutines.DataGridViewImageColumn_WithHeaderImage();

		#endregion
	}

	/// <summary>
	/// Results page that shows the same attached/detached marker for each finished co-sign task.
	/// </summary>
	class CoSign_Results : Base_Results<FileData_CoSign>
	{
		#region Implementation

		/// <summary>
		/// Fills the marker cell of one result row, using the same icon, tooltip and Tag mapping as
		/// the proceed page. It throws when the task is not a FileData_CoSign or the row is null.
		/// </summary>
		protected override void LoadTask(FileData Task, DataGridViewRow Row)
		{
			FileData_CoSign TaskX = Task as FileData_CoSign;
			if ((TaskX == null) || (Row == null))
			{
				throw new ArgumentNullException("task == null || Row == null");
			}

			if (TaskX.Detached)
			{
				Row.Cells["Column_Detached"].Value = Properties.Resources.EmptyIcon;
				Row.Cells["Column_Detached"].ToolTipText = Properties.Resources.Verify_Files_Detached_ToolTipText;
			}
			else
			{
				Row.Cells["Column_Detached"].Value = Properties.Resources.sc_PapaerClip;
				Row.Cells["Column_Detached"].ToolTipText = Properties.Resources.Verify_Files_Attached_ToolTipText;
			}

			Row.Cells["Column_Detached"].Tag = TaskX.Detached;
		}

		/// <summary>
		/// The column is inserted before base.LoadTasks() runs, so any row filled by that code
		/// already has a Column_Detached cell for LoadTask to set.
		/// </summary>
		protected override void LoadTasks()
		{
			Column_Detached.DefaultCellStyle.BackColor = SystemColors.Control;
			Column_Detached.HeaderImage = global::LordeNix.Properties.Resources.sc_PapaerClip;
			Column_Detached.Image = global::LordeNix.Properties.Resources.EmptyIcon;
			Column_Detached.MinimumWidth = 25;
			Column_Detached.Name = "Column_Detached";
			Column_Detached.ReadOnly = true;
			Column_Detached.Resizable = DataGridViewTriState.False;
			Column_Detached.SortMode = DataGridViewColumnSortMode.Automatic;
			Column_Detached.ToolTipText = Properties.Resources.Verify_Files_Column_Detached_ToolTipText;
			Column_Detached.Width = 25;
			dataGridView.Columns.Insert(0, Column_Detached);

			base.LoadTasks();
		}

		/// <summary>
		/// Marker column for the results grid, set up and inserted in LoadTasks.
		/// </summary>
		private DataGridViewsRoutines.DataGridViewImageColumn_WithHeaderImage Column_Detached = new DataGridViewsRoutines.DataGridViewImageColumn_WithHeaderImage();

		#endregion
	}
}
