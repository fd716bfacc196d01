// Stand-in for the maker's RFC 3161 client SPS.Crypto.Tsp.Request: a BouncyCastle request posted with HttpWebRequest.
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1.Cmp;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;

namespace SPS.Crypto.Tsp
{
    public static class Request
    {
        public static TimeStampResponse GetTimeStamp(string hashOid, byte[] hash, bool useNonce, string uri, bool validate, bool certReq, int timeoutMs)
        {
            return GetTimeStamp(hashOid, hash, useNonce, uri, validate, certReq, timeoutMs, null, null, null);
        }

        // Also used by CMS.GetCAdESTimeStamp with server credentials, a proxy and a client certificate.
        internal static TimeStampResponse GetTimeStamp(string hashOid, byte[] hash, bool useNonce, string uri, bool validate, bool certReq, int timeoutMs,
            ICredentials credentials, IWebProxy proxy, X509Certificate2 clientCertificate)
        {
            TimeStampRequestGenerator generator = new TimeStampRequestGenerator();
            generator.SetCertReq(certReq);
            TimeStampRequest request = useNonce
                ? generator.Generate(hashOid, hash, new BigInteger(64, new SecureRandom()))
                : generator.Generate(hashOid, hash);
            byte[] body = request.GetEncoded();

            HttpWebRequest http = (HttpWebRequest)WebRequest.Create(uri);
            http.Method = "POST";
            http.ContentType = "application/timestamp-query";
            http.Timeout = timeoutMs;
            http.ReadWriteTimeout = timeoutMs;
            if (credentials != null)
                http.Credentials = credentials;
            if (proxy != null)
                http.Proxy = proxy;
            if (clientCertificate != null)
                http.ClientCertificates.Add(clientCertificate);
            using (Stream stream = http.GetRequestStream())
                stream.Write(body, 0, body.Length);

            TimeStampResponse response;
            using (WebResponse reply = http.GetResponse())
            using (Stream stream = reply.GetResponseStream())
                response = new TimeStampResponse(stream);

            if (response.Status != (int)PkiStatus.Granted && response.Status != (int)PkiStatus.GrantedWithMods)
                throw new TspException(string.Format("The TSA {0} refused the time stamp: status {1}, failInfo {2}, {3}",
                    uri, response.Status, response.GetFailInfo() == null ? 0 : response.GetFailInfo().IntValue, response.GetStatusString()));
            if (validate)
                response.Validate(request);
            return response;
        }
    }
}
