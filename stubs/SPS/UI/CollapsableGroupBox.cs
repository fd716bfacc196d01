// Stand-in for the maker's SPS.UI.CollapsableGroupBox and CollapsableGroupBox_CheckBox controls.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SPS.UI
{
    /// <summary>
    /// A group box that shrinks to its caption when collapsed; a click on the caption toggles it.
    /// </summary>
    public class CollapsableGroupBox : GroupBox
    {
        private bool m_Collapsed;
        private int m_ExpandedHeight;

        public bool Collapsed
        {
            get { return m_Collapsed; }
            set
            {
                if (m_Collapsed == value)
                    return;
                m_Collapsed = value;
                if (value)
                {
                    m_ExpandedHeight = Height;
                    Height = CaptionHeight;
                }
                else
                {
                    Height = m_ExpandedHeight;
                }
            }
        }

        protected int CaptionHeight
        {
            get { return Font.Height + 4; }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            ToggleOnCaption(e);
        }

        /// <summary>
        /// A quick second click arrives as a double click; it toggles as well.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            ToggleOnCaption(e);
        }

        protected virtual void ToggleOnCaption(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && e.Y < CaptionHeight && e.X < TextRenderer.MeasureText(Text, Font).Width + 16)
                Collapsed = !Collapsed;
        }
    }

    /// <summary>
    /// A collapsable group box whose caption is a check box; its other controls are enabled only
    /// while it is checked.
    /// </summary>
    public class CollapsableGroupBox_CheckBox : CollapsableGroupBox
    {
        private readonly CheckBox m_CheckBox = new CheckBox();

        public event EventHandler CheckedChanged;

        public CollapsableGroupBox_CheckBox()
        {
            m_CheckBox.AutoSize = true;
            m_CheckBox.Location = new Point(8, 0);
            m_CheckBox.CheckedChanged += CheckBox_CheckedChanged;
            Controls.Add(m_CheckBox);
        }

        /// <summary>
        /// When true, unchecking also collapses the box.
        /// </summary>
        public bool Collapsable { get; set; } = true;

        public bool Checked
        {
            get { return m_CheckBox.Checked; }
            set { m_CheckBox.Checked = value; }
        }

        public override string Text
        {
            get { return m_CheckBox.Text; }
            set { m_CheckBox.Text = value; }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control != m_CheckBox)
                e.Control.Enabled = Checked;
        }

        protected override void ToggleOnCaption(MouseEventArgs e)
        {
            // The caption check box handles its own clicks; the frame does not toggle.
        }

        private void CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            foreach (Control control in Controls)
                if (control != m_CheckBox)
                    control.Enabled = Checked;
            if (Collapsable)
                Collapsed = !Checked;
            CheckedChanged?.Invoke(this, e);
        }
    }
}
