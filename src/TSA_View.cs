/*
 * Edits a set of named time-stamp services in a single-selection list, where each row shows a name
 * and address and carries its ConnectionSettings in Tag. The parent assigns TSA to load entries
 * and reads TSA to get the result back. The name and address boxes follow the selected row, and
 * Add and Edit validate them before they touch the list. The two lower buttons share one handler
 * that opens the settings dialog on the row's settings, and EnableButtons keeps the row-dependent
 * buttons usable only while a row is selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LordeNix
{
    /// <summary>
    /// Список именованных служб штампов времени: добавление, изменение, удаление и параметры
    /// запроса. Имя и адрес вводятся здесь же.
    /// </summary>
    public class TSA_View : UserControl
    {
        private GroupBox groupBox;
        private ListView listView;
        private ColumnHeader columnHeader_Name;
        private ColumnHeader columnHeader_Uri;
        private Label label_Name;
        private TextBox textBox_Name;
        private Label label_Uri;
        private TextBox textBox_Uri;
        private Button button_Add;
        private Button button_Edit;
        private Button button_Remove;
        private Button button_Settings;
        private Button button_Connection;

        /// <summary>
        /// Caption of the group.
        /// </summary>
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public override string Text
        {
            // Until InitializeComponent creates groupBox, the base Text is used instead.
            get { return groupBox == null ? base.Text : groupBox.Text; }
            set { if (groupBox == null) base.Text = value; else groupBox.Text = value; }
        }

        /// <summary>
        /// Name → settings. The setter copies every entry, so edits never reach the caller's
        /// objects and Cancel in SettingsForm discards them.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Dictionary<string, ConnectionSettings> TSA
        {
            get
            {
                Dictionary<string, ConnectionSettings> TSA = new Dictionary<string, ConnectionSettings>();
                // The dictionary holds the rows' own settings objects, not copies, and its keys
                // are the current row texts.
                foreach (ListViewItem Item in listView.Items)
                    TSA.Add(Item.Text, (ConnectionSettings)Item.Tag);
                return TSA;
            }
            set
            {
                listView.Items.Clear();
                if (value != null)
                {
                    // Rows appear in the dictionary's enumeration order.
                    foreach (KeyValuePair<string, ConnectionSettings> Service in value)
                        AddItem(Service.Key, new ConnectionSettings(Service.Value));
                }
                EnableButtons();
            }
        }

        public TSA_View()
        {
            InitializeComponent();
            EnableButtons();
        }

        private ListViewItem AddItem(string Name, ConnectionSettings ConnectionSettings)
        {
            // Column 0 holds the name and SubItems[1] the address, matching the order of the
            // column headers.
            ListViewItem Item = new ListViewItem(new string[] { Name, ConnectionSettings.Uri });
            Item.Tag = ConnectionSettings;
            listView.Items.Add(Item);
            return Item;
        }

        private ListViewItem SelectedItem
        {
            // MultiSelect is off, so at most one item is selected; null means none is.
            get { return listView.SelectedItems.Count > 0 ? listView.SelectedItems[0] : null; }
        }

        /// <summary>
        /// Checks the name and address in the text boxes; Except is the entry being edited. The
        /// address comes back normalised.
        /// </summary>
        private bool ValidateInput(ListViewItem Except, out string Uri)
        {
            Uri = null;
            string Name = textBox_Name.Text.Trim();

            string Error = null;
            // Checks run in order and only the first failure is reported: empty name, a slash or
            // backslash in the name, an empty or invalid address, then a duplicate name. An
            // address that IsUriValid accepts but returns as empty is refused too.
            if (Name.Length == 0)
                Error = Properties.Resources.TSA_View_NameEmpty;
            // Mono's registry nests keys on '/', Windows on '\': such a service would be lost.
            else if (Name.IndexOfAny(new char[] { '/', '\\' }) >= 0)
                Error = Properties.Resources.TSA_View_NameInvalid;
            else if (textBox_Uri.Text.Trim().Length == 0 || !NetRoutines.IsUriValid(textBox_Uri.Text.Trim(), out Uri, false) || string.IsNullOrEmpty(Uri))
                Error = Properties.Resources.TSA_View_UriInvalid;
            else
            {
                // Registry key names are case-insensitive, so names differing in case would merge.
                foreach (ListViewItem Item in listView.Items)
                {
                    // Except lets the row being edited keep its own name, or a different case of
                    // it.
                    if (Item != Except && string.Equals(Item.Text, Name, StringComparison.OrdinalIgnoreCase))
                        Error = string.Format(Properties.Resources.TSA_View_NameExists, Name);
                }
            }

            if (Error != null)
            {
                MessageBox.Show(Error, Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        private void button_Add_Click(object sender, EventArgs e)
        {
            string Uri;
            if (!ValidateInput(null, out Uri))
                return;

            // A new entry starts from the default connection settings, with only the validated
            // address set.
            ListViewItem Item = AddItem(textBox_Name.Text.Trim(), new ConnectionSettings(Uri));
            listView.SelectedItems.Clear();
            Item.Selected = true;
            EnableButtons();
        }

        /// <summary>
        /// Renames the selected service and changes its address; the other settings stay.
        /// </summary>
        private void button_Edit_Click(object sender, EventArgs e)
        {
            ListViewItem Item = SelectedItem;
            string Uri;
            if (Item == null || !ValidateInput(Item, out Uri))
                return;

            ((ConnectionSettings)Item.Tag).Uri = Uri;
            Item.Text = textBox_Name.Text.Trim();
            Item.SubItems[1].Text = Uri;
            // The box is rewritten with the normalised address, so it shows what was stored.
            textBox_Uri.Text = Uri;
        }

        private void button_Remove_Click(object sender, EventArgs e)
        {
            ListViewItem Item = SelectedItem;
            // With no selection nothing is removed, but the buttons are refreshed either way.
            if (Item != null)
                listView.Items.Remove(Item);
            EnableButtons();
        }

        /// <summary>
        /// Settings... edits the time-stamp request options (certReq, nonce); Connection... the
        /// authentication and proxy, which the CAdES path uses.
        /// </summary>
        private void button_Settings_Click(object sender, EventArgs e)
        {
            ListViewItem Item = SelectedItem;
            if (Item == null)
                return;

            // The second argument is true only when Settings was clicked, which is how one handler
            // serves both buttons. The Tag is replaced only when the dialog closes with OK.
            ConnectionSettingsUI ConnectionSettingsUI = new ConnectionSettingsUI(false, sender == button_Settings, (ConnectionSettings)Item.Tag);
            if (ConnectionSettingsUI.ShowDialog(this) == DialogResult.OK)
                Item.Tag = ConnectionSettingsUI.ConnectionSettings;
        }

        private void listView_SelectedIndexChanged(object sender, EventArgs e)
        {
            ListViewItem Item = SelectedItem;
            // When the selection is cleared or the last row removed, the text boxes keep their old
            // text.
            if (Item != null)
            {
                textBox_Name.Text = Item.Text;
                textBox_Uri.Text = ((ConnectionSettings)Item.Tag).Uri;
            }
            EnableButtons();
        }

        private void EnableButtons()
        {
            // Add stays enabled at all times, while the other four need a selected row.
            button_Edit.Enabled = button_Remove.Enabled = button_Settings.Enabled = button_Connection.Enabled = SelectedItem != null;
        }

        private void InitializeComponent()
        {
            this.groupBox = new GroupBox();
            this.listView = new ListView();
            this.columnHeader_Name = new ColumnHeader();
            this.columnHeader_Uri = new ColumnHeader();
            this.label_Name = new Label();
            this.textBox_Name = new TextBox();
            this.label_Uri = new Label();
            this.textBox_Uri = new TextBox();
            this.button_Add = new Button();
            this.button_Edit = new Button();
            this.button_Remove = new Button();
            this.button_Settings = new Button();
            this.button_Connection = new Button();
            this.groupBox.SuspendLayout();
            this.SuspendLayout();
            // Sizes are set before the children are added, so the anchors keep these distances.
            this.Size = new Size(572, 175);
            //
            // groupBox
            //
            this.groupBox.Dock = DockStyle.Fill;
            this.groupBox.Name = "groupBox";
            this.groupBox.Size = this.Size;
            //
            // listView
            //
            this.listView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.listView.Columns.AddRange(new ColumnHeader[] { this.columnHeader_Name, this.columnHeader_Uri });
            this.listView.FullRowSelect = true;
            this.listView.HideSelection = false;
            this.listView.Location = new Point(6, 19);
            this.listView.MultiSelect = false;
            this.listView.Name = "listView";
            this.listView.Size = new Size(464, 96);
            this.listView.TabIndex = 0;
            this.listView.View = View.Details;
            this.listView.SelectedIndexChanged += new EventHandler(this.listView_SelectedIndexChanged);
            this.columnHeader_Name.Text = Properties.Resources.TSA_View_Column_Name;
            this.columnHeader_Name.Width = 150;
            this.columnHeader_Uri.Text = Properties.Resources.TSA_View_Column_Uri;
            this.columnHeader_Uri.Width = 290;
            //
            // label_Name, textBox_Name
            //
            this.label_Name.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.label_Name.Location = new Point(6, 121);
            this.label_Name.Name = "label_Name";
            this.label_Name.Size = new Size(100, 20);
            this.label_Name.Text = Properties.Resources.Text_Name;
            this.label_Name.TextAlign = ContentAlignment.MiddleRight;
            this.textBox_Name.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.textBox_Name.Location = new Point(110, 121);
            this.textBox_Name.Name = "textBox_Name";
            this.textBox_Name.Size = new Size(360, 20);
            this.textBox_Name.TabIndex = 1;
            //
            // label_Uri, textBox_Uri
            //
            this.label_Uri.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.label_Uri.Location = new Point(6, 147);
            this.label_Uri.Name = "label_Uri";
            this.label_Uri.Size = new Size(100, 20);
            this.label_Uri.Text = Properties.Resources.Text_TSA_Address2;
            this.label_Uri.TextAlign = ContentAlignment.MiddleRight;
            this.textBox_Uri.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.textBox_Uri.Location = new Point(110, 147);
            this.textBox_Uri.Name = "textBox_Uri";
            this.textBox_Uri.Size = new Size(360, 20);
            this.textBox_Uri.TabIndex = 2;
            //
            // buttons
            //
            this.button_Add.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.button_Add.Location = new Point(476, 19);
            this.button_Add.Name = "button_Add";
            this.button_Add.Size = new Size(90, 23);
            this.button_Add.TabIndex = 3;
            this.button_Add.Text = Properties.Resources.TSA_View_Add;
            this.button_Add.UseVisualStyleBackColor = true;
            this.button_Add.Click += new EventHandler(this.button_Add_Click);
            this.button_Edit.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.button_Edit.Location = new Point(476, 48);
            this.button_Edit.Name = "button_Edit";
            this.button_Edit.Size = new Size(90, 23);
            this.button_Edit.TabIndex = 4;
            this.button_Edit.Text = Properties.Resources.TSA_View_Change;
            this.button_Edit.UseVisualStyleBackColor = true;
            this.button_Edit.Click += new EventHandler(this.button_Edit_Click);
            this.button_Remove.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.button_Remove.Location = new Point(476, 77);
            this.button_Remove.Name = "button_Remove";
            this.button_Remove.Size = new Size(90, 23);
            this.button_Remove.TabIndex = 5;
            this.button_Remove.Text = Properties.Resources.Text_Remove;
            this.button_Remove.UseVisualStyleBackColor = true;
            this.button_Remove.Click += new EventHandler(this.button_Remove_Click);
            this.button_Settings.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.button_Settings.Location = new Point(476, 106);
            this.button_Settings.Name = "button_Settings";
            this.button_Settings.Size = new Size(90, 23);
            this.button_Settings.TabIndex = 6;
            this.button_Settings.Text = Properties.Resources.Text_Settings2;
            this.button_Settings.UseVisualStyleBackColor = true;
            this.button_Settings.Click += new EventHandler(this.button_Settings_Click);
            this.button_Connection.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.button_Connection.Location = new Point(476, 135);
            this.button_Connection.Name = "button_Connection";
            this.button_Connection.Size = new Size(90, 23);
            this.button_Connection.TabIndex = 7;
            this.button_Connection.Text = Properties.Resources.TSA_View_Connection;
            this.button_Connection.UseVisualStyleBackColor = true;
            this.button_Connection.Click += new EventHandler(this.button_Settings_Click);
            this.groupBox.Controls.Add(this.listView);
            this.groupBox.Controls.Add(this.label_Name);
            this.groupBox.Controls.Add(this.textBox_Name);
            this.groupBox.Controls.Add(this.label_Uri);
            this.groupBox.Controls.Add(this.textBox_Uri);
            this.groupBox.Controls.Add(this.button_Add);
            this.groupBox.Controls.Add(this.button_Edit);
            this.groupBox.Controls.Add(this.button_Remove);
            this.groupBox.Controls.Add(this.button_Settings);
            this.groupBox.Controls.Add(this.button_Connection);
            //
            // TSA_View
            //
            this.Controls.Add(this.groupBox);
            this.Name = "TSA_View";
            this.groupBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
