/*
 * Shows a header, a gray divider and a flow panel of Item tiles, and sizes itself to the height
 * the tiles need. Setting Items swaps the tiles and then runs the same height calculation that the
 * constructor and the flow panel's SizeChanged event run, so the section grows or shrinks as tiles
 * wrap into rows. The header is painted white to gray across its left half and flat gray on the
 * right.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections.Generic;

namespace LordeNix.MainForm
{
    /// <summary>
    /// Раздел на центральной панели основной формы клиента
    /// </summary>
    public partial class Section : UserControl
    {
        //---------------------------------------------------------------------
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public List<Item> Items
        {
            get
            {
                // A new list holding only the Item controls is built on each call, so adding to
                // the returned list changes nothing; assign Items to change the tiles.
                List<Item> List = new List<Item>();

                foreach (Control Control in FlowLayoutPanel.Controls)
                {
                    if (Control is Item)
                        List.Add((Item)Control);
                }

                return List;
            }

            set
            {
                // удаляем все команды
                Control[] ControlArray = new Control[FlowLayoutPanel.Controls.Count];
                // The controls are copied to an array first because removing them from
                // FlowLayoutPanel.Controls while walking that collection would change it. Controls
                // that are not Items are kept.
                FlowLayoutPanel.Controls.CopyTo(ControlArray, 0);

                foreach (Control Control in ControlArray)
                {
                    if (Control is Item)
                        FlowLayoutPanel.Controls.Remove(Control);
                }

                // добавляем новые команды
                if (value != null)
                {
                    // Reached only for a non-null list; assigning null just clears the tiles.
                    foreach (Item Item in value)
                        FlowLayoutPanel.Controls.Add(Item);
                }

                // The height is recalculated at once, because adding tiles does not itself resize
                // the flow panel.
                FlowLayoutPanel_SizeChanged(FlowLayoutPanel, new EventArgs());
            }
        }

        //---------------------------------------------------------------------
        public Section()
        {
            InitializeComponent();
            FlowLayoutPanel_SizeChanged(FlowLayoutPanel, new EventArgs());
        }

        //---------------------------------------------------------------------
        private void FlowLayoutPanel_SizeChanged(object sender, EventArgs e)
        {
            // вычисление требуемой высоты панели с командами
            int FlowLayoutPanelHeight = 0;

            foreach (Control Control in FlowLayoutPanel.Controls)
            {
                // A tile's Top plus both margins and its height. For example, a 75-high tile with
                // 10-pixel margins at Top 10 gives 10+10+75+10 = 105, and a second-row tile at Top
                // 105 gives 200.
                int ItemHeight = Control.Top + Control.Margin.Top + Control.Height + Control.Margin.Bottom;

                if (ItemHeight > FlowLayoutPanelHeight)
                    FlowLayoutPanelHeight = ItemHeight;
            }

            // The section is the divider's Bottom (54) plus this height, so one row gives 159, two
            // rows give 254, and no tiles leave just the 54-pixel header and divider.
            FlowLayoutPanel.Height = FlowLayoutPanelHeight;

            // корректировка высоты
            this.Height = Panel_Delimiter.Bottom + FlowLayoutPanelHeight;

            // корректировка ширины дочерних элементов по ширине
            Panel_Label.Width =
            Panel_Delimiter.Width =
            FlowLayoutPanel.Width = ClientRectangle.Width;
        }

        //---------------------------------------------------------------------
        private void Panel_Label_Paint(object sender, PaintEventArgs PaintEventArgs)
        {
            // The shift halves the width: a 581-pixel header gives a 290-pixel gradient, leaving
            // 291 pixels of flat Gainsboro from x = 290.
            Rectangle Rectangle = new Rectangle(0, 0, Panel_Label.Width >> 1, Panel_Label.Height);

            // A gradient brush cannot be built over an empty rectangle (a label panel 0 or 1 pixel wide).
            if (Rectangle.Width > 0)
            {
                using (LinearGradientBrush LinearGradientBrush = new LinearGradientBrush(
                                                                         Rectangle,
                                                                         Color.White, Color.Gainsboro,
                                                                         LinearGradientMode.Horizontal))
                {
                    PaintEventArgs.Graphics.FillRectangle(LinearGradientBrush, Rectangle);
                }
            }

            // When the gradient is skipped because its width is 0, this rectangle starts at x = 0
            // and covers the whole header.
            using (SolidBrush SolidBrush = new SolidBrush(Color.Gainsboro))
            {
                PaintEventArgs.Graphics.FillRectangle(SolidBrush,
                                                      new Rectangle(Rectangle.Width, 0,
                                                                    Panel_Label.Width - Rectangle.Width, Panel_Label.Height));
            }
        }
    }
}
