/*
 * Tests the update check and download flow of the program against a local StandIn process that
 * serves one version and one file over HTTP. The StandIn static constructor points
 * LORDENIX_UPDATE_URL at a free loopback port before any test runs. The dialog tests drive
 * UpdateDialog directly through Check. The start-up tests run Program.Main under a WinForms timer
 * that answers dialogs and closes the main window. Settings are cleared before and after every
 * test, so each test starts from the saved settings it writes itself.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using LordeNix.Update;
using Xunit;

namespace LordeNix.Tests
{
    public class UpdateTests : IDisposable
    {
        /// <summary>The update stand-in (StandIns.exe update PORT VERSION FILE) on one free 127.0.0.1 port, the
        /// address the program reads from LORDENIX_UPDATE_URL.</summary>
        public sealed class StandIn : IDisposable
        {
            /// <summary>
            /// Picked once per test run, so the environment variable and every StandIn process
            /// share the same port.
            /// </summary>
            static readonly int Port = FreePort();
            readonly Process m_Process;

            static StandIn()
            {
                // A static constructor makes the type run this before any of its static members is
                // first used, which is what lets the empty SetUrl set the address.
                Environment.SetEnvironmentVariable("LORDENIX_UPDATE_URL", "http://127.0.0.1:" + Port + "/");
            }

            /// <summary>Sets the address; call before anything touches SoftwareUpdateService, which reads it once.</summary>
            public static void SetUrl()
            {
            }

            /// <summary>
            /// Binding to port 0 makes the OS choose an unused port, which is read back and
            /// released for the StandIn process to bind.
            /// </summary>
            static int FreePort()
            {
                TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                return port;
            }

            public StandIn(Version version, string file)
            {
                string exe = null;
                // Walks up from the test assembly's folder, one parent at a time, until some
                // ancestor holds the StandIns build output.
                for (DirectoryInfo dir = new DirectoryInfo(Path.GetDirectoryName(typeof(StandIn).Assembly.Location)); dir != null && exe == null; dir = dir.Parent)
                {
                    string candidate = Path.Combine(dir.FullName, "stubs", "StandIns", "bin", "Debug", "net48", "StandIns.exe");
                    if (File.Exists(candidate))
                        exe = candidate;
                }
                m_Process = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" update {1} {2} \"{3}\"", exe, Port, version, file))
                    { UseShellExecute = false, RedirectStandardOutput = true });
                // Blocks until the process prints its first line, so no request is sent before it
                // is listening.
                Assert.StartsWith("Update service listening", m_Process.StandardOutput.ReadLine());
            }

            public void Dispose()
            {
                // Killing a process that already exited would throw, hence the check.
                if (!m_Process.HasExited)
                {
                    m_Process.Kill();
                    m_Process.WaitForExit();
                }
                m_Process.Dispose();
            }
        }

        /// <summary>
        /// The version under test; tests offer Current to mean no update and a higher major to mean
        /// a newer one.
        /// </summary>
        static readonly Version Current = typeof(Program).Assembly.GetName().Version;

        static UpdateTests()
        {
            StandIn.SetUrl();
        }

        public UpdateTests()
        {
            Modals.ClearSettings();
        }

        public void Dispose()
        {
            Modals.ClearSettings();
        }

        static string UpdateFile(int size)
        {
            // Each call gets its own folder and file name, so the saved copy can be matched to one
            // test.
            string path = Path.Combine(Path.GetTempPath(), "lordenix-update-" + Guid.NewGuid().ToString("N"), "LordeNix-" + Guid.NewGuid().ToString("N") + ".zip");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            byte[] data = new byte[size];
            // Seeding with the size makes the content repeatable, e.g. UpdateFile(10) always
            // yields the same 10 bytes.
            new Random(size).NextBytes(data);
            File.WriteAllBytes(path, data);
            return path;
        }

        /// <summary>Help › Update's dialog, as the main window opens it, after its Check button has been answered.</summary>
        static UpdateDialog Check(Modals modals)
        {
            // The dialog is shown without an owner and pumped once so its handles exist before the
            // click.
            UpdateDialog dialog = new UpdateDialog(null);
            dialog.Show();
            Application.DoEvents();
            UiDriver.Click(UiDriver.Find(dialog, "button_Check"));
            // Any one of three ends the wait: the progress bar hides, the update panel appears, or
            // a message is raised.
            UiDriver.WaitUntil(() => !UiDriver.Find(dialog, "progressBar_Checking").Visible || UiDriver.Find(dialog, "panel_Update").Visible || modals.Messages.Count > 0);
            return dialog;
        }

        [Fact]
        public void UpdateDialog_NewerVersion_IsShown_AndUpdateSavesTheServedFile()
        {
            // A higher major version is newer whatever the minor parts are, e.g. 1.x becomes
            // 2.2.3.4.
            Version offered = new Version(Current.Major + 1, 2, 3, 4);
            string file = UpdateFile(150 * 1024);
            // Where the test expects the served file to be written: the name it was served under,
            // in the folder FileRoutines.GetFilePath gives for the temp path.
            string saved = Path.Combine(FileRoutines.GetFilePath(Path.GetTempPath()), Path.GetFileName(file));
            using (new StandIn(offered, file))
            using (Modals modals = new Modals())
            {
                UpdateDialog dialog = Check(modals);
                Assert.Empty(modals.Messages);
                Assert.True(UiDriver.Find(dialog, "panel_Update").Visible);
                Assert.Equal(offered.ToString(), UiDriver.Find(dialog, "label_NewVersionNumber").Text);
                // A successful check must record its time, so the stored value falls within the
                // last minute.
                Assert.True(Settings.Load().LastUpdateCheck > DateTime.Now.AddMinutes(-1));

                // Update saves the file and closes the dialog with Updating set; its caller then ends the program.
                UiDriver.Click(UiDriver.Find(dialog, "button_Update"));
                UiDriver.WaitUntil(() => dialog.Updating || modals.Messages.Count > 0);
                Assert.Empty(modals.Messages);
                Assert.True(dialog.Updating);
                UiDriver.WaitUntil(() => dialog.IsDisposed || !dialog.Visible, 10);
                Assert.False(dialog.Visible);
            }
            // Compared after the StandIn process and the modals are disposed, so the download is
            // complete.
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(saved));
            File.Delete(saved);
        }

        [Fact]
        public void UpdateDialog_SameVersion_SaysThereIsNoUpdate()
        {
            using (new StandIn(Current, UpdateFile(10)))
            using (Modals modals = new Modals())
            using (UpdateDialog dialog = Check(modals))
            {
                Assert.Empty(modals.Messages);
                Assert.False(UiDriver.Find(dialog, "panel_Update").Visible);
                Assert.Equal(Properties.Resources.Text_NoUpdates, UiDriver.Find(dialog, "label_Checking").Text);
                UiDriver.Click(UiDriver.Find(dialog, "button_Close"));
            }
        }

        [Fact]
        public void UpdateDialog_ServiceStopped_ShowsTheUpdateCheckError_AndKeepsLastUpdateCheck()
        {
            // No StandIn is started here, so nothing answers on the configured port and the check
            // fails.
            DateTime last = Settings.Load().LastUpdateCheck;
            using (Modals modals = new Modals())
            using (UpdateDialog dialog = Check(modals))
            {
                UiDriver.WaitUntil(() => modals.Messages.Count > 0);
                // Removing the {0} placeholder leaves the fixed text of the error; the test
                // assumes the placeholder ends the message, so StartsWith matches whatever error
                // detail follows.
                Assert.StartsWith(Properties.Resources.Text_CheckUpdateError.Replace("{0}", ""), Assert.Single(modals.Messages));
                Assert.True(UiDriver.Find(dialog, "panel_LastCheck").Visible);
                // A failed check must leave the recorded time unchanged.
                Assert.Equal(last, Settings.Load().LastUpdateCheck);
                UiDriver.Click(UiDriver.Find(dialog, "button_Close"));
            }
        }

        /// <summary>Runs Program.Main without arguments (the main window) with the given schedule and last check. An
        /// update dialog is answered with the named button, after its Check when opened from Help › Update (fromHelp);
        /// the program is ended once a dialog answered with Close has gone, or after Wait seconds. Returns whether an
        /// update was offered and the LastUpdateCheck read back after the program ended.</summary>
        static Tuple<bool, DateTime> Start(Settings.AutoUpdateMode mode, DateTime lastCheck, int wait, string button = "button_Close", bool fromHelp = false)
        {
            // Settings are saved before the program starts, because Main reads them on its own.
            Settings settings = Settings.Load();
            settings.AutoUpdate = mode;
            settings.LastUpdateCheck = lastCheck;
            Settings.Save();
            Modals.Restart();

            bool offered = false, asked = false;
            DateTime started = DateTime.Now;
            using (new StandIn(new Version(Current.Major + 1, 0, 0, 0), UpdateFile(10)))
            using (Modals modals = new Modals())
            using (System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                modals.Answer = form =>
                {
                    if (form is UpdateDialog)
                    {
                        if (fromHelp)
                        {
                            UiDriver.Click(UiDriver.Find(form, "button_Check"));
                            UiDriver.WaitUntil(() => UiDriver.Find(form, "panel_Update").Visible, 10);
                        }
                        offered = UiDriver.Find(form, "panel_Update").Visible;
                        UiDriver.Click(UiDriver.Find(form, button));
                    }
                };
                // Runs on the UI thread every 100 ms once Main's message loop is pumping.
                closer.Tick += delegate
                {
                    Form main = Application.OpenForms.OfType<LordeNix.MainForm.Form>().FirstOrDefault();
                    // asked makes Help › Update run only once, on the first tick after the main
                    // window exists.
                    if (fromHelp && main != null && !asked)
                    {
                        asked = true;
                        // Help › Update's handler, as a click dispatched by the main loop runs it (UiDriver.Click's DoEvents
                        // would take the loop's quit message).
                        main.BeginInvoke((Action)(() => typeof(LordeNix.MainForm.Form).GetMethod("Update_Click", BindingFlags.Instance | BindingFlags.NonPublic)
                            .Invoke(main, new object[] { main, EventArgs.Empty })));
                    }
                    else if (main != null && !Application.OpenForms.OfType<UpdateDialog>().Any() && ((offered && button == "button_Close") || DateTime.Now > started.AddSeconds(wait)))
                        main.Close();
                };
                closer.Start();
                // Main is non-public, so it is invoked by reflection; the call returns only when
                // the program's loop ends.
                typeof(Program).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new string[0] });
            }
            // LastUpdateCheck is read back after the program ended, so it shows what the program
            // saved.
            return Tuple.Create(offered, Modals.Restart().LastUpdateCheck);
        }

        [Theory]
        [InlineData(Settings.AutoUpdateMode.EveryDay, false)]
        [InlineData(Settings.AutoUpdateMode.Off, true)]
        public void Update_FromTheDialogAtStartOrFromHelp_EndsTheProgramByItself(Settings.AutoUpdateMode mode, bool fromHelp)
        {
            DateTime before = DateTime.Now;
            // The timer would close the program itself at 30 seconds, so finishing sooner shows
            // that the update ended it.
            Assert.True(Start(mode, before.AddDays(-2), 30, "button_Update", fromHelp).Item1);
            // Measured from before the start, so it covers the check, the download and the
            // shutdown.
            Assert.True(DateTime.Now < before.AddSeconds(30), "the program did not end after the update");
        }

        [Fact]
        public void ProgramStart_DailyCheckDue_OffersTheUpdateByItself_AndRecordsTheCheck()
        {
            DateTime before = DateTime.Now;
            // A daily schedule with the last check two days back makes a check due at start-up.
            Tuple<bool, DateTime> result = Start(Settings.AutoUpdateMode.EveryDay, before.AddDays(-2), 60);
            Assert.True(result.Item1);
            Assert.True(result.Item2 >= before);
        }

        [Theory]
        [InlineData(Settings.AutoUpdateMode.EveryWeek, -6, false)]
        [InlineData(Settings.AutoUpdateMode.EveryWeek, -8, true)]
        [InlineData(Settings.AutoUpdateMode.EveryMonth, -29, false)]
        [InlineData(Settings.AutoUpdateMode.Off, -400, false)]
        public void ProgramStart_ChecksOnlyWhenTheScheduleIsDue(Settings.AutoUpdateMode mode, int days, bool due)
        {
            // days is negative, e.g. EveryWeek with -8 puts the last check eight days back, past a
            // week, so it is due, while -6 is not.
            DateTime last = new DateTime(DateTime.Now.AddDays(days).Ticks);
            // Due cases get 60 seconds for the check; the others need only 3 seconds to show that
            // nothing was offered.
            Tuple<bool, DateTime> result = Start(mode, last, due ? 60 : 3);
            Assert.Equal(due, result.Item1);
            // A changed LastUpdateCheck shows a check ran; it must stay equal whenever none was
            // due.
            Assert.Equal(due, result.Item2 != last);
        }
    }
}
