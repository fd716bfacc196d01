/*
 * Tests for the file wizards, driven through their real WinForms pages. Each wizard is built
 * either the way a command-line switch builds it (OpenFromSwitch) or by clicking the main window's
 * item (RunFromMainWindow), and the test then walks its pages with Next and Prev. The page and
 * button helpers read the wizard's Engine, buttons and page fields by reflection, because
 * Wizard<T> is generic over many file-data types. Settings live in one loaded instance: tests
 * switch greetings on and off in memory, and NextRun saves the settings and drops the cached
 * instance to act like a restart. Every test instance gets its own temporary directory for input
 * files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LordeNix.Properties;
using SPS.UI.WinForms.CertificateStore;
using Xunit;

namespace LordeNix.Tests
{
    public class WizardTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test gets a fresh, uniquely named
        /// directory; Dispose deletes it with everything in it.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "wizards-" + Guid.NewGuid().ToString("N"))).FullName;
        /// <summary>
        /// Collects the text of every message box shown during the test, so tests can assert the
        /// exact messages or that none appeared.
        /// </summary>
        readonly Modals boxes = new Modals();

        public WizardTests()
        {
            // Runs before every test, because of the per-test instance, so no test starts with
            // settings changed by an earlier one.
            Modals.ClearSettings();
        }

        public void Dispose()
        {
            boxes.Dispose();
            // ToArray copies the list first, because disposing a form removes it from
            // Application.OpenForms and would change the collection while it is being enumerated.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                form.Dispose();
            Directory.Delete(dir, true);
        }

        // ---- the jobs ----

        [Theory]
        [InlineData("-e", "Encrypt", "Greeting Encrypt_Files Encrypt_Certificates Encrypt_Proceed", "Encrypt_Certificates Encrypt_Files Greeting")]
        [InlineData("-d", "Decrypt", "Greeting Decrypt_Files Decrypt_Certificates Decrypt_Proceed", "Decrypt_Certificates Decrypt_Files Greeting")]
        [InlineData("-s", "Sign", "Greeting Sign_Files Sign_Certificates Sign_CAdES Sign_Proceed", "Sign_CAdES Sign_Certificates Sign_Files Greeting")]
        [InlineData("-v", "Verify", "Greeting Verify_Files Verify_Proceed Verify_Certificates Verify_Results", "Verify_Certificates")]
        [InlineData("-a", "AddSign", "Greeting AddSign_Files AddSign_Certificates AddSign_Proceed", "AddSign_Certificates AddSign_Files Greeting")]
        [InlineData("-c", "CoSign", "Greeting CoSign_Files CoSign_Analysis CoSign_Signs CoSign_Certificates CoSign_Proceed", "CoSign_Certificates CoSign_Signs")]
        [InlineData("-l", "DeleteSign", "Greeting DeleteSign_Files DeleteSign_Analysis DeleteSign_Signs DeleteSign_Proceed", "DeleteSign_Signs")]
        public void Wizard_FromItsSwitch_ShowsTheFiles_StepsNextAndBackInOrder_AndCancelCloses(string key, string name, string forward, string back)
        {
            // forward is every page met going Next from the first page; back is every page met
            // going Prev from the last one. For Verify, back holds only Verify_Certificates,
            // because Prev stops there (see the check after the loop).
            SetGreeting(name, true);
            // Two inputs in the same directory with names a and b. Their paths therefore sort as a
            // before b, which matches ShownFiles, since it always sorts.
            string[] files = { InputFile(key, "a"), InputFile(key, "b") };
            string list = Path.Combine(dir, "list.txt");
            File.WriteAllLines(list, files);

            // With the greeting on, the -fl wizard opens on the Greeting, and one Next reaches the
            // files page that lists what the list file named.
            using (Form fromList = OpenFromSwitch(key, "-fl", list))
            {
                fromList.Show();
                UiDriver.Click(Next(fromList));
                Assert.Equal(files, ShownFiles(fromList));
                // FinishButton here is the cancel the test name refers to: pressed on a page
                // before the end, it must hide the wizard.
                UiDriver.Click(Button(fromList, "FinishButton"));
                Assert.False(fromList.Visible);
            }

            using (Form wizard = OpenFromSwitch(new[] { key }.Concat(files).ToArray()))
            {
                wizard.Show();
                // Lets the newly shown form handle its pending messages before its first page is
                // read.
                Application.DoEvents();
                string[] pages = forward.Split(' ');
                Assert.Equal(pages[0], PageName(wizard));
                for (int i = 1; i < pages.Length; i++)
                {
                    // Supplies the certificate or signature choice a page needs before Next will
                    // leave it; on pages without such controls it does nothing.
                    ChooseOnPage(wizard);
                    UiDriver.Click(Next(wizard));
                    // Some steps, such as analysis and proceed, may change the page only after a
                    // while, so the test waits for the page to change before comparing.
                    UiDriver.WaitUntil(() => PageName(wizard) != pages[i - 1], 30);
                    // The failure text includes any messages shown, so a page that refused to move
                    // says why.
                    Assert.True(pages[i] == PageName(wizard), PageName(wizard) + " instead of " + pages[i] + ": " + string.Join(" | ", boxes.Messages));
                    // Index 1 is always the files page, the page right after the Greeting.
                    if (i == 1)
                        Assert.Equal(files, ShownFiles(wizard));
                }
                foreach (string page in back.Split(' '))
                {
                    UiDriver.Click(Button(wizard, "PrevButton"));
                    Assert.Equal(page, PageName(wizard));
                }
                // When back ends before the Greeting, Prev must already be disabled on the page
                // where it ends. On the Greeting itself the condition is false either way.
                Assert.False(Button(wizard, "PrevButton").Enabled && PageName(wizard) != "Greeting");
                // The whole walk, forward and back, must not have shown any message box.
                Assert.Empty(boxes.Messages);
                UiDriver.Click(Button(wizard, "FinishButton"));
                Assert.False(wizard.Visible);
            }
        }

        /// <summary>
        /// Each wizard is opened from its main-window section twice, first with the greeting on and
        /// then with it off. With no files given, the grid is empty. For example, Sign with the
        /// greeting off must open on Sign_Files.
        /// </summary>
        [Theory]
        [InlineData("Crypt", "Encrypt")]
        [InlineData("Crypt", "Decrypt")]
        [InlineData("Sign", "Sign")]
        [InlineData("Sign", "Verify")]
        [InlineData("Sign", "AddSign")]
        [InlineData("Sign", "CoSign")]
        [InlineData("Sign", "DeleteSign")]
        public void Wizard_FromItsMainWindowItem_StartsPastTheGreetingWhenItIsOff_AndCancelCloses(string section, string name)
        {
            foreach (bool greeting in new[] { true, false })
            {
                SetGreeting(name, greeting);
                string first = null;
                RunFromMainWindow(section, name, wizard =>
                {
                    first = PageName(wizard);
                    Assert.Empty(ShownFiles(wizard));
                });
                Assert.Equal(greeting ? "Greeting" : name + "_Files", first);
            }
            // Turns the greeting back on so that later tests in the same settings see the default.
            SetGreeting(name, true);
        }

        [Fact]
        public void WizardOptions_SavedByOneRun_AreThereOnTheNextRun()
        {
            // With these greetings off, the main-window wizards open on the files page, where the
            // options live, and Prev then leads to the Greeting.
            SetGreeting("Encrypt", false);
            SetGreeting("Sign", false);
            SetGreeting("DeleteSign", false);
            try
            {
                // Both values are tried, so at least one run saves a value different from whatever
                // was stored before.
                foreach (bool value in new[] { true, false })
                {
                    // Encrypt: "save as Base64" on the files page, kept when going Back.
                    RunFromMainWindow("Crypt", "Encrypt", wizard =>
                    {
                        SetCheckBox(wizard, "m_CheckBox_Base64", value);
                        BackToGreeting(wizard);
                    });
                    // Sign: Base64 and attached signature on the files page.
                    RunFromMainWindow("Sign", "Sign", wizard =>
                    {
                        SetCheckBox(wizard, "m_CheckBox_Base64", value);
                        SetCheckBox(wizard, "checkBox_Attached", value);
                        BackToGreeting(wizard);
                    });
                    // DeleteSign: "check certificates" on the signatures page, saved as Program.Main does after the run.
                    using (Form wizard = OpenToSigns("-l", InputFile("-l", "a" + value)))
                    {
                        SetCheckBox(wizard, "checkBox_Check", value);
                        ChooseOnPage(wizard);
                        UiDriver.Click(Next(wizard));
                        Assert.Equal("DeleteSign_Proceed", PageName(wizard));
                        UiDriver.Click(Button(wizard, "FinishButton"));
                    }
                    // The DeleteSign options live in FileData_DeleteSign's static state, so they
                    // are copied into the settings before saving.
                    FileData_DeleteSign.Save(out Settings.Load().Base64DeleteSign, out Settings.Load().CheckCertificatesDeleteSign);
                    // From here on, every value is read from the reloaded settings, not from the
                    // instance the runs changed.
                    NextRun();
                    Assert.Equal(value, Settings.Load().Base64Encrypt);
                    Assert.Equal(value, Settings.Load().AttachedSign);
                    Assert.Equal(value, Settings.Load().CheckCertificatesDeleteSign);
                    // A fresh DeleteSign wizard shows whether Initialize passed the reloaded value
                    // on to the signatures page.
                    using (Form wizard = OpenToSigns("-l", InputFile("-l", "b" + value)))
                        Assert.Equal(value, CheckBox(wizard, "checkBox_Check").Checked);
                    RunFromMainWindow("Crypt", "Encrypt", wizard => Assert.Equal(value, CheckBox(wizard, "m_CheckBox_Base64").Checked));
                    RunFromMainWindow("Sign", "Sign", wizard =>
                    {
                        Assert.Equal(value, CheckBox(wizard, "m_CheckBox_Base64").Checked);
                        Assert.Equal(value, CheckBox(wizard, "checkBox_Attached").Checked);
                    });
                }
            }
            finally
            {
                SetGreeting("Encrypt", true);
                SetGreeting("Sign", true);
                SetGreeting("DeleteSign", true);
            }
        }

        // ---- the rules the jobs rest on ----

        [Fact]
        public void WithoutALicence_AFileOf200KBIsRefusedWithTheMessage_AndASmallerOneIsTaken()
        {
            // With the greeting off, the switch wizard below opens directly on its files page.
            SetGreeting("Encrypt", false);
            // The sizes are the boundary: 200 * 1024 - 1 = 204799 bytes is accepted and 200 * 1024
            // = 204800 bytes is refused.
            string small = MakeFile("small.bin", 200 * 1024 - 1), big = MakeFile("big.bin", 200 * 1024);

            Assert.True(Program.AllowAddFile(small));
            Assert.Empty(boxes.Messages);
            Assert.False(Program.AllowAddFile(big));
            Assert.Equal(new[] { string.Format(Resources.Text_FileAddNotAllowed, big) }, boxes.Messages);
            // A missing file is refused without a message, so the count stays at the single
            // message from the big file.
            Assert.False(Program.AllowAddFile(Path.Combine(dir, "missing.bin")));
            Assert.Single(boxes.Messages);

            // The files page of a wizard opened with both shows only the small one.
            using (Form wizard = OpenFromSwitch("-e", small, big))
            {
                wizard.Show();
                Application.DoEvents();
                Assert.Equal(new[] { small }, ShownFiles(wizard));
                // The wizard's own refusal of the big file adds a second message.
                Assert.Equal(2, boxes.Messages.Count);
            }
            SetGreeting("Encrypt", true);
        }

        [Fact]
        public void CommandLine_DropsNamesThatAreNotValidFileNames_AndMissingListFiles()
        {
            string a = MakeFile("a.txt", 10), list = Path.Combine(dir, "list.txt");
            // The list holds a valid file, a directory path ending in a separator, an empty line
            // and the same file again.
            File.WriteAllLines(list, new[] { a, dir + "/", "", a });

            // Invalid names (the trailing separator, the NUL character, the empty string) are
            // dropped; the duplicate is kept, so the result is a, a.
            Assert.Equal(new[] { a, a }, GetFiles("-e", a, dir + "/", "x\0y", "", a));
            // The list gives a, a, and the missing path that follows it adds nothing.
            Assert.Equal(new[] { a, a }, GetFiles("-e", "-fl", list, Path.Combine(dir, "nolist.txt")));
            Assert.Empty(GetFiles("-e"));
        }

        [Fact]
        public void FilesGrid_KeepsTheOutputNameTypedInItsCell_AndTheDesignerKeepsOutputFileNotExistsErrorOn()
        {
            string input = MakeFile("a.txt", 10), typed = Path.Combine(dir, "typed.out");
            using (Form form = new Form())
            {
                // The Encrypt files page's naming rule fills in the default output name when a
                // file is added.
                FilesGrid grid = new FilesGrid { GetOutputFile = LordeNix.Wizard.Encrypt_Files.GetOutputFile };
                form.Controls.Add(grid);
                form.Show();
                grid.AddFile(Guid.NewGuid(), input, grid.GetOutputFile(input, false, null));
                // Starting the edit on the output cell and then moving the current cell away ends
                // the edit, which is how a user commits typed text.
                grid.CurrentCell = grid.Rows[0].Cells["Column_OutputFile"];
                grid.BeginEdit(true);
                grid.EditingControl.Text = typed;
                grid.CurrentCell = grid.Rows[0].Cells["Column_InputFile"];
                Assert.Equal(typed, grid.FileEntries.Single().OutputFile.Text);

                grid.OutputFileNotExistsError = true;
                // ShouldSerializeValue returning true means the designer writes the property into
                // generated code instead of treating it as a default.
                Assert.True(System.ComponentModel.TypeDescriptor.GetProperties(grid)["OutputFileNotExistsError"].ShouldSerializeValue(grid));
            }
        }

        // ---- how the program opens the wizards ----

        static string[] GetFiles(params string[] args)
        {
            // Program.GetFiles is private and static, so it is reached by reflection.
            MethodInfo method = typeof(Program).GetMethod("GetFiles", BindingFlags.NonPublic | BindingFlags.Static);
            // The args array is wrapped in an object[] so that it arrives as the single string[]
            // argument. ToArray runs the possibly lazy sequence before the assertions.
            return ((IEnumerable<string>)method.Invoke(null, new object[] { args })).ToArray();
        }

        /// <summary>Builds the wizard of a switch as Program.Main does before Application.Run.</summary>
        static Form OpenFromSwitch(params string[] args)
        {
            // args[0] is the switch. GetFiles reads the remaining arguments, including any -fl
            // list.
            IEnumerable<string> files = GetFiles(args);
            Settings s = Settings.Load();
            // Start index 0 is the Greeting and 1 is the page after it, chosen by that wizard's
            // ShowGreeting setting.
            switch (args[0])
            {
                case "-e":
                    WizardContext<FileData_Encrypt> e = new WizardContext<FileData_Encrypt>();
                    foreach (string f in files)
                        e.Tasks.Add(new FileData_Encrypt(Guid.NewGuid(), f, 0, ""));
                    // The static option defaults are set from the settings before the wizard is
                    // built, so its pages open with the stored values.
                    FileData_Encrypt.Initialize(s.Base64Encrypt, s.DefaultCertificatesEncrypt);
                    return new Wizard<FileData_Encrypt>(Resources.WizardConfig_Encrypt, e, s.ShowGreetingEncrypt ? 0 : 1, true, Resources.fj_logo);
                case "-d":
                    WizardContext<FileData_Decrypt> d = new WizardContext<FileData_Decrypt>();
                    foreach (string f in files)
                        d.Tasks.Add(new FileData_Decrypt(Guid.NewGuid(), f, 0, "", null));
                    return new Wizard<FileData_Decrypt>(Resources.WizardConfig_Decrypt, d, s.ShowGreetingDecrypt ? 0 : 1, true, Resources.fj_logo);
                case "-s":
                    WizardContext<FileData_Sign> sg = new WizardContext<FileData_Sign>();
                    foreach (string f in files)
                        sg.Tasks.Add(new FileData_Sign(Guid.NewGuid(), f, 0, ""));
                    // The stored attached setting is passed in negated.
                    FileData_Sign.Initialize(s.Base64Sign, !s.AttachedSign, s.DefaultCertificatesSign);
                    return new Wizard<FileData_Sign>(Resources.WizardConfig_Sign, sg, s.ShowGreetingSign ? 0 : 1, true, Resources.fj_logo);
                case "-v":
                    WizardContext<FileData_Verify> v = new WizardContext<FileData_Verify>();
                    // For signature inputs, each file's entry records whether
                    // CryptoRoutines.IsDetached reports it as detached.
                    foreach (string f in files)
                        v.Tasks.Add(new FileData_Verify(Guid.NewGuid(), f, 0, "", CryptoRoutines.IsDetached(f), false));
                    FileData_Verify.Initialize(s.CheckCertificatesVerify);
                    return new Wizard<FileData_Verify>(Resources.WizardConfig_Verify, v, s.ShowGreetingVerify ? 0 : 1, true, Resources.fj_logo);
                case "-a":
                    WizardContext<FileData_AddSign> a = new WizardContext<FileData_AddSign>();
                    foreach (string f in files)
                        a.Tasks.Add(new FileData_AddSign(Guid.NewGuid(), f, 0, "", CryptoRoutines.IsDetached(f), ""));
                    FileData_AddSign.Initialize(s.Base64AddSign, s.DefaultCertificatesAddSign);
                    return new Wizard<FileData_AddSign>(Resources.WizardConfig_AddSign, a, s.ShowGreetingAddSign ? 0 : 1, true, Resources.fj_logo);
                case "-c":
                    WizardContext<FileData_CoSign> c = new WizardContext<FileData_CoSign>();
                    foreach (string f in files)
                        c.Tasks.Add(new FileData_CoSign(Guid.NewGuid(), f, 0, "", CryptoRoutines.IsDetached(f), ""));
                    FileData_CoSign.Initialize(s.Base64CoSign, s.CheckCertificatesCoSign, s.DefaultCertificatesCoSign);
                    return new Wizard<FileData_CoSign>(Resources.WizardConfig_CoSign, c, s.ShowGreetingCoSign ? 0 : 1, true, Resources.fj_logo);
                case "-l":
                    WizardContext<FileData_DeleteSign> l = new WizardContext<FileData_DeleteSign>();
                    foreach (string f in files)
                        l.Tasks.Add(new FileData_DeleteSign(Guid.NewGuid(), f, 0, "", CryptoRoutines.IsDetached(f), ""));
                    FileData_DeleteSign.Initialize(s.Base64DeleteSign, s.CheckCertificatesDeleteSign);
                    return new Wizard<FileData_DeleteSign>(Resources.WizardConfig_DeleteSign, l, s.ShowGreetingDeleteSign ? 0 : 1, true, Resources.fj_logo);
            }
            // Any switch not handled above throws, with the switch as the message.
            throw new ArgumentException(args[0]);
        }

        /// <summary>Opens the wizard of the switch with its greeting off and goes Next from the files page through the analysis to the signatures page.</summary>
        static Form OpenToSigns(params string[] args)
        {
            // The first Next leaves the files page and the second leaves the analysis page. The
            // signatures page may appear only later, hence the wait.
            Form wizard = OpenFromSwitch(args);
            wizard.Show();
            UiDriver.Click(Next(wizard));
            UiDriver.Click(Next(wizard));
            UiDriver.WaitUntil(() => PageName(wizard).EndsWith("_Signs"), 30);
            Assert.EndsWith("_Signs", PageName(wizard));
            return wizard;
        }

        /// <summary>Clicks the main window's item; the modal wizard it opens is handed to drive, then cancelled.</summary>
        static void RunFromMainWindow(string section, string item, Action<Form> drive)
        {
            // The item click opens the wizard modally, so ClickItem does not return until the
            // wizard closes. The timer's ticks still run inside the modal loop, and that is where
            // the wizard is driven and closed.
            using (LordeNix.MainForm.Form main = new LordeNix.MainForm.Form())
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                main.Show();
                Application.DoEvents();
                Exception failure = null;
                bool opened = false;
                timer.Tick += delegate
                {
                    // Wizard`1 is the runtime type name of the generic Wizard<T>, whatever T is.
                    // Only a visible one counts as opened.
                    Form wizard = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "Wizard`1" && f.Visible);
                    if (wizard == null)
                        return;
                    timer.Stop();
                    opened = true;
                    // An exception thrown inside a tick would escape into the message loop instead
                    // of the test, so it is kept and rethrown after the wizard closes.
                    try
                    {
                        drive(wizard);
                    }
                    catch (Exception ex)
                    {
                        failure = ex;
                    }
                    // Closing the wizard here, whether drive passed or failed, is what lets
                    // ClickItem return.
                    UiDriver.Click(Button(wizard, "FinishButton"));
                };
                // The section in the left panel is clicked first so that its items can be clicked.
                UiDriver.Click(UiDriver.Find(main, "LeftPanel").Controls[section]);
                timer.Start();
                UiDriver.ClickItem(main, "Section_" + section, item);
                timer.Stop();
                // Fails the test if no wizard was ever seen, so drive cannot silently never run.
                Assert.True(opened);
                if (failure != null)
                    throw new TargetInvocationException(failure);
                main.Close();
            }
        }

        /// <summary>Settings as the next start of the program reads them: written to the registry and loaded anew.</summary>
        static void NextRun()
        {
            Settings.Save();
            // Clearing the static cache makes the next Settings.Load read the saved values again.
            typeof(Settings).GetField("m_Settings", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        static void SetGreeting(string name, bool on)
        {
            // Sets the public ShowGreeting field (for example ShowGreetingCoSign) on the loaded
            // settings instance, in memory only, until NextRun saves it.
            typeof(Settings).GetField("ShowGreeting" + name).SetValue(Settings.Load(), on);
        }

        // ---- what a user does and sees on the pages ----

        static Control ActivePage(Form wizard)
        {
            // Engine and its ActivePage are reached by reflection because the wizard's generic
            // type differs for each job.
            object engine = wizard.GetType().GetProperty("Engine").GetValue(wizard);
            return (Control)engine.GetType().GetProperty("ActivePage").GetValue(engine);
        }

        static string PageName(Form wizard)
        {
            string name = ActivePage(wizard).GetType().Name;
            // Any page type whose name begins with GreetingPage is reported as Greeting, so the
            // expected names stay the same for every job.
            return name.StartsWith("GreetingPage") ? "Greeting" : name;
        }

        static Button Button(Form wizard, string name)
        {
            // Reads the wizard's button property by name, for example NextButton, PrevButton or
            // FinishButton.
            return (Button)wizard.GetType().GetProperty(name).GetValue(wizard);
        }

        static Button Next(Form wizard)
        {
            return Button(wizard, "NextButton");
        }

        static IEnumerable<T> All<T>(Control parent) where T : Control
        {
            // Depth-first walk: each control is yielded before its descendants, and the parent
            // itself is never yielded.
            foreach (Control c in parent.Controls)
            {
                if (c is T)
                    yield return (T)c;
                foreach (T t in All<T>(c))
                    yield return t;
            }
        }

        static string[] ShownFiles(Form wizard)
        {
            // Returns an empty array when the page has no FilesGrid. Sorting makes the comparison
            // independent of grid order.
            return All<FilesGrid>(ActivePage(wizard)).SelectMany(g => g.FileEntries).Select(e => e.InputFile).OrderBy(f => f).ToArray();
        }

        static CheckBox CheckBox(Form wizard, string field)
        {
            Control page = ActivePage(wizard);
            // The walk goes up through the base types because GetField does not return private
            // fields declared on a base class.
            for (Type t = page.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (f != null)
                    return (CheckBox)f.GetValue(page);
            }
            throw new ArgumentException(field);
        }

        static void SetCheckBox(Form wizard, string field, bool value)
        {
            CheckBox box = CheckBox(wizard, field);
            // The box is clicked only when its state differs, so it changes the way a user would
            // change it and raises the same events.
            if (box.Checked != value)
                UiDriver.Click(box);
            Assert.Equal(value, box.Checked);
        }

        /// <summary>Back from the files page keeps its options, as Next would.</summary>
        static void BackToGreeting(Form wizard)
        {
            UiDriver.Click(Button(wizard, "PrevButton"));
            Assert.Equal("Greeting", PageName(wizard));
        }

        /// <summary>The choice a page needs before Next: Test User One as the certificate, every signature ticked.</summary>
        static void ChooseOnPage(Form wizard)
        {
            Control page = ActivePage(wizard);
            // Every CertificatesGrid on the page gets the test certificate found by that subject
            // name.
            foreach (CertificatesGrid grid in All<CertificatesGrid>(page))
                grid.Certificates = UiDriver.Certificates("Test User One");
            if (page.GetType().Name.EndsWith("_Signs"))
            {
                DataGridView grid = All<DataGridView>(page).Single();
                foreach (DataGridViewRow row in grid.Rows)
                {
                    // Only rows tagged with a Signature are ticked; rows tagged with a TimeStamp
                    // are left unticked.
                    if (row.Tag is SPS.Crypto.CMS.Signature && !(row.Tag is SPS.Crypto.CMS.TimeStamp))
                        ((DataGridViewsRoutines.DataGridViewTextBoxCell_Tree)row.Cells["Column_FileSign"]).Checked = true;
                }
            }
        }

        // ---- files ----

        string MakeFile(string name, int size)
        {
            string path = Path.Combine(dir, name);
            // The file is exactly size bytes of the letter x.
            File.WriteAllBytes(path, Enumerable.Repeat((byte)'x', size).ToArray());
            return path;
        }

        /// <summary>A small input of the kind the wizard takes: plain, encrypted to Test User One, or signed by him (attached).</summary>
        string InputFile(string key, string name)
        {
            // Encrypt and Sign take plain files, so the 100-byte text file is returned as it is.
            string plain = MakeFile(name + ".txt", 100), user = Path.Combine(UiDriver.TestDir, "user1");
            if (key == "-e" || key == "-s")
                return plain;
            // Decrypt gets a .txt.enc file. Verify and the other signature jobs get a .txt.sig
            // file.
            string output = Path.Combine(dir, name + (key == "-d" ? ".txt.enc" : ".txt.sig"));
            string command = key == "-d"
                ? string.Format("cms -encrypt -aes256 -binary -in \"{0}\" -outform DER -out \"{1}\" \"{2}.pem\"", plain, output, user)
                : string.Format("cms -sign -binary -nodetach -in \"{0}\" -signer \"{2}.pem\" -inkey \"{2}.key\" -outform DER -out \"{1}\"", plain, output, user);
            // OpenSSL either encrypts the text with AES-256 for the certificate in user1.pem, or
            // signs it with that certificate and key and embeds the content (-nodetach). In both
            // cases the output is DER.
            UiDriver.OpenSsl(command);
            // Only the produced file is left in the directory, under the name returned to the
            // caller.
            File.Delete(plain);
            return output;
        }
    }
}
