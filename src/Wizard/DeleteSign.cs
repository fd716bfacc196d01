/*
 * Runs the processing and results pages of the 'delete signature' wizard. The processing page adds
 * a signature-type column to its file grid, marks eligible tasks as waiting and starts DoProceed
 * on a separate thread. For each waiting task, DoProceed opens the signed file, the output file
 * and, for a detached signature, the source file, then calls CryptoRoutines.DeleteSign and records
 * the task's state and message. Progress is weighted in bytes: an attached signature counts its
 * file twice and a detached one once, both in the total and in each task's step. The results page
 * shows the same signature-type column next to the base results.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using SPS.UI;
using SPS.Crypto;
using static SPS.Crypto.CMS;
using SPS.UI.WinForms.BaseRoutines;

namespace LordeNix.Wizard
{
	/// <summary>
	/// Класс советника проверки относящейся к процессу страницы 'Удаление ЭЦП'.
	/// </summary>
	public class DeleteSign_Proceed : Base_Proceed<FileData_DeleteSign>
	{
		/// <summary>
		/// Вывод таблицы задач.
		/// </summary>
		protected override void LoadTasks()
		{
			Settings.Trace(string.Format("[{0}] > [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString()));

			// Layout is suspended while the column is inserted and the certificate row is
			// collapsed, and it is resumed before any rows are added.
			this.filesGrid.SuspendLayout();
			this.tableLayoutPanel.SuspendLayout();
			this.groupBox_Files.SuspendLayout();
			this.groupBox_Certificates.SuspendLayout();
			this.SuspendLayout();

			// The column shows a paper clip for attached signatures and an empty icon for detached
			// ones. Its header image is the paper clip, and a fixed width of 25 with resizing off
			// keeps it icon-sized.
			this.Column_Detached.DefaultCellStyle.BackColor = SystemColors.Control;
			this.Column_Detached.HeaderImage = LordeNix.Properties.Resources.sc_PapaerClip;
			this.Column_Detached.Image = LordeNix.Properties.Resources.EmptyIcon;
			this.Column_Detached.MinimumWidth = 25;
			this.Column_Detached.Name = "Column_Detached";
			this.Column_Detached.ReadOnly = true;
			this.Column_Detached.Resizable = DataGridViewTriState.False;
			this.Column_Detached.SortMode = DataGridViewColumnSortMode.Automatic;
			this.Column_Detached.ToolTipText = LordeNix.Properties.Resources.Verify_Files_Column_Detached_ToolTipText;
			this.Column_Detached.Width = 25;
			// Inserting at index 0 makes the signature-type column the first column of the grid.
			this.filesGrid.Columns.Insert(0, Column_Detached);

			this.filesGrid.Column_InputFile.HeaderText = LordeNix.Properties.Resources.Sign_File;
			this.filesGrid.Column_InputFile.ToolTipText = LordeNix.Properties.Resources.Sign_File;
			this.filesGrid.Column_Length.HeaderText = LordeNix.Properties.Resources.Base_Files_Column_Length_HeaderText;
			this.filesGrid.Column_Length.ToolTipText = LordeNix.Properties.Resources.Verify_Files_Column_Length_ToolTipText_Attached;
			this.filesGrid.Column_OutputFile.HeaderText = LordeNix.Properties.Resources.Text_ResultFile;
			this.filesGrid.Column_OutputFile.ToolTipText = LordeNix.Properties.Resources.Text_ResultFile;
			// The handler is attached before the AddFile loop below, so every row that loop adds
			// gets its signature-type cell filled.
			this.filesGrid.FileAddedEvent += new FilesGrid.FileAddedDelegate(filesGrid_FileAddedEvent);
			this.filesGrid.SortCompare += new DataGridViewSortCompareEventHandler(DataGridViewsRoutines.Column_Detached_SortCompare);

			// The certificates row gets an absolute height of zero and its group box is hidden, so
			// this page shows only the file list.
			this.tableLayoutPanel.RowStyles[1].SizeType = SizeType.Absolute;
			this.tableLayoutPanel.RowStyles[1].Height = 0f;
			this.groupBox_Certificates.Visible = false;

			this.filesGrid.ResumeLayout(false);
			this.tableLayoutPanel.ResumeLayout(false);
			this.groupBox_Files.ResumeLayout(false);
			this.groupBox_Certificates.ResumeLayout(false);
			this.ResumeLayout(false);

			// Each task is added with its ID, which filesGrid_FileAddedEvent uses to find the task
			// again.
			foreach (FileData_DeleteSign Current in Context.Tasks)
				this.filesGrid.AddFile(Current.ID, Current.InputFile, Current.InputFileSize, new FilesGrid.CellText(false, Current.OutputFile));

			Settings.Trace(string.Format("[{0}] < [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString()));
		}

		/// <summary>
		/// Проверка возможности перехода на следующую страницу; запуск обработки.
		/// </summary>
		/// <returns> Признак завершения обработки. </returns>
		public override bool CanGoNextPage()
		{
			Settings.Trace(string.Format("[{0}] > [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString()));

			// The setup and the worker thread start only while Proceeded is false; otherwise the
			// method just returns Proceeded.
			if (!Proceeded)
			{
				// Navigation is locked while the worker runs, leaving only Pass and Abort usable.
				Context.Wizard.PrevButton.Enabled = false;
				Context.Wizard.NextButton.Enabled = false;
				Context.Wizard.FinishButton.Enabled = false;
				this.button_Pass.Enabled = true;
				this.button_Abort.Enabled = true;

				foreach (FileData_DeleteSign Current in Context.Tasks)
				{
					// Only tasks that are OK and have at least one checked signature become Wait;
					// DoProceed skips every other task.
					if (Current.Result.State == ProceedState.OK && Current.CheckedSignatures.Count > 0)
						Current.Result.State = ProceedState.Wait;
					// AllFilesLength adds every task with a positive size and weights attached
					// signatures double: a 100-byte detached file adds 100, while a 100-byte
					// attached one adds 200.
					if (Current.InputFileSize > 0L)
					{
						if (Current.Detached)
							AllFilesLength += Current.InputFileSize;
						else
							AllFilesLength += Current.InputFileSize * 2;
					}
				}

				// Both flags are cleared before the thread starts, so a request left over from an
				// earlier run cannot stop the new one.
				Pass = false;
				Abort = false;

				// DoProceed runs on its own thread, and this method returns without waiting for
				// it.
				Thread ProceedThread = new Thread(new ThreadStart(DoProceed));
				ProceedThread.Start();
			}

			Settings.Trace(string.Format("[{0}] < [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString()));
			return Proceeded;
		}

		/// <summary>
		/// Обновление прогресса при переходе к очередной задаче.
		/// </summary>
		/// <param name="Task"> Абстрактная задача. </param>
		/// <returns> Признак продолжения обработки. </returns>
		protected override bool DoUpdateTaskProgress(FileData Task)
		{
			Settings.Trace(string.Format("[{0}] > [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString()));

			FileData_DeleteSign Current = Task as FileData_DeleteSign;
			if (Current != null) {
				// The previous task's bytes are added to AllFilesDone before CurrentFileLength is
				// replaced, so AllFilesDone counts only finished tasks. The weights match those
				// summed in CanGoNextPage.
				if (Current.Detached)
				{
					AllFilesDone += CurrentFileLength;
					CurrentFileLength = Current.InputFileSize;
					this.label_FileName.Text = Current.InputFile;
				} else
				{
					AllFilesDone += CurrentFileLength;
					CurrentFileLength = Current.InputFileSize * 2;
					this.label_FileName.Text = Current.InputFile;
				}
			}
			else {
				// Tasks of any other FileData type count their size once.
				AllFilesDone += CurrentFileLength;
				CurrentFileLength = Task.InputFileSize;
				this.label_FileName.Text = Task.InputFile;
			}

			Settings.Trace(string.Format("[{0}] < [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString()));
			// Returning false tells DoProceed to stop the whole run.
			return !Abort;
		}

		/// <summary>
		/// Выполнение удаления подписей для всех задач.
		/// </summary>
		protected override void DoProceed()
		{
			Settings.Trace(string.Format("[{0}] > [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString()));

			// TotalResult stays OK unless the run is aborted; an error on a single task is kept
			// only in that task's own result.
			ProceedResult TotalResult = new ProceedResult(ProceedState.OK, LordeNix.Properties.Resources.AllDone);

			foreach (FileData_DeleteSign Current in Context.Tasks)
			{
				Settings.Trace(string.Format("[{0}] | [{1}] - [task.InputFile = {2}]", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString(), Current.InputFile));

				DateTime StartTime = DateTime.Now;
				// Tasks that CanGoNextPage did not set to Wait are skipped.
				if (Current.Result.State != ProceedState.Wait)
					continue;

				// None marks the task as in progress. Each step below runs only while the state is
				// still None, so the first failure keeps its message and the remaining steps are
				// skipped.
				Current.Result.State = ProceedState.None;
				// On abort the loop breaks and leaves later tasks untouched, and TotalResult
				// becomes Abort.
				if (Abort || !InvokeUpdateTaskProgress(Current))
				{
					TotalResult.State = ProceedState.Abort;
					Current.ProceedTime = DateTime.Now - StartTime;
					break;
				}

				// Открытие подписанного файла.
				Base64BinaryStream InputStream = null;
				if (Current.Result.State == ProceedState.None)
				{
					try
					{
						FileStream InputFileStream = new FileStream(Current.InputFile, FileMode.Open, FileAccess.Read);
						// The signed input is read through a stream that converts to binary.
						InputStream = new Base64BinaryStream(InputFileStream, Base64BinaryStream.ConvertType.ToBinary);
					}
					catch (Exception ex)
					{
						Current.Result.State = ProceedState.Error;
						Current.Result.Message = string.Format(LordeNix.Properties.Resources.Sign_Proceed_InputFileError, ex.Message);
					}
				}

				// Создание результирующего файла.
				string OutputPath = Current.OutputFile;
				Base64BinaryStream OutputStream = null;
				if (Current.Result.State == ProceedState.None)
				{
					try
					{
						// When input and output are the same path, the result goes to a temporary
						// file first and is copied over the input later, and only if the task
						// succeeds.
						if (Current.InputFile == Current.OutputFile)
							OutputPath = Path.GetTempFileName();
						// The output is written as Base64 or as binary, depending on the shared
						// FileData_DeleteSign.Base64 setting.
						OutputStream = new Base64BinaryStream(new FileStream(OutputPath, FileMode.Create, FileAccess.Write), FileData_DeleteSign.Base64 ? Base64BinaryStream.ConvertType.ToBase64 : Base64BinaryStream.ConvertType.ToBinary);
					}
					catch (Exception ex)
					{
						Current.Result.State = ProceedState.Error;
						Current.Result.Message = string.Format(LordeNix.Properties.Resources.Sign_Proceed_OutputFileError, Current.OutputFile, ex.Message);
					}
				}

				// Открытие исходного файла для отделённой подписи.
				FileStream SourceStream = null;
				// Only a detached signature needs the original data file, which is opened from
				// SourceFile.
				if (Current.Result.State == ProceedState.None && Current.Detached)
				{
					try
					{
						SourceStream = new FileStream(Current.SourceFile, FileMode.Open, FileAccess.Read);
					}
					catch (Exception ex)
					{
						Current.Result.State = ProceedState.Error;
						Current.Result.Message = string.Format(LordeNix.Properties.Resources.Text_OpenSourceFileError, Current.SourceFile, ex.Message);
					}
				}

				// Удаление подписей.
				if (Current.Result.State == ProceedState.None)
				{
					try
					{
						// Progress within the file is reported through InvokeUpdateFileProgress.
						CryptoRoutines.DeleteSign(InputStream, OutputStream, SourceStream, Current.HCRYPTMSG, Current.IssuerSerials, Current.Certificates, Current.Signatures, Current.CheckedSignatures, new ProgressNotifier(InvokeUpdateFileProgress));
						Current.Result.State = ProceedState.OK;
						Current.Result.Message = string.Format(LordeNix.Properties.Resources.Proceed_OK_ResultSavedInFile, Current.OutputFile);
					}
					catch (OperationCanceledException)
					{
						// Cancellation skips only this file: the file is recorded as Abort, Pass
						// is reset so the next file is processed normally, and the loop goes on.
						Current.Result.State = ProceedState.Abort;
						Current.Result.Message = string.Format(LordeNix.Properties.Resources.Proceed_Pass);
						Pass = false;
					}
					catch (Exception ex)
					{
						Current.Result.State = ProceedState.Error;
						Current.Result.Message = string.Format(LordeNix.Properties.Resources.Proceed_Error, ex.Message);
					}
				}

				// The input is closed before the copy below, which may overwrite the same path.
				if (InputStream != null)
					InputStream.Close();

				if (OutputStream != null)
				{
					OutputStream.Close();
					// A failed or aborted output, whether temporary or final, is deleted, and any
					// failure to delete it is ignored.
					if (Current.Result.State == ProceedState.Abort || Current.Result.State == ProceedState.Error)
					{
						try
						{
							File.Delete(OutputPath);
						}
						catch
						{
						}
					}
					else if (Current.InputFile == Current.OutputFile)
					{
						// The result is copied over the original only on success, so a failed or
						// aborted file keeps its original contents, and so does a file that cannot
						// be written, whose failure is this file's error.
						try
						{
							File.Copy(OutputPath, Current.InputFile, true);
						}
						catch (Exception ex)
						{
							Current.Result.State = ProceedState.Error;
							Current.Result.Message = string.Format(LordeNix.Properties.Resources.Sign_Proceed_OutputFileError, Current.OutputFile, ex.Message);
						}
						// The temporary file is removed whether or not the copy succeeded.
						File.Delete(OutputPath);
					}
				}

				if (SourceStream != null)
					SourceStream.Close();

				Current.ProceedTime = DateTime.Now - StartTime;
				// The trace shows any duration under one second as one second.
				Settings.Trace(string.Format("[{0}] | [{1}] - [task.InputFile = {2}], [task.ProceedTime = {3}], [task.Result.State = {4}], [task.Result.Message = {5}]",
					MethodBase.GetCurrentMethod().DeclaringType.ToString(),
					MethodBase.GetCurrentMethod().ToString(),
					Current.InputFile,
					TimeSpanRoutines.ToString((int)Current.ProceedTime.TotalSeconds == 0 ? new TimeSpan(0, 0, 1) : Current.ProceedTime, "HH:mm:ss"),
					EnumRoutines.GetVariantName(Current.Result.State),
					Current.Result.Message));
			}

			// This call is reached both after the last task and after a break on abort.
			InvokeProceedFinished(TotalResult);

			Settings.Trace(string.Format("[{0}] < [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString()));
		}

		/// <summary>
		/// Заполнение колонки типа подписи при добавлении файла в таблицу.
		/// </summary>
		/// <param name="Sender"> Источник события. </param>
		/// <param name="FileEntry"> Добавленная запись. </param>
		private void filesGrid_FileAddedEvent(object Sender, FilesGrid.FileEntry FileEntry)
		{
			FileData_DeleteSign CurrentTask = null;
			// Tasks are searched by ID in list order, and the loop stops at the first match.
			for (int Index = 0; Index < Context.Tasks.Count; Index++)
			{
				if ((CurrentTask = Context.Tasks[Index]).ID == FileEntry.ID)
					break;
			}
			if (CurrentTask == null)
				throw new Exception(LordeNix.Properties.Resources.TaskIsNull);

			// Detached signatures show the empty icon and attached ones show the paper clip, while
			// the Tag holds the flag itself as a bool.
			FileEntry.Row.Cells["Column_Detached"].Value = CurrentTask.Detached ? LordeNix.Properties.Resources.EmptyIcon : LordeNix.Properties.Resources.sc_PapaerClip;
			FileEntry.Row.Cells["Column_Detached"].ToolTipText = CurrentTask.Detached ? LordeNix.Properties.Resources.Verify_Files_Detached_ToolTipText : LordeNix.Properties.Resources.Verify_Files_Attached_ToolTipText;
			FileEntry.Row.Cells["Column_Detached"].Tag = CurrentTask.Detached;
		}


		/// <summary>
		/// Колонка типа подписи.
		/// </summary>
		private DataGridViewsRoutines.DataGridViewImageColumn_WithHeaderImage Column_Detached = new DataGridViewsRoutines.DataGridViewImageColumn_WithHeaderImage();
	}

	/// <summary>
	/// Класс советника результирующей страницы 'Удаление ЭЦП'.
	/// </summary>
	internal class DeleteSign_Results : Base_Results<FileData_DeleteSign>
	{
		/// <summary>
		/// Заполнение строки таблицы по задаче удаления подписи.
		/// </summary>
		/// <param name="Task"> Абстрактная задача. </param>
		/// <param name="Row"> Строка таблицы. </param>
		protected override void LoadTask(FileData Task, DataGridViewRow Row)
		{
			// The exception is thrown for a null row and also for a task that is not a
			// FileData_DeleteSign, because the cast then yields null.
			FileData_DeleteSign CurrentTask = Task as FileData_DeleteSign;
			if (CurrentTask == null || Row == null)
				throw new ArgumentNullException("task == null || Row == null");

			if (CurrentTask.Detached)
			{
				Row.Cells["Column_Detached"].Value = LordeNix.Properties.Resources.EmptyIcon;
				Row.Cells["Column_Detached"].ToolTipText = LordeNix.Properties.Resources.Verify_Files_Detached_ToolTipText;
			}
			else
			{
				Row.Cells["Column_Detached"].Value = LordeNix.Properties.Resources.sc_PapaerClip;
				Row.Cells["Column_Detached"].ToolTipText = LordeNix.Properties.Resources.Verify_Files_Attached_ToolTipText;
			}
			// The Tag holds the detached flag as a bool alongside the icon, in the same way as on
			// the processing page.
			Row.Cells["Column_Detached"].Tag = CurrentTask.Detached;
		}

		/// <summary>
		/// Вывод таблицы задач в результирующее представление.
		/// </summary>
		protected override void LoadTasks()
		{
			this.Column_Detached.DefaultCellStyle.BackColor = SystemColors.Control;
			this.Column_Detached.HeaderImage = LordeNix.Properties.Resources.sc_PapaerClip;
			this.Column_Detached.Image = LordeNix.Properties.Resources.EmptyIcon;
			this.Column_Detached.MinimumWidth = 25;
			this.Column_Detached.Name = "Column_Detached";
			this.Column_Detached.ReadOnly = true;
			this.Column_Detached.Resizable = DataGridViewTriState.False;
			this.Column_Detached.SortMode = DataGridViewColumnSortMode.Automatic;
			this.Column_Detached.ToolTipText = LordeNix.Properties.Resources.Verify_Files_Column_Detached_ToolTipText;
			this.Column_Detached.Width = 25;
			// The column is inserted before base.LoadTasks runs, so the named cell exists when
			// LoadTask fills a row.
			this.dataGridView.Columns.Insert(0, Column_Detached);
			base.LoadTasks();
		}


		/// <summary>
		/// Колонка типа подписи.
		/// </summary>
		private DataGridViewsRoutines.DataGridViewImageColumn_WithHeaderImage Column_Detached = new DataGridViewsRoutines.DataGridViewImageColumn_WithHeaderImage();
	}
}
