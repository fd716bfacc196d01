/*
 * Modal prompt that puts the token serial into its caption line, reads a masked PIN and exposes it
 * through Pin once the dialog returns.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LordeNix.Wizard
{
    /// <summary>
    /// Ввод PIN-кода токена ГОСТ.
    /// </summary>
    public class EnterPin : Form
    {
        private Label label_Prompt;
        private TextBox textBox_Pin;
        private Label label_WrongPin;
        private Button button_OK;
        private Button button_Cancel;

        public string Pin
        {
            get { return textBox_Pin.Text; }
        }

        /// <summary>
        /// Repeat is true when the previous PIN was refused; the dialog then says so.
        /// </summary>
        public EnterPin(string TokenSerial, bool Repeat)
        {
            InitializeComponent();

            label_Prompt.Text = string.Format(Properties.Resources.EnterPin_Prompt, TokenSerial);
            // The red wrong-PIN label is always laid out and only its visibility changes, so first
            // and repeated prompts have the same layout.
            label_WrongPin.Visible = Repeat;
        }

        private void InitializeComponent()
        {
            this.label_Prompt = new Label();
            this.textBox_Pin = new TextBox();
            this.label_WrongPin = new Label();
            this.button_OK = new Button();
            this.button_Cancel = new Button();
            this.SuspendLayout();
            this.ClientSize = new Size(300, 120);
            //
            // label_Prompt
            //
            this.label_Prompt.Location = new Point(10, 10);
            this.label_Prompt.Name = "label_Prompt";
            this.label_Prompt.Size = new Size(280, 20);
            //
            // textBox_Pin
            //
            this.textBox_Pin.Location = new Point(10, 33);
            this.textBox_Pin.Name = "textBox_Pin";
            this.textBox_Pin.Size = new Size(280, 20);
            this.textBox_Pin.TabIndex = 0;
            this.textBox_Pin.UseSystemPasswordChar = true;
            //
            // label_WrongPin
            //
            this.label_WrongPin.ForeColor = Color.Red;
            this.label_WrongPin.Location = new Point(10, 58);
            this.label_WrongPin.Name = "label_WrongPin";
            this.label_WrongPin.Size = new Size(280, 20);
            this.label_WrongPin.Text = Properties.Resources.EnterPin_WrongPin;
            //
            // button_OK
            //
            this.button_OK.DialogResult = DialogResult.OK;
            this.button_OK.Location = new Point(134, 87);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new Size(75, 23);
            this.button_OK.TabIndex = 1;
            this.button_OK.Text = Properties.Resources.Text_OK;
            this.button_OK.UseVisualStyleBackColor = true;
            //
            // button_Cancel
            //
            this.button_Cancel.DialogResult = DialogResult.Cancel;
            this.button_Cancel.Location = new Point(215, 87);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new Size(75, 23);
            this.button_Cancel.TabIndex = 2;
            this.button_Cancel.Text = Properties.Resources.Text_Abort;
            this.button_Cancel.UseVisualStyleBackColor = true;
            //
            // EnterPin
            //
            this.AcceptButton = this.button_OK;
            this.CancelButton = this.button_Cancel;
            this.Controls.Add(this.label_Prompt);
            this.Controls.Add(this.textBox_Pin);
            this.Controls.Add(this.label_WrongPin);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_Cancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EnterPin";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Properties.Resources.EnterPin_Title;
            this.ResumeLayout(false);
        }
    }
}
