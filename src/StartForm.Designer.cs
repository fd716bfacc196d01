namespace LordeNix
{
    partial class StartForm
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
            this.button_Encrypt = new System.Windows.Forms.Button();
            this.button_Decrypt = new System.Windows.Forms.Button();
            this.button_Sign = new System.Windows.Forms.Button();
            this.button_Verify = new System.Windows.Forms.Button();
            this.button_AddSign = new System.Windows.Forms.Button();
            this.button_CounterSign = new System.Windows.Forms.Button();
            this.button_Close = new System.Windows.Forms.Button();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.toolStripMenuItem_File = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Encrypt = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Decrypt = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Sign = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Verify = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_AddSign = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_CoSign = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_DeleteSign = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator_File1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem_Exit = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Help = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_About = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Update = new System.Windows.Forms.ToolStripMenuItem();
            this.button_DeleteSign = new System.Windows.Forms.Button();
            this.groupBox_CAdES = new System.Windows.Forms.GroupBox();
            this.button_CAdES_Verify = new System.Windows.Forms.Button();
            this.button_CAdES_CounterSign = new System.Windows.Forms.Button();
            this.button_CAdES_Enhance = new System.Windows.Forms.Button();
            this.button_CAdES = new System.Windows.Forms.Button();
            this.menuStrip.SuspendLayout();
            this.groupBox_CAdES.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_Encrypt
            // 
            this.button_Encrypt.Location = new System.Drawing.Point(5, 30);
            this.button_Encrypt.Name = "button_Encrypt";
            this.button_Encrypt.Size = new System.Drawing.Size(150, 25);
            this.button_Encrypt.TabIndex = 1;
            this.button_Encrypt.Text = LordeNix.Properties.Resources.Text_Encrypt;
            this.button_Encrypt.UseVisualStyleBackColor = true;
            this.button_Encrypt.Click += new System.EventHandler(this.Encrypt_Click);
            // 
            // button_Decrypt
            // 
            this.button_Decrypt.Location = new System.Drawing.Point(160, 30);
            this.button_Decrypt.Name = "button_Decrypt";
            this.button_Decrypt.Size = new System.Drawing.Size(150, 25);
            this.button_Decrypt.TabIndex = 2;
            this.button_Decrypt.Text = LordeNix.Properties.Resources.Text_Decrypt;
            this.button_Decrypt.UseVisualStyleBackColor = true;
            this.button_Decrypt.Click += new System.EventHandler(this.Decrypt_Click);
            // 
            // button_Sign
            // 
            this.button_Sign.Location = new System.Drawing.Point(5, 80);
            this.button_Sign.Name = "button_Sign";
            this.button_Sign.Size = new System.Drawing.Size(150, 25);
            this.button_Sign.TabIndex = 3;
            this.button_Sign.Text = LordeNix.Properties.Resources.Text_Sign;
            this.button_Sign.UseVisualStyleBackColor = true;
            this.button_Sign.Click += new System.EventHandler(this.Sign_Click);
            // 
            // button_Verify
            // 
            this.button_Verify.Location = new System.Drawing.Point(160, 80);
            this.button_Verify.Name = "button_Verify";
            this.button_Verify.Size = new System.Drawing.Size(150, 25);
            this.button_Verify.TabIndex = 4;
            this.button_Verify.Text = LordeNix.Properties.Resources.Text_Verify;
            this.button_Verify.UseVisualStyleBackColor = true;
            this.button_Verify.Click += new System.EventHandler(this.Verify_Click);
            // 
            // button_AddSign
            // 
            this.button_AddSign.Location = new System.Drawing.Point(5, 110);
            this.button_AddSign.Name = "button_AddSign";
            this.button_AddSign.Size = new System.Drawing.Size(150, 25);
            this.button_AddSign.TabIndex = 5;
            this.button_AddSign.Text = LordeNix.Properties.Resources.Text_AddSign;
            this.button_AddSign.UseVisualStyleBackColor = true;
            this.button_AddSign.Click += new System.EventHandler(this.AddSign_Click);
            // 
            // button_CounterSign
            // 
            this.button_CounterSign.Location = new System.Drawing.Point(160, 110);
            this.button_CounterSign.Name = "button_CounterSign";
            this.button_CounterSign.Size = new System.Drawing.Size(150, 25);
            this.button_CounterSign.TabIndex = 6;
            this.button_CounterSign.Text = LordeNix.Properties.Resources.Text_CoSign;
            this.button_CounterSign.UseVisualStyleBackColor = true;
            this.button_CounterSign.Click += new System.EventHandler(this.CoSign_Click);
            // 
            // button_Close
            // 
            this.button_Close.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Close.Location = new System.Drawing.Point(625, 485);
            this.button_Close.Name = "button_Close";
            this.button_Close.Size = new System.Drawing.Size(150, 25);
            this.button_Close.TabIndex = 9;
            this.button_Close.Text = LordeNix.Properties.Resources.Text_Close;
            this.button_Close.UseVisualStyleBackColor = true;
            this.button_Close.Click += new System.EventHandler(this.Close_Click);
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_File,
            this.toolStripMenuItem_Help});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(782, 24);
            this.menuStrip.TabIndex = 0;
            this.menuStrip.Text = "menuStrip";
            // 
            // toolStripMenuItem_File
            // 
            this.toolStripMenuItem_File.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_Encrypt,
            this.toolStripMenuItem_Decrypt,
            this.toolStripMenuItem_Sign,
            this.toolStripMenuItem_Verify,
            this.toolStripMenuItem_AddSign,
            this.toolStripMenuItem_CoSign,
            this.toolStripMenuItem_DeleteSign,
            this.toolStripSeparator_File1,
            this.toolStripMenuItem_Exit});
            this.toolStripMenuItem_File.Name = "toolStripMenuItem_File";
            this.toolStripMenuItem_File.Size = new System.Drawing.Size(45, 20);
            this.toolStripMenuItem_File.Text = LordeNix.Properties.Resources.Menu_File;
            // 
            // toolStripMenuItem_Encrypt
            // 
            this.toolStripMenuItem_Encrypt.Name = "toolStripMenuItem_Encrypt";
            this.toolStripMenuItem_Encrypt.Size = new System.Drawing.Size(213, 22);
            this.toolStripMenuItem_Encrypt.Text = LordeNix.Properties.Resources.Menu_Encrypt;
            this.toolStripMenuItem_Encrypt.Click += new System.EventHandler(this.Encrypt_Click);
            // 
            // toolStripMenuItem_Decrypt
            // 
            this.toolStripMenuItem_Decrypt.Name = "toolStripMenuItem_Decrypt";
            this.toolStripMenuItem_Decrypt.Size = new System.Drawing.Size(213, 22);
            this.toolStripMenuItem_Decrypt.Text = LordeNix.Properties.Resources.Menu_Decrypt;
            this.toolStripMenuItem_Decrypt.Click += new System.EventHandler(this.Decrypt_Click);
            // 
            // toolStripMenuItem_Sign
            // 
            this.toolStripMenuItem_Sign.Name = "toolStripMenuItem_Sign";
            this.toolStripMenuItem_Sign.Size = new System.Drawing.Size(213, 22);
            this.toolStripMenuItem_Sign.Text = LordeNix.Properties.Resources.Menu_Sign;
            this.toolStripMenuItem_Sign.Click += new System.EventHandler(this.Sign_Click);
            // 
            // toolStripMenuItem_Verify
            // 
            this.toolStripMenuItem_Verify.Name = "toolStripMenuItem_Verify";
            this.toolStripMenuItem_Verify.Size = new System.Drawing.Size(213, 22);
            this.toolStripMenuItem_Verify.Text = LordeNix.Properties.Resources.Menu_Verify;
            this.toolStripMenuItem_Verify.Click += new System.EventHandler(this.Verify_Click);
            // 
            // toolStripMenuItem_AddSign
            // 
            this.toolStripMenuItem_AddSign.Name = "toolStripMenuItem_AddSign";
            this.toolStripMenuItem_AddSign.Size = new System.Drawing.Size(213, 22);
            this.toolStripMenuItem_AddSign.Text = LordeNix.Properties.Resources.Menu_AddSign;
            this.toolStripMenuItem_AddSign.Click += new System.EventHandler(this.AddSign_Click);
            // 
            // toolStripMenuItem_CoSign
            // 
            this.toolStripMenuItem_CoSign.Name = "toolStripMenuItem_CoSign";
            this.toolStripMenuItem_CoSign.Size = new System.Drawing.Size(213, 22);
            this.toolStripMenuItem_CoSign.Text = LordeNix.Properties.Resources.Menu_CoSign;
            this.toolStripMenuItem_CoSign.Click += new System.EventHandler(this.CoSign_Click);
            // 
            // toolStripMenuItem_DeleteSign
            // 
            this.toolStripMenuItem_DeleteSign.Name = "toolStripMenuItem_DeleteSign";
            this.toolStripMenuItem_DeleteSign.Size = new System.Drawing.Size(213, 22);
            this.toolStripMenuItem_DeleteSign.Text = LordeNix.Properties.Resources.Menu_DeleteSign;
            this.toolStripMenuItem_DeleteSign.Click += new System.EventHandler(this.DeleteSign_Click);
            // 
            // toolStripSeparator_File1
            // 
            this.toolStripSeparator_File1.Name = "toolStripSeparator_File1";
            this.toolStripSeparator_File1.Size = new System.Drawing.Size(210, 6);
            // 
            // toolStripMenuItem_Exit
            // 
            this.toolStripMenuItem_Exit.Name = "toolStripMenuItem_Exit";
            this.toolStripMenuItem_Exit.Size = new System.Drawing.Size(213, 22);
            this.toolStripMenuItem_Exit.Text = LordeNix.Properties.Resources.Menu_Exit;
            this.toolStripMenuItem_Exit.Click += new System.EventHandler(this.Close_Click);
            // 
            // toolStripMenuItem_Help
            // 
            this.toolStripMenuItem_Help.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_About,
            this.toolStripMenuItem_Update});
            this.toolStripMenuItem_Help.Name = "toolStripMenuItem_Help";
            this.toolStripMenuItem_Help.Size = new System.Drawing.Size(62, 20);
            this.toolStripMenuItem_Help.Text = LordeNix.Properties.Resources.Menu_Help;
            // 
            // toolStripMenuItem_About
            // 
            this.toolStripMenuItem_About.Name = "toolStripMenuItem_About";
            this.toolStripMenuItem_About.Size = new System.Drawing.Size(189, 22);
            this.toolStripMenuItem_About.Text = LordeNix.Properties.Resources.Text_About + Settings.Load().ProgramName + LordeNix.Properties.Resources.Text_Ellipsis;
            this.toolStripMenuItem_About.Click += new System.EventHandler(this.About_Click);
            // 
            // toolStripMenuItem_Update
            // 
            this.toolStripMenuItem_Update.Name = "toolStripMenuItem_Update";
            this.toolStripMenuItem_Update.Size = new System.Drawing.Size(189, 22);
            this.toolStripMenuItem_Update.Text = LordeNix.Properties.Resources.Menu_Update;
            this.toolStripMenuItem_Update.Click += new System.EventHandler(this.toolStripMenuItem_Update_Click);
            // 
            // button_DeleteSign
            // 
            this.button_DeleteSign.Location = new System.Drawing.Point(315, 110);
            this.button_DeleteSign.Name = "button_DeleteSign";
            this.button_DeleteSign.Size = new System.Drawing.Size(150, 25);
            this.button_DeleteSign.TabIndex = 7;
            this.button_DeleteSign.Text = LordeNix.Properties.Resources.Text_DeleteSign;
            this.button_DeleteSign.UseVisualStyleBackColor = true;
            this.button_DeleteSign.Click += new System.EventHandler(this.DeleteSign_Click);
            // 
            // groupBox_CAdES
            // 
            this.groupBox_CAdES.Controls.Add(this.button_CAdES_Verify);
            this.groupBox_CAdES.Controls.Add(this.button_CAdES_CounterSign);
            this.groupBox_CAdES.Controls.Add(this.button_CAdES_Enhance);
            this.groupBox_CAdES.Controls.Add(this.button_CAdES);
            this.groupBox_CAdES.Location = new System.Drawing.Point(5, 155);
            this.groupBox_CAdES.Name = "groupBox_CAdES";
            this.groupBox_CAdES.Size = new System.Drawing.Size(315, 80);
            this.groupBox_CAdES.TabIndex = 8;
            this.groupBox_CAdES.TabStop = false;
            this.groupBox_CAdES.Text = LordeNix.Properties.Resources.Text_CAdES;
            this.groupBox_CAdES.Visible = false;
            // 
            // button_CAdES_Verify
            // 
            this.button_CAdES_Verify.Location = new System.Drawing.Point(160, 50);
            this.button_CAdES_Verify.Name = "button_CAdES_Verify";
            this.button_CAdES_Verify.Size = new System.Drawing.Size(150, 25);
            this.button_CAdES_Verify.TabIndex = 3;
            this.button_CAdES_Verify.Text = LordeNix.Properties.Resources.Text_Verify;
            this.button_CAdES_Verify.UseVisualStyleBackColor = true;
            this.button_CAdES_Verify.Click += new System.EventHandler(this.button_CAdES_Verify_Click);
            // 
            // button_CAdES_CounterSign
            // 
            this.button_CAdES_CounterSign.Location = new System.Drawing.Point(5, 50);
            this.button_CAdES_CounterSign.Name = "button_CAdES_CounterSign";
            this.button_CAdES_CounterSign.Size = new System.Drawing.Size(150, 25);
            this.button_CAdES_CounterSign.TabIndex = 2;
            this.button_CAdES_CounterSign.Text = LordeNix.Properties.Resources.Text_CoSign;
            this.button_CAdES_CounterSign.UseVisualStyleBackColor = true;
            this.button_CAdES_CounterSign.Click += new System.EventHandler(this.button_CAdES_CounterSign_Click);
            // 
            // button_CAdES_Enhance
            // 
            this.button_CAdES_Enhance.Location = new System.Drawing.Point(160, 20);
            this.button_CAdES_Enhance.Name = "button_CAdES_Enhance";
            this.button_CAdES_Enhance.Size = new System.Drawing.Size(150, 25);
            this.button_CAdES_Enhance.TabIndex = 1;
            this.button_CAdES_Enhance.Text = LordeNix.Properties.Resources.Text_EnhanceSign;
            this.button_CAdES_Enhance.UseVisualStyleBackColor = true;
            this.button_CAdES_Enhance.Click += new System.EventHandler(this.button_CAdES_Enhance_Click);
            // 
            // button_CAdES
            // 
            this.button_CAdES.Location = new System.Drawing.Point(5, 20);
            this.button_CAdES.Name = "button_CAdES";
            this.button_CAdES.Size = new System.Drawing.Size(150, 25);
            this.button_CAdES.TabIndex = 0;
            this.button_CAdES.Text = LordeNix.Properties.Resources.Text_Sign;
            this.button_CAdES.UseVisualStyleBackColor = true;
            this.button_CAdES.Click += new System.EventHandler(this.button_CAdES_Click);
            // 
            // StartForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Close;
            this.ClientSize = new System.Drawing.Size(782, 516);
            this.Controls.Add(this.groupBox_CAdES);
            this.Controls.Add(this.button_DeleteSign);
            this.Controls.Add(this.button_CounterSign);
            this.Controls.Add(this.button_AddSign);
            this.Controls.Add(this.button_Close);
            this.Controls.Add(this.button_Verify);
            this.Controls.Add(this.button_Sign);
            this.Controls.Add(this.button_Decrypt);
            this.Controls.Add(this.button_Encrypt);
            this.Controls.Add(this.menuStrip);
            this.Icon = LordeNix.Properties.Resources.fj_logo;
            this.MainMenuStrip = this.menuStrip;
            this.MinimumSize = new System.Drawing.Size(790, 516);
            this.Name = "StartForm";
            this.Text = Settings.Load().ProgramName;
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.StartForm_MouseUp);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.StartForm_Paint);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.StartForm_MouseDown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.StartForm_FormClosing);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.StartForm_MouseMove);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.groupBox_CAdES.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button button_Encrypt;
        private System.Windows.Forms.Button button_Decrypt;
        private System.Windows.Forms.Button button_Sign;
        private System.Windows.Forms.Button button_Verify;
        private System.Windows.Forms.Button button_AddSign;
        private System.Windows.Forms.Button button_CounterSign;
        private System.Windows.Forms.Button button_Close;
        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_File;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Encrypt;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Decrypt;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Sign;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Verify;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_AddSign;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_CoSign;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Help;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_About;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator_File1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Exit;
        private System.Windows.Forms.Button button_DeleteSign;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_DeleteSign;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Update;
        private System.Windows.Forms.GroupBox groupBox_CAdES;
        private System.Windows.Forms.Button button_CAdES_Enhance;
        private System.Windows.Forms.Button button_CAdES;
        private System.Windows.Forms.Button button_CAdES_Verify;
        private System.Windows.Forms.Button button_CAdES_CounterSign;
    }
}
