/*
 * Serves as the base wizard page that lists the outcome of every task in a read-only grid after
 * processing. Activate disables PrevButton and NextButton, turns Finish into a close button, fills
 * the grid through LoadTasks and sorts it by input file. Each row carries its task ID in Tag,
 * which GetTask uses to map a selected row back to its task. ShowInfo can then show the stored
 * message under the grid for failed, aborted or unfinished tasks. Subclasses add per-row data
 * through the LoadTask hook.
 */
using System;
using System.Windows.Forms;

using SPS.UI.WinForms.Wizard;

using LordeNix.Wizard;
using System.ComponentModel;
using SPS.UI.WinForms.BaseRoutines;

namespace LordeNix.Wizard
{
	/// <summary>
	/// T is the task type held in Context.Tasks.
	/// </summary>
	public abstract class Base_Results<T> : WizardPageBase<WizardContext<T>> where T : FileData
	{
		#region Fields

		/// <summary>
		/// Owns the context menu; released in Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components;

		#region Controls

		protected System.Windows.Forms.DataGridView dataGridView;

		protected System.Windows.Forms.DataGridViewTextBoxColumn Column_InputFile;
		protected DataGridViewsRoutines.DataGridViewLinkColumn_ColorFix Column_OutputFile;
		protected DataGridViewsRoutines.DataGridViewButtonColumn_WithImage Column_OpenFolder;
		protected System.Windows.Forms.DataGridViewTextBoxColumn Column_ProceedTime;
		protected System.Windows.Forms.DataGridViewTextBoxColumn Column_Result;

		protected System.Windows.Forms.GroupBox groupBox_Info;
		protected System.Windows.Forms.TextBox textBox_Info;

		private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Copy;

		#endregion

		#endregion

		#region Constructors

		public Base_Results()
		{
			InitializeComponent();
		}

		#endregion

		#region Properties

		/// <summary>
		/// The Finish button gets the initial focus.
		/// </summary>
		public override System.Windows.Forms.Control InitialControl
		{
			get { return Context.Wizard.FinishButton; }
		}

		#endregion

		#region Methods

		public override void Activate()
		{
			Context.Wizard.PrevButton.Enabled = false;
			Context.Wizard.NextButton.Enabled = false;
			Context.Wizard.FinishButton.Enabled = true;
			Context.Wizard.FinishButton.Text = Properties.Resources.Text_Close;
			LoadTasks();
			dataGridView.Sort(Column_InputFile, ListSortDirection.Ascending);
		}

		/// <summary>
		/// This is the last page, so it never allows moving forward.
		/// </summary>
		public override bool CanGoNextPage()
		{
			return false;
		}

		/// <summary>
		/// Hook called for each row before the base fills its cells, so any values it writes to
		/// Column_InputFile, Column_Result or Column_ProceedTime are replaced.
		/// </summary>
		protected virtual void LoadTask(FileData Task, DataGridViewRow Row)
		{
		}

		protected virtual void LoadTasks()
		{
			FileData fileData;

			foreach (T task in Context.Tasks)
			{
				fileData = task;
				int rowIndex = dataGridView.Rows.Add();
				DataGridViewRow row = dataGridView.Rows[rowIndex];
				// The task ID in Tag is what GetTask, and through it ShowInfo, relies on.
				row.Tag = fileData.ID;
				LoadTask(fileData, row);
				row.Cells["Column_InputFile"].Value = fileData.InputFile;
				row.Cells["Column_OpenFolder"].ToolTipText = Properties.Resources.Text_OpenResultFileFolder;
				switch (fileData.Result.State)
				{
					case ProceedState.OK:
						// Only successful tasks show an output path, with the link disabled.
						DataGridViewsRoutines.DataGridViewLinkCell_ColorFix outputFileCell = row.Cells["Column_OutputFile"] as DataGridViewsRoutines.DataGridViewLinkCell_ColorFix;
						outputFileCell.Value = fileData.OutputFile;
						outputFileCell.LinkEnabled = false;
						row.Cells["Column_Result"].Value = Properties.Resources.Text_Success;
						break;
					case ProceedState.Error:
						row.Cells["Column_Result"].Style.ForeColor = DataGridViewsRoutines.ErrorForeColor;
						row.Cells["Column_Result"].Style.
							SelectionForeColor = DataGridViewsRoutines.ErrorSelectionForeColor;
						row.Cells["Column_Result"].Value = Properties.Resources.Text_Error;
						break;
					case ProceedState.Abort:
					case ProceedState.Wait:
					case ProceedState.None:    // Это когда пользователь решил присмотреть на результат до завершения обработки
						row.Cells["Column_Result"].Style.ForeColor = DataGridViewsRoutines.ErrorForeColor;
						row.Cells["Column_Result"].Style.
							SelectionForeColor = DataGridViewsRoutines.ErrorSelectionForeColor;
						row.Cells["Column_Result"].Value = Properties.Resources.Text_Abort;
						break;
					default:
						throw new NotSupportedException(Properties.Resources.NotSupportedProceedState);
				}
				// A time under one second is passed as a one-second TimeSpan, so even a 0.4 s task
				// shows a nonzero time.
				row.Cells["Column_ProceedTime"].Value =
					TimeSpanRoutines.ToString((int)fileData.ProceedTime.TotalSeconds == 0 ?
						new TimeSpan(0, 0, 1) : fileData.ProceedTime, "HH:mm:ss");
			}
		}

		private void dataGridView_SelectionChanged(object sender, EventArgs e)
		{
			// Details appear only for exactly one selected row; no selection or several rows hide
			// the panel.
			if (dataGridView.SelectedRows.Count == 1)
			{
				ShowInfo(dataGridView.SelectedRows[0]);
			}
			else
			{
				ShowInfo(null);
			}
		}

		protected FileData GetTask(DataGridViewRow Row)
		{
			// Tag must hold the Guid set by LoadTasks; a row with no matching task throws.
			Guid gFileEntryID = (Guid)Row.Tag;
			foreach (T task in Context.Tasks)
			{
				FileData fileData = task;
				if (fileData.ID == gFileEntryID)
				{
					return fileData;
				}
			}
			throw new Exception("Can not find the task for the row");
		}

		protected virtual void ShowInfo(DataGridViewRow Row)
		{
			// With the designer layout (panel Top 305, Height 90, grid Top 5), hiding the panel
			// stretches the grid to 390 px. Showing the panel shrinks the grid to 295 px, leaving
			// a 5 px gap.
			if (Row == null)
			{
				dataGridView.Height = groupBox_Info.Top + groupBox_Info.Height - dataGridView.Top;
				groupBox_Info.Visible = false;
				return;
			}
			FileData fileData = GetTask(Row);
			switch (fileData.Result.State)
			{
				case ProceedState.Abort:
				case ProceedState.Wait:
				case ProceedState.Error:
				case ProceedState.None:
					dataGridView.Height = groupBox_Info.Top - 5 - dataGridView.Top;
					groupBox_Info.Visible = true;
					textBox_Info.Text = fileData.Result.Message;
					break;
				case ProceedState.OK:
					dataGridView.Height = groupBox_Info.Top + groupBox_Info.Height - dataGridView.Top;
					groupBox_Info.Visible = false;
					break;
				default:
					throw new NotSupportedException(Properties.Resources.NotSupportedProceedState);
			}
		}

		protected void toolStripMenuItem_Copy_Click(object sender, EventArgs e)
		{
			// Copies the selected cells without header text, as ClipboardCopyMode is set;
			// clipboard exceptions are caught and ignored.
			if (dataGridView.GetCellCount(DataGridViewElementStates.Selected) > 0)
			{
				try
				{
					Clipboard.SetDataObject(dataGridView.GetClipboardContent());
				}
				catch (Exception exception)
				{
					exception.HelpLink = exception.HelpLink;
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the read-only, full-row-select grid, the info panel and the Copy menu;
		/// Column_OpenFolder is created hidden.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			DataGridViewCellStyle dataGridViewCellStyle6 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle7 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle8 = new DataGridViewCellStyle();
			this.dataGridView = new System.Windows.Forms.DataGridView();
			this.Column_InputFile = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column_OutputFile = new DataGridViewsRoutines.DataGridViewLinkColumn_ColorFix();
			this.Column_OpenFolder = new DataGridViewsRoutines.DataGridViewButtonColumn_WithImage();
			this.Column_Result = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column_ProceedTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.groupBox_Info = new System.Windows.Forms.GroupBox();
			this.textBox_Info = new System.Windows.Forms.TextBox();
			this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItem_Copy = new System.Windows.Forms.ToolStripMenuItem();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.groupBox_Info.SuspendLayout();
			this.contextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// dataGridView
			// 
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.dataGridView.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;
			this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Control;
			this.dataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle6.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			dataGridViewCellStyle6.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle6.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle6.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle6.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.dataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
			this.dataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle6;
			this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column_InputFile,
            this.Column_OutputFile,
            this.Column_OpenFolder,
            this.Column_Result,
            this.Column_ProceedTime});
			this.dataGridView.ContextMenuStrip = this.contextMenuStrip;
			dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle7.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			dataGridViewCellStyle7.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle7.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle7.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle7.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.dataGridView.DefaultCellStyle = dataGridViewCellStyle7;
			this.dataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this.dataGridView.Location = new System.Drawing.Point(5, 5);
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.ReadOnly = true;
			this.dataGridView.RowHeadersVisible = false;
			dataGridViewCellStyle8.SelectionBackColor = System.Drawing.Color.LightGray;
			dataGridViewCellStyle8.SelectionForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGridView.RowsDefaultCellStyle = dataGridViewCellStyle8;
			this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView.ShowCellErrors = false;
			this.dataGridView.ShowEditingIcon = false;
			this.dataGridView.ShowRowErrors = false;
			this.dataGridView.Size = new System.Drawing.Size(590, 295);
			this.dataGridView.TabIndex = 0;
			this.dataGridView.SelectionChanged += new System.EventHandler(this.dataGridView_SelectionChanged);
			// 
			// Column_InputFile
			// 
			this.Column_InputFile.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.Column_InputFile.FillWeight = 50F;
			this.Column_InputFile.HeaderText = Properties.Resources.Verify_Files_Column_OutputFile_HeaderText;
			this.Column_InputFile.Name = "Column_InputFile";
			this.Column_InputFile.ReadOnly = true;
			this.Column_InputFile.ToolTipText = Properties.Resources.Verify_Files_Column_OutputFile_HeaderText;
			// 
			// Column_OutputFile
			// 
			this.Column_OutputFile.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.Column_OutputFile.FillWeight = 50F;
			this.Column_OutputFile.HeaderText = Properties.Resources.Text_ResultFile;
			this.Column_OutputFile.Name = "Column_OutputFile";
			this.Column_OutputFile.ReadOnly = true;
			this.Column_OutputFile.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.Column_OutputFile.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			this.Column_OutputFile.ToolTipText = Properties.Resources.Text_ResultFile;
			this.Column_OutputFile.TrackVisitedState = false;
			this.Column_OutputFile.VisitedLinkColor = System.Drawing.Color.Blue;
			// 
			// Column_OpenFolder
			// 
            this.Column_OpenFolder.HeaderText = "";
			this.Column_OpenFolder.Name = "Column_OpenFolder";
            this.Column_OpenFolder.Image = Properties.Resources.Folder_Opened;
			this.Column_OpenFolder.ReadOnly = true;
			this.Column_OpenFolder.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.Column_OpenFolder.ToolTipText = Properties.Resources.Text_OpenResultFileFolder;
			this.Column_OpenFolder.UseColumnImageForCells = true;
			this.Column_OpenFolder.Visible = false;
			this.Column_OpenFolder.Width = 25;
			// 
			// Column_Result
			// 
			this.Column_Result.HeaderText = Properties.Resources.Text_Result;
			this.Column_Result.Name = "Column_Result";
			this.Column_Result.ReadOnly = true;
			this.Column_Result.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.Column_Result.ToolTipText = Properties.Resources.Text_Result;
			this.Column_Result.Width = 100;
			// 
			// Column_ProceedTime
			// 
			this.Column_ProceedTime.HeaderText = Properties.Resources.Text_ProceedTime;
			this.Column_ProceedTime.Name = "Column_ProceedTime";
			this.Column_ProceedTime.ReadOnly = true;
			this.Column_ProceedTime.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.Column_ProceedTime.ToolTipText = Properties.Resources.Text_ProceedTime_ToolTipText;
			this.Column_ProceedTime.Width = 120;
			// 
			// groupBox_Info
			// 
			this.groupBox_Info.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.groupBox_Info.Controls.Add(this.textBox_Info);
			this.groupBox_Info.Location = new System.Drawing.Point(5, 305);
			this.groupBox_Info.Name = "groupBox_Info";
			this.groupBox_Info.Size = new System.Drawing.Size(590, 90);
			this.groupBox_Info.TabIndex = 1;
			this.groupBox_Info.TabStop = false;
			this.groupBox_Info.Text = Properties.Resources.Text_Information;
			// 
			// textBox_Info
			// 
			this.textBox_Info.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.textBox_Info.Location = new System.Drawing.Point(5, 20);
			this.textBox_Info.Multiline = true;
			this.textBox_Info.Name = "textBox_Info";
			this.textBox_Info.ReadOnly = true;
			this.textBox_Info.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBox_Info.Size = new System.Drawing.Size(580, 65);
			this.textBox_Info.TabIndex = 0;
			// 
			// contextMenuStrip
			// 
			this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_Copy});
			this.contextMenuStrip.Name = "contextMenuStrip";
			this.contextMenuStrip.Size = new System.Drawing.Size(153, 70);
			// 
			// toolStripMenuItem_Copy
			// 
			this.toolStripMenuItem_Copy.Name = "toolStripMenuItem_Copy";
			this.toolStripMenuItem_Copy.Size = new System.Drawing.Size(152, 22);
			this.toolStripMenuItem_Copy.Text = global::LordeNix.Properties.Resources.Text_CopyToBuffer;
			this.toolStripMenuItem_Copy.Click += new System.EventHandler(this.toolStripMenuItem_Copy_Click);
			// 
			// Base_Results
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox_Info);
			this.Controls.Add(this.dataGridView);
			this.Name = "Base_Results";
			this.Padding = new System.Windows.Forms.Padding(5);
			this.Size = new System.Drawing.Size(600, 400);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.groupBox_Info.ResumeLayout(false);
			this.groupBox_Info.PerformLayout();
			this.contextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
