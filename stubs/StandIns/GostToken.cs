// Makes the software GOST token that stands in for a PKCS#11 GOST R 34.10-2001 device (read by SPS.Crypto.TokenGost).
using System;
using System.IO;
using Org.BouncyCastle.Asn1.CryptoPro;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

static class GostToken
{
    // Writes token.cer (DER), token.key (DER PKCS#8), pin and serial into dir.
    public static void Make(string dir, string pin, string serial)
    {
        SecureRandom random = new SecureRandom();
        ECKeyPairGenerator keyGenerator = new ECKeyPairGenerator("ECGOST3410");
        keyGenerator.Init(new ECKeyGenerationParameters(CryptoProObjectIdentifiers.GostR3410x2001CryptoProA, random));
        AsymmetricCipherKeyPair keyPair = keyGenerator.GenerateKeyPair();

        X509Name name = new X509Name("CN=GOST Token User");
        X509V3CertificateGenerator generator = new X509V3CertificateGenerator();
        generator.SetSerialNumber(new BigInteger(64, random).Add(BigInteger.One));
        generator.SetIssuerDN(name);
        generator.SetSubjectDN(name);
        generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
        generator.SetNotAfter(DateTime.UtcNow.AddYears(5));
        generator.SetPublicKey(keyPair.Public);
        X509Certificate certificate = generator.Generate(new Asn1SignatureFactory("GOST3411WITHECGOST3410", keyPair.Private, random));

        Directory.CreateDirectory(dir);
        File.WriteAllBytes(Path.Combine(dir, "token.cer"), certificate.GetEncoded());
        File.WriteAllBytes(Path.Combine(dir, "token.key"), PrivateKeyInfoFactory.CreatePrivateKeyInfo(keyPair.Private).GetDerEncoded());
        File.WriteAllText(Path.Combine(dir, "pin"), pin);
        File.WriteAllText(Path.Combine(dir, "serial"), serial);
    }
}
