using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using SPS.UI.WinForms.Wizard;

namespace LordeNix.Wizard
{
	/// <summary>
	/// Progress page: Next starts DoProceed on a worker thread, which reports through the Invoke*
	/// methods; when it is done the wizard moves on to the next page by itself. Row 0 of
	/// tableLayoutPanel holds the files, row 1 the certificates (pages without certificates
	/// collapse row 1).
	/// </summary>
	public abstract class Base_Proceed<T> : WizardPageBase<WizardContext<T>> where T : FileData
	{
		#region Fields

		private const int ProgressMaximum = 1000;

		/// <summary>
		/// Sum of the file lengths, the lengths of the finished files and the length of the current
		/// file, in the units of the progress callbacks. Used on the UI thread only.
		/// </summary>
		protected long AllFilesLength, AllFilesDone, CurrentFileLength;
		/// <summary>
		/// Skip the current file / stop the run. Set by the buttons, read by the worker thread.
		/// </summary>
		protected volatile bool Pass, Abort;
		/// <summary>
		/// Set once the worker has finished; CanGoNextPage then lets the wizard move on.
		/// </summary>
		protected bool Proceeded;

		#region Controls

		protected TableLayoutPanel tableLayoutPanel;
		protected GroupBox groupBox_Files;
		protected GroupBox groupBox_Certificates;
		protected FilesGrid filesGrid;
		protected SPS.UI.WinForms.CertificateStore.CertificatesGrid certificatesGrid;
		protected Label label_FileName;
		protected Button button_Pass;
		protected Button button_Abort;
		private Label label_AllFiles;
		private ProgressBar progressBar_File;
		private ProgressBar progressBar_AllFiles;

		#endregion

		#endregion

		#region Constructors

		public Base_Proceed()
		{
			InitializeComponent();
		}

		#endregion

		#region Properties

		public override Control InitialControl
		{
			get { return Context.Wizard.NextButton; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Back stays possible until Next starts the work.
		/// </summary>
		public override void Activate()
		{
			Context.Wizard.PrevButton.Enabled = true;
			Context.Wizard.NextButton.Enabled = true;
			button_Pass.Enabled = false;
			button_Abort.Enabled = false;
			LoadTasks();
		}

		/// <summary>
		/// The first call starts the worker and returns false; InvokeProceedFinished calls it again
		/// through GotoNextPage once the work is done.
		/// </summary>
		public override bool CanGoNextPage()
		{
			if (!Proceeded)
			{
				Context.Wizard.PrevButton.Enabled = false;
				Context.Wizard.NextButton.Enabled = false;
				Context.Wizard.FinishButton.Enabled = false;
				button_Pass.Enabled = true;
				button_Abort.Enabled = true;

				AllFilesLength = 0;
				foreach (T task in Context.Tasks)
				{
					if (task.InputFileSize > 0)
						AllFilesLength += task.InputFileSize;
				}

				Pass = false;
				Abort = false;
				Thread thread = new Thread(DoProceed);
				thread.Start();
			}
			return Proceeded;
		}

		/// <summary>
		/// Fills filesGrid (and certificatesGrid) from Context.Tasks; called by Activate.
		/// </summary>
		protected virtual void LoadTasks()
		{
		}

		/// <summary>
		/// Worker-thread body: processes Context.Tasks and ends with InvokeProceedFinished.
		/// </summary>
		protected abstract void DoProceed();

		/// <summary>
		/// Runs on the UI thread when the worker starts a task. False stops the run.
		/// </summary>
		protected virtual bool DoUpdateTaskProgress(FileData Task)
		{
			AllFilesDone += CurrentFileLength;
			CurrentFileLength = Task.InputFileSize;
			label_FileName.Text = Task.InputFile;
			return !Abort;
		}

		/// <summary>
		/// Called by the worker before each task.
		/// </summary>
		protected bool InvokeUpdateTaskProgress(FileData task)
		{
			bool result = false;
			if (!InvokeOnPage(delegate
				{
					result = DoUpdateTaskProgress(task);
					ShowProgress(0);
				}))
				return false;
			return result;
		}

		/// <summary>
		/// CMS.ProgressNotifier of the current file: Progress is the byte count done so far. False
		/// (skip or abort pressed) makes the crypto code throw OperationCanceledException.
		/// </summary>
		protected bool InvokeUpdateFileProgress(long Progress)
		{
			if (!InvokeOnPage(delegate { ShowProgress(Progress); }))
				return false;
			return !(Pass || Abort);
		}

		/// <summary>
		/// Called by the worker when all tasks are done: the wizard moves on to the next page.
		/// </summary>
		protected void InvokeProceedFinished(ProceedResult Result)
		{
			if (IsDisposed || !IsHandleCreated)
				return;
			BeginInvoke((MethodInvoker)delegate
			{
				Proceeded = true;
				button_Pass.Enabled = false;
				button_Abort.Enabled = false;
				Context.Wizard.GotoNextPage();
			});
		}

		/// <summary>
		/// Runs method on the UI thread; false when the page is already gone (wizard closed).
		/// </summary>
		private bool InvokeOnPage(MethodInvoker method)
		{
			if (IsDisposed || !IsHandleCreated)
				return false;
			Invoke(method);
			return true;
		}

		private void ShowProgress(long FileProgress)
		{
			progressBar_File.Value = ScaleProgress(FileProgress, CurrentFileLength);
			progressBar_AllFiles.Value = ScaleProgress(AllFilesDone + FileProgress, AllFilesLength);
		}

		private static int ScaleProgress(long Done, long Total)
		{
			if (Total <= 0 || Done <= 0)
				return 0;
			if (Done >= Total)
				return ProgressMaximum;
			return (int)(Done * (double)ProgressMaximum / Total);
		}

		private void button_Pass_Click(object sender, EventArgs e)
		{
			Pass = true;
		}

		private void button_Abort_Click(object sender, EventArgs e)
		{
			Abort = true;
			button_Pass.Enabled = false;
			button_Abort.Enabled = false;
		}

		private void InitializeComponent()
		{
			tableLayoutPanel = new TableLayoutPanel();
			groupBox_Files = new GroupBox();
			groupBox_Certificates = new GroupBox();
			filesGrid = new FilesGrid();
			certificatesGrid = new SPS.UI.WinForms.CertificateStore.CertificatesGrid();
			label_FileName = new Label();
			progressBar_File = new ProgressBar();
			label_AllFiles = new Label();
			progressBar_AllFiles = new ProgressBar();
			button_Pass = new Button();
			button_Abort = new Button();
			tableLayoutPanel.SuspendLayout();
			groupBox_Files.SuspendLayout();
			groupBox_Certificates.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)filesGrid).BeginInit();
			SuspendLayout();
			// The design size is set first, so the anchored children keep their distances to the edges.
			Size = new Size(700, 400);
			// 
			// tableLayoutPanel
			// 
			tableLayoutPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tableLayoutPanel.ColumnCount = 1;
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tableLayoutPanel.Controls.Add(groupBox_Files, 0, 0);
			tableLayoutPanel.Controls.Add(groupBox_Certificates, 0, 1);
			tableLayoutPanel.Location = new Point(5, 5);
			tableLayoutPanel.Name = "tableLayoutPanel";
			tableLayoutPanel.RowCount = 2;
			tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 60F));
			tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 40F));
			tableLayoutPanel.Size = new Size(690, 265);
			tableLayoutPanel.TabIndex = 0;
			// 
			// groupBox_Files
			// 
			groupBox_Files.Controls.Add(filesGrid);
			groupBox_Files.Dock = DockStyle.Fill;
			groupBox_Files.Name = "groupBox_Files";
			groupBox_Files.TabIndex = 0;
			groupBox_Files.TabStop = false;
			groupBox_Files.Text = Properties.Resources.Base_Proceed_groupBox_Files_Text;
			// 
			// filesGrid: read-only list, no drop, no output-file button
			// 
			filesGrid.AllowDrop = false;
			filesGrid.Column_OutputFile.ReadOnly = true;
			filesGrid.Column_OutputFileButton.Visible = false;
			filesGrid.Dock = DockStyle.Fill;
			filesGrid.EditMode = DataGridViewEditMode.EditProgrammatically;
			filesGrid.Name = "filesGrid";
			filesGrid.ReadOnly = true;
			filesGrid.TabIndex = 0;
			// 
			// groupBox_Certificates
			// 
			groupBox_Certificates.Controls.Add(certificatesGrid);
			groupBox_Certificates.Dock = DockStyle.Fill;
			groupBox_Certificates.Name = "groupBox_Certificates";
			groupBox_Certificates.TabIndex = 1;
			groupBox_Certificates.TabStop = false;
			groupBox_Certificates.Text = Properties.Resources.Base_Proceed_groupBox_Certificates_Text;
			// 
			// certificatesGrid
			// 
			certificatesGrid.Dock = DockStyle.Fill;
			certificatesGrid.Name = "certificatesGrid";
			certificatesGrid.TabIndex = 0;
			// 
			// label_FileName
			// 
			label_FileName.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			label_FileName.AutoEllipsis = true;
			label_FileName.Location = new Point(5, 275);
			label_FileName.Name = "label_FileName";
			label_FileName.Size = new Size(690, 16);
			label_FileName.Text = "";
			// 
			// progressBar_File
			// 
			progressBar_File.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			progressBar_File.Location = new Point(5, 293);
			progressBar_File.Maximum = ProgressMaximum;
			progressBar_File.Name = "progressBar_File";
			progressBar_File.Size = new Size(690, 20);
			// 
			// label_AllFiles
			// 
			label_AllFiles.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			label_AllFiles.Location = new Point(5, 318);
			label_AllFiles.Name = "label_AllFiles";
			label_AllFiles.Size = new Size(690, 16);
			label_AllFiles.Text = Properties.Resources.Base_Proceed_label_AllFiles_Text;
			// 
			// progressBar_AllFiles
			// 
			progressBar_AllFiles.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			progressBar_AllFiles.Location = new Point(5, 336);
			progressBar_AllFiles.Maximum = ProgressMaximum;
			progressBar_AllFiles.Name = "progressBar_AllFiles";
			progressBar_AllFiles.Size = new Size(690, 20);
			// 
			// button_Pass
			// 
			button_Pass.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			button_Pass.Enabled = false;
			button_Pass.Location = new Point(500, 367);
			button_Pass.Name = "button_Pass";
			button_Pass.Size = new Size(95, 23);
			button_Pass.TabIndex = 1;
			button_Pass.Text = Properties.Resources.Base_Proceed_button_Pass_Text;
			button_Pass.UseVisualStyleBackColor = true;
			button_Pass.Click += button_Pass_Click;
			// 
			// button_Abort
			// 
			button_Abort.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			button_Abort.Enabled = false;
			button_Abort.Location = new Point(600, 367);
			button_Abort.Name = "button_Abort";
			button_Abort.Size = new Size(95, 23);
			button_Abort.TabIndex = 2;
			button_Abort.Text = Properties.Resources.Base_Proceed_button_Abort_Text;
			button_Abort.UseVisualStyleBackColor = true;
			button_Abort.Click += button_Abort_Click;
			// 
			// Base_Proceed
			// 
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(tableLayoutPanel);
			Controls.Add(label_FileName);
			Controls.Add(progressBar_File);
			Controls.Add(label_AllFiles);
			Controls.Add(progressBar_AllFiles);
			Controls.Add(button_Pass);
			Controls.Add(button_Abort);
			Name = "Base_Proceed";
			Padding = new Padding(5);
			tableLayoutPanel.ResumeLayout(false);
			groupBox_Files.ResumeLayout(false);
			groupBox_Certificates.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)filesGrid).EndInit();
			ResumeLayout(false);
		}

		#endregion
	}
}
