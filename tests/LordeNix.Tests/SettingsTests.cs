using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using LordeNix.Update;
using LordeNix.Wizard;
using Microsoft.Win32;
using SPS.UI.WinForms.BaseRoutines;
using SPS.UI.WinForms.CertificateStore;
using Xunit;

namespace LordeNix.Tests
{
    /// <summary>Answers, from a timer, the windows a step opens: message boxes are recorded and closed; any other
    /// new window is handed to Answer, run outside the timer tick so that it may open further modal windows.</summary>
    sealed class Modals : IDisposable
    {
        public readonly List<string> Messages = new List<string>();
        public Action<Form> Answer = delegate { };
        readonly List<Form> m_Seen = Application.OpenForms.Cast<Form>().ToList();
        readonly System.Windows.Forms.Timer m_Timer = new System.Windows.Forms.Timer { Interval = 50 };

        public Modals()
        {
            m_Timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !m_Seen.Contains(f)).ToList())
                {
                    m_Seen.Add(form);
                    if (form.GetType().Name == "MessageBoxForm")
                    {
                        Messages.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form));
                        form.Close();
                    }
                    else
                        form.BeginInvoke(Answer, form);
                }
            };
            m_Timer.Start();
        }

        public void Dispose()
        {
            m_Timer.Dispose();
        }

        public static Control Find(Control parent, string name)
        {
            return parent.Controls.Find(name, true).Single();
        }

        /// <summary>Clicks a command of the main window's section, as the user does.</summary>
        public static void ClickItem(LordeNix.MainForm.Form main, string section, string item)
        {
            UiDriver.Click(Find(((LordeNix.MainForm.Section)Find(main, section)).Items.Single(i => i.Name == item), "Label_Command"));
        }

        /// <summary>In the certificate store dialog, selects the certificates whose subject names CN and clicks OK.</summary>
        public static void Pick(CertificateStore store, string cn)
        {
            CertificatesGrid grid = store.Controls.OfType<CertificatesGrid>().Single();
            grid.SelectedRows = grid.dataGridView.Rows.Cast<DataGridViewRow>().Where(r => grid.GetCertificate(r).Subject.Contains("CN=" + cn)).ToList();
            UiDriver.Click(store.Controls.OfType<Button>().Single(b => b.Text == "OK"));
        }

        public static void WaitUntil(Func<bool> done, int seconds = 60)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>Forgets the settings object, so the next Settings.Load reads the registry as a new start does.</summary>
        public static Settings Restart()
        {
            typeof(Settings).GetField("m_Settings", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            return Settings.Load();
        }

        /// <summary>Removes the program's registry key and forgets the settings object: the next start is a first start.</summary>
        public static void ClearSettings()
        {
            Registry.CurrentUser.DeleteSubKeyTree(Properties.Resources.RegistryPath + "LordeNix", false);
            typeof(Settings).GetField("m_Settings", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }
    }

    public class SettingsTests : IDisposable
    {
        static readonly X509Certificate2 UserOne = FromMy("Test User One"), UserTwo = FromMy("Test User Two");

        static SettingsTests()
        {
            // The update dialog below touches SoftwareUpdateService, which reads its address once.
            UpdateTests.StandIn.SetUrl();
        }

        public SettingsTests()
        {
            Modals.ClearSettings();
        }

        public void Dispose()
        {
            Modals.ClearSettings();
        }

        static X509Certificate2 FromMy(string cn)
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                return store.Certificates.Cast<X509Certificate2>().Single(c => c.Subject.Contains("CN=" + cn));
            }
            finally
            {
                store.Close();
            }
        }

        static void AddTsa(Control view, string name, string uri)
        {
            Modals.Find(view, "textBox_Name").Text = name;
            Modals.Find(view, "textBox_Uri").Text = uri;
            UiDriver.Click(Modals.Find(view, "button_Add"));
        }

        static void SetAuth(Control form, string combo, ConnectionSettings.AuthTypes type)
        {
            ((ComboBox)Modals.Find(form, combo)).SelectedItem = EnumRoutines.GetVariantDescription(type);
        }

        static string[] Thumbprints(X509Certificate2Collection certificates)
        {
            return certificates.Cast<X509Certificate2>().Select(c => c.Thumbprint).ToArray();
        }

        [Fact]
        public void SettingsDialog_OK_KeepsTheEditsAfterARestart()
        {
            bool proxyLoginEnabled = false;
            using (LordeNix.MainForm.Form main = new LordeNix.MainForm.Form())
            using (Modals modals = new Modals())
            {
                modals.Answer = form =>
                {
                    if (form is UpdateDialog)
                    {
                        UiDriver.Click(Modals.Find(form, "checkBox"));
                        UiDriver.Click(Modals.Find(form, "radioButton_Week"));
                        UiDriver.Click(Modals.Find(form, "button_Close"));
                    }
                    else if (form is SettingsForm)
                    {
                        ((CheckBox)Modals.Find(form, "checkBox_Sign_Greetings")).Checked = false;
                        ((CheckBox)Modals.Find(form, "checkBox_Encrypt_Base64")).Checked = true;
                        Control view = Modals.Find(form, "tsA_View_Common");
                        AddTsa(view, "tsa-one", "http://127.0.0.1:3161/");
                        AddTsa(view, "tsa-two", "http://127.0.0.1:3162/");
                        UiDriver.Click(Modals.Find(view, "button_Connection"));
                        UiDriver.Click(Modals.Find(Modals.Find(form, "chooseCertificate_Encrypt_DefaultCertificate"), "button_AddFromStore"));
                        UiDriver.Click(Modals.Find(Modals.Find(form, "chooseCertificate_Decrypt_DefaultCertificate"), "button_AddFromStore"));
                        UiDriver.Click(Modals.Find(form, "button_OK"));
                    }
                    else if (form is ConnectionSettingsUI)
                    {
                        SetAuth(form, "comboBox_Tsp_AuthType", ConnectionSettings.AuthTypes.CADES_AUTH_BASIC);
                        Modals.Find(form, "textBox_Tsp_Username").Text = "user";
                        Modals.Find(form, "textBox_Tsp_Password").Text = "secret";
                        Modals.Find(form, "textBox_Proxy_ProxyUri").Text = "http://127.0.0.1:3128/";
                        SetAuth(form, "comboBox_Proxy_AuthType", ConnectionSettings.AuthTypes.CADES_AUTH_BASIC);
                        proxyLoginEnabled = Modals.Find(form, "textBox_Proxy_Username").Enabled;
                        Modals.Find(form, "textBox_Proxy_Username").Text = "proxyuser";
                        Modals.Find(form, "textBox_Proxy_Password").Text = "proxysecret";
                        UiDriver.Click(Modals.Find(form, "button_OK"));
                    }
                    else if (form is CertificateStore)
                        Modals.Pick((CertificateStore)form, "Test User Two");
                };
                main.Show();
                Application.DoEvents();
                Modals.ClickItem(main, "Section_Help", "Update");
                Modals.ClickItem(main, "Section_Help", "Settings");
                main.Close();
                Assert.Empty(modals.Messages);
            }
            Assert.True(proxyLoginEnabled);

            Settings settings = Modals.Restart();
            Assert.Equal(Settings.AutoUpdateMode.EveryWeek, settings.AutoUpdate);
            Assert.Equal(new[] { "tsa-one", "tsa-two" }, settings.TSA.Keys.OrderBy(k => k));
            ConnectionSettings one = settings.TSA["tsa-one"], two = settings.TSA["tsa-two"];
            Assert.Equal(new object[] { "http://127.0.0.1:3161/", ConnectionSettings.AuthTypes.None, "" },
                new object[] { one.Uri, one.AuthType, one.ProxyUri });
            Assert.Equal(new object[] { "http://127.0.0.1:3162/", ConnectionSettings.AuthTypes.CADES_AUTH_BASIC, "user", "secret",
                "http://127.0.0.1:3128/", ConnectionSettings.AuthTypes.CADES_AUTH_BASIC, "proxyuser", "proxysecret" },
                new object[] { two.Uri, two.AuthType, two.Username, two.Password, two.ProxyUri, two.ProxyAuthType, two.ProxyUsername, two.ProxyPassword });
            using (SettingsForm again = new SettingsForm())
            {
                Assert.False(((CheckBox)Modals.Find(again, "checkBox_Sign_Greetings")).Checked);
                Assert.True(((CheckBox)Modals.Find(again, "checkBox_Encrypt_Greetings")).Checked);
                Assert.True(((CheckBox)Modals.Find(again, "checkBox_Encrypt_Base64")).Checked);
                Assert.False(((CheckBox)Modals.Find(again, "checkBox_Sign_Base64")).Checked);
                Assert.Equal(new[] { UserTwo.Thumbprint }, Thumbprints(((ChooseCertificate)Modals.Find(again, "chooseCertificate_Encrypt_DefaultCertificate")).Certificates));
                Assert.Equal(new[] { UserTwo.Thumbprint }, Thumbprints(((ChooseCertificate)Modals.Find(again, "chooseCertificate_Decrypt_DefaultCertificate")).Certificates));
                Assert.Empty(((ChooseCertificate)Modals.Find(again, "chooseCertificate_Sign_DefaultCertificate")).Certificates);
            }
        }

        [Fact]
        public void SettingsDialog_Cancel_LeavesTheSettingsAsTheyWere()
        {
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
                        ((CheckBox)Modals.Find(form, "checkBox_Sign_Greetings")).Checked = false;
                        Control view = Modals.Find(form, "tsA_View_Common");
                        ((ListView)Modals.Find(view, "listView")).Items[0].Selected = true;
                        UiDriver.Click(Modals.Find(view, "button_Connection"));
                        AddTsa(view, "tsa-two", "http://127.0.0.1:3162/");
                        UiDriver.Click(Modals.Find(Modals.Find(form, "chooseCertificate_Encrypt_DefaultCertificate"), "button_RemoveAll"));
                        UiDriver.Click(Modals.Find(form, "button_Cancel"));
                    }
                    else if (form is ConnectionSettingsUI)
                    {
                        SetAuth(form, "comboBox_Tsp_AuthType", ConnectionSettings.AuthTypes.CADES_AUTH_BASIC);
                        Modals.Find(form, "textBox_Tsp_Username").Text = "user";
                        Modals.Find(form, "textBox_Tsp_Password").Text = "secret";
                        UiDriver.Click(Modals.Find(form, "button_OK"));
                    }
                };
                main.Show();
                Application.DoEvents();
                Modals.ClickItem(main, "Section_Help", "Settings");
                main.Close();
                Assert.Empty(modals.Messages);
            }

            settings = Modals.Restart();
            Assert.True(settings.ShowGreetingSign);
            Assert.Equal(new[] { "tsa-one" }, settings.TSA.Keys);
            Assert.Equal(ConnectionSettings.AuthTypes.None, settings.TSA["tsa-one"].AuthType);
            Assert.Equal(new[] { UserOne.Thumbprint }, Thumbprints(settings.DefaultCertificatesEncrypt));
        }

        [Fact]
        public void Wizards_StartWithTheDefaults_EncryptItsRecipientsAndBase64_DecryptItsCertificate()
        {
            Settings settings = Settings.Load();
            settings.Base64Encrypt = true;
            settings.DefaultCertificatesEncrypt.Add(UserTwo);
            string dir = Path.Combine(Path.GetTempPath(), "lordenix-settings-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string plain = Path.Combine(dir, "a.txt"), encrypted = plain + Properties.Resources.DefaultEncryptExtension;
            File.WriteAllText(plain, "for both");

            // As Program.Main does for "-e".
            WizardContext<FileData_Encrypt> encryptContext = new WizardContext<FileData_Encrypt>();
            encryptContext.Tasks.Add(new FileData_Encrypt(Guid.NewGuid(), plain, 0, ""));
            FileData_Encrypt.Initialize(Settings.Load().Base64Encrypt, Settings.Load().DefaultCertificatesEncrypt);
            using (Wizard<FileData_Encrypt> wizard = new Wizard<FileData_Encrypt>(Properties.Resources.WizardConfig_Encrypt, encryptContext,
                Settings.Load().ShowGreetingEncrypt ? 0 : 1, true, Properties.Resources.fj_logo))
            {
                wizard.Show();
                Application.DoEvents();
                Assert.IsType<SPS.UI.WinForms.Wizard.GreetingPage<WizardContext<FileData_Encrypt>>>(wizard.Engine.ActivePage);
                UiDriver.Click(wizard.NextButton);
                Modals.WaitUntil(() => wizard.Engine.ActivePage is Encrypt_Files);
                Assert.True(((CheckBox)Modals.Find(Assert.IsType<Encrypt_Files>(wizard.Engine.ActivePage), "m_CheckBox_Base64")).Checked);
                UiDriver.Click(wizard.NextButton);
                Modals.WaitUntil(() => wizard.Engine.ActivePage is Encrypt_Certificates);
                Encrypt_Certificates page = Assert.IsType<Encrypt_Certificates>(wizard.Engine.ActivePage);
                Assert.Equal(new[] { UserTwo.Thumbprint }, Thumbprints(page.Controls.Find("certificatesGrid", true).Cast<CertificatesGrid>().Single().Certificates));
            }

            // A file for both users: the default decrypt certificate wins over the first recipient found in My.
            string certs = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "lordenix-test");
            using (Process openssl = Process.Start(new ProcessStartInfo("openssl", string.Format("cms -encrypt -aes256 -outform DER -in \"{0}\" -out \"{1}\" \"{2}/user1.pem\" \"{2}/user2.pem\"",
                plain, encrypted, certs)) { UseShellExecute = false }))
            {
                openssl.WaitForExit();
                Assert.Equal(0, openssl.ExitCode);
            }
            File.Delete(plain);
            foreach (X509Certificate2 preferred in new[] { null, UserTwo })
            {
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
                    Modals.WaitUntil(() => wizard.Engine.ActivePage is Decrypt_Files);
                    UiDriver.Click(wizard.NextButton);
                    Modals.WaitUntil(() => wizard.Engine.ActivePage is Decrypt_Certificates);
                    Assert.IsType<Decrypt_Certificates>(wizard.Engine.ActivePage);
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
                Modals.ClickItem(main, "Section_Help", "Licenses");
                Assert.Contains("No licence is active", Assert.Single(modals.Messages));
            }
        }

        [Fact]
        public void HelpAbout_ShowsTheNameAndVersion()
        {
            string[] texts = null;
            using (LordeNix.MainForm.Form main = new LordeNix.MainForm.Form())
            using (Modals modals = new Modals())
            {
                modals.Answer = form =>
                {
                    if (form is About)
                    {
                        texts = new[] { "label_ProgramName", "label_Version", "label_License" }.Select(n => Modals.Find(form, n).Text).ToArray();
                        UiDriver.Click(Modals.Find(form, "button_OK"));
                    }
                };
                main.Show();
                Application.DoEvents();
                Modals.ClickItem(main, "Section_Help", "About");
            }
            Assert.Equal(new[] { "LordeNix", "Version 2.0.0.0", Properties.Resources.About_NoLicense }, texts);
        }
    }
}
