/*
 * Defines a small page base whose initial control is the wizard's Next button, and the analysis
 * page for signature removal. Analysis goes through Context.Tasks in order: it reads each input
 * through a Base64BinaryStream, opens the source file for a detached task, and lets
 * CryptoRoutines.OpenSignedMessage fill the task's message handle, issuer serials, certificates,
 * signatures and signature statuses. The grid gets an extra first column that marks detached
 * versus attached signatures. Each row's marker is filled from the matching task when the grid
 * raises FileAddedEvent.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using SPS.UI.WinForms.Wizard;
using LordeNix.Properties;
using SPS.Crypto;
using System.Drawing;
using System.Security.Permissions;
using System.IO;


namespace LordeNix.Wizard
{
	#region Helper

	/// <summary>
	///  ласс необходим дл€ того чтобы не запутатьс€ в лабиринте partial классов.
	///  Ќедопустимо создавать производные классы от partial классов - Ўарпей может
	///  запутатьс€ в своем коде.
	/// </summary>
	public class DeleteSignDesignerHelper: WizardPageBase<WizardContext<FileData_DeleteSign>>
	{
		public override System.Windows.Forms.Control InitialControl
		{
			get { return Context.Wizard.NextButton; }
		}
	}

	#endregion Helper

	#region Analysis

	public class DeleteSign_Analysis: Base_Proceed<LordeNix.FileData_DeleteSign>
	{
		protected override void LoadTasks()
		{
			Settings.Trace( String.Format( "[{0}] > [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString() ) );

			// Layout is suspended on the grid and its containers while columns and row styles
			// change. It is resumed with false, so no layout pass is forced at that moment.
			this.filesGrid.SuspendLayout();
			this.tableLayoutPanel.SuspendLayout();
			this.groupBox_Files.SuspendLayout();
			this.groupBox_Certificates.SuspendLayout();
			this.SuspendLayout();

			this.Column_Detached.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Control;
			this.Column_Detached.HeaderImage = Resources.sc_PapaerClip;
			this.Column_Detached.Image = Resources.EmptyIcon;
			this.Column_Detached.MinimumWidth = 25;
			this.Column_Detached.Name = "Column_Detached";
			this.Column_Detached.ReadOnly = true;
			this.Column_Detached.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.Column_Detached.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			this.Column_Detached.ToolTipText = Resources.Verify_Files_Column_Detached_ToolTipText;
			this.Column_Detached.Width = 25;

			// Inserting at index 0 makes the marker column the grid's first column.
			this.filesGrid.Columns.Insert(0, this.Column_Detached);

			this.filesGrid.Column_InputFile.HeaderText = Resources.Sign_File;
			this.filesGrid.Column_InputFile.ToolTipText = Resources.Sign_File;
			this.filesGrid.Column_Length.HeaderText = Resources.Base_Files_Column_Length_HeaderText;
			this.filesGrid.Column_Length.ToolTipText = Resources.Verify_Files_Column_Length_ToolTipText_Attached;
			this.filesGrid.Column_OutputFile.HeaderText = Resources.Text_ResultFile;
			this.filesGrid.Column_OutputFile.ToolTipText = Resources.Text_ResultFile;

			// The handler must be subscribed before the AddFile calls below, otherwise added rows
			// would get no marker cell. The Detached comparer handles sorting of that image
			// column.
			this.filesGrid.FileAddedEvent += new FilesGrid.FileAddedDelegate(filesGrid_FileAddedEvent);
			this.filesGrid.SortCompare += new System.Windows.Forms.DataGridViewSortCompareEventHandler(DataGridViewsRoutines.Column_Detached_SortCompare);
			
			this.groupBox_Certificates.Visible = false;

			this.tableLayoutPanel.RowStyles[1].SizeType = SizeType.Absolute;
			this.tableLayoutPanel.RowStyles[1].Height = 0F;

			groupBox_Certificates.Visible = false;

			this.filesGrid.ResumeLayout(false);
			this.tableLayoutPanel.ResumeLayout(false);
			this.groupBox_Files.ResumeLayout(false);
			this.groupBox_Certificates.ResumeLayout(false);
			this.ResumeLayout(false);

			// Each AddFile raises FileAddedEvent, which looks up the task by ID to fill its marker
			// cell.
			foreach (FileData_DeleteSign task in Context.Tasks)
				filesGrid.AddFile(task.ID, task.InputFile, task.InputFileSize, new FilesGrid.CellText(false, task.OutputFile) );

			Settings.Trace( String.Format( "[{0}] < [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString() ) );
		}

		DataGridViewsRoutines.DataGridViewImageColumn_WithHeaderImage Column_Detached = new DataGridViewsRoutines.DataGridViewImageColumn_WithHeaderImage();

		/// <summary>
		/// Uses the same staged pattern as decryption: each step runs only while the task's state
		/// is still None, and the overall result stays OK unless the loop stops. No output file is
		/// written; everything read is stored on the task.
		/// </summary>
		protected override void DoProceed()
		{
			Settings.Trace( String.Format( "[{0}] > [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString() ) );

			ProceedResult proceedResult = new ProceedResult(ProceedState.OK, Resources.AllDone);

			foreach (FileData_DeleteSign task in Context.Tasks)
			{
				// Stopping here leaves later tasks in their current state.
				if (Abort || !InvokeUpdateTaskProgress(task))
				{
					proceedResult.State = ProceedState.Abort;
					break;
				}

				Base64BinaryStream inputFile = null;
				if (task.Result.State == ProceedState.None)
				{
					try
					{
						FileStream fs = new FileStream(task.InputFile,
							FileMode.Open, FileAccess.Read);
						// The file is read through a Base64BinaryStream in ToBinary mode, the same
						// wrapping the decryption page uses.
						inputFile = new Base64BinaryStream(fs, Base64BinaryStream.ConvertType.ToBinary);
					}
					catch (Exception exc)
					{
						task.Result.State = ProceedState.Error;
						task.Result.Message = String.Format(Resources.Sign_Proceed_InputFileError, exc.Message);
					}

				}

				FileStream sourceFile = null;
				// Only detached signatures need the source file, because their signed content is
				// kept outside the signature file.
				if (task.Result.State == ProceedState.None && task.Detached)
				{
					try
					{
						sourceFile = new FileStream(task.SourceFile,
							FileMode.Open, FileAccess.Read);
					}
					catch (Exception exc)
					{
						task.Result.State = ProceedState.Error;
						task.Result.Message = String.Format(Resources.Text_OpenSourceFileError, task.SourceFile, exc.Message);
					}

				}

				if (task.Result.State == ProceedState.None)
				{
					try
					{
						SortedDictionary<SPS.Crypto.CMS.Signature, CryptoRoutines.SignatureStatus> signaturesStatus;

						// The out values are written straight into the task's fields. The status
						// map comes back through a local and is assigned to task.SignaturesStatus
						// afterwards.
						CryptoRoutines.OpenSignedMessage(inputFile,
							task.Detached ? sourceFile : null, null,
							out task.HCRYPTMSG, out task.IssuerSerials, out task.Certificates,
							out task.Signatures, out signaturesStatus,
							new SPS.Crypto.CMS.ProgressNotifier(InvokeUpdateFileProgress) );

						task.SignaturesStatus = signaturesStatus;

						task.Result.State = ProceedState.OK;
						task.Result.Message = String.Format(Resources.Proceed_OK);
					}
					catch (OperationCanceledException)
					{
						// A cancellation marks only this task as Abort and clears Pass; the loop
						// continues with the next task.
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

				// The streams are closed whatever the outcome, including after an exception above.
				if (inputFile != null)
					inputFile.Close();

				if (sourceFile != null)
					sourceFile.Close();

				Settings.Trace( String.Format( "[{0}] | [{1}] - [task.InputFile = {2}]", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString(), task.InputFile ) );
			}

			InvokeProceedFinished(proceedResult);

			Settings.Trace( String.Format( "[{0}] < [{1}] - ", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString() ) );
		}

		/// <summary>
		/// Finds the task whose ID matches the new entry and records its Detached flag on the
		/// marker cell. The value selects the icon (detached rows get EmptyIcon, attached rows the
		/// paper-clip image), the tooltip describes the state, and Tag holds the bool. An empty
		/// Context.Tasks leaves task null and throws.
		/// </summary>
		void filesGrid_FileAddedEvent(Object Sender, FilesGrid.FileEntry FileEntry)
		{
			FileData_DeleteSign task = null;

			for (Int32 taskIndex = 0; taskIndex < Context.Tasks.Count; taskIndex++)
			{
				task = Context.Tasks[taskIndex];

				if (task.ID == FileEntry.ID) break;
			}

			if (task == null)
				throw new Exception(Resources.TaskIsNull);

			FileEntry.Row.Cells["Column_Detached"].Value = task.Detached ? Resources.EmptyIcon : Resources.sc_PapaerClip;
			FileEntry.Row.Cells["Column_Detached"].ToolTipText = task.Detached ? Resources.Verify_Files_Detached_ToolTipText : Resources.Verify_Files_Attached_ToolTipText;
			FileEntry.Row.Cells["Column_Detached"].Tag = task.Detached;
		}

	}

	#endregion Analysis
}
