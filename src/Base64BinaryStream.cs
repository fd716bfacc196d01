/*
 * Wraps a stream so that data stored either as raw bytes or as Base64 text can be read back as
 * bytes or as Base64, and so that bytes written to it can be stored as Base64 text in 80-character
 * CRLF lines. On the first Read the wrapper consumes leading bytes of the inner stream to find the
 * format: a '0' means binary and an 'M' means Base64. It then writes the consumed marker byte back
 * at the start of its output. Read and Write share one small byte list. After reads it holds
 * decoded bytes not yet returned, and after writes it holds an unfinished 3-byte group, so each
 * change of direction empties it. Only a rewind to position 0 is supported, which restarts
 * detection, and closing pads and writes any unfinished group; a separate helper sets the checked
 * state of a tree-view node and all its descendants.
 */
using System;
using System.Collections.Generic;

namespace LordeNix
{
    /// <summary>
    /// Holds a static WinForms tree-view helper and keeps no state.
    /// </summary>
    public class TreeViewRoutines
    {
        /// <summary>
        /// Checks all nodes of the branch (Includes node itself)
        /// </summary>
        /// <param name="TreeNode">Node, that is the root of the branch</param>
        /// <param name="Checked">Checked state to set</param>
        /// <returns>Returns list of checked nodes</returns>
        public static List< System.Windows.Forms.TreeNode > CheckBranch( System.Windows.Forms.TreeNode TreeNode, bool Checked )
        {
            // The recursive calls below pass only children taken from Nodes, so this check matters
            // only for the caller's root.
            if ( TreeNode == null )
            {
                throw new System.Exception("TreeNode == null");
            }

            List< System.Windows.Forms.TreeNode > TreeNodes = new List< System.Windows.Forms.TreeNode >();

            // The node is set and listed before its children, so the list is in pre-order: for
            // root R with children A (which has child A1) and B, it is R, A, A1, B.
            TreeNode.Checked = Checked;
            TreeNodes.Add( TreeNode );

            foreach ( System.Windows.Forms.TreeNode Node in TreeNode.Nodes )
            {
                // Each child's whole branch is appended in turn, so the recursion is as deep as
                // the branch.
                TreeNodes.AddRange( CheckBranch( Node, Checked ) );
            }

            return TreeNodes;
        }
    }

    /// <summary>
    /// Position, Length and the Can* properties report the inner stream, not the converted data, so
    /// Length is not the number of bytes Read returns.
    /// </summary>
    public class Base64BinaryStream : System.IO.Stream
    {
        /// <summary>
        /// ToBase64 makes Read return Base64 text and Write encode bytes to text; ToBinary makes
        /// Read decode text to bytes and Write copy bytes unchanged.
        /// </summary>
        public enum ConvertType
        {
            ToBinary = 0,
            ToBase64 = 1,
        }

        //-----------------------------------------------------------------------------------------
        //  Private members
        //-----------------------------------------------------------------------------------------
        System.IO.Stream m_Stream;
        /// <summary>
        /// Format of the inner stream as found by the first Read; it is Unknown until then and
        /// again after a rewind.
        /// </summary>
        enum StreamType
        {
            Binary = 0,
            Base64 = 1,
            Unknown = 2,
        };
        StreamType m_StreamType;
        ConvertType m_ConvertType;

        /// <summary>
        /// m_InputBytes counts bytes consumed from the inner stream; m_OutputBytes counts bytes
        /// produced, and its value of zero marks the first output, when the consumed marker byte is
        /// written back.
        /// </summary>
        long m_InputBytes;
        long m_OutputBytes;

        /// <summary>
        /// Used only as a set through Array.IndexOf, so the order of its 65 entries (62 letters and
        /// digits, '+', '/', '=') does not matter.
        /// </summary>
        byte[] Base64Chars = new byte[65];
        byte[] CRLFChars = new byte[2];

        /// <summary>
        /// After a Read it holds decoded bytes that did not fit the caller's buffer; after a Write
        /// it holds the 0 to 2 input bytes of an unfinished 3-byte group.
        /// </summary>
        System.Collections.Generic.List< byte > m_buffer = new System.Collections.Generic.List< byte >( 2 );
        /// <summary>
        /// Starts true, so the first Write empties m_buffer and the first Read keeps it.
        /// </summary>
        bool LastOperationIsRead;
        /// <summary>
        /// Set when the stream is closed: only then does Flush pad and write a partial Base64
        /// group, since later writes could not continue after the padding.
        /// </summary>
        bool m_Closing;

        //-----------------------------------------------------------------------------------------
        //  ctors
        //-----------------------------------------------------------------------------------------
        public Base64BinaryStream( System.IO.Stream stream, ConvertType convertType )
        {
            if ( stream == null )
            {
                throw new System.ArgumentNullException( "stream == null" );
            }

            LastOperationIsRead = true;

            // The three ranges and three symbols add up to exactly 65 bytes, so i ends at the
            // array length.
            int i = 0;  // 0..64
            for ( int j = '0'; j <= '9'; j++ )
                Base64Chars[i++] = ( byte )j;
            for ( int j = 'A'; j <= 'Z'; j++ )
                Base64Chars[i++] = ( byte )j;
            for ( int j = 'a'; j <= 'z'; j++ )
                Base64Chars[i++] = ( byte )j;
            Base64Chars[i++] = ( byte )'+';
            Base64Chars[i++] = ( byte )'/';
            Base64Chars[i++] = ( byte )'=';

            CRLFChars[0] = ( byte )'\r';
            CRLFChars[1] = ( byte )'\n';

            m_Stream = stream;
            m_StreamType = StreamType.Unknown;
            m_ConvertType = convertType;
            m_InputBytes = 0;
            m_OutputBytes = 0;
        }

        //-----------------------------------------------------------------------------------------
        //  Protected routines
        //-----------------------------------------------------------------------------------------
        protected override void Dispose( bool disposing )
        {

            // Flush runs with m_Closing set, so 1 or 2 pending written bytes are padded and
            // written before the inner stream closes; nulling m_Stream makes a second Dispose do
            // nothing.
            if ( m_Stream != null ) { m_Closing = true; Flush(); m_Stream.Close(); m_Stream = null; }

        }

        //-----------------------------------------------------------------------------------------
        //  Public routines
        //-----------------------------------------------------------------------------------------
        public override bool CanRead { get { return m_Stream.CanRead; } }
        public override bool CanSeek { get { return m_Stream.CanSeek; } }
        public override bool CanWrite { get { return m_Stream.CanWrite; } }
        public override long Length { get { return m_Stream.Length; } }
        public override long Position
        {
            get { return m_Stream.Position; }
            set
            {
                // Rewinding resets detection, counters and pending bytes, so the next Read detects
                // the format again and writes the marker again.
                if ( value != 0 ) { throw new System.NotSupportedException(); }

                m_Stream.Position = value;

                m_StreamType = StreamType.Unknown;
                m_InputBytes = m_OutputBytes = 0;
                m_buffer.Clear();
            }
        }

        public override void Close()
        {
            Close( true );
        }
        /// <summary>
        /// Close(true) goes through Stream.Close, which calls Dispose(true); Close(false) completes
        /// the Base64 output but leaves the inner stream open.
        /// </summary>
        public void Close( bool CloseInnerStream )
        {
            if ( CloseInnerStream )
            {
                base.Close();
            }
            else
            {
                m_Closing = true;
                Flush();
            }
        }
        public override void Flush()
        {
            // Pending bytes exist only after a Write; after a Read, m_buffer holds decoded bytes
            // that must not be written out. Before closing they stay pending for the next Write.
            if ( !LastOperationIsRead && m_Closing ) 
            {
                // Write always encodes full groups, so at most 2 bytes are pending here.
                if ( m_buffer.Count > 0 )
                {
                    if ( m_buffer.Count > 3 ) { throw new System.Exception( "Base64BinaryStream.Flush(): m_buffer.Count > 3" ); }

                    //  Convert partial bytes
                    byte[] buffer = new byte[ m_buffer.Count ];
                    for ( int i = 0; i < m_buffer.Count; i++ )
                    {
                        buffer[i] = m_buffer[ i ];
                    }

                    m_buffer.Clear();

                    System.Security.Cryptography.ToBase64Transform base64 = new System.Security.Cryptography.ToBase64Transform();
                    // TransformFinalBlock pads the group: 1 byte becomes 4 characters ending in
                    // "==", and 2 bytes become 4 ending in "=".
                    byte[] convertedBuffer = base64.TransformFinalBlock( buffer, 0, buffer.Length );
                    base64.Clear();

                    m_Stream.Write( convertedBuffer, 0, convertedBuffer.Length );
                }
            }

            // The inner stream is flushed on every call, even when nothing is pending.
            m_Stream.Flush();
        }
        public override int Read( byte[] buffer, int offset, int count )
        {
            if ( buffer == null || offset < 0 || count < 0 || buffer.Length < offset + count )
            {
                throw new System.ArgumentException( "Read: result == null || Offset < 0 || count < 0 || result.Length < Offset + count" );
            }

            // A zero count returns before detection, so no inner bytes are consumed.
            if ( count == 0 ) { return 0; }

            // Bytes kept by a previous Write are not decoded output, so they are dropped when
            // reading starts.
            if ( !LastOperationIsRead )
            {
                m_buffer.Clear();
                LastOperationIsRead = true;
            }
            //  First of all we have to determine what kind of stream we have here
            if ( m_StreamType == StreamType.Unknown )
            {
                // Detection consumes bytes from the inner stream and cannot put the deciding '0'
                // or 'M' back, which is why the output code below writes that byte again on the
                // first Read.
                byte b;
                //  Skip anything until we find any non-CRLF symbol or end of stream:
                do
                {
                    int i = m_Stream.ReadByte();
                    // Reaching the end before any non-CR/LF byte is a format error, so an empty
                    // inner stream cannot be read.
                    if ( i < 0 ) { throw new System.IO.InvalidDataException( LordeNix.Properties.Resources.Base64BinaryStream_Read_Format_Error ); }
                    b = ( byte )i;
                    m_InputBytes++;
                }
                while ( System.Array.IndexOf( CRLFChars, b ) >= 0 );

                //						   '0'
                if ( m_StreamType == StreamType.Unknown && b == 48 )
                {
                    //  Ok, Binary stream (optionally with filling 0)
                    m_StreamType = StreamType.Binary;
                }
                else if ( System.Array.IndexOf( Base64Chars, b ) < 0 )
                {
                    //  Find first occurance of CRLF symbol
                    while ( System.Array.IndexOf( CRLFChars, b ) < 0 )
                    {
                        // A first byte outside the Base64 set starts a line that is skipped. For
                        // "hdr\r\nMxy", 'h' is already read, this loop consumes d, r and \r, the
                        // next loop consumes \n, and 'M' then decides Base64.
                        int i = m_Stream.ReadByte();
                        if ( i < 0 ) { throw new System.IO.InvalidDataException( LordeNix.Properties.Resources.Base64BinaryStream_Read_Format_Error ); }
                        b = ( byte )i;
                        m_InputBytes++;
                    }

                    //  Skip CRLF symbols
                    while ( System.Array.IndexOf( CRLFChars, b ) >= 0 )
                    {
                        int i = m_Stream.ReadByte();
                        if ( i < 0 ) { throw new System.IO.InvalidDataException( LordeNix.Properties.Resources.Base64BinaryStream_Read_Format_Error ); }
                        b = ( byte )i;
                        m_InputBytes++;
                    }

                    //						   M
                    if ( b == 77 )
                    {
                        //  Ok, Base64 stream
                        m_StreamType = StreamType.Base64;
                    }
                    else
                    {
                        //  Unknown stream format
                        throw new System.IO.InvalidDataException( LordeNix.Properties.Resources.Base64BinaryStream_Read_Format_Error );
                    }
                }
                else if ( b == 77 )
                {
                    //  Ok, Base64 stream
                    m_StreamType = StreamType.Base64;
                }
                else
                {
                    //  Unknown stream format. Searched bytes have to be \r \n '0' or M (77)
                    throw new System.IO.InvalidDataException( LordeNix.Properties.Resources.Base64BinaryStream_Read_Format_Error );
                }
            }

            int outputSize = 0;
            switch ( m_StreamType )
            {
            case StreamType.Base64:
                switch ( m_ConvertType )
                {
                case ConvertType.ToBase64:
                    // The 'M' consumed during detection goes back first and takes one slot of
                    // count; outputSize is raised below to include it.
                    if ( m_OutputBytes == 0 ) { buffer[ offset ] = 77; offset++; count--; }
                    outputSize = m_Stream.Read( buffer, offset, count );
                    m_InputBytes += outputSize;

                    // Output is cut at the first byte that is neither a Base64 character nor
                    // CR/LF, but the inner stream has already consumed the bytes after it.
                    for ( int i = 0; i < outputSize; i++ )
                    {
                        if ( System.Array.IndexOf( Base64Chars, buffer[ offset + i ] ) < 0
                            && System.Array.IndexOf( CRLFChars, buffer[ offset + i ] ) < 0 )
                        {
                            outputSize = i;
                            break;
                        }
                    }

                    if ( m_OutputBytes == 0 ) outputSize ++;

                    m_OutputBytes += outputSize;
                    break;

                case ConvertType.ToBinary:
                    int readIndex;
                    // Decoded bytes left by the previous Read are returned first, in order.
                    for ( readIndex = 0; m_buffer.Count > 0 && readIndex < count; readIndex++ )
                    {
                        buffer[ offset++ ] = m_buffer[ 0 ];
                        outputSize++;
                        m_buffer.RemoveAt( 0 );
                    }

                    // count now holds how many bytes must still be decoded from the inner stream.
                    count -= readIndex;

                    if ( count >= 1 )
                    {
                        int size = 0;
                        // size is the number of Base64 characters that decode to at least count
                        // bytes: for count 5, 5/3 is 1 remainder 2, so size = (1+1)*4 = 8
                        // characters, which give 6 bytes.
                        if ( count % 3 == 0 ) { size = ( count / 3) * 4; }
                        else { size = ( ( count / 3 ) + 1 ) * 4; }

                        byte[] sourceBuffer = new byte[ size ];
                        int sourceCount = 0;

                        // On the first Read, the detected 'M' counts as the first character of the
                        // first group.
                        if ( m_OutputBytes == 0 ) { sourceBuffer[ 0 ] = 77; sourceCount = 1; }

                        while ( sourceCount < size )
                        {
                            int j = m_Stream.ReadByte();
                            if ( j < 0 ) { break; }
                            m_InputBytes++;

                            // Line breaks use no slot; reading stops at the end of the stream or
                            // at any other non-Base64 byte, which is consumed.
                            if ( j == '\r' ) continue;
                            if ( j == '\n' ) continue;

                            byte b = ( byte )j;

                            if ( System.Array.IndexOf( Base64Chars, b ) < 0 ) { break; }

                            sourceBuffer[ sourceCount++ ] = b;
                        }

                        // rsize is how many decoded bytes exceed the request. Continuing the
                        // example, 8 characters read give 8>>2 = 2 groups, or 6 bytes, so rsize =
                        // 6 - 5 = 1. Short input gives zero or less, and everything read is then
                        // decoded straight into the caller's buffer.
                        int rsize = ( ( sourceCount >> 2 ) * 3 ) - count;

                        if ( rsize > 0 )
                        {
                            byte[] bufferFill = new byte[ 3 ];
                            byte[] bufferRestore = new byte[ 4 ];
                            // rsize > 0 needs at least one full group, so sourceCount - 4 is never
                            // negative; the last group is decoded on its own so its bytes can be
                            // split between the caller and m_buffer.
                            System.Array.Copy( sourceBuffer, sourceCount - 4, bufferRestore, 0, 4 );

                            //Transform all possible
                            System.Security.Cryptography.FromBase64Transform base64 = new System.Security.Cryptography.FromBase64Transform();
                            // All groups but the last go straight to the caller; in the example, 4
                            // characters give w = 3 bytes.
                            int w = base64.TransformBlock( sourceBuffer, 0, sourceCount - 4, buffer, offset );
                            outputSize += w;
                            sourceCount = base64.TransformBlock( bufferRestore, 0, 4, bufferFill, 0 );
                            base64.Clear();
                            offset += w;

                            for ( int i = 0; i < sourceCount; i++ )
                            {
                                // The first 3 - rsize bytes of the last group complete the
                                // request, and the rest are kept for the next Read: in the example
                                // 2 are returned and 1 is kept, for 5 in total.
                                if ( i < ( 3 - rsize ) ) { buffer[ offset++ ] = bufferFill[ i ]; outputSize++; }
                                else { m_buffer.Add( bufferFill[ i ] ); }
                            }
                        }
                        else
                        {
                            System.Security.Cryptography.FromBase64Transform base64 = new System.Security.Cryptography.FromBase64Transform();
                            outputSize += base64.TransformBlock( sourceBuffer, 0, sourceCount, buffer, offset );
                            base64.Clear();
                        }

                        m_OutputBytes += outputSize;
                    }
                    break;

                default:
                    throw new System.NotSupportedException();
                }

                break;

            case StreamType.Binary:
                switch ( m_ConvertType )
                {
                case ConvertType.ToBinary:
                    // For binary input, the '0' consumed during detection is written back as the
                    // first byte, and the rest is copied unchanged.
                    if ( m_OutputBytes == 0 ) { buffer[ offset ] = 48; offset++; count--; }
                    outputSize = m_Stream.Read( buffer, offset, count );
                    m_InputBytes += outputSize;

                    if ( m_OutputBytes == 0 ) { outputSize++; }

                    m_OutputBytes += outputSize;
                    break;

                // Binary input cannot be read as Base64.
                default:
                    throw new System.NotSupportedException();
                }
                break;

            default:
                throw new System.NotSupportedException();
            }

            return outputSize;
        }

        public override long Seek( long offset, System.IO.SeekOrigin origin )
        {
            // As with Position, only a rewind to the start is allowed.
            if ( origin != System.IO.SeekOrigin.Begin || offset != 0 ) { throw new System.NotSupportedException(); }

            m_StreamType = StreamType.Unknown;
            m_InputBytes = m_OutputBytes = 0;
            m_buffer.Clear();

            return m_Stream.Seek( offset, origin );
        }
        public override void SetLength( long value )
        {
            throw new System.NotSupportedException();
        }

        public override void Write( byte[] buffer, int offset, int count )
        {
            if ( buffer == null || offset < 0 || count < 0 || buffer.Length < offset + count )
            {
                throw new System.ArgumentException( "Read: result == null || Offset < 0 || count < 0 || result.Length < Offset + count" );
            }

            // Decoded bytes left by a Read are not input to encode, so they are dropped when
            // writing starts.
            if ( LastOperationIsRead )
            {
                m_buffer.Clear();
                LastOperationIsRead = false;
            }

            switch ( m_ConvertType )
            {
            case ConvertType.ToBase64:
                byte[] buff = new byte[ 3 ];
                byte[] buff64 = new byte[ 4 ];
                int il = 0;
                // The 0 to 2 bytes left by the previous Write start the current group.
                for (; il < m_buffer.Count; il++ )
                {
                    buff[ il ] = m_buffer[ il ];
                }
                m_buffer.Clear();

                System.Security.Cryptography.ToBase64Transform toBase64Transform = new System.Security.Cryptography.ToBase64Transform();
                
                while ( true )
                {
                    // The full-group check comes before the count test, so a group completed by
                    // the last input bytes is written in the same call.
                    if ( il == buff.Length )
                    {
                        if ( toBase64Transform.TransformBlock( buff, 0, buff.Length, buff64, 0 ) != buff64.Length )
                        {
                            throw new System.Exception( "toBase64Transform.TransformBlock( result, 0, result.Length, buff64, 0 ) != buff64.Length" );
                        }
                        m_OutputBytes += buff64.Length;
                        m_Stream.Write( buff64, 0, buff64.Length );
                        // m_OutputBytes grows by 4 per group, so a CRLF follows every 20 groups,
                        // giving 80-character lines; the count runs across calls, so the line
                        // length holds when writes split groups.
                        if ( m_OutputBytes % 80 == 0 )
                        {
                            m_Stream.WriteByte( ( byte )'\r' );
                            m_Stream.WriteByte( ( byte )'\n' );
                        }

                        il = 0;
                    }

                    if ( count == 0 ) { break; }

                    // Copies only as many bytes as fit the current group. With 1 byte pending and
                    // 7 new bytes, it copies 2, then 3, then 2, which writes two groups and leaves
                    // 2 bytes pending.
                    int writeCount = ( buff.Length - il ) < count ? ( buff.Length - il ) : count ;

                    System.Array.Copy( buffer, offset, buff, il, writeCount );
                    
                    il += writeCount;
                    offset += writeCount;
                    count -= writeCount;            
                }

                toBase64Transform.Clear();

                // A partial group of 1 or 2 bytes is kept until more data arrives or closing pads
                // it.
                for ( int i = 0; i < il; i ++ )
                {
                    m_buffer.Add( buff[ i ] );
                }

                break;

            case ConvertType.ToBinary:
                // ToBinary writes are copied unchanged, with no marker byte added.
                m_Stream.Write( buffer, offset, count );
                break;
            default:
                throw new System.NotSupportedException( "Unknown ConvertType" );
            }
        }
    }
}
