// Stands in for an outside RFC 3161 time-stamp server (also the CAdES time-stamp service), on 127.0.0.1.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;
using BigInteger = Org.BouncyCastle.Math.BigInteger;

static class TsaServer
{
    const string PolicyOid = "1.3.6.1.4.1.99999.1.1";

    // Certificate and key made by stubs/make-certs.sh.
    static readonly string Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "lordenix-test");

    public static void Run(int port, string credentials)
    {
        X509Certificate certificate = (X509Certificate)ReadPem("tsa.pem");
        AsymmetricKeyParameter key = (AsymmetricKeyParameter)ReadPem("tsa.key");
        TimeStampTokenGenerator tokenGenerator = new TimeStampTokenGenerator(key, certificate, NistObjectIdentifiers.IdSha256.Id, PolicyOid);
        tokenGenerator.SetTsa(new GeneralName(certificate.SubjectDN));
        tokenGenerator.SetCertificates(X509StoreFactory.Create("Certificate/Collection", new X509CollectionStoreParameters(new ArrayList { certificate })));
        TimeStampResponseGenerator responseGenerator = new TimeStampResponseGenerator(tokenGenerator, TspAlgorithms.Allowed);
        string authorization = credentials == null ? null : "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));
        long serial = DateTime.UtcNow.Ticks;

        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("TSA listening on http://127.0.0.1:" + port + "/" + (credentials == null ? "" : " (HTTP Basic)"));
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            try
            {
                if (authorization != null && context.Request.Headers["Authorization"] != authorization)
                {
                    context.Response.StatusCode = 401;
                    context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"TSA\"");
                }
                else
                {
                    TimeStampRequest request = new TimeStampRequest(context.Request.InputStream);
                    byte[] reply = responseGenerator.Generate(request, BigInteger.ValueOf(Interlocked.Increment(ref serial)), DateTime.UtcNow).GetEncoded();
                    context.Response.ContentType = "application/timestamp-reply";
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                // A request that fails to parse or to answer gets a bare HTTP 400 with no body
                // here, whereas an RFC 3161 server answers a bad request with a TimeStampResp that
                // carries a rejection status.
                context.Response.StatusCode = 400;
            }
            context.Response.Close();
        }
    }

    static object ReadPem(string name)
    {
        using (TextReader reader = File.OpenText(Path.Combine(Folder, name)))
        {
            return new PemReader(reader).ReadObject();
        }
    }
}
