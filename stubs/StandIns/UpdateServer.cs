// Stands in for the maker's SOAP update web service (GetUpdateInfoRTM, GetUpdateStream), on 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;

static class UpdateServer
{
    const string Envelope = "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>{0}</s:Body></s:Envelope>";

    public static void Run(int port, Version version, string file)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("Update service listening on http://127.0.0.1:" + port + "/ (version " + version + ", file " + Path.GetFileName(file) + ")");
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            try
            {
                string body = null;
                switch ((context.Request.Headers["SOAPAction"] ?? "").Trim('"'))
                {
                    case "http://tempuri.org/IUpdateService/GetUpdateInfoRTM":
                        body = String.Format("<GetUpdateInfoRTMResponse xmlns=\"http://tempuri.org/\"><GetUpdateInfoRTMResult"
                            + " xmlns:a=\"http://schemas.datacontract.org/2004/07/SPS.Update.Services\" xmlns:b=\"http://schemas.datacontract.org/2004/07/System\">"
                            + "<a:FileName>{0}</a:FileName><a:Version><b:_Build>{1}</b:_Build><b:_Major>{2}</b:_Major><b:_Minor>{3}</b:_Minor><b:_Revision>{4}</b:_Revision></a:Version>"
                            + "</GetUpdateInfoRTMResult></GetUpdateInfoRTMResponse>",
                            SecurityElement.Escape(Path.GetFileName(file)), Math.Max(version.Build, 0), version.Major, version.Minor, Math.Max(version.Revision, 0));
                        break;
                    case "http://tempuri.org/IUpdateService/GetUpdateStream":
                        XmlDocument request = new XmlDocument();
                        request.Load(context.Request.InputStream);
                        XmlNamespaceManager ns = new XmlNamespaceManager(request.NameTable);
                        ns.AddNamespace("t", "http://tempuri.org/");
                        XmlNode offset = request.SelectSingleNode("//t:GetUpdateStream/t:offset", ns);
                        byte[] data = File.ReadAllBytes(file);
                        int start = offset == null ? 0 : (int)Math.Min(XmlConvert.ToInt64(offset.InnerText), data.Length);
                        body = "<GetUpdateStreamResponse xmlns=\"http://tempuri.org/\"><GetUpdateStreamResult>"
                            + Convert.ToBase64String(data, start, data.Length - start)
                            + "</GetUpdateStreamResult></GetUpdateStreamResponse>";
                        break;
                }
                if (body == null)
                {
                    // A missing or unknown SOAPAction gets HTTP 500 with an empty body here, where
                    // a SOAP 1.1 service sends its 500 with a Fault element in the envelope.
                    context.Response.StatusCode = 500;
                }
                else
                {
                    byte[] reply = Encoding.UTF8.GetBytes(String.Format(Envelope, body));
                    context.Response.ContentType = "text/xml; charset=utf-8";
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                context.Response.StatusCode = 500;
            }
            context.Response.Close();
        }
    }
}
