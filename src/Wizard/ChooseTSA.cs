/*
 * Modal picker that lists the keys of Settings.TSA and reports the chosen key through TSA_Name
 * after the dialog closes. OK, Enter or a double-click on an item accept it, and Cancel or Esc
 * abort.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LordeNix.Wizard
{
    /// <summary>
    /// Выбор службы штампов времени из настроек.
    /// </summary>
    public class ChooseTSA : Form
    {
        private ListBox listBox;
        private Button button_OK;
        private Button button_Cancel;

        /// <summary>
        /// A key of Settings.TSA, or null when nothing is selected.
        /// </summary>
        public string TSA_Name
        {
            get { return listBox.SelectedItem as string; }
        }

        public ChooseTSA(Settings Settings)
        {
            if (Settings == null)
                throw new ArgumentNullException("ChooseTSA(): Settings == null");

            InitializeComponent();

            foreach (string Name in Settings.TSA.Keys)
                listBox.Items.Add(Name);
            // Preselects the first key, so OK without a click still returns a name. With no keys
            // nothing is selected and TSA_Name stays null.
            if (listBox.Items.Count > 0)
                listBox.SelectedIndex = 0;
        }

        private void listBox_DoubleClick(object sender, EventArgs e)
        {
            // A double-click on empty list space leaves the dialog open.
            if (listBox.SelectedItem != null)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void InitializeComponent()
        {
            this.listBox = new ListBox();
            this.button_OK = new Button();
            this.button_Cancel = new Button();
            this.SuspendLayout();
            // Sizes are set before the children are added, so the anchors keep these distances.
            this.ClientSize = new Size(300, 220);
            //
            // listBox
            //
            this.listBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.listBox.IntegralHeight = false;
            this.listBox.Location = new Point(10, 10);
            this.listBox.Name = "listBox";
            this.listBox.Size = new Size(280, 165);
            this.listBox.TabIndex = 0;
            this.listBox.DoubleClick += new EventHandler(this.listBox_DoubleClick);
            //
            // button_OK
            //
            this.button_OK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.button_OK.DialogResult = DialogResult.OK;
            this.button_OK.Location = new Point(134, 187);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new Size(75, 23);
            this.button_OK.TabIndex = 1;
            this.button_OK.Text = Properties.Resources.Text_OK;
            this.button_OK.UseVisualStyleBackColor = true;
            //
            // button_Cancel
            //
            this.button_Cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.button_Cancel.DialogResult = DialogResult.Cancel;
            this.button_Cancel.Location = new Point(215, 187);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new Size(75, 23);
            this.button_Cancel.TabIndex = 2;
            this.button_Cancel.Text = Properties.Resources.Text_Abort;
            this.button_Cancel.UseVisualStyleBackColor = true;
            //
            // ChooseTSA
            //
            this.AcceptButton = this.button_OK;
            this.CancelButton = this.button_Cancel;
            this.Controls.Add(this.listBox);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_Cancel);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.Name = "ChooseTSA";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Properties.Resources.ChooseTSA_Title;
            this.ResumeLayout(false);
        }
    }
}
