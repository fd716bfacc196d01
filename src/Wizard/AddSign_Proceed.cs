/*
 * Signs each queued file on a background thread and reports per-file and overall progress on the
 * wizard page. LoadTasks fills the files grid from Context.Tasks and adds a leftmost column that
 * marks detached signatures. CanGoNextPage totals the work, resets the Pass and Abort flags and
 * starts DoProceed on a new thread. DoProceed walks the tasks in order: it opens the input, the
 * output and, for detached signatures, the source file, hands them to CryptoRoutines.AddSign and
 * stores each outcome in task.Result. DoUpdateTaskProgress is the per-task progress step; it
 * advances the byte counters and returns whether work may continue.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using static SPS.Crypto.CMS;
using System.Reflection;
using SPS.UI.WinForms.BaseRoutines;

namespace LordeNix.Wizard
{
	/// <summary>
	/// Uses the Abort, Pass, Proceeded, progress counters and Context members that it does not
	/// declare itself.
	/// </summary>
	public class AddSign_Proceed : Base_Proceed<FileData_AddSign>
	{

		/// <summary>
		/// Extra grid column inserted first by LoadTasks; filesGrid_FileAddedEvent fills its cells
		/// with an icon, a tooltip and a bool Tag per row.
		/// </summary>
		private DataGridViewsRoutines.DataGridViewImageColumn_WithHeaderImage Column_Detached =
			new DataGridViewsRoutines.DataGridViewImageColumn_WithHeaderImage();

		protected override void LoadTasks()
		{
			Settings.Trace(string.Format("[{0}] > [{1}] - ",
				typeof(AddSign_Proceed).ToString(), MethodInfo.GetCurrentMethod().ToString()));
			// Layout is suspended on the grid and its containers while the column is added and the
			// headers are set, then resumed, so layout runs once.
			filesGrid.SuspendLayout();
			tableLayoutPanel.SuspendLayout();
			groupBox_Files.SuspendLayout();
			groupBox_Certificates.SuspendLayout();
			SuspendLayout();
			Column_Detached.DefaultCellStyle.BackColor = SystemColors.Control;
            Column_Detached.HeaderImage = Properties.Resources.sc_PapaerClip;
            Column_Detached.Image = Properties.Resources.EmptyIcon;
			Column_Detached.MinimumWidth = 25;
			Column_Detached.Name = "Column_Detached";
			Column_Detached.ReadOnly = true;
			Column_Detached.Resizable = DataGridViewTriState.False;
			Column_Detached.SortMode = DataGridViewColumnSortMode.Automatic;
			Column_Detached.ToolTipText = Properties.Resources.Verify_Files_Column_Detached_ToolTipText;
			Column_Detached.Width = 25;
			// Index 0 makes this the leftmost column, ahead of the grid's own columns.
			filesGrid.Columns.Insert(0, Column_Detached);
            filesGrid.Column_InputFile.HeaderText = Properties.Resources.Sign_File;
            filesGrid.Column_InputFile.ToolTipText = Properties.Resources.Sign_File;
			filesGrid.Column_Length.HeaderText = Properties.Resources.Base_Files_Column_Length_HeaderText;
			filesGrid.Column_Length.ToolTipText = Properties.Resources.Verify_Files_Column_Length_ToolTipText_Attached;
            filesGrid.Column_OutputFile.HeaderText = Properties.Resources.Text_ResultFile;
            filesGrid.Column_OutputFile.ToolTipText = Properties.Resources.Text_ResultFile;
			// Subscribed before the foreach below adds rows, so the handler is already in place
			// for each file the grid adds.
			filesGrid.FileAddedEvent += new FilesGrid.FileAddedDelegate(filesGrid_FileAddedEvent);
			filesGrid.SortCompare += new DataGridViewSortCompareEventHandler(DataGridViewsRoutines.Column_Detached_SortCompare);
			filesGrid.ResumeLayout(false);
			tableLayoutPanel.ResumeLayout(false);
			groupBox_Files.ResumeLayout(false);
			groupBox_Certificates.ResumeLayout(false);
			ResumeLayout(false);

			foreach (FileData_AddSign task in Context.Tasks)
			{
				// Rows are keyed by task.ID, which filesGrid_FileAddedEvent uses to find the task
				// again; the output cell shows task.OutputFile.
				filesGrid.AddFile(task.ID, task.InputFile, task.InputFileSize,
					new FilesGrid.CellText(false, task.OutputFile));
			}
			certificatesGrid.Certificates = FileData_AddSign.Certificates;

			Settings.Trace(string.Format("[{0}] < [{1}] - ",
				typeof(AddSign_Proceed).ToString(), MethodInfo.GetCurrentMethod().ToString()));
		}

		/// <summary>
		/// Only while Proceeded is false does this method start the work. It disables Prev, Next
		/// and Finish, leaves only Pass and Abort usable, and launches DoProceed. It returns
		/// Proceeded, which it does not set itself, so the call that starts processing returns
		/// false and the page stays.
		/// </summary>
		public override bool CanGoNextPage()
		{
			Settings.Trace(string.Format("[{0}] > [{1}] - ",
				typeof(AddSign_Proceed).ToString(), MethodInfo.GetCurrentMethod().ToString()));
			if (!Proceeded)
			{
				Context.Wizard.PrevButton.Enabled = false;
				Context.Wizard.NextButton.Enabled = false;
				Context.Wizard.FinishButton.Enabled = false;
				button_Pass.Enabled = true;
				button_Abort.Enabled = true;
				foreach (FileData_AddSign task in Context.Tasks)
				{
					// Empty files add nothing to the total.
					if (task.InputFileSize > 0)
					{
						// An attached signature with any CAdES or timestamp setting present counts
						// twice, matching the doubled CurrentFileLength in DoUpdateTaskProgress.
						// For example, a 100-byte attached file with MessageTimestamp_TSA set adds
						// 200, while the same file detached adds 100.
						if (task.Detached || ((FileData_AddSign.CAdES_ConnectionSettings == null) && (FileData_AddSign.MessageTimestamp_TSA == null) && (FileData_AddSign.SignatureTimestamp_TSA == null)))
						{
							AllFilesLength += task.InputFileSize;
						}
						else
						{
							AllFilesLength += (task.InputFileSize * 2);
						}
					}
				}
				Pass = false;
				Abort = false;
				// Signing runs off the UI thread; DoProceed reaches the page through
				// InvokeUpdateTaskProgress, InvokeUpdateFileProgress and InvokeProceedFinished.
				Thread thread = new Thread(DoProceed);
				thread.Start();
			}
			Settings.Trace(string.Format("[{0}] < [{1}] - ",
				typeof(AddSign_Proceed).ToString(), MethodInfo.GetCurrentMethod().ToString()));
			return Proceeded;
		}

		/// <summary>
		/// Per-task progress step. AllFilesDone first absorbs the previous file's
		/// CurrentFileLength, then CurrentFileLength becomes this file's weight. With files of 100
		/// and 50 bytes and no CAdES or TSA settings, AllFilesDone reads 0 at the first file and
		/// 100 at the second. Returns false once Abort is set.
		/// </summary>
		protected override bool DoUpdateTaskProgress(FileData Task)
		{
			Settings.Trace(string.Format("[{0}] > [{1}] - ",
				typeof(AddSign_Proceed).ToString(), MethodInfo.GetCurrentMethod().ToString()));
			FileData_AddSign task = Task as FileData_AddSign;
			AllFilesDone += CurrentFileLength;
			if (task != null)
			{
				// Same weighting rule as in CanGoNextPage, so the per-file lengths add up to
				// AllFilesLength.
				if (task.Detached || (FileData_AddSign.CAdES_ConnectionSettings == null) && (FileData_AddSign.MessageTimestamp_TSA == null) && (FileData_AddSign.SignatureTimestamp_TSA == null))
				{
					CurrentFileLength = task.InputFileSize;
				}
				else
				{
					CurrentFileLength = task.InputFileSize * 2;    // Еще метка времени
				}
				label_FileName.Text = task.InputFile;
			}
			else
			{
				// Tasks of another FileData type are weighted by their size alone.
				CurrentFileLength = Task.InputFileSize;
				label_FileName.Text = Task.InputFile;
			}
			Settings.Trace(string.Format("[{0}] < [{1}] - ",
				typeof(AddSign_Proceed).ToString(), MethodInfo.GetCurrentMethod().ToString()));
			return !Abort;
		}

		/// <summary>
		/// Runs on the worker thread. Each stage (open input, open output, open source for
		/// detached, sign) runs only while Result.State is still None. The first failing stage
		/// records Error, and every later stage is skipped. A task whose state is not None on entry
		/// is not processed at all.
		/// </summary>
		protected override void DoProceed()
		{
			Settings.Trace(string.Format("[{0}] > [{1}] - ",
				typeof(AddSign_Proceed).ToString(), MethodInfo.GetCurrentMethod().ToString()));
            // The overall result stays OK unless the run is aborted at a task boundary; errors on
            // single files appear only in their own Result.
            ProceedResult pResult = new ProceedResult(ProceedState.OK, Properties.Resources.AllDone);

			foreach (FileData_AddSign task in Context.Tasks)
			{
				Settings.Trace(string.Format("[{0}] | [{1}] - [task.InputFile = {2}]",
					typeof(AddSign_Proceed).ToString(), MethodInfo.GetCurrentMethod().ToString(), task.InputFile));
				DateTime procStart = DateTime.Now;
				// Checked before each task. On abort the loop ends, the remaining tasks keep their
				// current state, and InvokeProceedFinished still runs.
				if (Abort || !InvokeUpdateTaskProgress(task))
				{
					pResult.State = ProceedState.Abort;
					task.ProceedTime = DateTime.Now - procStart;
					break;
				}
				Base64BinaryStream source = null;
				if (task.Result.State == ProceedState.None)
				{
					try
					{
                        // An opening failure becomes this task's error instead of stopping the
                        // loop.
                        source = new Base64BinaryStream(new FileStream(task.InputFile, FileMode.Open, FileAccess.Read), Base64BinaryStream.ConvertType.ToBinary);
					}
					catch (Exception exc)
					{
						task.Result.State = ProceedState.Error;
						task.Result.Message = string.Format(Properties.Resources.Sign_Proceed_InputFileError, exc.Message);
					}
				}
				string outputFile = task.OutputFile;
				Base64BinaryStream destination = null;
				if (task.Result.State == ProceedState.None)
				{
					try
					{
						// Signing in place writes to a temp file, since the input is still open
						// for reading; the result is copied over the input after the streams are
						// closed.
						if (task.InputFile == task.OutputFile)
						{
							outputFile = System.IO.Path.GetTempFileName();
						}
						// FileData_AddSign.Base64 chooses Base64 or binary output.
						destination = 
							new Base64BinaryStream(new FileStream(outputFile, FileMode.Create, FileAccess.Write), FileData_AddSign.Base64 ? Base64BinaryStream.ConvertType.ToBase64 : Base64BinaryStream.ConvertType.ToBinary);
					}
					catch (Exception exc)
					{
						task.Result.State = ProceedState.Error;
						task.Result.Message = string.Format(Properties.Resources.Sign_Proceed_OutputFileError, task.OutputFile, exc.Message);
					}
				}
				HashDataStream hashDataStream = null;
				if (task.Result.State == ProceedState.None)
				{
					// Only detached signatures read SourceFile, through HashDataStream with the
					// signing certificates; for attached ones hashDataStream stays null.
					if (task.Detached)
					{
						try 
						{
							hashDataStream = new HashDataStream(new FileStream(task.SourceFile, FileMode.Open, FileAccess.Read), FileData_AddSign.Certificates);
						}
						catch(Exception exc)
						{
                            task.Result.State = ProceedState.Error;
                            task.Result.Message = string.Format(Properties.Resources.Text_OpenSourceFileError, task.SourceFile, exc.Message);
						}
					}
				}
				if (task.Result.State == ProceedState.None)
				{
					try
					{
						// InvokeUpdateFileProgress is passed as the progress callback for the
						// bytes of this file.
						CryptoRoutines.AddSign(source, destination, hashDataStream, 
							FileData_AddSign.Certificates, FileData_AddSign.X509IncludeOption, 
							FileData_AddSign.MessageTimestamp_TSA, FileData_AddSign.SignatureTimestamp_TSA,
							FileData_AddSign.CAdES_ConnectionSettings,
							InvokeUpdateFileProgress);
						task.Result.State = ProceedState.OK;
						task.Result.Message = string.Format(Properties.Resources.Proceed_OK_ResultSavedInFile, task.OutputFile);
					}
					catch (OperationCanceledException)
					{
						// A cancellation marks only this task as aborted and clears Pass; the loop
						// moves on to the next task.
						task.Result.State = ProceedState.Abort;
						task.Result.Message = string.Format(Properties.Resources.Proceed_Pass);
						Pass = false;
					}
					catch (Exception exc)
					{
						task.Result.State = ProceedState.Error;
						task.Result.Message = string.Format(Properties.Resources.Proceed_Error, exc.Message);
					}
				}
				// Only the streams that were actually opened are closed, whatever the outcome.
				if (source != null)
				{
					source.Close();
				}
				if (destination != null)
				{
					destination.Close();
					if ((task.Result.State == ProceedState.Abort) || (task.Result.State == ProceedState.Error))
					{
						// On failure the partial output is removed: the separate output file, or the
						// temp file when the output is the input. The input itself is never deleted here.
						try
						{
							System.IO.File.Delete(outputFile);
						}
						catch
						{
						}
					}
					else
					{
						if (task.InputFile == task.OutputFile)
						{
							// The result is copied over the input, so a file that cannot be written
							// keeps its original and the failure is this file's error.
							try
							{
								System.IO.File.Copy(outputFile, task.InputFile, true);
							}
							catch (Exception exc)
							{
								task.Result.State = ProceedState.Error;
								task.Result.Message = string.Format(Properties.Resources.Sign_Proceed_OutputFileError, task.OutputFile, exc.Message);
							}
							// The temp file is removed whether or not the copy succeeded.
							System.IO.File.Delete(outputFile);
						}
					}
				}
				if (hashDataStream != null)
				{
					hashDataStream.Close();
				}
				// ProceedTime covers opening, signing and cleanup of this task.
				task.ProceedTime = DateTime.Now - procStart;
				// Times under one second are logged as one second.
				Settings.Trace(string.Format("[{0}] | [{1}] - [task.InputFile = {2}], [task.ProceedTime = {3}], [task.Result.State = {4}], [task.Result.Message = {5}]",
					typeof(AddSign_Proceed).ToString(), MethodInfo.GetCurrentMethod().ToString(),
					task.InputFile,
					TimeSpanRoutines.ToString((int)task.ProceedTime.TotalSeconds == 0 ? new TimeSpan(0, 0, 1) : task.ProceedTime, "HH:mm:ss"),
					EnumRoutines.GetVariantName(task.Result.State),
					task.Result.Message));
			}
			InvokeProceedFinished(pResult);
			Settings.Trace(string.Format("[{0}] < [{1}] - ",
				typeof(AddSign_Proceed).ToString(), MethodInfo.GetCurrentMethod().ToString()));
		}

		/// <summary>
		/// Finds the task whose ID matches the new row and fills that row's Column_Detached cell;
		/// the Tag holds task.Detached as a bool.
		/// </summary>
		private void filesGrid_FileAddedEvent(object Sender, FilesGrid.FileEntry FileEntry)
		{
			FileData_AddSign task = null;
			for (int i = 0; i < Context.Tasks.Count; i++)
			{
				task = Context.Tasks[i];
				if (task.ID == FileEntry.ID)
					break;
			}
			if (task == null)
				throw new Exception(Properties.Resources.TaskIsNull);
			FileEntry.Row.Cells["Column_Detached"].Value = task.Detached ?
                Properties.Resources.EmptyIcon : Properties.Resources.sc_PapaerClip;
			FileEntry.Row.Cells["Column_Detached"].ToolTipText = task.Detached ?
                Properties.Resources.Verify_Files_Detached_ToolTipText : Properties.Resources.Verify_Files_Attached_ToolTipText;
			FileEntry.Row.Cells["Column_Detached"].Tag = task.Detached;
		}
	}

}
