using SPS.UI;
using System.Windows.Forms;

namespace LordeNix.Wizard {
	partial class Sign_CAdES {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.collapsableGroupBox_CheckBox_CAdES = new CollapsableGroupBox_CheckBox();
			this.label_CAdES_Address = new System.Windows.Forms.Label();
			this.textBox_CAdES_Address = new System.Windows.Forms.TextBox();
			this.button_CAdES_Choose = new System.Windows.Forms.Button();
			this.button_CAdES_Settings = new System.Windows.Forms.Button();
			this.tsa_View_MessageTimestamp = new LordeNix.Wizard.TSA_View2();
			this.tsa_View_SignatureTimestamp = new LordeNix.Wizard.TSA_View2();
			this.collapsableGroupBox_CheckBox_SignerLocation = new CollapsableGroupBox_CheckBox();
			this.label_SignerLocation = new System.Windows.Forms.Label();
			this.button_EditSignerLocation = new System.Windows.Forms.Button();
			this.textBox_SignerLocation = new System.Windows.Forms.TextBox();
			this.collapsableGroupBox_CheckBox_CAdES.SuspendLayout();
			this.tsa_View_MessageTimestamp.SuspendLayout();
			this.tsa_View_SignatureTimestamp.SuspendLayout();
			this.collapsableGroupBox_CheckBox_SignerLocation.SuspendLayout();
			this.SuspendLayout();
			// 
			// collapsableGroupBox_CheckBox_CAdES
			// 
			this.collapsableGroupBox_CheckBox_CAdES.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.collapsableGroupBox_CheckBox_CAdES.Collapsable = false;
			this.collapsableGroupBox_CheckBox_CAdES.Controls.Add(this.label_CAdES_Address);
			this.collapsableGroupBox_CheckBox_CAdES.Controls.Add(this.textBox_CAdES_Address);
			this.collapsableGroupBox_CheckBox_CAdES.Controls.Add(this.button_CAdES_Choose);
			this.collapsableGroupBox_CheckBox_CAdES.Controls.Add(this.button_CAdES_Settings);
			this.collapsableGroupBox_CheckBox_CAdES.Location = new System.Drawing.Point(5, 5);
			this.collapsableGroupBox_CheckBox_CAdES.Name = "collapsableGroupBox_CheckBox_CAdES";
			this.collapsableGroupBox_CheckBox_CAdES.Size = new System.Drawing.Size(690, 50);
			this.collapsableGroupBox_CheckBox_CAdES.TabIndex = 2;
			this.collapsableGroupBox_CheckBox_CAdES.TabStop = false;
			this.collapsableGroupBox_CheckBox_CAdES.CheckedChanged += new System.EventHandler(this.collapsableGroupBox_CheckBox_CAdES_CheckedChanged);
			// 
			// label_CAdES_Address
			// 
			this.label_CAdES_Address.Location = new System.Drawing.Point(5, 20);
			this.label_CAdES_Address.Name = "label_CAdES_Address";
			this.label_CAdES_Address.Size = new System.Drawing.Size(179, 20);
			this.label_CAdES_Address.Text = global::LordeNix.Properties.Resources.Text_TSA_Address2;
			this.label_CAdES_Address.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// textBox_CAdES_Address
			// 
			this.textBox_CAdES_Address.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.textBox_CAdES_Address.Location = new System.Drawing.Point(191, 20);
			this.textBox_CAdES_Address.Name = "textBox_CAdES_Address";
			this.textBox_CAdES_Address.Size = new System.Drawing.Size(361, 20);
			this.textBox_CAdES_Address.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_CAdES_Address_Validating);
			// 
			// button_CAdES_Choose
			// 
			this.button_CAdES_Choose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.button_CAdES_Choose.Location = new System.Drawing.Point(558, 19);
			this.button_CAdES_Choose.Name = "button_CAdES_Choose";
			this.button_CAdES_Choose.Size = new System.Drawing.Size(30, 23);
			this.button_CAdES_Choose.TabIndex = 4;
			this.button_CAdES_Choose.Text = global::LordeNix.Properties.Resources.Text_Ellipsis;
			this.button_CAdES_Choose.UseVisualStyleBackColor = true;
			this.button_CAdES_Choose.Click += new System.EventHandler(this.button_CAdES_Choose_Click);
			// 
			// button_CAdES_Settings
			// 
			this.button_CAdES_Settings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.button_CAdES_Settings.Location = new System.Drawing.Point(594, 19);
			this.button_CAdES_Settings.Name = "button_CAdES_Settings";
			this.button_CAdES_Settings.Size = new System.Drawing.Size(90, 23);
			this.button_CAdES_Settings.TabIndex = 5;
			this.button_CAdES_Settings.Text = global::LordeNix.Properties.Resources.Text_Settings2;
			this.button_CAdES_Settings.UseVisualStyleBackColor = true;
			this.button_CAdES_Settings.Click += new System.EventHandler(this.button_CAdES_Settings_Click);
			// 
			// tsa_View_MessageTimestamp
			// 
			this.tsa_View_MessageTimestamp.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tsa_View_MessageTimestamp.Checked = false;
			this.tsa_View_MessageTimestamp.Location = new System.Drawing.Point(5, 61);
			this.tsa_View_MessageTimestamp.Name = "tsa_View_MessageTimestamp";
			this.tsa_View_MessageTimestamp.Size = new System.Drawing.Size(690, 140);
			this.tsa_View_MessageTimestamp.TabIndex = 1;
			this.tsa_View_MessageTimestamp.TabStop = false;
			this.tsa_View_MessageTimestamp.TSA = null;
			// 
			// tsa_View_SignatureTimestamp
			// 
			this.tsa_View_SignatureTimestamp.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tsa_View_SignatureTimestamp.Checked = false;
			this.tsa_View_SignatureTimestamp.Location = new System.Drawing.Point(5, 207);
			this.tsa_View_SignatureTimestamp.Name = "tsa_View_SignatureTimestamp";
			this.tsa_View_SignatureTimestamp.Size = new System.Drawing.Size(690, 140);
			this.tsa_View_SignatureTimestamp.TabIndex = 2;
			this.tsa_View_SignatureTimestamp.TabStop = false;
			this.tsa_View_SignatureTimestamp.TSA = null;
			// 
			// collapsableGroupBox_CheckBox_SignerLocation
			// 
			this.collapsableGroupBox_CheckBox_SignerLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.collapsableGroupBox_CheckBox_SignerLocation.Collapsable = false;
			this.collapsableGroupBox_CheckBox_SignerLocation.Controls.Add(this.label_SignerLocation);
			this.collapsableGroupBox_CheckBox_SignerLocation.Controls.Add(this.button_EditSignerLocation);
			this.collapsableGroupBox_CheckBox_SignerLocation.Controls.Add(this.textBox_SignerLocation);
			this.collapsableGroupBox_CheckBox_SignerLocation.Location = new System.Drawing.Point(5, 353);
			this.collapsableGroupBox_CheckBox_SignerLocation.Name = "collapsableGroupBox_CheckBox_SignerLocation";
			this.collapsableGroupBox_CheckBox_SignerLocation.Size = new System.Drawing.Size(690, 52);
			this.collapsableGroupBox_CheckBox_SignerLocation.TabIndex = 4;
			this.collapsableGroupBox_CheckBox_SignerLocation.TabStop = false;
			// 
			// label_SignerLocation
			// 
			this.label_SignerLocation.AutoSize = true;
			this.label_SignerLocation.Location = new System.Drawing.Point(5, 22);
			this.label_SignerLocation.Name = "label_SignerLocation";
			this.label_SignerLocation.Size = new System.Drawing.Size(98, 13);
			this.label_SignerLocation.Text = "Местоположение:";
			// 
			// button_EditSignerLocation
			// 
			this.button_EditSignerLocation.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.button_EditSignerLocation.Location = new System.Drawing.Point(609, 17);
			this.button_EditSignerLocation.Name = "button_EditSignerLocation";
			this.button_EditSignerLocation.Size = new System.Drawing.Size(75, 23);
			this.button_EditSignerLocation.TabIndex = 2;
			this.button_EditSignerLocation.Text = global::LordeNix.Properties.Resources.Text_Change;
			this.button_EditSignerLocation.UseVisualStyleBackColor = true;
			this.button_EditSignerLocation.Click += new System.EventHandler(this.button_EditSignerLocation_Click);
			// 
			// textBox_SignerLocation
			// 
			this.textBox_SignerLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.textBox_SignerLocation.Enabled = false;
			this.textBox_SignerLocation.Location = new System.Drawing.Point(109, 19);
			this.textBox_SignerLocation.Name = "textBox_SignerLocation";
			this.textBox_SignerLocation.ReadOnly = true;
			this.textBox_SignerLocation.Size = new System.Drawing.Size(494, 20);
			// 
			// AddSign_CAdES
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.collapsableGroupBox_CheckBox_SignerLocation);
			this.Controls.Add(this.collapsableGroupBox_CheckBox_CAdES);
			this.Controls.Add(this.tsa_View_MessageTimestamp);
			this.Controls.Add(this.tsa_View_SignatureTimestamp);
			this.Name = "AddSign_CAdES";
			this.Size = new System.Drawing.Size(700, 410);
			this.collapsableGroupBox_CheckBox_CAdES.ResumeLayout(true);
			this.tsa_View_MessageTimestamp.ResumeLayout(true);
			this.tsa_View_SignatureTimestamp.ResumeLayout(true);
			this.collapsableGroupBox_CheckBox_SignerLocation.ResumeLayout(false);
			this.collapsableGroupBox_CheckBox_SignerLocation.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion
		private CollapsableGroupBox_CheckBox collapsableGroupBox_CheckBox_CAdES;
		private Label label_CAdES_Address;
		private TextBox textBox_CAdES_Address;
		private Button button_CAdES_Choose;
		private Button button_CAdES_Settings;
		private TSA_View2 tsa_View_MessageTimestamp;
		private TSA_View2 tsa_View_SignatureTimestamp;
		private CollapsableGroupBox_CheckBox collapsableGroupBox_CheckBox_SignerLocation;
		private Button button_EditSignerLocation;
		private TextBox textBox_SignerLocation;
		private Label label_SignerLocation;

    }
}
