using System;
using System.Drawing;
using System.Windows.Forms;

namespace LordeNix
{
	/// <summary>
	/// File list of the files pages: a FilesGrid with Add, Remove and Remove all buttons and the same
	/// commands in the grid's context menu.
	/// </summary>
	public class ChooseFiles : UserControl
	{
		public delegate void SetupInputFileDialogDelegate(FileDialog FileDialog);
		public delegate bool AllowAddFileDelegate(string FileName);

		/// <summary>
		/// Filter every file picked through Add must pass (Program sets it to Program.AllowAddFile).
		/// Null lets every file through.
		/// </summary>
		public static AllowAddFileDelegate AllowAddFileDefault;

		/// <summary>
		/// Called on the Add dialog before it is shown, e.g. to set its Filter.
		/// </summary>
		public SetupInputFileDialogDelegate SetupInputFileDialog { get; set; }

		public FilesGrid filesGrid;
		private Button button_Add;
		private Button button_Remove;
		private Button button_RemoveAll;
		private ContextMenuStrip contextMenuStrip;
		private ToolStripMenuItem toolStripMenuItem_Add;
		private ToolStripMenuItem toolStripMenuItem_Remove;
		private ToolStripMenuItem toolStripMenuItem_RemoveAll;

		public ChooseFiles()
		{
			InitializeComponent();
			EnableButtons();
		}

		private void InitializeComponent()
		{
			filesGrid = new FilesGrid();
			button_Add = new Button();
			button_Remove = new Button();
			button_RemoveAll = new Button();
			contextMenuStrip = new ContextMenuStrip();
			toolStripMenuItem_Add = new ToolStripMenuItem();
			toolStripMenuItem_Remove = new ToolStripMenuItem();
			toolStripMenuItem_RemoveAll = new ToolStripMenuItem();
			((System.ComponentModel.ISupportInitialize)filesGrid).BeginInit();
			contextMenuStrip.SuspendLayout();
			SuspendLayout();
			// The design size is set first, so the anchored children keep their distances to the edges.
			Size = new Size(690, 360);
			// 
			// contextMenuStrip
			// 
			contextMenuStrip.Items.AddRange(new ToolStripItem[] {
				toolStripMenuItem_Add,
				toolStripMenuItem_Remove,
				toolStripMenuItem_RemoveAll
			});
			contextMenuStrip.Name = "contextMenuStrip";
			toolStripMenuItem_Add.Name = "toolStripMenuItem_Add";
			toolStripMenuItem_Add.Text = Properties.Resources.Text_Add;
			toolStripMenuItem_Add.Click += button_Add_Click;
			toolStripMenuItem_Remove.Name = "toolStripMenuItem_Remove";
			toolStripMenuItem_Remove.Text = Properties.Resources.Text_Remove;
			toolStripMenuItem_Remove.Click += button_Remove_Click;
			toolStripMenuItem_RemoveAll.Name = "toolStripMenuItem_RemoveAll";
			toolStripMenuItem_RemoveAll.Text = Properties.Resources.Text_RemoveAll;
			toolStripMenuItem_RemoveAll.Click += button_RemoveAll_Click;
			// 
			// filesGrid
			// 
			filesGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			filesGrid.ContextMenuStrip = contextMenuStrip;
			filesGrid.Location = new Point(0, 0);
			filesGrid.Name = "filesGrid";
			filesGrid.Size = new Size(690, 329);
			filesGrid.TabIndex = 0;
			filesGrid.SelectionChanged += filesGrid_Changed;
			filesGrid.RowsAdded += filesGrid_Changed;
			filesGrid.RowsRemoved += filesGrid_Changed;
			// 
			// button_Add
			// 
			button_Add.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			button_Add.Location = new Point(0, 337);
			button_Add.Name = "button_Add";
			button_Add.Size = new Size(100, 23);
			button_Add.TabIndex = 1;
			button_Add.Text = Properties.Resources.Text_Add;
			button_Add.UseVisualStyleBackColor = true;
			button_Add.Click += button_Add_Click;
			// 
			// button_Remove
			// 
			button_Remove.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			button_Remove.Location = new Point(485, 337);
			button_Remove.Name = "button_Remove";
			button_Remove.Size = new Size(100, 23);
			button_Remove.TabIndex = 2;
			button_Remove.Text = Properties.Resources.Text_Remove;
			button_Remove.UseVisualStyleBackColor = true;
			button_Remove.Click += button_Remove_Click;
			// 
			// button_RemoveAll
			// 
			button_RemoveAll.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			button_RemoveAll.Location = new Point(590, 337);
			button_RemoveAll.Name = "button_RemoveAll";
			button_RemoveAll.Size = new Size(100, 23);
			button_RemoveAll.TabIndex = 3;
			button_RemoveAll.Text = Properties.Resources.Text_RemoveAll;
			button_RemoveAll.UseVisualStyleBackColor = true;
			button_RemoveAll.Click += button_RemoveAll_Click;
			// 
			// ChooseFiles
			// 
			Controls.Add(filesGrid);
			Controls.Add(button_Add);
			Controls.Add(button_Remove);
			Controls.Add(button_RemoveAll);
			Name = "ChooseFiles";
			((System.ComponentModel.ISupportInitialize)filesGrid).EndInit();
			contextMenuStrip.ResumeLayout(false);
			ResumeLayout(false);
		}

		private void button_Add_Click(object sender, EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Title = Properties.Resources.ChooseFiles_OpenFileDialog_Title;
			openFileDialog.CheckFileExists = true;
			openFileDialog.CheckPathExists = true;
			openFileDialog.Multiselect = true;
			if (SetupInputFileDialog != null)
				SetupInputFileDialog(openFileDialog);

			if (openFileDialog.ShowDialog() != DialogResult.OK)
				return;

			filesGrid.SuspendLayout();
			// Each file gets a new Guid, the key that links its row to its task. A file that fails
			// is reported and the others are still added.
			foreach (string fileName in openFileDialog.FileNames)
			{
				if (AllowAddFileDefault != null && !AllowAddFileDefault(fileName))
					continue;
				try
				{
					filesGrid.AddFile(Guid.NewGuid(), fileName, filesGrid.GetOutputFile(fileName, false, null));
				}
				catch (Exception exc)
				{
					MessageBox.Show(string.Format(Properties.Resources.Text_AddFileError, fileName, exc.Message), Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			filesGrid.Sort();
			filesGrid.ResumeLayout();
		}

		private void button_Remove_Click(object sender, EventArgs e)
		{
			if (filesGrid.SelectedRows.Count == 0)
				return;
			if (MessageBox.Show(string.Format(Properties.Resources.ChooseFiles_ConfirmRemove), Properties.Resources.MessageBox_Caption_Confirm, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
				return;
			// The output column is read-only while rows go, so no pending edit is validated.
			bool readOnly = filesGrid.Column_OutputFile.ReadOnly;
			filesGrid.Column_OutputFile.ReadOnly = true;
			foreach (DataGridViewRow row in filesGrid.SelectedRows)
				filesGrid.Rows.Remove(row);
			filesGrid.Column_OutputFile.ReadOnly = readOnly;
		}

		private void button_RemoveAll_Click(object sender, EventArgs e)
		{
			if (filesGrid.Rows.Count == 0)
				return;
			if (MessageBox.Show(string.Format(Properties.Resources.ChooseFiles_ConfirmRemoveAll), Properties.Resources.MessageBox_Caption_Confirm, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
				return;
			bool readOnly = filesGrid.Column_OutputFile.ReadOnly;
			filesGrid.Column_OutputFile.ReadOnly = true;
			filesGrid.Rows.Clear();
			filesGrid.Column_OutputFile.ReadOnly = readOnly;
		}

		private void filesGrid_Changed(object sender, EventArgs e)
		{
			EnableButtons();
		}

		/// <summary>
		/// Add is always available; Remove needs a selected row and Remove all any row.
		/// </summary>
		private void EnableButtons()
		{
			button_Remove.Enabled = toolStripMenuItem_Remove.Enabled = filesGrid.SelectedRows.Count > 0;
			button_RemoveAll.Enabled = toolStripMenuItem_RemoveAll.Enabled = filesGrid.Rows.Count > 0;
		}
	}
}
