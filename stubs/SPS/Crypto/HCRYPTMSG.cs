// Stand-in for the CryptoAPI message handle HCRYPTMSG: an opened signed message held in memory.
using System.Collections.Generic;

namespace SPS.Crypto
{
    public class HCRYPTMSG
    {
        // ContentInfo(SignedData) without eContent.
        internal byte[] Message;
        // Content digest per digest algorithm OID of the message.
        internal Dictionary<string, byte[]> Digests;
    }
}
