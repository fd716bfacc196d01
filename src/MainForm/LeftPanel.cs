/*
 * Builds the left navigation panel from a list of items. Assigning Items throws away every current
 * child control and creates one clickable label per item, stacked from the top in list order. Each
 * item's name, text and click handler go onto its label.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LordeNix.MainForm
{
    /// <summary>
    /// Пункт левой панели основной формы.
    /// </summary>
    public class LeftPanelItem
    {
        public string Name { get; private set; }
        public string Text { get; private set; }
        public EventHandler OnClick { get; private set; }

        public LeftPanelItem(string Name, string Text, EventHandler OnClick)
        {
            this.Name = Name;
            this.Text = Text;
            this.OnClick = OnClick;
        }
    }

    /// <summary>
    /// Левая панель основной формы: вертикальный список пунктов; щелчок по пункту вызывает его
    /// обработчик.
    /// </summary>
    public class LeftPanel : UserControl
    {
        private List<LeftPanelItem> m_Items = new List<LeftPanelItem>();

        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public List<LeftPanelItem> Items
        {
            get
            {
                // The getter returns a copy, so adding to the returned list changes nothing; only
                // assigning Items rebuilds the panel.
                return new List<LeftPanelItem>(m_Items);
            }
            set
            {
                // Copied first: removing controls while enumerating the collection would break the loop.
                Control[] ControlArray = new Control[Controls.Count];
                Controls.CopyTo(ControlArray, 0);
                foreach (Control Control in ControlArray)
                {
                    Controls.Remove(Control);
                    // Controls.Remove does not dispose a control, so each one is disposed here.
                    Control.Dispose();
                }

                // A null list is treated as empty, which leaves the panel blank.
                m_Items = value == null ? new List<LeftPanelItem>() : new List<LeftPanelItem>(value);

                // Each caption is a label of the full width, one under another.
                int Top = 20;
                foreach (LeftPanelItem Item in m_Items)
                {
                    Label Label = new Label();
                    Label.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                    Label.Cursor = Cursors.Hand;
                    Label.Font = new Font("Arial", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
                    Label.ForeColor = Color.White;
                    Label.Location = new Point(10, Top);
                    Label.Name = Item.Name;
                    // The label spans the current client width minus a 10 px margin on each side,
                    // and the right anchor keeps these margins on resize. At the default width of
                    // 174 a label is 154 px wide.
                    Label.Size = new Size(ClientSize.Width - 20, 25);
                    Label.Text = Item.Text;
                    Label.TextAlign = ContentAlignment.MiddleLeft;
                    if (Item.OnClick != null)
                        Label.Click += Item.OnClick;
                    Controls.Add(Label);

                    // Labels are 25 px high on a 30 px pitch: the first at 20, then 50, 80 and so
                    // on.
                    Top += 30;
                }
            }
        }

        public LeftPanel()
        {
            this.BackColor = Color.FromArgb(((int)(((byte)(147)))), ((int)(((byte)(149)))), ((int)(((byte)(152)))));
            this.Size = new Size(174, 260);
        }
    }
}
