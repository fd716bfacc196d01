/*
 * Main window: its buttons and menu items each open a modal wizard over one FileData type, chosen
 * by the handler, with a resource config and a start page read from Settings. Each wizard handler
 * runs the same steps in order: check the license, possibly show About and check again, build the
 * wizard, show it modally, then dispose it. Mouse down, move and up share the m_IsMoving state so
 * the form can be dragged by its client area. Paint draws a gradient cross behind the controls,
 * and closing by the user asks for confirmation before settings are saved.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;

using SPSUI = SPS.UI;
using LordeNix;
using LordeNix.Update;
using SPS.Crypto;
using SPS.UI.License;

namespace LordeNix
{
    public partial class StartForm : Form
    {
        public StartForm()
        {
            InitializeComponent();
        }

        private void About_Click(object sender, EventArgs e)
        {
            About dialog = new About();
            dialog.ShowDialog();
            dialog.Dispose();
            // The license is checked again once the dialog has closed.
            License.IsLicenseValid();
        }

        /// <summary>
        /// Drag state for moving the form: Moving is set only between mouse down and mouse up, and
        /// Point holds the client-area position where the drag began.
        /// </summary>
        private struct IsMoving
        {
            public bool Moving;
            public Point Point;

            public IsMoving(bool Moving, Point Point)
            {
                this.Moving = Moving;
                this.Point = Point;
            }
        }

        /// <summary>
        /// A struct held in a field, so the handlers below change its members in place; exposed
        /// through a property, the same assignments would change a copy and not compile.
        /// </summary>
        IsMoving m_IsMoving = new IsMoving();

        private void StartForm_MouseDown(object sender, MouseEventArgs e)
        {
            this.m_IsMoving.Moving = true;
            this.m_IsMoving.Point = e.Location;
        }

        private void StartForm_MouseMove(object sender, MouseEventArgs e)
        {
            if ( this.m_IsMoving.Moving )
            {
                // Half the gap between outer and client width is taken as the side border
                // thickness.
                int borderWidth = (this.Width - this.ClientSize.Width) / 2;
                Point newScreenPoint;
                // Moves the window by the mouse delta. The client point is shifted by the frame
                // offset: left border horizontally, and title bar plus top border (vertical frame
                // minus bottom border) vertically. PointToScreen then adds the client origin,
                // which cancels that offset. Example: Width 790 and ClientSize.Width 782 give
                // border 4; Height 550 and ClientSize.Height 516 give a frame of 34, so the origin
                // sits at Location + (4, 30). A drag from (100,100) to (110,105) yields (6, -25),
                // which becomes Location + (10, 5).
                newScreenPoint = new Point(
                    e.Location.X - this.m_IsMoving.Point.X - borderWidth,
                    e.Location.Y - this.m_IsMoving.Point.Y - this.Height + ClientSize.Height + borderWidth);

                newScreenPoint = this.PointToScreen(newScreenPoint);
                this.Location = newScreenPoint;
            }
        }

        private void StartForm_MouseUp(object sender, MouseEventArgs e)
        {
            this.m_IsMoving.Moving = false;
        }

        private void StartForm_Paint(object sender, PaintEventArgs e)
        {
            // The 50x50 gradient tiles horizontally, so along each stroke the shade runs from dark
            // gray to the control color every 50 pixels.
            LinearGradientBrush brush = new LinearGradientBrush(
                new Rectangle(0, 0, 50, 50),
                Color.DarkGray, SystemColors.Control, LinearGradientMode.Horizontal);
            
            // A 50-pixel-wide pen turns each line into a thick diagonal band.
            Pen pen = new Pen(brush, 50f);

            // The two diagonals cross at (400, 250), forming an X across the 400x300 box from
            // (200,100) to (600,400).
            e.Graphics.DrawLine(pen, 200, 100, 600, 400);
            e.Graphics.DrawLine(pen, 200, 400, 600, 100);

            pen.Dispose();

            brush.Dispose();
        }

        private void StartForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only closes begun by the user ask for confirmation; shutdown or closes from code
            // pass without a prompt. Escape, the Close button and the Exit item all reach here
            // through Close_Click. No is the default button, and answering No cancels the close.
            if (e.CloseReason == CloseReason.UserClosing
                 && MessageBox.Show(string.Format(Properties.Resources.Text_FinishWork), Properties.Resources.MessageBox_Caption_Confirm, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.No)
            {
                e.Cancel = true;
            }
            // Runs on every close attempt, including one the user just cancelled.
            Settings.Save();
        }

        private void toolStripMenuItem_Update_Click(object sender, EventArgs e)
        {
            UpdateDialog dialog = new UpdateDialog(null);
            dialog.ShowDialog();
            dialog.Dispose();
        }

        private void Close_Click(object sender, EventArgs e)
        {
            // Close raises FormClosing, where the user may still cancel.
            this.Close();
        }

        // Шифрование
        private void Encrypt_Click(object sender, EventArgs e)
        {
            // Failing the check shows About, then checks once more; if the license is still
            // invalid, the handler returns without opening a wizard. The other wizard handlers
            // repeat this guard.
            if ( !License.IsLicenseValid() )
            {
                About dialog = new About();
                dialog.ShowDialog();
                if ( !License.IsLicenseValid() )
                {
                    return;
                }
            }
            Wizard<FileData_Encrypt> wizard;
            // The start page is 0 when ShowGreetingEncrypt is set, else 1; false and the logo icon
            // are passed to every wizard the same way.
            wizard = new Wizard<FileData_Encrypt>(
                Properties.Resources.WizardConfig_Encrypt,
                new WizardContext<FileData_Encrypt>(),
                Settings.Load().ShowGreetingEncrypt ? 0 : 1,
                false,
                Properties.Resources.fj_logo);

            // Modal, so the handler returns only after the wizard closes, and the dispose runs
            // after it.
            wizard.ShowDialog();
            wizard.Dispose();
        }

        // Расшифрование
        private void Decrypt_Click(object sender, EventArgs e)
        {
            if ( !License.IsLicenseValid() )
            {
                About dialog = new About();
                dialog.ShowDialog();
                if ( !License.IsLicenseValid() )
                {
                    return;
                }
            }
            Wizard<FileData_Decrypt> wizard;
            // Same steps as Encrypt_Click, using the Decrypt config, FileData type and greeting
            // setting.
            wizard = new Wizard<FileData_Decrypt>(
                Properties.Resources.WizardConfig_Decrypt,
                new WizardContext<FileData_Decrypt>(),
                Settings.Load().ShowGreetingDecrypt ? 0 : 1,
                false,
                Properties.Resources.fj_logo);

            wizard.ShowDialog();
            wizard.Dispose();
        }

        // Подпись
        private void Sign_Click(object sender, EventArgs e)
        {
            if ( !License.IsLicenseValid() )
            {
                About dialog = new About();
                dialog.ShowDialog();
                if ( !License.IsLicenseValid() )
                {
                    return;
                }
            }
            Wizard<FileData_Sign> wizard;

            // The greeting flag is read fresh through Settings.Load on each click.
            wizard = new Wizard<FileData_Sign>(
                Properties.Resources.WizardConfig_Sign,
                new WizardContext<FileData_Sign>(),
                Settings.Load().ShowGreetingSign ? 0 : 1,
                false,
                Properties.Resources.fj_logo);

            wizard.ShowDialog();
            wizard.Dispose();
        }

        // Проверка подписи
        private void Verify_Click(object sender, EventArgs e)
        {
            if ( !License.IsLicenseValid() )
            {
                About dialog = new About();
                dialog.ShowDialog();
                if ( !License.IsLicenseValid() )
                {
                    return;
                }
            }
            Wizard<FileData_Verify> wizard;

            // Start page 0 shows the wizard's first page; ShowGreetingVerify false begins at page
            // 1.
            wizard = new Wizard<FileData_Verify>(
                Properties.Resources.WizardConfig_Verify,
                new WizardContext<FileData_Verify>(),
                Settings.Load().ShowGreetingVerify ? 0 : 1,
                false,
                Properties.Resources.fj_logo);

            wizard.ShowDialog();
            wizard.Dispose();
        }

        // Добавление подписи
        private void AddSign_Click(object sender, EventArgs e)
        {
            if ( !License.IsLicenseValid() )
            {
                About dialog = new About();
                dialog.ShowDialog();
                if ( !License.IsLicenseValid() )
                {
                    return;
                }
            }
            Wizard<FileData_AddSign> wizard;

            // Uses the AddSign config and ShowGreetingAddSign for its start page.
            wizard = new Wizard<FileData_AddSign>(
                Properties.Resources.WizardConfig_AddSign,
                new WizardContext<FileData_AddSign>(),
                Settings.Load().ShowGreetingAddSign ? 0 : 1,
                false,
                Properties.Resources.fj_logo);

            wizard.ShowDialog();
            wizard.Dispose();
        }

        // Заверение подписи
        private void CoSign_Click(object sender, EventArgs e)
        {
            if ( !License.IsLicenseValid() )
            {
                About dialog = new About();
                dialog.ShowDialog();
                if ( !License.IsLicenseValid() )
                {
                    return;
                }
            }
            Wizard<FileData_CoSign> wizard;

            // Reached from both the counter-sign button and the CoSign menu item.
            wizard = new Wizard<FileData_CoSign>(
                Properties.Resources.WizardConfig_CoSign,
                new WizardContext<FileData_CoSign>(),
                Settings.Load().ShowGreetingCoSign ? 0 : 1,
                false,
                Properties.Resources.fj_logo);

            wizard.ShowDialog();
            wizard.Dispose();
        }

        // Удаление подписи
        private void DeleteSign_Click(object sender, EventArgs e)
        {
            if ( !License.IsLicenseValid() )
            {
                About dialog = new About();
                dialog.ShowDialog();
                if ( !License.IsLicenseValid() )
                {
                    return;
                }
            }
            Wizard<FileData_DeleteSign> wizard;

            // Reached from both the delete-sign button and its menu item, with the DeleteSign
            // config.
            wizard = new Wizard<FileData_DeleteSign>(
                Properties.Resources.WizardConfig_DeleteSign,
                new WizardContext<FileData_DeleteSign>(),
                Settings.Load().ShowGreetingDeleteSign ? 0 : 1,
                false,
                Properties.Resources.fj_logo);

            wizard.ShowDialog();
            wizard.Dispose();
        }

        private void button_CAdES_Click(object sender, EventArgs e)
        {
        }

        private void button_CAdES_Enhance_Click(object sender, EventArgs e)
        {

        }

        private void button_CAdES_CounterSign_Click(object sender, EventArgs e)
        {

        }

        private void button_CAdES_Verify_Click(object sender, EventArgs e)
        {
        	          if ( !License.IsLicenseValid() )
            {
                About dialog = new About();
                dialog.ShowDialog();
                if ( !License.IsLicenseValid() )
                {
                    return;
                }
            }
            Wizard<FileData_Verify> wizard;

            // Opens the same Verify wizard, config and greeting setting as Verify_Click; its group
            // box starts hidden in the designer.
            wizard = new Wizard<FileData_Verify>(
                Properties.Resources.WizardConfig_Verify,
                new WizardContext<FileData_Verify>(),
                Settings.Load().ShowGreetingVerify ? 0 : 1,
                false,
                Properties.Resources.fj_logo);

            wizard.ShowDialog();
            wizard.Dispose();
        }
    }
}
