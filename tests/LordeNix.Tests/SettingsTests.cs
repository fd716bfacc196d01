/*
 * Drives the main form's Help menu and the dialogs it opens through UiDriver and a Modals object.
 * The Modals Answer callback fills in each modal form by its type as it appears, and Messages
 * collects every message box that is shown. The settings those dialogs edit are then read back
 * through Modals.Restart or Settings.Load, and a newly built SettingsForm is inspected to see what
 * it loads. Every test starts and ends with Modals.ClearSettings, so defaults such as the greeting
 * pages hold at the start of each one. A further test checks that the Encrypt and Decrypt wizards
 * take their default certificates and Base64 choice from the settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using LordeNix.Update;
using LordeNix.Wizard;
using SPS.UI.WinForms.BaseRoutines;
using SPS.UI.WinForms.CertificateStore;
using Xunit;

namespace LordeNix.Tests
{
    public class SettingsTests : IDisposable
    {
        /// <summary>
        /// Two test certificates are looked up once by subject name through UiDriver.Certificate.
        /// The tests compare them with what the dialogs and wizards hold by thumbprint only.
        /// </summary>
        static readonly X509Certificate2 UserOne = UiDriver.Certificate("Test User One"), UserTwo = UiDriver.Certificate("Test User Two");

        /// <summary>
        /// A static constructor runs once, before the first SettingsTests instance is made, so the
        /// URL is in place before any test opens the update dialog.
        /// </summary>
        static SettingsTests()
        {
            // The update dialog below touches SoftwareUpdateService, which reads its address once.
            UpdateTests.StandIn.SetUrl();
        }

        public SettingsTests()
        {
            // xUnit builds a new instance for each test, so this clear runs before every test and
            // the one in Dispose after it. Together they keep one test's saved settings out of the
            // next.
            Modals.ClearSettings();
        }

        public void Dispose()
        {
            Modals.ClearSettings();
        }

        /// <summary>
        /// Adds one time-stamp service in a TSA view by typing its name and address and pressing
        /// Add. The tests then expect an entry under that name in the settings, unless the dialog
        /// was cancelled.
        /// </summary>
        static void AddTsa(Control view, string name, string uri)
        {
            UiDriver.Find(view, "textBox_Name").Text = name;
            UiDriver.Find(view, "textBox_Uri").Text = uri;
            UiDriver.Click(UiDriver.Find(view, "button_Add"));
        }

        /// <summary>
        /// Selects the auth type by the description text that EnumRoutines gives for it, because
        /// the combo box is set through that text rather than through the enum value.
        /// </summary>
        static void SetAuth(Control form, string combo, ConnectionSettings.AuthTypes type)
        {
            ((ComboBox)UiDriver.Find(form, combo)).SelectedItem = EnumRoutines.GetVariantDescription(type);
        }

        /// <summary>
        /// Flattens a certificate collection to its thumbprints in collection order, so
        /// Assert.Equal compares both content and order.
        /// </summary>
        static string[] Thumbprints(X509Certificate2Collection certificates)
        {
            return certificates.Cast<X509Certificate2>().Select(c => c.Thumbprint).ToArray();
        }

        [Fact]
        public void SettingsDialog_OK_KeepsTheEditsAfterARestart()
        {
            // This flag is set inside the ConnectionSettingsUI branch but asserted only after the
            // dialogs and the main form are gone.
            bool proxyLoginEnabled = false;
            using (LordeNix.MainForm.Form main = new LordeNix.MainForm.Form())
            using (Modals modals = new Modals())
            {
                // Each modal form shown while the menu items run passes through this callback, and
                // the branches key on the form's type. A form of any other type gets no input
                // here.
                modals.Answer = form =>
                {
                    if (form is UpdateDialog)
                    {
                        // Ticks the checkbox and picks the weekly option before closing. The check
                        // after the restart expects AutoUpdateMode.EveryWeek from this.
                        UiDriver.Click(UiDriver.Find(form, "checkBox"));
                        UiDriver.Click(UiDriver.Find(form, "radioButton_Week"));
                        UiDriver.Click(UiDriver.Find(form, "button_Close"));
                    }
                    else if (form is SettingsForm)
                    {
                        ((CheckBox)UiDriver.Find(form, "checkBox_Sign_Greetings")).Checked = false;
                        ((CheckBox)UiDriver.Find(form, "checkBox_Encrypt_Base64")).Checked = true;
                        // Two services are added in the common TSA view, then Connection opens
                        // ConnectionSettingsUI. The assertions below show that its edits land on
                        // tsa-two, the last one added, while tsa-one keeps no auth and an empty
                        // proxy address.
                        Control view = UiDriver.Find(form, "tsA_View_Common");
                        AddTsa(view, "tsa-one", "http://127.0.0.1:3161/");
                        AddTsa(view, "tsa-two", "http://127.0.0.1:3162/");
                        UiDriver.Click(UiDriver.Find(view, "button_Connection"));
                        // Each AddFromStore click opens a CertificateStore. The last branch
                        // answers it by picking the second test user, so both the encrypt and
                        // decrypt defaults end up holding UserTwo.
                        UiDriver.Click(UiDriver.Find(UiDriver.Find(form, "chooseCertificate_Encrypt_DefaultCertificate"), "button_AddFromStore"));
                        UiDriver.Click(UiDriver.Find(UiDriver.Find(form, "chooseCertificate_Decrypt_DefaultCertificate"), "button_AddFromStore"));
                        // OK comes only after all the other edits, so all of them are part of what
                        // the dialog keeps.
                        UiDriver.Click(UiDriver.Find(form, "button_OK"));
                    }
                    else if (form is ConnectionSettingsUI)
                    {
                        SetAuth(form, "comboBox_Tsp_AuthType", ConnectionSettings.AuthTypes.CADES_AUTH_BASIC);
                        UiDriver.Find(form, "textBox_Tsp_Username").Text = "user";
                        UiDriver.Find(form, "textBox_Tsp_Password").Text = "secret";
                        UiDriver.Find(form, "textBox_Proxy_ProxyUri").Text = "http://127.0.0.1:3128/";
                        SetAuth(form, "comboBox_Proxy_AuthType", ConnectionSettings.AuthTypes.CADES_AUTH_BASIC);
                        // Read right after the proxy auth type becomes basic, to confirm that this
                        // choice enables the proxy login box before it is filled.
                        proxyLoginEnabled = UiDriver.Find(form, "textBox_Proxy_Username").Enabled;
                        UiDriver.Find(form, "textBox_Proxy_Username").Text = "proxyuser";
                        UiDriver.Find(form, "textBox_Proxy_Password").Text = "proxysecret";
                        UiDriver.Click(UiDriver.Find(form, "button_OK"));
                    }
                    else if (form is CertificateStore)
                        UiDriver.Pick((CertificateStore)form, "Test User Two");
                };
                // Show plus DoEvents lets the form finish loading before its menu is clicked.
                // Update and then Settings run the two dialogs in turn, and the main form is
                // closed before the settings are read back.
                main.Show();
                Application.DoEvents();
                UiDriver.ClickItem(main, "Section_Help", "Update");
                UiDriver.ClickItem(main, "Section_Help", "Settings");
                main.Close();
                // No message box may have been shown during either dialog.
                Assert.Empty(modals.Messages);
            }
            Assert.True(proxyLoginEnabled);

            // Every check below runs against the Settings returned by Modals.Restart, not against
            // the dialogs' own controls.
            Settings settings = Modals.Restart();
            Assert.Equal(Settings.AutoUpdateMode.EveryWeek, settings.AutoUpdate);
            // The TSA keys are sorted first, so the check does not depend on the order in which
            // the settings keep them.
            Assert.Equal(new[] { "tsa-one", "tsa-two" }, settings.TSA.Keys.OrderBy(k => k));
            ConnectionSettings one = settings.TSA["tsa-one"], two = settings.TSA["tsa-two"];
            Assert.Equal(new object[] { "http://127.0.0.1:3161/", ConnectionSettings.AuthTypes.None, "" },
                new object[] { one.Uri, one.AuthType, one.ProxyUri });
            // Every connection field of tsa-two must come back exactly as typed in
            // ConnectionSettingsUI, from the TSP credentials to the proxy address and its basic
            // credentials.
            Assert.Equal(new object[] { "http://127.0.0.1:3162/", ConnectionSettings.AuthTypes.CADES_AUTH_BASIC, "user", "secret",
                "http://127.0.0.1:3128/", ConnectionSettings.AuthTypes.CADES_AUTH_BASIC, "proxyuser", "proxysecret" },
                new object[] { two.Uri, two.AuthType, two.Username, two.Password, two.ProxyUri, two.ProxyAuthType, two.ProxyUsername, two.ProxyPassword });
            // A new SettingsForm shows what it loads from the stored settings. The two edited
            // checkboxes keep their new values, the untouched Encrypt greeting and Sign Base64
            // boxes keep their defaults, and the sign default certificates stay empty.
            using (SettingsForm again = new SettingsForm())
            {
                Assert.False(((CheckBox)UiDriver.Find(again, "checkBox_Sign_Greetings")).Checked);
                Assert.True(((CheckBox)UiDriver.Find(again, "checkBox_Encrypt_Greetings")).Checked);
                Assert.True(((CheckBox)UiDriver.Find(again, "checkBox_Encrypt_Base64")).Checked);
                Assert.False(((CheckBox)UiDriver.Find(again, "checkBox_Sign_Base64")).Checked);
                Assert.Equal(new[] { UserTwo.Thumbprint }, Thumbprints(((ChooseCertificate)UiDriver.Find(again, "chooseCertificate_Encrypt_DefaultCertificate")).Certificates));
                Assert.Equal(new[] { UserTwo.Thumbprint }, Thumbprints(((ChooseCertificate)UiDriver.Find(again, "chooseCertificate_Decrypt_DefaultCertificate")).Certificates));
                Assert.Empty(((ChooseCertificate)UiDriver.Find(again, "chooseCertificate_Sign_DefaultCertificate")).Certificates);
            }
        }

        [Fact]
        public void SettingsDialog_Cancel_LeavesTheSettingsAsTheyWere()
        {
            // Seeds the object that Settings.Load returns with one TSA and one encrypt default
            // before the dialog opens. The checks after Restart expect exactly these values back.
            Settings settings = Settings.Load();
            settings.TSA["tsa-one"] = new ConnectionSettings("http://127.0.0.1:3161/");
            settings.DefaultCertificatesEncrypt.Add(UserOne);
            using (LordeNix.MainForm.Form main = new LordeNix.MainForm.Form())
            using (Modals modals = new Modals())
            {
                modals.Answer = form =>
                {
                    if (form is SettingsForm)
                    {
                        ((CheckBox)UiDriver.Find(form, "checkBox_Sign_Greetings")).Checked = false;
                        // Selects the first row of the TSA list, so Connection edits the seeded
                        // tsa-one. It then adds tsa-two and empties the encrypt defaults, all
                        // before Cancel.
                        Control view = UiDriver.Find(form, "tsA_View_Common");
                        ((ListView)UiDriver.Find(view, "listView")).Items[0].Selected = true;
                        UiDriver.Click(UiDriver.Find(view, "button_Connection"));
                        AddTsa(view, "tsa-two", "http://127.0.0.1:3162/");
                        UiDriver.Click(UiDriver.Find(UiDriver.Find(form, "chooseCertificate_Encrypt_DefaultCertificate"), "button_RemoveAll"));
                        // Cancel must throw away every edit above, including the one already
                        // confirmed with OK in the nested ConnectionSettingsUI.
                        UiDriver.Click(UiDriver.Find(form, "button_Cancel"));
                    }
                    else if (form is ConnectionSettingsUI)
                    {
                        SetAuth(form, "comboBox_Tsp_AuthType", ConnectionSettings.AuthTypes.CADES_AUTH_BASIC);
                        UiDriver.Find(form, "textBox_Tsp_Username").Text = "user";
                        UiDriver.Find(form, "textBox_Tsp_Password").Text = "secret";
                        UiDriver.Click(UiDriver.Find(form, "button_OK"));
                    }
                };
                main.Show();
                Application.DoEvents();
                UiDriver.ClickItem(main, "Section_Help", "Settings");
                main.Close();
                Assert.Empty(modals.Messages);
            }

            settings = Modals.Restart();
            // ShowGreetingSign stays true although the dialog unticked its box.
            Assert.True(settings.ShowGreetingSign);
            // Only the seeded key remains, and its auth type is still None. The encrypt list still
            // holds UserOne alone.
            Assert.Equal(new[] { "tsa-one" }, settings.TSA.Keys);
            Assert.Equal(ConnectionSettings.AuthTypes.None, settings.TSA["tsa-one"].AuthType);
            Assert.Equal(new[] { UserOne.Thumbprint }, Thumbprints(settings.DefaultCertificatesEncrypt));
        }

        [Fact]
        public void Wizards_StartWithTheDefaults_EncryptItsRecipientsAndBase64_DecryptItsCertificate()
        {
            // These edits go into the object that Settings.Load returns. The Settings.Load() calls
            // further down in this test are expected to see them, as the Base64 check on the files
            // page shows.
            Settings settings = Settings.Load();
            settings.Base64Encrypt = true;
            settings.DefaultCertificatesEncrypt.Add(UserTwo);
            // A folder with a GUID in its name keeps each run's files apart.
            string dir = Path.Combine(Path.GetTempPath(), "lordenix-settings-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The encrypted file name is the plain name plus the DefaultEncryptExtension resource.
            string plain = Path.Combine(dir, "a.txt"), encrypted = plain + Properties.Resources.DefaultEncryptExtension;
            File.WriteAllText(plain, "for both");

            // As Program.Main does for "-e".
            WizardContext<FileData_Encrypt> encryptContext = new WizardContext<FileData_Encrypt>();
            encryptContext.Tasks.Add(new FileData_Encrypt(Guid.NewGuid(), plain, 0, ""));
            // Initialize receives the Base64 flag and the default recipients from the settings
            // before the wizard is built. The files and certificates pages then show these values.
            FileData_Encrypt.Initialize(Settings.Load().Base64Encrypt, Settings.Load().DefaultCertificatesEncrypt);
            // The start page is 0 when the encrypt greeting is enabled and 1 otherwise. After
            // ClearSettings the greeting page is expected, as the next assertion checks.
            using (Wizard<FileData_Encrypt> wizard = new Wizard<FileData_Encrypt>(Properties.Resources.WizardConfig_Encrypt, encryptContext,
                Settings.Load().ShowGreetingEncrypt ? 0 : 1, true, Properties.Resources.fj_logo))
            {
                wizard.Show();
                Application.DoEvents();
                Assert.IsType<SPS.UI.WinForms.Wizard.GreetingPage<WizardContext<FileData_Encrypt>>>(wizard.Engine.ActivePage);
                UiDriver.Click(wizard.NextButton);
                // Pages are awaited with WaitUntil rather than checked right after the click.
                UiDriver.WaitUntil(() => wizard.Engine.ActivePage is Encrypt_Files);
                Assert.True(((CheckBox)UiDriver.Find(Assert.IsType<Encrypt_Files>(wizard.Engine.ActivePage), "m_CheckBox_Base64")).Checked);
                UiDriver.Click(wizard.NextButton);
                UiDriver.WaitUntil(() => wizard.Engine.ActivePage is Encrypt_Certificates);
                Encrypt_Certificates page = Assert.IsType<Encrypt_Certificates>(wizard.Engine.ActivePage);
                // The recipients grid must hold exactly the default encrypt certificate, UserTwo.
                Assert.Equal(new[] { UserTwo.Thumbprint }, Thumbprints(UiDriver.Find<CertificatesGrid>(page, "certificatesGrid").Certificates));
            }

            // A file for both users: the default decrypt certificate wins over the first recipient found in My.
            UiDriver.OpenSsl(string.Format("cms -encrypt -aes256 -outform DER -in \"{0}\" -out \"{1}\" \"{2}/user1.pem\" \"{2}/user2.pem\"",
                plain, encrypted, UiDriver.TestDir));
            File.Delete(plain);
            // Runs the decrypt wizard twice on the same file. The first pass has no default
            // decrypt certificate, and the second has UserTwo as the only one.
            foreach (X509Certificate2 preferred in new[] { null, UserTwo })
            {
                // The list is cleared on every pass, so the first pass sees it empty and the
                // second sees only the certificate added here.
                Settings.Load().DefaultCertificatesDecrypt.Clear();
                if (preferred != null)
                    Settings.Load().DefaultCertificatesDecrypt.Add(preferred);
                WizardContext<FileData_Decrypt> context = new WizardContext<FileData_Decrypt>();
                context.Tasks.Add(new FileData_Decrypt(Guid.NewGuid(), encrypted, 0, "", null));
                using (Wizard<FileData_Decrypt> wizard = new Wizard<FileData_Decrypt>(Properties.Resources.WizardConfig_Decrypt, context,
                    Settings.Load().ShowGreetingDecrypt ? 0 : 1, true, Properties.Resources.fj_logo))
                {
                    wizard.Show();
                    Application.DoEvents();
                    UiDriver.Click(wizard.NextButton);
                    UiDriver.WaitUntil(() => wizard.Engine.ActivePage is Decrypt_Files);
                    UiDriver.Click(wizard.NextButton);
                    UiDriver.WaitUntil(() => wizard.Engine.ActivePage is Decrypt_Certificates);
                    Assert.IsType<Decrypt_Certificates>(wizard.Engine.ActivePage);
                    // With no default, the chosen certificate must be UserOne. With a default it
                    // must be that default, so the second pass expects UserTwo even though the
                    // file was also made for UserOne.
                    Assert.Equal((preferred ?? UserOne).Thumbprint, context.Tasks[0].Certificate.Thumbprint);
                }
            }
        }

        [Fact]
        public void HelpLicenses_SaysThatNoLicenceIsActive()
        {
            using (LordeNix.MainForm.Form main = new LordeNix.MainForm.Form())
            using (Modals modals = new Modals())
            {
                main.Show();
                Application.DoEvents();
                UiDriver.ClickItem(main, "Section_Help", "Licenses");
                // Exactly one message box is expected, and its text must contain the no-licence
                // wording.
                Assert.Contains("No licence is active", Assert.Single(modals.Messages));
            }
        }

        [Fact]
        public void HelpAbout_ShowsTheNameAndVersion()
        {
            // Filled inside the About callback and checked after the main form is disposed. It
            // stays null, and the final assertion fails, if About never appears.
            string[] texts = null;
            using (LordeNix.MainForm.Form main = new LordeNix.MainForm.Form())
            using (Modals modals = new Modals())
            {
                modals.Answer = form =>
                {
                    if (form is About)
                    {
                        texts = new[] { "label_ProgramName", "label_Version", "label_License" }.Select(n => UiDriver.Find(form, n).Text).ToArray();
                        UiDriver.Click(UiDriver.Find(form, "button_OK"));
                    }
                };
                main.Show();
                Application.DoEvents();
                UiDriver.ClickItem(main, "Section_Help", "About");
            }
            // The expected texts are the program name, the version label and the no-licence
            // resource text, in the order of the three label names above.
            Assert.Equal(new[] { "LordeNix", "Version 2.0.0.0", Properties.Resources.About_NoLicense }, texts);
        }
    }
}
