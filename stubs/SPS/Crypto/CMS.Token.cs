// Stand-in for the token-path message builders of the maker's CMS class: a SignedData assembled at ASN.1 level.
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Utilities;

namespace SPS.Crypto
{
    public partial class CMS
    {
        // ContentInfo(SignedData v1) with empty sets, eContentType id-data and no eContent.
        public static byte[] MakeEmptyMessage()
        {
            return TokenEncode(new SignedData(new DerSet(), new ContentInfo(CmsObjectIdentifiers.Data, null), null, null, new DerSet()));
        }

        public static byte[] AddMessgeDigestAlgorithms(byte[] message, IEnumerable<string> digestOids)
        {
            SignedData signedData = TokenDecode(message);
            Asn1EncodableVector algorithms = new Asn1EncodableVector();
            List<string> present = new List<string>();
            foreach (Asn1Encodable algorithm in signedData.DigestAlgorithms)
            {
                algorithms.Add(algorithm);
                present.Add(AlgorithmIdentifier.GetInstance(algorithm).Algorithm.Id);
            }
            foreach (string oid in digestOids)
            {
                if (present.Contains(oid))
                    continue;
                algorithms.Add(TokenDigestAlgorithm(oid));
                present.Add(oid);
            }
            return TokenEncode(new SignedData(new DerSet(algorithms), signedData.EncapContentInfo, signedData.Certificates, signedData.CRLs, signedData.SignerInfos));
        }

        public static byte[] AddMessgeCertificates(byte[] message, X509Certificate2Collection certificates)
        {
            SignedData signedData = TokenDecode(message);
            Asn1EncodableVector all = new Asn1EncodableVector();
            List<byte[]> present = new List<byte[]>();
            if (signedData.Certificates != null)
            {
                foreach (Asn1Encodable certificate in signedData.Certificates)
                {
                    all.Add(certificate);
                    present.Add(certificate.GetEncoded(Asn1Encodable.Der));
                }
            }
            foreach (X509Certificate2 certificate in certificates)
            {
                if (present.Exists(raw => Arrays.AreEqual(raw, certificate.RawData)))
                    continue;
                all.Add(X509CertificateStructure.GetInstance(Asn1Object.FromByteArray(certificate.RawData)));
                present.Add(certificate.RawData);
            }
            return TokenEncode(new SignedData(signedData.DigestAlgorithms, signedData.EncapContentInfo, new DerSet(all), signedData.CRLs, signedData.SignerInfos));
        }

        // Appends a SignerInfo v1 without signed attributes; signature = the token output (s||r for GOST).
        public static byte[] AddMessgeSignature(byte[] message, byte[] signature, X509Certificate2 certificate, string digestOid, string sigAlgOid)
        {
            SignedData signedData = TokenDecode(AddMessgeDigestAlgorithms(message, new string[] { digestOid }));
            X509CertificateStructure signer = X509CertificateStructure.GetInstance(Asn1Object.FromByteArray(certificate.RawData));
            SignerInfo signerInfo = new SignerInfo(
                new SignerIdentifier(new IssuerAndSerialNumber(signer.Issuer, signer.SerialNumber)),
                TokenDigestAlgorithm(digestOid),
                (Asn1Set)null,
                new AlgorithmIdentifier(new DerObjectIdentifier(sigAlgOid)),
                new DerOctetString(signature),
                (Asn1Set)null);
            Asn1EncodableVector signerInfos = new Asn1EncodableVector();
            foreach (Asn1Encodable existing in signedData.SignerInfos)
                signerInfos.Add(existing);
            signerInfos.Add(signerInfo);
            return TokenEncode(new SignedData(signedData.DigestAlgorithms, signedData.EncapContentInfo, signedData.Certificates, signedData.CRLs, new DerSet(signerInfos)));
        }

        // GOST digests carry no parameters, the others NULL.
        static AlgorithmIdentifier TokenDigestAlgorithm(string oid)
        {
            if (oid.StartsWith("1.2.643."))
                return new AlgorithmIdentifier(new DerObjectIdentifier(oid));
            return new AlgorithmIdentifier(new DerObjectIdentifier(oid), DerNull.Instance);
        }

        static SignedData TokenDecode(byte[] message)
        {
            return SignedData.GetInstance(ContentInfo.GetInstance(Asn1Object.FromByteArray(message)).Content);
        }

        static byte[] TokenEncode(SignedData signedData)
        {
            return new ContentInfo(CmsObjectIdentifiers.SignedData, signedData).GetEncoded(Asn1Encodable.Der);
        }
    }
}
