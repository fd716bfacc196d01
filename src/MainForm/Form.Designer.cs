namespace LordeNix.MainForm
{
    partial class Form
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private LeftPanel LeftPanel;
        private Section Section_Crypt;
        private Section Section_Sign;
        private Section Section_Help;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form));
            this.LeftPanel = new LeftPanel();
            this.Section_Crypt = new Section();
            this.Section_Sign = new Section();
            this.Section_Help = new Section();
            this.SuspendLayout();
            //
            // LeftPanel
            //
            this.LeftPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) |
                                    System.Windows.Forms.AnchorStyles.Left)));
            this.LeftPanel.Location = new System.Drawing.Point(0, 0);
            this.LeftPanel.Name = "LeftPanel";
            this.LeftPanel.Size = new System.Drawing.Size(174, 260);
            this.LeftPanel.TabIndex = 0;
            //
            // Section_Crypt
            //
            this.Section_Crypt.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) |
                                         System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.Section_Crypt.BackColor = System.Drawing.Color.White;
            this.Section_Crypt.Location = new System.Drawing.Point(174, 0);
            this.Section_Crypt.Margin = new System.Windows.Forms.Padding(0);
            this.Section_Crypt.Name = "Section_Crypt";
            this.Section_Crypt.Size = new System.Drawing.Size(581, 159);
            this.Section_Crypt.TabIndex = 1;
            //
            // Section_Sign
            //
            this.Section_Sign.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) |
                                        System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.Section_Sign.BackColor = System.Drawing.Color.White;
            this.Section_Sign.Location = new System.Drawing.Point(174, 0);
            this.Section_Sign.Margin = new System.Windows.Forms.Padding(0);
            this.Section_Sign.Name = "Section_Sign";
            this.Section_Sign.Size = new System.Drawing.Size(581, 254);
            this.Section_Sign.TabIndex = 2;
            //
            // Section_Help
            //
            this.Section_Help.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) |
                                        System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.Section_Help.BackColor = System.Drawing.Color.White;
            this.Section_Help.Location = new System.Drawing.Point(174, 0);
            this.Section_Help.Margin = new System.Windows.Forms.Padding(0);
            this.Section_Help.Name = "Section_Help";
            this.Section_Help.Size = new System.Drawing.Size(581, 159);
            this.Section_Help.TabIndex = 3;
            //
            // Form
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(755, 260);
            this.Controls.Add(this.Section_Help);
            this.Controls.Add(this.Section_Sign);
            this.Controls.Add(this.Section_Crypt);
            this.Controls.Add(this.LeftPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.Icon = global::LordeNix.Properties.Resources.fj_logo;
            this.MaximizeBox = false;
            this.MinimumSize = new System.Drawing.Size(500, 250);
            this.Name = "Form";
            this.Text = global::LordeNix.Settings.Load().ProgramName;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form_FormClosing);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
