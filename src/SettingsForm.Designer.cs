namespace LordeNix {
    using System;
    
    
    partial class SettingsForm : global::System.Windows.Forms.Form
    {
		
		private global::System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(SettingsForm));
            this.button_OK = new System.Windows.Forms.Button();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPage_Common = new System.Windows.Forms.TabPage();
            this.tsA_View_Common = new LordeNix.TSA_View();
            this.tabPage_Encrypt = new System.Windows.Forms.TabPage();
            this.checkBox_Encrypt_Greetings = new System.Windows.Forms.CheckBox();
            this.checkBox_Encrypt_Base64 = new System.Windows.Forms.CheckBox();
            this.chooseCertificate_Encrypt_DefaultCertificate = new LordeNix.ChooseCertificate();
            this.tabPage_Decrypt = new System.Windows.Forms.TabPage();
            this.checkBox_Decrypt_Greetings = new System.Windows.Forms.CheckBox();
            this.chooseCertificate_Decrypt_DefaultCertificate = new LordeNix.ChooseCertificate();
            this.tabPage_Sign = new System.Windows.Forms.TabPage();
            this.checkBox_Sign_Greetings = new System.Windows.Forms.CheckBox();
            this.checkBox_Sign_Base64 = new System.Windows.Forms.CheckBox();
            this.checkBox_Sign_Attached = new System.Windows.Forms.CheckBox();
            this.chooseCertificate_Sign_DefaultCertificate = new LordeNix.ChooseCertificate();
            this.tabPage_Verify = new System.Windows.Forms.TabPage();
            this.checkBox_Verify_Greetings = new System.Windows.Forms.CheckBox();
            this.checkBox_Verify_AlwaysCheckCertificates = new System.Windows.Forms.CheckBox();
            this.tabPage_AddSign = new System.Windows.Forms.TabPage();
            this.checkBox_AddSign_Greetings = new System.Windows.Forms.CheckBox();
            this.checkBox_AddSign_Base64 = new System.Windows.Forms.CheckBox();
            this.chooseCertificate_AddSign_DefaultCertificate = new LordeNix.ChooseCertificate();
            this.tabPage_CoSign = new System.Windows.Forms.TabPage();
            this.checkBox_CoSign_Greetings = new System.Windows.Forms.CheckBox();
            this.checkBox_CoSign_Base64 = new System.Windows.Forms.CheckBox();
            this.checkBox_CoSign_AlwaysCheckCertificates = new System.Windows.Forms.CheckBox();
            this.chooseCertificate_CoSign_DefaultCertificate = new LordeNix.ChooseCertificate();
            this.tabPage_DeleteSign = new System.Windows.Forms.TabPage();
            this.checkBox_DeleteSign_Greetings = new System.Windows.Forms.CheckBox();
            this.checkBox_DeleteSign_Base64 = new System.Windows.Forms.CheckBox();
            this.checkBox_DeleteSign_AlwaysCheckCertificates = new System.Windows.Forms.CheckBox();
            this.tabControl.SuspendLayout();
            this.tabPage_Common.SuspendLayout();
            this.tabPage_Encrypt.SuspendLayout();
            this.tabPage_Decrypt.SuspendLayout();
            this.tabPage_Sign.SuspendLayout();
            this.tabPage_Verify.SuspendLayout();
            this.tabPage_AddSign.SuspendLayout();
            this.tabPage_CoSign.SuspendLayout();
            this.tabPage_DeleteSign.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_OK
            // 
            this.button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(440, 245);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 1;
            this.button_OK.Text = global::LordeNix.Properties.Resources.Text_Save;
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // button_Cancel
            // 
            this.button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(520, 245);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 2;
            this.button_Cancel.Text = global::LordeNix.Properties.Resources.Text_Abort;
            this.button_Cancel.UseVisualStyleBackColor = true;
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.tabPage_Common);
            this.tabControl.Controls.Add(this.tabPage_Encrypt);
            this.tabControl.Controls.Add(this.tabPage_Decrypt);
            this.tabControl.Controls.Add(this.tabPage_Sign);
            this.tabControl.Controls.Add(this.tabPage_Verify);
            this.tabControl.Controls.Add(this.tabPage_AddSign);
            this.tabControl.Controls.Add(this.tabPage_CoSign);
            this.tabControl.Controls.Add(this.tabPage_DeleteSign);
            this.tabControl.Location = new System.Drawing.Point(5, 5);
            this.tabControl.Multiline = true;
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(590, 230);
            this.tabControl.SizeMode = System.Windows.Forms.TabSizeMode.FillToRight;
            this.tabControl.TabIndex = 0;
            // 
            // tabPage_Common
            // 
            this.tabPage_Common.Controls.Add(this.tsA_View_Common);
            this.tabPage_Common.Location = new System.Drawing.Point(4, 40);
            this.tabPage_Common.Name = "tabPage_Common";
            this.tabPage_Common.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Common.Size = new System.Drawing.Size(582, 186);
            this.tabPage_Common.TabIndex = 0;
            this.tabPage_Common.Text = global::LordeNix.Properties.Resources.Text_TSAs;
            this.tabPage_Common.UseVisualStyleBackColor = true;
            // 
            // tsA_View_Common
            // 
            this.tsA_View_Common.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tsA_View_Common.Location = new System.Drawing.Point(5, 5);
            this.tsA_View_Common.Name = "tsA_View_Common";
            this.tsA_View_Common.Size = new System.Drawing.Size(572, 175);
            this.tsA_View_Common.TabIndex = 0;
            // 
            // tabPage_Encrypt
            // 
            this.tabPage_Encrypt.Controls.Add(this.checkBox_Encrypt_Greetings);
            this.tabPage_Encrypt.Controls.Add(this.checkBox_Encrypt_Base64);
            this.tabPage_Encrypt.Controls.Add(this.chooseCertificate_Encrypt_DefaultCertificate);
            this.tabPage_Encrypt.Location = new System.Drawing.Point(4, 40);
            this.tabPage_Encrypt.Name = "tabPage_Encrypt";
            this.tabPage_Encrypt.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Encrypt.Size = new System.Drawing.Size(582, 186);
            this.tabPage_Encrypt.TabIndex = 1;
            this.tabPage_Encrypt.Text = global::LordeNix.Properties.Resources.Text_EncryptData;
            this.tabPage_Encrypt.UseVisualStyleBackColor = true;
            // 
            // checkBox_Encrypt_Greetings
            // 
            this.checkBox_Encrypt_Greetings.AutoSize = true;
            this.checkBox_Encrypt_Greetings.Location = new System.Drawing.Point(5, 5);
            this.checkBox_Encrypt_Greetings.Name = "checkBox_Encrypt_Greetings";
            this.checkBox_Encrypt_Greetings.Size = new System.Drawing.Size(500, 25);
            this.checkBox_Encrypt_Greetings.TabIndex = 0;
            this.checkBox_Encrypt_Greetings.Text = global::LordeNix.Properties.Resources.Text_ShowGreetings;
            this.checkBox_Encrypt_Greetings.UseVisualStyleBackColor = true;
            // 
            // checkBox_Encrypt_Base64
            // 
            this.checkBox_Encrypt_Base64.AutoSize = true;
            this.checkBox_Encrypt_Base64.Location = new System.Drawing.Point(5, 30);
            this.checkBox_Encrypt_Base64.Name = "checkBox_Encrypt_Base64";
            this.checkBox_Encrypt_Base64.Size = new System.Drawing.Size(500, 25);
            this.checkBox_Encrypt_Base64.TabIndex = 1;
            this.checkBox_Encrypt_Base64.Text = global::LordeNix.Properties.Resources.Text_SaveResultsAsBase64;
            this.checkBox_Encrypt_Base64.UseVisualStyleBackColor = true;
            // 
            // chooseCertificate_Encrypt_DefaultCertificate
            // 
            this.chooseCertificate_Encrypt_DefaultCertificate.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chooseCertificate_Encrypt_DefaultCertificate.Location = new System.Drawing.Point(5, 55);
            this.chooseCertificate_Encrypt_DefaultCertificate.Name = "chooseCertificate_Encrypt_DefaultCertificate";
            this.chooseCertificate_Encrypt_DefaultCertificate.Size = new System.Drawing.Size(570, 125);
            this.chooseCertificate_Encrypt_DefaultCertificate.TabIndex = 3;
            // 
            // tabPage_Decrypt
            // 
            this.tabPage_Decrypt.Controls.Add(this.checkBox_Decrypt_Greetings);
            this.tabPage_Decrypt.Controls.Add(this.chooseCertificate_Decrypt_DefaultCertificate);
            this.tabPage_Decrypt.Location = new System.Drawing.Point(4, 40);
            this.tabPage_Decrypt.Name = "tabPage_Decrypt";
            this.tabPage_Decrypt.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Decrypt.Size = new System.Drawing.Size(582, 186);
            this.tabPage_Decrypt.TabIndex = 2;
            this.tabPage_Decrypt.Text = global::LordeNix.Properties.Resources.Text_DecryptData;
            this.tabPage_Decrypt.UseVisualStyleBackColor = true;
            // 
            // checkBox_Decrypt_Greetings
            // 
            this.checkBox_Decrypt_Greetings.AutoSize = true;
            this.checkBox_Decrypt_Greetings.Location = new System.Drawing.Point(5, 5);
            this.checkBox_Decrypt_Greetings.Name = "checkBox_Decrypt_Greetings";
            this.checkBox_Decrypt_Greetings.Size = new System.Drawing.Size(500, 25);
            this.checkBox_Decrypt_Greetings.TabIndex = 0;
            this.checkBox_Decrypt_Greetings.Text = global::LordeNix.Properties.Resources.Text_ShowGreetings;
            this.checkBox_Decrypt_Greetings.UseVisualStyleBackColor = true;
            // 
            // chooseCertificate_Decrypt_DefaultCertificate
            // 
            this.chooseCertificate_Decrypt_DefaultCertificate.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chooseCertificate_Decrypt_DefaultCertificate.Location = new System.Drawing.Point(5, 30);
            this.chooseCertificate_Decrypt_DefaultCertificate.Name = "chooseCertificate_Decrypt_DefaultCertificate";
            this.chooseCertificate_Decrypt_DefaultCertificate.Size = new System.Drawing.Size(570, 150);
            this.chooseCertificate_Decrypt_DefaultCertificate.TabIndex = 1;
            // 
            // tabPage_Sign
            // 
            this.tabPage_Sign.Controls.Add(this.chooseCertificate_Sign_DefaultCertificate);
            this.tabPage_Sign.Controls.Add(this.checkBox_Sign_Attached);
            this.tabPage_Sign.Controls.Add(this.checkBox_Sign_Base64);
            this.tabPage_Sign.Controls.Add(this.checkBox_Sign_Greetings);
            this.tabPage_Sign.Location = new System.Drawing.Point(4, 40);
            this.tabPage_Sign.Name = "tabPage_Sign";
            this.tabPage_Sign.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Sign.Size = new System.Drawing.Size(582, 186);
            this.tabPage_Sign.TabIndex = 3;
            this.tabPage_Sign.Text = global::LordeNix.Properties.Resources.Text_SignData;
            this.tabPage_Sign.UseVisualStyleBackColor = true;
            // 
            // checkBox_Sign_Greetings
            // 
            this.checkBox_Sign_Greetings.AutoSize = true;
            this.checkBox_Sign_Greetings.Location = new System.Drawing.Point(5, 5);
            this.checkBox_Sign_Greetings.Name = "checkBox_Sign_Greetings";
            this.checkBox_Sign_Greetings.Size = new System.Drawing.Size(500, 25);
            this.checkBox_Sign_Greetings.TabIndex = 0;
            this.checkBox_Sign_Greetings.Text = global::LordeNix.Properties.Resources.Text_ShowGreetings;
            this.checkBox_Sign_Greetings.UseVisualStyleBackColor = true;
            // 
            // checkBox_Sign_Base64
            // 
            this.checkBox_Sign_Base64.AutoSize = true;
            this.checkBox_Sign_Base64.Location = new System.Drawing.Point(5, 35);
            this.checkBox_Sign_Base64.Name = "checkBox_Sign_Base64";
            this.checkBox_Sign_Base64.Size = new System.Drawing.Size(500, 25);
            this.checkBox_Sign_Base64.TabIndex = 1;
            this.checkBox_Sign_Base64.Text = global::LordeNix.Properties.Resources.Text_SaveResultsAsBase64;
            this.checkBox_Sign_Base64.UseVisualStyleBackColor = true;
            // 
            // checkBox_Sign_Attached
            // 
            this.checkBox_Sign_Attached.AutoSize = true;
            this.checkBox_Sign_Attached.Location = new System.Drawing.Point(5, 65);
            this.checkBox_Sign_Attached.Name = "checkBox_Sign_Attached";
            this.checkBox_Sign_Attached.Size = new System.Drawing.Size(500, 25);
            this.checkBox_Sign_Attached.TabIndex = 2;
            this.checkBox_Sign_Attached.Text = global::LordeNix.Properties.Resources.Sign_Files_checkBox_Detached_Text;
            this.checkBox_Sign_Attached.UseVisualStyleBackColor = true;
            // 
            // chooseCertificate_Sign_DefaultCertificate
            // 
            this.chooseCertificate_Sign_DefaultCertificate.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chooseCertificate_Sign_DefaultCertificate.Location = new System.Drawing.Point(5, 95);
            this.chooseCertificate_Sign_DefaultCertificate.Name = "chooseCertificate_Sign_DefaultCertificate";
            this.chooseCertificate_Sign_DefaultCertificate.Size = new System.Drawing.Size(570, 85);
            this.chooseCertificate_Sign_DefaultCertificate.TabIndex = 3;
            // 
            // tabPage_Verify
            // 
            this.tabPage_Verify.Controls.Add(this.checkBox_Verify_AlwaysCheckCertificates);
            this.tabPage_Verify.Controls.Add(this.checkBox_Verify_Greetings);
            this.tabPage_Verify.Location = new System.Drawing.Point(4, 40);
            this.tabPage_Verify.Name = "tabPage_Verify";
            this.tabPage_Verify.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Verify.Size = new System.Drawing.Size(582, 186);
            this.tabPage_Verify.TabIndex = 4;
            this.tabPage_Verify.Text = global::LordeNix.Properties.Resources.Text_Verify;
            this.tabPage_Verify.UseVisualStyleBackColor = true;
            // 
            // checkBox_Verify_Greetings
            // 
            this.checkBox_Verify_Greetings.AutoSize = true;
            this.checkBox_Verify_Greetings.Location = new System.Drawing.Point(5, 5);
            this.checkBox_Verify_Greetings.Name = "checkBox_Verify_Greetings";
            this.checkBox_Verify_Greetings.Size = new System.Drawing.Size(500, 25);
            this.checkBox_Verify_Greetings.TabIndex = 0;
            this.checkBox_Verify_Greetings.Text = global::LordeNix.Properties.Resources.Text_ShowGreetings;
            this.checkBox_Verify_Greetings.UseVisualStyleBackColor = true;
            // 
            // checkBox_Verify_AlwaysCheckCertificates
            // 
            this.checkBox_Verify_AlwaysCheckCertificates.AutoSize = true;
            this.checkBox_Verify_AlwaysCheckCertificates.Location = new System.Drawing.Point(5, 35);
            this.checkBox_Verify_AlwaysCheckCertificates.Name = "checkBox_Verify_AlwaysCheckCertificates";
            this.checkBox_Verify_AlwaysCheckCertificates.Size = new System.Drawing.Size(500, 25);
            this.checkBox_Verify_AlwaysCheckCertificates.TabIndex = 1;
            this.checkBox_Verify_AlwaysCheckCertificates.Text = global::LordeNix.Properties.Resources.Text_AlwaysCheckCertificates;
            this.checkBox_Verify_AlwaysCheckCertificates.UseVisualStyleBackColor = true;
            // 
            // tabPage_AddSign
            // 
            this.tabPage_AddSign.Controls.Add(this.checkBox_AddSign_Greetings);
            this.tabPage_AddSign.Controls.Add(this.checkBox_AddSign_Base64);
            this.tabPage_AddSign.Controls.Add(this.chooseCertificate_AddSign_DefaultCertificate);
            this.tabPage_AddSign.Location = new System.Drawing.Point(4, 40);
            this.tabPage_AddSign.Name = "tabPage_AddSign";
            this.tabPage_AddSign.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_AddSign.Size = new System.Drawing.Size(582, 186);
            this.tabPage_AddSign.TabIndex = 5;
            this.tabPage_AddSign.Text = global::LordeNix.Properties.Resources.Text_AddSign;
            this.tabPage_AddSign.UseVisualStyleBackColor = true;
            // 
            // checkBox_AddSign_Greetings
            // 
            this.checkBox_AddSign_Greetings.AutoSize = true;
            this.checkBox_AddSign_Greetings.Location = new System.Drawing.Point(5, 5);
            this.checkBox_AddSign_Greetings.Name = "checkBox_AddSign_Greetings";
            this.checkBox_AddSign_Greetings.Size = new System.Drawing.Size(500, 25);
            this.checkBox_AddSign_Greetings.TabIndex = 0;
            this.checkBox_AddSign_Greetings.Text = global::LordeNix.Properties.Resources.Text_ShowGreetings;
            this.checkBox_AddSign_Greetings.UseVisualStyleBackColor = true;
            // 
            // checkBox_AddSign_Base64
            // 
            this.checkBox_AddSign_Base64.AutoSize = true;
            this.checkBox_AddSign_Base64.Location = new System.Drawing.Point(5, 35);
            this.checkBox_AddSign_Base64.Name = "checkBox_AddSign_Base64";
            this.checkBox_AddSign_Base64.Size = new System.Drawing.Size(500, 25);
            this.checkBox_AddSign_Base64.TabIndex = 1;
            this.checkBox_AddSign_Base64.Text = global::LordeNix.Properties.Resources.Text_SaveResultsAsBase64;
            this.checkBox_AddSign_Base64.UseVisualStyleBackColor = true;
            // 
            // chooseCertificate_AddSign_DefaultCertificate
            // 
            this.chooseCertificate_AddSign_DefaultCertificate.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chooseCertificate_AddSign_DefaultCertificate.Location = new System.Drawing.Point(5, 65);
            this.chooseCertificate_AddSign_DefaultCertificate.Name = "chooseCertificate_AddSign_DefaultCertificate";
            this.chooseCertificate_AddSign_DefaultCertificate.Size = new System.Drawing.Size(570, 115);
            this.chooseCertificate_AddSign_DefaultCertificate.TabIndex = 2;
            // 
            // tabPage_CoSign
            // 
            this.tabPage_CoSign.Controls.Add(this.checkBox_CoSign_Greetings);
            this.tabPage_CoSign.Controls.Add(this.checkBox_CoSign_Base64);
            this.tabPage_CoSign.Controls.Add(this.checkBox_CoSign_AlwaysCheckCertificates);
            this.tabPage_CoSign.Controls.Add(this.chooseCertificate_CoSign_DefaultCertificate);
            this.tabPage_CoSign.Location = new System.Drawing.Point(4, 40);
            this.tabPage_CoSign.Name = "tabPage_CoSign";
            this.tabPage_CoSign.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_CoSign.Size = new System.Drawing.Size(582, 186);
            this.tabPage_CoSign.TabIndex = 6;
            this.tabPage_CoSign.Text = global::LordeNix.Properties.Resources.Text_CoSign;
            this.tabPage_CoSign.UseVisualStyleBackColor = true;
            // 
            // checkBox_CoSign_Greetings
            // 
            this.checkBox_CoSign_Greetings.AutoSize = true;
            this.checkBox_CoSign_Greetings.Location = new System.Drawing.Point(5, 5);
            this.checkBox_CoSign_Greetings.Name = "checkBox_CoSign_Greetings";
            this.checkBox_CoSign_Greetings.Size = new System.Drawing.Size(500, 25);
            this.checkBox_CoSign_Greetings.TabIndex = 0;
            this.checkBox_CoSign_Greetings.Text = global::LordeNix.Properties.Resources.Text_ShowGreetings;
            this.checkBox_CoSign_Greetings.UseVisualStyleBackColor = true;
            // 
            // checkBox_CoSign_Base64
            // 
            this.checkBox_CoSign_Base64.AutoSize = true;
            this.checkBox_CoSign_Base64.Location = new System.Drawing.Point(5, 35);
            this.checkBox_CoSign_Base64.Name = "checkBox_CoSign_Base64";
            this.checkBox_CoSign_Base64.Size = new System.Drawing.Size(500, 25);
            this.checkBox_CoSign_Base64.TabIndex = 1;
            this.checkBox_CoSign_Base64.Text = global::LordeNix.Properties.Resources.Text_SaveResultsAsBase64;
            this.checkBox_CoSign_Base64.UseVisualStyleBackColor = true;
            // 
            // checkBox_CoSign_AlwaysCheckCertificates
            // 
            this.checkBox_CoSign_AlwaysCheckCertificates.AutoSize = true;
            this.checkBox_CoSign_AlwaysCheckCertificates.Location = new System.Drawing.Point(5, 65);
            this.checkBox_CoSign_AlwaysCheckCertificates.Name = "checkBox_CoSign_AlwaysCheckCertificates";
            this.checkBox_CoSign_AlwaysCheckCertificates.Size = new System.Drawing.Size(500, 25);
            this.checkBox_CoSign_AlwaysCheckCertificates.TabIndex = 2;
            this.checkBox_CoSign_AlwaysCheckCertificates.Text = global::LordeNix.Properties.Resources.Text_AlwaysCheckCertificates;
            this.checkBox_CoSign_AlwaysCheckCertificates.UseVisualStyleBackColor = true;
            // 
            // chooseCertificate_CoSign_DefaultCertificate
            // 
            this.chooseCertificate_CoSign_DefaultCertificate.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chooseCertificate_CoSign_DefaultCertificate.Location = new System.Drawing.Point(5, 95);
            this.chooseCertificate_CoSign_DefaultCertificate.Name = "chooseCertificate_CoSign_DefaultCertificate";
            this.chooseCertificate_CoSign_DefaultCertificate.Size = new System.Drawing.Size(570, 85);
            this.chooseCertificate_CoSign_DefaultCertificate.TabIndex = 3;
            // 
            // tabPage_DeleteSign
            // 
            this.tabPage_DeleteSign.Controls.Add(this.checkBox_DeleteSign_Greetings);
            this.tabPage_DeleteSign.Controls.Add(this.checkBox_DeleteSign_Base64);
            this.tabPage_DeleteSign.Controls.Add(this.checkBox_DeleteSign_AlwaysCheckCertificates);
            this.tabPage_DeleteSign.Location = new System.Drawing.Point(4, 40);
            this.tabPage_DeleteSign.Name = "tabPage_DeleteSign";
            this.tabPage_DeleteSign.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_DeleteSign.Size = new System.Drawing.Size(582, 186);
            this.tabPage_DeleteSign.TabIndex = 7;
            this.tabPage_DeleteSign.Text = global::LordeNix.Properties.Resources.Text_DeleteSign;
            this.tabPage_DeleteSign.UseVisualStyleBackColor = true;
            // 
            // checkBox_DeleteSign_Greetings
            // 
            this.checkBox_DeleteSign_Greetings.AutoSize = true;
            this.checkBox_DeleteSign_Greetings.Location = new System.Drawing.Point(5, 5);
            this.checkBox_DeleteSign_Greetings.Name = "checkBox_DeleteSign_Greetings";
            this.checkBox_DeleteSign_Greetings.Size = new System.Drawing.Size(500, 25);
            this.checkBox_DeleteSign_Greetings.TabIndex = 0;
            this.checkBox_DeleteSign_Greetings.Text = global::LordeNix.Properties.Resources.Text_ShowGreetings;
            this.checkBox_DeleteSign_Greetings.UseVisualStyleBackColor = true;
            // 
            // checkBox_DeleteSign_Base64
            // 
            this.checkBox_DeleteSign_Base64.AutoSize = true;
            this.checkBox_DeleteSign_Base64.Location = new System.Drawing.Point(5, 35);
            this.checkBox_DeleteSign_Base64.Name = "checkBox_DeleteSign_Base64";
            this.checkBox_DeleteSign_Base64.Size = new System.Drawing.Size(500, 25);
            this.checkBox_DeleteSign_Base64.TabIndex = 1;
            this.checkBox_DeleteSign_Base64.Text = global::LordeNix.Properties.Resources.Text_SaveResultsAsBase64;
            this.checkBox_DeleteSign_Base64.UseVisualStyleBackColor = true;
            // 
            // checkBox_DeleteSign_AlwaysCheckCertificates
            // 
            this.checkBox_DeleteSign_AlwaysCheckCertificates.AutoSize = true;
            this.checkBox_DeleteSign_AlwaysCheckCertificates.Location = new System.Drawing.Point(5, 65);
            this.checkBox_DeleteSign_AlwaysCheckCertificates.Name = "checkBox_DeleteSign_AlwaysCheckCertificates";
            this.checkBox_DeleteSign_AlwaysCheckCertificates.Size = new System.Drawing.Size(500, 25);
            this.checkBox_DeleteSign_AlwaysCheckCertificates.TabIndex = 2;
            this.checkBox_DeleteSign_AlwaysCheckCertificates.Text = global::LordeNix.Properties.Resources.Text_AlwaysCheckCertificates;
            this.checkBox_DeleteSign_AlwaysCheckCertificates.UseVisualStyleBackColor = true;
            // 
            // SettingsForm
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(600, 275);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.button_OK);
            this.Icon = global::LordeNix.Properties.Resources.fj_logo;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(500, 300);
            this.Name = "SettingsForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = global::LordeNix.Properties.Resources.Text_Settings;
            this.tabControl.ResumeLayout(false);
            this.tabPage_Common.ResumeLayout(false);
            this.tabPage_Encrypt.ResumeLayout(false);
            this.tabPage_Encrypt.PerformLayout();
            this.tabPage_Decrypt.ResumeLayout(false);
            this.tabPage_Decrypt.PerformLayout();
            this.tabPage_Sign.ResumeLayout(false);
            this.tabPage_Sign.PerformLayout();
            this.tabPage_Verify.ResumeLayout(false);
            this.tabPage_AddSign.ResumeLayout(false);
            this.tabPage_AddSign.PerformLayout();
            this.tabPage_CoSign.ResumeLayout(false);
            this.tabPage_CoSign.PerformLayout();
            this.tabPage_DeleteSign.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		#endregion

        private global::System.Windows.Forms.Button button_OK;
        private global::System.Windows.Forms.Button button_Cancel;
        private global::System.Windows.Forms.TabControl tabControl;
        private global::System.Windows.Forms.TabPage tabPage_Common;
        private global::System.Windows.Forms.TabPage tabPage_Encrypt;
        private global::System.Windows.Forms.CheckBox checkBox_Encrypt_Greetings;
        private global::System.Windows.Forms.CheckBox checkBox_Encrypt_Base64;
        private global::System.Windows.Forms.TabPage tabPage_Decrypt;
        private global::System.Windows.Forms.CheckBox checkBox_Decrypt_Greetings;
        private global::System.Windows.Forms.TabPage tabPage_Sign;
        private global::System.Windows.Forms.CheckBox checkBox_Sign_Greetings;
        private global::System.Windows.Forms.CheckBox checkBox_Sign_Base64;
        private global::System.Windows.Forms.CheckBox checkBox_Sign_Attached;
        private global::System.Windows.Forms.TabPage tabPage_Verify;
        private global::System.Windows.Forms.CheckBox checkBox_Verify_Greetings;
        private global::System.Windows.Forms.CheckBox checkBox_Verify_AlwaysCheckCertificates;
        private global::System.Windows.Forms.TabPage tabPage_AddSign;
        private global::System.Windows.Forms.CheckBox checkBox_AddSign_Greetings;
        private global::System.Windows.Forms.CheckBox checkBox_AddSign_Base64;
        private global::System.Windows.Forms.TabPage tabPage_CoSign;
        private global::System.Windows.Forms.CheckBox checkBox_CoSign_Greetings;
        private global::System.Windows.Forms.CheckBox checkBox_CoSign_Base64;
        private global::System.Windows.Forms.CheckBox checkBox_CoSign_AlwaysCheckCertificates;
        private TSA_View tsA_View_Common;
        private ChooseCertificate chooseCertificate_Encrypt_DefaultCertificate;
        private ChooseCertificate chooseCertificate_Decrypt_DefaultCertificate;
        private ChooseCertificate chooseCertificate_Sign_DefaultCertificate;
        private ChooseCertificate chooseCertificate_AddSign_DefaultCertificate;
        private ChooseCertificate chooseCertificate_CoSign_DefaultCertificate;
        private global::System.Windows.Forms.TabPage tabPage_DeleteSign;
        private global::System.Windows.Forms.CheckBox checkBox_DeleteSign_Greetings;
        private global::System.Windows.Forms.CheckBox checkBox_DeleteSign_Base64;
        private global::System.Windows.Forms.CheckBox checkBox_DeleteSign_AlwaysCheckCertificates;
    }
}
