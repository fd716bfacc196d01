using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using SPS.UI.WinForms.CertificateStore;
using Xunit;

namespace LordeNix.Tests
{
    /// <summary>Drives WinForms controls from a test as a user's click would.</summary>
    static class UiDriver
    {
        /// <summary>The test certificates and keys stubs/make-certs.sh made.</summary>
        public static readonly string TestDir = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "lordenix-test");

        public static void Click(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
            Application.DoEvents();
        }

        public static Control Find(Control parent, string name)
        {
            return parent.Controls.Find(name, true).Single();
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)Find(parent, name);
        }

        /// <summary>Clicks a command of the main window's section, as the user does.</summary>
        public static void ClickItem(LordeNix.MainForm.Form main, string section, string item)
        {
            Click(Find(((LordeNix.MainForm.Section)Find(main, section)).Items.Single(i => i.Name == item), "Label_Command"));
        }

        /// <summary>In the certificate store dialog, selects the certificates whose subject names one of the CNs and clicks OK.</summary>
        public static void Pick(CertificateStore store, params string[] cns)
        {
            CertificatesGrid grid = store.Controls.OfType<CertificatesGrid>().Single();
            grid.SelectedRows = grid.dataGridView.Rows.Cast<DataGridViewRow>().Where(r => cns.Any(cn => grid.GetCertificate(r).Subject.Contains("CN=" + cn))).ToList();
            Click(store.Controls.OfType<Button>().Single(b => b.Text == "OK"));
        }

        /// <summary>Pumps messages until done holds or the seconds have passed; returns whether it holds.</summary>
        public static bool WaitUntil(Func<bool> done, int seconds = 60)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return done();
        }

        /// <summary>As WaitUntil, failing the test when the time has passed.</summary>
        public static void WaitFor(Func<bool> done)
        {
            Assert.True(WaitUntil(done), "timed out");
        }

        /// <summary>Answers every visible form of type T, once each, that opens while the returned timer runs.</summary>
        public static IDisposable AnswerEach<T>(Action<T> answer) where T : Form
        {
            HashSet<Form> answered = new HashSet<Form>();
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += delegate
            {
                foreach (T form in Application.OpenForms.OfType<T>().ToList())
                    if (form.Visible && answered.Add(form))
                        answer(form);
            };
            timer.Start();
            return timer;
        }

        /// <summary>The text of Mono's message box; null for any other form.</summary>
        public static string MessageBoxText(Form form)
        {
            FieldInfo text = form.GetType().Name == "MessageBoxForm" ? form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic) : null;
            return text == null ? null : (string)text.GetValue(form);
        }

        /// <summary>The test user's certificate (with its key) from the My store, by CN.</summary>
        public static X509Certificate2 Certificate(string cn)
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

        public static X509Certificate2Collection Certificates(params string[] cns)
        {
            return new X509Certificate2Collection(cns.Select(Certificate).ToArray());
        }

        /// <summary>Runs openssl; returns its exit code and what it wrote.</summary>
        public static int OpenSsl(string arguments, out string output)
        {
            using (Process process = Process.Start(new ProcessStartInfo("openssl", arguments) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true }))
            {
                output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>Runs openssl, failing the test unless it exits with 0; returns what it wrote.</summary>
        public static string OpenSsl(string arguments)
        {
            string output;
            Assert.True(OpenSsl(arguments, out output) == 0, "openssl " + arguments + ": " + output);
            return output;
        }
    }

    /// <summary>Answers, from a timer, the windows a step opens: message boxes are recorded and closed; any other
    /// new window is handed to Answer, run outside the timer tick so that it may open further modal windows.</summary>
    class Modals : IDisposable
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
                    string text = UiDriver.MessageBoxText(form);
                    if (text != null)
                    {
                        Messages.Add(text);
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
}
