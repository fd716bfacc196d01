/*
 * Drives the add-signature, countersignature and delete-signature wizards page by page on real
 * files in a temporary folder, then checks each result two ways: the program's own CMS tree check
 * and openssl cms -verify against the test CA. The starting files are built by calling
 * CryptoRoutines directly, the way each wizard's proceed step does, so every test begins from a
 * known file with one signer, or with two in parallel. Before its wizard starts, each test calls
 * the matching static Initialize with the signer certificate. The failure tests use an immutable
 * input, a signer certificate without a key, and a file overwritten between pages. Each of them
 * expects an Error result and expects the original bytes to survive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Windows.Forms;
using LordeNix.Wizard;
using SPS.Crypto;
using Xunit;

namespace LordeNix.Tests
{
    public class AddCoDeleteSignTests : IDisposable
    {
        /// <summary>
        /// A fresh folder per test instance; xUnit builds a new instance for every test, so tests
        /// never see each other's doc.txt or signatures.
        /// </summary>
        readonly string m_Dir = Path.Combine(Path.GetTempPath(), "lordenix-acd-" + Guid.NewGuid().ToString("N"));

        public AddCoDeleteSignTests()
        {
            Directory.CreateDirectory(m_Dir);
            Modals.ClearSettings();
        }

        public void Dispose()
        {
            // Recursive, so it also removes doc.txt.sig and any .tmp left behind. The
            // immutable-flag test clears the flag in its finally block because this delete would
            // fail on an immutable file.
            Directory.Delete(m_Dir, true);
        }

        /// <summary>
        /// The one content path that every helper signs and verifies against. Detached signatures
        /// are checked against it, so it must not change after signing.
        /// </summary>
        string Data
        {
            get { return Path.Combine(m_Dir, "doc.txt"); }
        }

        /// <summary>
        /// Shared by all tests; Verify returns simple names, so the expected arrays list exactly
        /// these two strings.
        /// </summary>
        static readonly X509Certificate2 One = UiDriver.Certificate("Test User One"), Two = UiDriver.Certificate("Test User Two");

        // A file signed by the first user as Sign_Proceed signs it.
        string SignedFile(bool Detached)
        {
            // Content ends in "\n", which matters for the -binary switch in OpenSslVerify; the
            // signature goes to doc.txt.sig, the only other file the no-key test allows.
            File.WriteAllText(Data, "LordeNix test content\n");
            string signature = Data + ".sig";
            X509Certificate2Collection signers = new X509Certificate2Collection(One);
            // The output is wrapped with ToBinary and OpenSslVerify reads the file with -inform
            // DER, so the signature file is expected to be binary DER; EndCertOnly embeds just the
            // signer's certificate, leaving the CA to -CAfile.
            using (HashDataStream input = new HashDataStream(new FileStream(Data, FileMode.Open, FileAccess.Read), signers))
            using (Stream output = new Base64BinaryStream(new FileStream(signature, FileMode.Create, FileAccess.Write), Base64BinaryStream.ConvertType.ToBinary))
                CryptoRoutines.Sign(input, output, Detached, signers, X509IncludeOption.EndCertOnly, null, null, null, null, false, null);
            return signature;
        }

        // A signed file with the second user added in parallel, as AddSign_Proceed adds him.
        string TwoSigners(bool Detached)
        {
            // Writes to a .tmp beside the signature because the signature is still open for
            // reading while the new one is written.
            string signature = SignedFile(Detached), output = signature + ".tmp";
            // For a detached file AddSign needs the content again to hash it for the new signer;
            // for an attached one source is null, which a using statement allows.
            using (Stream input = new Base64BinaryStream(new FileStream(signature, FileMode.Open, FileAccess.Read), Base64BinaryStream.ConvertType.ToBinary))
            using (Stream result = new Base64BinaryStream(new FileStream(output, FileMode.Create, FileAccess.Write), Base64BinaryStream.ConvertType.ToBinary))
            using (HashDataStream source = Detached ? new HashDataStream(new FileStream(Data, FileMode.Open, FileAccess.Read), new X509Certificate2Collection(Two)) : null)
                CryptoRoutines.AddSign(input, result, source, new X509Certificate2Collection(Two), X509IncludeOption.EndCertOnly, null, null, null, null);
            // Only after all streams are closed is the original replaced by the .tmp, so the
            // caller gets the same path back.
            File.Delete(signature);
            File.Move(output, signature);
            return signature;
        }

        // A countersignature by the second user on the first signer, as CoSign_Proceed adds it.
        void Countersign(string Signature)
        {
            HCRYPTMSG message;
            List<X509IssuerSerial> issuerSerials;
            X509Certificate2Collection certificates;
            List<CMS.Signature> signatures;
            SortedDictionary<CMS.Signature, CryptoRoutines.SignatureStatus> status;
            string output = Signature + ".tmp";
            // Detached files need doc.txt as content for both opening and cosigning; attached ones
            // pass null.
            bool detached = CryptoRoutines.IsDetached(Signature);
            using (Stream input = new Base64BinaryStream(new FileStream(Signature, FileMode.Open, FileAccess.Read), Base64BinaryStream.ConvertType.ToBinary))
            using (Stream content = detached ? new FileStream(Data, FileMode.Open, FileAccess.Read) : null)
            using (Stream result = new Base64BinaryStream(new FileStream(output, FileMode.Create, FileAccess.Write), Base64BinaryStream.ConvertType.ToBinary))
            {
                // Opening yields the message handle, the certificates and the top-level signature
                // list that CoSign needs to find the signer to countersign.
                CryptoRoutines.OpenSignedMessage(input, content, null, out message, out issuerSerials, out certificates, out signatures, out status, null);
                // Rewinds so CoSign reads the encoded message from its start again.
                input.Seek(0, SeekOrigin.Begin);
                // Countersigns only signatures[0], the first signer (One), so Verify later shows
                // Two indented under One.
                CryptoRoutines.CoSign(input, result, content, message, certificates, new X509Certificate2Collection(Two), X509IncludeOption.EndCertOnly,
                    signatures, new List<CMS.Signature> { signatures[0] }, null, null, null, null);
            }
            File.Delete(Signature);
            File.Move(output, Signature);
        }

        // Opens the file as Verify_Proceed does and checks every signature and countersignature as
        // Verify_Certificates does; gives "CN" per node, indented by depth, or "CN: error".
        List<string> Verify(string Signature)
        {
            HCRYPTMSG message;
            List<X509IssuerSerial> issuerSerials;
            X509Certificate2Collection certificates;
            List<CMS.Signature> signatures;
            SortedDictionary<CMS.Signature, CryptoRoutines.SignatureStatus> status;
            bool detached = CryptoRoutines.IsDetached(Signature);
            using (Stream input = new Base64BinaryStream(new FileStream(Signature, FileMode.Open, FileAccess.Read), Base64BinaryStream.ConvertType.ToBinary))
            using (Stream content = detached ? new FileStream(Data, FileMode.Open, FileAccess.Read) : null)
                CryptoRoutines.OpenSignedMessage(input, content, null, out message, out issuerSerials, out certificates, out signatures, out status, null);
            List<string> result = new List<string>();
            // Declared null first so the lambda can call itself for countersignatures.
            Action<CMS.Signature, string> walk = null;
            walk = (node, indent) =>
            {
                // Finds the signer's certificate by issuer and serial, searching the message
                // certificates and the named stores passed in.
                X509Certificate2 certificate = CryptoRoutines.FindCertificate(node.IssuerSerial, certificates, StoreName.AddressBook, StoreName.My);
                string name = certificate.GetNameInfo(X509NameType.SimpleName, false);
                // Errors are caught per node, so a bad signature is reported as "name: message"
                // and the walk still descends into its countersignatures.
                try
                {
                    CMS.VerifySignature(message, node, certificate);
                    result.Add(indent + name);
                }
                catch (Exception error)
                {
                    result.Add(indent + name + ": " + error.Message);
                }
                // Each level adds two spaces: One countersigned by Two, plus Two in parallel,
                // gives "Test User One", "  Test User Two", "Test User Two".
                foreach (CMS.Signature child in node.GetCounterSignatures())
                    walk(child, indent + "  ");
            };
            foreach (CMS.Signature signature in signatures)
                walk(signature, "");
            return result;
        }

        // openssl cms -verify of all signers against the test CA; returns its exit code.
        int OpenSslVerify(string Signature)
        {
            // A 0 exit code means every signer chained to ca.pem and verified; -out /dev/null
            // discards the extracted content.
            string arguments = string.Format("cms -verify -inform DER -in \"{0}\" -CAfile \"{1}\" -out /dev/null", Signature, Path.Combine(UiDriver.TestDir, "ca.pem"));
            // -binary stops openssl from turning the content's "\n" into CRLF before hashing,
            // which would break a detached check; -content supplies doc.txt.
            if (CryptoRoutines.IsDetached(Signature))
                arguments += string.Format(" -binary -content \"{0}\"", Data);
            return UiDriver.OpenSsl(arguments, out _);
        }

        // The wizard as src/Program.cs builds it for these files (greeting page skipped), shown.
        static Wizard<T> Start<T>(string Config, T Task) where T : FileData
        {
            WizardContext<T> context = new WizardContext<T>();
            context.Tasks.Add(Task);
            // Shown with the configuration resource that picks the wizard's pages; the task list
            // holds the single file under test.
            Wizard<T> wizard = new Wizard<T>(Config, context, 1, true, Properties.Resources.fj_logo);
            wizard.Show();
            // Lets the newly shown form handle its pending messages before the first click.
            Application.DoEvents();
            return wizard;
        }

        // Clicks Next and waits until the wizard has left the page (a Proceed page moves on when its worker ends).
        static void Next<T>(Wizard<T> Wizard) where T : FileData
        {
            object page = Wizard.Engine.ActivePage;
            // Fails fast with the task's own message if a previous page left it in Error, instead
            // of timing out below.
            foreach (T task in Wizard.Engine.Context.Tasks)
                Assert.True(task.Result.State != ProceedState.Error, task.Result.Message);
            UiDriver.Click(Wizard.NextButton);
            UiDriver.WaitUntil(() => Wizard.Engine.ActivePage != page);
            // Keeps the page reference taken before the click; the test fails here if the page has
            // not changed once WaitUntil returns.
            Assert.NotSame(page, Wizard.Engine.ActivePage);
        }

        // Ticks the tree cell of the signature rows the Signs page shows for these signers.
        static void Tick<T>(Wizard<T> Wizard, params CMS.Signature[] Signatures) where T : FileData
        {
            DataGridView grid = UiDriver.Find<DataGridView>(Wizard.Engine.ActivePage, "dataGridView");
            // Rows are matched by the CMS.Signature in their Tag; rows with any other Tag give
            // null and stay unticked.
            foreach (DataGridViewRow row in grid.Rows)
                if (Signatures.Contains(row.Tag as CMS.Signature))
                    ((DataGridViewsRoutines.DataGridViewTextBoxCell_Tree)row.Cells["Column_FileSign"]).Checked = true;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AddSign_Wizard_AddsTheSecondSigner_InPlace(bool Detached)
        {
            string signature = SignedFile(Detached);
            // The signer that the wizard adds must be Two, so the result lists One and then Two.
            FileData_AddSign.Initialize(false, new X509Certificate2Collection(Two));
            using (Wizard<FileData_AddSign> wizard = Start(Properties.Resources.WizardConfig_AddSign,
                new FileData_AddSign(Guid.NewGuid(), signature, 0, "", CryptoRoutines.IsDetached(signature), "")))
            {
                Next(wizard);   // Files: output = input, source = doc.txt
                Next(wizard);   // Certificates
                Next(wizard);   // Proceed
                Assert.IsType<AddSign_Results>(wizard.Engine.ActivePage);
                Assert.Equal(ProceedState.OK, wizard.Engine.Context.Tasks[0].Result.State);
            }
            // Adding a signer in place must keep a detached file detached and an attached one
            // attached.
            Assert.Equal(Detached, CryptoRoutines.IsDetached(signature));
            Assert.Equal(new[] { "Test User One", "Test User Two" }, Verify(signature));
            Assert.Equal(0, OpenSslVerify(signature));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CoSign_Wizard_CountersignsTheTickedSignature(bool Detached)
        {
            string signature = TwoSigners(Detached);
            FileData_CoSign.Initialize(false, false, new X509Certificate2Collection(Two));
            using (Wizard<FileData_CoSign> wizard = Start(Properties.Resources.WizardConfig_CoSign,
                new FileData_CoSign(Guid.NewGuid(), signature, 0, "", CryptoRoutines.IsDetached(signature), "")))
            {
                Next(wizard);   // Files
                Next(wizard);   // Analysis
                Assert.IsType<CoSign_Signs>(wizard.Engine.ActivePage);
                // Ticks the first signer, One, so Two's countersignature lands under One while the
                // parallel Two stays untouched.
                Tick(wizard, wizard.Engine.Context.Tasks[0].Signatures[0]);
                Next(wizard);   // Signs
                Next(wizard);   // Certificates
                Next(wizard);   // Proceed
                Assert.IsType<CoSign_Results>(wizard.Engine.ActivePage);
                Assert.Equal(ProceedState.OK, wizard.Engine.Context.Tasks[0].Result.State);
            }
            Assert.Equal(new[] { "Test User One", "  Test User Two", "Test User Two" }, Verify(signature));
            Assert.Equal(0, OpenSslVerify(signature));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DeleteSign_Wizard_RemovesTheTickedSigner(bool Detached)
        {
            string signature = TwoSigners(Detached);
            FileData_DeleteSign.Initialize(false, false);
            using (Wizard<FileData_DeleteSign> wizard = Start(Properties.Resources.WizardConfig_DeleteSign,
                new FileData_DeleteSign(Guid.NewGuid(), signature, 0, "", CryptoRoutines.IsDetached(signature), "")))
            {
                Next(wizard);   // Files
                Next(wizard);   // Analysis
                // Ticking the first signer removes One, leaving Two as the only top-level
                // signature.
                Tick(wizard, wizard.Engine.Context.Tasks[0].Signatures[0]);
                Next(wizard);   // Signs
                Next(wizard);   // Proceed
                Assert.IsType<DeleteSign_Results>(wizard.Engine.ActivePage);
                Assert.Equal(ProceedState.OK, wizard.Engine.Context.Tasks[0].Result.State);
            }
            Assert.Equal(new[] { "Test User Two" }, Verify(signature));
            Assert.Equal(0, OpenSslVerify(signature));
        }

        [Fact]
        public void DeleteSign_Wizard_RemovesACountersignature_AndItsParentStaysValid()
        {
            // Attached only: the countersignature fixture is built here with no content stream.
            string signature = TwoSigners(false);
            Countersign(signature);
            Assert.Equal(new[] { "Test User One", "  Test User Two", "Test User Two" }, Verify(signature));
            FileData_DeleteSign.Initialize(false, false);
            using (Wizard<FileData_DeleteSign> wizard = Start(Properties.Resources.WizardConfig_DeleteSign,
                new FileData_DeleteSign(Guid.NewGuid(), signature, 0, "", false, "")))
            {
                Next(wizard);   // Files
                Next(wizard);   // Analysis
                // Ticks the countersignature row under One rather than a top-level signer.
                Tick(wizard, wizard.Engine.Context.Tasks[0].Signatures[0].GetCounterSignatures()[0]);
                Next(wizard);   // Signs
                Next(wizard);   // Proceed
                Assert.Equal(ProceedState.OK, wizard.Engine.Context.Tasks[0].Result.State);
            }
            // The countersignature is gone and One verifies again without re-signing, because a
            // countersignature sits outside the content that One signed.
            Assert.Equal(new[] { "Test User One", "Test User Two" }, Verify(signature));
            Assert.Equal(0, OpenSslVerify(signature));
        }

        // Clicks Next on the Proceed page and waits for the results: the file has failed with the write error.
        static void FailsToWrite<T>(Wizard<T> Wizard) where T : FileData
        {
            UiDriver.Click(Wizard.NextButton);
            // Waits for whichever results page the wizard type has, since all three wizards share
            // this check.
            UiDriver.WaitFor(() => Wizard.Engine.ActivePage is Base_Results<T>);
            Assert.Equal(ProceedState.Error, Wizard.Engine.Context.Tasks[0].Result.State);
            // All three wizards are expected to report the same output-file error resource,
            // formatted with the task's output file and an empty second value; the real message
            // must start with that text.
            Assert.StartsWith(string.Format(Properties.Resources.Sign_Proceed_OutputFileError, Wizard.Engine.Context.Tasks[0].OutputFile, ""), Wizard.Engine.Context.Tasks[0].Result.Message);
        }

        static int Chattr(string Flag, string File)
        {
            using (System.Diagnostics.Process process = System.Diagnostics.Process.Start("chattr", Flag + " \"" + File + "\""))
            {
                process.WaitForExit();
                // Returns chattr's exit code, where 0 means the flag was set or cleared.
                return process.ExitCode;
            }
        }

        [Fact]
        public void InPlace_WhenTheInputCannotBeReplaced_EachJobFails_AndTheOriginalStays()
        {
            string signature = TwoSigners(false);
            byte[] before = File.ReadAllBytes(signature);
            FileData_AddSign.Initialize(false, new X509Certificate2Collection(Two));
            FileData_CoSign.Initialize(false, false, new X509Certificate2Collection(Two));
            // All three wizards are set up before the flag goes on; the same immutable file then
            // goes through each wizard in turn.
            FileData_DeleteSign.Initialize(false, false);
            // Readable but neither deletable nor writable, as a locked file is (the tests run as root).
            Assert.Equal(0, Chattr("+i", signature));
            // The Assert.Equal on chattr just above makes the test stop early if the file system
            // cannot set the immutable flag.
            try
            {
                using (Wizard<FileData_AddSign> wizard = Start(Properties.Resources.WizardConfig_AddSign, new FileData_AddSign(Guid.NewGuid(), signature, 0, "", false, "")))
                {
                    Next(wizard);   // Files: output = input
                    Next(wizard);   // Certificates
                    FailsToWrite(wizard);
                }
                using (Wizard<FileData_CoSign> wizard = Start(Properties.Resources.WizardConfig_CoSign, new FileData_CoSign(Guid.NewGuid(), signature, 0, "", false, "")))
                {
                    Next(wizard);   // Files
                    Next(wizard);   // Analysis
                    Tick(wizard, wizard.Engine.Context.Tasks[0].Signatures[0]);
                    Next(wizard);   // Signs
                    Next(wizard);   // Certificates
                    FailsToWrite(wizard);
                }
                using (Wizard<FileData_DeleteSign> wizard = Start(Properties.Resources.WizardConfig_DeleteSign, new FileData_DeleteSign(Guid.NewGuid(), signature, 0, "", false, "")))
                {
                    Next(wizard);   // Files
                    Next(wizard);   // Analysis
                    Tick(wizard, wizard.Engine.Context.Tasks[0].Signatures[0]);
                    Next(wizard);   // Signs
                    FailsToWrite(wizard);
                }
            }
            finally
            {
                // Runs even when an assert fails, so that Dispose can delete the file and the
                // bytes check below can read it.
                Chattr("-i", signature);
            }
            // None of the three failed jobs may have changed a byte of the original.
            Assert.Equal(before, File.ReadAllBytes(signature));
        }

        [Fact]
        public void AddSign_WhenTheSignerHasNoKey_FailsAndLeavesTheInputAsItWas()
        {
            string signature = SignedFile(false);
            byte[] before = File.ReadAllBytes(signature);
            // Built from the raw DER alone, so it carries Two's certificate without a private key.
            X509Certificate2 noKey = new X509Certificate2(Two.RawData);
            FileData_AddSign.Initialize(false, new X509Certificate2Collection(noKey));
            using (Wizard<FileData_AddSign> wizard = Start(Properties.Resources.WizardConfig_AddSign,
                new FileData_AddSign(Guid.NewGuid(), signature, 0, "", false, "")))
            {
                Next(wizard);   // Files: output = input
                Next(wizard);   // Certificates
                // The proceed step is expected to fail, so Next is not used here: its guard
                // asserts that no task is in Error.
                UiDriver.Click(wizard.NextButton);
                UiDriver.WaitUntil(() => wizard.Engine.ActivePage is AddSign_Results);
                Assert.Equal(ProceedState.Error, wizard.Engine.Context.Tasks[0].Result.State);
            }
            Assert.Equal(before, File.ReadAllBytes(signature));
            // Sorted by name for a fixed order; any leftover temporary output would show up as a
            // third file.
            Assert.Equal(new[] { "doc.txt", "doc.txt.sig" }, Directory.GetFiles(m_Dir).Select(Path.GetFileName).OrderBy(n => n));
        }

        [Fact]
        public void Analysis_ReportsAFileThatIsNotASignature()
        {
            string signature = SignedFile(false);
            FileData_CoSign.Initialize(false, false, new X509Certificate2Collection(Two));
            using (Wizard<FileData_CoSign> wizard = Start(Properties.Resources.WizardConfig_CoSign,
                new FileData_CoSign(Guid.NewGuid(), signature, 0, "", false, "")))
            {
                Next(wizard);   // Files
                // Overwrites the file after the Files page but before Analysis reads it, so
                // analysis meets content that is not a signature.
                File.WriteAllText(signature, "not a signature");
                UiDriver.Click(wizard.NextButton);   // Analysis
                UiDriver.WaitUntil(() => wizard.Engine.ActivePage is CoSign_Signs);
                FileData_CoSign task = wizard.Engine.Context.Tasks[0];
                Assert.Equal(ProceedState.Error, task.Result.State);
                TextBox info = UiDriver.Find<TextBox>(wizard.Engine.ActivePage, "textBox_Info");
                DataGridView grid = UiDriver.Find<DataGridView>(wizard.Engine.ActivePage, "dataGridView");
                // Clearing the selection and selecting the one row forces a selection change,
                // after which the info box must show the task's error.
                grid.ClearSelection();
                grid.Rows[0].Selected = true;
                Assert.Equal(task.Result.Message, info.Text);
                // The only row is the file itself; no signature rows appear for an unreadable
                // file.
                Assert.Equal(1, grid.Rows.Count);
            }
        }
    }
}
