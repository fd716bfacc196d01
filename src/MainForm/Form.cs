/*
 * Builds the main window, where a left panel switches between three overlapping command sections
 * and each command opens a modal window. The constructor fills the left panel and the three
 * sections with named entries bound to handlers, then shows only the Crypt section. Every crypt
 * and sign handler except Decrypt follows one order: seed the static state of a FileData_* type
 * from fields of the object Settings.Load() returns, run a modal Wizard over that type, write the
 * user's choices back into those fields with Save, then dispose the wizard. Settings.Save() runs
 * when the form is closing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SPS.UI.License;
using SPS.UI.WinForms;
using LordeNix.Update;

namespace LordeNix.MainForm
{
    public partial class Form : System.Windows.Forms.Form
    {
        /// <summary>
        /// InitializeComponent must run first, since the left panel and sections it creates are
        /// filled below. The designer places all three sections at the same point (174, 0), so the
        /// final SetSection call is what keeps just one of them on screen.
        /// </summary>
        public Form()
        {
            InitializeComponent();

            #region Left panel
            // Each entry pairs a name and a caption with a click handler. Crypt, Sign and Help
            // only switch the visible section, while Exit closes the form and so reaches the
            // settings save in Form_FormClosing.
            LeftPanel.Items = new List<LeftPanelItem>(new LeftPanelItem[]
                                                           {
                                                               new LeftPanelItem("Crypt",
                                                                                 Properties.Resources.Text_Encrypt,
                                                                                 LeftPanel_Crypt_Click),
                                                               new LeftPanelItem("Sign",
                                                                                 Properties.Resources.Text_Sign,
                                                                                 LeftPanel_Sign_Click),
                                                               new LeftPanelItem("Help", Properties.Resources.Text_Help,
                                                                                 LeftPanel_Help_Click),
                                                               new LeftPanelItem("Exit", Properties.Resources.Text_Exit,
                                                                                 LeftPanel_Exit_Click)
                                                           });
            #endregion Left panel

            #region Crypt
            // items
            Section_Crypt.Label.Text = Properties.Resources.Text_Encrypt;
            // Assigning Items replaces any Item controls already in the section's flow panel and
            // resizes the section to fit. Each Item takes the control name, the command caption,
            // the description text and the handler attached to the command label's Click.
            Section_Crypt.Items = new List<Item>(
                new Item[]
                    {
                        new Item("Encrypt",
                                 Properties.Resources.Command_Encrypt,
                                 Properties.Resources.Command_EncryptDescription,
                                 Encrypt_Click),
                        new Item("Decrypt",
                                 Properties.Resources.Command_Decrypt,
                                 Properties.Resources.Command_DecryptDescription,
                                 Decrypt_Click)
                    });
            #endregion Crypt

            #region Sign
            // items
            Section_Sign.Label.Text = Properties.Resources.Text_CMS;
            // Each item takes 190 pixels including its 10-pixel margins, so a 581-pixel-wide
            // section holds three per row and these five wrap into two rows; the section's height
            // is recalculated to 254 here, against 159 for a single row.
            Section_Sign.Items = new List<Item>(
                new Item[]
                    {
                        new Item("Sign",
                                 Properties.Resources.Command_Sign,
                                 Properties.Resources.Command_SignDescription,
                                 Sign_Click),
                        new Item("Verify",
                                 Properties.Resources.Command_Verify,
                                 Properties.Resources.Command_VerifyDescription,
                                 Verify_Click),
                        new Item("AddSign",
                                 Properties.Resources.Text_Add,
                                 Properties.Resources.Command_AddSignDescription,
                                 AddSign_Click),
                        new Item("CoSign",
                                 Properties.Resources.Command_CoSign,
                                 Properties.Resources.Command_CoSignDescription,
                                 CoSign_Click),
                        new Item("DeleteSign",
                                 Properties.Resources.Command_DeleteSign,
                                 Properties.Resources.Command_DeleteSignDescription,
                                 DeleteSign_Click)
                    });
            #endregion Sign

            #region Help
            // items
            Section_Help.Label.Text = Properties.Resources.Text_Help;
            // These four commands open their own modal windows instead of a wizard, so no FileData
            // state is seeded or saved around them.
            Section_Help.Items = new List<Item>(
                new Item[]
                    {
                        new Item("About",
                                 Properties.Resources.Command_About,
                                 Properties.Resources.Command_AboutDescription,
                                 About_Click),
                        new Item("Licenses",
                                 Properties.Resources.Command_Licenses,
                                 Properties.Resources.Command_LicensesDescription,
                                 Licenses_Click),
                        new Item("Update",
                                 Properties.Resources.Command_Update,
                                 Properties.Resources.Command_UpdateDescription,
                                 Update_Click),
                        new Item("Settings",
                                 Properties.Resources.Text_Settings2,
                                 Properties.Resources.Text_Settings3,
                                 Settings_Click)
                    });
            #endregion Help

            // init current section
            SetSection(Section_Crypt);
        }

        /// <summary>
        /// Settings.Save() runs here whether the window is closed from the title bar, by the Exit
        /// entry, or by Application.Exit after an update, so values written back by the wizards
        /// below are saved in every one of these cases.
        /// </summary>
        private void Form_FormClosing(object sender, FormClosingEventArgs e)
        {
            Settings.Save();
        }

        #region Left panel callback
        /// <summary>
        /// Shows the section passed and hides the other two. Because the sections overlap at one
        /// location, leaving more than one visible would stack them on top of each other.
        /// </summary>
        private void SetSection(Section Section)
        {
            if (Section == Section_Crypt)
            {
                Section_Crypt.Visible = true;
                Section_Sign.Visible = false;
                Section_Help.Visible = false;
            }
            else if (Section == Section_Sign)
            {
                Section_Crypt.Visible = false;
                Section_Sign.Visible = true;
                Section_Help.Visible = false;
            }
            else if (Section == Section_Help)
            {
                Section_Crypt.Visible = false;
                Section_Sign.Visible = false;
                Section_Help.Visible = true;
            }
            else
            {
                // Reached for any value that is none of the three sections, null included, and
                // then all three are hidden.
                Section_Crypt.Visible = false;
                Section_Sign.Visible = false;
                Section_Help.Visible = false;
            }
        }

        //---------------------------------------------------------------------
        private void LeftPanel_Crypt_Click(object sender, EventArgs e)
        {
            SetSection(Section_Crypt);
        }

        //---------------------------------------------------------------------
        private void LeftPanel_Sign_Click(object sender, EventArgs e)
        {
            SetSection(Section_Sign);
        }

        //---------------------------------------------------------------------
        private void LeftPanel_Help_Click(object sender, EventArgs e)
        {
            SetSection(Section_Help);
        }

        //---------------------------------------------------------------------
        private void LeftPanel_Exit_Click(object sender, EventArgs e)
        {
            // Close raises FormClosing, so settings are saved on Exit just as they are on the
            // window's close box.
            Close();
        }
        #endregion

        #region Crypt

        //---------------------------------------------------------------------
        private void Encrypt_Click(object sender, EventArgs e)
        {
            Wizard<FileData_Encrypt> NewWizard;
            // The state is seeded before the wizard is built, so its pages start from the
            // Base64Encrypt and DefaultCertificatesEncrypt values.
            FileData_Encrypt.Initialize(Settings.Load().Base64Encrypt,
                                        Settings.Load().DefaultCertificatesEncrypt);
            // The third argument is 0 when ShowGreetingEncrypt is set and 1 otherwise; for
            // example, a cleared greeting setting passes 1. The same choice is made for every
            // wizard in this form.
            NewWizard = new Wizard<FileData_Encrypt>(Properties.Resources.WizardConfig_Encrypt,
                                                     new WizardContext<FileData_Encrypt>(),
                                                     Settings.Load().ShowGreetingEncrypt ? 0 : 1,
                                                     false,
                                                     Properties.Resources.fj_logo);
            // ShowDialog blocks until the wizard closes, and Save below runs whatever result the
            // wizard returned, so the choices are written back even if the user left the wizard
            // early.
            NewWizard.ShowDialog();

            // The out argument writes the current choice straight into the Base64Encrypt field of
            // the object Settings.Load() returns; DefaultCertificatesEncrypt is not written back.
            FileData_Encrypt.Save(out Settings.Load().Base64Encrypt);
            // A form shown with ShowDialog is not disposed when it closes, so each handler
            // disposes its window itself.
            NewWizard.Dispose();
        }

        //---------------------------------------------------------------------
        private void Decrypt_Click(object sender, EventArgs e)
        {
            // Decrypt reads only ShowGreetingDecrypt: no FileData state is seeded from settings or
            // saved to them.
            Wizard<FileData_Decrypt> NewWizard;
            NewWizard = new Wizard<FileData_Decrypt>(Properties.Resources.WizardConfig_Decrypt,
                                                     new WizardContext<FileData_Decrypt>(),
                                                     Settings.Load().ShowGreetingDecrypt ? 0 : 1,
                                                     false,
                                                     Properties.Resources.fj_logo);
            NewWizard.ShowDialog();
            NewWizard.Dispose();
        }

        #endregion

        #region Sign

        //---------------------------------------------------------------------
        private void Sign_Click(object sender, EventArgs e)
        {
            Wizard<FileData_Sign> NewWizard;
            // The second argument is the negation of AttachedSign, so when AttachedSign is true
            // Initialize receives false.
            FileData_Sign.Initialize(Settings.Load().Base64Sign,
                                     !Settings.Load().AttachedSign,
                                     Settings.Load().DefaultCertificatesSign);
            NewWizard = new Wizard<FileData_Sign>(Properties.Resources.WizardConfig_Sign,
                                                  new WizardContext<FileData_Sign>(),
                                                  Settings.Load().ShowGreetingSign ? 0 : 1,
                                                  false,
                                                  Properties.Resources.fj_logo);
            NewWizard.ShowDialog();

            // The second out parameter is stored into AttachedSign as it is, with no negation on
            // this side.
            FileData_Sign.Save(out Settings.Load().Base64Sign,
                               out Settings.Load().AttachedSign);
            NewWizard.Dispose();
        }

        //---------------------------------------------------------------------
        private void Verify_Click(object sender, EventArgs e)
        {
            Wizard<FileData_Verify> NewWizard;
            // Verify passes a single setting in and writes the same one back after the wizard.
            FileData_Verify.Initialize(Settings.Load().CheckCertificatesVerify);
            NewWizard = new Wizard<FileData_Verify>(Properties.Resources.WizardConfig_Verify,
                                                    new WizardContext<FileData_Verify>(),
                                                    Settings.Load().ShowGreetingVerify ? 0 : 1,
                                                    false,
                                                    Properties.Resources.fj_logo);
            NewWizard.ShowDialog();

            FileData_Verify.Save(out Settings.Load().CheckCertificatesVerify);
            NewWizard.Dispose();
        }

        //---------------------------------------------------------------------
        private void AddSign_Click(object sender, EventArgs e)
        {
            Wizard<FileData_AddSign> NewWizard;
            // Two settings go in, but only Base64AddSign is written back;
            // DefaultCertificatesAddSign stays as it was.
            FileData_AddSign.Initialize(Settings.Load().Base64AddSign,
                                        Settings.Load().DefaultCertificatesAddSign);
            NewWizard = new Wizard<FileData_AddSign>(Properties.Resources.WizardConfig_AddSign,
                                                     new WizardContext<FileData_AddSign>(),
                                                     Settings.Load().ShowGreetingAddSign ? 0 : 1,
                                                     false,
                                                     Properties.Resources.fj_logo);
            NewWizard.ShowDialog();

            FileData_AddSign.Save(out Settings.Load().Base64AddSign);
            NewWizard.Dispose();
        }

        //---------------------------------------------------------------------
        private void CoSign_Click(object sender, EventArgs e)
        {
            Wizard<FileData_CoSign> NewWizard;
            // Three settings go in and two come back; DefaultCertificatesCoSign is read here but
            // never written back.
            FileData_CoSign.Initialize(Settings.Load().Base64CoSign,
                                       Settings.Load().CheckCertificatesCoSign,
                                       Settings.Load().DefaultCertificatesCoSign);
            NewWizard = new Wizard<FileData_CoSign>(Properties.Resources.WizardConfig_CoSign,
                                                    new WizardContext<FileData_CoSign>(),
                                                    Settings.Load().ShowGreetingCoSign ? 0 : 1,
                                                    false,
                                                    Properties.Resources.fj_logo);
            NewWizard.ShowDialog();

            FileData_CoSign.Save(out Settings.Load().Base64CoSign,
                                 out Settings.Load().CheckCertificatesCoSign);
            NewWizard.Dispose();
        }

        //---------------------------------------------------------------------
        private void DeleteSign_Click(object sender, EventArgs e)
        {
            Wizard<FileData_DeleteSign> NewWizard;
            // Both settings passed in are written back by Save after the wizard closes.
            FileData_DeleteSign.Initialize(Settings.Load().Base64DeleteSign,
                                           Settings.Load().CheckCertificatesDeleteSign);
            NewWizard = new Wizard<FileData_DeleteSign>(Properties.Resources.WizardConfig_DeleteSign,
                                                        new WizardContext<FileData_DeleteSign>(),
                                                        Settings.Load().ShowGreetingDeleteSign ? 0 : 1,
                                                        false,
                                                        Properties.Resources.fj_logo);
            NewWizard.ShowDialog();

            FileData_DeleteSign.Save(out Settings.Load().Base64DeleteSign,
                                     out Settings.Load().CheckCertificatesDeleteSign);
            NewWizard.Dispose();
        }

        #endregion

        #region Help

        //---------------------------------------------------------------------
        private void About_Click(object sender, EventArgs e)
        {
            // Shown modally and disposed after it closes, like the wizards.
            About NewAbout = new About();
            NewAbout.ShowDialog();
            NewAbout.Dispose();
        }

        //---------------------------------------------------------------------
        private void Licenses_Click(object sender, EventArgs e)
        {
            // Opens the license box owned by this form, for the product value passed as the second
            // argument.
            LicensesBox.ShowBox(this, Product.MQCryptoClient);
        }

        //---------------------------------------------------------------------
        private void Update_Click(object sender, EventArgs e)
        {
            UpdateDialog UpdateDialog = new UpdateDialog(null);
            UpdateDialog.ShowDialog();
            // When the dialog reports Updating, Application.Exit asks every open form to close,
            // which also raises this form's FormClosing and saves settings.
            if (UpdateDialog.Updating)
                Application.Exit();
            UpdateDialog.Dispose();
        }

        //---------------------------------------------------------------------
        private void Settings_Click(object sender, EventArgs e)
        {
            // Shown modally; this form neither reads nor saves settings after it closes.
            SettingsForm SettingsForm = new SettingsForm();
            SettingsForm.ShowDialog();
            SettingsForm.Dispose();
        }

        #endregion
    }
}
