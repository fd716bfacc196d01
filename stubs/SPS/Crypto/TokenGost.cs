// Stand-in for the maker's PKCS#11 GOST token access: a software token in $HOME/.lordenix-token/ (made by StandIns gost-token).
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Net.Pkcs11Interop.Common;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;

namespace SPS.Crypto
{
    public static class TokenGost
    {
        public class Certificate : X509Certificate2
        {
            public Certificate(byte[] rawData, string tokenSerial)
                : base(rawData)
            {
                TokenSerial = tokenSerial;
            }

            public string TokenSerial { get; }
        }

        static string TokenFile(string name)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".lordenix-token", name);
        }

        public static X509Certificate2Collection GetCertificates()
        {
            X509Certificate2Collection certificates = new X509Certificate2Collection();
            if (File.Exists(TokenFile("token.cer")))
                certificates.Add(new Certificate(File.ReadAllBytes(TokenFile("token.cer")), File.ReadAllText(TokenFile("serial")).Trim()));
            return certificates;
        }

        // Signs a GOST R 34.11-94 hash with the token key; returns s||r, 32 bytes each, big-endian.
        public static byte[] Sign(Certificate certificate, byte[] hash, string pin)
        {
            if (!File.Exists(TokenFile("token.key")) || certificate.TokenSerial != File.ReadAllText(TokenFile("serial")).Trim())
                throw new Pkcs11Exception("C_OpenSession", CKR.CKR_TOKEN_NOT_PRESENT);
            if (pin != File.ReadAllText(TokenFile("pin")).Trim())
                throw new Pkcs11Exception("C_Login", CKR.CKR_PIN_INCORRECT);

            ECGost3410Signer signer = new ECGost3410Signer();
            signer.Init(true, new ParametersWithRandom(PrivateKeyFactory.CreateKey(File.ReadAllBytes(TokenFile("token.key"))), new SecureRandom()));
            BigInteger[] rs = signer.GenerateSignature(hash);
            byte[] r = rs[0].ToByteArrayUnsigned();
            byte[] s = rs[1].ToByteArrayUnsigned();
            byte[] signature = new byte[64];
            Array.Copy(s, 0, signature, 32 - s.Length, s.Length);
            Array.Copy(r, 0, signature, 64 - r.Length, r.Length);
            return signature;
        }
    }
}
