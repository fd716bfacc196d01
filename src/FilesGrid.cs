/*
 * A DataGridView subclass that lists input files, one row per file, with each file's size, last
 * write time and chosen output path. Files arrive by drag and drop or through AddFile, which
 * rejects duplicates, asks CheckInputFile, requires the file to exist, fills the cells and raises
 * FileAddedEvent. The output path is kept twice: as cell text for display and as a CellText in the
 * cell's Tag, which carries an error flag. The user changes it by typing, which passes through
 * CellBeginEdit, CellValidating, CellValidated and CellEndEdit, or by using the button column's
 * save dialog; both routes raise OutputFileChangedEvent. The three hook delegates fall back to
 * built-in defaults in the constructor and whenever they are set to null, so they are never null
 * when called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;

namespace LordeNix
{
	public class FilesGrid : DataGridView
	{
		#region Public

		#region Delegate and event delarations

		/// <summary>
		/// Returns the output path for an input file. The button click passes FileNameOnly true and
		/// uses the text as the dialog's file name; drag and drop and validation pass false. Drag
		/// and drop passes a null Row, because the row does not exist yet.
		/// </summary>
		public delegate CellText GetOutputFileDelegate(string InputFile, bool FileNameOnly, DataGridViewRow Row);
		private GetOutputFileDelegate m_GetOutputFileDelegate;

		/// <summary>
		/// A false result makes AddFile return -1 without adding a row or showing a message.
		/// </summary>
		public delegate bool CheckInputFileDelegate(string InputFile);
		private CheckInputFileDelegate m_CheckInputFileDelegate;

		/// <summary>
		/// Called before the button click assigns FileName or InitialDirectory, so those later
		/// assignments override whatever this hook sets for those two properties.
		/// </summary>
		public delegate void SetupOutputFileDialogDelegate(FileDialog FileDialog, DataGridViewRow Row);
		private SetupOutputFileDialogDelegate m_SetupOutputFileDialogDelegate;

		/// <summary>
		/// Raised once for each row AddFile creates, after all of the row's cells are filled.
		/// </summary>
		public delegate void FileAddedDelegate(object Sender, FileEntry FileEntry);
		private FileAddedDelegate FileAddedDelegateReference;

		/// <summary>
		/// Raised after any edit of the output cell ends and after a path is accepted from the save
		/// dialog.
		/// </summary>
		public delegate void OutputFileChangedDelegate(object Sender, FileEntry FileEntry);
		private OutputFileChangedDelegate OutputFileChangedDelegateReference;

		#endregion

		/// <summary>
		/// Created in InitializeComponent. Cells are looked up elsewhere by the Name strings given
		/// there, so renaming a column breaks those lookups.
		/// </summary>
		private DataGridViewsRoutines.DataGridViewTextBoxColumn_FileEllipsis m_Column_InputFile;
		private DataGridViewsRoutines.DataGridViewTextBoxColumn_FileSize m_Column_Length;
		private DataGridViewTextBoxColumn m_Column_LastWriteTime;
		private DataGridViewsRoutines.DataGridViewTextBoxColumn_FileNameEdit m_Column_OutputFile;
		private DataGridViewButtonColumn m_Column_OutputFileButton;

		#region Classes

		/// <summary>
		/// A snapshot of one row's values, or a detached entry whose Row is null.
		/// </summary>
		public class FileEntry
		{
			public DataGridViewRow Row { get; private set; }
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
			public Guid ID { get; set; }
			public string InputFile { get; private set; }
			public long InputFileSize { get; private set; }
			public CellText OutputFile { get; private set; }

			/// <summary>
			/// The cast of Row.Tag throws unless the Tag is a boxed Guid. The catch then keeps the
			/// properties assigned before the throw, leaves the others at their defaults and sets
			/// the size to 0. A stored size of -1, used when the length could not be read, converts
			/// without error.
			/// </summary>
			public FileEntry(DataGridViewRow Row)
			{
				try
				{
					this.Row = Row;
					this.ID = (Guid)Row.Tag;
					this.InputFile = Row.Cells["Column_InputFile"].Value.ToString();
					this.OutputFile = Row.Cells["Column_OutputFile"].Tag as CellText;
					this.InputFileSize = Convert.ToInt64(Row.Cells["Column_Length"].Value);
				}
				catch
				{
					this.InputFileSize = 0;
				}
			}

			/// <summary>
			/// The FileEntries setter reads only ID, InputFile and OutputFile from these entries,
			/// so InputFileSize is ignored there and the size is read from disk again.
			/// </summary>
			public FileEntry(Guid ID, string InputFile, long InputFileSize, CellText OutputFile)
			{
				this.Row = null;
				this.ID = ID;
				this.InputFile = InputFile;
				this.InputFileSize = InputFileSize;
				this.OutputFile = OutputFile;
			}
		}

		/// <summary>
		/// Error true means Text is not a usable output path, and the cell is drawn in the error
		/// colours. The instance stored in a cell's Tag is changed in place by the button click.
		/// </summary>
		public class CellText
		{
			public bool Error { get; set; }
			public string Text { get; set; }

			public CellText(bool Error, string Text)
			{
				this.Error = Error;
				this.Text = Text;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// The getter builds a new FileEntry for each row, in the current display order. The setter
		/// clears the grid and re-adds every entry through AddFile, so each entry again passes the
		/// duplicate, CheckInputFile and existence checks, may show a message box, and raises
		/// FileAddedEvent.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public List<FileEntry> FileEntries
		{
			get
			{
				List<FileEntry> Output = new List<FileEntry>(Rows.Count);
				foreach (DataGridViewRow Row in Rows)
					Output.Add(new FileEntry(Row));
				return Output;
			}
			set
			{
				SuspendLayout();
				Rows.Clear();
				foreach (FileEntry FileEntry in value)
					AddFile(FileEntry.ID, FileEntry.InputFile, FileEntry.OutputFile);
				ResumeLayout();
			}
		}

		[Browsable(true)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		public Color ErrorForeColor { get; set; } = DataGridViewsRoutines.ErrorForeColor;

		[Browsable(true)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		public Color ErrorSelectionForeColor { get; set; } = DataGridViewsRoutines.ErrorSelectionForeColor;

		[EditorBrowsable(EditorBrowsableState.Always)]
		[Browsable(true)]
		public string OutputFileButtonToolTip
		{
			get
			{
				return Column_OutputFileButton.ToolTipText;
			}
			set
			{
				Column_OutputFileButton.ToolTipText = value;
			}
		}

		/// <summary>
		/// Checked both for typed paths and for paths picked in the dialog, by an exact string
		/// comparison with the input path.
		/// </summary>
		[DefaultValue(true)]
		[Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
		public bool InputFileEqualOutputFileError { get; set; } = true;

		/// <summary>
		/// Used only by cell validation; a path picked in the dialog is not asked about here.
		/// </summary>
		[DefaultValue(true)]
		[Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
		public bool ConfirmOverwriteOutputFile { get; set; } = true;

		/// <summary>
		/// Used only by cell validation: when true, a typed output path must already exist.
		/// </summary>
		[DefaultValue(false)]
		[Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
		public bool OutputFileNotExistsError { get; set; } = false;

		/// <summary>
		/// Assigning null restores DoGetOutputFile.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public GetOutputFileDelegate GetOutputFile
		{
			get
			{
				return m_GetOutputFileDelegate;
			}
			set
			{
				if (value == null)
					m_GetOutputFileDelegate = DoGetOutputFile;
				else
					m_GetOutputFileDelegate = value;
			}
		}

		/// <summary>
		/// Returns an error with empty text. New rows therefore show an empty output cell in the
		/// error colours, and the button opens its dialog in the input's folder.
		/// </summary>
		private CellText DoGetOutputFile(string InputFile, bool FileNameOnly, DataGridViewRow Row)
		{
			return new CellText(true, "");
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public CheckInputFileDelegate CheckInputFile
		{
			get
			{
				return m_CheckInputFileDelegate;
			}
			set
			{
				if (value == null)
					m_CheckInputFileDelegate = DoCheckInputFile;
				else
					m_CheckInputFileDelegate = value;
			}
		}

		/// <summary>
		/// Accepts every input file.
		/// </summary>
		private bool DoCheckInputFile(string InputFile)
		{
			return true;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SetupOutputFileDialogDelegate SetupOutputFileDialog
		{
			get
			{
				return m_SetupOutputFileDialogDelegate;
			}
			set
			{
				if (value == null)
					m_SetupOutputFileDialogDelegate = DoSetupOutputFileDialog;
				else
					m_SetupOutputFileDialogDelegate = value;
			}
		}

		private void DoSetupOutputFileDialog(FileDialog FileDialog, DataGridViewRow Row)
		{
		}

		#endregion

		#region Events

		/// <summary>
		/// Subscribes without a lock: it reads the current delegate, combines it with the new one,
		/// and stores the result only if the field still holds the value it read. Otherwise it
		/// retries with the newer value, so concurrent subscribers do not overwrite each other.
		/// </summary>
		[Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
		public event FileAddedDelegate FileAddedEvent
		{
			add
			{
				FileAddedDelegate Handler = FileAddedDelegateReference;
				FileAddedDelegate NewHandler;
				do
				{
					NewHandler = Handler;
					FileAddedDelegate UpdatedHandler = (FileAddedDelegate)Delegate.Combine(NewHandler, value);
					Handler = System.Threading.Interlocked.CompareExchange(ref FileAddedDelegateReference, UpdatedHandler, NewHandler);
				} while (Handler != NewHandler);
			}
			remove
			{
				FileAddedDelegate Handler = FileAddedDelegateReference;
				FileAddedDelegate NewHandler;
				do
				{
					NewHandler = Handler;
					FileAddedDelegate UpdatedHandler = (FileAddedDelegate)Delegate.Remove(NewHandler, value);
					Handler = System.Threading.Interlocked.CompareExchange(ref FileAddedDelegateReference, UpdatedHandler, NewHandler);
				} while (Handler != NewHandler);
			}
		}

		/// <summary>
		/// The field is copied to a local first, so a removal between the null check and the call
		/// cannot leave a null delegate to invoke.
		/// </summary>
		private void DoFileAddedEvent(FileEntry FileEntry)
		{
			FileAddedDelegate Delegate = FileAddedDelegateReference;
			if (Delegate != null)
				Delegate(this, FileEntry);
		}

		[Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
		public event OutputFileChangedDelegate OutputFileChangedEvent
		{
			add
			{
				OutputFileChangedDelegate Handler = OutputFileChangedDelegateReference;
				OutputFileChangedDelegate NewHandler;
				do
				{
					NewHandler = Handler;
					OutputFileChangedDelegate UpdatedHandler = (OutputFileChangedDelegate)Delegate.Combine(NewHandler, value);
					Handler = System.Threading.Interlocked.CompareExchange(ref OutputFileChangedDelegateReference, UpdatedHandler, NewHandler);
				} while (Handler != NewHandler);
			}
			remove
			{
				OutputFileChangedDelegate Handler = OutputFileChangedDelegateReference;
				OutputFileChangedDelegate NewHandler;
				do
				{
					NewHandler = Handler;
					OutputFileChangedDelegate UpdatedHandler = (OutputFileChangedDelegate)Delegate.Remove(NewHandler, value);
					Handler = System.Threading.Interlocked.CompareExchange(ref OutputFileChangedDelegateReference, UpdatedHandler, NewHandler);
				} while (Handler != NewHandler);
			}
		}


		/// <summary>
		/// Public, so code outside the grid can raise the event after changing an output path
		/// itself.
		/// </summary>
		public void DoOutputFileChangedEvent(FileEntry FileEntry)
		{
			OutputFileChangedDelegate Delegate = OutputFileChangedDelegateReference;
			if (Delegate != null)
				Delegate(this, FileEntry);
		}
		#endregion

		/// <summary>
		/// Hides the base property only to attach designer attributes. Hidden keeps the designer
		/// from serializing the columns that InitializeComponent already creates.
		/// </summary>
		[Browsable(true)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new DataGridViewColumnCollection Columns
		{
			get
			{
				return base.Columns;
			}
		}

		/// <summary>
		/// Content makes the designer write this column's property values rather than a new column
		/// instance.
		/// </summary>
		[Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DataGridViewsRoutines.DataGridViewTextBoxColumn_FileEllipsis Column_InputFile
		{
			get
			{
				return m_Column_InputFile;
			}
		}

		[Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DataGridViewsRoutines.DataGridViewTextBoxColumn_FileSize Column_Length
		{
			get
			{
				return m_Column_Length;
			}
		}

		[Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DataGridViewTextBoxColumn Column_LastWriteTime
		{
			get
			{
				return m_Column_LastWriteTime;
			}
		}

		[Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DataGridViewsRoutines.DataGridViewTextBoxColumn_FileNameEdit Column_OutputFile
		{
			get
			{
				return m_Column_OutputFile;
			}
		}

		[Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DataGridViewButtonColumn Column_OutputFileButton
		{
			get
			{
				return m_Column_OutputFileButton;
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// The delegates are set before InitializeComponent wires the handlers that call them.
		/// AutoGenerateColumns false keeps data binding from adding columns.
		/// </summary>
		public FilesGrid() : base()
		{
			m_GetOutputFileDelegate = DoGetOutputFile;
			m_CheckInputFileDelegate = DoCheckInputFile;
			m_SetupOutputFileDialogDelegate = DoSetupOutputFileDialog;
			AutoGenerateColumns = false;
			InitializeComponent();
		}

		public FilesGrid(IContainer container) : this()
		{
			container.Add(this);
		}

		#endregion

		#region Methods

		#region InitializeComponent() - generated in Designer

		/// <summary>
		/// The input and output columns share the left-aligned style and a fill weight of 50 each,
		/// so they split the width left after the fixed columns equally. The size column is
		/// right-aligned, and the last-write column is hidden but sortable. Only the output column
		/// is editable, because every other column is read-only.
		/// </summary>
		private void InitializeComponent()
		{
			System.Windows.Forms.DataGridViewCellStyle DataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			DataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			System.Windows.Forms.DataGridViewCellStyle DataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			DataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
			m_Column_InputFile = new DataGridViewsRoutines.DataGridViewTextBoxColumn_FileEllipsis();
			m_Column_Length = new DataGridViewsRoutines.DataGridViewTextBoxColumn_FileSize();
			m_Column_LastWriteTime = new DataGridViewTextBoxColumn();
			m_Column_OutputFile = new DataGridViewsRoutines.DataGridViewTextBoxColumn_FileNameEdit();
			m_Column_OutputFileButton = new DataGridViewButtonColumn();
			((System.ComponentModel.ISupportInitialize)this).BeginInit();
			// 
			// Column_InputFile
			// 
			m_Column_InputFile.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			m_Column_InputFile.DefaultCellStyle = DataGridViewCellStyle1;
			m_Column_InputFile.FillWeight = 50.0F;
			m_Column_InputFile.Name = "Column_InputFile";
			m_Column_InputFile.ReadOnly = true;
			m_Column_InputFile.SortMode = DataGridViewColumnSortMode.Automatic;
			// 
			// Column_Length
			// 
			m_Column_Length.DefaultCellStyle = DataGridViewCellStyle2;
			m_Column_Length.Name = "Column_Length";
			m_Column_Length.ReadOnly = true;
			m_Column_Length.SortMode = DataGridViewColumnSortMode.Automatic;
			m_Column_Length.Width = 60;
			// 
			// Column_LastWriteTime
			// 
			m_Column_LastWriteTime.Name = "Column_LastWriteTime";
			m_Column_LastWriteTime.ReadOnly = true;
			m_Column_LastWriteTime.SortMode = DataGridViewColumnSortMode.Automatic;
			m_Column_LastWriteTime.Visible = false;
			m_Column_LastWriteTime.Width = 120;
			// 
			// Column_OutputFile
			// 
			m_Column_OutputFile.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			m_Column_OutputFile.DefaultCellStyle = DataGridViewCellStyle1;
			m_Column_OutputFile.FillWeight = 50.0F;
			m_Column_OutputFile.Name = "Column_OutputFile";
			m_Column_OutputFile.SortMode = DataGridViewColumnSortMode.Automatic;
			// 
			// Column_OutputFileButton
			// 
			m_Column_OutputFileButton.HeaderText = "";
			m_Column_OutputFileButton.Name = "Column_OutputFileButton";
			m_Column_OutputFileButton.ReadOnly = true;
			m_Column_OutputFileButton.Resizable = DataGridViewTriState.False;
			m_Column_OutputFileButton.Text = Properties.Resources.Text_Ellipsis;
			m_Column_OutputFileButton.UseColumnTextForButtonValue = true;
			m_Column_OutputFileButton.Width = 25;
			// 
			// FilesGrid
			// 
			AllowDrop = true;
			AllowUserToAddRows = false;
			AllowUserToDeleteRows = false;
			AllowUserToResizeRows = false;
			Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
			BackgroundColor = System.Drawing.SystemColors.Window;
			BorderStyle = BorderStyle.Fixed3D;
			ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
			ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			Columns.AddRange(new DataGridViewColumn[] {
				m_Column_InputFile,
				m_Column_Length,
				m_Column_LastWriteTime,
				m_Column_OutputFile,
				m_Column_OutputFileButton
			});
			EditMode = DataGridViewEditMode.EditOnEnter;
			RowsDefaultCellStyle = DataGridViewsRoutines.RowsDefaultCellStyle;
			RowHeadersVisible = false;
			ShowCellToolTips = true;
			SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			ShowCellErrors = false;
			ShowEditingIcon = false;
			ShowRowErrors = false;
			Size = new Size(700, 170);
			CellBeginEdit += DoCellBeginEdit;
			SortCompare += DoSortCompare;
			CellEndEdit += DoCellEndEdit;
			DragEnter += DoDragEnter;
			DragDrop += DoDragDrop;
			EditingControlShowing += DoEditingControlShowing;
			CellContentClick += DoCellContentClick;
			CellValidating += DoCellValidating;
			CellValidated += DoCellValidated;
			((System.ComponentModel.ISupportInitialize)this).EndInit();
		}

		#endregion

		#region DataGridView Event Handling

		private void DoCellValidated(object sender, DataGridViewCellEventArgs e)
		{
			// Runs after the edit has passed DoCellValidating. A name the user typed is kept; an
			// empty cell, or one left at the input's folder, gets what GetOutputFile returns for
			// this row.
			if (e.ColumnIndex == Column_OutputFile.Index && !Column_OutputFile.ReadOnly)
			{
				DataGridViewRow CurrentRow = Rows[e.RowIndex];
				string InputFile = GetRowsInputFile(CurrentRow);
				string TypedOutputFile = CurrentRow.Cells["Column_OutputFile"].EditedFormattedValue as string;
				// The input's folder counts as no entry, because DoCellBeginEdit puts exactly that
				// text in the cell as a starting point.
				CellText NewOutputFile = string.IsNullOrEmpty(TypedOutputFile) || TypedOutputFile == FileRoutines.GetFilePath(InputFile) ? GetOutputFile(InputFile, false, CurrentRow) : new CellText(false, TypedOutputFile);
				// Value and Tag are both replaced, so GetRowsOutputFile and FileEntry see the new
				// CellText. The old instance is no longer referenced by the cell.
				CurrentRow.Cells["Column_OutputFile"].Value = NewOutputFile.Text;
				CurrentRow.Cells["Column_OutputFile"].Tag = NewOutputFile;
				if (NewOutputFile.Error)
				{
					CurrentRow.Cells["Column_OutputFile"].Style.ForeColor = ErrorForeColor;
					CurrentRow.Cells["Column_OutputFile"].Style.SelectionForeColor = ErrorSelectionForeColor;
				}
				else
				{
					CurrentRow.Cells["Column_OutputFile"].Style.ForeColor = RowsDefaultCellStyle.ForeColor;
					CurrentRow.Cells["Column_OutputFile"].Style.SelectionForeColor = RowsDefaultCellStyle.SelectionForeColor;
				}
			}
		}

		/// <summary>
		/// Runs before the edited value is committed; setting e.Cancel keeps the editor open on the
		/// rejected text. An empty value, or the input's folder, passes unchecked so that
		/// DoCellValidated can substitute a generated path. IsValidFileName may rewrite
		/// FormattedValue through the ref argument, and the later checks use the rewritten value.
		/// The checks form an else-if chain, so at most one message appears.
		/// </summary>
		private void DoCellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			if (e.ColumnIndex == Column_OutputFile.Index && !Column_OutputFile.ReadOnly)
			{
				DataGridViewRow CurrentRow = Rows[e.RowIndex];
				string InputFile = GetRowsInputFile(CurrentRow);
				string FormattedValue = e.FormattedValue as string;
				if (!string.IsNullOrEmpty(FormattedValue) && FormattedValue != FileRoutines.GetFilePath(InputFile))
				{
					if (FileRoutines.IsValidFileName(FormattedValue, ref FormattedValue))
					{
						if (InputFileEqualOutputFileError && FormattedValue == InputFile)
						{
							MessageBox.Show(string.Format(Properties.Resources.FilesGrid_OutputFileEqualsInputFile), Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Stop);
							e.Cancel = true;
						}
						else if (ConfirmOverwriteOutputFile && File.Exists(FormattedValue) && MessageBox.Show(string.Format(Properties.Resources.FilesGrid_ConfirmOverwrite, FormattedValue), Properties.Resources.MessageBox_Caption_Confirm, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
						{
							e.Cancel = true;
						}
						else if (OutputFileNotExistsError && !File.Exists(FormattedValue))
						{
							MessageBox.Show(string.Format(Properties.Resources.ChooseFiles_FileNotFound, FormattedValue), Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Stop);
							e.Cancel = true;
						}
					}
					else
					{
						MessageBox.Show(string.Format(Properties.Resources.FilesGrid_InvalidFileNameError), Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Stop);
						e.Cancel = true;
					}
				}
			}
		}

		/// <summary>
		/// Applies to any text box editor, but only the output column can enter edit mode.
		/// Completion suggests folders as the user types a path.
		/// </summary>
		private void DoEditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			DataGridViewTextBoxEditingControl editCtrl = e.Control as DataGridViewTextBoxEditingControl;
			if (editCtrl != null)
			{
				editCtrl.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
				editCtrl.AutoCompleteSource = AutoCompleteSource.FileSystemDirectories;
			}
		}

		/// <summary>
		/// When the current output is an error or empty, the editor starts with the input file's
		/// folder, so the user only has to type the rest of the path.
		/// </summary>
		private void DoCellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
		{
			if (e.ColumnIndex == Column_OutputFile.Index && !Column_OutputFile.ReadOnly)
			{
				DataGridViewRow CurrentRow = Rows[e.RowIndex];
				string InputFile = GetRowsInputFile(CurrentRow);
				CellText OutputFile = GetRowsOutputFile(CurrentRow);
				if (OutputFile.Error || string.IsNullOrEmpty(OutputFile.Text))
					CurrentRow.Cells["Column_OutputFile"].Value = FileRoutines.GetFilePath(InputFile);
			}
		}

		/// <summary>
		/// Raised on every end of edit in this column, whether or not the value changed.
		/// </summary>
		private void DoCellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			if (e.ColumnIndex == Column_OutputFile.Index)
				DoOutputFileChangedEvent(new FileEntry(Rows[e.RowIndex]));
		}

		private void DoCellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			// A negative row index means the header was clicked.
			if (e.RowIndex < 0)
				return;
			if (e.ColumnIndex == Column_OutputFileButton.Index)
			{
				DataGridViewRow CurrentRow = Rows[e.RowIndex];
				SaveFileDialog FileDialog = new SaveFileDialog();
				FileDialog.ValidateNames = true;
				SetupOutputFileDialog(FileDialog, CurrentRow);

				string InputFile = GetRowsInputFile(CurrentRow);
				CellText OutputFile = GetRowsOutputFile(CurrentRow);
				// The dialog starts from the current output when it is valid. Otherwise it asks
				// GetOutputFile for a file name, and if that is an error too, it opens in the
				// input's folder.
				if (OutputFile.Error || string.IsNullOrEmpty(OutputFile.Text))
				{
					CellText NewOutputFile = GetOutputFile(InputFile, true, CurrentRow);
					if (NewOutputFile.Error)
						FileDialog.InitialDirectory = FileRoutines.GetFilePath(InputFile);
					else
						FileDialog.FileName = NewOutputFile.Text;
				}
				else
					FileDialog.FileName = OutputFile.Text;

				if (FileDialog.ShowDialog() == DialogResult.OK)
				{
					// A rejected pick leaves the cell and its CellText unchanged.
					if (InputFileEqualOutputFileError && FileDialog.FileName == InputFile)
					{
						MessageBox.Show(string.Format(Properties.Resources.FilesGrid_OutputFileEqualsInputFile), Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Stop);
						FileDialog.Dispose();
						return;
					}
					// The CellText already in the Tag is changed in place, so the Tag does not
					// need to be reassigned.
					OutputFile.Error = false;
					OutputFile.Text = FileDialog.FileName;
					CurrentRow.Cells["Column_OutputFile"].Value = OutputFile.Text;
					CurrentRow.Cells["Column_OutputFile"].Style.ForeColor = RowsDefaultCellStyle.ForeColor;
					CurrentRow.Cells["Column_OutputFile"].Style.SelectionForeColor = RowsDefaultCellStyle.SelectionForeColor;
					DoOutputFileChangedEvent(new FileEntry(CurrentRow));
				}
				FileDialog.Dispose();
			}
		}

		/// <summary>
		/// Last write times are stored as DateTime.ToString text; parsing them back sorts
		/// chronologically rather than alphabetically. If either value fails to parse, Handled
		/// stays false and the default comparison is used. Other columns always use the default.
		/// </summary>
		private void DoSortCompare(object sender, DataGridViewSortCompareEventArgs e)
		{
			if (object.ReferenceEquals(e.Column, Column_LastWriteTime))
			{
				try
				{
					DateTime DateTime1 = DateTime.Parse(e.CellValue1.ToString());
					DateTime DateTime2 = DateTime.Parse(e.CellValue2.ToString());
					e.SortResult = DateTime1.CompareTo(DateTime2);
					e.Handled = true;
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Only drags that carry a file list are accepted.
		/// </summary>
		private void DoDragEnter(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
				e.Effect = DragDropEffects.Copy;
			else
				e.Effect = DragDropEffects.None;
		}

		/// <summary>
		/// Each dropped path gets a new Guid and an output path from GetOutputFile with a null row.
		/// Rows that are added are selected in addition to any existing selection, and a rejected
		/// path returns -1 and selects nothing. If an exception occurs, layout is resumed and a
		/// message is shown, and files added before the failure stay in the grid.
		/// </summary>
		private void DoDragDrop(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				try
				{
					SuspendLayout();
					int NewEntryRowIndex;
					string[] Files = (string[])e.Data.GetData(DataFormats.FileDrop);
					foreach (string File in Files)
					{
						NewEntryRowIndex = AddFile(Guid.NewGuid(), File, GetOutputFile(File, false, null));
						if (NewEntryRowIndex >= 0 && NewEntryRowIndex < Rows.Count)
							Rows[NewEntryRowIndex].Selected = true;
					}
					ResumeLayout();
				}
				catch(Exception ex)
				{
					ResumeLayout();
					MessageBox.Show(string.Format(Properties.Resources.ChooseFiles_DragDropError, ex.Message), Properties.Resources.Text_Error, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
				}
			}
		}

		#endregion

		#region Public

		/// <summary>
		/// A size of -1 tells the other overload to read the length from disk.
		/// </summary>
		public int AddFile(Guid ID, string InputFile, CellText OutputFile)
		{
			return AddFile(ID, InputFile, -1, OutputFile);
		}

		/// <summary>
		/// Returns the new row's index, or -1 when the path is already listed, CheckInputFile
		/// rejects it or the file does not exist. The duplicate test is an exact, case-sensitive
		/// string comparison, so two spellings of the same path can both be added.
		/// </summary>
		public int AddFile(Guid ID, string InputFile, long InputFileSize, CellText OutputFile)
		{
			int RowIndex = -1;
			foreach (DataGridViewRow Row in Rows)
			{
				if (GetRowsInputFile(Row) == InputFile)
				{
					ClearSelection();
					Row.Selected = true;
					MessageBox.Show(string.Format(Properties.Resources.FilesGrid_InputFileExists, InputFile), Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Stop);
					return RowIndex;
				}
			}
			if (!CheckInputFile(InputFile))
				return RowIndex;
			FileInfo FileInfo = new FileInfo(InputFile);
			if (FileInfo.Exists)
			{
				RowIndex = Rows.Add();
				DataGridViewRow NewRow = Rows[RowIndex];
				NewRow.Tag = ID;
				NewRow.Cells["Column_InputFile"].Value = InputFile;
				if (InputFileSize >= 0)
				{
					NewRow.Cells["Column_Length"].Value = InputFileSize;
					// The cast to ulong is in range because this branch requires a size of zero or
					// more.
					NewRow.Cells["Column_Length"].ToolTipText = ByteConverter.Convert((ulong)InputFileSize, ByteConverter.Target.Shlwapi);
				}
				else
				{
					try
					{
						// Reading the length can throw, for example when the file disappears after
						// the existence check; the cell then holds -1 and an empty tooltip.
						long FileLength = FileInfo.Length < 0 ? 0 : FileInfo.Length;
						NewRow.Cells["Column_Length"].Value = FileLength;
						NewRow.Cells["Column_Length"].ToolTipText = ByteConverter.Convert((ulong)FileLength, ByteConverter.Target.Shlwapi);
					}
					catch
					{
						NewRow.Cells["Column_Length"].Value = -1;
						NewRow.Cells["Column_Length"].ToolTipText = "";
					}
				}
				// Stored as text; DoSortCompare parses it back to sort this column.
				NewRow.Cells["Column_LastWriteTime"].Value = FileInfo.LastWriteTime.ToString();
				NewRow.Cells["Column_OutputFile"].Value = OutputFile.Text;
				// The Tag holds the caller's CellText object itself, so later in-place changes by
				// the button click are visible to the caller.
				NewRow.Cells["Column_OutputFile"].Tag = OutputFile;
				if (OutputFile.Error)
				{
					NewRow.Cells["Column_OutputFile"].Style.ForeColor = ErrorForeColor;
					NewRow.Cells["Column_OutputFile"].Style.SelectionForeColor = ErrorSelectionForeColor;
				}
				else
				{
					NewRow.Cells["Column_OutputFile"].Style.ForeColor = RowsDefaultCellStyle.ForeColor;
					NewRow.Cells["Column_OutputFile"].Style.SelectionForeColor = RowsDefaultCellStyle.SelectionForeColor;
				}
				// Rows added earlier keep the tooltip value copied here.
				NewRow.Cells["Column_OutputFileButton"].ToolTipText = OutputFileButtonToolTip;
				DoFileAddedEvent(new FileEntry(NewRow));
			}
			else
				MessageBox.Show(string.Format(Properties.Resources.ChooseFiles_FileNotFound, InputFile), Properties.Resources.Text_Error, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
			return RowIndex;
		}

		/// <summary>
		/// Returns null when the cell value is not a string.
		/// </summary>
		public string GetRowsInputFile(DataGridViewRow Row)
		{
			return Row.Cells["Column_InputFile"].Value as string;
		}

		/// <summary>
		/// Returns null when the Tag is not a CellText.
		/// </summary>
		public CellText GetRowsOutputFile(DataGridViewRow Row)
		{
			return Row.Cells["Column_OutputFile"].Tag as CellText;
		}

		/// <summary>
		/// While a cell is being edited, copying returns only the editor's text instead of the
		/// selected cells.
		/// </summary>
		public override DataObject GetClipboardContent()
		{
			if (EditingControl != null)
				return new DataObject(EditingControl.Text);
			else
				return base.GetClipboardContent();
		}

		/// <summary>
		/// Re-applies the current sort column and direction, for example after rows were added;
		/// does nothing when no column is sorted.
		/// </summary>
		public void Sort()
		{
			DataGridViewColumn Column = SortedColumn;
			ListSortDirection SortDirection = DataGridViewsRoutines.ListSortDirectionFromSortOrder(SortOrder);
			if (Column != null)
				Sort(Column, SortDirection);
		}

		#endregion

		#endregion

	}
}
