// Stand-in for the maker's CCryptProv (CryptAcquireCertificatePrivateKey): hashing needs no key, so it only reports success.
using System;
using System.Security.Cryptography.X509Certificates;

namespace SPS.Crypto
{
    public class CCryptProv : IDisposable
    {
        const uint AT_SIGNATURE = 2;

        public int Initialize(X509Certificate2 Certificate, uint Flags, out uint KeySpec)
        {
            KeySpec = AT_SIGNATURE;
            return 0;
        }

        public void Dispose()
        {
        }
    }
}
