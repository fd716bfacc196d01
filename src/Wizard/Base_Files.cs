using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SPS.UI.WinForms.Wizard;

namespace LordeNix.Wizard
{
	/// <summary>
	/// File-selection page: a ChooseFiles list above a "save as Base64" box. Subclasses turn the
	/// grid rows into tasks in CanGoNextPage/CanGoPreviousPage and refill the grid in LoadTasks.
	/// </summary>
	public class Base_Files<T> : WizardPageBase<WizardContext<T>> where T : FileData
	{
		#region Controls

		protected ChooseFiles chooseFiles;
		protected CheckBox m_CheckBox_Base64;

		#endregion

		#region Constructors

		public Base_Files()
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

		public override void Activate()
		{
			Context.Wizard.PrevButton.Enabled = true;
			Context.Wizard.NextButton.Enabled = true;
			LoadTasks();
			chooseFiles.filesGrid.Sort(chooseFiles.filesGrid.Column_InputFile, ListSortDirection.Ascending);
		}

		/// <summary>
		/// Fills the grid from Context.Tasks.
		/// </summary>
		protected virtual void LoadTasks()
		{
		}

		/// <summary>
		/// Checks one row: the input file exists, the output file is set, and no other row has the
		/// same output file. With ShowErrors the offending rows are selected and a message is shown.
		/// </summary>
		protected bool CheckFileEntry(FilesGrid.FileEntry entry, bool ShowErrors)
		{
			if (entry.Row == null)
				throw new ArgumentNullException(Properties.Resources.RowIsNull);

			string error = null;
			if (!File.Exists(entry.InputFile))
			{
				error = string.Format(Properties.Resources.Base_Files_InputFileNotFound, entry.InputFile);
			}
			else if (entry.OutputFile == null || entry.OutputFile.Error)
			{
				error = string.Format(Properties.Resources.Base_Files_OutputFileNotSet, entry.InputFile);
			}
			else
			{
				// Lists this row first, then every other row with the same output file.
				string errorList = "";
				foreach (DataGridViewRow row in chooseFiles.filesGrid.Rows)
				{
					FilesGrid.CellText outputFile = chooseFiles.filesGrid.GetRowsOutputFile(row);
					if (row != entry.Row && outputFile != null && !outputFile.Error && outputFile.Text == entry.OutputFile.Text)
					{
						if (ShowErrors)
							row.Selected = true;
						errorList += string.Format("\"{0}\";\n", chooseFiles.filesGrid.GetRowsInputFile(row));
					}
				}
				if (errorList != "")
					error = string.Format(Properties.Resources.Base_Files_CheckFileEntry_OutputFilesIdentical, string.Format("\"{0}\";\n", entry.InputFile) + errorList);
			}

			if (error == null)
				return true;
			if (ShowErrors)
			{
				entry.Row.Selected = true;
				MessageBox.Show(error, Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return false;
		}

		/// <summary>
		/// Conflicts between rows: the same input twice (1), the same output twice (2), or one row's
		/// output equal to another row's input (3). A row whose output is its own input is allowed
		/// (signatures added, countersigned or deleted in place). The first kind found is reported;
		/// every row involved in it is selected.
		/// </summary>
		protected bool CheckFileOverwrite()
		{
			int errorType = 0;
			FilesGrid grid = chooseFiles.filesGrid;

			foreach (DataGridViewRow row1 in grid.Rows)
			{
				string input1 = grid.GetRowsInputFile(row1);
				FilesGrid.CellText output1 = grid.GetRowsOutputFile(row1);
				bool output1Set = output1 != null && !output1.Error && !string.IsNullOrEmpty(output1.Text);

				foreach (DataGridViewRow row2 in grid.Rows)
				{
					if (row1 == row2)
						continue;
					string input2 = grid.GetRowsInputFile(row2);
					FilesGrid.CellText output2 = grid.GetRowsOutputFile(row2);

					if ((errorType == 0 || errorType == 1) && input1 == input2)
					{
						errorType = 1;
						row1.Selected = true;
					}
					if ((errorType == 0 || errorType == 2) && output1Set && output2 != null && !output2.Error && output1.Text == output2.Text)
					{
						errorType = 2;
						row1.Selected = true;
					}
					if ((errorType == 0 || errorType == 3) && output1Set && output1.Text == input2)
					{
						errorType = 3;
						row1.Selected = true;
						row2.Selected = true;
					}
				}
			}

			switch (errorType)
			{
				case 1:
					MessageBox.Show(Properties.Resources.Base_Files_CheckFileOverwrite_InputFilesIdentical, Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				case 2:
					MessageBox.Show(Properties.Resources.Base_Files_CheckFileOverwrite_OutputFilesIdentical, Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				case 3:
					MessageBox.Show(Properties.Resources.Base_Files_CheckFileOverwrite_OutputFileIsInputFile, Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
			}
			return true;
		}

		/// <summary>
		/// False, with a message, when there is no task.
		/// </summary>
		protected bool CheckTasks()
		{
			if (Context.Tasks.Count > 0)
				return true;
			MessageBox.Show(string.Format(Properties.Resources.Base_Files_NoFiles), Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
			return false;
		}

		/// <summary>
		/// The task with this ID, or null (rows are added while the grid is being refilled).
		/// </summary>
		protected T GetTaskByID(Guid ID)
		{
			foreach (T task in Context.Tasks)
			{
				if (task.ID == ID)
					return task;
			}
			return null;
		}

		private void InitializeComponent()
		{
			chooseFiles = new ChooseFiles();
			m_CheckBox_Base64 = new CheckBox();
			SuspendLayout();
			// The design size is set first, so the anchored children keep their distances to the edges.
			Size = new Size(700, 400);
			// 
			// chooseFiles
			// 
			chooseFiles.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			chooseFiles.Location = new Point(5, 5);
			chooseFiles.Name = "chooseFiles";
			chooseFiles.Size = new Size(690, 360);
			chooseFiles.TabIndex = 0;
			// 
			// m_CheckBox_Base64
			// 
			m_CheckBox_Base64.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			m_CheckBox_Base64.Location = new Point(5, 370);
			m_CheckBox_Base64.Name = "m_CheckBox_Base64";
			m_CheckBox_Base64.Size = new Size(400, 25);
			m_CheckBox_Base64.TabIndex = 3;
			m_CheckBox_Base64.Text = Properties.Resources.Text_SaveResultsAsBase64;
			m_CheckBox_Base64.UseVisualStyleBackColor = true;
			// 
			// Base_Files
			// 
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(chooseFiles);
			Controls.Add(m_CheckBox_Base64);
			Name = "Base_Files";
			Padding = new Padding(5);
			ResumeLayout(false);
		}

		#endregion
	}
}
