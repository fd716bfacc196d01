// Stand-in for the maker's SPS.UI.WinForms.CertificateStore.CertificateStoreTokenGost (picker over the GOST token's certificates).
using SPS.Crypto;

namespace SPS.UI.WinForms.CertificateStore
{
    /// <summary>
    /// Lets the user pick certificates of the GOST token; SelectedCertificates holds the
    /// TokenGost.Certificate objects themselves.
    /// </summary>
    public class CertificateStoreTokenGost : CertificateListForm
    {
        public CertificateStoreTokenGost(bool multiSelect)
            : base("Select token certificate", multiSelect)
        {
            m_Grid.Certificates = TokenGost.GetCertificates();
        }
    }
}
