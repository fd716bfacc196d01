/*
 * Signs files through the Sign wizard and checks the results both with openssl cms -verify against
 * the test CA and with the Verify wizard, stepping each wizard page by page with UiDriver. Sign
 * drives a Sign wizard to its results page and returns it still open. OpenVerify and Verify take a
 * Verify wizard up to its signatures grid. Der and OpenSslVerify read signature files in binary
 * DER or Base64. FileData_Sign keeps its options in static members, so the constructor resets them
 * before every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using LordeNix.Wizard;
using Org.BouncyCastle.Asn1.Esf;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X500;
using Org.BouncyCastle.Cms;
using Xunit;

namespace LordeNix.Tests
{
    public class SignVerifyTests : IDisposable
    {
        /// <summary>
        /// A per-instance temporary folder, made unique by the GUID. It is created in the
        /// constructor and deleted with all its files in Dispose.
        /// </summary>
        readonly string m_Dir = Path.Combine(Path.GetTempPath(), "lordenix-sign-" + Guid.NewGuid().ToString("N"));

        public SignVerifyTests()
        {
            Directory.CreateDirectory(m_Dir);
            Modals.ClearSettings();
            // These static FileData_Sign options outlive a wizard, so they are set back here
            // before each test.
            FileData_Sign.SignerLocation = false;
            FileData_Sign.CAdES_ConnectionSettings = null;
            FileData_Sign.MessageTimestamp_TSA = null;
            FileData_Sign.SignatureTimestamp_TSA = null;
            FileData_Sign.Zip = false;
        }

        public void Dispose()
        {
            Directory.Delete(m_Dir, true);
        }

        #region Helpers

        /// <summary>
        /// Writes Text to a file named Name in the test folder and returns its full path.
        /// </summary>
        string NewFile(string Name, string Text)
        {
            string path = Path.Combine(m_Dir, Name);
            File.WriteAllText(path, Text);
            return path;
        }

        /// <summary>The Sign wizard as Program -s builds it, stepped to its results page.</summary>
        static Wizard<FileData_Sign> Sign(string[] Files, X509Certificate2Collection Signers, bool Detached, bool Base64, Action<Sign_CAdES> OnCAdES = null)
        {
            WizardContext<FileData_Sign> context = new WizardContext<FileData_Sign>();
            // One sign task per file, and all of them are signed with the same options.
            foreach (string file in Files)
                context.Tasks.Add(new FileData_Sign(Guid.NewGuid(), file, 0, ""));
            // Called before the wizard is built. The checks on the files page show that its Base64
            // and Detached values become the initial checkbox states, with the attached box being
            // the inverse of Detached.
            FileData_Sign.Initialize(Base64, Detached, Signers);
            // Start page 1 skips the greeting page, so the wizard opens on Sign_Files.
            Wizard<FileData_Sign> wizard = new Wizard<FileData_Sign>(Properties.Resources.WizardConfig_Sign, context, 1, true, Properties.Resources.fj_logo);
            wizard.Show();
            Application.DoEvents();
            Assert.IsType<Sign_Files>(wizard.Engine.ActivePage);
            Assert.Equal(!Detached, UiDriver.Find<CheckBox>(wizard, "checkBox_Attached").Checked);
            Assert.Equal(Base64, UiDriver.Find<CheckBox>(wizard, "m_CheckBox_Base64").Checked);
            // The page order is files, certificates, CAdES, proceed and results. Each step asserts
            // its page, so a change in the order fails at the step where it happens.
            UiDriver.Click(wizard.NextButton);
            Assert.IsType<Sign_Certificates>(wizard.Engine.ActivePage);
            UiDriver.Click(wizard.NextButton);
            Sign_CAdES cades = Assert.IsType<Sign_CAdES>(wizard.Engine.ActivePage);
            // The optional hook sets CAdES-page options while the wizard is still on that page.
            OnCAdES?.Invoke(cades);
            UiDriver.Click(wizard.NextButton);
            Assert.IsType<Sign_Proceed>(wizard.Engine.ActivePage);
            UiDriver.Click(wizard.NextButton);
            // The test waits for the results page instead of asserting it at once. Every task must
            // then be OK, and its result message is used as the failure text.
            UiDriver.WaitFor(() => wizard.Engine.ActivePage is Sign_Results);
            Assert.All(context.Tasks, t => Assert.True(t.Result.State == ProceedState.OK, t.Result.Message));
            // The wizard is returned still open, and the callers dispose it.
            return wizard;
        }

        /// <summary>The Verify wizard as Program -v builds it, on its files page.</summary>
        static Wizard<FileData_Verify> OpenVerify(params string[] Files)
        {
            WizardContext<FileData_Verify> context = new WizardContext<FileData_Verify>();
            // Each file's detached flag comes from CryptoRoutines.IsDetached applied to that file.
            foreach (string file in Files)
                context.Tasks.Add(new FileData_Verify(Guid.NewGuid(), file, 0, "", CryptoRoutines.IsDetached(file), false));
            // The certificate-check option comes from the settings, which the constructor cleared.
            FileData_Verify.Initialize(Settings.Load().CheckCertificatesVerify);
            Wizard<FileData_Verify> wizard = new Wizard<FileData_Verify>(Properties.Resources.WizardConfig_Verify, context, 1, true, Properties.Resources.fj_logo);
            wizard.Show();
            Application.DoEvents();
            Assert.IsType<Verify_Files>(wizard.Engine.ActivePage);
            return wizard;
        }

        /// <summary>Steps a Verify wizard from its files page to the signatures page; returns (file or signer, sign status) per row.</summary>
        static List<Tuple<string, string>> Verify(Wizard<FileData_Verify> Wizard)
        {
            // Moves from the files page to the proceed page. The next click runs the verification,
            // and the test waits for the signatures page.
            UiDriver.Click(Wizard.NextButton);
            Assert.IsType<Verify_Proceed>(Wizard.Engine.ActivePage);
            UiDriver.Click(Wizard.NextButton);
            UiDriver.WaitFor(() => Wizard.Engine.ActivePage is Verify_Certificates);
            DataGridView grid = UiDriver.Find<DataGridView>(Wizard.Engine.ActivePage, "dataGridView");
            // One tuple per grid row. The callers expect each signature file's row to be followed
            // by one row per signer.
            return grid.Rows.Cast<DataGridViewRow>().Select(r => Tuple.Create((string)r.Cells["Column_FileSign"].Value, (string)r.Cells["Column_SignStatus"].Value)).ToList();
        }

        /// <summary>
        /// Base64 files hold the DER as text, so they are decoded; binary files are read as they
        /// are.
        /// </summary>
        static byte[] Der(string SignatureFile, bool Base64)
        {
            return Base64 ? Convert.FromBase64String(File.ReadAllText(SignatureFile)) : File.ReadAllBytes(SignatureFile);
        }

        /// <summary>openssl cms -verify with the test CA; returns the content it outputs.</summary>
        byte[] OpenSslVerify(string SignatureFile, bool Base64, string Content)
        {
            // Fresh names on every call, so verifying several files in a row never reuses a DER or
            // output file.
            string der = Path.Combine(m_Dir, Guid.NewGuid().ToString("N") + ".der"), output = der + ".out";
            File.WriteAllBytes(der, Der(SignatureFile, Base64));
            string arguments = string.Format("cms -verify -inform DER -in \"{0}\" -CAfile \"{1}\" -purpose any -out \"{2}\"", der, Path.Combine(UiDriver.TestDir, "ca.pem"), output);
            // For a detached signature the content file is passed with -binary, so openssl checks
            // the signature against it. For an attached signature the content comes from the
            // signature itself.
            if (Content != null)
                arguments += string.Format(" -binary -content \"{0}\"", Content);
            UiDriver.OpenSsl(arguments);
            // The returned bytes are what openssl wrote to the output file, and the callers
            // compare them with the signed file.
            return File.ReadAllBytes(output);
        }

        #endregion

        /// <summary>
        /// Runs all four combinations of detached and Base64.
        /// </summary>
        [Theory]
        [InlineData(false, false)]
        [InlineData(false, true)]
        [InlineData(true, false)]
        [InlineData(true, true)]
        public void Sign_TwoFilesWithOneThenTwoSigners_OpenSslAndVerifyWizardAcceptThem(bool Detached, bool Base64)
        {
            // Each combination runs two rounds, first with one signer and then with two signers.
            foreach (string[] signers in new[] { new[] { "Test User One" }, new[] { "Test User One", "Test User Two" } })
            {
                // The signer count is part of each file name, so round two does not overwrite
                // round one's files. The second file contains a NUL character.
                string[] files = { NewFile("a" + signers.Length + ".txt", "first file\n"), NewFile("b" + signers.Length + ".bin", "second\0file") };
                using (Wizard<FileData_Sign> wizard = Sign(files, UiDriver.Certificates(signers), Detached, Base64))
                {
                    Assert.All(wizard.Engine.Context.Tasks, t => Assert.True(ProceedState.OK == t.Result.State, t.Result.Message));
                    Assert.Equal(files.Select(f => f + ".sig"), wizard.Engine.Context.Tasks.Select(t => t.OutputFile));
                }
                foreach (string file in files)
                {
                    // Each signature must verify in openssl and yield exactly the signed bytes. It
                    // must also carry one signer info per signer.
                    Assert.Equal(File.ReadAllBytes(file), OpenSslVerify(file + ".sig", Base64, Detached ? file : null));
                    Assert.Equal(signers.Length, new CmsSignedData(Der(file + ".sig", Base64)).GetSignerInfos().Count);
                }
                // Attached signatures carry their content, so the originals are removed and the
                // Verify wizard has to work from the signature files alone.
                if (!Detached)
                    foreach (string file in files)
                        File.Delete(file);
                using (Wizard<FileData_Verify> wizard = OpenVerify(files.Select(f => f + ".sig").ToArray()))
                {
                    List<Tuple<string, string>> rows = Verify(wizard);
                    foreach (string file in files)
                    {
                        // Finds the row of the signature file. The rows after it, one per signer,
                        // must name exactly those signers in any order, and each must show the
                        // sign-OK text.
                        int at = rows.FindIndex(r => r.Item1 == file + ".sig");
                        Assert.Equal(signers.OrderBy(s => s), rows.Skip(at + 1).Take(signers.Length).Select(r => r.Item1).OrderBy(s => s));
                        Assert.All(rows.Skip(at + 1).Take(signers.Length), r => Assert.Equal(Properties.Resources.Text_SignOK, r.Item2));
                    }
                }
                // Attached: the originals were deleted, and Verify's save-content option wrote them back.
                Assert.Equal("first file\n", File.ReadAllText(files[0]));
                Assert.Equal("second\0file", File.ReadAllText(files[1]));
            }
        }

        [Fact]
        public void Verify_FileChangedAfterSigning_ShowsTheSignatureInvalid()
        {
            // The file is signed detached and then rewritten, so the signature no longer matches
            // the content.
            string file = NewFile("changed.txt", "original");
            Sign(new[] { file }, UiDriver.Certificates("Test User One"), true, false).Dispose();
            File.WriteAllText(file, "changed!");
            using (Wizard<FileData_Verify> wizard = OpenVerify(file + ".sig"))
            {
                List<Tuple<string, string>> rows = Verify(wizard);
                // Row 0 is the signature file and row 1 is its signer, which must show the error
                // text. The results page must show the same error.
                Assert.Equal(Tuple.Create("Test User One", Properties.Resources.Text_Error), rows[1]);
                UiDriver.Click(wizard.NextButton);
                DataGridView results = UiDriver.Find<DataGridView>(Assert.IsType<Verify_Results>(wizard.Engine.ActivePage), "dataGridView");
                Assert.Equal(Properties.Resources.Text_Error, results.Rows[0].Cells["Column_Result"].Value);
            }
        }

        [Fact]
        public void VerifyResults_ValidSignaturesWithUncheckedCertificates_AreNotErrors_AndSucceedAfterCheckAll()
        {
            // Two files are signed detached by one signer and then verified together.
            string[] files = { NewFile("one.txt", "one"), NewFile("two.txt", "two") };
            Sign(files, UiDriver.Certificates("Test User One"), true, false).Dispose();
            using (Wizard<FileData_Verify> wizard = OpenVerify(files.Select(f => f + ".sig").ToArray()))
            {
                Verify(wizard);
                // The first pass expects the unchecked-certificate text on every results row.
                // After going back and pressing Check All, the second pass expects success on
                // every row. The Check All at the end of the second pass is not checked.
                foreach (string expected in new[] { "Сертификат не проверен", Properties.Resources.Text_Success })
                {
                    UiDriver.Click(wizard.NextButton);
                    DataGridView results = UiDriver.Find<DataGridView>(Assert.IsType<Verify_Results>(wizard.Engine.ActivePage), "dataGridView");
                    Assert.All(results.Rows.Cast<DataGridViewRow>(), r => Assert.Equal(expected, r.Cells["Column_Result"].Value));
                    UiDriver.Click(wizard.PrevButton);
                    UiDriver.Click(UiDriver.Find(Assert.IsType<Verify_Certificates>(wizard.Engine.ActivePage), "button_CheckAll"));
                }
            }
        }

        [Fact]
        public void Verify_DetachedSignatureWithoutItsSourceFile_IsReportedAndStaysOnTheFilesPage()
        {
            // The source of a detached signature is deleted before verifying.
            string file = NewFile("lost.txt", "content");
            Sign(new[] { file }, UiDriver.Certificates("Test User One"), true, false).Dispose();
            File.Delete(file);
            using (Wizard<FileData_Verify> wizard = OpenVerify(file + ".sig"))
            {
                using (Modals modals = new Modals())
                {
                    // Next on the files page must raise exactly one message, the
                    // source-file-not-set text, and the wizard must stay on the files page.
                    UiDriver.Click(wizard.NextButton);
                    Assert.Equal(new[] { Properties.Resources.Text_SourceFileNotSet }, modals.Messages);
                }
                Assert.IsType<Verify_Files>(wizard.Engine.ActivePage);
            }
        }

        [Fact]
        public void Sign_SignerLocationTypedOnSignCAdES_IsASignedAttribute()
        {
            string file = NewFile("located.txt", "here");
            Sign(new[] { file }, UiDriver.Certificates("Test User One"), false, false, cades =>
            {
                // Ticking the signer location group and pressing Edit opens GetSignerLocation.
                // AnswerEach fills in the country, the locality and one postal line there.
                UiDriver.Find<SPS.UI.CollapsableGroupBox_CheckBox>(cades, "collapsableGroupBox_CheckBox_SignerLocation").Checked = true;
                using (UiDriver.AnswerEach<LordeNix.Wizard.Sign.GetSignerLocation>(dialog =>
                {
                    UiDriver.Find<TextBox>(dialog, "textBox_Country").Text = "DE";
                    UiDriver.Find<TextBox>(dialog, "textBox_Locality").Text = "Berlin";
                    UiDriver.Find<TextBox>(dialog, "textBox_PostalAddress_2").Text = "Street 1";
                    UiDriver.Click(UiDriver.Find<Button>(dialog, "button_OK"));
                }))
                    UiDriver.Click(UiDriver.Find<Button>(cades, "button_EditSignerLocation"));
                // The page shows the three parts joined by a semicolon and a space.
                Assert.Equal("DE; Berlin; Street 1", UiDriver.Find<TextBox>(cades, "textBox_SignerLocation").Text);
            }).Dispose();
            // The static SignedAttibutesPreprocess hook must be null once signing is over.
            Assert.Null(SPS.Crypto.CMS.SignedAttibutesPreprocess);
            // Checks only that openssl accepts the attached signature; its output is not compared.
            OpenSslVerify(file + ".sig", false, null);
            SignerInformation signer = new CmsSignedData(File.ReadAllBytes(file + ".sig")).GetSignerInfos().GetSigners().Cast<SignerInformation>().Single();
            // The signer location is read back with BouncyCastle from the signed attributes, so it
            // is covered by the signature.
            Org.BouncyCastle.Asn1.Cms.Attribute attribute = signer.SignedAttributes[PkcsObjectIdentifiers.IdAAEtsSignerLocation];
            SignerLocation location = SignerLocation.GetInstance(attribute.AttrValues[0]);
            // The attribute type is also compared with the dotted OID literal, separately from the
            // library constant used to find it.
            Assert.Equal("1.2.840.113549.1.9.16.2.17", attribute.AttrType.Id);
            Assert.Equal("DE", location.Country.GetString());
            Assert.Equal("Berlin", location.Locality.GetString());
            // The postal address must hold a single line.
            Assert.Equal(new[] { "Street 1" }, location.PostalAddress.ToArray().Select(a => DirectoryString.GetInstance(a).GetString()));
        }

        [Fact]
        public void SignResults_EncryptOption_RelaunchesWithMinusEAndTheSignedFiles_WhichOpenTheEncryptWizard()
        {
            string[] files = { NewFile("to encrypt 1.txt", "one"), NewFile("to encrypt 2.txt", "two") };
            string[] arguments;
            using (Wizard<FileData_Sign> wizard = Sign(files, UiDriver.Certificates("Test User One"), false, false))
            {
                // Ticking the encrypt option sets ApplicationKey to "-e", and unticking it sets
                // ApplicationKey back to an empty string.
                CheckBox encrypt = UiDriver.Find<CheckBox>(wizard.Engine.ActivePage, "checkBox_Encrypt");
                encrypt.Checked = true;
                Assert.Equal("-e", wizard.ApplicationKey);
                // PostClosing starts LordeNix.exe with ApplicationKey and the quoted outputs of the OK tasks.
                arguments = new[] { wizard.ApplicationKey }.Concat(wizard.Engine.Context.Tasks.Where(t => t.Result.State == ProceedState.OK).Select(t => t.OutputFile)).ToArray();
                encrypt.Checked = false;
                Assert.Equal("", wizard.ApplicationKey);
            }
            Assert.Equal(files.Select(f => f + ".sig"), arguments.Skip(1));

            // Program's -e path with those arguments.
            IEnumerable<string> inputFiles = (IEnumerable<string>)typeof(Program).GetMethod("GetFiles", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { arguments });
            WizardContext<FileData_Encrypt> context = new WizardContext<FileData_Encrypt>();
            foreach (string file in inputFiles)
                context.Tasks.Add(new FileData_Encrypt(Guid.NewGuid(), file, 0, ""));
            using (Wizard<FileData_Encrypt> wizard = new Wizard<FileData_Encrypt>(Properties.Resources.WizardConfig_Encrypt, context, 1, true, Properties.Resources.fj_logo))
            {
                wizard.Show();
                Application.DoEvents();
                Encrypt_Files page = Assert.IsType<Encrypt_Files>(wizard.Engine.ActivePage);
                // The encrypt wizard's files grid must list the signature files in order.
                Assert.Equal(files.Select(f => f + ".sig"), UiDriver.Find<FilesGrid>(page, "filesGrid").FileEntries.Select(e => e.InputFile));
            }
        }

        [Fact]
        public void SignResults_DetachedSignatures_OfferNoEncryption()
        {
            string file = NewFile("detached.txt", "d");
            // A detached run's results page must contain no control named checkBox_Encrypt at any
            // depth.
            using (Wizard<FileData_Sign> wizard = Sign(new[] { file }, UiDriver.Certificates("Test User One"), true, false))
                Assert.Empty(wizard.Engine.ActivePage.Controls.Find("checkBox_Encrypt", true));
        }
    }
}
