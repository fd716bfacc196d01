// Stand-in for the CAdES time stamp service of the maker's CMS class: connection settings and the RFC 3161 request.
using System.Net;
using System.Security.Cryptography.X509Certificates;
using SPS.Crypto.Tsp;

namespace SPS.Crypto
{
    public partial class CMS
    {
        public class CAdES_Settings
        {
            public CAdES_Settings(string Uri, int AuthType, string Username, string Password, X509Certificate2 ClientCertificate,
                string ProxyUri, int ProxyAuthType, string ProxyUsername, string ProxyPassword)
            {
                this.Uri = Uri;
                this.AuthType = AuthType;
                this.Username = Username;
                this.Password = Password;
                this.ClientCertificate = ClientCertificate;
                this.ProxyUri = ProxyUri;
                this.ProxyAuthType = ProxyAuthType;
                this.ProxyUsername = ProxyUsername;
                this.ProxyPassword = ProxyPassword;
            }

            public string Uri { get; }
            public int AuthType { get; }
            public string Username { get; }
            public string Password { get; }
            public X509Certificate2 ClientCertificate { get; }
            public string ProxyUri { get; }
            public int ProxyAuthType { get; }
            public string ProxyUsername { get; }
            public string ProxyPassword { get; }
        }

        // Returns the granted token's ContentInfo (TimeStampToken.GetEncoded()).
        internal static byte[] GetCAdESTimeStamp(CAdES_Settings settings, string hashOid, byte[] hash)
        {
            WebProxy proxy = null;
            if (!string.IsNullOrEmpty(settings.ProxyUri))
            {
                proxy = new WebProxy(settings.ProxyUri);
                proxy.Credentials = CAdESCredentials(settings.ProxyAuthType, settings.ProxyUsername, settings.ProxyPassword);
            }
            NetworkCredential credentials = CAdESCredentials(settings.AuthType, settings.Username, settings.Password);
            return Request.GetTimeStamp(hashOid, hash, true, settings.Uri, true, true, 5000, credentials, proxy, settings.ClientCertificate)
                .TimeStampToken.GetEncoded();
        }

        // Any CADES_AUTH_* value but anonymous (0): HttpWebRequest answers the server's or proxy's challenge
        // (Basic, Digest, NTLM, Negotiate) with these credentials.
        static NetworkCredential CAdESCredentials(int authType, string username, string password)
        {
            return authType > 0 ? new NetworkCredential(username, password) : null;
        }
    }
}
