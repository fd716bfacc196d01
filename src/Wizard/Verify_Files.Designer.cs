namespace LordeNix.Wizard
{
    partial class Verify_Files
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox_Attached = new System.Windows.Forms.GroupBox();
            this.filesGrid_Attached = new LordeNix.FilesGrid();
            this.button_Attached_Remove = new System.Windows.Forms.Button();
            this.button_Attached_RemoveAll = new System.Windows.Forms.Button();
            this.groupBox_Detached = new System.Windows.Forms.GroupBox();
            this.button_Detached_RemoveAll = new System.Windows.Forms.Button();
            this.button_Detached_Remove = new System.Windows.Forms.Button();
            this.filesGrid_Detached = new LordeNix.FilesGrid();
            this.button_Add = new System.Windows.Forms.Button();
            this.contextMenuStrip_Attached = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.contextMenuStrip_Detached = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem_Attached_Add = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Detached_Add = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Attached_Remove = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Attached_RemoveAll = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Detached_Remove = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Detached_RemoveAll = new System.Windows.Forms.ToolStripMenuItem();
            this.tableLayoutPanel.SuspendLayout();
            this.groupBox_Attached.SuspendLayout();
            this.groupBox_Detached.SuspendLayout();
            this.contextMenuStrip_Attached.SuspendLayout();
            this.contextMenuStrip_Detached.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.filesGrid_Attached)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.filesGrid_Detached)).BeginInit();
            this.SuspendLayout();
            // 
            // contextMenuStrip_Attached
            // 
            this.contextMenuStrip_Attached.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_Attached_Add,
            this.toolStripMenuItem_Attached_Remove,
            this.toolStripMenuItem_Attached_RemoveAll});
            this.contextMenuStrip_Attached.Name = "contextMenuStrip_Attached";
            this.contextMenuStrip_Attached.Size = new System.Drawing.Size(153, 70);
            // 
            // contextMenuStrip_Detached
            // 
            this.contextMenuStrip_Detached.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_Detached_Add,
            this.toolStripMenuItem_Detached_Remove,
            this.toolStripMenuItem_Detached_RemoveAll});
            this.contextMenuStrip_Detached.Name = "contextMenuStrip_Detached";
            this.contextMenuStrip_Detached.Size = new System.Drawing.Size(153, 70);
            // 
            // toolStripMenuItem_Attached_Add
            // 
            this.toolStripMenuItem_Attached_Add.Name = "toolStripMenuItem_Attached_Add";
            this.toolStripMenuItem_Attached_Add.Size = new System.Drawing.Size(152, 22);
            this.toolStripMenuItem_Attached_Add.Text = global::LordeNix.Properties.Resources.Text_Add;
            this.toolStripMenuItem_Attached_Add.Click += new System.EventHandler(this.button_Add_Click);
            // 
            // toolStripMenuItem_Detached_Add
            // 
            this.toolStripMenuItem_Detached_Add.Name = "toolStripMenuItem_Detached_Add";
            this.toolStripMenuItem_Detached_Add.Size = new System.Drawing.Size(152, 22);
            this.toolStripMenuItem_Detached_Add.Text = global::LordeNix.Properties.Resources.Text_Add;
            this.toolStripMenuItem_Detached_Add.Click += new System.EventHandler(this.button_Add_Click);
            // 
            // toolStripMenuItem_Attached_Remove
            // 
            this.toolStripMenuItem_Attached_Remove.Name = "toolStripMenuItem_Attached_Remove";
            this.toolStripMenuItem_Attached_Remove.Size = new System.Drawing.Size(152, 22);
            this.toolStripMenuItem_Attached_Remove.Text = global::LordeNix.Properties.Resources.Text_Remove;
            this.toolStripMenuItem_Attached_Remove.Click += new System.EventHandler(this.button_Attached_Remove_Click);
            // 
            // toolStripMenuItem_Attached_RemoveAll
            // 
            this.toolStripMenuItem_Attached_RemoveAll.Name = "toolStripMenuItem_Attached_RemoveAll";
            this.toolStripMenuItem_Attached_RemoveAll.Size = new System.Drawing.Size(152, 22);
            this.toolStripMenuItem_Attached_RemoveAll.Text = global::LordeNix.Properties.Resources.Text_RemoveAll;
            this.toolStripMenuItem_Attached_RemoveAll.Click += new System.EventHandler(this.button_Attached_RemoveAll_Click);
            // 
            // toolStripMenuItem_Detached_Remove
            // 
            this.toolStripMenuItem_Detached_Remove.Name = "toolStripMenuItem_Detached_Remove";
            this.toolStripMenuItem_Detached_Remove.Size = new System.Drawing.Size(152, 22);
            this.toolStripMenuItem_Detached_Remove.Text = global::LordeNix.Properties.Resources.Text_Remove;
            this.toolStripMenuItem_Detached_Remove.Click += new System.EventHandler(this.button_Detached_Remove_Click);
            // 
            // toolStripMenuItem_Detached_RemoveAll
            // 
            this.toolStripMenuItem_Detached_RemoveAll.Name = "toolStripMenuItem_Detached_RemoveAll";
            this.toolStripMenuItem_Detached_RemoveAll.Size = new System.Drawing.Size(152, 22);
            this.toolStripMenuItem_Detached_RemoveAll.Text = global::LordeNix.Properties.Resources.Text_RemoveAll;
            this.toolStripMenuItem_Detached_RemoveAll.Click += new System.EventHandler(this.button_Detached_RemoveAll_Click);
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel.ColumnCount = 1;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.groupBox_Detached, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.groupBox_Attached, 0, 0);
            this.tableLayoutPanel.Location = new System.Drawing.Point(5, 5);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 2;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(390, 255);
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // groupBox_Attached
            // 
            this.groupBox_Attached.Controls.Add(this.button_Attached_RemoveAll);
            this.groupBox_Attached.Controls.Add(this.button_Attached_Remove);
            this.groupBox_Attached.Controls.Add(this.filesGrid_Attached);
            this.groupBox_Attached.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox_Attached.Location = new System.Drawing.Point(3, 3);
            this.groupBox_Attached.Name = "groupBox_Attached";
            this.groupBox_Attached.Size = new System.Drawing.Size(384, 121);
            this.groupBox_Attached.TabIndex = 0;
            this.groupBox_Attached.TabStop = false;
            this.groupBox_Attached.Text = global::LordeNix.Properties.Resources.Verify_Files_groupBox_Attached_Text;
            // 
            // filesGrid_Attached
            // 
            this.filesGrid_Attached.AllowDrop = true;
            this.filesGrid_Attached.AllowUserToAddRows = false;
            this.filesGrid_Attached.AllowUserToDeleteRows = false;
            this.filesGrid_Attached.AllowUserToResizeRows = false;
            this.filesGrid_Attached.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.filesGrid_Attached.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.filesGrid_Attached.BackgroundColor = System.Drawing.SystemColors.Window;
            this.filesGrid_Attached.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.filesGrid_Attached.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.filesGrid_Attached.ContextMenuStrip = this.contextMenuStrip_Attached;
            this.filesGrid_Attached.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.filesGrid_Attached.Location = new System.Drawing.Point(5, 20);
            this.filesGrid_Attached.Name = "filesGrid_Attached";
            this.filesGrid_Attached.RowHeadersVisible = false;
            this.filesGrid_Attached.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.filesGrid_Attached.ShowCellErrors = false;
            this.filesGrid_Attached.ShowEditingIcon = false;
            this.filesGrid_Attached.ShowRowErrors = false;
            this.filesGrid_Attached.Size = new System.Drawing.Size(374, 65);
            this.filesGrid_Attached.TabIndex = 0;
            // 
            // button_Attached_Remove
            // 
            this.button_Attached_Remove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Attached_Remove.Location = new System.Drawing.Point(174, 93);
            this.button_Attached_Remove.Name = "button_Attached_Remove";
            this.button_Attached_Remove.Size = new System.Drawing.Size(100, 23);
            this.button_Attached_Remove.TabIndex = 1;
            this.button_Attached_Remove.Text = global::LordeNix.Properties.Resources.Text_Remove;
            this.button_Attached_Remove.UseVisualStyleBackColor = true;
            this.button_Attached_Remove.Click += new System.EventHandler(this.button_Attached_Remove_Click);
            // 
            // button_Attached_RemoveAll
            // 
            this.button_Attached_RemoveAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Attached_RemoveAll.Location = new System.Drawing.Point(279, 93);
            this.button_Attached_RemoveAll.Name = "button_Attached_RemoveAll";
            this.button_Attached_RemoveAll.Size = new System.Drawing.Size(100, 23);
            this.button_Attached_RemoveAll.TabIndex = 2;
            this.button_Attached_RemoveAll.Text = global::LordeNix.Properties.Resources.Text_RemoveAll;
            this.button_Attached_RemoveAll.UseVisualStyleBackColor = true;
            this.button_Attached_RemoveAll.Click += new System.EventHandler(this.button_Attached_RemoveAll_Click);
            // 
            // groupBox_Detached
            // 
            this.groupBox_Detached.Controls.Add(this.button_Detached_RemoveAll);
            this.groupBox_Detached.Controls.Add(this.button_Detached_Remove);
            this.groupBox_Detached.Controls.Add(this.filesGrid_Detached);
            this.groupBox_Detached.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox_Detached.Location = new System.Drawing.Point(3, 130);
            this.groupBox_Detached.Name = "groupBox_Detached";
            this.groupBox_Detached.Size = new System.Drawing.Size(384, 122);
            this.groupBox_Detached.TabIndex = 1;
            this.groupBox_Detached.TabStop = false;
            this.groupBox_Detached.Text = global::LordeNix.Properties.Resources.Verify_Files_groupBox_Detached_Text;
            // 
            // button_Detached_RemoveAll
            // 
            this.button_Detached_RemoveAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Detached_RemoveAll.Location = new System.Drawing.Point(279, 93);
            this.button_Detached_RemoveAll.Name = "button_Detached_RemoveAll";
            this.button_Detached_RemoveAll.Size = new System.Drawing.Size(100, 23);
            this.button_Detached_RemoveAll.TabIndex = 2;
            this.button_Detached_RemoveAll.Text = global::LordeNix.Properties.Resources.Text_RemoveAll;
            this.button_Detached_RemoveAll.UseVisualStyleBackColor = true;
            this.button_Detached_RemoveAll.Click += new System.EventHandler(this.button_Detached_RemoveAll_Click);
            // 
            // button_Detached_Remove
            // 
            this.button_Detached_Remove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Detached_Remove.Location = new System.Drawing.Point(174, 93);
            this.button_Detached_Remove.Name = "button_Detached_Remove";
            this.button_Detached_Remove.Size = new System.Drawing.Size(100, 23);
            this.button_Detached_Remove.TabIndex = 1;
            this.button_Detached_Remove.Text = global::LordeNix.Properties.Resources.Text_Remove;
            this.button_Detached_Remove.UseVisualStyleBackColor = true;
            this.button_Detached_Remove.Click += new System.EventHandler(this.button_Detached_Remove_Click);
            // 
            // filesGrid_Detached
            // 
            this.filesGrid_Detached.AllowDrop = true;
            this.filesGrid_Detached.AllowUserToAddRows = false;
            this.filesGrid_Detached.AllowUserToDeleteRows = false;
            this.filesGrid_Detached.AllowUserToResizeRows = false;
            this.filesGrid_Detached.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.filesGrid_Detached.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.filesGrid_Detached.BackgroundColor = System.Drawing.SystemColors.Window;
            this.filesGrid_Detached.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.filesGrid_Detached.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.filesGrid_Detached.ContextMenuStrip = this.contextMenuStrip_Detached;
            this.filesGrid_Detached.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.filesGrid_Detached.Location = new System.Drawing.Point(5, 20);
            this.filesGrid_Detached.Name = "filesGrid_Detached";
            this.filesGrid_Detached.RowHeadersVisible = false;
            this.filesGrid_Detached.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.filesGrid_Detached.ShowCellErrors = false;
            this.filesGrid_Detached.ShowEditingIcon = false;
            this.filesGrid_Detached.ShowRowErrors = false;
            this.filesGrid_Detached.Size = new System.Drawing.Size(374, 65);
            this.filesGrid_Detached.TabIndex = 0;
            // 
            // button_Add
            // 
            this.button_Add.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_Add.Location = new System.Drawing.Point(5, 270);
            this.button_Add.Name = "button_Add";
            this.button_Add.Size = new System.Drawing.Size(100, 23);
            this.button_Add.TabIndex = 1;
            this.button_Add.Text = global::LordeNix.Properties.Resources.Text_Add;
            this.button_Add.UseVisualStyleBackColor = true;
            this.button_Add.Click += new System.EventHandler(this.button_Add_Click);
            // 
            // Verify_Files
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.button_Add);
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "Verify_Files";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.Size = new System.Drawing.Size(400, 300);
            this.tableLayoutPanel.ResumeLayout(false);
            this.groupBox_Attached.ResumeLayout(false);
            this.groupBox_Detached.ResumeLayout(false);
            this.contextMenuStrip_Attached.ResumeLayout(false);
            this.contextMenuStrip_Detached.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.filesGrid_Attached)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.filesGrid_Detached)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.Button button_Add;
        private System.Windows.Forms.GroupBox groupBox_Attached;
        private LordeNix.FilesGrid filesGrid_Attached;
        private System.Windows.Forms.Button button_Attached_Remove;
        private System.Windows.Forms.Button button_Attached_RemoveAll;
        private System.Windows.Forms.GroupBox groupBox_Detached;
        private LordeNix.FilesGrid filesGrid_Detached;
        private System.Windows.Forms.Button button_Detached_Remove;
        private System.Windows.Forms.Button button_Detached_RemoveAll;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip_Attached;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip_Detached;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Attached_Add;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Detached_Add;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Attached_Remove;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Attached_RemoveAll;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Detached_Remove;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Detached_RemoveAll;
    }
}
