/*
 * Holds the parameters of one connection: whether the time-stamp request asks for the certificate
 * and a nonce, the service address, its authentication and optional client certificate, and a
 * proxy with its own authentication. The fields are public and mutable. The copy constructor
 * copies every field one by one, the ClientCertificate reference included, and the shorter
 * constructors fill in defaults.
 */
using System;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;

namespace LordeNix
{
    /// <summary>
    /// Параметры подключения к службе штампов времени (TSA) или к службе CAdES.
    /// </summary>
    public class ConnectionSettings
    {
        /// <summary>
        /// Способ аутентификации. Значения CADES_AUTH_* передаются в запрос CAdES как есть, None
        /// означает "не задано" и отображается в CADES_AUTH_ANONYMOUS.
        /// </summary>
        public enum AuthTypes
        {
            /// <summary>
            /// -1 differs from every CADES_AUTH_* value, so "not set" stays distinct from Anonymous
            /// (0).
            /// </summary>
            [Description("Not set")]
            None = -1,
            [Description("Anonymous")]
            CADES_AUTH_ANONYMOUS = 0x00,
            [Description("Basic")]
            CADES_AUTH_BASIC = 0x01,
            [Description("NTLM")]
            CADES_AUTH_NTLM = 0x02,
            [Description("Digest")]
            CADES_AUTH_DIGEST = 0x08,
            [Description("Negotiate")]
            CADES_AUTH_NEGOTIATE = 0x10
        }

        public bool CertReq;
        public bool UseNonce;
        public string Uri;
        public AuthTypes AuthType;
        public string Username;
        public string Password;
        public X509Certificate2 ClientCertificate;
        public string ProxyUri;
        public AuthTypes ProxyAuthType;
        public string ProxyUsername;
        public string ProxyPassword;

        /// <summary>
        /// The same defaults Settings.WriteConnectionSettings stores for a missing object.
        /// </summary>
        public ConnectionSettings()
            : this("")
        {
        }

        /// <summary>
        /// Defaults are CertReq and UseNonce true, both authentication types None, empty strings
        /// for the credentials and the proxy, and no client certificate.
        /// </summary>
        public ConnectionSettings(string Uri)
            : this(true, true, Uri, AuthTypes.None, "", "", null, "", AuthTypes.None, "", "")
        {
        }

        public ConnectionSettings(ConnectionSettings ConnectionSettings)
        {
            // A null source fails here with an argument error instead of a NullReferenceException
            // at the first field read.
            if (ConnectionSettings == null)
                throw new ArgumentNullException("ConnectionSettings(): ConnectionSettings == null");

            CertReq = ConnectionSettings.CertReq;
            UseNonce = ConnectionSettings.UseNonce;
            Uri = ConnectionSettings.Uri;
            AuthType = ConnectionSettings.AuthType;
            Username = ConnectionSettings.Username;
            Password = ConnectionSettings.Password;
            // The certificate object is shared between the copy and the source, not duplicated.
            ClientCertificate = ConnectionSettings.ClientCertificate;
            ProxyUri = ConnectionSettings.ProxyUri;
            ProxyAuthType = ConnectionSettings.ProxyAuthType;
            ProxyUsername = ConnectionSettings.ProxyUsername;
            ProxyPassword = ConnectionSettings.ProxyPassword;
        }

        /// <summary>
        /// Stores every argument unchanged, nulls included; the shorter constructors all end here.
        /// </summary>
        public ConnectionSettings(bool CertReq, bool UseNonce, string Uri, AuthTypes AuthType, string Username, string Password,
            X509Certificate2 ClientCertificate, string ProxyUri, AuthTypes ProxyAuthType, string ProxyUsername, string ProxyPassword)
        {
            this.CertReq = CertReq;
            this.UseNonce = UseNonce;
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
    }
}
