// Stand-in for the maker's time stamp helpers SPS.Crypto.Tsp.Utils: the TSA certificate of a token and its checks.
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;
using BcCertificate = Org.BouncyCastle.X509.X509Certificate;
using X509Certificate2 = System.Security.Cryptography.X509Certificates.X509Certificate2;

namespace SPS.Crypto.Tsp
{
    public static class Utils
    {
        public static BcCertificate GetTsaCertificate(TimeStampToken token)
        {
            foreach (BcCertificate certificate in token.GetCertificates("Collection").GetMatches(token.SignerID))
                return certificate;
            throw new TspValidationException("The time stamp token does not carry the TSA certificate");
        }

        // Throws when the certificate (the token's own one when null) is not fit to sign this time stamp.
        public static void ValidateTsaCertificate(TimeStampToken token, X509Certificate2 certificate)
        {
            BcCertificate tsaCertificate = certificate == null ? GetTsaCertificate(token) : DotNetUtilities.FromX509Certificate(certificate);
            if (!token.SignerID.Match(tsaCertificate))
                throw new TspValidationException("The certificate is not the one that signed the time stamp");
            TspUtil.ValidateCertificate(tsaCertificate);
            tsaCertificate.CheckValidity(token.TimeStampInfo.GenTime);
        }
    }
}
