/*
 * Renders one command tile: a gray description above a bold command label drawn with a stretched
 * button image. The caller's handler is attached to the command label's Click. The pointer becomes
 * a hand only over black pixels of a mask bitmap, and the cursor in effect when the pointer
 * entered the label is restored elsewhere on the label and when it leaves.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LordeNix.MainForm
{
    /// <summary>
    /// Элемент управления на центральной панели основной формы клиента
    /// </summary>
    public partial class Item : UserControl
    {
        /// <summary>
        /// Captured on MouseEnter and restored on MouseLeave; it stays null until the pointer first
        /// enters the label.
        /// </summary>
        private Cursor m_Cursor;

        //---------------------------------------------------------------------
        public Item()
        {
            InitializeComponent();
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="Name">Имя элемента управления</param>
        /// <param name="Command">Команда</param>
        /// <param name="Description">Описание команды</param>
        public Item(string Name, string Command, string Description, EventHandler OnCommand)
            : this()
        {
            this.Name = Name;

            Label_Command.Text = Command;
            Label_Command.Click += OnCommand;
            Label_Command.MouseEnter += new EventHandler(Label_Command_MouseEnter);
            Label_Command.MouseLeave += new EventHandler(Label_Command_MouseLeave);
            Label_Command.MouseMove += new MouseEventHandler(Label_Command_MouseMove);

            Label_Description.Text = Description;
        }

        public Item(string Name, string Command, Font CommandFont, string Description, EventHandler OnCommand)
            : this(Name, Command, Description, OnCommand)
        {
            // Set after the chained constructor has run, so this font replaces the designer's
            // 12-point bold Arial.
            Label_Command.Font = CommandFont;
        }

        //---------------------------------------------------------------------
        void Label_Command_MouseEnter(object sender, EventArgs e)
        {
            m_Cursor = Cursor.Current;
        }

        //---------------------------------------------------------------------
        void Label_Command_MouseLeave(object sender, EventArgs e)
        {
            Cursor.Current = m_Cursor;
        }

        //---------------------------------------------------------------------
        void Label_Command_MouseMove(object sender, MouseEventArgs e)
        {
            if (sender != Label_Command)
                return;

            Bitmap Mask = Properties.Resources.button2_mask;

            // Mouse coordinates are compared with the mask's own size, without scaling to the
            // label. Outside the mask's bounds the cursor is left as it is.
            if ((e.X >= 0) && (e.X < Mask.Width) && (e.Y >= 0) && (e.Y < Mask.Height))
            {
                Color Color = Mask.GetPixel(e.X, e.Y);

                Cursor.Current = (Color.ToArgb() == System.Drawing.Color.Black.ToArgb()) ? Cursors.Hand : m_Cursor;
            }

            // The mask bitmap is disposed after every move event.
            Mask.Dispose();
        }
    }
}
