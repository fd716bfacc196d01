// Stand-in for the maker's CMS class (CryptoAPI message functions): hooks, algorithm choice, hashing and helpers, on BouncyCastle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Esf;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X500;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.Utilities.Encoders;
using Attribute = Org.BouncyCastle.Asn1.Cms.Attribute;

namespace SPS.Crypto
{
    public partial class CMS
    {
        // Called with the running byte count; false cancels (OperationCanceledException).
        public delegate bool ProgressNotifier(long Proceeded);

        public static Action<string> TraceMethod;

        // Gets the DER SET OF Attribute of a new signer's signed attributes and returns the set to sign.
        public static Func<byte[], byte[]> SignedAttibutesPreprocess;

        // Default algorithm for the certificate's key: group 1 = hash, group 2 = content encryption.
        public static string GetCryptAlgOID(X509Certificate2 Certificate, uint GroupId)
        {
            string keyOid = Certificate.PublicKey.Oid.Value;
            if (GroupId == WinCrypt.CRYPT_HASH_ALG_OID_GROUP_ID)
            {
                if (keyOid == "1.2.643.2.2.19")
                    return "1.2.643.2.2.9";
                if (keyOid == "1.2.643.7.1.1.1.1")
                    return "1.2.643.7.1.1.2.2";
                if (keyOid == "1.2.643.7.1.1.1.2")
                    return "1.2.643.7.1.1.2.3";
                return "2.16.840.1.101.3.4.2.1";
            }
            if (GroupId == WinCrypt.CRYPT_ENCRYPT_ALG_OID_GROUP_ID)
                return keyOid.StartsWith("1.2.643.") ? "1.2.643.2.2.21" : "2.16.840.1.101.3.4.1.42";
            throw new ArgumentException("GetCryptAlgOID(): unknown GroupId " + GroupId);
        }

        public static bool CompareBytes(byte[] Bytes1, byte[] Bytes2)
        {
            return Bytes1 != null && Bytes2 != null && Arrays.AreEqual(Bytes1, Bytes2);
        }

        public static bool CompareBytes(byte[] Bytes1, byte[] Bytes2, bool NullsEqual)
        {
            if (Bytes1 == null && Bytes2 == null)
                return NullsEqual;
            return CompareBytes(Bytes1, Bytes2);
        }

        public static byte[] ComputeHash(X509Certificate2 Certificate, byte[] Data)
        {
            return DigestUtilities.CalculateDigest(GetCryptAlgOID(Certificate, WinCrypt.CRYPT_HASH_ALG_OID_GROUP_ID), Data);
        }

        public static byte[] ComputeHash(Stream Stream, Oid HashOid, ProgressNotifier Notifier, int BufferSize)
        {
            IDigest digest = DigestUtilities.GetDigest(HashOid.Value);
            ReadContent(Stream, new IDigest[] { digest }, Notifier, null, BufferSize);
            return DigestUtilities.DoFinal(digest);
        }

        // Certificates to put into a message for the signers' certificates, without those already Available.
        public static X509Certificate2Collection BuildAnnexCertificates(X509Certificate2Collection Certificates, X509IncludeOption IncludeOption, X509Certificate2Collection AvailableCertificates)
        {
            X509Certificate2Collection annex = new X509Certificate2Collection();
            if (IncludeOption == X509IncludeOption.None)
                return annex;
            foreach (X509Certificate2 certificate in Certificates)
            {
                List<X509Certificate2> chain = new List<X509Certificate2>();
                if (IncludeOption == X509IncludeOption.EndCertOnly)
                    chain.Add(certificate);
                else
                {
                    X509Chain x509Chain = new X509Chain();
                    x509Chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                    x509Chain.Build(certificate);
                    chain.Add(certificate);
                    for (int i = 1; i < x509Chain.ChainElements.Count; i++)
                    {
                        X509Certificate2 element = x509Chain.ChainElements[i].Certificate;
                        if (IncludeOption == X509IncludeOption.WholeChain || element.Subject != element.Issuer)
                            chain.Add(element);
                    }
                }
                foreach (X509Certificate2 element in chain)
                    if (!ContainsCertificate(annex, element) && !ContainsCertificate(AvailableCertificates, element))
                        annex.Add(element);
            }
            return annex;
        }

        // Adds id-aa-ets-signerLocation to a DER SET OF Attribute; empty parts are left out, at most 6 postal lines.
        public static byte[] AddSignerLocation(byte[] Attributes, string Country, string Locality, string[] PostalAddress)
        {
            List<DirectoryString> postal = new List<DirectoryString>();
            if (PostalAddress != null)
                foreach (string line in PostalAddress)
                    if (!string.IsNullOrEmpty(line) && postal.Count < 6)
                        postal.Add(new DirectoryString(line));
            if (string.IsNullOrEmpty(Country) && string.IsNullOrEmpty(Locality) && postal.Count == 0)
                return Attributes;
            SignerLocation location = new SignerLocation(
                string.IsNullOrEmpty(Country) ? null : new DirectoryString(Country),
                string.IsNullOrEmpty(Locality) ? null : new DirectoryString(Locality),
                postal.Count == 0 ? null : postal.ToArray());
            Asn1EncodableVector attributes = ToVector(Asn1Set.GetInstance(Asn1Object.FromByteArray(Attributes)));
            attributes.Add(new Attribute(PkcsObjectIdentifiers.IdAAEtsSignerLocation, new DerSet(location)));
            return new DerSet(attributes).GetEncoded();
        }

        static void Trace(string Message)
        {
            TraceMethod?.Invoke("[SPS.Crypto.CMS] " + Message);
        }

        // Reads Stream to its end into offset 0 of the buffer (HashDataStream hashes Buffer[0..n) whatever the offset),
        // feeding the digests and the sink and reporting the running count.
        static void ReadContent(Stream Stream, ICollection<IDigest> Digests, ProgressNotifier Notifier, Action<byte[], int> Sink, int BufferSize = 65536)
        {
            byte[] buffer = new byte[BufferSize];
            long total = 0;
            int count;
            while ((count = Stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                foreach (IDigest digest in Digests)
                    digest.BlockUpdate(buffer, 0, count);
                Sink?.Invoke(buffer, count);
                total += count;
                if (Notifier != null && !Notifier(total))
                    throw new OperationCanceledException();
            }
        }

        // Issuer and serial formatted as X509Certificate2.Issuer and .SerialNumber give them.
        static string FormatName(X509Name Name)
        {
            return new X500DistinguishedName(Name.GetEncoded()).Name;
        }

        static string FormatSerial(BigInteger Serial)
        {
            return Hex.ToHexString(Serial.ToByteArray()).ToUpperInvariant();
        }

        static bool ContainsCertificate(X509Certificate2Collection Certificates, X509Certificate2 Certificate)
        {
            if (Certificates != null)
                foreach (X509Certificate2 certificate in Certificates)
                    if (Arrays.AreEqual(certificate.RawData, Certificate.RawData))
                        return true;
            return false;
        }

        static Asn1EncodableVector ToVector(Asn1Set Set)
        {
            return Set == null ? new Asn1EncodableVector() : new Asn1EncodableVector(Set.ToArray());
        }

        // A SET kept in the given order (new DerSet(vector) sorts, which would move signers and time stamps).
        static Asn1Set MakeSet(Asn1EncodableVector Elements)
        {
            return Asn1Set.GetInstance(new DerTaggedObject(false, 0, new DerSequence(Elements)), false);
        }

        // Passes writes to the caller's stream but never flushes or closes it (BouncyCastle closes the streams it gets).
        class CallerStream : Stream
        {
            readonly Stream m_Stream;

            public CallerStream(Stream Stream)
            {
                m_Stream = Stream;
            }

            public override bool CanRead { get { return false; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return true; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

            public override void Write(byte[] Buffer, int Offset, int Count)
            {
                m_Stream.Write(Buffer, Offset, Count);
            }

            public override void Flush()
            {
            }

            public override int Read(byte[] Buffer, int Offset, int Count)
            {
                throw new NotSupportedException();
            }

            public override long Seek(long Offset, SeekOrigin Origin)
            {
                throw new NotSupportedException();
            }

            public override void SetLength(long Value)
            {
                throw new NotSupportedException();
            }
        }
    }
}
