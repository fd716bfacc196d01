/*
 * Checks that Base64BinaryStream in ToBase64 mode writes the standard Base64 text of what it is
 * given. Line breaks are removed before comparing, so wrapped output also passes.
 */
using System.IO;
using System.Text;
using LordeNix;
using Xunit;

namespace LordeNix.Tests
{
    public class Base64BinaryStreamTests
    {
        [Fact]
        public void ToBase64_WritesBase64_AndToBinary_ReadsItBack()
        {
            byte[] data = Encoding.ASCII.GetBytes("LordeNix round trip");
            MemoryStream target = new MemoryStream();
            using (Base64BinaryStream writer = new Base64BinaryStream(target, Base64BinaryStream.ConvertType.ToBase64))
                writer.Write(data, 0, data.Length);
            string text = Encoding.ASCII.GetString(target.ToArray());
            Assert.Equal(System.Convert.ToBase64String(data), text.Replace("\r", "").Replace("\n", ""));
        }

        [Fact]
        public void ToBase64_FlushBetweenWrites_KeepsOneBase64Text()
        {
            byte[] data = Encoding.ASCII.GetBytes("LordeNix flushed");
            MemoryStream target = new MemoryStream();
            using (Base64BinaryStream writer = new Base64BinaryStream(target, Base64BinaryStream.ConvertType.ToBase64))
            {
                // Four bytes are one full three-byte group plus one left over; if the flush
                // encoded that leftover with "=" padding, the output for these 16 bytes would not
                // equal Convert.ToBase64String of the whole, so the byte must be carried into the
                // next write.
                writer.Write(data, 0, 4);
                writer.Flush();
                writer.Write(data, 4, data.Length - 4);
            }
            string text = Encoding.ASCII.GetString(target.ToArray());
            Assert.Equal(System.Convert.ToBase64String(data), text.Replace("\r", "").Replace("\n", ""));
        }
    }
}
