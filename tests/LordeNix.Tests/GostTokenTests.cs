/*
 * Tests GOST token signing end to end. It covers the Sign wizard with its PIN prompts, the Verify
 * wizard on the signatures produced, the token mode of the Sign_Certificates page and its
 * Properties window. It also calls CryptoRoutines.Sign directly on the token path. The UI tests
 * build the Sign wizard over fresh temp files and add the token certificate by answering its
 * picker. They answer each EnterPin prompt from a list of PINs via UiDriver.AnswerEach.
 * FileData_Sign keeps its settings in statics, so the constructor resets the time-stamp ones
 * before every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using LordeNix.Wizard;
using SPS.Crypto;
using SPS.UI.WinForms.CertificateStore;
using Xunit;

namespace LordeNix.Tests
{
    public class GostTokenTests
    {
        public GostTokenTests()
        {
            Modals.ClearSettings();
            // Time stamps chosen by an earlier Sign run stay in these statics; token mode refuses them.
            FileData_Sign.CAdES_ConnectionSettings = null;
            FileData_Sign.MessageTimestamp_TSA = null;
            FileData_Sign.SignatureTimestamp_TSA = null;
        }

        static string[] MakeFiles(string dir, int count)
        {
            Directory.CreateDirectory(dir);
            // Files are numbered from 1, and each holds its own number. The verify test later
            // compares files[i] with content i + 1.
            return Enumerable.Range(1, count).Select(i =>
            {
                string file = Path.Combine(dir, "file" + i + ".txt");
                File.WriteAllText(file, "GOST token content " + i);
                return file;
            }).ToArray();
        }

        // The Sign wizard as Program.cs starts it for -s, shown on its files page.
        static Wizard<FileData_Sign> SignWizard(IEnumerable<string> files)
        {
            WizardContext<FileData_Sign> context = new WizardContext<FileData_Sign>();
            foreach (string file in files)
                context.Tasks.Add(new FileData_Sign(Guid.NewGuid(), file, 0, ""));
            // The second argument is the inverse of AttachedSign, so it is true when signatures
            // are to be detached.
            FileData_Sign.Initialize(Settings.Load().Base64Sign, !Settings.Load().AttachedSign, Settings.Load().DefaultCertificatesSign);
            Wizard<FileData_Sign> wizard = new Wizard<FileData_Sign>(Properties.Resources.WizardConfig_Sign, context, 1, true, Properties.Resources.fj_logo);
            wizard.Show();
            Application.DoEvents();
            return wizard;
        }

        // Adds the token certificate on Sign_Certificates through the token button and its picker.
        static void AddTokenCertificate(Control page)
        {
            // Each CertificateStoreTokenGost that opens while the returned handle lives is
            // answered. The answer selects the first grid row, so the token must list at least one
            // certificate, and then accepts.
            using (UiDriver.AnswerEach<CertificateStoreTokenGost>(store =>
            {
                CertificatesGrid grid = store.Controls.OfType<CertificatesGrid>().Single();
                grid.dataGridView.Rows[0].Selected = true;
                store.AcceptButton.PerformClick();
            }))
                UiDriver.Click(UiDriver.Find<Button>(page, "button_AddFromTokenGost"));
        }

        // Signs files in the Sign wizard with the token certificate; pins[i] answers the i-th PIN prompt (null cancels it).
        // Returns whether each prompt said the previous PIN was wrong; states gets each file's result.
        static List<bool> SignWithToken(string[] files, bool detached, out ProceedState[] states, params string[] pins)
        {
            List<bool> repeats = new List<bool>();
            using (Wizard<FileData_Sign> wizard = SignWizard(files))
            {
                // The page offers an attached box, so detached is passed inverted.
                UiDriver.Find<CheckBox>(wizard, "checkBox_Attached").Checked = !detached;
                UiDriver.Click(wizard.NextButton);
                Assert.IsType<Sign_Certificates>(wizard.Engine.ActivePage);
                AddTokenCertificate(wizard.Engine.ActivePage);
                UiDriver.Click(wizard.NextButton);
                // Leaving the certificates page with the token certificate must have switched the
                // static signing mode to token mode.
                Assert.True(FileData_Sign.TokenGostMode);
                Assert.IsType<Sign_Proceed>(wizard.Engine.ActivePage);

                using (UiDriver.AnswerEach<EnterPin>(prompt =>
                {
                    // Records whether the prompt shows the wrong-PIN label, then answers with the
                    // PIN at the same position. A prompt beyond the end of pins throws
                    // IndexOutOfRangeException.
                    repeats.Add(UiDriver.Find<Label>(prompt, "label_WrongPin").Visible);
                    string pin = pins[repeats.Count - 1];
                    UiDriver.Find<TextBox>(prompt, "textBox_Pin").Text = pin;
                    UiDriver.Find<Button>(prompt, pin == null ? "button_Cancel" : "button_OK").PerformClick();
                }))
                {
                    UiDriver.Click(wizard.NextButton);
                    // Waits until signing over all files has finished and the results page is
                    // shown.
                    UiDriver.WaitFor(() => wizard.Engine.ActivePage is Sign_Results);
                }
                // Read before the wizard is disposed, in the order the files were given.
                states = wizard.Engine.Context.Tasks.Select(t => t.Result.State).ToArray();
            }
            return repeats;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SignWizard_TokenMode_AsksThePinAgainAfterAWrongOne_AndVerifyShowsTheSignaturesValid(bool detached)
        {
            string[] files = MakeFiles(Path.Combine(Path.GetTempPath(), "gost-sign-" + Guid.NewGuid()), 2);
            // Two files, three prompts. The first prompt is fresh and gets 0000. That PIN is
            // rejected, so the second prompt shows the wrong-PIN label and gets 1234, which signs
            // the first file. The third prompt, for the second file, is fresh again.
            Assert.Equal(new[] { false, true, false }, SignWithToken(files, detached, out _, "0000", "1234", "1234"));
            // Verifying an attached signature writes its content back to the original's name.
            if (!detached)
                foreach (string file in files)
                    File.Delete(file);

            WizardContext<FileData_Verify> context = new WizardContext<FileData_Verify>();
            foreach (string file in files)
                context.Tasks.Add(new FileData_Verify(Guid.NewGuid(), file + ".sig", 0, "", CryptoRoutines.IsDetached(file + ".sig"), false));
            FileData_Verify.Initialize(Settings.Load().CheckCertificatesVerify);
            using (Wizard<FileData_Verify> wizard = new Wizard<FileData_Verify>(Properties.Resources.WizardConfig_Verify, context, 1, true, Properties.Resources.fj_logo))
            {
                wizard.Show();
                Application.DoEvents();
                UiDriver.Click(wizard.NextButton);
                // Two Next clicks lead from the start to Verify_Certificates, which appears only
                // after processing, hence the wait.
                UiDriver.Click(wizard.NextButton);
                UiDriver.WaitFor(() => wizard.Engine.ActivePage is Verify_Certificates);
                DataGridView grid = UiDriver.Find<DataGridView>(wizard.Engine.ActivePage, "dataGridView");
                // Only rows tagged with a CMS.Signature are signatures. Exactly one is expected
                // per signed file.
                List<DataGridViewRow> signatures = grid.Rows.Cast<DataGridViewRow>().Where(r => r.Tag is CMS.Signature).ToList();
                Assert.Equal(2, signatures.Count);
                // GOST R 34.11-94 digest with a GOST R 34.10-2001 key.
                Assert.Equal("1.2.643.2.2.19", context.Tasks[0].Certificates[0].PublicKey.Oid.Value);
                foreach (DataGridViewRow row in signatures)
                {
                    Assert.Equal("1.2.643.2.2.9", ((CMS.Signature)row.Tag).HashAlgorithmOID);
                    Assert.Equal(Properties.Resources.Text_SignOK, row.Cells["Column_SignStatus"].Value);
                }
            }
            // The content must be intact after verifying. In the attached case this proves that
            // Verify recreated the deleted originals.
            for (int i = 0; i < files.Length; i++)
                Assert.Equal("GOST token content " + (i + 1), File.ReadAllText(files[i]));
        }

        [Fact]
        public void SignWizard_TokenMode_CancellingThePin_SkipsThatFileOnly_AndLeavesNoSignature()
        {
            string[] files = MakeFiles(Path.Combine(Path.GetTempPath(), "gost-cancel-" + Guid.NewGuid()), 2);
            // A null first PIN cancels the first file's prompt. The second prompt is fresh rather
            // than a repeat, and its PIN signs the second file.
            Assert.Equal(new[] { false, false }, SignWithToken(files, false, out ProceedState[] states, null, "1234"));
            // Cancelling aborts only that file; the other still signs, and no signature file is
            // left for the cancelled one.
            Assert.Equal(new[] { ProceedState.Abort, ProceedState.OK }, states);
            Assert.False(File.Exists(files[0] + ".sig"));
            Assert.True(File.Exists(files[1] + ".sig"));
        }

        [Fact]
        public void SignCertificates_TokenCertificate_SwitchesThePageToTokenMode_UntilRemoved()
        {
            using (Wizard<FileData_Sign> wizard = SignWizard(MakeFiles(Path.Combine(Path.GetTempPath(), "gost-mode-" + Guid.NewGuid()), 1)))
            {
                UiDriver.Click(wizard.NextButton);
                Control page = wizard.Engine.ActivePage;
                // Whole chain is chosen before adding the token certificate, so the test can see
                // adding it switch the choice away.
                UiDriver.Find<RadioButton>(page, "radioButton_Include_WholeChain").Checked = true;
                AddTokenCertificate(page);
                // The token cannot build a chain, and store certificates cannot join a token one.
                Assert.False(UiDriver.Find<RadioButton>(page, "radioButton_Include_WholeChain").Enabled);
                Assert.True(UiDriver.Find<RadioButton>(page, "radioButton_Include_EndCertOnly").Checked);
                Assert.False(UiDriver.Find<Button>(page, "button_AddFromStore").Enabled);

                // Removing all certificates leaves token mode and enables both controls again.
                UiDriver.Click(UiDriver.Find<Button>(page, "button_RemoveAll"));
                Assert.True(UiDriver.Find<Button>(page, "button_AddFromStore").Enabled);
                Assert.True(UiDriver.Find<RadioButton>(page, "radioButton_Include_WholeChain").Enabled);
            }
        }

        // The token path as Sign_Proceed calls it, with the PIN callback answering at once.
        static byte[] SignWithTokenPath(byte[] content, X509IncludeOption includeOption)
        {
            // The HashDataStream wraps the content with an empty certificate collection.
            using (HashDataStream input = new HashDataStream(new MemoryStream(content), new X509Certificate2Collection()))
            using (MemoryStream output = new MemoryStream())
            {
                // The PIN callback ignores the serial and the repeat flag and always returns the
                // same PIN.
                CryptoRoutines.Sign(input, output, true, TokenGost.GetCertificates(), includeOption, null, null, null, null, true, (serial, repeat) => "1234");
                return output.ToArray();
            }
        }

        [Fact]
        public void TokenSign_WithoutCertificates_VerifiesOnlyTheSignedContent_AndRefusesAWholeChain()
        {
            byte[] content = Encoding.UTF8.GetBytes("GOST token content");
            // Signed with IncludeOption.None, the message must carry no certificates, so
            // verification needs the certificate passed in separately.
            byte[] message = SignWithTokenPath(content, X509IncludeOption.None);
            X509Certificate2 certificate = TokenGost.GetCertificates()[0];
            foreach (bool tampered in new[] { false, true })
            {
                byte[] data = tampered ? Encoding.UTF8.GetBytes("GOST token content!") : content;
                // The content is given as a separate stream. On the second pass it has one extra
                // character, which must make verification throw.
                CryptoRoutines.OpenSignedMessage(new MemoryStream(message), new MemoryStream(data), null, out HCRYPTMSG msg, out List<X509IssuerSerial> issuerSerials,
                    out X509Certificate2Collection certificates, out List<CMS.Signature> signatures, out _, null);
                Assert.Empty(certificates);
                Action verify = () => CMS.VerifySignature(msg, signatures.Single(), certificate);
                if (tampered)
                    Assert.ThrowsAny<Exception>(verify);
                else
                    verify();
            }
            // Asking the token path for the whole chain fails, and the error message names
            // IncludeOption.
            Assert.Contains("IncludeOption", Assert.ThrowsAny<Exception>(() => SignWithTokenPath(content, X509IncludeOption.WholeChain)).Message);
        }

        // Clicks Properties on Sign_Certificates for the selected certificate and returns what the details window shows.
        static string ShowProperties(Control page)
        {
            string shown = null;
            // Answers every form while active but uses only one with a read-only multiline
            // TextBox, the details window. Other forms are left alone. If no such window appears,
            // shown stays null.
            using (UiDriver.AnswerEach<Form>(form =>
            {
                TextBox box = form.Controls.OfType<TextBox>().SingleOrDefault(b => b.ReadOnly && b.Multiline);
                if (box == null)
                    return;
                shown = form.Text + "\n" + box.Text;
                form.Close();
            }))
                UiDriver.Click(UiDriver.Find<Button>(page, "button_Properties"));
            return shown;
        }

        static void AssertShowsFields(string shown, X509Certificate2 certificate)
        {
            Assert.NotNull(shown);
            // The dates are formatted with the current culture's ToString, so the window must use
            // the same format.
            foreach (string field in new[] { certificate.Subject, certificate.Issuer, certificate.SerialNumber, certificate.Thumbprint, certificate.NotBefore.ToString(), certificate.NotAfter.ToString() })
                Assert.Contains(field, shown);
        }

        [Fact]
        public void SignCertificates_Properties_ShowsTheGostAndTheRsaCertificatesFields()
        {
            using (Wizard<FileData_Sign> wizard = SignWizard(MakeFiles(Path.Combine(Path.GetTempPath(), "gost-details-" + Guid.NewGuid()), 1)))
            {
                UiDriver.Click(wizard.NextButton);
                Control page = wizard.Engine.ActivePage;
                AddTokenCertificate(page);
                // The details are checked first for the token certificate and then, after removing
                // it, for an RSA certificate from the store.
                AssertShowsFields(ShowProperties(page), TokenGost.GetCertificates()[0]);

                UiDriver.Click(UiDriver.Find<Button>(page, "button_RemoveAll"));
                X509Certificate2 rsa = null;
                using (UiDriver.AnswerEach<CertificateStore>(store =>
                {
                    CertificatesGrid grid = store.Controls.OfType<CertificatesGrid>().Single();
                    // Takes the first row whose subject contains Test User One. First throws if
                    // the store has no such certificate.
                    DataGridViewRow row = grid.dataGridView.Rows.Cast<DataGridViewRow>().First(r => grid.GetCertificate(r).Subject.Contains("Test User One"));
                    rsa = grid.GetCertificate(row);
                    grid.SelectRow(row);
                    store.AcceptButton.PerformClick();
                }))
                    UiDriver.Click(UiDriver.Find<Button>(page, "button_AddFromStore"));
                AssertShowsFields(ShowProperties(page), rsa);
            }
        }
    }
}
