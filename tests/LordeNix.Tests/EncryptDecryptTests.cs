/*
 * Drives the encrypt and decrypt wizards page by page, as a user would, and checks the files they
 * write and the messages they show. Each test writes fresh input files into a new directory. It
 * builds a wizard over those files and opens a Dialogs instance, which answers modal store and
 * file dialogs and collects message boxes. It then clicks Next and waits for each expected page in
 * turn. The openssl cms command checks the program's encrypted output, and it also produces a file
 * encrypted for a certificate whose key the user lacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using LordeNix.Wizard;
using SPS.UI.WinForms.CertificateStore;
using Xunit;

namespace LordeNix.Tests
{
    public class EncryptDecryptTests
    {
        public EncryptDecryptTests()
        {
            // xUnit creates a new instance for every test method, so this reset runs before each
            // test and nothing ClearSettings covers carries over from an earlier test.
            Modals.ClearSettings();
        }

        /// <summary>
        /// Base names of the key pairs in UiDriver.TestDir. The openssl step appends .pem and .key
        /// to each name, and every file encrypted for both picked subjects must open with either
        /// pair.
        /// </summary>
        static readonly string[] Users = { "user1", "user2" };

        /// <summary>Modals that, in a certificate store dialog, pick the rows whose subject names one of PickNames and
        /// click OK, and in Mono's file dialog type OpenFile as its file name and click Open.</summary>
        class Dialogs : Modals
        {
            /// <summary>
            /// Empty by default, so a dialog answered with no names set picks nothing and Pick gets
            /// an empty list rather than null.
            /// </summary>
            public string[] PickNames = new string[0];
            /// <summary>
            /// Path typed into the next file dialog. Tests set it before each click that opens one;
            /// the add-from-file test sets it three times in turn.
            /// </summary>
            public string OpenFile;

            public Dialogs()
            {
                // Runs for every modal form that appears while this instance lives. A form that is
                // neither a certificate store nor the file dialog window matches neither branch
                // and gets no answer here.
                Answer = form =>
                {
                    if (form is CertificateStore)
                        UiDriver.Pick((CertificateStore)form, PickNames);
                    else if (form.GetType().Name == "DialogForm")
                    {
                        // The file dialog window is recognized by its runtime type name, and its
                        // owning FileDialog is read from the private field owner. The path is then
                        // typed into the private file name combo box, and the private open button
                        // is clicked, all by reflection. The test therefore depends on those
                        // private member names existing.
                        FileDialog dialog = (FileDialog)form.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                        ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).Text = OpenFile;
                        UiDriver.Click((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog));
                    }
                };
            }
        }

        static string NewDir()
        {
            // The GUID in N format is 32 hex digits without dashes, so each call gets a distinct
            // directory and tests never clash on file names. HOME must be set, because
            // Path.Combine throws on a null first argument.
            string dir = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "encrypt-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        static string WriteFile(string dir, string name, byte[] content)
        {
            string path = Path.Combine(dir, name);
            // Overwrites any existing file of that name. The returned full path is what the wizard
            // tasks are built from.
            File.WriteAllBytes(path, content);
            return path;
        }

        static void Next<T>(Wizard<T> wizard) where T : FileData
        {
            // Only clicks; it does not wait. Callers follow it with WaitFor, or with DoEvents when
            // they expect the page to stay.
            UiDriver.Click(wizard.NextButton);
        }

        /// <summary>Waits (pumping messages) until the wizard shows a page of type TPage.</summary>
        static TPage WaitFor<TPage, T>(Wizard<T> wizard) where T : FileData
        {
            // WaitUntil pumps messages until the condition holds. The assert then returns the page
            // typed as TPage, so callers can search its controls.
            UiDriver.WaitUntil(() => wizard.Engine.ActivePage is TPage);
            return Assert.IsAssignableFrom<TPage>(wizard.Engine.ActivePage);
        }

        /// <summary>The encrypt wizard as Program.Main starts it for "-e files".</summary>
        static Wizard<FileData_Encrypt> EncryptWizard(params string[] files)
        {
            // Builds one task per file, in the order the files are given; tests later index tasks
            // by that order.
            WizardContext<FileData_Encrypt> context = new WizardContext<FileData_Encrypt>();
            foreach (string file in files)
                context.Tasks.Add(new FileData_Encrypt(Guid.NewGuid(), file, 0, ""));
            // Initialize copies the loaded Base64 and default-recipient settings into static state
            // before the wizard is built. A test that needs other defaults calls Initialize again
            // afterwards, before showing the wizard.
            FileData_Encrypt.Initialize(Settings.Load().Base64Encrypt, Settings.Load().DefaultCertificatesEncrypt);
            // The wizard is built but not shown; callers call Show themselves.
            return new Wizard<FileData_Encrypt>(Properties.Resources.WizardConfig_Encrypt, context, 1, true, Properties.Resources.fj_logo);
        }

        /// <summary>Shows the encrypt wizard and steps from its files page to its certificates page.</summary>
        static Encrypt_Certificates ShowCertificatesPage(Wizard<FileData_Encrypt> wizard)
        {
            wizard.Show();
            // DoEvents lets the shown form load its first page before WaitFor starts polling for
            // it.
            Application.DoEvents();
            WaitFor<Encrypt_Files, FileData_Encrypt>(wizard);
            Next(wizard);
            return WaitFor<Encrypt_Certificates, FileData_Encrypt>(wizard);
        }

        /// <summary>The decrypt wizard as Program.Main starts it for "-d files".</summary>
        static Wizard<FileData_Decrypt> DecryptWizard(params string[] files)
        {
            // No static Initialize call is made here. Each task gets its certificate later, on the
            // certificates page, which the decrypt tests inspect.
            WizardContext<FileData_Decrypt> context = new WizardContext<FileData_Decrypt>();
            foreach (string file in files)
                context.Tasks.Add(new FileData_Decrypt(Guid.NewGuid(), file, 0, "", null));
            return new Wizard<FileData_Decrypt>(Properties.Resources.WizardConfig_Decrypt, context, 1, true, Properties.Resources.fj_logo);
        }

        /// <summary>Encrypts the files through the wizard for both test users, picked in the store dialog;
        /// returns the tasks as the results page shows them.</summary>
        static List<FileData_Encrypt> EncryptForBothUsers(bool base64, params string[] files)
        {
            using (Wizard<FileData_Encrypt> wizard = EncryptWizard(files))
            using (Dialogs dialogs = new Dialogs { PickNames = new[] { "Test User One", "Test User Two" } })
            {
                wizard.Show();
                Application.DoEvents();
                // The Base64 choice is set on the files page before the first Next; the encrypt
                // steps that follow run with it.
                UiDriver.Find<CheckBox>(WaitFor<Encrypt_Files, FileData_Encrypt>(wizard), "m_CheckBox_Base64").Checked = base64;
                Next(wizard);
                Encrypt_Certificates certificates = WaitFor<Encrypt_Certificates, FileData_Encrypt>(wizard);
                // Add from store opens the certificate store dialog, which Dialogs answers by
                // picking both test users and clicking OK.
                UiDriver.Click(UiDriver.Find(certificates, "button_AddFromStore"));
                Next(wizard);
                WaitFor<Encrypt_Proceed, FileData_Encrypt>(wizard);
                // Next on the Proceed page starts the encryption; the Results page appears once it
                // has run.
                Next(wizard);
                WaitFor<Encrypt_Results, FileData_Encrypt>(wizard);
                // No message box may have appeared at any step.
                Assert.Empty(dialogs.Messages);
                // ToList copies the task list before the wizard is disposed at the end of the
                // using block.
                return wizard.Engine.Context.Tasks.ToList();
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void EncryptWizard_TwoFilesForTwoRecipients_OpensslDecryptsThemWithEitherKey(bool base64)
        {
            string dir = NewDir();
            // The first content holds a zero byte, 255 and a CR LF pair, so any text-mode or
            // encoding change would break the byte comparison.
            byte[][] contents = { new byte[] { 0, 1, 2, 255, 13, 10 }, System.Text.Encoding.UTF8.GetBytes("second file\n") };
            string[] files = { WriteFile(dir, "a.bin", contents[0]), WriteFile(dir, "b.txt", contents[1]) };

            List<FileData_Encrypt> tasks = EncryptForBothUsers(base64, files);

            for (int i = 0; i < files.Length; i++)
            {
                Assert.Equal(ProceedState.OK, tasks[i].Result.State);
                // The output file is the input path with DefaultEncryptExtension appended, for
                // example a.bin becomes a.bin plus that extension.
                Assert.Equal(files[i] + Properties.Resources.DefaultEncryptExtension, tasks[i].OutputFile);
                string input = tasks[i].OutputFile;
                if (base64)
                {
                    // The program writes bare Base64; PEM is that text between the CMS armour lines.
                    input = Path.Combine(dir, "pem" + i);
                    File.WriteAllText(input, "-----BEGIN CMS-----\n" + File.ReadAllText(tasks[i].OutputFile).Trim() + "\n-----END CMS-----\n");
                }
                foreach (string user in Users)
                {
                    string output = Path.Combine(dir, user + "-" + i);
                    // Decrypts once per user with that user's certificate and key. The input
                    // format is PEM for the wrapped Base64 file and DER otherwise, and each result
                    // must match the original bytes exactly.
                    UiDriver.OpenSsl(string.Format("cms -decrypt -inform {0} -in \"{1}\" -recip \"{2}.pem\" -inkey \"{2}.key\" -out \"{3}\"",
                        base64 ? "PEM" : "DER", input, Path.Combine(UiDriver.TestDir, user), output));
                    Assert.Equal(contents[i], File.ReadAllBytes(output));
                }
            }
        }

        [Fact]
        public void DecryptWizard_RestoresFilesTheWizardEncrypted_BinaryAndBase64()
        {
            string dir = NewDir();
            byte[][] contents = { new byte[] { 9, 8, 7, 0, 255 }, System.Text.Encoding.UTF8.GetBytes("text\r\nlines\r\n") };
            // Each file is encrypted in its own wizard run, one as binary and one as Base64, so a
            // single decrypt run gets both kinds of input.
            string binary = EncryptForBothUsers(false, WriteFile(dir, "a.bin", contents[0]))[0].OutputFile;
            string base64 = EncryptForBothUsers(true, WriteFile(dir, "b.txt", contents[1]))[0].OutputFile;
            // The originals are removed, so the later reads can only succeed if decryption
            // recreated them.
            File.Delete(Path.Combine(dir, "a.bin"));
            File.Delete(Path.Combine(dir, "b.txt"));

            using (Wizard<FileData_Decrypt> wizard = DecryptWizard(binary, base64))
            using (Dialogs dialogs = new Dialogs())
            {
                wizard.Show();
                Application.DoEvents();
                WaitFor<Decrypt_Files, FileData_Decrypt>(wizard);
                Next(wizard);
                WaitFor<Decrypt_Certificates, FileData_Decrypt>(wizard);
                // By the time the certificates page shows, every task must already be matched to a
                // certificate that has a private key.
                Assert.All(wizard.Engine.Context.Tasks, t => Assert.True(t.Certificate.HasPrivateKey));
                Next(wizard);
                WaitFor<Decrypt_Proceed, FileData_Decrypt>(wizard);
                Next(wizard);
                WaitFor<Decrypt_Results, FileData_Decrypt>(wizard);
                Assert.Empty(dialogs.Messages);
                Assert.All(wizard.Engine.Context.Tasks, t => Assert.Equal(ProceedState.OK, t.Result.State));
            }
            // Decryption writes each result back to the original name without the extension. The
            // files are read after the wizard is disposed.
            Assert.Equal(contents[0], File.ReadAllBytes(Path.Combine(dir, "a.bin")));
            Assert.Equal(contents[1], File.ReadAllBytes(Path.Combine(dir, "b.txt")));
        }

        [Fact]
        public void DecryptWizard_FileForSomeoneElse_IsReportedOnTheCertificatesPage()
        {
            string dir = NewDir();
            string plain = WriteFile(dir, "c.txt", new byte[] { 1, 2, 3 });
            string encrypted = plain + Properties.Resources.DefaultEncryptExtension;
            // The TSA certificate has no key in the user's store.
            UiDriver.OpenSsl(string.Format("cms -encrypt -aes256 -outform DER -in \"{0}\" -out \"{1}\" \"{2}\"", plain, encrypted, Path.Combine(UiDriver.TestDir, "tsa.pem")));
            // Deleting the plain file lets the final check prove that nothing was decrypted.
            File.Delete(plain);

            using (Wizard<FileData_Decrypt> wizard = DecryptWizard(encrypted))
            using (Dialogs dialogs = new Dialogs())
            {
                wizard.Show();
                Application.DoEvents();
                WaitFor<Decrypt_Files, FileData_Decrypt>(wizard);
                Next(wizard);
                Decrypt_Certificates page = WaitFor<Decrypt_Certificates, FileData_Decrypt>(wizard);
                DataGridView grid = UiDriver.Find<DataGridView>(page, "dataGridView");
                // The first grid row stands for the single file, and its certificate column holds
                // the not-found text instead of a certificate.
                Assert.Equal(Properties.Resources.Text_CertificateNotFound, grid.Rows[0].Cells["Column_Certificate"].Value);

                Next(wizard);
                Application.DoEvents();
                // Next is refused: the same page stays active, and exactly one message names the
                // encrypted file.
                Assert.Same(page, wizard.Engine.ActivePage);
                Assert.Equal(new[] { string.Format(Properties.Resources.Decrypt_Certificates_NoCertificate, encrypted) }, dialogs.Messages);
            }
            Assert.False(File.Exists(plain));
        }

        [Fact]
        public void EncryptWizard_NoRecipient_StaysOnItsPageWithTheMessage()
        {
            string dir = NewDir();
            // No Add button is clicked here, so the only recipients are whatever defaults the
            // reset settings leave.
            using (Wizard<FileData_Encrypt> wizard = EncryptWizard(WriteFile(dir, "a.txt", new byte[] { 1 })))
            using (Dialogs dialogs = new Dialogs())
            {
                Encrypt_Certificates page = ShowCertificatesPage(wizard);
                Next(wizard);
                Application.DoEvents();
                // With no recipient, Next keeps the certificates page and shows the
                // no-certificates message once.
                Assert.Same(page, wizard.Engine.ActivePage);
                Assert.Equal(new[] { Properties.Resources.Encrypt_Certificates_NoCertificates }, dialogs.Messages);
            }
            // No encrypted output was written for the file.
            Assert.False(File.Exists(Path.Combine(dir, "a.txt" + Properties.Resources.DefaultEncryptExtension)));
        }

        [Fact]
        public void EncryptCertificates_AddFromFile_AddsACertificateOnce_AndReportsANonCertificate()
        {
            string dir = NewDir();
            string user1 = Path.Combine(UiDriver.TestDir, "user1.cer"), junk = WriteFile(dir, "junk.cer", new byte[] { 1, 2, 3 });
            using (Wizard<FileData_Encrypt> wizard = EncryptWizard(WriteFile(dir, "a.txt", new byte[] { 1 })))
            using (Dialogs dialogs = new Dialogs())
            {
                Encrypt_Certificates page = ShowCertificatesPage(wizard);
                // Adds the same certificate twice and then a file that is not a certificate. Each
                // click opens the file dialog, which types the path set just before.
                foreach (string file in new[] { user1, user1, junk })
                {
                    dialogs.OpenFile = file;
                    UiDriver.Click(UiDriver.Find(page, "button_AddFromFile"));
                }
                // Expected in order: the first add reports the subject as added, the repeat
                // reports it as already present, and the junk file reports a cryptographic error.
                Assert.Equal(new[]
                {
                    string.Format(Properties.Resources.CertificateStore_CertificateAdded, "Test User One", user1),
                    string.Format(Properties.Resources.CertificateStore_CertificateFromFileExists, "Test User One", user1),
                    string.Format(Properties.Resources.CertificateStore_CertificateFromFileCryptographicError, junk)
                }, dialogs.Messages);
                // The repeated add left the grid with a single certificate.
                Assert.Single(UiDriver.Find<CertificatesGrid>(page, "certificatesGrid").Certificates);
            }
        }

        [Fact]
        public void EncryptCertificates_RecipientsNeedingDifferentAlgorithms_StayOnThePage()
        {
            string dir = NewDir();
            using (Wizard<FileData_Encrypt> wizard = EncryptWizard(WriteFile(dir, "a.txt", new byte[] { 1 })))
            using (Dialogs dialogs = new Dialogs())
            {
                // Default recipients from the settings: an RSA user and the GOST token's certificate.
                FileData_Encrypt.Initialize(false, new X509Certificate2Collection(new[]
                {
                    new X509Certificate2(Path.Combine(UiDriver.TestDir, "user1.cer")),
                    new X509Certificate2(Path.Combine(Environment.GetEnvironmentVariable("HOME"), ".lordenix-token", "token.cer"))
                }));
                // The page opens after Initialize has replaced the defaults, so it starts with
                // both certificates.
                Encrypt_Certificates page = ShowCertificatesPage(wizard);
                Next(wizard);
                Application.DoEvents();
                Assert.Same(page, wizard.Engine.ActivePage);
                Assert.Equal(new[] { Properties.Resources.Text_DifferentEncryptAlgorithms }, dialogs.Messages);
                // After the refusal both certificates are still in the grid and still selected.
                Assert.Equal(2, UiDriver.Find<CertificatesGrid>(page, "certificatesGrid").SelectedRows.Count);
            }
        }

        [Fact]
        public void DecryptCertificates_TakesTheDefaultCertificateFirst_ThenTheStore()
        {
            string dir = NewDir();
            // Encrypted for both users and then deleted, so either user's certificate can decrypt
            // it.
            string encrypted = EncryptForBothUsers(false, WriteFile(dir, "a.txt", new byte[] { 5 }))[0].OutputFile;
            File.Delete(Path.Combine(dir, "a.txt"));
            X509Certificate2 user2 = UiDriver.Certificate("Test User Two");
            // On the first pass no decrypt default is set, and the certificate found comes from
            // the store. On the second pass user2 is made the default, and the wizard must take it
            // instead.
            foreach (string expected in new[] { "Test User One", "Test User Two" })
            {
                if (expected == "Test User Two")
                    Settings.Load().DefaultCertificatesDecrypt.Add(user2);
                try
                {
                    using (Wizard<FileData_Decrypt> wizard = DecryptWizard(encrypted))
                    using (Dialogs dialogs = new Dialogs())
                    {
                        wizard.Show();
                        Application.DoEvents();
                        WaitFor<Decrypt_Files, FileData_Decrypt>(wizard);
                        Next(wizard);
                        WaitFor<Decrypt_Certificates, FileData_Decrypt>(wizard);
                        Assert.Contains("CN=" + expected, wizard.Engine.Context.Tasks[0].Certificate.Subject);
                    }
                }
                finally
                {
                    // Clears the default after each pass, so the first pass and later tests run
                    // without it. The clear also runs when the assert fails.
                    Settings.Load().DefaultCertificatesDecrypt.Clear();
                }
            }
        }

        [Fact]
        public void DecryptWizard_FileThatIsNotEncrypted_IsReportedAndLeftOut()
        {
            string dir = NewDir();
            // Has the encrypted extension but holds only three plain bytes.
            string plain = WriteFile(dir, "a.txt" + Properties.Resources.DefaultEncryptExtension, new byte[] { 1, 2, 3 });
            using (Wizard<FileData_Decrypt> wizard = DecryptWizard(plain))
            using (Dialogs dialogs = new Dialogs())
            {
                wizard.Show();
                Application.DoEvents();
                Decrypt_Files page = WaitFor<Decrypt_Files, FileData_Decrypt>(wizard);
                Next(wizard);
                Application.DoEvents();
                // Next is refused on the files page. The file's error is reported first, then the
                // message that no files remain.
                Assert.Same(page, wizard.Engine.ActivePage);
                Assert.Equal(2, dialogs.Messages.Count);
                // Compared by prefix, with an empty second argument, because the detail the
                // program adds after the file name is not fixed.
                Assert.StartsWith(string.Format(Properties.Resources.CertificatesRoutines_GetIssuerSerials, plain, ""), dialogs.Messages[0]);
                Assert.Equal(Properties.Resources.Base_Files_NoFiles, dialogs.Messages[1]);
            }
        }
    }
}
