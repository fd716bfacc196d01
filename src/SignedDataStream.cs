using System;
using System.Collections.Generic;
using System.IO;

namespace LordeNix
{
    /// <summary>
    /// Теги ASN.1 (один байт).
    /// </summary>
    public enum ASN1Tag : byte
    {
        EndOfContents = 0x00,
        OctetString = 0x04,
        Sequence = 0x30,
        ContextSpecific0 = 0xA0
    }

    /// <summary>
    /// Читает ContentInfo(SignedData) последовательно, тремя частями: всё до encapContentInfo,
    /// сам encapContentInfo и всё после него. Так содержимое подставляется в отсоединённое
    /// сообщение без чтения всего сообщения в память.
    /// </summary>
    public class SignedDataStream : Stream
    {
        public enum Mode
        {
            /// <summary>
            /// ContentInfo, [0] и заголовок SignedData, version, digestAlgorithms.
            /// </summary>
            ReadToEncapsulatedContentInfo,
            /// <summary>
            /// encapContentInfo целиком.
            /// </summary>
            ReadEncapsulatedContentInfo,
            /// <summary>
            /// certificates, crls, signerInfos и конец SignedData, [0] и ContentInfo.
            /// </summary>
            ReadFromEncapsulatedContentInfo
        }

        private Stream m_Stream;
        /// <summary>
        /// Bytes read from m_Stream so far. The inner stream's own Position is not used:
        /// Base64BinaryStream reports the raw position there.
        /// </summary>
        private long m_Position;
        /// <summary>
        /// Input position where ContentInfo, [0] and SignedData end; -1 for indefinite length.
        /// </summary>
        private long[] m_Ends = new long[3];
        private int m_Section;
        private IEnumerator<byte[]> m_Chunks;
        private byte[] m_Chunk;
        private int m_ChunkOffset;

        public SignedDataStream(Stream Stream)
        {
            if (Stream == null)
                throw new ArgumentNullException("SignedDataStream(): Stream == null");

            m_Stream = Stream;
        }

        /// <summary>
        /// Reads the next bytes of the given part; returns 0 once that part is exhausted. Parts are
        /// read in order; asking for a later part skips what is left of the earlier ones. With
        /// Indefinite the ContentInfo, [0] and SignedData headers are written with length 0x80 and
        /// the last part ends with the matching end-of-contents octets; otherwise bytes pass as read.
        /// </summary>
        public int Read(byte[] Buffer, int Offset, int Count, Mode Mode, bool Indefinite)
        {
            int Section = (int)Mode;
            if (Section < m_Section)
                return 0;

            while (m_Section < Section)
            {
                if (m_Chunks == null)
                    m_Chunks = GetSection(m_Section, Indefinite);
                while (m_Chunks.MoveNext()) ;
                m_Chunks = null;
                m_Chunk = null;
                m_Section++;
            }

            if (m_Chunks == null)
                m_Chunks = GetSection(m_Section, Indefinite);

            int Total = 0;
            while (Total < Count)
            {
                if (m_Chunk == null || m_ChunkOffset == m_Chunk.Length)
                {
                    if (!m_Chunks.MoveNext())
                    {
                        m_Chunks = null;
                        m_Chunk = null;
                        m_Section++;
                        break;
                    }
                    m_Chunk = m_Chunks.Current;
                    m_ChunkOffset = 0;
                    continue;
                }

                int Length = Math.Min(Count - Total, m_Chunk.Length - m_ChunkOffset);
                Array.Copy(m_Chunk, m_ChunkOffset, Buffer, Offset + Total, Length);
                m_ChunkOffset += Length;
                Total += Length;
            }

            return Total;
        }

        /// <summary>
        /// Reads as many bytes as the hex string holds ("30", "06 09 2A ...") and compares them.
        /// </summary>
        public bool ValidateByteArray(string HEXString, out byte[] Bytes)
        {
            byte[] Expected = CryptoRoutines.GetBytes(HEXString);

            Bytes = new byte[Expected.Length];
            int Count = ReadFully(Bytes, 0, Bytes.Length);
            if (Count < Bytes.Length)
            {
                Array.Resize(ref Bytes, Count);
                return false;
            }

            for (int i = 0; i < Expected.Length; i++)
            {
                if (Bytes[i] != Expected[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Reads one ASN.1 length field; -1 for the indefinite form.
        /// </summary>
        public long GetASN1Length(out byte[] Bytes)
        {
            List<byte> Raw = new List<byte>();
            long Length = ReadLength(Raw);
            Bytes = Raw.ToArray();
            return Length;
        }

        #region Parts
        private IEnumerator<byte[]> GetSection(int Section, bool Indefinite)
        {
            switch (Section)
            {
                case 0:
                    return ReadToEncapsulatedContentInfo(Indefinite).GetEnumerator();
                case 1:
                    return ReadEncapsulatedContentInfo().GetEnumerator();
                case 2:
                    return ReadFromEncapsulatedContentInfo(Indefinite).GetEnumerator();
                default:
                    return new List<byte[]>().GetEnumerator();
            }
        }

        private IEnumerable<byte[]> ReadToEncapsulatedContentInfo(bool Indefinite)
        {
            byte Tag;
            long Length;
            byte[] Header;

            // ContentInfo
            Header = ReadOuterHeader(ASN1Tag.Sequence, 0, Indefinite);
            yield return Header;
            // contentType
            Header = ReadHeader(out Tag, out Length);
            foreach (byte[] Chunk in CopyElement(Header, Length))
                yield return Chunk;
            // [0] EXPLICIT content
            yield return ReadOuterHeader(ASN1Tag.ContextSpecific0, 1, Indefinite);
            // SignedData
            yield return ReadOuterHeader(ASN1Tag.Sequence, 2, Indefinite);
            // version, digestAlgorithms
            for (int i = 0; i < 2; i++)
            {
                Header = ReadHeader(out Tag, out Length);
                foreach (byte[] Chunk in CopyElement(Header, Length))
                    yield return Chunk;
            }
        }

        private IEnumerable<byte[]> ReadEncapsulatedContentInfo()
        {
            byte Tag;
            long Length;
            byte[] Header = ReadHeader(out Tag, out Length);

            if (Tag != (byte)ASN1Tag.Sequence)
                throw new FormatException("SignedDataStream: encapContentInfo is not a SEQUENCE");

            return CopyElement(Header, Length);
        }

        private IEnumerable<byte[]> ReadFromEncapsulatedContentInfo(bool Indefinite)
        {
            byte Tag;
            long Length;
            byte[] Header;

            // certificates, crls, signerInfos up to the end of SignedData
            while (m_Ends[2] < 0 || m_Position < m_Ends[2])
            {
                Header = ReadHeader(out Tag, out Length);
                if (Tag == (byte)ASN1Tag.EndOfContents)
                {
                    yield return Header;
                    break;
                }
                foreach (byte[] Chunk in CopyElement(Header, Length))
                    yield return Chunk;
            }

            // end-of-contents of [0] and ContentInfo when they have the indefinite form
            for (int i = 1; i >= 0; i--)
            {
                if (m_Ends[i] < 0)
                {
                    Header = ReadHeader(out Tag, out Length);
                    if (Tag != (byte)ASN1Tag.EndOfContents)
                        throw new FormatException("SignedDataStream: end-of-contents expected");
                    yield return Header;
                }
            }

            // end-of-contents for the headers that were rewritten to the indefinite form
            if (Indefinite)
            {
                for (int i = 0; i < m_Ends.Length; i++)
                {
                    if (m_Ends[i] >= 0)
                        yield return new byte[] { 0x00, 0x00 };
                }
            }
        }
        #endregion

        #region ASN.1
        /// <summary>
        /// Reads the header of ContentInfo, [0] or SignedData and remembers where it ends.
        /// </summary>
        private byte[] ReadOuterHeader(ASN1Tag Expected, int Level, bool Indefinite)
        {
            byte Tag;
            long Length;
            byte[] Header = ReadHeader(out Tag, out Length);

            if (Tag != (byte)Expected)
                throw new FormatException(string.Format("SignedDataStream: tag {0:X2} expected, {1:X2} found", (byte)Expected, Tag));

            m_Ends[Level] = Length < 0 ? -1 : m_Position + Length;

            return Indefinite ? new byte[] { Tag, 0x80 } : Header;
        }

        /// <summary>
        /// Copies one element whose header is already read: a definite length is copied as is, an
        /// indefinite one element by element up to its end-of-contents octets.
        /// </summary>
        private IEnumerable<byte[]> CopyElement(byte[] Header, long Length)
        {
            yield return Header;

            if (Length >= 0)
            {
                while (Length > 0)
                {
                    byte[] Chunk = new byte[Math.Min(Length, 32768)];
                    if (ReadFully(Chunk, 0, Chunk.Length) < Chunk.Length)
                        throw new EndOfStreamException("SignedDataStream: unexpected end of data");
                    Length -= Chunk.Length;
                    yield return Chunk;
                }
            }
            else
            {
                while (true)
                {
                    byte Tag;
                    long InnerLength;
                    byte[] InnerHeader = ReadHeader(out Tag, out InnerLength);
                    if (Tag == (byte)ASN1Tag.EndOfContents)
                    {
                        yield return InnerHeader;
                        break;
                    }
                    foreach (byte[] Chunk in CopyElement(InnerHeader, InnerLength))
                        yield return Chunk;
                }
            }
        }

        /// <summary>
        /// Reads a tag (low tag numbers only, as in CMS) and a length field.
        /// </summary>
        private byte[] ReadHeader(out byte Tag, out long Length)
        {
            List<byte> Raw = new List<byte>();
            Tag = ReadByteOrThrow();
            Raw.Add(Tag);
            Length = ReadLength(Raw);
            return Raw.ToArray();
        }

        private long ReadLength(List<byte> Raw)
        {
            byte First = ReadByteOrThrow();
            Raw.Add(First);

            if (First < 0x80)
                return First;
            if (First == 0x80)
                return -1;
            if ((First & 0x7F) > 7)
                throw new FormatException("SignedDataStream: length field too long");

            long Length = 0;
            for (int i = 0; i < (First & 0x7F); i++)
            {
                byte Byte = ReadByteOrThrow();
                Raw.Add(Byte);
                Length = (Length << 8) | Byte;
            }
            return Length;
        }

        private byte ReadByteOrThrow()
        {
            byte[] Byte = new byte[1];
            if (ReadFully(Byte, 0, 1) < 1)
                throw new EndOfStreamException("SignedDataStream: unexpected end of data");
            return Byte[0];
        }

        private int ReadFully(byte[] Buffer, int Offset, int Count)
        {
            int Total = 0;
            int ReadCount;
            while (Total < Count && (ReadCount = m_Stream.Read(Buffer, Offset + Total, Count - Total)) > 0)
                Total += ReadCount;
            m_Position += Total;
            return Total;
        }
        #endregion

        #region Stream
        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return false; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position
        {
            get { return m_Position; }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Reads the inner stream as it is.
        /// </summary>
        public override int Read(byte[] Buffer, int Offset, int Count)
        {
            int ReadCount = m_Stream.Read(Buffer, Offset, Count);
            m_Position += ReadCount;
            return ReadCount;
        }

        public override void Flush()
        {
        }

        public override long Seek(long Offset, SeekOrigin Origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long Value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] Buffer, int Offset, int Count)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Closes the inner stream too.
        /// </summary>
        protected override void Dispose(bool Disposing)
        {
            if (Disposing && m_Stream != null)
            {
                m_Stream.Close();
                m_Stream = null;
            }
            base.Dispose(Disposing);
        }
        #endregion
    }
}
