namespace LordeNix.MainForm
{
    partial class Item
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        public System.Windows.Forms.Label Label_Description;
        public System.Windows.Forms.Label Label_Command;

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
            this.Label_Description = new System.Windows.Forms.Label();
            this.Label_Command = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // Label_Description
            // 
            this.Label_Description.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Label_Description.BackColor = System.Drawing.Color.White;
            this.Label_Description.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.Label_Description.ForeColor = System.Drawing.Color.Gray;
            this.Label_Description.Location = new System.Drawing.Point(0, 0);
            this.Label_Description.Name = "Label_Description";
            this.Label_Description.Size = new System.Drawing.Size(170, 40);
            this.Label_Description.TabIndex = 0;
            // 
            // Label_Command
            // 
            this.Label_Command.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Label_Command.BackColor = System.Drawing.Color.White;
            this.Label_Command.BackgroundImage = global::LordeNix.Properties.Resources.button2;
            this.Label_Command.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Label_Command.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.Label_Command.Location = new System.Drawing.Point(0, 40);
            this.Label_Command.Name = "Label_Command";
            this.Label_Command.Size = new System.Drawing.Size(170, 35);
            this.Label_Command.TabIndex = 1;
            this.Label_Command.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Item
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.Label_Command);
            this.Controls.Add(this.Label_Description);
            this.Margin = new System.Windows.Forms.Padding(10);
            this.Name = "Item";
            this.Size = new System.Drawing.Size(170, 75);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
