// Stand-in for the maker's CMS signed-message functions (open, sign, add, countersign, delete, stamp placeholders) at ASN.1 level with BouncyCastle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.Utilities.Encoders;
using Attribute = Org.BouncyCastle.Asn1.Cms.Attribute;
using AttributeTable = Org.BouncyCastle.Asn1.Cms.AttributeTable;
using ContentInfo = Org.BouncyCastle.Asn1.Cms.ContentInfo;
using SignedData = Org.BouncyCastle.Asn1.Cms.SignedData;
using SignerInfo = Org.BouncyCastle.Asn1.Cms.SignerInfo;
using Time = Org.BouncyCastle.Asn1.Cms.Time;

namespace SPS.Crypto
{
    public partial class CMS
    {
        // Unsigned attribute that holds each time stamp kind (placeholder value: NULL).
        static readonly Dictionary<uint, DerObjectIdentifier> StampAttributes = new Dictionary<uint, DerObjectIdentifier>
        {
            { (uint)Signature.SignatureKind.MessageTimeStamp, new DerObjectIdentifier("1.2.840.113549.1.9.16.2.20") },
            { (uint)Signature.SignatureKind.SignatureTimeStamp, new DerObjectIdentifier("1.2.840.113549.1.9.16.2.14") },
            { (uint)Signature.SignatureKind.CadesTimeStampV2Attribute, new DerObjectIdentifier("1.2.840.113549.1.9.16.2.25") }
        };

        // What a rebuild of a message does besides copying it.
        class BuildContext
        {
            public DerObjectIdentifier ContentType;
            public Dictionary<string, byte[]> Digests;  // content digest per algorithm, for new signers
            public X509Certificate2Collection Annex;    // certificates to add
            public List<Signature> Delete;              // signers and countersigners to remove
            public uint UpdateKind;                     // time stamp kind whose placeholders get their tokens
            public bool CAdES;                          // pending CAdES stamps are fetched (the *CAdES routines and signing)
        }

        public static bool IsDetached(Stream Message)
        {
            SignedDataParser parser = OpenSignedData(Message);
            parser.GetDigestAlgorithms().ToAsn1Object();
            return parser.GetEncapContentInfo().GetContent(Asn1Tags.OctetString) == null;
        }

        // Parses a signed message, hashing its content (embedded, or Content when Detached) with every listed digest
        // algorithm; the embedded content is copied to Content when that is given.
        public static void GetSignedMsgInfo(Stream Message, Stream Content, bool Detached, out HCRYPTMSG HCRYPTMSG,
            out List<X509IssuerSerial> IssuerSerials, out X509Certificate2Collection Certificates, ProgressNotifier ProgressNotifier)
        {
            Trace("GetSignedMsgInfo");
            SignedDataParser parser = OpenSignedData(Message);
            DerInteger version = parser.Version;
            Asn1EncodableVector digestAlgorithms = ToVector(Asn1Set.GetInstance(parser.GetDigestAlgorithms().ToAsn1Object()));
            Dictionary<string, IDigest> digests = new Dictionary<string, IDigest>();
            foreach (Asn1Encodable algorithm in digestAlgorithms)
            {
                string oid = AlgorithmIdentifier.GetInstance(algorithm).Algorithm.Id;
                if (!digests.ContainsKey(oid))
                    digests.Add(oid, DigestUtilities.GetDigest(oid));
            }

            ContentInfoParser encapContentInfo = parser.GetEncapContentInfo();
            DerObjectIdentifier contentType = encapContentInfo.ContentType;
            Asn1OctetStringParser embedded = (Asn1OctetStringParser)encapContentInfo.GetContent(Asn1Tags.OctetString);
            if (Detached)
            {
                if (embedded != null)
                    ReadContent(embedded.GetOctetStream(), new IDigest[0], null, null);
                ReadContent(Content, digests.Values, ProgressNotifier, null);
            }
            else if (embedded != null)
                ReadContent(embedded.GetOctetStream(), digests.Values, ProgressNotifier, Content == null ? (Action<byte[], int>)null : (buffer, count) => Content.Write(buffer, 0, count));

            Asn1SetParser certificatesParser = parser.GetCertificates();
            Asn1EncodableVector certificates = ToVector(certificatesParser == null ? null : Asn1Set.GetInstance(certificatesParser.ToAsn1Object()));
            Asn1SetParser crlsParser = parser.GetCrls();
            Asn1Set crls = crlsParser == null ? null : Asn1Set.GetInstance(crlsParser.ToAsn1Object());
            Asn1EncodableVector signerInfos = ToVector(Asn1Set.GetInstance(parser.GetSignerInfos().ToAsn1Object()));

            HCRYPTMSG = new HCRYPTMSG();
            HCRYPTMSG.Message = WrapSignedData(EncodeSignedData(version, digestAlgorithms, contentType, certificates, crls, signerInfos));
            HCRYPTMSG.Digests = new Dictionary<string, byte[]>();
            if (Detached || embedded != null)
                foreach (KeyValuePair<string, IDigest> digest in digests)
                    HCRYPTMSG.Digests.Add(digest.Key, DigestUtilities.DoFinal(digest.Value));

            IssuerSerials = new List<X509IssuerSerial>();
            foreach (Asn1Encodable signerInfo in signerInfos)
            {
                X509IssuerSerial issuerSerial;
                if (GetIssuerSerial(SignerInfo.GetInstance(signerInfo).SignerID, out issuerSerial))
                    IssuerSerials.Add(issuerSerial);
            }
            Certificates = new X509Certificate2Collection();
            foreach (Asn1Encodable certificate in certificates)
                if (certificate is Asn1Sequence)
                    Certificates.Add(new X509Certificate2(certificate.GetEncoded()));
        }

        public static List<Signature> GetSignatures(HCRYPTMSG HCRYPTMSG)
        {
            return GetSignatures(HCRYPTMSG.Message);
        }

        // The signature tree of a message: signers, their countersignatures and time stamps (placeholders included).
        public static List<Signature> GetSignatures(byte[] Message)
        {
            List<Signature> signatures = new List<Signature>();
            int index = 0;
            foreach (Asn1Encodable signerInfo in DecodeSignedData(Message).SignerInfos)
                signatures.Add(ParseSignerInfo(SignerInfo.GetInstance(signerInfo), (uint)Signature.SignatureKind.Signature, null, index++));
            return signatures;
        }

        public static byte[] GetEncodedMessage(HCRYPTMSG HCRYPTMSG)
        {
            return HCRYPTMSG.Message;
        }

        public static ICollection<string> GetMessgeDigestAlgorithms(byte[] Message)
        {
            return new List<string>(DigestOids(ToVector(DecodeSignedData(Message).DigestAlgorithms)));
        }

        // Signs Content for the new Signatures and writes the finished message, attached or detached.
        public static void Sign(Stream Content, Stream Output, bool Detached, List<Signature> Signatures, X509Certificate2Collection AnnexCertificates, ProgressNotifier ProgressNotifier)
        {
            Trace("Sign");
            if (Detached)
            {
                byte[] message = WrapSignedData(SignContent(Content, Signatures, AnnexCertificates, ProgressNotifier, null));
                Output.Write(message, 0, message.Length);
            }
            else
                SignContent(Content, Signatures, AnnexCertificates, ProgressNotifier, Output);
        }

        // As Sign, detached, into memory; pending time stamps become placeholders, CAdES stamps are fetched.
        public static byte[] SignTimeStamps(Stream Content, List<Signature> Signatures, X509Certificate2Collection AnnexCertificates, ProgressNotifier ProgressNotifier)
        {
            Trace("SignTimeStamps");
            return WrapSignedData(SignContent(Content, Signatures, AnnexCertificates, ProgressNotifier, null));
        }

        public static byte[] SignCAdES(Stream Content, List<Signature> Signatures, X509Certificate2Collection AnnexCertificates, ProgressNotifier ProgressNotifier)
        {
            Trace("SignCAdES");
            return WrapSignedData(SignContent(Content, Signatures, AnnexCertificates, ProgressNotifier, null));
        }

        // Puts EncodedTimeStamp of the parsed time stamps of this kind in place of their placeholders.
        public static byte[] UpdateTimeStamps(byte[] Message, List<Signature> Signatures, Signature.SignatureKind Kind)
        {
            Trace("UpdateTimeStamps " + Kind);
            return Rebuild(Message, Signatures, new BuildContext { UpdateKind = (uint)Kind });
        }

        // Adds the new signers of Signatures (CMSG_SIGNER_INFO == null) in parallel to those of the message.
        public static byte[] AddSign(HCRYPTMSG HCRYPTMSG, List<Signature> Signatures, X509Certificate2Collection AnnexCertificates)
        {
            Trace("AddSign");
            return Rebuild(HCRYPTMSG.Message, Signatures, new BuildContext { Digests = HCRYPTMSG.Digests, Annex = AnnexCertificates });
        }

        public static byte[] AddSignCAdES(HCRYPTMSG HCRYPTMSG, List<Signature> Signatures, X509Certificate2Collection AnnexCertificates)
        {
            Trace("AddSignCAdES");
            return Rebuild(HCRYPTMSG.Message, Signatures, new BuildContext { Digests = HCRYPTMSG.Digests, Annex = AnnexCertificates, CAdES = true });
        }

        // Adds the new countersignatures found in the tree below the message's signers.
        public static byte[] CoSign(HCRYPTMSG HCRYPTMSG, List<Signature> Signatures, X509Certificate2Collection AnnexCertificates)
        {
            Trace("CoSign");
            return Rebuild(HCRYPTMSG.Message, Signatures, new BuildContext { Digests = HCRYPTMSG.Digests, Annex = AnnexCertificates });
        }

        public static byte[] CoSignCAdES(HCRYPTMSG HCRYPTMSG, List<Signature> Signatures, X509Certificate2Collection AnnexCertificates)
        {
            Trace("CoSignCAdES");
            return Rebuild(HCRYPTMSG.Message, Signatures, new BuildContext { Digests = HCRYPTMSG.Digests, Annex = AnnexCertificates, CAdES = true });
        }

        // Removes the signers and countersigners in DeleteSignatures (nodes of the tree Signatures).
        public static byte[] DeleteSign(HCRYPTMSG HCRYPTMSG, List<Signature> Signatures, List<Signature> DeleteSignatures)
        {
            Trace("DeleteSign");
            return Rebuild(HCRYPTMSG.Message, Signatures, new BuildContext { Delete = DeleteSignatures });
        }

        // Throws unless the signer's signature over the content (or, for a countersignature, over the parent's
        // signature value) verifies with Certificate. A signer without signed attributes signs the digest itself.
        public static void VerifySignature(HCRYPTMSG HCRYPTMSG, Signature Signature, X509Certificate2 Certificate)
        {
            Trace("VerifySignature");
            SignerInfo signerInfo = SignerInfo.GetInstance(Asn1Object.FromByteArray(Signature.CMSG_SIGNER_INFO));
            string digestOid = signerInfo.DigestAlgorithm.Algorithm.Id;
            byte[] digest;
            if ((Signature.Kind & TypeSignatureKind.CounterSignature) != 0)
                digest = DigestUtilities.CalculateDigest(digestOid, Signature.Parent.EncryptedHash);
            else if (!HCRYPTMSG.Digests.TryGetValue(digestOid, out digest))
                throw new CmsException("The digest of the signed content is not available");

            byte[] signedDigest = digest;
            if (signerInfo.AuthenticatedAttributes != null)
            {
                Attribute messageDigest = new AttributeTable(signerInfo.AuthenticatedAttributes)[CmsAttributes.MessageDigest];
                if (messageDigest == null || !CompareBytes(Asn1OctetString.GetInstance(messageDigest.AttrValues[0]).GetOctets(), digest))
                    throw new CmsException("The message digest does not match the signed content");
                signedDigest = DigestUtilities.CalculateDigest(digestOid, signerInfo.AuthenticatedAttributes.GetEncoded(Asn1Encodable.Der));
            }

            AsymmetricKeyParameter key = DotNetUtilities.FromX509Certificate(Certificate).GetPublicKey();
            byte[] signature = signerInfo.EncryptedDigest.GetOctets();
            bool valid;
            if (key is RsaKeyParameters)
            {
                RsaDigestSigner signer = new RsaDigestSigner(new NullDigest(), new DerObjectIdentifier(digestOid));
                signer.Init(false, key);
                signer.BlockUpdate(signedDigest, 0, signedDigest.Length);
                valid = signer.VerifySignature(signature);
            }
            else
            {
                // GOST R 34.10: 64 bytes s||r, as Gost3410DigestSigner encodes them.
                ECGost3410Signer signer = new ECGost3410Signer();
                signer.Init(false, key);
                valid = signature.Length == 64 && signer.VerifySignature(signedDigest,
                    new BigInteger(1, signature, 32, 32), new BigInteger(1, signature, 0, 32));
            }
            if (!valid)
                throw new CmsException("The signature is not valid");
        }

        static SignedDataParser OpenSignedData(Stream Message)
        {
            ContentInfoParser contentInfo = new ContentInfoParser((Asn1SequenceParser)new Asn1StreamParser(Message).ReadObject());
            if (!CmsObjectIdentifiers.SignedData.Equals(contentInfo.ContentType))
                throw new CmsException("The file is not a signed message");
            return SignedDataParser.GetInstance(contentInfo.GetContent(Asn1Tags.Sequence));
        }

        static SignedData DecodeSignedData(byte[] Message)
        {
            return SignedData.GetInstance(ContentInfo.GetInstance(Asn1Object.FromByteArray(Message)).Content);
        }

        static byte[] WrapSignedData(Asn1Sequence SignedData)
        {
            return new DerSequence(CmsObjectIdentifiers.SignedData, new DerTaggedObject(true, 0, SignedData)).GetEncoded();
        }

        // SignedData without eContent, every SET kept in the given order.
        static Asn1Sequence EncodeSignedData(DerInteger Version, Asn1EncodableVector DigestAlgorithms, DerObjectIdentifier ContentType,
            Asn1EncodableVector Certificates, Asn1Set Crls, Asn1EncodableVector SignerInfos)
        {
            Asn1EncodableVector signedData = new Asn1EncodableVector(Version, MakeSet(DigestAlgorithms), new DerSequence(ContentType));
            if (Certificates.Count > 0)
                signedData.Add(new DerTaggedObject(false, 0, new DerSequence(Certificates)));
            if (Crls != null)
                signedData.Add(new DerTaggedObject(false, 1, new DerSequence(ToVector(Crls))));
            signedData.Add(MakeSet(SignerInfos));
            return new DerSequence(signedData);
        }

        // SignerInfo with the given unsigned attributes; with null = CMSG_SIGNER_INFO.
        static Asn1Sequence EncodeSignerInfo(SignerInfo SignerInfo, Asn1EncodableVector UnsignedAttributes)
        {
            Asn1EncodableVector signerInfo = new Asn1EncodableVector(SignerInfo.Version, SignerInfo.SignerID, SignerInfo.DigestAlgorithm);
            if (SignerInfo.AuthenticatedAttributes != null)
                signerInfo.Add(new DerTaggedObject(false, 0, new DerSequence(ToVector(SignerInfo.AuthenticatedAttributes))));
            signerInfo.Add(SignerInfo.DigestEncryptionAlgorithm);
            signerInfo.Add(SignerInfo.EncryptedDigest);
            if (UnsignedAttributes != null && UnsignedAttributes.Count > 0)
                signerInfo.Add(new DerTaggedObject(false, 1, new DerSequence(UnsignedAttributes)));
            return new DerSequence(signerInfo);
        }

        static bool GetIssuerSerial(SignerIdentifier SignerID, out X509IssuerSerial IssuerSerial)
        {
            IssuerSerial = new X509IssuerSerial();
            if (SignerID.IsTagged)
                return false;
            IssuerAndSerialNumber id = IssuerAndSerialNumber.GetInstance(SignerID.ID);
            IssuerSerial.IssuerName = FormatName(id.Name);
            IssuerSerial.SerialNumber = FormatSerial(id.SerialNumber.Value);
            return true;
        }

        static Signature ParseSignerInfo(SignerInfo SignerInfo, uint Kind, Signature Parent, int Index)
        {
            Signature signature = new Signature(Kind, Parent, Index, EncodeSignerInfo(SignerInfo, null).GetEncoded(), null);
            GetIssuerSerial(SignerInfo.SignerID, out signature.IssuerSerial);
            signature.HashAlgorithmOID = SignerInfo.DigestAlgorithm.Algorithm.Id;
            CCryptOidInfo.GetAlgId(out signature.HashAlgorithmAlgID, signature.HashAlgorithmOID, WinCrypt.CRYPT_HASH_ALG_OID_GROUP_ID);
            signature.EncryptedHash = SignerInfo.EncryptedDigest.GetOctets();
            if (SignerInfo.AuthenticatedAttributes != null)
            {
                Attribute messageDigest = new AttributeTable(SignerInfo.AuthenticatedAttributes)[CmsAttributes.MessageDigest];
                if (messageDigest != null)
                    signature.MessageDigest = Asn1OctetString.GetInstance(messageDigest.AttrValues[0]).GetOctets();
            }
            if (SignerInfo.UnauthenticatedAttributes == null)
                return signature;

            Dictionary<uint, int> indexes = new Dictionary<uint, int>();
            foreach (Asn1Encodable element in SignerInfo.UnauthenticatedAttributes)
            {
                Attribute attribute = Attribute.GetInstance(element);
                uint kind = AttributeKind(attribute.AttrType);
                if (kind == 0)
                    continue;
                foreach (Asn1Encodable value in attribute.AttrValues)
                {
                    int index = NextIndex(indexes, kind);
                    if (kind == TypeSignatureKind.CounterSignature)
                        signature.InnerSignatures.Add(ParseSignerInfo(SignerInfo.GetInstance(value), kind, signature, index));
                    else if (value is DerNull)
                        signature.InnerSignatures.Add(new TimeStamp(kind, signature, index));
                    else
                    {
                        TimeStamp timeStamp = new TimeStamp(kind, signature, index, value.GetEncoded());
                        foreach (Asn1Encodable tokenSigner in SignedData.GetInstance(ContentInfo.GetInstance(value).Content).SignerInfos)
                            GetIssuerSerial(SignerInfo.GetInstance(tokenSigner).SignerID, out timeStamp.IssuerSerial);
                        signature.InnerSignatures.Add(timeStamp);
                    }
                }
            }
            return signature;
        }

        // Kind of the nodes an unsigned attribute holds; 0 for attributes outside the tree.
        static uint AttributeKind(DerObjectIdentifier AttrType)
        {
            if (CmsAttributes.CounterSignature.Equals(AttrType))
                return TypeSignatureKind.CounterSignature;
            foreach (KeyValuePair<uint, DerObjectIdentifier> stamp in StampAttributes)
                if (stamp.Value.Equals(AttrType))
                    return stamp.Key;
            return 0;
        }

        static int NextIndex(Dictionary<uint, int> Indexes, uint Kind)
        {
            int index;
            Indexes.TryGetValue(Kind, out index);
            Indexes[Kind] = index + 1;
            return index;
        }

        // The parsed node (not a new one) of this kind at this position.
        static Signature FindNode(List<Signature> Nodes, uint Kind, int Index)
        {
            if (Nodes == null)
                return null;
            return Nodes.Find(s => s.Index == Index && (Kind == TypeSignatureKind.CounterSignature
                ? (s.Kind & TypeSignatureKind.CounterSignature) != 0 && s.CMSG_SIGNER_INFO != null
                : Kind == 0 ? (s.Kind & 0xFFFFFF00) == 0 && s.CMSG_SIGNER_INFO != null
                : s is TimeStamp && s.Kind == Kind));
        }

        static bool IsNewSigner(Signature Node)
        {
            return !(Node is TimeStamp) && Node.CMSG_SIGNER_INFO == null;
        }

        // Reads Content once, signs it for the new Signatures and returns the SignedData without eContent;
        // with Attached set, writes the message with the content there while reading.
        static Asn1Sequence SignContent(Stream Content, List<Signature> Signatures, X509Certificate2Collection Annex, ProgressNotifier Notifier, Stream Attached)
        {
            Dictionary<string, IDigest> digests = new Dictionary<string, IDigest>();
            Asn1EncodableVector digestAlgorithms = new Asn1EncodableVector();
            foreach (Signature signature in Signatures)
            {
                if (digests.ContainsKey(signature.HashAlgorithmOID))
                    continue;
                digests.Add(signature.HashAlgorithmOID, DigestUtilities.GetDigest(signature.HashAlgorithmOID));
                digestAlgorithms.Add(DigestAlgorithm(signature.HashAlgorithmOID));
            }
            SignedData empty = new SignedData(MakeSet(digestAlgorithms), new ContentInfo(CmsObjectIdentifiers.Data, null), null, null, MakeSet(new Asn1EncodableVector()));

            // Attached: ContentInfo, SignedData and eContent open with indefinite lengths; the content goes in OCTET STRING pieces.
            Action<byte[], int> sink = null;
            if (Attached != null)
            {
                WriteBytes(Attached, Hex.Decode("3080" + "06092A864886F70D010702" + "A080" + "3080"));
                WriteBytes(Attached, empty.Version.GetEncoded());
                WriteBytes(Attached, empty.DigestAlgorithms.GetEncoded());
                WriteBytes(Attached, Hex.Decode("3080" + "06092A864886F70D010701" + "A080" + "2480"));
                sink = (buffer, count) => WriteBytes(Attached, new DerOctetString(Arrays.CopyOfRange(buffer, 0, count)).GetEncoded());
            }
            ReadContent(Content, digests.Values, Notifier, sink);

            BuildContext context = new BuildContext { ContentType = CmsObjectIdentifiers.Data, Digests = new Dictionary<string, byte[]>(), Annex = Annex, CAdES = true };
            foreach (KeyValuePair<string, IDigest> digest in digests)
                context.Digests.Add(digest.Key, DigestUtilities.DoFinal(digest.Value));
            Asn1Sequence signedData = Rebuild(empty, Signatures, context);

            if (Attached != null)
            {
                WriteBytes(Attached, new byte[6]);
                for (int i = 3; i < signedData.Count; i++)
                    WriteBytes(Attached, signedData[i].GetEncoded());
                WriteBytes(Attached, new byte[6]);
            }
            return signedData;
        }

        static void WriteBytes(Stream Stream, byte[] Bytes)
        {
            Stream.Write(Bytes, 0, Bytes.Length);
        }

        static AlgorithmIdentifier DigestAlgorithm(string Oid)
        {
            if (Oid.StartsWith("1.2.643."))
                return new AlgorithmIdentifier(new DerObjectIdentifier(Oid));
            return new AlgorithmIdentifier(new DerObjectIdentifier(Oid), DerNull.Instance);
        }

        static byte[] Rebuild(byte[] Message, List<Signature> Signatures, BuildContext Context)
        {
            SignedData signedData = DecodeSignedData(Message);
            Context.ContentType = signedData.EncapContentInfo.ContentType;
            return WrapSignedData(Rebuild(signedData, Signatures, Context));
        }

        // Copies the message, its signers rewritten along the tree Signatures, and appends the new top-level signers.
        static Asn1Sequence Rebuild(SignedData SignedData, List<Signature> Signatures, BuildContext Context)
        {
            Asn1EncodableVector signerInfos = new Asn1EncodableVector();
            int index = 0;
            foreach (Asn1Encodable signerInfo in SignedData.SignerInfos)
            {
                Signature node = FindNode(Signatures, 0, index++);
                if (node == null || Context.Delete == null || !Context.Delete.Contains(node))
                    signerInfos.Add(RewriteSignerInfo(SignerInfo.GetInstance(signerInfo), node, Context));
            }

            Asn1EncodableVector digestAlgorithms = ToVector(SignedData.DigestAlgorithms);
            List<string> digestOids = new List<string>(DigestOids(digestAlgorithms));
            foreach (Signature node in Signatures)
            {
                if (!IsNewSigner(node))
                    continue;
                signerInfos.Add(NewSignerInfo(node, Context));
                if (!digestOids.Contains(node.HashAlgorithmOID))
                {
                    digestOids.Add(node.HashAlgorithmOID);
                    digestAlgorithms.Add(DigestAlgorithm(node.HashAlgorithmOID));
                }
            }

            Asn1EncodableVector certificates = ToVector(SignedData.Certificates);
            if (Context.Annex != null)
                foreach (X509Certificate2 certificate in Context.Annex)
                {
                    bool present = false;
                    foreach (Asn1Encodable existing in certificates)
                        present |= Arrays.AreEqual(existing.GetEncoded(), certificate.RawData);
                    if (!present)
                        certificates.Add(Asn1Object.FromByteArray(certificate.RawData));
                }

            return EncodeSignedData(SignedData.Version, digestAlgorithms, SignedData.EncapContentInfo.ContentType, certificates, SignedData.CRLs, signerInfos);
        }

        static IEnumerable<string> DigestOids(Asn1EncodableVector DigestAlgorithms)
        {
            foreach (Asn1Encodable algorithm in DigestAlgorithms)
                yield return AlgorithmIdentifier.GetInstance(algorithm).Algorithm.Id;
        }

        // A parsed signer: countersignatures deleted, rewritten or added, placeholders of Context.UpdateKind filled,
        // other unsigned attributes and the signed part kept.
        static Asn1Sequence RewriteSignerInfo(SignerInfo SignerInfo, Signature Node, BuildContext Context)
        {
            Asn1EncodableVector unsigned = new Asn1EncodableVector();
            Dictionary<uint, int> indexes = new Dictionary<uint, int>();
            if (SignerInfo.UnauthenticatedAttributes != null)
                foreach (Asn1Encodable element in SignerInfo.UnauthenticatedAttributes)
                {
                    Attribute attribute = Attribute.GetInstance(element);
                    uint kind = AttributeKind(attribute.AttrType);
                    if (kind == 0)
                    {
                        unsigned.Add(element);
                        continue;
                    }
                    Asn1EncodableVector values = new Asn1EncodableVector();
                    foreach (Asn1Encodable value in attribute.AttrValues)
                    {
                        Signature child = FindNode(Node == null ? null : Node.InnerSignatures, kind, NextIndex(indexes, kind));
                        if (kind == TypeSignatureKind.CounterSignature)
                        {
                            if (child == null || Context.Delete == null || !Context.Delete.Contains(child))
                                values.Add(child == null ? value : RewriteSignerInfo(SignerInfo.GetInstance(value), child, Context));
                        }
                        else if (kind == Context.UpdateKind && value is DerNull && child != null && ((TimeStamp)child).EncodedTimeStamp != null)
                            values.Add(Asn1Object.FromByteArray(((TimeStamp)child).EncodedTimeStamp));
                        else
                            values.Add(value);
                    }
                    if (values.Count > 0)
                        unsigned.Add(new Attribute(attribute.AttrType, MakeSet(values)));
                }

            if (Node != null)
            {
                Asn1EncodableVector counterSignatures = new Asn1EncodableVector();
                foreach (Signature child in Node.InnerSignatures)
                    if (IsNewSigner(child))
                        counterSignatures.Add(NewSignerInfo(child, Context));
                if (counterSignatures.Count > 0)
                    unsigned.Add(new Attribute(CmsAttributes.CounterSignature, MakeSet(counterSignatures)));
            }
            return EncodeSignerInfo(SignerInfo, unsigned);
        }

        // A new signer (or countersigner) signed with the private key of Node.Certificate; its time stamps become
        // placeholders, or tokens when EncodedTimeStamp is set or the CAdES service (Tag) gives one.
        static Asn1Sequence NewSignerInfo(Signature Node, BuildContext Context)
        {
            bool counterSignature = (Node.Kind & TypeSignatureKind.CounterSignature) != 0;
            string digestOid = Node.HashAlgorithmOID;
            if (Node.MessageDigest == null && counterSignature)
                Node.MessageDigest = DigestUtilities.CalculateDigest(digestOid, Node.Parent.EncryptedHash);
            else if (Node.MessageDigest == null && (Context.Digests == null || !Context.Digests.TryGetValue(digestOid, out Node.MessageDigest)))
                throw new CmsException("The digest of the signed content is not available");

            Asn1EncodableVector attributes = new Asn1EncodableVector();
            if (!counterSignature)
                attributes.Add(new Attribute(CmsAttributes.ContentType, new DerSet(Context.ContentType)));
            attributes.Add(new Attribute(CmsAttributes.SigningTime, new DerSet(new Time(DateTime.UtcNow))));
            attributes.Add(new Attribute(CmsAttributes.MessageDigest, new DerSet(new DerOctetString(Node.MessageDigest))));
            Asn1Set signedAttributes = new DerSet(attributes);
            if (SignedAttibutesPreprocess != null)
                signedAttributes = new DerSet(ToVector(Asn1Set.GetInstance(Asn1Object.FromByteArray(SignedAttibutesPreprocess(signedAttributes.GetEncoded())))));

            if (Node.Certificate.PrivateKey == null)
                throw new CmsException("The certificate has no private key");
            RsaDigestSigner signer = new RsaDigestSigner(new NullDigest(), new DerObjectIdentifier(digestOid));
            signer.Init(true, DotNetUtilities.GetKeyPair(Node.Certificate.PrivateKey).Private);
            byte[] hash = DigestUtilities.CalculateDigest(digestOid, signedAttributes.GetEncoded());
            signer.BlockUpdate(hash, 0, hash.Length);
            Node.EncryptedHash = signer.GenerateSignature();

            Asn1EncodableVector unsigned = new Asn1EncodableVector();
            foreach (Signature child in Node.InnerSignatures)
            {
                TimeStamp timeStamp = child as TimeStamp;
                if (timeStamp == null)
                {
                    unsigned.Add(new Attribute(CmsAttributes.CounterSignature, new DerSet(NewSignerInfo(child, Context))));
                    continue;
                }
                if (Context.CAdES && timeStamp.EncodedTimeStamp == null && timeStamp.Tag is CAdES_Settings)
                    timeStamp.EncodedTimeStamp = GetCAdESTimeStamp((CAdES_Settings)timeStamp.Tag, digestOid, DigestUtilities.CalculateDigest(digestOid, Node.EncryptedHash));
                Asn1Encodable value = timeStamp.EncodedTimeStamp == null ? (Asn1Encodable)DerNull.Instance : Asn1Object.FromByteArray(timeStamp.EncodedTimeStamp);
                unsigned.Add(new Attribute(StampAttributes[timeStamp.Kind], new DerSet(value)));
            }

            X509CertificateStructure certificate = X509CertificateStructure.GetInstance(Asn1Object.FromByteArray(Node.Certificate.RawData));
            SignerInfo signerInfo = new SignerInfo(
                new SignerIdentifier(new IssuerAndSerialNumber(certificate.Issuer, certificate.SerialNumber)),
                DigestAlgorithm(digestOid),
                signedAttributes,
                new AlgorithmIdentifier(Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers.RsaEncryption, DerNull.Instance),
                new DerOctetString(Node.EncryptedHash),
                (Asn1Set)null);
            return EncodeSignerInfo(signerInfo, unsigned);
        }
    }
}
