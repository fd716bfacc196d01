/*
 * Checks that HashDataStream hashes exactly the bytes read through it when the caller's buffer
 * starts at an offset. It also checks that closing the stream before the using block disposes it
 * raises nothing.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using LordeNix;
using Xunit;

namespace LordeNix.Tests
{
    public class HashDataStreamTests
    {
        [Fact]
        public void Read_AtAnOffset_HashesTheBytesRead_AndClosingTwiceIsHarmless()
        {
            byte[] data = Encoding.ASCII.GetBytes("LordeNix hashed content, read into a buffer at an offset");
            byte[] value;
            using (HashDataStream stream = new HashDataStream(new MemoryStream(data), UiDriver.Certificates("Test User One")))
            {
                byte[] buffer = new byte[data.Length + 7];
                int read, total = 0;
                // Reads into the buffer from index 7 until Read returns 0.
                while ((read = stream.Read(buffer, 7, buffer.Length - 7)) > 0)
                    total += read;
                Assert.Equal(data.Length, total);
                // The per-certificate hash must equal the SHA-256 of the data.
                Assert.Equal(0, stream.CertificateHashArray[0].CCryptUniHash.GetValue(out value));
                stream.Close();
            }
            using (SHA256 sha256 = SHA256.Create())
                Assert.Equal(sha256.ComputeHash(data), value);
        }
    }
}
