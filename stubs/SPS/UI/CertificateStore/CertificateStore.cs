// Stand-in for the maker's SPS.UI.WinForms.CertificateStore.CertificateStore (certificate picker over Mono's CurrentUser stores).
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;

namespace SPS.UI.WinForms.CertificateStore
{
    /// <summary>
    /// Lets the user pick certificates from the current user's stores.
    /// </summary>
    public class CertificateStore : CertificateListForm
    {
        public enum StoreType
        {
            /// <summary>My and AddressBook.</summary>
            ALL_USER,
            /// <summary>My and AddressBook.</summary>
            CurrentUser,
            /// <summary>My and AddressBook.</summary>
            CurrentUser_AddressBook,
            /// <summary>My, certificates with a private key only.</summary>
            My,
            /// <summary>AddressBook.</summary>
            AddressBook
        }

        /// <param name="type">The stores to list.</param>
        /// <param name="multiSelect">Whether several certificates may be chosen.</param>
        /// <param name="b2">Unused.</param>
        /// <param name="filter">null lists all; else only certificates whose Issuer and
        /// SerialNumber strings equal an entry.</param>
        /// <param name="extra">Listed as well (same filter); duplicates are shown once.</param>
        public CertificateStore(StoreType type, bool multiSelect, bool b2, List<X509IssuerSerial> filter, X509Certificate2Collection extra)
            : base("Select certificate", multiSelect)
        {
            X509Certificate2Collection certificates = new X509Certificate2Collection();
            if (type != StoreType.AddressBook)
                foreach (X509Certificate2 certificate in LoadFromStore(StoreName.My, false, filter, null, null))
                    if (type != StoreType.My || certificate.HasPrivateKey)
                        certificates.Add(certificate);
            if (type != StoreType.My)
                AddNew(certificates, LoadFromStore(StoreName.AddressBook, false, filter, null, null));
            if (extra != null)
                AddNew(certificates, Filter(extra, filter));
            m_Grid.Certificates = certificates;
        }

        /// <summary>
        /// The certificates of the current user's store whose Issuer and SerialNumber strings equal
        /// an entry of filter (all when filter is null), each once. The bool and the last two
        /// arguments are not used.
        /// </summary>
        public static X509Certificate2Collection LoadFromStore(StoreName storeName, bool b, List<X509IssuerSerial> filter, X509Certificate2Collection x, X509Certificate2Collection y)
        {
            X509Store store = new X509Store(storeName, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                X509Certificate2Collection result = new X509Certificate2Collection();
                AddNew(result, Filter(store.Certificates, filter));
                return result;
            }
            finally
            {
                store.Close();
            }
        }

        private static X509Certificate2Collection Filter(X509Certificate2Collection certificates, List<X509IssuerSerial> filter)
        {
            if (filter == null)
                return certificates;
            X509Certificate2Collection result = new X509Certificate2Collection();
            foreach (X509Certificate2 certificate in certificates)
                foreach (X509IssuerSerial issuerSerial in filter)
                    if (certificate.Issuer == issuerSerial.IssuerName && certificate.SerialNumber == issuerSerial.SerialNumber)
                    {
                        result.Add(certificate);
                        break;
                    }
            return result;
        }

        private static void AddNew(X509Certificate2Collection target, X509Certificate2Collection source)
        {
            foreach (X509Certificate2 certificate in source)
            {
                bool present = false;
                foreach (X509Certificate2 existing in target)
                    present |= existing.Thumbprint == certificate.Thumbprint;
                if (!present)
                    target.Add(certificate);
            }
        }
    }
}
