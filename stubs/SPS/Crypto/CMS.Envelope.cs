// Stand-in for the maker's CMS enveloped-message functions (encrypt, decrypt, recipients) on BouncyCastle.
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;

namespace SPS.Crypto
{
    public partial class CMS
    {
        // Issuer and serial of every key-transport recipient of an EnvelopedData message.
        public static List<X509IssuerSerial> GetRecipients(Stream Message)
        {
            Trace("GetRecipients");
            List<X509IssuerSerial> recipients = new List<X509IssuerSerial>();
            foreach (RecipientInformation recipient in new CmsEnvelopedDataParser(Message).GetRecipientInfos().GetRecipients())
            {
                if (recipient.RecipientID.Issuer != null)
                    recipients.Add(new X509IssuerSerial { IssuerName = FormatName(recipient.RecipientID.Issuer), SerialNumber = FormatSerial(recipient.RecipientID.SerialNumber) });
            }
            return recipients;
        }

        public static void Encrypt(X509Certificate2Collection Recipients, Stream Input, Stream Output, ProgressNotifier Notifier)
        {
            Trace("Encrypt");
            CmsEnvelopedDataStreamGenerator generator = new CmsEnvelopedDataStreamGenerator();
            foreach (X509Certificate2 recipient in Recipients)
                generator.AddKeyTransRecipient(DotNetUtilities.FromX509Certificate(recipient));
            using (Stream encrypted = generator.Open(new CallerStream(Output), GetCryptAlgOID(Recipients[0], WinCrypt.CRYPT_ENCRYPT_ALG_OID_GROUP_ID)))
                ReadContent(Input, new IDigest[0], Notifier, (buffer, count) => encrypted.Write(buffer, 0, count));
        }

        // Decrypts with the private key of Owner, which must be one of the recipients.
        public static void Decrypt(X509Certificate2 Owner, Stream Input, Stream Output, ProgressNotifier Notifier)
        {
            Trace("Decrypt");
            foreach (RecipientInformation recipient in new CmsEnvelopedDataParser(Input).GetRecipientInfos().GetRecipients())
            {
                RecipientID id = recipient.RecipientID;
                if (id.Issuer == null || FormatName(id.Issuer) != Owner.Issuer || FormatSerial(id.SerialNumber) != Owner.SerialNumber)
                    continue;
                CmsTypedStream content = recipient.GetContentStream(DotNetUtilities.GetRsaKeyPair((RSA)Owner.PrivateKey).Private);
                ReadContent(content.ContentStream, new IDigest[0], Notifier, (buffer, count) => Output.Write(buffer, 0, count));
                return;
            }
            throw new CmsException("Decrypt(): the message is not encrypted for this certificate");
        }
    }
}
