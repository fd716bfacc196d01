namespace LordeNix.Update
{
	partial class UpdateDialog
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

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.button_Close = new System.Windows.Forms.Button();
			this.groupBox_Action = new System.Windows.Forms.GroupBox();
			this.panel_Update = new System.Windows.Forms.Panel();
			this.button_Update = new System.Windows.Forms.Button();
			this.label_NewVersionNumber = new System.Windows.Forms.Label();
			this.label_CurrentVersionNumber = new System.Windows.Forms.Label();
			this.label_NewVersion = new System.Windows.Forms.Label();
			this.label_CurrentVersion = new System.Windows.Forms.Label();
			this.panel_Checking = new System.Windows.Forms.Panel();
			this.progressBar_Checking = new System.Windows.Forms.ProgressBar();
			this.label_Checking = new System.Windows.Forms.Label();
			this.panel_LastCheck = new System.Windows.Forms.Panel();
			this.button_Check = new System.Windows.Forms.Button();
			this.label_LastCheck = new System.Windows.Forms.Label();
			this.collapsableGroupBox_Settings = new SPS.UI.CollapsableGroupBox();
			this.radioButton_Month = new System.Windows.Forms.RadioButton();
			this.radioButton_Week = new System.Windows.Forms.RadioButton();
			this.radioButton_Day = new System.Windows.Forms.RadioButton();
			this.checkBox = new System.Windows.Forms.CheckBox();
			this.groupBox_Action.SuspendLayout();
			this.panel_Update.SuspendLayout();
			this.panel_Checking.SuspendLayout();
			this.panel_LastCheck.SuspendLayout();
			this.collapsableGroupBox_Settings.SuspendLayout();
			this.SuspendLayout();
			// 
			// button_Close
			// 
			this.button_Close.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_Close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_Close.Location = new System.Drawing.Point(215, 445);
			this.button_Close.Name = "button_Close";
			this.button_Close.Size = new System.Drawing.Size(75, 25);
			this.button_Close.TabIndex = 2;
			this.button_Close.Text = LordeNix.Properties.Resources.Text_Close;
			this.button_Close.UseVisualStyleBackColor = true;
			this.button_Close.Click += new System.EventHandler(this.button_Close_Click);
			// 
			// groupBox_Action
			// 
			this.groupBox_Action.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox_Action.Controls.Add(this.panel_LastCheck);
			this.groupBox_Action.Controls.Add(this.panel_Update);
			this.groupBox_Action.Controls.Add(this.panel_Checking);
			this.groupBox_Action.Location = new System.Drawing.Point(5, 0);
			this.groupBox_Action.Name = "groupBox_Action";
			this.groupBox_Action.Size = new System.Drawing.Size(290, 312);
			this.groupBox_Action.TabIndex = 0;
			this.groupBox_Action.TabStop = false;
			// 
			// panel_Update
			// 
			this.panel_Update.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.panel_Update.Controls.Add(this.button_Update);
			this.panel_Update.Controls.Add(this.label_NewVersionNumber);
			this.panel_Update.Controls.Add(this.label_CurrentVersionNumber);
			this.panel_Update.Controls.Add(this.label_NewVersion);
			this.panel_Update.Controls.Add(this.label_CurrentVersion);
			this.panel_Update.Location = new System.Drawing.Point(5, 212);
			this.panel_Update.Name = "panel_Update";
			this.panel_Update.Size = new System.Drawing.Size(280, 95);
			this.panel_Update.TabIndex = 2;
			// 
			// button_Update
			// 
			this.button_Update.Location = new System.Drawing.Point(95, 65);
			this.button_Update.Name = "button_Update";
			this.button_Update.Size = new System.Drawing.Size(100, 25);
			this.button_Update.TabIndex = 4;
			this.button_Update.Text = LordeNix.Properties.Resources.Text_Update;
			this.button_Update.UseVisualStyleBackColor = true;
			this.button_Update.Click += new System.EventHandler(this.button_Update_Click);
			// 
			// label_NewVersionNumber
			// 
			this.label_NewVersionNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.label_NewVersionNumber.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.label_NewVersionNumber.Location = new System.Drawing.Point(185, 30);
			this.label_NewVersionNumber.Name = "label_NewVersionNumber";
			this.label_NewVersionNumber.Size = new System.Drawing.Size(90, 20);
			this.label_NewVersionNumber.TabIndex = 3;
			this.label_NewVersionNumber.Text = "1.0.0.1";
			this.label_NewVersionNumber.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label_CurrentVersionNumber
			// 
			this.label_CurrentVersionNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.label_CurrentVersionNumber.Location = new System.Drawing.Point(185, 5);
			this.label_CurrentVersionNumber.Name = "label_CurrentVersionNumber";
			this.label_CurrentVersionNumber.Size = new System.Drawing.Size(90, 20);
			this.label_CurrentVersionNumber.TabIndex = 1;
			this.label_CurrentVersionNumber.Text = "1.0.0.1";
			this.label_CurrentVersionNumber.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label_NewVersion
			// 
			this.label_NewVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.label_NewVersion.Location = new System.Drawing.Point(5, 30);
			this.label_NewVersion.Name = "label_NewVersion";
			this.label_NewVersion.Size = new System.Drawing.Size(175, 20);
			this.label_NewVersion.TabIndex = 2;
			this.label_NewVersion.Text = LordeNix.Properties.Resources.Text_UpdateFound;
			this.label_NewVersion.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label_CurrentVersion
			// 
			this.label_CurrentVersion.Location = new System.Drawing.Point(5, 5);
			this.label_CurrentVersion.Name = "label_CurrentVersion";
			this.label_CurrentVersion.Size = new System.Drawing.Size(175, 20);
			this.label_CurrentVersion.TabIndex = 0;
			this.label_CurrentVersion.Text = LordeNix.Properties.Resources.Text_CurrentVersion;
			this.label_CurrentVersion.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// panel_Checking
			// 
			this.panel_Checking.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.panel_Checking.Controls.Add(this.progressBar_Checking);
			this.panel_Checking.Controls.Add(this.label_Checking);
			this.panel_Checking.Location = new System.Drawing.Point(5, 112);
			this.panel_Checking.Name = "panel_Checking";
			this.panel_Checking.Size = new System.Drawing.Size(280, 95);
			this.panel_Checking.TabIndex = 1;
			// 
			// progressBar_Checking
			// 
			this.progressBar_Checking.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.progressBar_Checking.Location = new System.Drawing.Point(30, 55);
			this.progressBar_Checking.Name = "progressBar_Checking";
			this.progressBar_Checking.Size = new System.Drawing.Size(220, 15);
			this.progressBar_Checking.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			this.progressBar_Checking.TabIndex = 1;
			// 
			// label_Checking
			// 
			this.label_Checking.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.label_Checking.Location = new System.Drawing.Point(30, 30);
			this.label_Checking.Name = "label_Checking";
			this.label_Checking.Size = new System.Drawing.Size(220, 25);
			this.label_Checking.TabIndex = 0;
			this.label_Checking.Text = LordeNix.Properties.Resources.Text_SearchingForUpdates;
			this.label_Checking.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// panel_LastCheck
			// 
			this.panel_LastCheck.Controls.Add(this.button_Check);
			this.panel_LastCheck.Controls.Add(this.label_LastCheck);
			this.panel_LastCheck.Location = new System.Drawing.Point(5, 12);
			this.panel_LastCheck.Name = "panel_LastCheck";
			this.panel_LastCheck.Size = new System.Drawing.Size(280, 95);
			this.panel_LastCheck.TabIndex = 0;
			// 
			// button_Check
			// 
			this.button_Check.Location = new System.Drawing.Point(65, 65);
			this.button_Check.Name = "button_Check";
			this.button_Check.Size = new System.Drawing.Size(150, 25);
			this.button_Check.TabIndex = 1;
			this.button_Check.Text = LordeNix.Properties.Resources.Text_CheckNow;
			this.button_Check.UseVisualStyleBackColor = true;
			this.button_Check.Click += new System.EventHandler(this.button_Check_Click);
			// 
			// label_LastCheck
			// 
			this.label_LastCheck.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.label_LastCheck.Location = new System.Drawing.Point(5, 30);
			this.label_LastCheck.Name = "label_LastCheck";
			this.label_LastCheck.Size = new System.Drawing.Size(270, 20);
			this.label_LastCheck.TabIndex = 0;
			this.label_LastCheck.Text = LordeNix.Properties.Resources.Text_LastCheck;
			this.label_LastCheck.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// collapsableGroupBox_Settings
			// 
			this.collapsableGroupBox_Settings.Controls.Add(this.radioButton_Month);
			this.collapsableGroupBox_Settings.Controls.Add(this.radioButton_Week);
			this.collapsableGroupBox_Settings.Controls.Add(this.radioButton_Day);
			this.collapsableGroupBox_Settings.Controls.Add(this.checkBox);
			this.collapsableGroupBox_Settings.Location = new System.Drawing.Point(5, 320);
			this.collapsableGroupBox_Settings.Name = "collapsableGroupBox_Settings";
			this.collapsableGroupBox_Settings.Size = new System.Drawing.Size(290, 115);
			this.collapsableGroupBox_Settings.TabIndex = 1;
			this.collapsableGroupBox_Settings.TabStop = false;
			this.collapsableGroupBox_Settings.Text = LordeNix.Properties.Resources.Text_UpdateSettings;
			// 
			// radioButton_Month
			// 
			this.radioButton_Month.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.radioButton_Month.Location = new System.Drawing.Point(20, 90);
			this.radioButton_Month.Name = "radioButton_Month";
			this.radioButton_Month.Size = new System.Drawing.Size(265, 20);
			this.radioButton_Month.TabIndex = 3;
			this.radioButton_Month.TabStop = true;
			this.radioButton_Month.Text = LordeNix.Properties.Resources.Text_EveryMonth;
			this.radioButton_Month.UseVisualStyleBackColor = true;
			this.radioButton_Month.Click += new System.EventHandler(this.AutoUpdate_Changed);
			// 
			// radioButton_Week
			// 
			this.radioButton_Week.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.radioButton_Week.Location = new System.Drawing.Point(20, 65);
			this.radioButton_Week.Name = "radioButton_Week";
			this.radioButton_Week.Size = new System.Drawing.Size(265, 20);
			this.radioButton_Week.TabIndex = 2;
			this.radioButton_Week.TabStop = true;
			this.radioButton_Week.Text = LordeNix.Properties.Resources.Text_EveryWeek;
			this.radioButton_Week.UseVisualStyleBackColor = true;
			this.radioButton_Week.Click += new System.EventHandler(this.AutoUpdate_Changed);
			// 
			// radioButton_Day
			// 
			this.radioButton_Day.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.radioButton_Day.Checked = true;
			this.radioButton_Day.Location = new System.Drawing.Point(20, 40);
			this.radioButton_Day.Name = "radioButton_Day";
			this.radioButton_Day.Size = new System.Drawing.Size(265, 20);
			this.radioButton_Day.TabIndex = 1;
			this.radioButton_Day.TabStop = true;
			this.radioButton_Day.Text = LordeNix.Properties.Resources.Text_EveryDay;
			this.radioButton_Day.UseVisualStyleBackColor = true;
			this.radioButton_Day.Click += new System.EventHandler(this.AutoUpdate_Changed);
			// 
			// checkBox
			// 
			this.checkBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.checkBox.Location = new System.Drawing.Point(5, 15);
			this.checkBox.Name = "checkBox";
			this.checkBox.Size = new System.Drawing.Size(280, 20);
			this.checkBox.TabIndex = 0;
			this.checkBox.Text = LordeNix.Properties.Resources.Text_AutoCheckForUpdates;
			this.checkBox.UseVisualStyleBackColor = true;
			this.checkBox.Click += new System.EventHandler(this.AutoUpdate_Changed);
			// 
			// UpdateDialog
			// 
			this.AcceptButton = this.button_Close;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button_Close;
			this.ClientSize = new System.Drawing.Size(300, 478);
			this.Controls.Add(this.collapsableGroupBox_Settings);
			this.Controls.Add(this.groupBox_Action);
			this.Controls.Add(this.button_Close);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = LordeNix.Properties.Resources.fj_logo;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UpdateDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = LordeNix.Properties.Resources.Text_ProgramUpdate;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UpdateDialog_FormClosing);
			this.groupBox_Action.ResumeLayout(false);
			this.panel_Update.ResumeLayout(false);
			this.panel_Checking.ResumeLayout(false);
			this.panel_LastCheck.ResumeLayout(false);
			this.collapsableGroupBox_Settings.ResumeLayout(false);
			this.collapsableGroupBox_Settings.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Button button_Close;
		private System.Windows.Forms.GroupBox groupBox_Action;
		private System.Windows.Forms.Panel panel_Update;
		private System.Windows.Forms.Button button_Update;
		private System.Windows.Forms.Label label_NewVersionNumber;
		private System.Windows.Forms.Label label_CurrentVersionNumber;
		private System.Windows.Forms.Label label_NewVersion;
		private System.Windows.Forms.Label label_CurrentVersion;
		private System.Windows.Forms.Panel panel_Checking;
		private System.Windows.Forms.ProgressBar progressBar_Checking;
		private System.Windows.Forms.Label label_Checking;
		private System.Windows.Forms.Panel panel_LastCheck;
		private System.Windows.Forms.Button button_Check;
		private System.Windows.Forms.Label label_LastCheck;
		private SPS.UI.CollapsableGroupBox collapsableGroupBox_Settings;
		private System.Windows.Forms.RadioButton radioButton_Month;
		private System.Windows.Forms.RadioButton radioButton_Week;
		private System.Windows.Forms.RadioButton radioButton_Day;
		private System.Windows.Forms.CheckBox checkBox;
	}
}
