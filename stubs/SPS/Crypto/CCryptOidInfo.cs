// Stand-in for the maker's CCryptOidInfo (CryptFindOIDInfo): a fixed table of hash algorithm ids.
using System.Collections.Generic;

namespace SPS.Crypto
{
    public static class CCryptOidInfo
    {
        const int CRYPT_E_NOT_FOUND = unchecked((int)0x80092004);

        static readonly Dictionary<string, uint> HashAlgIds = new Dictionary<string, uint>
        {
            { "1.2.840.113549.2.5", 0x8003 },        // MD5
            { "1.3.14.3.2.26", 0x8004 },             // SHA-1
            { "2.16.840.1.101.3.4.2.1", 0x800C },    // SHA-256
            { "2.16.840.1.101.3.4.2.2", 0x800D },    // SHA-384
            { "2.16.840.1.101.3.4.2.3", 0x800E },    // SHA-512
            { "1.2.643.2.2.9", 0x801E },             // GOST R 34.11-94
            { "1.2.643.7.1.1.2.2", 0x8021 },         // GOST R 34.11-2012 256
            { "1.2.643.7.1.1.2.3", 0x8022 }          // GOST R 34.11-2012 512
        };

        public static int GetAlgId(out uint AlgId, string Oid, uint GroupId)
        {
            AlgId = 0;
            if (GroupId != WinCrypt.CRYPT_HASH_ALG_OID_GROUP_ID || Oid == null || !HashAlgIds.TryGetValue(Oid, out AlgId))
                return CRYPT_E_NOT_FOUND;
            return 0;
        }
    }
}
