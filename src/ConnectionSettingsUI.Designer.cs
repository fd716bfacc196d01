namespace LordeNix
{
    partial class ConnectionSettingsUI
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            this.groupBox_Tsp = new System.Windows.Forms.GroupBox();
            this.textBox_Tsp_Password = new System.Windows.Forms.TextBox();
            this.textBox_Tsp_Username = new System.Windows.Forms.TextBox();
            this.comboBox_Tsp_AuthType = new System.Windows.Forms.ComboBox();
            this.label_Tsp_Password = new System.Windows.Forms.Label();
            this.label_Tsp_Username = new System.Windows.Forms.Label();
            this.label_Tsp_AuthType = new System.Windows.Forms.Label();
            this.button_OK = new System.Windows.Forms.Button();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.groupBox_Stamp = new System.Windows.Forms.GroupBox();
            this.checkBox_UseNonce = new System.Windows.Forms.CheckBox();
            this.checkBox_CertReq = new System.Windows.Forms.CheckBox();
            this.groupBox_Proxy = new System.Windows.Forms.GroupBox();
            this.textBox_Proxy_ProxyUri = new System.Windows.Forms.TextBox();
            this.label_Proxy_ProxyUri = new System.Windows.Forms.Label();
            this.textBox_Proxy_Password = new System.Windows.Forms.TextBox();
            this.textBox_Proxy_Username = new System.Windows.Forms.TextBox();
            this.comboBox_Proxy_AuthType = new System.Windows.Forms.ComboBox();
            this.label_Proxy_Password = new System.Windows.Forms.Label();
            this.label_Proxy_Username = new System.Windows.Forms.Label();
            this.label_Proxy_AuthType = new System.Windows.Forms.Label();
            this.groupBox_Tsp.SuspendLayout();
            this.groupBox_Stamp.SuspendLayout();
            this.groupBox_Proxy.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox_Tsp
            // 
            this.groupBox_Tsp.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_Tsp.Controls.Add(this.textBox_Tsp_Password);
            this.groupBox_Tsp.Controls.Add(this.textBox_Tsp_Username);
            this.groupBox_Tsp.Controls.Add(this.comboBox_Tsp_AuthType);
            this.groupBox_Tsp.Controls.Add(this.label_Tsp_Password);
            this.groupBox_Tsp.Controls.Add(this.label_Tsp_Username);
            this.groupBox_Tsp.Controls.Add(this.label_Tsp_AuthType);
            this.groupBox_Tsp.Location = new System.Drawing.Point(5, 75);
            this.groupBox_Tsp.Name = "groupBox_Tsp";
            this.groupBox_Tsp.Size = new System.Drawing.Size(640, 115);
            this.groupBox_Tsp.TabIndex = 1;
            this.groupBox_Tsp.TabStop = false;
            this.groupBox_Tsp.Text = global::LordeNix.Properties.Resources.TspParameters;
            // 
            // textBox_Tsp_Password
            // 
            this.textBox_Tsp_Password.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_Tsp_Password.Location = new System.Drawing.Point(160, 80);
            this.textBox_Tsp_Password.Name = "textBox_Tsp_Password";
            this.textBox_Tsp_Password.PasswordChar = '*';
            this.textBox_Tsp_Password.Size = new System.Drawing.Size(475, 20);
            this.textBox_Tsp_Password.TabIndex = 5;
            // 
            // textBox_Tsp_Username
            // 
            this.textBox_Tsp_Username.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_Tsp_Username.Location = new System.Drawing.Point(160, 50);
            this.textBox_Tsp_Username.Name = "textBox_Tsp_Username";
            this.textBox_Tsp_Username.Size = new System.Drawing.Size(475, 20);
            this.textBox_Tsp_Username.TabIndex = 3;
            // 
            // comboBox_Tsp_AuthType
            // 
            this.comboBox_Tsp_AuthType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_Tsp_AuthType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_Tsp_AuthType.FormattingEnabled = true;
            this.comboBox_Tsp_AuthType.Location = new System.Drawing.Point(160, 20);
            this.comboBox_Tsp_AuthType.Name = "comboBox_Tsp_AuthType";
            this.comboBox_Tsp_AuthType.Size = new System.Drawing.Size(475, 21);
            this.comboBox_Tsp_AuthType.TabIndex = 1;
            this.comboBox_Tsp_AuthType.SelectedIndexChanged += new System.EventHandler(this.comboBox_Tsp_AuthType_SelectedIndexChanged);
            // 
            // label_Tsp_Password
            // 
            this.label_Tsp_Password.Location = new System.Drawing.Point(5, 80);
            this.label_Tsp_Password.Name = "label_Tsp_Password";
            this.label_Tsp_Password.Size = new System.Drawing.Size(150, 20);
            this.label_Tsp_Password.TabIndex = 4;
            this.label_Tsp_Password.Text = global::LordeNix.Properties.Resources.Text_Password;
            this.label_Tsp_Password.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label_Tsp_Username
            // 
            this.label_Tsp_Username.Location = new System.Drawing.Point(5, 50);
            this.label_Tsp_Username.Name = "label_Tsp_Username";
            this.label_Tsp_Username.Size = new System.Drawing.Size(150, 20);
            this.label_Tsp_Username.TabIndex = 2;
            this.label_Tsp_Username.Text = global::LordeNix.Properties.Resources.Text_UserName;
            this.label_Tsp_Username.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label_Tsp_AuthType
            // 
            this.label_Tsp_AuthType.Location = new System.Drawing.Point(5, 20);
            this.label_Tsp_AuthType.Name = "label_Tsp_AuthType";
            this.label_Tsp_AuthType.Size = new System.Drawing.Size(150, 20);
            this.label_Tsp_AuthType.TabIndex = 0;
            this.label_Tsp_AuthType.Text = global::LordeNix.Properties.Resources.Text_AuthType;
            this.label_Tsp_AuthType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // button_OK
            // 
            this.button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(490, 355);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 3;
            this.button_OK.Text = global::LordeNix.Properties.Resources.Text_OK;
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // button_Cancel
            // 
            this.button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(570, 355);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 4;
            this.button_Cancel.Text = global::LordeNix.Properties.Resources.Text_Abort;
            this.button_Cancel.UseVisualStyleBackColor = true;
            // 
            // groupBox_Stamp
            // 
            this.groupBox_Stamp.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_Stamp.Controls.Add(this.checkBox_UseNonce);
            this.groupBox_Stamp.Controls.Add(this.checkBox_CertReq);
            this.groupBox_Stamp.Location = new System.Drawing.Point(5, 5);
            this.groupBox_Stamp.Name = "groupBox_Stamp";
            this.groupBox_Stamp.Size = new System.Drawing.Size(640, 65);
            this.groupBox_Stamp.TabIndex = 0;
            this.groupBox_Stamp.TabStop = false;
            this.groupBox_Stamp.Text = global::LordeNix.Properties.Resources.Text_TimeStampProperties;
            // 
            // checkBox_UseNonce
            // 
            this.checkBox_UseNonce.AutoSize = true;
            this.checkBox_UseNonce.Location = new System.Drawing.Point(5, 40);
            this.checkBox_UseNonce.Name = "checkBox_UseNonce";
            this.checkBox_UseNonce.Size = new System.Drawing.Size(195, 17);
            this.checkBox_UseNonce.TabIndex = 1;
            this.checkBox_UseNonce.Text = global::LordeNix.Properties.Resources.Text_UseNonce;
            this.checkBox_UseNonce.UseVisualStyleBackColor = true;
            // 
            // checkBox_CertReq
            // 
            this.checkBox_CertReq.AutoSize = true;
            this.checkBox_CertReq.Location = new System.Drawing.Point(5, 15);
            this.checkBox_CertReq.Name = "checkBox_CertReq";
            this.checkBox_CertReq.Size = new System.Drawing.Size(273, 17);
            this.checkBox_CertReq.TabIndex = 0;
            this.checkBox_CertReq.Text = global::LordeNix.Properties.Resources.Text_CertReq;
            this.checkBox_CertReq.UseVisualStyleBackColor = true;
            // 
            // groupBox_Proxy
            // 
            this.groupBox_Proxy.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_Proxy.Controls.Add(this.textBox_Proxy_ProxyUri);
            this.groupBox_Proxy.Controls.Add(this.label_Proxy_ProxyUri);
            this.groupBox_Proxy.Controls.Add(this.textBox_Proxy_Password);
            this.groupBox_Proxy.Controls.Add(this.textBox_Proxy_Username);
            this.groupBox_Proxy.Controls.Add(this.comboBox_Proxy_AuthType);
            this.groupBox_Proxy.Controls.Add(this.label_Proxy_Password);
            this.groupBox_Proxy.Controls.Add(this.label_Proxy_Username);
            this.groupBox_Proxy.Controls.Add(this.label_Proxy_AuthType);
            this.groupBox_Proxy.Location = new System.Drawing.Point(5, 195);
            this.groupBox_Proxy.Name = "groupBox_Proxy";
            this.groupBox_Proxy.Size = new System.Drawing.Size(640, 145);
            this.groupBox_Proxy.TabIndex = 2;
            this.groupBox_Proxy.TabStop = false;
            this.groupBox_Proxy.Text = global::LordeNix.Properties.Resources.Text_ProxyParameters;
            // 
            // textBox_Proxy_ProxyUri
            // 
            this.textBox_Proxy_ProxyUri.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_Proxy_ProxyUri.Location = new System.Drawing.Point(160, 20);
            this.textBox_Proxy_ProxyUri.Name = "textBox_Proxy_ProxyUri";
            this.textBox_Proxy_ProxyUri.Size = new System.Drawing.Size(475, 20);
            this.textBox_Proxy_ProxyUri.TabIndex = 1;
            // 
            // label_Proxy_ProxyUri
            // 
            this.label_Proxy_ProxyUri.Location = new System.Drawing.Point(5, 20);
            this.label_Proxy_ProxyUri.Name = "label_Proxy_ProxyUri";
            this.label_Proxy_ProxyUri.Size = new System.Drawing.Size(150, 20);
            this.label_Proxy_ProxyUri.TabIndex = 0;
            this.label_Proxy_ProxyUri.Text = global::LordeNix.Properties.Resources.Text_ProxyUri;
            this.label_Proxy_ProxyUri.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // textBox_Proxy_Password
            // 
            this.textBox_Proxy_Password.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_Proxy_Password.Location = new System.Drawing.Point(160, 110);
            this.textBox_Proxy_Password.Name = "textBox_Proxy_Password";
            this.textBox_Proxy_Password.PasswordChar = '*';
            this.textBox_Proxy_Password.Size = new System.Drawing.Size(475, 20);
            this.textBox_Proxy_Password.TabIndex = 7;
            // 
            // textBox_Proxy_Username
            // 
            this.textBox_Proxy_Username.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_Proxy_Username.Location = new System.Drawing.Point(160, 80);
            this.textBox_Proxy_Username.Name = "textBox_Proxy_Username";
            this.textBox_Proxy_Username.Size = new System.Drawing.Size(475, 20);
            this.textBox_Proxy_Username.TabIndex = 5;
            // 
            // comboBox_Proxy_AuthType
            // 
            this.comboBox_Proxy_AuthType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_Proxy_AuthType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_Proxy_AuthType.FormattingEnabled = true;
            this.comboBox_Proxy_AuthType.Location = new System.Drawing.Point(160, 50);
            this.comboBox_Proxy_AuthType.Name = "comboBox_Proxy_AuthType";
            this.comboBox_Proxy_AuthType.Size = new System.Drawing.Size(475, 21);
            this.comboBox_Proxy_AuthType.TabIndex = 3;
            this.comboBox_Proxy_AuthType.SelectedIndexChanged += new System.EventHandler(this.comboBox_Proxy_AuthType_SelectedIndexChanged);
            // 
            // label_Proxy_Password
            // 
            this.label_Proxy_Password.Location = new System.Drawing.Point(5, 110);
            this.label_Proxy_Password.Name = "label_Proxy_Password";
            this.label_Proxy_Password.Size = new System.Drawing.Size(150, 20);
            this.label_Proxy_Password.TabIndex = 6;
            this.label_Proxy_Password.Text = global::LordeNix.Properties.Resources.Text_Password;
            this.label_Proxy_Password.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label_Proxy_Username
            // 
            this.label_Proxy_Username.Location = new System.Drawing.Point(5, 80);
            this.label_Proxy_Username.Name = "label_Proxy_Username";
            this.label_Proxy_Username.Size = new System.Drawing.Size(150, 20);
            this.label_Proxy_Username.TabIndex = 4;
            this.label_Proxy_Username.Text = global::LordeNix.Properties.Resources.Text_UserName;
            this.label_Proxy_Username.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label_Proxy_AuthType
            // 
            this.label_Proxy_AuthType.Location = new System.Drawing.Point(5, 50);
            this.label_Proxy_AuthType.Name = "label_Proxy_AuthType";
            this.label_Proxy_AuthType.Size = new System.Drawing.Size(150, 20);
            this.label_Proxy_AuthType.TabIndex = 2;
            this.label_Proxy_AuthType.Text = global::LordeNix.Properties.Resources.Text_AuthType;
            this.label_Proxy_AuthType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ConnectionSettingsUI
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(650, 386);
            this.Controls.Add(this.groupBox_Proxy);
            this.Controls.Add(this.groupBox_Stamp);
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.groupBox_Tsp);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(650, 420);
            this.Name = "ConnectionSettingsUI";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = global::LordeNix.Properties.Resources.Text_TspConnectionSettings;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ConnectionSettingsUI_FormClosing);
            this.groupBox_Tsp.ResumeLayout(false);
            this.groupBox_Tsp.PerformLayout();
            this.groupBox_Stamp.ResumeLayout(false);
            this.groupBox_Stamp.PerformLayout();
            this.groupBox_Proxy.ResumeLayout(false);
            this.groupBox_Proxy.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox_Tsp;
        private System.Windows.Forms.ComboBox comboBox_Tsp_AuthType;
        private System.Windows.Forms.Label label_Tsp_Password;
        private System.Windows.Forms.Label label_Tsp_Username;
        private System.Windows.Forms.Label label_Tsp_AuthType;
        private System.Windows.Forms.TextBox textBox_Tsp_Password;
        private System.Windows.Forms.TextBox textBox_Tsp_Username;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.GroupBox groupBox_Stamp;
        private System.Windows.Forms.CheckBox checkBox_CertReq;
        private System.Windows.Forms.CheckBox checkBox_UseNonce;
        private System.Windows.Forms.GroupBox groupBox_Proxy;
        private System.Windows.Forms.TextBox textBox_Proxy_ProxyUri;
        private System.Windows.Forms.Label label_Proxy_ProxyUri;
        private System.Windows.Forms.TextBox textBox_Proxy_Password;
        private System.Windows.Forms.TextBox textBox_Proxy_Username;
        private System.Windows.Forms.ComboBox comboBox_Proxy_AuthType;
        private System.Windows.Forms.Label label_Proxy_Password;
        private System.Windows.Forms.Label label_Proxy_Username;
        private System.Windows.Forms.Label label_Proxy_AuthType;
    }
}
