// Stand-in for the maker's CMS signature tree nodes (CMS.Signature, CMS.TimeStamp, CMS.TypeSignatureKind).
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Threading;

namespace SPS.Crypto
{
    public partial class CMS
    {
        // Kind bits of Signature.Kind.
        public static class TypeSignatureKind
        {
            public const uint TimeStamp = 0x100;
            public const uint File = 0x200;
            public const uint Signature = 0x400;
            public const uint CAdES = 0x800;
            public const uint CounterSignature = 0x1000;
        }

        // A signer, countersigner or time stamp of a signed message; compared per instance.
        public class Signature : IComparable<Signature>, IComparable
        {
            public enum SignatureKind : uint
            {
                Signature = 0x01,
                MessageTimeStamp = 0x300,
                SignatureTimeStamp = 0x500,
                CadesTimeStampV2Attribute = 0x900,
                CounterSignature = 0x1000
            }

            static long m_Sequence;
            readonly long m_Number = Interlocked.Increment(ref m_Sequence);

            public uint Kind;
            public Signature Parent;
            public int Index;
            public Guid ID = Guid.NewGuid();
            public X509IssuerSerial IssuerSerial;
            public string HashAlgorithmOID;
            public uint HashAlgorithmAlgID;
            public byte[] MessageDigest;
            public byte[] EncryptedHash;
            public byte[] CMSG_SIGNER_INFO;
            public X509Certificate2 Certificate;
            public List<Signature> InnerSignatures = new List<Signature>();
            public object Tag;

            public Signature(uint Kind, Signature Parent, int Index, byte[] CMSG_SIGNER_INFO, X509Certificate2 Certificate)
            {
                this.Kind = Kind;
                this.Parent = Parent;
                this.Index = Index;
                this.CMSG_SIGNER_INFO = CMSG_SIGNER_INFO;
                this.Certificate = Certificate;
            }

            public List<Signature> GetCounterSignatures()
            {
                return InnerSignatures.FindAll(s => (s.Kind & TypeSignatureKind.CounterSignature) != 0);
            }

            public int CompareTo(Signature other)
            {
                return other == null ? 1 : m_Number.CompareTo(other.m_Number);
            }

            public int CompareTo(object obj)
            {
                return CompareTo(obj as Signature);
            }
        }

        // A time stamp token attached to a signer; EncodedTimeStamp is null while it is a placeholder.
        public class TimeStamp : Signature
        {
            public byte[] EncodedTimeStamp;
            public string PolicyID;
            public string HashAlgorithm;
            public byte[] HashValue;
            public string SerialNumber;
            public DateTime Time;
            public TimeSpan Accuracy;
            public bool Ordering;
            public bool HasNonce;
            public string TSAName;
            public X509Certificate2 TSACertificate;
            public X509Certificate2Collection Certificates = new X509Certificate2Collection();

            public TimeStamp(uint Kind, Signature Parent, int Index) : base(Kind, Parent, Index, null, null)
            {
            }

            public TimeStamp(uint Kind, Signature Parent, int Index, byte[] EncodedTimeStamp) : this(Kind, Parent, Index)
            {
                this.EncodedTimeStamp = EncodedTimeStamp;
            }
        }
    }
}
