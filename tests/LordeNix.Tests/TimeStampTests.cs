/*
 * Signs a file through the Sign wizard while local TSA processes answer time-stamp requests. It
 * then reads the stamps out of the signed file with BouncyCastle and checks each one with openssl
 * ts -verify against the data it covers. SignWizard, GoToCAdESPage and SignTask walk the wizard to
 * the CAdES page, let a test tick stamp services or type a CAdES address, and finish on the
 * results page. VerifyWizard and VerifyRows walk the Verify wizard to its signature tree. Each Tsa
 * is a mono process on a free loopback port and is killed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using LordeNix.Wizard;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Utilities.Encoders;
using SPS.Crypto;
using SPS.UI;
using Xunit;

namespace LordeNix.Tests
{
    /// <summary>
    /// Time stamps: message, signature and CAdES stamps fetched from TSA stand-ins while signing
    /// through the Sign wizard, listed by the Verify wizard and shown by TimeStampInfo.
    /// </summary>
    public class TimeStampTests : IDisposable
    {
        /// <summary>
        /// These are the unsigned attribute types for the message, signature and CAdES stamps.
        /// Tokens looks up the stamps by these strings.
        /// </summary>
        const string MessageStampOid = "1.2.840.113549.1.9.16.2.20";
        const string SignatureStampOid = "1.2.840.113549.1.9.16.2.14";
        const string CAdESStampOid = "1.2.840.113549.1.9.16.2.25";

        /// <summary>
        /// A unique temporary folder for data.txt, the signed output, the token files and
        /// value.bin. It is removed in Dispose.
        /// </summary>
        readonly string m_Folder = Path.Combine(Path.GetTempPath(), "lordenix-ts-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Every TSA process started by the test, so that Dispose can stop all of them.
        /// </summary>
        readonly List<Tsa> m_Servers = new List<Tsa>();

        public TimeStampTests()
        {
            Directory.CreateDirectory(m_Folder);
            Modals.ClearSettings();
        }

        /// <summary>
        /// The servers are stopped first, then the settings are cleared and the folder is deleted.
        /// </summary>
        public void Dispose()
        {
            foreach (Tsa tsa in m_Servers)
                tsa.Dispose();
            Modals.ClearSettings();
            Directory.Delete(m_Folder, true);
        }

        #region Jobs

        [Fact]
        public void Sign_WithMessageStamp_GivesAStampOverTheContent()
        {
            // Registers one TSA in the settings under "TSA One" and ticks it for the message stamp
            // only.
            AddTsa("TSA One", null);
            string signed = SignFile(page => Tick(page, "tsa_View_MessageTimestamp", "TSA One"));

            SignerInformation signer = SingleSigner(signed);
            // No signature stamp may be present. Exactly one message stamp must exist, and it must
            // verify against data.txt, the signed content.
            Assert.Null(signer.UnsignedAttributes[new Org.BouncyCastle.Asn1.DerObjectIdentifier(SignatureStampOid)]);
            OpensslVerify(Tokens(signer, MessageStampOid).Single(), "-data", Content);
        }

        [Fact]
        public void Sign_WithSignatureStamp_GivesAStampOverTheSignatureValue()
        {
            AddTsa("TSA One", null);
            string signed = SignFile(page => Tick(page, "tsa_View_SignatureTimestamp", "TSA One"));

            SignerInformation signer = SingleSigner(signed);
            Assert.Null(signer.UnsignedAttributes[new Org.BouncyCastle.Asn1.DerObjectIdentifier(MessageStampOid)]);
            // A signature stamp covers the signature value, so the signer's signature bytes are
            // written to value.bin and passed to openssl as the data. No message stamp may be
            // present.
            OpensslVerify(Tokens(signer, SignatureStampOid).Single(), "-data", Write("value.bin", signer.GetSignature()));
        }

        [Fact]
        public void Sign_WithBothStampsFromTwoServers_ThenVerifyListsThemAndShowsTheirDetails()
        {
            AddTsa("TSA One", null);
            AddTsa("TSA Two", null);
            string signed = SignFile(page =>
            {
                // Both services are ticked in both views, so two message stamps and two signature
                // stamps are expected, one per server.
                Tick(page, "tsa_View_MessageTimestamp", "TSA One", "TSA Two");
                Tick(page, "tsa_View_SignatureTimestamp", "TSA One", "TSA Two");
            });

            SignerInformation signer = SingleSigner(signed);
            string value = Write("value.bin", signer.GetSignature());
            List<byte[]> messageStamps = Tokens(signer, MessageStampOid), signatureStamps = Tokens(signer, SignatureStampOid);
            Assert.Equal(2, messageStamps.Count);
            Assert.Equal(2, signatureStamps.Count);
            messageStamps.ForEach(t => OpensslVerify(t, "-data", Content));
            signatureStamps.ForEach(t => OpensslVerify(t, "-data", value));

            // The Verify wizard lists the four stamps under the signature, with their kind and time.
            using (Wizard<FileData_Verify> wizard = VerifyWizard(signed))
            {
                List<DataGridViewRow> rows = VerifyRows(wizard);
                // Six rows: the file, its signer, and then the four stamps.
                Assert.Equal(6, rows.Count);
                Assert.Equal("Test User One", rows[1].Cells["Column_FileSign"].Value);
                List<DataGridViewRow> stamps = rows.Skip(2).ToList();
                // The kinds are sorted in ascending order. When picking the tooltip text, the test
                // treats 0x300 as a message stamp and any other kind as a signature stamp.
                Assert.Equal(new uint[] { 0x300, 0x300, 0x500, 0x500 }, stamps.Select(r => ((CMS.Signature)r.Tag).Kind).OrderBy(k => k));
                foreach (DataGridViewRow row in stamps)
                {
                    CMS.TimeStamp stamp = (CMS.TimeStamp)row.Tag;
                    // Each stamp row's tag is a CMS.TimeStamp whose Parent is the same signature
                    // object that is tagged on the signer row.
                    Assert.Same(rows[1].Tag, stamp.Parent);
                    // The stamp time must lie within five minutes of now. The row text is that
                    // time followed by the TSA name in quotes, and the tooltip is the kind's
                    // format string applied to that text.
                    Assert.True(Math.Abs((DateTime.Now - stamp.Time).TotalMinutes) < 5);
                    Assert.Equal(stamp.Time.ToString("dd.MM.yyyy HH:mm:ss") + " - \"LordeNix Test TSA\"", row.Cells["Column_FileSign"].Value);
                    string kind = stamp.Kind == 0x300 ? Properties.Resources.Text_MessageTimeStamp : Properties.Resources.Text_SignatureTimeStamp;
                    Assert.Equal(string.Format(kind, row.Cells["Column_FileSign"].Value), row.Cells["Column_FileSign"].ToolTipText);
                }

                // The details of a stamp, as the stamp's link opens them.
                CMS.TimeStamp first = (CMS.TimeStamp)stamps[0].Tag;
                Dictionary<string, string> details = null;
                // AnswerEach captures the six texts of the TimeStampInfo form and closes it, so
                // ShowTimeStampInfo returns.
                using (UiDriver.AnswerEach<TimeStampInfo>(form =>
                {
                    details = new[] { "textBox_TimeStamp_PolicyID", "textBox_TimeStamp_SerialNumber", "textBox_TimeStamp_Time", "textBox_TimeStamp_HashAlgorithm", "textBox_Service_TSAName", "linkLabel_Service_TSACertificate" }
                        .ToDictionary(n => n, n => UiDriver.Find(form, n).Text);
                    form.Close();
                }))
                    CryptoRoutines.ShowTimeStampInfo(wizard, null, first);
                // The same token is decoded with BouncyCastle to give the expected serial number,
                // time and hash algorithm.
                Org.BouncyCastle.Tsp.TimeStampTokenInfo info = new Org.BouncyCastle.Tsp.TimeStampToken(new CmsSignedData(first.EncodedTimeStamp)).TimeStampInfo;
                Assert.Equal("1.3.6.1.4.1.99999.1.1", details["textBox_TimeStamp_PolicyID"]);
                // The serial number must appear as upper-case hex of its byte array. The time must
                // appear as local time in the same format as the grid.
                Assert.Equal(Hex.ToHexString(info.SerialNumber.ToByteArray()).ToUpperInvariant(), details["textBox_TimeStamp_SerialNumber"]);
                Assert.Equal(info.GenTime.ToLocalTime().ToString("dd.MM.yyyy HH:mm:ss"), details["textBox_TimeStamp_Time"]);
                Assert.Equal(info.MessageImprintAlgOid, details["textBox_TimeStamp_HashAlgorithm"]);
                Assert.Contains("LordeNix Test TSA", details["textBox_Service_TSAName"]);
                Assert.Equal("LordeNix Test TSA", details["linkLabel_Service_TSACertificate"]);
                // VerifyTimeStamp is expected to return null for this stamp.
                Assert.Null(CryptoRoutines.VerifyTimeStamp(first));
            }
        }

        [Fact]
        public void Sign_WithCAdESStamp_AnonymousAndWithBasicCredentials()
        {
            // First pass: a TSA that takes no credentials, with its address typed straight into
            // the CAdES box.
            string anonymous = StartTsa(null);
            string signed = SignFile(page => TypeCAdESAddress(page, anonymous));
            SignerInformation signer = SingleSigner(signed);
            // A CAdES stamp covers the signature value like a signature stamp does, and is
            // verified against value.bin in the same way.
            OpensslVerify(Tokens(signer, CAdESStampOid).Single(), "-data", Write("value.bin", signer.GetSignature()));

            // Basic credentials are entered through the Settings dialog of the CAdES service.
            string basic = StartTsa("alice:secret");
            // Second pass: the TSA requires basic credentials. They are entered in
            // ConnectionSettingsUI, opened by the CAdES Settings button, and the auth type is
            // chosen by its displayed text.
            signed = SignFile(page =>
            {
                TypeCAdESAddress(page, basic);
                using (UiDriver.AnswerEach<ConnectionSettingsUI>(form =>
                {
                    ComboBox authType = UiDriver.Find<ComboBox>(form, "comboBox_Tsp_AuthType");
                    authType.SelectedItem = "Basic";
                    UiDriver.Find(form, "textBox_Tsp_Username").Text = "alice";
                    UiDriver.Find(form, "textBox_Tsp_Password").Text = "secret";
                    UiDriver.Find<Button>(form, "button_OK").PerformClick();
                }))
                    UiDriver.Click(UiDriver.Find(page, "button_CAdES_Settings"));
            });
            signer = SingleSigner(signed);
            OpensslVerify(Tokens(signer, CAdESStampOid).Single(), "-data", Write("value.bin", signer.GetSignature()));

            using (Wizard<FileData_Verify> wizard = VerifyWizard(signed))
            {
                // Row 2, the first row after the signer, is the CAdES stamp. Its kind must be
                // 0x900 and its tooltip must use the CAdES text.
                DataGridViewRow stamp = VerifyRows(wizard)[2];
                Assert.Equal((uint)0x900, ((CMS.Signature)stamp.Tag).Kind);
                Assert.Equal(string.Format(Properties.Resources.Text_CAdESTimeStamp, stamp.Cells["Column_FileSign"].Value), stamp.Cells["Column_FileSign"].ToolTipText);
            }
        }

        #endregion

        #region Rules and error paths

        [Fact]
        public void CoSign_WithCAdES_GivesTheCountersignatureItsStamp()
        {
            // The file is first signed without any stamp. The countersignature is then added
            // directly through CryptoRoutines, outside any wizard, with a CAdES connection to a
            // new TSA.
            string uri = StartTsa(null), signed = SignFile(page => { }), output = signed + ".cosigned";
            HCRYPTMSG message;
            List<System.Security.Cryptography.Xml.X509IssuerSerial> issuerSerials;
            System.Security.Cryptography.X509Certificates.X509Certificate2Collection certificates;
            List<CMS.Signature> signatures;
            SortedDictionary<CMS.Signature, CryptoRoutines.SignatureStatus> status;
            using (Stream input = new FileStream(signed, FileMode.Open, FileAccess.Read))
            using (Stream result = new FileStream(output, FileMode.Create, FileAccess.Write))
            {
                // OpenSignedMessage reads the input to get the message, certificates and
                // signatures. The stream is then rewound so that CoSign reads it from the
                // beginning.
                CryptoRoutines.OpenSignedMessage(input, null, null, out message, out issuerSerials, out certificates, out signatures, out status, null);
                input.Seek(0, SeekOrigin.Begin);
                // The second test user countersigns only the first signature, including the end
                // certificate only.
                CryptoRoutines.CoSign(input, result, null, message, certificates, UiDriver.Certificates("Test User Two"), System.Security.Cryptography.X509Certificates.X509IncludeOption.EndCertOnly,
                    signatures, new List<CMS.Signature> { signatures[0] }, null, null, new ConnectionSettings(uri), null);
            }
            // The countersignature sits under the single outer signer. It must carry one CAdES
            // stamp over its own signature value.
            SignerInformation counter = SingleSigner(output).GetCounterSignatures().GetSigners().Cast<SignerInformation>().Single();
            OpensslVerify(Tokens(counter, CAdESStampOid).Single(), "-data", Write("value.bin", counter.GetSignature()));
        }

        [Fact]
        public void Sign_WithTheTsaStopped_ReportsTheConnectionErrorOnTheResultsPage()
        {
            // The server is registered in the settings and then stopped before signing. The list
            // is cleared so that Dispose does not stop it again.
            AddTsa("TSA One", null);
            m_Servers[0].Dispose();
            m_Servers.Clear();
            string output;
            FileData_Sign task = SignTask(page => Tick(page, "tsa_View_SignatureTimestamp", "TSA One"), out output);

            Assert.Equal(ProceedState.Error, task.Result.State);
            // The message must start with Proceed_Error formatted with an empty argument. No
            // output file may remain, and the earlier delete in SignTask means this check covers
            // only this run.
            Assert.StartsWith(string.Format(Properties.Resources.Proceed_Error, ""), task.Result.Message);
            Assert.False(File.Exists(output));
        }

        [Fact]
        public void Sign_CAdESWithWrongCredentials_ReportsTheRefusal()
        {
            // The TSA requires credentials, but the CAdES address is used without any, so the task
            // must fail with a message containing 401.
            string uri = StartTsa("alice:secret");
            string output;
            FileData_Sign task = SignTask(page => TypeCAdESAddress(page, uri), out output);

            Assert.Equal(ProceedState.Error, task.Result.State);
            Assert.Contains("401", task.Result.Message);
        }

        [Fact]
        public void CAdESPage_RefusesAnInvalidAddress_AndExcludesTheOtherStamps()
        {
            AddTsa("TSA One", null);
            using (Wizard<FileData_Sign> wizard = SignWizard(Write("data.txt", "x")))
            {
                Control page = GoToCAdESPage(wizard);
                TSA_View2 message = UiDriver.Find<TSA_View2>(page, "tsa_View_MessageTimestamp");
                Tick(page, "tsa_View_MessageTimestamp", "TSA One");
                // Turning on CAdES must untick and disable the message stamp view and clear its
                // TSA, even though the view was ticked just before.
                UiDriver.Find<CollapsableGroupBox_CheckBox>(page, "collapsableGroupBox_CheckBox_CAdES").Checked = true;
                Assert.False(message.Checked);
                Assert.False(message.Enabled);
                Assert.Null(message.TSA);

                TextBox address = UiDriver.Find<TextBox>(page, "textBox_CAdES_Address");
                Assert.False(LeaveForNext(address, "http://"));
                Assert.Null(UiDriver.Find(page, "collapsableGroupBox_CheckBox_CAdES").Tag);

                Assert.True(LeaveForNext(address, "127.0.0.1:8080/tsa"));
                Assert.Equal("http://127.0.0.1:8080/tsa", address.Text);
                Assert.Equal("http://127.0.0.1:8080/tsa", ((ConnectionSettings)UiDriver.Find(page, "collapsableGroupBox_CheckBox_CAdES").Tag).Uri);
            }
        }

        [Fact]
        public void StampViews_ListTheTsaSettings_AndChooseTsaFillsTheCAdESAddress()
        {
            AddTsa("TSA One", null);
            string two = AddTsa("TSA Two", null);
            using (Wizard<FileData_Sign> wizard = SignWizard(Write("data.txt", "x")))
            {
                Control page = GoToCAdESPage(wizard);
                // The signature stamp view lists the TSA names from the settings in the order they
                // were added.
                CheckedListBox list = UiDriver.Find<CheckedListBox>(UiDriver.Find(page, "tsa_View_SignatureTimestamp"), "checkedListBox");
                Assert.Equal(new[] { "TSA One", "TSA Two" }, list.Items.Cast<string>());

                UiDriver.Find<CollapsableGroupBox_CheckBox>(page, "collapsableGroupBox_CheckBox_CAdES").Checked = true;
                // ChooseTSA, opened by the Choose button, is answered by picking TSA Two. Its
                // address then fills both the CAdES box and the group's Tag.
                using (UiDriver.AnswerEach<ChooseTSA>(form =>
                {
                    UiDriver.Find<ListBox>(form, "listBox").SelectedItem = "TSA Two";
                    UiDriver.Find<Button>(form, "button_OK").PerformClick();
                }))
                    UiDriver.Click(UiDriver.Find(page, "button_CAdES_Choose"));
                Assert.Equal(two, UiDriver.Find(page, "textBox_CAdES_Address").Text);
                Assert.Equal(two, ((ConnectionSettings)UiDriver.Find(page, "collapsableGroupBox_CheckBox_CAdES").Tag).Uri);
            }
        }

        [Fact]
        public void TimeStampInfo_ShowsAStampThatCarriesNoTsaCertificate()
        {
            // A stamp built by hand with no encoded token and no TSA certificate, only a name, a
            // serial number and a time.
            CMS.TimeStamp stamp = new CMS.TimeStamp(0x300, null, 0) { TSAName = "TSA One", SerialNumber = "01", Time = DateTime.Now };
            string[] shown = null;
            using (UiDriver.AnswerEach<TimeStampInfo>(form =>
            {
                shown = new[] { UiDriver.Find(form, "textBox_Service_TSAName").Text, UiDriver.Find(form, "linkLabel_Service_TSACertificate").Text };
                form.Close();
            }))
                TimeStampInfo.Show(null, stamp);
            // The TSA name must be shown, and the certificate link must be empty.
            Assert.Equal(new[] { "TSA One", "" }, shown);
        }

        #endregion

        #region Helpers

        string Content
        {
            // data.txt in the test folder, which is the file SignTask signs. Stamps over the
            // content are verified against it.
            get { return Path.Combine(m_Folder, "data.txt"); }
        }

        /// <summary>
        /// Writes bytes when content is a byte array and text otherwise, and returns the full path.
        /// </summary>
        string Write(string name, object content)
        {
            string path = Path.Combine(m_Folder, name);
            if (content is byte[])
                File.WriteAllBytes(path, (byte[])content);
            else
                File.WriteAllText(path, (string)content);
            return path;
        }

        string StartTsa(string credentials)
        {
            // Each server is remembered for Dispose. The returned address ends with a slash.
            Tsa tsa = new Tsa(credentials);
            m_Servers.Add(tsa);
            return tsa.Uri;
        }

        /// <summary>A TSA entry of the settings, as the Settings dialog keeps it.</summary>
        string AddTsa(string name, string credentials)
        {
            // Registers the server's address in the settings under name. The stamp views and
            // ChooseTSA list these entries.
            string uri = StartTsa(credentials);
            Settings.Load().TSA.Add(name, new ConnectionSettings(uri));
            return uri;
        }

        /// <summary>Signs data.txt through the Sign wizard (attached, binary) and returns the signed file.</summary>
        string SignFile(Action<Control> chooseStamps)
        {
            string output;
            // Fails the test unless signing succeeded, and returns the path of the signed file.
            FileData_Sign task = SignTask(chooseStamps, out output);
            Assert.True(task.Result.State == ProceedState.OK, task.Result.Message);
            return output;
        }

        FileData_Sign SignTask(Action<Control> chooseStamps, out string output)
        {
            // A GUID in the content makes every signed file differ from the previous one.
            string input = Write("data.txt", "Time stamped content " + Guid.NewGuid());
            // The output path is the input plus DefaultSignExtension. It is deleted first, so
            // whether it exists afterwards depends only on this run.
            output = input + Properties.Resources.DefaultSignExtension;
            File.Delete(output);
            using (Wizard<FileData_Sign> wizard = SignWizard(input))
            {
                Control page = GoToCAdESPage(wizard);
                // The caller's choices are made on the CAdES page. Two Next clicks reach the
                // proceed page and start signing, and the test then waits for the results page.
                chooseStamps(page);
                Next(wizard);
                Next(wizard);
                UiDriver.WaitUntil(() => wizard.Engine.ActivePage is Sign_Results, 30);
                Assert.IsType<Sign_Results>(wizard.Engine.ActivePage);
                // The single task is returned after the wizard is disposed, with its result
                // already set.
                return wizard.Engine.Context.Tasks.Single();
            }
        }

        /// <summary>The Sign wizard as src/Program.cs makes it for "-s file", with fresh page choices.</summary>
        static Wizard<FileData_Sign> SignWizard(string input)
        {
            // Sets up attached, binary signing with the first test user as the only default
            // signer.
            Settings settings = Settings.Load();
            settings.Base64Sign = false;
            settings.AttachedSign = true;
            settings.DefaultCertificatesSign = UiDriver.Certificates("Test User One");
            // Resets the static stamp, location and zip choices, which would otherwise carry over
            // from the previous wizard.
            FileData_Sign.CAdES_ConnectionSettings = null;
            FileData_Sign.MessageTimestamp_TSA = null;
            FileData_Sign.SignatureTimestamp_TSA = null;
            FileData_Sign.SignerLocation = false;
            FileData_Sign.Zip = false;

            WizardContext<FileData_Sign> context = new WizardContext<FileData_Sign>();
            context.Tasks.Add(new FileData_Sign(Guid.NewGuid(), input, 0, ""));
            // Detached is passed as the inverse of AttachedSign.
            FileData_Sign.Initialize(settings.Base64Sign, !settings.AttachedSign, settings.DefaultCertificatesSign);
            // Start page 0 shows the greeting when the settings ask for it, and 1 skips it.
            Wizard<FileData_Sign> wizard = new Wizard<FileData_Sign>(Properties.Resources.WizardConfig_Sign, context, settings.ShowGreetingSign ? 0 : 1, true, Properties.Resources.fj_logo);
            wizard.Show();
            Application.DoEvents();
            return wizard;
        }

        static Control GoToCAdESPage(Wizard<FileData_Sign> wizard)
        {
            // Steps forward to the CAdES page from whatever page the wizard starts on. Each step
            // must change the page, so a Next that goes nowhere fails the test instead of looping
            // forever.
            while (!(wizard.Engine.ActivePage is Sign_CAdES))
            {
                object before = wizard.Engine.ActivePage;
                Next(wizard);
                Assert.NotSame(before, wizard.Engine.ActivePage);
            }
            return wizard.Engine.ActivePage;
        }

        static Wizard<FileData_Verify> VerifyWizard(string signed)
        {
            WizardContext<FileData_Verify> context = new WizardContext<FileData_Verify>();
            // The detached flag is read from the file, and certificate checking is turned off.
            context.Tasks.Add(new FileData_Verify(Guid.NewGuid(), signed, 0, "", CryptoRoutines.IsDetached(signed), false));
            FileData_Verify.Initialize(false);
            Wizard<FileData_Verify> wizard = new Wizard<FileData_Verify>(Properties.Resources.WizardConfig_Verify, context, Settings.Load().ShowGreetingVerify ? 0 : 1, true, Properties.Resources.fj_logo);
            wizard.Show();
            Application.DoEvents();
            return wizard;
        }

        /// <summary>Steps the Verify wizard to its signatures page and returns the rows of its tree.</summary>
        static List<DataGridViewRow> VerifyRows(Wizard<FileData_Verify> wizard)
        {
            // Steps past the greeting page when it is shown.
            while (!(wizard.Engine.ActivePage is Verify_Files))
                Next(wizard);
            // The content is not extracted: the row's X button.
            DataGridView files = UiDriver.Find<DataGridView>(wizard.Engine.ActivePage, "filesGrid_Attached");
            typeof(DataGridView).GetMethod("OnCellContentClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(files, new object[] { new DataGridViewCellEventArgs(files.Columns["Column_AttachedNotSaveButton"].Index, 0) });
            // Clicks Next whenever it is enabled and pumps messages between tries. The loop ends
            // when the signatures page is showing or after 30 seconds.
            for (DateTime end = DateTime.Now.AddSeconds(30); !(wizard.Engine.ActivePage is Verify_Certificates) && DateTime.Now < end; )
            {
                if (wizard.NextButton.Enabled)
                    Next(wizard);
                Application.DoEvents();
            }
            Assert.IsType<Verify_Certificates>(wizard.Engine.ActivePage);
            FileData_Verify task = wizard.Engine.Context.Tasks.Single();
            // The single verify task must be OK before the grid rows are returned.
            Assert.True(task.Result.State == ProceedState.OK, task.Result.Message);
            return UiDriver.Find<DataGridView>(wizard.Engine.ActivePage, "dataGridView").Rows.Cast<DataGridViewRow>().ToList();
        }

        static void Next<T>(SPS.UI.WinForms.Wizard.WizardBase<T> wizard)
        {
            UiDriver.Click(wizard.NextButton);
        }

        /// <summary>Ticks the named services in a stamp view, as a user checks its box and items.</summary>
        static void Tick(Control page, string view, params string[] names)
        {
            // Ticks the view's own checkbox first, and then each named item.
            TSA_View2 tsaView = UiDriver.Find<TSA_View2>(page, view);
            tsaView.Checked = true;
            // A name missing from the list gives an IndexOf result of -1, and SetItemChecked
            // throws for it.
            CheckedListBox list = UiDriver.Find<CheckedListBox>(tsaView, "checkedListBox");
            foreach (string name in names)
                list.SetItemChecked(list.Items.IndexOf(name), true);
        }

        /// <summary>Checks the CAdES box and types the address; leaving the box validates it.</summary>
        static void TypeCAdESAddress(Control page, string uri)
        {
            // Leaving the address box validates it, and the test requires the address to be
            // accepted.
            UiDriver.Find<CollapsableGroupBox_CheckBox>(page, "collapsableGroupBox_CheckBox_CAdES").Checked = true;
            TextBox address = UiDriver.Find<TextBox>(page, "textBox_CAdES_Address");
            Assert.True(LeaveForNext(address, uri));
        }

        /// <summary>Types text into the box and moves the focus to the Next button, as a click on it does; false when the box keeps the focus.</summary>
        static bool LeaveForNext(TextBox box, string text)
        {
            // Focus and DoEvents give the box real focus before typing. Moving the focus to Next
            // then lets the box validate, and false means it kept the focus. The form is cast to
            // the Sign wizard, so this works only on a Sign wizard page.
            box.Focus();
            Application.DoEvents();
            box.Text = text;
            ((Wizard<FileData_Sign>)box.FindForm()).NextButton.Focus();
            Application.DoEvents();
            return !box.Focused;
        }

        static SignerInformation SingleSigner(string signed)
        {
            // Exactly one signer is required.
            CmsSignedData data = new CmsSignedData(File.ReadAllBytes(signed));
            return data.GetSignerInfos().GetSigners().Cast<SignerInformation>().Single();
        }

        static List<byte[]> Tokens(SignerInformation signer, string oid)
        {
            // The unsigned attributes must exist. Every attribute of the given type is collected,
            // and each value inside each attribute becomes one DER-encoded token.
            Org.BouncyCastle.Asn1.Cms.AttributeTable attributes = signer.UnsignedAttributes;
            Assert.NotNull(attributes);
            return attributes.GetAll(new Org.BouncyCastle.Asn1.DerObjectIdentifier(oid)).Cast<Org.BouncyCastle.Asn1.Cms.Attribute>()
                .SelectMany(a => a.AttrValues.ToArray()).Select(v => v.GetEncoded()).ToList();
        }

        /// <summary>openssl ts -verify of a token against the data it stamps, trusting the test CA.</summary>
        void OpensslVerify(byte[] token, string dataOption, string dataFile)
        {
            // The token is written to a new file in the folder, and openssl's output must include
            // "Verification: OK".
            string tokenFile = Write("token-" + Guid.NewGuid().ToString("N") + ".der", token);
            Assert.Contains("Verification: OK", UiDriver.OpenSsl(string.Format("ts -verify -token_in -in \"{0}\" {1} \"{2}\" -CAfile \"{3}\"",
                tokenFile, dataOption, dataFile, Path.Combine(UiDriver.TestDir, "ca.pem"))));
        }

        /// <summary>The TSA stand-in (StandIns.exe tsa PORT [USER:PASS]) on a free 127.0.0.1 port.</summary>
        sealed class Tsa : IDisposable
        {
            /// <summary>
            /// The TSA process, whose standard output is read once at start.
            /// </summary>
            readonly Process m_Process;

            public Tsa(string credentials)
            {
                // Binding port 0 lets the system pick a free loopback port. The listener is then
                // stopped so that the child process can bind that port.
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                // The address used by the TSA settings, with a trailing slash.
                Uri = "http://127.0.0.1:" + port + "/";
                // mono runs StandIns.exe with "tsa", the port and the credentials. Null
                // credentials format as an empty argument.
                ProcessStartInfo start = new ProcessStartInfo("mono", string.Format("\"{0}\" tsa {1} {2}", StandInsExe(), port, credentials))
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                };
                m_Process = Process.Start(start);
                // Blocks until the process prints its first line, which must start with "TSA
                // listening", before the address is handed out.
                Assert.StartsWith("TSA listening", m_Process.StandardOutput.ReadLine());
            }

            public string Uri { get; private set; }

            public void Dispose()
            {
                // A process that has already exited is not killed, but it is disposed either way.
                if (!m_Process.HasExited)
                {
                    m_Process.Kill();
                    m_Process.WaitForExit();
                }
                m_Process.Dispose();
            }

            /// <summary>Looked for above the test assembly, then above the current folder (the repository root in test.sh).</summary>
            static string StandInsExe()
            {
                // Walks up from the test assembly's folder, and then from the current folder,
                // checking each ancestor for the build output path. The first file found is used,
                // and if none is found an exception is thrown.
                foreach (string start in new[] { Path.GetDirectoryName(typeof(Tsa).Assembly.Location), Directory.GetCurrentDirectory() })
                {
                    for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    {
                        string exe = Path.Combine(dir.FullName, "stubs", "StandIns", "bin", "Debug", "net48", "StandIns.exe");
                        if (File.Exists(exe))
                            return exe;
                    }
                }
                throw new FileNotFoundException("StandIns.exe not found above the test assembly or the current folder");
            }
        }

        #endregion
    }
}
