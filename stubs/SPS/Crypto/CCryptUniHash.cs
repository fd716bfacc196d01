// Stand-in for the maker's CCryptUniHash (CryptCreateHash/CryptHashData/CryptGetHashParam) on a BouncyCastle digest.
using System;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;

namespace SPS.Crypto
{
    public class CCryptUniHash : IDisposable
    {
        const int NTE_BAD_ALGID = unchecked((int)0x80090008);
        const int NTE_BAD_HASH_STATE = unchecked((int)0x8009000C);

        IDigest m_Digest;
        string m_Oid;
        byte[] m_Value;

        /// <summary>
        /// Provider is not used in this stub, and the digest is chosen only by HashOid through
        /// BouncyCastle, whereas CryptCreateHash ties the hash to the given provider.
        /// </summary>
        public int Initialize(CCryptProv Provider, string HashOid)
        {
            try
            {
                m_Digest = DigestUtilities.GetDigest(HashOid);
            }
            catch (SecurityUtilityException)
            {
                return NTE_BAD_ALGID;
            }
            m_Oid = HashOid;
            m_Value = null;
            return 0;
        }

        public int AddData(byte[] Data, uint Count, uint Flags)
        {
            // As in CryptoAPI, a hash whose value was taken is finished.
            if (m_Value != null)
                return NTE_BAD_HASH_STATE;
            m_Digest.BlockUpdate(Data, 0, (int)Count);
            return 0;
        }

        public int GetValue(out byte[] Value)
        {
            if (m_Value == null)
                m_Value = DigestUtilities.DoFinal(m_Digest);
            Value = (byte[])m_Value.Clone();
            return 0;
        }

        public int GetAlgId(out uint AlgId)
        {
            return CCryptOidInfo.GetAlgId(out AlgId, m_Oid, WinCrypt.CRYPT_HASH_ALG_OID_GROUP_ID);
        }

        public void Dispose()
        {
            m_Digest = null;
        }
    }
}
