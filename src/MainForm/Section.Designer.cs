namespace LordeNix.MainForm
{
    partial class Section
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public System.Windows.Forms.Panel Panel_Delimiter;
        public System.Windows.Forms.Panel Panel_Label;
        public System.Windows.Forms.Label Label;
        public System.Windows.Forms.FlowLayoutPanel FlowLayoutPanel;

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
            this.Panel_Delimiter = new System.Windows.Forms.Panel();
            this.Panel_Label = new System.Windows.Forms.Panel();
            this.Label = new System.Windows.Forms.Label();
            this.FlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.Panel_Label.SuspendLayout();
            this.SuspendLayout();
            //
            // Panel_Label
            //
            this.Panel_Label.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) |
                    System.Windows.Forms.AnchorStyles.Right)));
            this.Panel_Label.Controls.Add(this.Label);
            this.Panel_Label.Location = new System.Drawing.Point(0, 0);
            this.Panel_Label.Name = "Panel_Label";
            this.Panel_Label.Size = new System.Drawing.Size(400, 49);
            this.Panel_Label.TabIndex = 0;
            this.Panel_Label.Paint += new System.Windows.Forms.PaintEventHandler(this.Panel_Label_Paint);
            //
            // Label
            //
            this.Label.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) |
                       System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.Label.BackColor = System.Drawing.Color.Transparent;
            this.Label.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.Label.ForeColor = System.Drawing.Color.Gray;
            this.Label.Location = new System.Drawing.Point(5, 0);
            this.Label.Name = "Label";
            this.Label.Size = new System.Drawing.Size(390, 49);
            this.Label.TabIndex = 1;
            this.Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // Panel_Delimiter
            //
            this.Panel_Delimiter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) |
                             System.Windows.Forms.AnchorStyles.Right)));
            this.Panel_Delimiter.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(147)))), ((int)(((byte)(149)))), ((int)(((byte)(152)))));
            this.Panel_Delimiter.Location = new System.Drawing.Point(0, 49);
            this.Panel_Delimiter.Name = "Panel_Delimiter";
            this.Panel_Delimiter.Size = new System.Drawing.Size(400, 5);
            this.Panel_Delimiter.TabIndex = 2;
            //
            // FlowLayoutPanel
            //
            this.FlowLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) |
                                 System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.FlowLayoutPanel.Location = new System.Drawing.Point(0, 54);
            this.FlowLayoutPanel.Name = "FlowLayoutPanel";
            this.FlowLayoutPanel.Size = new System.Drawing.Size(400, 51);
            this.FlowLayoutPanel.TabIndex = 3;
            this.FlowLayoutPanel.SizeChanged += new System.EventHandler(this.FlowLayoutPanel_SizeChanged);
            //
            // Section
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.FlowLayoutPanel);
            this.Controls.Add(this.Panel_Label);
            this.Controls.Add(this.Panel_Delimiter);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "Section";
            this.Size = new System.Drawing.Size(400, 105);
            this.Panel_Label.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
