/*
 * Fills CMS.TimeStamp objects from their encoded time-stamp tokens by parsing the tokens with
 * BouncyCastle. ParseTimeStamps walks the signature tree depth first. It fills each stamp that has
 * encoded data and does not descend below it, and it recurses into every other node. The two
 * helpers render names and serial numbers in the X509Certificate2 string forms, so these compare
 * as plain strings with values read from certificates.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.Utilities.Encoders;
using SPS.Crypto;

namespace LordeNix
{
    public partial class CryptoRoutines
    {
        /// <summary>
        /// Заполняет поля штампов времени из их EncodedTimeStamp. Для подписи (не штампа) и для
        /// штампа без EncodedTimeStamp обходит вложенные подписи.
        /// </summary>
        public static void ParseTimeStamps(CMS.Signature Signature)
        {
            if (Signature == null)
                throw new ArgumentNullException("ParseTimeStamps(): Signature == null");

            CMS.TimeStamp TimeStamp = Signature as CMS.TimeStamp;
            if (TimeStamp != null && TimeStamp.EncodedTimeStamp != null)
            {
                TimeStampToken Token = new TimeStampToken(new CmsSignedData(TimeStamp.EncodedTimeStamp));
                TimeStampTokenInfo Info = Token.TimeStampInfo;

                TimeStamp.PolicyID = Info.Policy;
                TimeStamp.HashAlgorithm = Info.MessageImprintAlgOid;
                TimeStamp.HashValue = Info.GetMessageImprintDigest();
                TimeStamp.SerialNumber = FormatSerialNumber(Info.SerialNumber);
                TimeStamp.Time = Info.GenTime.ToLocalTime();
                // Accuracy sums seconds, milliseconds and microseconds in 100 ns ticks. For
                // example, 1 s, 500 ms and 20 µs give 10,000,000 + 5,000,000 + 200 = 15,000,200
                // ticks. A token without an accuracy gets zero.
                TimeStamp.Accuracy = Info.GenTimeAccuracy == null ? TimeSpan.Zero :
                    TimeSpan.FromTicks(Info.GenTimeAccuracy.Seconds * TimeSpan.TicksPerSecond
                                       + Info.GenTimeAccuracy.Millis * TimeSpan.TicksPerMillisecond
                                       + Info.GenTimeAccuracy.Micros * 10L);
                TimeStamp.Ordering = Info.IsOrdered;
                TimeStamp.HasNonce = Info.Nonce != null;
                // A directory name is formatted like certificate names, and any other kind of
                // general name falls back to BouncyCastle's own ToString text.
                TimeStamp.TSAName = Info.Tsa == null ? null :
                    Info.Tsa.TagNo == GeneralName.DirectoryName ? FormatName(X509Name.GetInstance(Info.Tsa.Name)) : Info.Tsa.Name.ToString();

                // Both certificate fields are reset first, so a stamp parsed twice keeps no
                // certificates from the earlier pass.
                TimeStamp.TSACertificate = null;
                TimeStamp.Certificates.Clear();
                foreach (Org.BouncyCastle.X509.X509Certificate Certificate in Token.GetCertificates("Collection").GetMatches(null))
                    TimeStamp.Certificates.Add(new X509Certificate2(Certificate.GetEncoded()));
                // Only the first certificate matching the signer ID becomes TSACertificate; if
                // none matches, it stays null.
                foreach (Org.BouncyCastle.X509.X509Certificate Certificate in Token.GetCertificates("Collection").GetMatches(Token.SignerID))
                {
                    TimeStamp.TSACertificate = new X509Certificate2(Certificate.GetEncoded());
                    break;
                }

                // The same strings CMS.GetSignatures gives a parsed stamp, so that
                // CompareMessageSignatures matches stamps parsed either way.
                if (Token.SignerID.Issuer != null && Token.SignerID.SerialNumber != null)
                {
                    X509IssuerSerial IssuerSerial = new X509IssuerSerial();
                    IssuerSerial.IssuerName = FormatName(Token.SignerID.Issuer);
                    IssuerSerial.SerialNumber = FormatSerialNumber(Token.SignerID.SerialNumber);
                    TimeStamp.IssuerSerial = IssuerSerial;
                }
            }
            else
            {
                foreach (CMS.Signature InnerSignature in Signature.InnerSignatures)
                    ParseTimeStamps(InnerSignature);
            }
        }

        /// <summary>
        /// Имя в формате X509Certificate2.Issuer, например "CN=Test, O=Org, C=RU".
        /// </summary>
        static string FormatName(X509Name Name)
        {
            // The name goes through its encoding so that .NET, not BouncyCastle, produces the
            // string.
            return new X500DistinguishedName(Name.GetEncoded()).Name;
        }

        /// <summary>
        /// Серийный номер в формате X509Certificate2.SerialNumber: прописные hex-цифры, big-endian,
        /// с ведущими нулями.
        /// </summary>
        static string FormatSerialNumber(Org.BouncyCastle.Math.BigInteger SerialNumber)
        {
            // ToByteArray gives signed big-endian bytes, so a value whose top bit is set gets a
            // leading zero byte: 128 becomes "0080".
            return Hex.ToHexString(SerialNumber.ToByteArray()).ToUpperInvariant();
        }
    }
}
