/*
 * Finds certificates and creates, extends and checks CMS signed messages, using the CMS helpers, a
 * native utility library and the BouncyCastle timestamp classes. Sign, AddSign and CoSign each
 * build a tree of CMS.Signature objects and may hang timestamp entries under each one. CMS then
 * encodes the message, the fresh bytes are read back, the timestamp placeholders are filled with
 * tokens from the configured servers, and the updated message is encoded again. For attached
 * output, AttachData or AttachSignedData joins the signed structure and the content chunk by
 * chunk. Progress goes through the static m_ProgressNotifier and m_Proceeded pair, which every
 * operation shares; each signing operation resets the pair and FakeProgressNotifier keeps it
 * current. Certificate lookups match on the issuer name and serial number strings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Windows.Forms;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip;
using System.Net.Security;
using System.Net.NetworkInformation;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Windows.Forms.Design;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using SPS.Crypto;
using SPS.UI.WinForms;
using SPS.Crypto.Tsp;
using SPS.UI.WinForms.CertificateStore;
using Org.BouncyCastle.Tsp;
using System.Runtime.InteropServices.ComTypes;
using Net.Pkcs11Interop;
using Net.Pkcs11Interop.Common;
using Net.Pkcs11Interop.HighLevelAPI;



namespace LordeNix
{
    /// <summary>
    /// Сертфикаты
    /// </summary>
    public partial class CryptoRoutines
    {
        /// <summary>
        /// The caller's progress callback for the running operation. DeleteSign, AddSign and the
        /// timestamp and CAdES paths of Sign set it, and it is called only through
        /// FakeProgressNotifier, so the CMS routines and the attach helpers report into one running
        /// count.
        /// </summary>
        static CMS.ProgressNotifier m_ProgressNotifier;
        /// <summary>
        /// Running byte count for progress. FakeProgressNotifier overwrites it with the position
        /// the CMS routine reports, and AttachData and AttachSignedData add each block they write.
        /// The attach phase therefore continues the count from where signing stopped instead of
        /// starting again at zero. It is reset to 0 wherever m_ProgressNotifier is assigned.
        /// </summary>
        static long m_Proceeded;


        /// <summary>
        /// Direct P/Invoke binding to the same export that InstallOIDFunctions resolves by hand
        /// with LoadLibrary and GetProcAddress. SetLastError keeps the native error code available
        /// through Marshal.GetLastWin32Error after the call.
        /// </summary>
        [DllImport("LordeNix.Utils.dll", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int InstallCertDllVerifyCertificateChainPolicy();


        /// <summary>
        /// Использовать сертификат, если сертификат недействителен по времени - спрашиваем пользователя
        /// </summary>
        /// <param name="Certificate"></param>
        /// <returns></returns>
        public static bool UseCertificateIfNotActive(X509Certificate2 Certificate)
        {
            // The two date checks are independent. A certificate that is not yet valid is prompted
            // here, and if the user answers Yes the expiry check still runs. Both checks compare
            // against local time, and the prompt's default button is No, so pressing Enter rejects
            // the certificate.
            if (Certificate.NotBefore > DateTime.Now)
            {
                if (MessageBox.Show(string.Format(Properties.Resources.Certificate_NotBeforeError, Helper.GetNameComponent(Certificate.Subject, "CN"), Certificate.NotBefore.ToString())
                    , Properties.Resources.MessageBox_Caption_Warning, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    return false;
            }
            // This check is reached only when the not-before check passed or the user accepted it.
            // An expired certificate gets a second prompt, again with No as the default.
            if (Certificate.NotAfter < DateTime.Now)
            {
                if (MessageBox.Show(string.Format(Properties.Resources.Certificate_NotAfterError, Helper.GetNameComponent(Certificate.Subject, "CN"), Certificate.NotAfter.ToString())
                    , Properties.Resources.MessageBox_Caption_Warning, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    return false;
            }
            // True means the certificate lies within its validity period or the user answered Yes
            // to each warning that was shown.
            return true;
        }

        /// <summary>
        /// Возвращает имеющиеся сертификаты,
        /// попавшие под сериальные номера
        /// </summary>
        static public List<X509IssuerSerial> GetIssuerSerials(string FileName)
        {
            // Only a null or empty name is rejected here. A missing or unreadable file is handled
            // by the catch below, which reports it and does not throw.
            if (string.IsNullOrEmpty(FileName))
                throw new ArgumentNullException(Properties.Resources.FileNameIsNullOrEmpty);

            // The variable stays null unless CMS.GetRecipients completes. After any failure the
            // caller gets null, not an empty list, and must check for it.
            List<X509IssuerSerial> IssuerSerials = null;
            try
            {
                using (var fileStream = new FileStream(FileName, FileMode.Open, FileAccess.Read))
                {
                    // The file content is read through Base64BinaryStream in ToBinary mode.
                    // CMS.GetRecipients then parses the recipient issuer/serial pairs from that
                    // converted stream.
                    var base64Stream = new Base64BinaryStream(fileStream, Base64BinaryStream.ConvertType.ToBinary);
                    IssuerSerials = CMS.GetRecipients(base64Stream);
                    base64Stream.Close();
                    fileStream.Close();
                }
            }
            catch (Exception Error)
            {
                // The error is shown to the user instead of being rethrown. The message names the
                // file and gives the exception text.
                MessageBox.Show(
                    string.Format(Properties.Resources.CertificatesRoutines_GetIssuerSerials, FileName, Error.Message)
                    , Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error
                    );
            }

            return IssuerSerials;
        }

        /// <summary>
        /// Отсоединенная подпись
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public static bool IsDetached(string FileName)
        {
            // Answers whether the signed message in the file has no embedded content, as
            // CMS.IsDetached decides from the decoded bytes.
            bool returnVal;
            FileStream fileStream = null;
            Base64BinaryStream base64Stream = null;
            try
            {
                fileStream = new FileStream(FileName, FileMode.Open, FileAccess.Read);
                base64Stream = new Base64BinaryStream(fileStream, Base64BinaryStream.ConvertType.ToBinary);
                returnVal = CMS.IsDetached(base64Stream);
            }
            catch
            {
                // Any failure, such as a missing file or bytes that CMS.IsDetached cannot parse,
                // is reported as false. A false result therefore covers both "content embedded"
                // and "file unreadable".
                returnVal = false;
            }
            finally
            {
                if (base64Stream != null)
                    base64Stream.Close();
            }
            return returnVal;
        }

        /// <summary>
        /// Проверка валидности сертификата
        /// </summary>
        /// <param name="Certificates"></param>
        /// <returns></returns>
        static public bool ValidateCertificate(X509Certificate2 Certificate, X509Certificate2Collection Certificates, out string Message)
        {
            // Only the certificate is checked for null up front. Anything that throws later,
            // including enumerating Certificates, is reported through the catch as a false result
            // with the exception text.
            if (Certificate == null)
                throw new ArgumentNullException(Properties.Resources.CertificateIsNull);

            Message = "";
            bool IsError = false; 
            try
            {
                // The wait cursor is shown while the chain is built and checked. The using block
                // disposes it even when an exception leaves the block.
                using (MouseRoutines.WaitCursor tmpWaitCursor = new MouseRoutines.WaitCursor())
                {
                    X509Chain Chain = new X509Chain();
                    // With online revocation checking the result depends on network access to the
                    // revocation sources the certificates name. An unreachable source shows up as
                    // a chain status entry, and that entry makes the method return false.
                    Chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                    foreach (X509Certificate2 oCert in Certificates)
                    {
                        // The supplied certificates are only extra material for building the path.
                        // They do not make an untrusted root trusted.
                        Chain.ChainPolicy.ExtraStore.Add(oCert);
                    }
                    // The Build return value is ignored. The result rests only on the ChainStatus
                    // entries examined below.
                    Chain.Build(Certificate);

                    foreach (X509ChainStatus oChainStatus in Chain.ChainStatus)
                    {
                        // Every status other than NoError counts as an error. For example, an
                        // untrusted root plus an unknown revocation state give Message " - first
                        // text - second text".
                        if (oChainStatus.Status != X509ChainStatusFlags.NoError)
                        {
                            Message += String.Format(" - {0}", oChainStatus.StatusInformation);
                            IsError = true;
                        }
                    }
                    if (IsError)
                    {
                        // The formatted headline with the certificate's CN is put in front of the
                        // collected details, giving headline + " - first - second". When no error
                        // was found, Message stays empty.
                        Message = String.Format(Properties.Resources.Text_CertificateInvalid, SPS.Crypto.Helper.GetNameComponent(Certificate.Subject, "CN")) + Message;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception replaces any partial text with its own message and marks the result
                // as failed.
                Message = ex.Message;
                IsError = true;
            }

            // True only when no chain status reported an error and nothing threw.
            return (IsError == false);
        }

        static public bool CompareCertificates(X509Certificate2 Certificate1, X509Certificate2 Certificate2)
        {
            return CompareCertificates(Certificate1, Certificate2, true);
        }

        static public bool CompareCertificates(X509Certificate2 Certificate1, X509Certificate2 Certificate2, bool ComparePrivateKeys)
        {
            // Two nulls count as equal and a single null as different, so callers can compare
            // optional certificates without their own null checks.
            if (Certificate1 == null && Certificate2 == null)
                return true;
            if (Certificate1 == null || Certificate2 == null)
                return false;

            // X509Certificate.Equals compares issuer and serial number. Two objects for the same
            // certificate, one loaded with its private key and one without, are therefore equal at
            // this point.
            if (Certificate1.Equals(Certificate2))
            {
                // With ComparePrivateKeys false only issuer and serial matter. With it true, both
                // objects must also agree on HasPrivateKey. The two-argument overload passes true,
                // so by default a copy without a key does not match one with a key.
                if (!ComparePrivateKeys || Certificate1.HasPrivateKey == Certificate2.HasPrivateKey)
                    return true;
            }

            return false;
        }
        public static bool CompareIssuerSerials(X509IssuerSerial X509IssuerSerial1, X509IssuerSerial X509IssuerSerial2)
        {
            // This is an exact, case-sensitive string comparison. Issuer names must be spelled
            // identically, so "CN=A, O=B" and "CN=A,O=B" do not match, and serial strings must
            // agree in case and leading zeros.
            if (X509IssuerSerial1.IssuerName == X509IssuerSerial2.IssuerName
                && X509IssuerSerial1.SerialNumber == X509IssuerSerial2.SerialNumber)
                return true;

            return false;
        }
        public static bool CompareIssuerSerials(X509Certificate2 Certificate, X509IssuerSerial X509IssuerSerial)
        {
            // Builds the issuer/serial pair from the certificate first. A null certificate
            // therefore throws ArgumentNullException from GetIssuerSerialFromCertificate.
            return CompareIssuerSerials(GetIssuerSerialFromCertificate(Certificate), X509IssuerSerial);
        }

        /// <summary>
        /// Получить X509IssuerSerial из сертификата
        /// </summary>
        static public X509IssuerSerial GetIssuerSerialFromCertificate(X509Certificate2 Certificate)
        {
            if (Certificate == null)
                throw new ArgumentNullException("GetIssuerSerialFromCertificate(): Certificate == null");

            // Issuer is the issuer's distinguished name string and SerialNumber is the hex string
            // from X509Certificate2. These are the same forms that the string comparison in
            // CompareIssuerSerials expects.
            return new X509IssuerSerial { IssuerName = Certificate.Issuer, SerialNumber = Certificate.SerialNumber };
        }

        public static bool CompareOids(Oid Oid1, Oid Oid2)
        {
            // Both the dotted value and the friendly name must match. FriendlyName is localized,
            // so the same OID resolved under different locales can compare unequal.
            return Oid1.Value == Oid2.Value && Oid1.FriendlyName == Oid2.FriendlyName;
        }

        /// <summary>
        /// Нахождение сертификата в коллекции
        /// </summary>
        /// <param name="X509IssuerSerial"></param>
        /// <param name="Certificates"></param>
        /// <returns></returns>
        public static X509Certificate2 FindCertificate(X509IssuerSerial X509IssuerSerial, X509Certificate2Collection Certificates)
        {
            // A linear scan that returns the first certificate, in enumeration order, whose issuer
            // and serial match. Duplicates later in the collection are never returned, and an
            // empty collection gives null.
            foreach (X509Certificate2 Certificate in Certificates)
            {
                if (CompareIssuerSerials(Certificate, X509IssuerSerial))
                    return Certificate;
            }
            return null;
        }
        public static X509Certificate2 FindCertificate(X509Certificate2 Certificate, X509Certificate2Collection Certificates)
        {
            if (Certificate == null)
                throw new ArgumentNullException("FindCertificate(): Certificate == null");
            return FindCertificate(GetIssuerSerialFromCertificate(Certificate), Certificates);
        }

        /// <summary>
        /// Нахождение сертификата в хранилищах
        /// </summary>
        /// <param name="IssuerSerial"></param>
        /// <param name="StoreNames"></param>
        /// <returns></returns>
        public static X509Certificate2 FindCertificate(X509IssuerSerial IssuerSerial, params StoreName[] StoreNames)
        {
            // Only a null array is rejected. An empty array, or one that names neither AddressBook
            // nor My, returns null without opening any store.
            if (StoreNames == null)
                throw new ArgumentNullException("FindCertificate(): StoreNames == null");

            // LoadFromStore takes a list of issuer/serial pairs as its filter, so the single
            // search key is wrapped in a one-element list.
            List<X509IssuerSerial> IssuerSerials = new List<X509IssuerSerial>(1);
            IssuerSerials.Add(IssuerSerial);
            List<StoreName> StoreNameList = new List<StoreName>(StoreNames);
            X509Certificate2Collection StoreCertificates;

            // The address book is searched before My whatever order the caller gave the names in.
            // A store result is used only when exactly one certificate matches; no match or
            // several matches fall through to the next store.
            if (StoreNameList.Contains(StoreName.AddressBook))
            {
                StoreCertificates = CertificateStore.LoadFromStore(StoreName.AddressBook, false, IssuerSerials, null, null);
                if (StoreCertificates.Count == 1)
                    return StoreCertificates[0];
            }

            if (StoreNameList.Contains(StoreName.My))
            {
                // If both stores hold a single matching certificate, the address book copy has
                // already been returned and My is never consulted.
                StoreCertificates = CertificateStore.LoadFromStore(StoreName.My, true, IssuerSerials, null, null);
                if (StoreCertificates.Count == 1)
                    return StoreCertificates[0];
            }

            return null;
        }
        public static X509Certificate2 FindCertificate(X509Certificate2 Certificate, params StoreName[] StoreNames)
        {
            if (Certificate == null)
                throw new ArgumentNullException("FindCertificate(): Certificate == null");
            return FindCertificate(GetIssuerSerialFromCertificate(Certificate), StoreNames);
        }

        /// <summary>
        /// Нахождение сертификата в коллекции и хранилищах
        /// </summary>
        /// <param name="X509IssuerSerial"></param>
        /// <param name="Certificates"></param>
        /// <param name="StoreNames"></param>
        /// <returns></returns>
        public static X509Certificate2 FindCertificate(X509IssuerSerial X509IssuerSerial, X509Certificate2Collection Certificates, params StoreName[] StoreNames)
        {
            // The given collection is searched first, then the stores. A null or empty collection
            // and a null or empty store list are each skipped, so with both absent the result is
            // null.
            X509Certificate2 Certificate = null;

            if (Certificates != null && Certificates.Count > 0)
            {
                if ((Certificate = FindCertificate(X509IssuerSerial, Certificates)) != null)
                    return Certificate;
            }

            if (StoreNames != null && StoreNames.Length > 0)
            {
                if ((Certificate = FindCertificate(X509IssuerSerial, StoreNames)) != null)
                    return Certificate;
            }

            // Certificate is null here whenever neither search found a match.
            return Certificate;
        }
        public static X509Certificate2 FindCertificate(X509Certificate2 Certificate, X509Certificate2Collection Certificates, params StoreName[] StoreNames)
        {
            if (Certificate == null)
                throw new ArgumentNullException("FindCertificate(): Certificate == null");
            return FindCertificate(GetIssuerSerialFromCertificate(Certificate), Certificates, StoreNames);
        }

        public static bool CertificateSuitsIssuerSerials(X509Certificate2 Certificate, List<X509IssuerSerial> IssuerSerials)
        {
            // A null list means no filter, so every certificate suits. An empty list, by contrast,
            // matches nothing and gives false.
            if (IssuerSerials == null)
                return true;
            foreach (X509IssuerSerial IssuerSerial in IssuerSerials)
            {
                if (CompareIssuerSerials(Certificate, IssuerSerial))
                    return true;
            }
            return false;
        }

        public static void DeleteSign(
            Stream InputStream
            , Stream OutputStream
            , Stream SourceStream
            , HCRYPTMSG HCRYPTMSG
            , List<X509IssuerSerial> IssuerSerials
            , X509Certificate2Collection Certificates
            , List<CMS.Signature> Signatures
            , List<CMS.Signature> DeleteSignatures
            , CMS.ProgressNotifier ProgressNotifier
            )
        {
            // Removes the chosen signatures from a message that is already open on HCRYPTMSG and
            // writes the result. CMS.DeleteSign does the removal; this method only decides how the
            // new bytes reach OutputStream.
            Settings.Trace(string.Format("[{0}] > [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));

            // InputStream and SourceStream are not part of this check. InputStream is read only on
            // the embedded-content path below.
            if (OutputStream == null || HCRYPTMSG == null || IssuerSerials == null || Certificates == null || Signatures == null || DeleteSignatures == null)
                throw new ArgumentNullException("CoSign: OutputStream == null || HCRYPTMSG == null || IssuerSerials == null || Certificates == null || Signatures == null || DeleteSignatures == null");

            // The progress state is reset before any writing, so the running total in
            // AttachSignedData starts from zero for this operation.
            m_ProgressNotifier = ProgressNotifier;
            m_Proceeded = 0;

            byte[] CMSMessage = CMS.DeleteSign(HCRYPTMSG, Signatures, DeleteSignatures);

            // A null SourceStream means the content lives inside the original message. The new
            // header is then merged with the content section read from InputStream. Otherwise the
            // content is external and only the signature bytes are written.
            if (SourceStream == null) // with content?
                AttachSignedData(CMSMessage, InputStream /*This is detached signature*/, OutputStream, ProgressNotifier);
            else
                OutputStream.Write(CMSMessage, 0, CMSMessage.Length);

            Settings.Trace(string.Format("[{0}] < [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));
        }

        private static void AddTimeStamps(CMS.Signature Signature, ConnectionSettings CAdES_ConnectionSettings, List<ConnectionSettings> MessageTimestamp_ConnectionSettings, List<ConnectionSettings> SignatureTimestamp_ConnectionSettings)
        {
            // Hangs timestamp entries under one signature before the message is encoded. Entries
            // without token bytes are placeholders that FillMessageTimeStamps or
            // FillSignatureTimeStamps later resolve by Index; entries with bytes are already
            // complete.
            Settings.Trace(string.Format("[{0}] > [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));

            if (Signature == null)
                throw new ArgumentNullException("AddTimeStamps(): Signature == null");
            if (Signature.Certificate == null)
                throw new ArgumentException("AddTimeStamps(): Signature.Certificate == null");
            // CAdES and plain timestamp settings exclude each other, and mixing them throws.
            // Passing none of them adds nothing.
            if (CAdES_ConnectionSettings != null)
            {
                if (MessageTimestamp_ConnectionSettings != null || SignatureTimestamp_ConnectionSettings != null)
                    throw new ArgumentException("AddTimeStamps(): CAdES_ConnectionSettings != null && (MessageTimestamp_ConnectionSettings != null || SignatureTimestamp_ConnectionSettings != null)");
            }

            if (CAdES_ConnectionSettings != null)
            {
                // A single CAdES entry at index 0 carries the server settings in Tag. No token is
                // fetched here; the CAdES routines in CMS receive the whole signature tree later.
                CMS.TimeStamp TimeStamp = new CMS.TimeStamp((uint)CMS.Signature.SignatureKind.CadesTimeStampV2Attribute, Signature, 0);
                // AuthTypes.None is replaced by CADES_AUTH_ANONYMOUS for both the server and the
                // proxy. Any other value is passed through as its integer.
                TimeStamp.Tag = new CMS.CAdES_Settings(
                    CAdES_ConnectionSettings.Uri,
                    (int)(CAdES_ConnectionSettings.AuthType == ConnectionSettings.AuthTypes.None ? ConnectionSettings.AuthTypes.CADES_AUTH_ANONYMOUS : CAdES_ConnectionSettings.AuthType),
                    CAdES_ConnectionSettings.Username,
                    CAdES_ConnectionSettings.Password,
                    CAdES_ConnectionSettings.ClientCertificate,
                    CAdES_ConnectionSettings.ProxyUri,
                    (int)(CAdES_ConnectionSettings.ProxyAuthType == ConnectionSettings.AuthTypes.None ? ConnectionSettings.AuthTypes.CADES_AUTH_ANONYMOUS : CAdES_ConnectionSettings.ProxyAuthType),
                    CAdES_ConnectionSettings.ProxyUsername,
                    CAdES_ConnectionSettings.ProxyPassword);
                Signature.InnerSignatures.Add(TimeStamp);
            }
            else
            {
                if (MessageTimestamp_ConnectionSettings != null)
                {
                    // Without a known content digest no token can be requested yet, so
                    // placeholders are created. With a digest, as set by AddSign for detached
                    // content and by CoSign, the tokens are fetched at once.
                    if (Signature.MessageDigest == null)
                    {
                        // Fewer than two settings, which includes an empty list, yields exactly
                        // one placeholder at index 0. With n settings and n ≥ 2 the indexes are 0
                        // to n-1, one per server. Each index later picks the matching token out of
                        // the GetTimeStamps result.
                        if (MessageTimestamp_ConnectionSettings.Count < 2)
                            Signature.InnerSignatures.Add(new CMS.TimeStamp((uint)CMS.Signature.SignatureKind.MessageTimeStamp, Signature, 0));
                        else
                        {
                            for (int i = 0; i < MessageTimestamp_ConnectionSettings.Count; i++)
                                Signature.InnerSignatures.Add(new CMS.TimeStamp((uint)CMS.Signature.SignatureKind.MessageTimeStamp, Signature, i));
                        }
                    }
                    else
                    {
                        // One request goes to each server in list order. Token i becomes the
                        // timestamp with index i and is parsed at once, so its fields are filled
                        // for CompareMessageSignatures.
                        List<byte[]> TimeStamps = GetTimeStamps(Signature.MessageDigest, MessageTimestamp_ConnectionSettings, Signature.HashAlgorithmOID);
                        for (int i = 0; i < TimeStamps.Count; i++)
                        {
                            CMS.TimeStamp TimeStamp = new CMS.TimeStamp((uint)CMS.Signature.SignatureKind.MessageTimeStamp, Signature, i, TimeStamps[i]);
                            ParseTimeStamps(TimeStamp);
                            Signature.InnerSignatures.Add(TimeStamp);
                        }
                    }
                }
                // Signature timestamps are always placeholders here. Their hash is taken over the
                // signature's encrypted hash, which FillSignatureTimeStamps reads from the encoded
                // message after CMS has produced it.
                if (SignatureTimestamp_ConnectionSettings != null)
                {
                    if (SignatureTimestamp_ConnectionSettings.Count < 2)
                        Signature.InnerSignatures.Add(new CMS.TimeStamp((uint)CMS.Signature.SignatureKind.SignatureTimeStamp, Signature, 0));
                    else
                    {
                        for (int i = 0; i < SignatureTimestamp_ConnectionSettings.Count; i++)
                            Signature.InnerSignatures.Add(new CMS.TimeStamp((uint)CMS.Signature.SignatureKind.SignatureTimeStamp, Signature, i));
                    }
                }
            }

            Settings.Trace(string.Format("[{0}] < [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));
        }

        static List<CMS.Signature> GetMessageSignatures(byte[] Message, List<CMS.Signature> Signatures)
        {
            // Reads the signature tree back from freshly encoded bytes and requires it to match
            // the in-memory tree. The parsed list is returned, and callers replace their own list
            // with it before the next fill step.
            Settings.Trace(string.Format("[{0}] > [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));

            if (Message == null || Signatures == null)
                throw new ArgumentNullException("GetMessageSignatures(): Message == null || Signatures == null");

            List<CMS.Signature> MessageSignatures = CMS.GetSignatures(Message);
            // An entry without a counterpart on the other side aborts the whole operation, instead
            // of letting tokens be filled into entries that do not correspond.
            if (!CompareMessageSignatures(Signatures, MessageSignatures))
                throw new Exception("GetMessageSignatures(): Signatures not equals message signatures");

            Settings.Trace(string.Format("[{0}] < [{1}] - [List<CMS.Signature>].Count = {2}", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString(), MessageSignatures.Count));
            return MessageSignatures;
        }

        static bool CompareMessageSignatures(List<CMS.Signature> Signatures1, List<CMS.Signature> Signatures2)
        {
            // Matches two signature trees without regard to order. Each entry of the first list
            // must pair with a distinct entry of the second, and the inner lists of each pair must
            // match recursively. Unset fields on the first side act as wildcards, so a tree built
            // in memory before encoding can be matched against the parsed message.
            Settings.Trace(string.Format("[{0}] > [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));

            bool Result = true;
            if (Signatures1 == null || Signatures2 == null)
                throw new ArgumentNullException("CompareMessageSignatures(): Signatures1 == null || Signatures2 == null");

            // Lists of different lengths fail at once. With equal lengths and a distinct partner
            // for every entry, the two lists are permutations of each other.
            if (Signatures1.Count == Signatures2.Count)
            {
                // A working copy of the second list. Each matched entry is removed from it, so two
                // entries of the first list cannot claim the same partner.
                List<CMS.Signature> SignatureList = new List<CMS.Signature>(Signatures2);

                foreach (CMS.Signature SignatureToFind in Signatures1)
                {
                    bool Found = false; // Подпись с такими же параметрами не найдена
                    foreach (CMS.Signature SignatureItem in SignatureList)
                    {
                        // Only the upper 24 bits of Kind must agree; the low byte is masked off.
                        // For example, kinds 0x0100 and 0x0105 compare equal here.
                        if ((SignatureToFind.Kind & 0xffffff00) == (SignatureItem.Kind & 0xffffff00))
                        {
                            // A missing CMSG_SIGNER_INFO on the first side matches anything;
                            // otherwise the encoded signer info must match through
                            // CMS.CompareBytes.
                            if (SignatureToFind.CMSG_SIGNER_INFO == null || CMS.CompareBytes(SignatureToFind.CMSG_SIGNER_INFO, SignatureItem.CMSG_SIGNER_INFO, true))
                            {
                                // The issuer/serial check follows the same wildcard rule: an empty
                                // issuer or serial on the first side is not compared. The hash
                                // algorithm check below works the same way, and when it does
                                // compare, both the OID and the ALG_ID must agree.
                                if (string.IsNullOrEmpty(SignatureToFind.IssuerSerial.IssuerName) || string.IsNullOrEmpty(SignatureToFind.IssuerSerial.SerialNumber) || CompareIssuerSerials(SignatureToFind.IssuerSerial, SignatureItem.IssuerSerial))
                                {
                                    if (string.IsNullOrEmpty(SignatureToFind.HashAlgorithmOID) || (SignatureToFind.HashAlgorithmOID == SignatureItem.HashAlgorithmOID && SignatureToFind.HashAlgorithmAlgID == SignatureItem.HashAlgorithmAlgID))
                                    {

                                        CMS.TimeStamp TimeStampToFind = SignatureToFind as CMS.TimeStamp;
                                        CMS.TimeStamp TimeStampItem = SignatureItem as CMS.TimeStamp;

                                        // When neither side is a TimeStamp object, neither Kind
                                        // may carry the timestamp bit. Otherwise the tree is
                                        // inconsistent and an exception is thrown.
                                        if (TimeStampToFind == null && TimeStampItem == null)
                                        {
                                            if (((SignatureToFind.Kind & CMS.TypeSignatureKind.TimeStamp) == CMS.TypeSignatureKind.TimeStamp) || (SignatureItem.Kind & CMS.TypeSignatureKind.TimeStamp) == CMS.TypeSignatureKind.TimeStamp)
                                                throw new Exception("CompareMessageSignatures(): wrong Signature.Kind");
                                        }
                                        else
                                        {
                                            // When exactly one side is a TimeStamp object, the
                                            // pair is not a match and the next candidate is tried.
                                            if (TimeStampToFind == null && TimeStampItem != null || TimeStampToFind != null && TimeStampItem == null)
                                                continue;
                                            if (((TimeStampToFind.Kind & CMS.TypeSignatureKind.TimeStamp) != CMS.TypeSignatureKind.TimeStamp) || ((TimeStampItem.Kind & CMS.TypeSignatureKind.TimeStamp) != CMS.TypeSignatureKind.TimeStamp))
                                                throw new Exception("CompareMessageSignatures(): wrong TimeStamp.Kind");

                                            // Tokens are parsed lazily. An encoded token without a
                                            // serial number has not been parsed yet, so its fields
                                            // are filled before the field-by-field comparison
                                            // below.
                                            if (TimeStampToFind.EncodedTimeStamp != null && string.IsNullOrEmpty(TimeStampToFind.SerialNumber))
                                                ParseTimeStamps(TimeStampToFind);
                                            if (TimeStampItem.EncodedTimeStamp != null && string.IsNullOrEmpty(TimeStampItem.SerialNumber))
                                                ParseTimeStamps(TimeStampItem);

                                            // Every listed token field must agree. The TSA
                                            // certificates are compared without regard to private
                                            // keys, and the embedded certificate lists are
                                            // compared only by count.
                                            if (
                                                !CMS.CompareBytes(TimeStampToFind.EncodedTimeStamp, TimeStampItem.EncodedTimeStamp, true)
                                                || TimeStampToFind.PolicyID != TimeStampItem.PolicyID
                                                || TimeStampToFind.HashAlgorithm != TimeStampItem.HashAlgorithm
                                                || !CMS.CompareBytes(TimeStampToFind.HashValue, TimeStampItem.HashValue, true)
                                                || TimeStampToFind.SerialNumber != TimeStampItem.SerialNumber
                                                || TimeStampToFind.Time != TimeStampItem.Time
                                                || TimeStampToFind.Accuracy != TimeStampItem.Accuracy
                                                || TimeStampToFind.Ordering != TimeStampItem.Ordering
                                                || TimeStampToFind.HasNonce != TimeStampItem.HasNonce
                                                || TimeStampToFind.TSAName != TimeStampItem.TSAName
                                                || !CompareCertificates(TimeStampToFind.TSACertificate, TimeStampItem.TSACertificate, false)
                                                || TimeStampToFind.Certificates.Count != TimeStampItem.Certificates.Count
                                                )
                                            {
                                                continue;
                                            }
                                        }

                                        // All local checks passed, so the inner lists must match
                                        // too. On failure the loop moves on to the next candidate,
                                        // so a later item with the same fields can still be
                                        // chosen.
                                        Found = CompareMessageSignatures(SignatureToFind.InnerSignatures, SignatureItem.InnerSignatures);
                                        if (Found)
                                        {
                                            // The break right after the removal leaves the
                                            // enumeration at once. List<T> rejects further
                                            // enumeration after a change, so without the break the
                                            // foreach would throw.
                                            SignatureList.Remove(SignatureItem);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // A single unmatched entry decides the whole comparison.
                    if (!Found)
                    {
                        Result = false;
                        break;
                    }
                }
            }
            else
                Result = false;

            #region Trace

            // On failure both lists are written to the trace, one line per top-level entry, so the
            // differing fields can be seen. Inner entries are not listed.
            if (!Result)
            {
                Settings.Trace(
                    string.Format("[{0}] < [{1}] | --- Signatures1 listing begin--- Count = {2}\r\n"
                    , MethodInfo.GetCurrentMethod().DeclaringType.ToString()
                    , MethodInfo.GetCurrentMethod().ToString()
                    , Signatures1.Count.ToString()
                    ));

                foreach (CMS.Signature Signature in Signatures1)
                {
                    Settings.Trace(
                        string.Format("[{0}] < [{1}] | [signature.Index = {2}]; [signature.Kind = {3}]; [signature.IssuerSerial.IssuerName = {4}]; [signature.IssuerSerial.SerialNumber = {5}]; [signature.HashAlgorithmOID = {6}]; [signature.InnerSignatures.Count = {7}]; [signature.Certificate.Issuer = {8}]; [signature.Certificate.SerialNumber = {9}]\r\n"
                        , MethodInfo.GetCurrentMethod().DeclaringType.ToString()
                        , MethodInfo.GetCurrentMethod().ToString()
                        , Signature.Index.ToString()
                        , Signature.Kind.ToString()
                        , Signature.IssuerSerial.IssuerName
                        , Signature.IssuerSerial.SerialNumber
                        , Signature.HashAlgorithmOID
                        , Signature.InnerSignatures.Count
                        , Signature.Certificate.Issuer
                        , Signature.Certificate.SerialNumber
                        ));
                }

                Settings.Trace(
                    string.Format("[{0}] < [{1}] | --- Signatures1 listing end---\r\n"
                    , MethodInfo.GetCurrentMethod().DeclaringType.ToString()
                    , MethodInfo.GetCurrentMethod().ToString()
                    ));

                Settings.Trace(
                    string.Format("[{0}] < [{1}] | --- Signatures2 listing begin--- Count = {2}\r\n"
                    , MethodInfo.GetCurrentMethod().DeclaringType.ToString()
                    , MethodInfo.GetCurrentMethod().ToString()
                    , Signatures2.Count.ToString()
                    ));
                foreach (CMS.Signature Signature in Signatures2)
                {
                    Settings.Trace(
                        string.Format("[{0}] < [{1}] | [signature.Index = {2}]; [signature.Kind = {3}]; [signature.IssuerSerial.IssuerName = {4}]; [signature.IssuerSerial.SerialNumber = {5}]; [signature.HashAlgorithmOID = {6}]; [signature.InnerSignatures.Count = {7}]; [signature.Certificate.Issuer = {8}]; [signature.Certificate.SerialNumber = {9}]\r\n"
                        , MethodInfo.GetCurrentMethod().DeclaringType.ToString()
                        , MethodInfo.GetCurrentMethod().ToString()
                        , Signature.Index.ToString()
                        , Signature.Kind.ToString()
                        , Signature.IssuerSerial.IssuerName
                        , Signature.IssuerSerial.SerialNumber
                        , Signature.HashAlgorithmOID
                        , Signature.InnerSignatures.Count
                        , Signature.Certificate.Issuer
                        , Signature.Certificate.SerialNumber
                        ));
                }

                Settings.Trace(
                    string.Format("[{0}] < [{1}] | --- Signatures2 listing end---\r\n"
                    , MethodInfo.GetCurrentMethod().DeclaringType.ToString()
                    , MethodInfo.GetCurrentMethod().ToString()
                    ));
            }

            #endregion Trace

            Settings.Trace(string.Format("[{0}] < [{1}] - [{2}]", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString(), Result.ToString()));
            return Result;
        }

        static void FillMessageTimeStamps(List<CMS.Signature> Signatures, List<ConnectionSettings> ConnectionSettings, HashDataStream.CertificateHash[] CertificateHashArray, X509Certificate2Collection Certificates)
        {
            // Walks a parsed signature tree and puts tokens into the message timestamp
            // placeholders. Before the first request in a list, the hash that the HashDataStream
            // holds for the parent's certificate must equal the parent's MessageDigest from the
            // message. This ties each token to the content that was actually read and signed.
            Settings.Trace(string.Format("[{0}] > [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));

            if (Signatures == null || ConnectionSettings == null || CertificateHashArray == null || Certificates == null)
                throw new ArgumentNullException("FillMessageTimeStamps(): Signatures == null || ConnectionSettings == null || CertificateHashArray == null || Certificates == null");

            // Tokens are fetched only for the first unfilled message placeholder in this list and
            // reused for the later ones, each taking TimeStamps[Index]. With a single server only
            // index 0 exists.
            List<byte[]> TimeStamps = null;

            for (int i = 0; i < Signatures.Count; i++)
            {
                CMS.Signature Signature = Signatures[i];

                if ((Signature.Kind & CMS.TypeSignatureKind.TimeStamp) == CMS.TypeSignatureKind.TimeStamp)
                {
                    CMS.TimeStamp TimeStamp = Signature as CMS.TimeStamp;
                    if (TimeStamp == null)
                        throw new Exception("FillMessageTimeStamps(): signature type not suits signature.Kind");

                    // Only unfilled message timestamps are handled here. Filled ones and
                    // timestamps of other kinds are left as they are.
                    if (TimeStamp.EncodedTimeStamp == null && (TimeStamp.Kind & (uint)CMS.Signature.SignatureKind.MessageTimeStamp) == (uint)CMS.Signature.SignatureKind.MessageTimeStamp)
                    {
                        if (TimeStamp.Parent.MessageDigest == null || TimeStamp.Parent.HashAlgorithmOID == null)
                            throw new Exception("FillMessageTimeStamps(): timeStamp.Parent.MessageDigest == null || timeStamp.Parent.HashAlgorithmOID == null");

                        if (TimeStamps == null)
                        {
                            byte[] HashValue;
                            bool bFound = false;
                            foreach (HashDataStream.CertificateHash CertificateHash in CertificateHashArray)
                            {
                                // The HashDataStream keeps one hash per certificate. The entry for
                                // the parent's certificate is found by issuer, serial and
                                // HasPrivateKey, because the two-argument CompareCertificates
                                // passes true.
                                if (CompareCertificates(CertificateHash.Certificate, TimeStamp.Parent.Certificate))
                                {
                                    SystemRoutines.ThrowIfFailed(CertificateHash.CCryptUniHash.GetValue(out HashValue));
                                    // If the two digests differ, the operation stops before any
                                    // timestamp server is contacted.
                                    if (!CMS.CompareBytes(HashValue, TimeStamp.Parent.MessageDigest))
                                        throw new Exception("FillMessageTimeStamps(): certificateHash.CCryptUniHash.GetValue() != timeStamp.Parent.MessageDigest");
                                    bFound = true;
                                    break;
                                }
                            }
                            if (!bFound)
                                throw new Exception("FillMessageTimeStamps(): Cannot find hash for TimeStamp");

                            TimeStamps = GetTimeStamps(TimeStamp.Parent.MessageDigest, ConnectionSettings, TimeStamp.Parent.HashAlgorithmOID);
                        }

                        // Index selects the server. For example, a timestamp created with index 2
                        // takes the token from the third settings entry.
                        TimeStamp.EncodedTimeStamp = TimeStamps[TimeStamp.Index];
                    }
                }
                else
                {
                    // A non-timestamp entry gets its certificate from the supplied collection. It
                    // must use the hash algorithm its certificate implies and must already carry
                    // an encrypted hash before its inner list is walked.
                    Signature.Certificate = FindCertificate(Signature.IssuerSerial, Certificates);

                    if (Signature.Certificate == null)
                        throw new Exception("FillMessageTimeStamps(): FindCertificate( signature.IssuerSerial, Certificates ) == null");
                    if (CMS.GetCryptAlgOID(Signature.Certificate, WinCrypt.CRYPT_HASH_ALG_OID_GROUP_ID) != Signature.HashAlgorithmOID)
                        throw new Exception("FillMessageTimeStamps(): GetCryptAlgOID( signature.Certificate, WinCrypt.CRYPT_HASH_ALG_OID_GROUP_ID ) != signature.HashAlgorithmOID");
                    if (Signature.EncryptedHash == null)
                        throw new Exception("FillMessageTimeStamps(): (signature.Kind == SignatureKind.Signature || signature.Kind == SignatureKind.CounterSignature) && signature.EncryptedHash == null");

                    // The recursion reaches counter-signatures and their timestamps at any depth,
                    // each level with its own token cache.
                    FillMessageTimeStamps(Signature.InnerSignatures, ConnectionSettings, CertificateHashArray, Certificates);
                }
            }

            Settings.Trace(string.Format("[{0}] < [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));
        }

        static void FillMessageTimeStamps(List<CMS.Signature> Signatures, List<ConnectionSettings> ConnectionSettings, X509Certificate2Collection Certificates)
        {
            // The same walk as the overload above, without the check against a HashDataStream.
            // AddSign and CoSign use it, and there the digest comes only from the parsed message.
            Settings.Trace(string.Format("[{0}] > [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));

            if (Signatures == null || ConnectionSettings == null || Certificates == null)
                throw new ArgumentNullException("FillMessageTimeStamps(): Signatures == null || ConnectionSettings == null || Certificates == null");

            List<byte[]> TimeStamps = null;

            for (int i = 0; i < Signatures.Count; i++)
            {
                CMS.Signature Signature = Signatures[i];

                if ((Signature.Kind & CMS.TypeSignatureKind.TimeStamp) == CMS.TypeSignatureKind.TimeStamp)
                {
                    CMS.TimeStamp TimeStamp = Signature as CMS.TimeStamp;
                    if (TimeStamp == null)
                        throw new Exception("FillMessageTimeStamps(): signature type not suits signature.Kind");

                    if (TimeStamp.EncodedTimeStamp == null && (TimeStamp.Kind & (uint)CMS.Signature.SignatureKind.MessageTimeStamp) == (uint)CMS.Signature.SignatureKind.MessageTimeStamp)
                    {
                        if (TimeStamp.Parent.MessageDigest == null || TimeStamp.Parent.HashAlgorithmOID == null)
                            throw new Exception("FillMessageTimeStamps(): timeStamp.Parent.MessageDigest == null || timeStamp.Parent.HashAlgorithmOID == null");

                        if (TimeStamps == null)
                            TimeStamps = GetTimeStamps(TimeStamp.Parent.MessageDigest, ConnectionSettings, TimeStamp.Parent.HashAlgorithmOID);

                        TimeStamp.EncodedTimeStamp = TimeStamps[TimeStamp.Index];
                    }
                }
                else
                {
                    Signature.Certificate = FindCertificate(Signature.IssuerSerial, Certificates);

                    if (Signature.Certificate == null)
                        throw new Exception("FillMessageTimeStamps(): FindCertificate( signature.IssuerSerial, Certificates ) == null");
                    if (CMS.GetCryptAlgOID(Signature.Certificate, WinCrypt.CRYPT_HASH_ALG_OID_GROUP_ID) != Signature.HashAlgorithmOID)
                        throw new Exception("FillMessageTimeStamps(): GetCryptAlgOID( signature.Certificate, WinCrypt.CRYPT_HASH_ALG_OID_GROUP_ID ) != signature.HashAlgorithmOID");
                    if (Signature.EncryptedHash == null)
                        throw new Exception("FillMessageTimeStamps(): (signature.Kind == SignatureKind.Signature || signature.Kind == SignatureKind.CounterSignature) && signature.EncryptedHash == null");

                    FillMessageTimeStamps(Signature.InnerSignatures, ConnectionSettings, Certificates);
                }
            }

            Settings.Trace(string.Format("[{0}] < [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));
        }

        static void FillSignatureTimeStamps(List<CMS.Signature> Signatures, List<ConnectionSettings> ConnectionSettings, X509Certificate2Collection Certificates)
        {
            // Fills the signature timestamp placeholders. The value sent to the servers is
            // CMS.ComputeHash over the parent signature's encrypted hash, using the parent's
            // certificate, and it is requested under the parent's hash algorithm OID.
            Settings.Trace(string.Format("[{0}] > [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));

            if (Signatures == null || ConnectionSettings == null || Certificates == null)
                throw new ArgumentNullException("FillSignatureTimeStamps(): Signatures == null || ConnectionSettings == null || Certificates == null");

            List<byte[]> TimeStamps = null;

            for (int i = 0; i < Signatures.Count; i++)
            {
                CMS.Signature Signature = Signatures[i];

                if ((Signature.Kind & CMS.TypeSignatureKind.TimeStamp) == CMS.TypeSignatureKind.TimeStamp)
                {
                    CMS.TimeStamp TimeStamp = Signature as CMS.TimeStamp;
                    if (TimeStamp == null)
                        throw new Exception("FillSignatureTimeStamps(): signature type not suits signature.Kind");

                    // The test uses the SignatureTimeStamp bit, so message timestamps in the same
                    // list are skipped here; the earlier message pass handled them.
                    if (TimeStamp.EncodedTimeStamp == null && (TimeStamp.Kind & (uint)CMS.Signature.SignatureKind.SignatureTimeStamp) == (uint)CMS.Signature.SignatureKind.SignatureTimeStamp)
                    {
                        if (TimeStamps == null)
                            TimeStamps = GetTimeStamps(CMS.ComputeHash(TimeStamp.Parent.Certificate, TimeStamp.Parent.EncryptedHash), ConnectionSettings, TimeStamp.Parent.HashAlgorithmOID);

                        TimeStamp.EncodedTimeStamp = TimeStamps[TimeStamp.Index];
                    }
                }
                else
                {
                    Signature.Certificate = FindCertificate(Signature.IssuerSerial, Certificates);

                    if (Signature.Certificate == null)
                        throw new Exception("FillSignatureTimeStamps(): FindCertificate( signature.IssuerSerial, Certificates ) == null");
                    if (CMS.GetCryptAlgOID(Signature.Certificate, WinCrypt.CRYPT_HASH_ALG_OID_GROUP_ID) != Signature.HashAlgorithmOID)
                        throw new Exception("FillSignatureTimeStamps(): GetCryptAlgOID( signature.Certificate, WinCrypt.CRYPT_HASH_ALG_OID_GROUP_ID ) != signature.HashAlgorithmOID");
                    if (Signature.EncryptedHash == null)
                        throw new Exception("FillSignatureTimeStamps(): (signature.Kind == SignatureKind.Signature || signature.Kind == SignatureKind.CounterSignature) && signature.EncryptedHash == null");

                    // Inner lists are walked the same way, so counter-signatures get their
                    // signature timestamps filled as well.
                    FillSignatureTimeStamps(Signature.InnerSignatures, ConnectionSettings, Certificates);
                }
            }

            Settings.Trace(string.Format("[{0}] < [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));
        }

        public static void Sign(HashDataStream InputStream
            , Stream OutputStream
            , bool Detached
            , X509Certificate2Collection Certificates
            , X509IncludeOption IncludeOption
            , List<ConnectionSettings> MessageTimestamp_ConnectionSettings
            , List<ConnectionSettings> SignatureTimestamp_ConnectionSettings
            , ConnectionSettings CAdES_ConnectionSettings
            , CMS.ProgressNotifier ProgressNotifier
            , bool TokenGostMode
            , EnterPinDelegate EnterPin
            )
        {
            // Chooses between signing through CMS, when TokenGostMode is false and every argument
            // is passed on unchanged, and signing on a PKCS#11 token. The token path accepts one
            // certificate, no timestamps, and only EndCertOnly or None as IncludeOption.
            Settings.Trace(string.Format("[{0}] > [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));

            if (TokenGostMode == false)
            {
                Sign(InputStream,
                OutputStream,
                Detached,
                Certificates,
                IncludeOption,
                MessageTimestamp_ConnectionSettings,
                SignatureTimestamp_ConnectionSettings,
                CAdES_ConnectionSettings,
                ProgressNotifier
                );

                Settings.Trace(string.Format("[{0}] < [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));

                return;
            }

            if (InputStream == null || OutputStream == null)
                throw new ArgumentNullException("Sign(): InputStream == null || OutputStream == null");
            if (Certificates == null || Certificates.Count != 1)
                throw new ArgumentException("Sign(): Certificates.Count != 1");
            if (InputStream.CanSeek == false)
                throw new Exception("Sign(): InputStream.CanSeek == false");
            if ((CAdES_ConnectionSettings != null) || (MessageTimestamp_ConnectionSettings != null) || (SignatureTimestamp_ConnectionSettings != null))
                throw new Exception("Sign(): CAdES_ConnectionSettings != null || MessageTimestamp_ConnectionSettings != null || SignatureTimestamp_ConnectionSettings != null");
            if (EnterPin == null)
                throw new Exception("Sign(): EnterPin");

            // The certificate must be the token-backed subclass. It carries the TokenSerial that
            // is passed to the PIN prompt and is the certificate handed to TokenGost.Sign.
            TokenGost.Certificate TokenCertificate = Certificates[0] as TokenGost.Certificate;
            if (TokenCertificate == null)
                throw new ArgumentException("Sign(): Wrong certificate type");

            // The public key algorithm OID picks the digest OID from the fixed three-entry table
            // below. The original key OID is also passed on to CMS.AddMessgeSignature.
            string OriginalKeyAlgorithm = TokenCertificate.PublicKey.Oid.Value;

            Oid GostOid = null;
            if (OriginalKeyAlgorithm == "1.2.643.2.2.19")
            {
                GostOid = new Oid("1.2.643.2.2.9");
            }
            else if (OriginalKeyAlgorithm == "1.2.643.7.1.1.1.1")
            {
                GostOid = new Oid("1.2.643.7.1.1.2.2");
            }
            else if (OriginalKeyAlgorithm == "1.2.643.7.1.1.1.2")
            {
                GostOid = new Oid("1.2.643.7.1.1.2.3");
            }

            // InputStream.ComputeHash is cleared before the stream is read here. The digest that
            // gets signed is the one CMS.ComputeHash returns.
            InputStream.ComputeHash = false;
            
            // The signed message is assembled as bytes, step by step: the empty structure, the
            // digest algorithm, the optional signer certificate, then the signature.
            byte[] CMSMessage = CMS.MakeEmptyMessage();
            CMSMessage = CMS.AddMessgeDigestAlgorithms(CMSMessage, new string[] { GostOid.Value });

            // EndCertOnly adds only the signing certificate and None adds nothing. Any other
            // option, such as a whole chain, is rejected.
            if (IncludeOption == X509IncludeOption.EndCertOnly)
                CMSMessage = CMS.AddMessgeCertificates(CMSMessage, Certificates);
            else if (IncludeOption != X509IncludeOption.None)
                throw new Exception("Sign(): Not supported IncludeOption");

            byte[] MessageHash;

            MessageHash = CMS.ComputeHash(InputStream, GostOid, ProgressNotifier, 65536);

            // The stream is rewound because AttachData reads the content again from the start, and
            // FormatEncapsulatedContentInfo writes its opening header only when Position is 0.
            InputStream.Seek(0, SeekOrigin.Begin);

            byte[] Signature = null;
            bool repeat = false;
            // The PIN prompt repeats until the token accepts a PIN. A wrong, incorrect or wrongly
            // sized PIN sets repeat to true for the next prompt. Any other exception, including
            // one raised inside EnterPin, leaves the method.
            while (true)
            {
                try
                {
                    Signature = TokenGost.Sign(TokenCertificate, MessageHash, EnterPin(TokenCertificate.TokenSerial, repeat));
                }
                catch (Pkcs11Exception pe) when (pe.RV == CKR.CKR_PIN_LEN_RANGE || pe.RV == CKR.CKR_PIN_INVALID || pe.RV == CKR.CKR_PIN_INCORRECT)
                {
                    repeat = true;
                    continue;
                }
                break;
            }

            CMSMessage = CMS.AddMessgeSignature(CMSMessage, Signature, TokenCertificate, GostOid.Value, OriginalKeyAlgorithm);

            // Detached output is the signature structure alone. Attached output merges it with the
            // content through AttachData.
            if (Detached)
                OutputStream.Write(CMSMessage, 0, CMSMessage.Length);
            else
                AttachData(CMSMessage, InputStream /*This is content*/, OutputStream, ProgressNotifier);
            OutputStream.Flush();

            Settings.Trace(string.Format("[{0}] < [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));
        }

        /// <summary>
        /// Подписание
        /// 
        /// Быстро
        /// 
        /// </summary>
        /// <param name="InputStream"></param>
        /// <param name="OutputStream"></param>
        /// <param name="Detached"></param>
        /// <param name="Certificates"></param>
        /// <param name="IncludeOption"></param>
        public static void Sign(HashDataStream InputStream
            , Stream OutputStream
            , bool Detached
            , X509Certificate2Collection Certificates
            , X509IncludeOption IncludeOption
            , List<ConnectionSettings> MessageTimestamp_ConnectionSettings
            , List<ConnectionSettings> SignatureTimestamp_ConnectionSettings
            , ConnectionSettings CAdES_ConnectionSettings
            , CMS.ProgressNotifier ProgressNotifier
            )
        {
            // Signs with every certificate in the collection at once. Without timestamps or CAdES,
            // CMS.Sign streams straight to OutputStream. Otherwise the message is produced in
            // memory, completed, and written at the end.
            Settings.Trace(string.Format("[{0}] > [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));

            if (InputStream == null || OutputStream == null || Certificates == null)
                throw new ArgumentNullException("Sign(): InputStream == null || OutputStream == null || Certificates == null");
            if (InputStream.CanSeek == false)
                throw new Exception("Sign(): InputStream.CanSeek == false");
            if (CAdES_ConnectionSettings != null)
            {
                if (MessageTimestamp_ConnectionSettings != null || SignatureTimestamp_ConnectionSettings != null)
                    throw new Exception("Sign(): CAdES_ConnectionSettings != null && (MessageTimestamp_ConnectionSettings != null || SignatureTimestamp_ConnectionSettings != null)");
            }

            // Creates one top-level signature per certificate, with Index equal to its position in
            // the collection. The hash algorithm OID and ALG_ID come from the certificate, and
            // ThrowIfFailed stops the operation if CCryptOidInfo cannot map the OID.
            List<CMS.Signature> Signatures = new List<CMS.Signature>(Certificates.Count);

            // Набор подписей
            for (int i = 0; i < Certificates.Count; i++)
            {
                X509Certificate2 Certificate = Certificates[i];
                CMS.Signature Signature = new CMS.Signature((uint)CMS.Signature.SignatureKind.Signature, null, i, null, Certificate);

                Signature.IssuerSerial.IssuerName = Certificate.Issuer;
                Signature.IssuerSerial.SerialNumber = Certificate.SerialNumber;

                Signature.HashAlgorithmOID = CMS.GetCryptAlgOID(Certificate, WinCrypt.CRYPT_HASH_ALG_OID_GROUP_ID);
                SystemRoutines.ThrowIfFailed(CCryptOidInfo.GetAlgId(out Signature.HashAlgorithmAlgID, Signature.HashAlgorithmOID, WinCrypt.CRYPT_HASH_ALG_OID_GROUP_ID));

                Signatures.Add(Signature);

                // Placeholders or CAdES settings are attached before encoding, because the
                // index-based fill steps below expect them in the tree.
                AddTimeStamps(Signature, CAdES_ConnectionSettings, MessageTimestamp_ConnectionSettings, SignatureTimestamp_ConnectionSettings);
            }

            // The certificates to embed are chosen from the signers according to IncludeOption. No
            // other certificates are offered as sources.
            X509Certificate2Collection AnnexCertificates = BuildAnnexCertificates(Certificates, IncludeOption, null);

            byte[] CMSMessage = null;

            if (CAdES_ConnectionSettings == null)
            {
                // For plain signing, CMS.Sign writes the finished message itself. CMSMessage
                // therefore stays null and the final write below is skipped.
                if (MessageTimestamp_ConnectionSettings == null && SignatureTimestamp_ConnectionSettings == null)
                    CMS.Sign(InputStream, OutputStream, Detached, Signatures, AnnexCertificates, ProgressNotifier);
                else
                {
                    // Progress is routed through FakeProgressNotifier, so m_Proceeded follows the
                    // signing pass and AttachData can continue the count.
                    m_ProgressNotifier = ProgressNotifier;
                    m_Proceeded = 0;

                    // The per-certificate hashes in InputStream.CertificateHashArray are compared
                    // with the digests in this encoding by FillMessageTimeStamps below.
                    CMSMessage = CMS.SignTimeStamps(InputStream, Signatures, AnnexCertificates, new CMS.ProgressNotifier(FakeProgressNotifier));

                    // The stream is rewound and hashing is stopped before the stream is read again
                    // for attaching.
                    InputStream.Seek(0, SeekOrigin.Begin);
                    InputStream.ComputeHash = false;

                    // Message timestamps are filled first and the message is re-encoded. The
                    // signature pass then reads that newer encoding, so each pass starts from the
                    // latest bytes.
                    if (MessageTimestamp_ConnectionSettings != null)
                    {
                        Signatures = GetMessageSignatures(CMSMessage, Signatures);
                        FillMessageTimeStamps(Signatures, MessageTimestamp_ConnectionSettings, InputStream.CertificateHashArray, Certificates);
                        CMSMessage = CMS.UpdateTimeStamps(CMSMessage, Signatures, CMS.Signature.SignatureKind.MessageTimeStamp);
                    }

                    if (SignatureTimestamp_ConnectionSettings != null)
                    {
                        Signatures = GetMessageSignatures(CMSMessage, Signatures);
                        FillSignatureTimeStamps(Signatures, SignatureTimestamp_ConnectionSettings, Certificates);
                        CMSMessage = CMS.UpdateTimeStamps(CMSMessage, Signatures, CMS.Signature.SignatureKind.SignatureTimeStamp);
                    }
                }
            }
            else
            {
                m_ProgressNotifier = ProgressNotifier;
                m_Proceeded = 0;

                // CMS.SignCAdES receives the tree, whose CAdES entries carry the server settings,
                // and returns the finished bytes. No fill steps follow on this path.
                CMSMessage = CMS.SignCAdES(InputStream, Signatures, AnnexCertificates, new CMS.ProgressNotifier(FakeProgressNotifier));

                InputStream.Seek(0, SeekOrigin.Begin);
                InputStream.ComputeHash = false;
            }

            // Only paths that produced bytes in memory write here. Attached output rewinds the
            // content once more for AttachData.
            if (CMSMessage != null)
            {
                if (Detached)
                    OutputStream.Write(CMSMessage, 0, CMSMessage.Length);
                else
                {
                    InputStream.Seek(0, SeekOrigin.Begin);
                    AttachData(CMSMessage, InputStream /*This is content*/, OutputStream, ProgressNotifier);
                }
            }
            OutputStream.Flush();

            Settings.Trace(string.Format("[{0}] < [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));
        }

        /// <summary>
        /// Добавление подписи
        /// 
        /// Быстро
        /// </summary>
        /// <param name="InputStream">Оригинальный документ</param>
        /// <param name="OutputStream">Подписанный документ</param>
        /// <param name="SourceStream">Источник данных из CAPICOM.SignedData.Content</param>
        /// <param name="Certificates"></param>
        public static void AddSign(Stream InputStream
            , Stream OutputStream
            , HashDataStream SourceStream
            , X509Certificate2Collection Certificates
            , X509IncludeOption IncludeOption
            , List<ConnectionSettings> MessageTimestamp_ConnectionSettings
            , List<ConnectionSettings> SignatureTimestamp_ConnectionSettings
            , ConnectionSettings CAdES_ConnectionSettings
            , CMS.ProgressNotifier ProgressNotifier
            )
        {
            // Adds new parallel signers to an existing message. The message is opened, its digest
            // algorithm list is widened if a new signer needs a hash algorithm it lacks, and the
            // new signatures are then appended by CMS.AddSign or CMS.AddSignCAdES.
            Settings.Trace(string.Format("[{0}] > [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));

            if (InputStream == null || OutputStream == null || Certificates == null)
                throw new ArgumentNullException("AddSign: InputStream == null || OutputStream == null || Certificates == null");
            if (InputStream.CanSeek == false)
                throw new Exception("AddSign(): InputStream.CanSeek == false");
            if (CAdES_ConnectionSettings != null)
            {
                if (MessageTimestamp_ConnectionSettings != null || SignatureTimestamp_ConnectionSettings != null)
                    throw new Exception("AddSign(): CAdES_ConnectionSettings != null && (MessageTimestamp_ConnectionSettings != null || SignatureTimestamp_ConnectionSettings != null)");
            }

            m_ProgressNotifier = ProgressNotifier;
            m_Proceeded = 0;

            HCRYPTMSG HCRYPTMSG;
            Stream TempInputStream = null;
            List<X509IssuerSerial> IssuerSerials;
            X509Certificate2Collection CoSignCertificates;
            List<CMS.Signature> Signatures;
            SortedDictionary<CMS.Signature, SignatureStatus> SignaturesStatus;

            // The first open yields the handle, the certificates and the existing signature tree.
            // A SourceStream, when given, is the external content and makes this a detached open.
            OpenSignedMessage(InputStream, SourceStream, null, out HCRYPTMSG, out IssuerSerials, out CoSignCertificates, out Signatures, out SignaturesStatus, new CMS.ProgressNotifier(FakeProgressNotifier));

            // Collects the hash algorithms that the new signers need and the message does not list
            // yet, without duplicates. For example, if the message lists A and the signers need A,
            // B and B, only B is added.
            List<string> AddedCryptoAlgOIDs = new List<string>();
            byte[] OriginalMessage = CMS.GetEncodedMessage(HCRYPTMSG);
            ICollection<string> MessgeDigestAlgorithms = CMS.GetMessgeDigestAlgorithms(OriginalMessage);
            for (int i = 0; i < Certificates.Count; i++)
            {
                string CryptoAlgOID = CMS.GetCryptAlgOID(Certificates[i], WinCrypt.CRYPT_HASH_ALG_OID_GROUP_ID);
                if (!AddedCryptoAlgOIDs.Contains(CryptoAlgOID) && !MessgeDigestAlgorithms.Contains(CryptoAlgOID))
                    AddedCryptoAlgOIDs.Add(CryptoAlgOID);
            }
            // If anything was added, the header is rewritten and the message is opened again, so
            // that the handle and the signature tree reflect the new algorithm list.
            if (AddedCryptoAlgOIDs.Count > 0)
            {
                MemoryStream MemoryStreamSource = null;
                byte[] NewOriginalMessage = CMS.AddMessgeDigestAlgorithms(OriginalMessage, AddedCryptoAlgOIDs);
                if (SourceStream != null)
                {
                    // For detached content, the new message bytes become the input. The external
                    // content is rewound and SourceStream.ResetHash is called for the new signers
                    // before the reopen reads the content again.
                    MemoryStreamSource = new MemoryStream(NewOriginalMessage);
                    SourceStream.Seek(0, SeekOrigin.Begin);
                    SourceStream.ResetHash(Certificates);
                    InputStream = MemoryStreamSource;
                }
                else
                {
                    // With embedded content, the content is copied into a temporary file together
                    // with the new header, and that file becomes the input for the reopen.
                    // The temporary file is deleted when it is closed at the end.
                    Base64BinaryStream base64Stream = new Base64BinaryStream(new FileStream(Path.GetTempFileName(), FileMode.Create, FileAccess.ReadWrite,
                        FileShare.None, 4096, FileOptions.DeleteOnClose), Base64BinaryStream.ConvertType.ToBinary);
                    // The original input is rewound so that AttachSignedData copies its content
                    // section from the beginning into the temporary copy.
                    InputStream.Seek(0, SeekOrigin.Begin);
                    AttachSignedData(NewOriginalMessage, InputStream, base64Stream, ProgressNotifier);
                    // From here on, InputStream is the temporary copy, both for the reopen and for
                    // the final attach. TempInputStream keeps the reference for closing it.
                    InputStream = TempInputStream = base64Stream;
                }
                // The reopen reads from the start of whichever stream InputStream now refers to.
                InputStream.Seek(0, SeekOrigin.Begin);

                OpenSignedMessage(InputStream, SourceStream, null, out HCRYPTMSG, out IssuerSerials, out CoSignCertificates, out Signatures, out SignaturesStatus, new CMS.ProgressNotifier(FakeProgressNotifier));
            }
            // From here on the content is not hashed further. New detached signers take their
            // digests from the hashes SourceStream already holds.
            if (SourceStream != null)
                SourceStream.ComputeHash = false;

            for (int i = 0; i < Certificates.Count; i++)
            {
                X509Certificate2 Certificate = Certificates[i];

                CMS.Signature Signature = new CMS.Signature((uint)CMS.Signature.SignatureKind.Signature, null, i, null, Certificate);
                Signature.IssuerSerial.IssuerName = Certificate.Issuer;
                Signature.IssuerSerial.SerialNumber = Certificate.SerialNumber;
                Signature.HashAlgorithmOID = CMS.GetCryptAlgOID(Certificate, WinCrypt.CRYPT_HASH_ALG_OID_GROUP_ID);
                SystemRoutines.ThrowIfFailed(CCryptOidInfo.GetAlgId(out Signature.HashAlgorithmAlgID, Signature.HashAlgorithmOID, WinCrypt.CRYPT_HASH_ALG_OID_GROUP_ID));

                // For detached content, the digest must come from SourceStream's hash for this
                // exact certificate, and that hash's ALG_ID must equal the one derived from the
                // certificate. With embedded content, MessageDigest stays null and message
                // timestamps become placeholders.
                if (SourceStream != null)
                {
                    uint hashAlgorithmAlgID;
                    bool bFound = false;
                    foreach (HashDataStream.CertificateHash CertificateHash in SourceStream.CertificateHashArray)
                    {
                        if (CompareCertificates(CertificateHash.Certificate, Certificate))
                        {
                            SystemRoutines.ThrowIfFailed(CertificateHash.CCryptUniHash.GetValue(out Signature.MessageDigest));
                            SystemRoutines.ThrowIfFailed(CertificateHash.CCryptUniHash.GetAlgId(out hashAlgorithmAlgID));
                            if (hashAlgorithmAlgID != Signature.HashAlgorithmAlgID)
                                throw new Exception("AddSign(): hashAlgorithmAlgID != signature.HashAlgorithmAlgID");
                            bFound = true;
                            break;
                        }
                    }
                    if (!bFound)
                        throw new Exception("AddSign(): Cannot find hash for certificate");
                }

                Signatures.Add(Signature);

                AddTimeStamps(Signature, CAdES_ConnectionSettings, MessageTimestamp_ConnectionSettings, SignatureTimestamp_ConnectionSettings);
            }

            // AnnexCertificates may draw on the message's existing certificates. AllCertificates,
            // the message certificates plus the annex, is what the fill steps search when
            // resolving each signer's certificate.
            X509Certificate2Collection AnnexCertificates = BuildAnnexCertificates(Certificates, IncludeOption, CoSignCertificates);
            X509Certificate2Collection AllCertificates = new X509Certificate2Collection(CoSignCertificates);
            AllCertificates.AddRange(AnnexCertificates);

            byte[] CMSMessage = null;

            if (CAdES_ConnectionSettings == null)
            {
                // CMS.AddSign appends the signatures to the opened handle and returns the new
                // encoding. The timestamp passes then work as in Sign, without the HashDataStream
                // check.
                CMSMessage = CMS.AddSign(HCRYPTMSG, Signatures, AnnexCertificates);
                if (MessageTimestamp_ConnectionSettings != null)
                {
                    Signatures = GetMessageSignatures(CMSMessage, Signatures);
                    FillMessageTimeStamps(Signatures, MessageTimestamp_ConnectionSettings, AllCertificates);
                    CMSMessage = CMS.UpdateTimeStamps(CMSMessage, Signatures, CMS.Signature.SignatureKind.MessageTimeStamp);
                }
                if (SignatureTimestamp_ConnectionSettings != null)
                {
                    Signatures = GetMessageSignatures(CMSMessage, Signatures);
                    FillSignatureTimeStamps(Signatures, SignatureTimestamp_ConnectionSettings, AllCertificates);
                    CMSMessage = CMS.UpdateTimeStamps(CMSMessage, Signatures, CMS.Signature.SignatureKind.SignatureTimeStamp);
                }
            }
            else
                CMSMessage = CMS.AddSignCAdES(HCRYPTMSG, Signatures, AnnexCertificates);
            // For embedded content, the new header is merged with the content section of
            // InputStream, which may be the temporary copy. For detached content, only the
            // signature bytes are written.
            if (SourceStream == null)
            {
                InputStream.Seek(0, SeekOrigin.Begin);
                AttachSignedData(CMSMessage, InputStream, OutputStream, ProgressNotifier);
            }
            else
                OutputStream.Write(CMSMessage, 0, CMSMessage.Length);
            OutputStream.Flush();
            // The temporary copy exists only when the header had to be rewritten for embedded
            // content, and it is closed only after the output has been flushed.
            if (TempInputStream != null)
                TempInputStream.Close();

            Settings.Trace(string.Format("[{0}] < [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));
        }

        /// <summary>
        /// Заверяющая подпись
        /// 
        /// Быстро
        /// </summary>
        public static void CoSign(Stream InputStream
            , Stream OutputStream
            , Stream SourceStream
            , HCRYPTMSG HCRYPTMSG
            , X509Certificate2Collection Certificates
            , X509Certificate2Collection CoSignCertificates
            , X509IncludeOption IncludeOption
            , List<CMS.Signature> Signatures
            , List<CMS.Signature> CoSignSignatures
            , List<ConnectionSettings> MessageTimestamp_ConnectionSettings
            , List<ConnectionSettings> SignatureTimestamp_ConnectionSettings
            , ConnectionSettings CAdES_ConnectionSettings
            , CMS.ProgressNotifier ProgressNotifier
            )
        {
            // Adds a counter-signature from each certificate in CoSignCertificates to each
            // signature in CoSignSignatures. It then re-encodes the message through CMS.CoSign or
            // CMS.CoSignCAdES.
            Settings.Trace(string.Format("[{0}] > [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));

            if (InputStream == null || OutputStream == null || HCRYPTMSG == null || Certificates == null || CoSignCertificates == null || Signatures == null || CoSignSignatures == null)
                throw new ArgumentNullException("CoSign(): InputStream == null || OutputStream == null || HCRYPTMSG == null || Certificates == null || CoSignCertificates == null || Signatures == null || CoSignSignatures == null");
            if (InputStream.CanSeek == false)
                throw new Exception("CoSign(): InputStream.CanSeek == false");
            if (CAdES_ConnectionSettings != null)
            {
                if (MessageTimestamp_ConnectionSettings != null || SignatureTimestamp_ConnectionSettings != null)
                    throw new Exception("CoSign(): CAdES_ConnectionSettings != null && (MessageTimestamp_ConnectionSettings != null || SignatureTimestamp_ConnectionSettings != null)");
            }


            foreach (CMS.Signature CoSignSignature in CoSignSignatures)
            {
                // A counter-signature is computed over the target's encrypted hash, so a target
                // without one stops the whole operation.
                if (CoSignSignature.EncryptedHash == null)
                    throw new Exception("CoSign(): coSignSignature.EncryptedHash == null");

                // New indexes continue after the existing counter-signatures. For example, a
                // target that already has 2, counter-signed with three certificates, gets indexes
                // 2, 3 and 4.
                int Index = CoSignSignature.GetCounterSignatures().Count;

                foreach (X509Certificate2 Certificate in CoSignCertificates)
                {
                    CMS.Signature Signature = new CMS.Signature((uint)CMS.Signature.SignatureKind.CounterSignature, CoSignSignature, Index++, null, Certificate);

                    Signature.IssuerSerial.IssuerName = Certificate.Issuer;
                    Signature.IssuerSerial.SerialNumber = Certificate.SerialNumber;

                    Signature.HashAlgorithmOID = CMS.GetCryptAlgOID(Certificate, WinCrypt.CRYPT_HASH_ALG_OID_GROUP_ID);
                    SystemRoutines.ThrowIfFailed(CCryptOidInfo.GetAlgId(out Signature.HashAlgorithmAlgID, Signature.HashAlgorithmOID, WinCrypt.CRYPT_HASH_ALG_OID_GROUP_ID));

                    // The counter-signature's digest is CMS.ComputeHash over the target's
                    // encrypted hash, using the new certificate. Because the digest is already
                    // known, AddTimeStamps fetches message tokens immediately.
                    Signature.MessageDigest = CMS.ComputeHash(Certificate, CoSignSignature.EncryptedHash);

                    CoSignSignature.InnerSignatures.Add(Signature);

                    AddTimeStamps(Signature, CAdES_ConnectionSettings, MessageTimestamp_ConnectionSettings, SignatureTimestamp_ConnectionSettings);
                }
            }

            // What to embed for the new signers is chosen with the message's existing certificates
            // as available sources. AllCertificates covers both groups so the fill steps can
            // resolve every signer.
            X509Certificate2Collection AnnexCertificates = BuildAnnexCertificates(CoSignCertificates, IncludeOption, Certificates);
            X509Certificate2Collection AllCertificates = new X509Certificate2Collection(Certificates);
            AllCertificates.AddRange(AnnexCertificates);

            byte[] CMSMessage = null;

            if (CAdES_ConnectionSettings == null)
            {
                // CMS.CoSign re-encodes the handle from the Signatures tree. The two timestamp
                // passes then read the new bytes back as in AddSign.
                CMSMessage = CMS.CoSign(HCRYPTMSG, Signatures, AnnexCertificates);
                if (MessageTimestamp_ConnectionSettings != null)
                {
                    Signatures = GetMessageSignatures(CMSMessage, Signatures);
                    FillMessageTimeStamps(Signatures, MessageTimestamp_ConnectionSettings, AllCertificates);
                    CMSMessage = CMS.UpdateTimeStamps(CMSMessage, Signatures, CMS.Signature.SignatureKind.MessageTimeStamp);
                }
                if (SignatureTimestamp_ConnectionSettings != null)
                {
                    Signatures = GetMessageSignatures(CMSMessage, Signatures);
                    FillSignatureTimeStamps(Signatures, SignatureTimestamp_ConnectionSettings, AllCertificates);
                    CMSMessage = CMS.UpdateTimeStamps(CMSMessage, Signatures, CMS.Signature.SignatureKind.SignatureTimeStamp);
                }
            }
            else
                CMSMessage = CMS.CoSignCAdES(HCRYPTMSG, Signatures, AnnexCertificates);
            // The output follows the same rule as AddSign: embedded content is merged back from
            // InputStream, and detached content gets only the signature bytes.
            if (SourceStream == null)
            {
                InputStream.Seek(0, SeekOrigin.Begin);
                AttachSignedData(CMSMessage, InputStream, OutputStream, ProgressNotifier);
            }
            else
                OutputStream.Write(CMSMessage, 0, CMSMessage.Length);
            OutputStream.Flush();

            Settings.Trace(string.Format("[{0}] < [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));
        }

        /// <summary>
        /// Adds timestamps to existing signatures in memory: either one CAdES entry with server
        /// settings, or signature timestamps fetched at once. No message is encoded or written
        /// here; the caller continues with the updated CadesSignatures objects.
        /// </summary>
        public static void CAdES(Stream InputStream
            , Stream OutputStream
            , Stream SourceStream
            , HCRYPTMSG HCRYPTMSG
            , X509Certificate2Collection Certificates
            , List<CMS.Signature> Signatures
            , List<CMS.Signature> CadesSignatures
            , List<ConnectionSettings> SignatureTimestamp_ConnectionSettings
            , ConnectionSettings CAdES_ConnectionSettings
            , CMS.ProgressNotifier ProgressNotifier
            )
        {
            Settings.Trace(string.Format("[{0}] > [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));

            if (InputStream == null || OutputStream == null || HCRYPTMSG == null || Certificates == null || Signatures == null || CadesSignatures == null)
                throw new ArgumentNullException("CAdES(): InputStream == null || OutputStream == null || HCRYPTMSG == null || Certificates == null || Signatures == null || CadesSignatures == null");
            if (InputStream.CanSeek == false)
                throw new Exception("CAdES(): InputStream.CanSeek == false");
            if (CAdES_ConnectionSettings != null && SignatureTimestamp_ConnectionSettings != null)
                throw new Exception("CoSign(): CAdES_ConnectionSettings != null && SignatureTimestamp_ConnectionSettings != null");

            // With neither setting given there is nothing to do. Both together were rejected just
            // above.
            if (CAdES_ConnectionSettings == null && SignatureTimestamp_ConnectionSettings == null)
            {
                Settings.Trace(string.Format("[{0}] < [{1}] - reason: [CAdES_ConnectionSettings == null && SignatureTimestamp_ConnectionSettings == null]", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));
                return;
            }

            foreach (CMS.Signature Signature in CadesSignatures)
            {
                // Each target must have its certificate resolved, an encrypted hash, and a hash
                // algorithm that matches its certificate.
                if (Signature.Certificate == null)
                    throw new Exception("CAdES(): signature.Certificate == null");
                if (Signature.EncryptedHash == null)
                    throw new Exception("CAdES(): signature.EncryptedHash == null");
                if (CMS.GetCryptAlgOID(Signature.Certificate, WinCrypt.CRYPT_HASH_ALG_OID_GROUP_ID) != Signature.HashAlgorithmOID)
                    throw new Exception("CAdES(): GetCryptAlgOID( signature.Certificate, WinCrypt.CRYPT_HASH_ALG_OID_GROUP_ID ) != signature.HashAlgorithmOID");

                if (CAdES_ConnectionSettings != null)
                {
                    CMS.TimeStamp TimeStamp = new CMS.TimeStamp((uint)CMS.Signature.SignatureKind.CadesTimeStampV2Attribute, Signature, 0);
                    TimeStamp.Tag = new CMS.CAdES_Settings(
                        CAdES_ConnectionSettings.Uri,
                        (int)(CAdES_ConnectionSettings.AuthType == ConnectionSettings.AuthTypes.None ? ConnectionSettings.AuthTypes.CADES_AUTH_ANONYMOUS : CAdES_ConnectionSettings.AuthType),
                        CAdES_ConnectionSettings.Username,
                        CAdES_ConnectionSettings.Password,
                        CAdES_ConnectionSettings.ClientCertificate,
                        CAdES_ConnectionSettings.ProxyUri,
                        (int)(CAdES_ConnectionSettings.ProxyAuthType == ConnectionSettings.AuthTypes.None ? ConnectionSettings.AuthTypes.CADES_AUTH_ANONYMOUS : CAdES_ConnectionSettings.ProxyAuthType),
                        CAdES_ConnectionSettings.ProxyUsername,
                        CAdES_ConnectionSettings.ProxyPassword);
                    Signature.InnerSignatures.Add(TimeStamp);
                }
                else if (SignatureTimestamp_ConnectionSettings != null)
                {
                    // Tokens are requested over the hash of the existing encrypted hash, one per
                    // server, and parsed immediately. Their indexes follow the server order
                    // starting at 0, whatever timestamps the signature already has.
                    List<byte[]> TimeStamps = GetTimeStamps(CMS.ComputeHash(Signature.Certificate, Signature.EncryptedHash), SignatureTimestamp_ConnectionSettings, Signature.HashAlgorithmOID);
                    for (int i = 0; i < TimeStamps.Count; i++)
                    {
                        CMS.TimeStamp TimeStamp = new CMS.TimeStamp((uint)CMS.Signature.SignatureKind.SignatureTimeStamp, Signature, i, TimeStamps[i]);
                        ParseTimeStamps(TimeStamp);
                        Signature.InnerSignatures.Add(TimeStamp);
                    }
                }
            }

            Settings.Trace(string.Format("[{0}] < [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));
        }

        public static void OpenSignedMessage(Stream InputMessageStream, Stream DetachedStream, Stream OutputMessageStream, out HCRYPTMSG HCRYPTMSG, out List<X509IssuerSerial> IssuerSerials, out X509Certificate2Collection Certificates,
            out List<CMS.Signature> Signatures, out SortedDictionary<CMS.Signature, CryptoRoutines.SignatureStatus> SignaturesStatus, CMS.ProgressNotifier ProgressNotifier)
        {
            // Opens an encoded signed message and builds the signature tree with certificates and
            // status slots. A DetachedStream, when given, supplies the external content; otherwise
            // OutputMessageStream is passed in its place and the detached flag is false.
            Settings.Trace(string.Format("[{0}] > [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));
            if (InputMessageStream == null)
                throw new ArgumentNullException("OpenSignedMessage(): InputMessageStream == null");

            Signatures = new List<CMS.Signature>();
            SignaturesStatus = new SortedDictionary<CMS.Signature, SignatureStatus>();

            CMS.GetSignedMsgInfo(InputMessageStream, DetachedStream ?? OutputMessageStream, DetachedStream != null, out HCRYPTMSG, out IssuerSerials, out Certificates, ProgressNotifier);
            // Signatures is replaced by the tree read from the handle.
            Signatures = CMS.GetSignatures(HCRYPTMSG);

            foreach (CMS.Signature Signature in Signatures)
            {
                // Only top-level signatures get a certificate here. The certificate is null when
                // the message does not contain a matching one.
                Signature.Certificate = FindCertificate(Signature.IssuerSerial, Certificates);

                // Every entry in the tree, top-level and inner, gets a status slot.
                PopulateSignaturesStatus(Signature, SignaturesStatus);

                ParseTimeStamps(Signature);
            }

            Settings.Trace(string.Format("[{0}] < [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));
        }

        public static void PopulateSignaturesStatus(SPS.Crypto.CMS.Signature Signature, SortedDictionary<SPS.Crypto.CMS.Signature, CryptoRoutines.SignatureStatus> SignaturesStatus)
        {
            // Adds a default SignatureStatus for the signature and, recursively, for every inner
            // entry. SortedDictionary orders its keys with CMS.Signature's comparer, and Add
            // throws when the comparer reports an equal key already present.
            Settings.Trace(string.Format("[{0}] > [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));

            SignaturesStatus.Add(Signature, new CryptoRoutines.SignatureStatus());
            foreach (SPS.Crypto.CMS.Signature InnerSignature in Signature.InnerSignatures)
                PopulateSignaturesStatus(InnerSignature, SignaturesStatus);

            Settings.Trace(string.Format("[{0}] < [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));
        }

        public static Exception VerifyTimeStamp(CMS.TimeStamp TimeStamp)
        {
            // A null result means the token verified; otherwise the returned exception carries the
            // reason. Nothing is thrown to the caller.
            return VerifyTimeStamp(TimeStamp, null);
        }

        public static Exception VerifyTimeStamp(CMS.TimeStamp TimeStamp, X509Certificate2 Certificate)
        {
            // Without an explicit certificate, Utils.GetTsaCertificate takes the TSA certificate
            // from the token. A supplied X509Certificate2 is converted to the BouncyCastle type
            // instead. TimeStampToken.Validate then checks the token against that certificate.
            Settings.Trace(string.Format("[{0}] > [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));

            Exception Error = null;
            try
            {
                TimeStampToken oToken = new TimeStampToken(new Org.BouncyCastle.Cms.CmsSignedData(TimeStamp.EncodedTimeStamp));

                Org.BouncyCastle.X509.X509Certificate TsaCertificate = null;
                if (Certificate == null)
                    TsaCertificate = Utils.GetTsaCertificate(oToken);
                else
                    TsaCertificate = SPS.Crypto.BouncyCastleEx.ConvertCertificate(Certificate);

                oToken.Validate(TsaCertificate);
            }
            catch (Exception ex)
            {
                // Parse errors, a missing TSA certificate and a failed validation all end here as
                // the returned value.
                Error = ex;
            }

            Settings.Trace(string.Format("[{0}] < [{1}] - [Exception].Message = {2}", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString(), Error == null ? "null" : Error.Message));

            return Error;
        }

        public static void ShowTimeStampInfo(IWin32Window Owner, string Caption, CMS.TimeStamp TimeStamp)
        {
            Settings.Trace(string.Format("[{0}] > [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));

            // The token is parsed before the dialog opens, so malformed bytes throw here rather
            // than inside the form.
            if (TimeStamp == null || TimeStamp.EncodedTimeStamp == null) 
                throw new ArgumentNullException("ShowTimeStampInfo(): TimeStamp == null || TimeStamp.EncodedTimeStamp == null");
            TimeStampToken timeStampToken = new TimeStampToken(new Org.BouncyCastle.Cms.CmsSignedData(TimeStamp.EncodedTimeStamp));
            TimeStampInfo frm = new TimeStampInfo(TimeStamp);
            // The dialog is modal; the method returns when the user closes it.
            frm.ShowDialog(Owner);
            
            Settings.Trace(string.Format("[{0}] < [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));
        }

        public static string VerifyTimeStampCertificate(CMS.TimeStamp TimeStamp)
        {
            // An empty string means the TSA certificate check passed; otherwise the string is the
            // exception text.
            return VerifyTimeStampCertificate(TimeStamp, null);
        }
        public static string VerifyTimeStampCertificate(CMS.TimeStamp TimeStamp, X509Certificate2 Certificate)
        {
            Settings.Trace(string.Format("[{0}] > [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));

            string Message = "";
            try
            {
                TimeStampToken oToken = new TimeStampToken(new Org.BouncyCastle.Cms.CmsSignedData(TimeStamp.EncodedTimeStamp));

                // Utils.ValidateTsaCertificate receives the optional certificate as given,
                // including null.
                Utils.ValidateTsaCertificate(oToken, Certificate);
            }
            catch (Exception ex)
            {
                Message = ex.Message;
            }

            Settings.Trace(string.Format("[{0}] < [{1}] - {2}", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString(), string.IsNullOrEmpty(Message) ? "\"\"" : Message));

            return Message;
        }

        static List<byte[]> GetTimeStamps(byte[] Hash, List<ConnectionSettings> ConnectionSettings, string HashAlgorithmOID)
        {
            // Requests one token per settings entry, in list order, so result i belongs to entry i
            // and to the placeholder with Index i. A failed request throws and no partial list is
            // returned. An empty settings list gives an empty result.
            Settings.Trace(string.Format("[{0}] > [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));

            if (Hash == null || ConnectionSettings == null)
                throw new ArgumentNullException("GetTimeStamps(): Hash == null || ConnectionSettings == null");

            List<byte[]> TimeStamps = new List<byte[]>(ConnectionSettings.Count < 2 ? 1 : ConnectionSettings.Count);

            foreach (ConnectionSettings connectionSettings in ConnectionSettings)
            {
                // Every server gets the same hash and algorithm OID. The nonce use, the URI and
                // the certificate-request flag come from each entry.
                TimeStampResponse timeStampResponse = Request.GetTimeStamp(HashAlgorithmOID, Hash, connectionSettings.UseNonce, connectionSettings.Uri
                    , true, connectionSettings.CertReq, 5000);

                // Only the encoded token is kept from each response.
                TimeStamps.Add(timeStampResponse.TimeStampToken.GetEncoded());
            }

            Settings.Trace(string.Format("[{0}] < [{1}] - [List<byte[]>].Count = {2}", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString(), TimeStamps.Count.ToString()));
            return TimeStamps;
        }

        static string CheckTSPStampFailInfoString(int FailInfo)
        {
            // Maps a TSP failure code to a resource text. Any code not listed here maps to the
            // text for an unknown code.
            switch (FailInfo)
            {
                case 0:
                    return Properties.Resources.CheckTSPStampFailInfoString0;
                case 1:
                    return Properties.Resources.CheckTSPStampFailInfoString1;
                case 5:
                    return Properties.Resources.CheckTSPStampFailInfoString5;
                case 14:
                    return Properties.Resources.CheckTSPStampFailInfoString14;
                case 15:
                    return Properties.Resources.CheckTSPStampFailInfoString15;
                case 16:
                    return Properties.Resources.CheckTSPStampFailInfoString16;
                case 17:
                    return Properties.Resources.CheckTSPStampFailInfoString17;
                case 25:
                    return Properties.Resources.CheckTSPStampFailInfoString25;
                default:
                    return Properties.Resources.CheckTSPStampFailInfoStringUnknown;
            }
        }

        private static void AttachData(byte[] DetachedSignature, Stream DataStream, Stream OutputStream, CMS.ProgressNotifier ProgressNotifier)
        {
            // Builds an attached message from a detached signature structure and raw content in
            // three phases. It copies the structure up to the encapsulated content, writes the
            // content wrapped by FormatEncapsulatedContentInfo, then skips the structure's own
            // content section and copies the rest.
            Settings.Trace(string.Format("[{0}] > [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));

            if (DetachedSignature == null || DataStream == null || OutputStream == null)
                throw new ArgumentNullException("AttachData(): DetachedSignature == null || DataStream == null || OutputStream == null");

            // The signature bytes are copied into a MemoryStream so that SignedDataStream can walk
            // them from the start.
            MemoryStream SignedStream = new MemoryStream();
            SignedStream.Write(DetachedSignature, 0, DetachedSignature.Length);
            SignedStream.Seek(0, SeekOrigin.Begin);

            SignedDataStream SignedDataStream = new SignedDataStream(SignedStream);

            byte[] Buffer = new byte[32768];
            int Count;
            // Записываем открытую часть сообщения ( тег 0x30 и структуру cmsRecepientInfos )
            while ((Count = SignedDataStream.Read(Buffer, 0, Buffer.Length, SignedDataStream.Mode.ReadToEncapsulatedContentInfo, true)) > 0)
            {
                OutputStream.Write(Buffer, 0, Count);

                // Each written block adds to m_Proceeded. A notifier that returns false cancels
                // with OperationCanceledException, leaving OutputStream partly written.
                if (ProgressNotifier != null)
                    if (!ProgressNotifier(m_Proceeded += Count))
                        throw new OperationCanceledException();
            }

            byte[] FormattedEncapsulatedContentInfo;
            // форматируем входящие данные, записываем их в вывод
            while ((FormattedEncapsulatedContentInfo = FormatEncapsulatedContentInfo(DataStream)) != null)
            {
                // DataStream must start at Position 0, because the wrapper writes its opening
                // header only for the first block. Each call returns one wrapped chunk, and null
                // ends this loop.
                OutputStream.Write(FormattedEncapsulatedContentInfo, 0, FormattedEncapsulatedContentInfo.Length);

                if (ProgressNotifier != null)
                    if (!ProgressNotifier(m_Proceeded += FormattedEncapsulatedContentInfo.Length))
                        throw new OperationCanceledException();
            }

            // читаем пропуская открытую часть сообщения cmsEncryptedContentInfo
            while ((Count = SignedDataStream.Read(Buffer, 0, Buffer.Length, SignedDataStream.Mode.ReadEncapsulatedContentInfo, false)) > 0) ;
            // читаем и записываем закрытую часть сообщения cmsCipherData
            while ((Count = SignedDataStream.Read(Buffer, 0, Buffer.Length, SignedDataStream.Mode.ReadFromEncapsulatedContentInfo, true)) > 0)
            {
                // The remainder of the signature structure after its content section is copied
                // unchanged, with progress counted the same way.
                OutputStream.Write(Buffer, 0, Count);

                if (ProgressNotifier != null)
                    if (!ProgressNotifier(m_Proceeded += Count))
                        throw new OperationCanceledException();
            }

            SignedDataStream.Close();

            OutputStream.Flush();

            Settings.Trace(string.Format("[{0}] < [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));
        }

        /// <summary>
        /// Добавляет данные в подписанное сообщение
        /// </summary>
        /// <param name="DetachedSignature">Подписанное сообщение без content</param>
        /// <param name="MessageStream">Содержимое данных для content</param>
        /// <param name="OutputStream">Поток</param>
        /// <param name="ProgressNotifier">Функция обратного вызова для контроля прогресса</param>
        private static void AttachSignedData(byte[] DetachedSignature, Stream MessageStream, Stream OutputStream, CMS.ProgressNotifier ProgressNotifier)
        {
            Settings.Trace(string.Format("[{0}] > [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));

            // Like AttachData, but the content section arrives already wrapped, taken from another
            // signed message in MessageStream, instead of as raw data. The header and trailer come
            // from DetachedSignature; only the content bytes come from MessageStream.
            MemoryStream SignedStream = new MemoryStream();
            SignedStream.Write(DetachedSignature, 0, DetachedSignature.Length);
            SignedStream.Seek(0, SeekOrigin.Begin);

            SignedDataStream SignedDataStream = new SignedDataStream(SignedStream);
            // MessageStream must be positioned at the start of its message; AddSign and CoSign
            // rewind it before calling.
            SignedDataStream SourceSignedDataStream = new SignedDataStream(MessageStream);

            byte[] Buffer = new byte[32768];
            int Count;
            // Записываем открытую часть сообщения (тег 0x30 и структуру cmsRecepientInfos) из сообщения
            while ((Count = SignedDataStream.Read(Buffer, 0, Buffer.Length, SignedDataStream.Mode.ReadToEncapsulatedContentInfo, true)) > 0)
            {
                OutputStream.Write(Buffer, 0, Count);

                if (ProgressNotifier != null)
                    if (!ProgressNotifier(m_Proceeded += Count))
                        throw new OperationCanceledException();
            }

            // пропускаем открытую часть файла до EncapsulatedContentInfo тоже из файла
            while (SourceSignedDataStream.Read(Buffer, 0, Buffer.Length, SignedDataStream.Mode.ReadToEncapsulatedContentInfo, false) > 0) ;
            // копируем данные из EncapsulatedContentInfo до следующей секции
            while ((Count = SourceSignedDataStream.Read(Buffer, 0, Buffer.Length, SignedDataStream.Mode.ReadEncapsulatedContentInfo, false)) > 0)
            {
                // The content section is copied byte for byte, so the new message keeps the
                // source's chunking of the content.
                OutputStream.Write(Buffer, 0, Count);

                if (ProgressNotifier != null)
                    if (!ProgressNotifier(m_Proceeded += Count))
                        throw new OperationCanceledException();
            }

            // Пропускаем EncapsulatedContentInfo в файле сообщения
            while (SignedDataStream.Read(Buffer, 0, Buffer.Length, SignedDataStream.Mode.ReadEncapsulatedContentInfo, false) > 0) ;
            // читаем и записываем закрытую часть сообщения cmsCipherData из сообщения
            while ((Count = SignedDataStream.Read(Buffer, 0, Buffer.Length, SignedDataStream.Mode.ReadFromEncapsulatedContentInfo, true)) > 0)
            {
                // The signature structure after its own content section is copied as is, with
                // progress counted the same way.
                OutputStream.Write(Buffer, 0, Count);

                if (ProgressNotifier != null)
                    if (!ProgressNotifier(m_Proceeded += Count))
                        throw new OperationCanceledException();
            }

            SignedDataStream.Close();
            SourceSignedDataStream.Close();

            OutputStream.Flush();

            Settings.Trace(string.Format("[{0}] < [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));
        }

        public static X509Certificate2Collection BuildAnnexCertificates(X509Certificate2Collection Certificates, X509IncludeOption IncludeOption, X509Certificate2Collection AvailableCertificates)
        {
            Settings.Trace(string.Format("[{0}] > [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));

            // A thin traced wrapper around CMS.BuildAnnexCertificates. A null result is traced as
            // count 0 and returned unchanged.
            X509Certificate2Collection Annexes = CMS.BuildAnnexCertificates(Certificates, IncludeOption, AvailableCertificates);

            Settings.Trace(string.Format("[{0}] < [{1}] - [X509Certificate2Collection].Count = {2}", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString(), Annexes == null ? "0" : Annexes.Count.ToString()));
            return Annexes;
        }

        static bool FakeProgressNotifier(long Progress)
        {
            // An adapter handed to the CMS routines: it records the reported position in
            // m_Proceeded and forwards it to the caller's notifier. Without a caller notifier it
            // returns true, so work goes on, and m_Proceeded is not updated.
            if (m_ProgressNotifier != null)
            {
                m_Proceeded = Progress;
                return m_ProgressNotifier(Progress);
            }
            return true;
        }

        /// <summary>
        /// Проверка подписи в файле
        /// </summary>
        public static bool IsSignedFile(string FileName)
        {
            // Checks only the opening of the file: a leading tag byte, a length, then a fixed byte
            // sequence. Signatures are not verified. Any failure is shown to the user and gives
            // false.
            try
            {
                using (FileStream fileStream = new FileStream(FileName, FileMode.Open, FileAccess.Read))
                {
                    Base64BinaryStream base64Stream = new Base64BinaryStream(fileStream, Base64BinaryStream.ConvertType.ToBinary);
                    SignedDataStream signedDataStream = new SignedDataStream(base64Stream);

                    byte[] Bytes;

                    if (!signedDataStream.ValidateByteArray("30", out Bytes))
                        throw new FormatException(Properties.Resources.Base64BinaryStream_Read_Format_Error);
                    // The length is read only to move past it; its value is not compared with the
                    // file size.
                    signedDataStream.GetASN1Length(out Bytes);
                    if (!signedDataStream.ValidateByteArray("06 09 2A 86 48 86 F7 0D 01 07 02", out Bytes))
                        throw new FormatException(Properties.Resources.Base64BinaryStream_Read_Format_Error);

                    signedDataStream.Close();
                }
            }
            catch (Exception Error)
            {
                MessageBox.Show(string.Format(Properties.Resources.Text_FileCheckError, FileName, Error.Message), Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Функция делает конверт
        /// </summary>
        /// <param name="Data"></param>
        /// <returns></returns>
        public static byte[] FormatEncapsulatedContentInfo(Stream Data)
        {
            // Если закончились данные - возвращаем null

            if (Data == null)
                throw new ArgumentNullException("FormatEncapsulatedContentInfo(): Data == null");
            // Returns null once the stream is exhausted, which ends the caller's loop. A stream
            // that is empty from the start returns null on the first call, so nothing is written
            // for it.
            if (Data.Position == Data.Length)
                return null;

            // Resulting Data Stream
            MemoryStream MemoryStream = new MemoryStream(32768 + 16 * 4 + 0x10);

            byte[] Buffer;

            // If it is all first block -= write additional header
            if (Data.Position == 0)
            {
                // Written only when reading starts at Position 0. Later calls continue the same
                // open structure.
                Buffer = GetBytes("30    80  06  09  2A 86 48 86 F7 0D 01 07 01     A0   80    24     80");
                MemoryStream.Write(Buffer, 0, Buffer.Length);
            }
            // declare additional variables
            byte[] OctetString = new byte[32768];
            int OctetStringCount = 0;
            ASN1Length ASN1Length;

            // Read stream by chunks
            while (true)
            {
                // Read may return fewer bytes than asked, so the buffer is filled over several
                // reads and OctetStringCount tracks how much it holds.
                int ReadBlock = Data.Read(OctetString, OctetStringCount, OctetString.Length - OctetStringCount);

                // if chunk is fully loaded
                if (ReadBlock == OctetString.Length - OctetStringCount)
                {
                    // write it
                    Buffer = GetBytes("04 82 80 00");
                    // A full 32768-byte chunk gets the fixed header above and is returned on its
                    // own. The trailer follows only if this chunk ended the stream; a stream of
                    // exactly 32768 bytes gives header, chunk and trailer in one call, and null on
                    // the next.
                    MemoryStream.Write(Buffer, 0, Buffer.Length);
                    MemoryStream.Write(OctetString, 0, OctetString.Length);

                    // if it is last block
                    if (Data.Position == Data.Length)
                    {
                        // end tag
                        Buffer = GetBytes("00 00 00 00 00 00");
                        MemoryStream.Write(Buffer, 0, Buffer.Length);
                    }

                    return MemoryStream.ToArray();
                }
                // if stream is fully loaded
                else if (ReadBlock == 0)
                {
                    // At end of stream, a partial chunk is written with its length encoded by
                    // ASN1Length. For a 40000-byte stream, the second call holds 7232 bytes and
                    // writes the tag, 0x82 0x1C 0x40, the data and the trailer; the third call
                    // returns null.
                    if (OctetStringCount != 0)
                    {
                        MemoryStream.WriteByte((byte)ASN1Tag.OctetString);
                        ASN1Length = new ASN1Length(OctetStringCount);
                        MemoryStream.Write(ASN1Length.GetBytes(), 0, ASN1Length.GetLength());
                        MemoryStream.Write(OctetString, 0, OctetStringCount);
                    }

                    // end tag
                    Buffer = GetBytes("00 00 00 00 00 00");
                    MemoryStream.Write(Buffer, 0, Buffer.Length);
                    return MemoryStream.ToArray();
                }

                // After a partial read, the loop keeps filling the same buffer from where it
                // stopped.
                OctetStringCount += ReadBlock;
            }
        }

        /// <summary>
        /// Функция строку
        /// "00 01 02 05 06" преобразует в байты
        /// с шагом 2 символа в hex
        /// </summary>
        /// <param name="HEXString"></param>
        /// <returns></returns>
        public static byte[] GetBytes(string HEXString)
        {
            // A null string yields an empty array instead of an exception.
            if (HEXString == null)
                return new byte[0];

            // Spaces are ignored wherever they appear, so "0A FF", "0AFF" and "0 A F F" all give {
            // 0x0A, 0xFF }.
            HEXString = HEXString.Replace(" ", "");

            // An odd number of digits left after removing spaces cannot form whole bytes.
            if ((HEXString.Length & 1) == 1)
                throw new ArgumentException("GetBytes(): Wrong HEXString");

            byte[] Result = new byte[HEXString.Length / 2];

            int index = 0;
            for (int i = 0; i < HEXString.Length; )
            {
                string tmp_string = HEXString.Substring(i, 2);
                // Each pair of digits is parsed as base 16. A character that is not a hex digit
                // makes Convert.ToByte throw FormatException.
                Result[index] = Convert.ToByte(tmp_string, 16);
                i += 2;
                index++;
            }

            return Result;
        }

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        delegate int InstallOIDFunctionsDelegate();

        public static void InstallOIDFunctions()
        {
            // Loads the native library by name, calls its
            // InstallCertDllVerifyCertificateChainPolicy export through a delegate, and unloads
            // the library again. A failure at each step is passed to SystemRoutines.ThrowIfFailed.
            Settings.Trace(string.Format("[{0}] > [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));

            IntPtr nLibrary = SystemRoutines.LoadLibrary("LordeNix.Utils.dll");
            if (nLibrary == IntPtr.Zero)
                SystemRoutines.ThrowIfFailed(true);

            IntPtr nInstallOIDFunctions = SystemRoutines.GetProcAddress(nLibrary, "InstallCertDllVerifyCertificateChainPolicy");
            if (nInstallOIDFunctions == IntPtr.Zero)
                SystemRoutines.ThrowIfFailed(true);

            InstallOIDFunctionsDelegate pInstallOIDFunctions = (InstallOIDFunctionsDelegate)Marshal.GetDelegateForFunctionPointer(nInstallOIDFunctions, typeof(InstallOIDFunctionsDelegate));
            // The export's integer result goes through ThrowIfFailed, so a failure code is raised
            // as an exception.
            SystemRoutines.ThrowIfFailed(pInstallOIDFunctions());

            if (!SystemRoutines.FreeLibrary(nLibrary))
                SystemRoutines.ThrowIfFailed(true);

            Settings.Trace(string.Format("[{0}] < [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));
        }

        public static void InstallOIDFunctions(out IntPtr PtrLibrary)
        {
            // Performs the same installation, but keeps the library loaded and returns its handle.
            // It pairs with FreeLibrary(IntPtr), which releases that handle.
            Settings.Trace(string.Format("[{0}] > [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));

            PtrLibrary = SystemRoutines.LoadLibrary("LordeNix.Utils.dll");
            if (PtrLibrary == IntPtr.Zero)
                SystemRoutines.ThrowIfFailed(true);

            IntPtr nInstallOIDFunctions = SystemRoutines.GetProcAddress(PtrLibrary, "InstallCertDllVerifyCertificateChainPolicy");
            if (nInstallOIDFunctions == IntPtr.Zero)
                SystemRoutines.ThrowIfFailed(true);

            InstallOIDFunctionsDelegate pInstallOIDFunctions = (InstallOIDFunctionsDelegate)Marshal.GetDelegateForFunctionPointer(nInstallOIDFunctions, typeof(InstallOIDFunctionsDelegate));
            SystemRoutines.ThrowIfFailed(pInstallOIDFunctions());

            Settings.Trace(string.Format("[{0}] < [{1}] - ", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), MethodInfo.GetCurrentMethod().ToString()));
        }

        public static void FreeLibrary(IntPtr PtrLibrary)
        {
            // Releases a handle obtained from InstallOIDFunctions(out IntPtr). A zero handle is
            // rejected before the system is called.
            if (PtrLibrary == IntPtr.Zero)
                throw new ArgumentNullException("FreeLibrary(): PtrLibrary == IntPtr.Zero.");

            if (!SystemRoutines.FreeLibrary(PtrLibrary))
                SystemRoutines.ThrowIfFailed(true);
        }

        /// <summary>
        /// The PIN prompt for the token path of Sign. It receives the token serial, with repeat
        /// true after the token rejected the previous PIN, and the returned string is passed to
        /// TokenGost.Sign.
        /// </summary>
        public delegate string EnterPinDelegate(string serial, bool repeat);

        /// <summary>
        /// None is the starting value of both statuses in a new SignatureStatus.
        /// </summary>
        public enum Status
        {
            None,
            OK,
            Error
        }

        /// <summary>
        /// A per-signature verification result, kept in the dictionary built by OpenSignedMessage.
        /// It holds a status and message for the signature itself and, separately, for its
        /// certificate.
        /// </summary>
        public class SignatureStatus
        {
            public Status Status;
            public string ErrorMessage;
            public X509Certificate2 Certificate;
            public Status CertificateStatus;
            public string CertificateErrorMessage;

            public SignatureStatus()
            {
                // The default: both statuses None, empty messages and no certificate.
                // PopulateSignaturesStatus creates one of these for every entry in the tree.
                Status = Status.None;
                ErrorMessage = "";
                CertificateStatus = Status.None;
                CertificateErrorMessage = "";
            }
            public SignatureStatus(Status Status, string ErrorMessage, X509Certificate2 Certificate, Status CertificateStatus, string CertificateErrorMessage)
            {
                this.Status = Status;
                this.ErrorMessage = ErrorMessage;
                this.Certificate = Certificate;
                this.CertificateStatus = CertificateStatus;
                this.CertificateErrorMessage = CertificateErrorMessage;
            }
        }
        // Кодировка размерности
        public struct ASN1Length
        {
            /// <summary>
            /// The length that was encoded. Changing it afterwards does not re-encode Bytes.
            /// </summary>
            public long Value;
            /// <summary>
            /// The encoded form, built by the constructor. It is null in a struct created with
            /// default, which GetBytes and GetLength reject.
            /// </summary>
            private byte[] Bytes;

            /// <summary>
            /// Создаем и инициализируем структуру по-умолчанию
            /// </summary>
            public ASN1Length(long Value)
            {
                // -1 is the only negative value accepted. It is encoded as the single BER
                // indefinite-length byte 0x80.
                if (Value < -1)
                    throw new ArgumentException("Value < -1");

                this.Value = Value;
                if (Value == -1)
                {
                    Bytes = new byte[1];
                    Bytes[0] = 0x80;
                    return;
                }
                // Short form: a length from 0 to 127 is one byte holding the value itself, so 100
                // gives 0x64.
                if (Value < 128)
                {
                    Bytes = new byte[1];
                    Bytes[0] = (byte)Value;
                    return;
                }
                else
                {
                    // Long form: the loop scans the eight bytes of Value from the most significant
                    // down, and the first non-zero byte fixes the count. For 300 (0x012C) that is
                    // i = 1, giving Bytes = { 0x82, 0x01, 0x2C }: 0x80 ORed with the number of
                    // content bytes, then the bytes in big-endian order.
                    int length = 0;
                    Bytes = null;
                    for (int i = 7; i >= 0; i--)
                    {
                        byte Byte = (byte)(Value >> (i << 3) & 0xFF);

                        if (length == 0 && Byte != 0)
                        {
                            // length = i + 2 is the leading byte plus i + 1 content bytes. Zero
                            // bytes above the first non-zero one are never written.
                            length = i + 2;
                            Bytes = new byte[length];
                            Bytes[0] = (byte)(0x80 | (i + 1));
                        }
                        if (length > 0)
                            Bytes[length - 1 - i] = Byte;
                    }
                }
            }

            /// <summary>
            /// Получаем закодированное значение длины
            /// </summary>
            public byte[] GetBytes()
            {
                // Guards against a struct created with default, whose Bytes is null.
                if (Bytes == null || Bytes.Length < 1)
                    throw new Exception("Bytes == null || Bytes.Length < 1");

                return Bytes;
            }

            /// <summary>
            /// Получаем размер закодированного значения длины
            /// </summary>
            public int GetLength()
            {
                if (Bytes == null || Bytes.Length < 1)
                    throw new Exception("Bytes == null || Bytes.Length < 1");

                // The number of encoded bytes: for example, 1 for a length of 100 and 3 for a
                // length of 300.
                return Bytes.Length;
            }
        }
    }
}
