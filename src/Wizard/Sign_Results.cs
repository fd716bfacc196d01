/*
 * Shows the signing results page. After base activation, for attached signatures with at least one
 * successful task, it adds a checkbox under the grid. The checkbox sets the wizard's
 * ApplicationKey. ShowInfo shows the message panel for unsuccessful rows and hides it for
 * successful ones, stretching the grid over the freed space.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LordeNix.Properties;

namespace LordeNix.Wizard
{
	internal class Sign_Results : Base_Results<FileData_Sign>
	{
		/// <summary>
		/// Stays null unless Activate adds the checkbox.
		/// </summary>
		private CheckBox checkBox_Encrypt = null;
		public override void Activate()
		{
        	base.Activate();

			if (!FileData_Sign.Detached)
			{
                bool encryptEnable = false;
                // Any single OK task is enough to enable the checkbox.
                foreach (FileData Task in this.Context.Tasks)
                {
                    if (Task.Result.State == ProceedState.OK)
                    {
                        encryptEnable = true;
                    }
                }

                if (encryptEnable)
                {
                    this.checkBox_Encrypt = new CheckBox();
                    this.checkBox_Encrypt.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    // Placed 30 pixels above the page bottom and as wide as the grid.
                    this.checkBox_Encrypt.Location = new Point(5, this.Height - 30);
                    this.checkBox_Encrypt.Name = "checkBox_Encrypt";
                    this.checkBox_Encrypt.Size = new Size(this.dataGridView.Width, 25);
                    this.checkBox_Encrypt.TabIndex = 1;
                    this.checkBox_Encrypt.Text = Resources.Sign_Results_checkBox_Encrypt_Text;
                    this.checkBox_Encrypt.UseVisualStyleBackColor = true;
                    this.checkBox_Encrypt.CheckedChanged += new EventHandler(checkBox_Encrypt_CheckedChanged);

                    // The info group box moves up 50 pixels to make room for the checkbox.
                    this.groupBox_Info.Top -= 50;
                    this.Controls.Add(this.checkBox_Encrypt);
                    this.PerformLayout();
                }
			}
		}

		protected override void ShowInfo(DataGridViewRow Row)
		{
			if (Row == null)
			{
				// With no row selected, the panel is shown and the grid ends 5 pixels above it.
				this.dataGridView.Height = this.groupBox_Info.Top - 5 - this.dataGridView.Top;
				this.groupBox_Info.Visible = true;
				return;
			}

			FileData task = this.GetTask(Row);
			switch (task.Result.State)
			{
				case ProceedState.Abort:
				case ProceedState.Error:
				case ProceedState.None:
					this.dataGridView.Height = this.groupBox_Info.Top - 5 - this.dataGridView.Top;
					this.groupBox_Info.Visible = true;
					this.textBox_Info.Text = task.Result.Message;
					break;
				case ProceedState.OK:
					// The grid grows to cover the hidden panel's area.
					this.dataGridView.Height = this.groupBox_Info.Top + this.groupBox_Info.Height - this.dataGridView.Top;
					this.groupBox_Info.Visible = false;
					break;
				default:
					// Any state outside the four handled ones throws.
					throw new System.NotSupportedException(LordeNix.Properties.Resources.NotSupportedProceedState);
			}
		}

        void checkBox_Encrypt_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox_Encrypt.Checked)
            {
                // Unchecking clears the key again.
                this.Context.Wizard.ApplicationKey = "-e";
            }
            else
            {
                this.Context.Wizard.ApplicationKey = "";
            }
        }
    }
}
