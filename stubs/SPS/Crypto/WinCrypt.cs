// Stand-in for the maker's WinCrypt constants (wincrypt.h OID group ids).
namespace SPS.Crypto
{
    public static class WinCrypt
    {
        public const uint CRYPT_HASH_ALG_OID_GROUP_ID = 1;
        public const uint CRYPT_ENCRYPT_ALG_OID_GROUP_ID = 2;
    }
}
