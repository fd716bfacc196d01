// Stand-in for the maker's licence library SPS.UI.License: it never finds a licence and accepts none.
using System.Windows.Forms;

namespace SPS.UI.License
{
    public enum Product
    {
        LordeNix,
        MQCryptoClient
    }

    public enum LicenseState
    {
        Compliant,
        NotFound,
        Invalid,
        Expired
    }

    public class License
    {
        /// <summary>
        /// There is no licence store in this build, so no licence is ever found.
        /// </summary>
        public LicenseState LoadAndVerifyLicense(Product product)
        {
            return LicenseState.NotFound;
        }

        public static bool IsLicenseValid()
        {
            return false;
        }
    }

    public static class LicensesBox
    {
        public static DialogResult ShowBox(IWin32Window owner, Product product)
        {
            return MessageBox.Show(owner,
                string.Format("No licence is active for {0}.\nA licence cannot be entered in this build.", product),
                "Licences", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
