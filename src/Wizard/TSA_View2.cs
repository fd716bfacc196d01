/*
 * Shows the time stamp services from the settings as a checked list inside a group box whose
 * caption check box switches the list on or off, and hands the chosen services to callers through
 * TSA. The constructor fills m_Services and the list items from the same dictionary in the same
 * order, so a list index is also an index into m_Services. The caption box's CheckedChanged
 * handler keeps the list enabled only while Checked is true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SPS.UI;

namespace LordeNix.Wizard
{
    /// <summary>
    /// Группа с флажком в заголовке и списком служб штампов времени из настроек; можно отметить
    /// одну или несколько.
    /// </summary>
    public class TSA_View2 : UserControl
    {
        private CollapsableGroupBox_CheckBox collapsableGroupBox_CheckBox;
        private CheckedListBox checkedListBox;
        /// <summary>
        /// The services listed, in list order.
        /// </summary>
        private List<ConnectionSettings> m_Services = new List<ConnectionSettings>();

        /// <summary>
        /// Text of the caption check box.
        /// </summary>
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public override string Text
        {
            get { return collapsableGroupBox_CheckBox == null ? base.Text : collapsableGroupBox_CheckBox.Text; }
            set { if (collapsableGroupBox_CheckBox == null) base.Text = value; else collapsableGroupBox_CheckBox.Text = value; }
        }

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DefaultValue(false)]
        public bool Checked
        {
            get { return collapsableGroupBox_CheckBox.Checked; }
            set { collapsableGroupBox_CheckBox.Checked = value; }
        }

        /// <summary>
        /// The ticked services (copies), or null when the box is unchecked or nothing is ticked:
        /// null means "no time stamp". Setting ticks the services whose address is in the list;
        /// null clears the ticks.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public List<ConnectionSettings> TSA
        {
            get
            {
                // Ticks made while the caption box is unchecked stay in the list but are not
                // returned here, so checking the box again brings them back.
                if (!Checked || checkedListBox.CheckedIndices.Count == 0)
                    return null;

                List<ConnectionSettings> TSA = new List<ConnectionSettings>();
                // CheckedIndices are positions in the list, and they index m_Services only because
                // both lists were filled in the same order.
                foreach (int Index in checkedListBox.CheckedIndices)
                    TSA.Add(new ConnectionSettings(m_Services[Index]));
                return TSA;
            }
            set
            {
                // Matching is by Uri alone, so a passed service with other credentials still ticks
                // its entry. Example: a value holding one item with the Uri of the second service
                // ticks index 1 and clears every other tick. Setting this never changes Checked,
                // so the getter still gives null while the caption box is unchecked.
                for (int i = 0; i < m_Services.Count; i++)
                {
                    bool Found = false;
                    if (value != null)
                    {
                        foreach (ConnectionSettings ConnectionSettings in value)
                            Found |= ConnectionSettings != null && ConnectionSettings.Uri == m_Services[i].Uri;
                    }
                    checkedListBox.SetItemChecked(i, Found);
                }
            }
        }

        public TSA_View2()
        {
            InitializeComponent();

            // Each list item shows the dictionary key, while m_Services keeps that key's value at
            // the same index.
            foreach (KeyValuePair<string, ConnectionSettings> Service in Settings.Load().TSA)
            {
                m_Services.Add(Service.Value);
                checkedListBox.Items.Add(Service.Key);
            }
            // The handler runs only when Checked changes, so without this line the list would
            // start enabled while the caption box is unchecked.
            checkedListBox.Enabled = Checked;
        }

        private void collapsableGroupBox_CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            checkedListBox.Enabled = Checked;
        }

        private void InitializeComponent()
        {
            this.collapsableGroupBox_CheckBox = new CollapsableGroupBox_CheckBox();
            this.checkedListBox = new CheckedListBox();
            this.collapsableGroupBox_CheckBox.SuspendLayout();
            this.SuspendLayout();
            // Sizes are set before the children are added, so the anchors keep these distances.
            this.Size = new Size(690, 140);
            //
            // collapsableGroupBox_CheckBox
            //
            this.collapsableGroupBox_CheckBox.Collapsable = false;
            this.collapsableGroupBox_CheckBox.Dock = DockStyle.Fill;
            this.collapsableGroupBox_CheckBox.Name = "collapsableGroupBox_CheckBox";
            this.collapsableGroupBox_CheckBox.Size = this.Size;
            this.collapsableGroupBox_CheckBox.TabStop = false;
            this.collapsableGroupBox_CheckBox.CheckedChanged += new EventHandler(this.collapsableGroupBox_CheckBox_CheckedChanged);
            //
            // checkedListBox
            //
            this.checkedListBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.checkedListBox.CheckOnClick = true;
            this.checkedListBox.IntegralHeight = false;
            this.checkedListBox.Location = new Point(6, 20);
            this.checkedListBox.Name = "checkedListBox";
            this.checkedListBox.Size = new Size(678, 114);
            this.checkedListBox.TabIndex = 0;
            this.collapsableGroupBox_CheckBox.Controls.Add(this.checkedListBox);
            //
            // TSA_View2
            //
            this.Controls.Add(this.collapsableGroupBox_CheckBox);
            this.Name = "TSA_View2";
            this.collapsableGroupBox_CheckBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
