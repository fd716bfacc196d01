namespace LordeNix
{
    using System;
    using System.IO;
    using System.Security.Cryptography.X509Certificates;

    // Класс предназначен для хешировния данных, читаемых из потока
    // вызывающие методы сами заботятся об очистке схлопывании
    public class HashDataStream : Stream
    {
        // fields
        private Stream m_Stream;
        private CertificateHash[] m_CertificateHashArray;

        // props
        public CertificateHash[] CertificateHashArray { get { return m_CertificateHashArray; } }
        /// <summary>
        /// Bytes read while this is false never reach the hashes.
        /// </summary>
        public bool ComputeHash { get; set; }

        public override bool CanRead  { get { return m_Stream.CanRead;  } }
        public override bool CanSeek  { get { return m_Stream.CanSeek;  } }
        public override bool CanWrite { get { return false;             } }
        public override long Length   { get { return m_Stream.Length;   } }
        
        public override long Position 
        {
            get 
            { 
                return m_Stream.Position; 
            }

            set 
            { 
                m_Stream.Position = value; 
            }
        }

        // ctors
        public HashDataStream(
            Stream Stream)
        {
            // The wrapped stream must exist and be readable, since Read forwards to it.
            if (Stream == null || !Stream.CanRead)
                throw new ArgumentException("HashDataStream(): Stream == null || !Stream.CanRead");

            m_Stream = Stream;
            m_CertificateHashArray = null;
            this.ComputeHash = false;
        }

        public HashDataStream(
            Stream Stream, X509Certificate2Collection Certificates) : this(Stream)
        {
            // With a null or empty collection no hashes exist and ComputeHash stays false, so
            // reads pass data through unhashed.
            if (Certificates != null && Certificates.Count > 0)
            {
                ResetHash(Certificates);
                this.ComputeHash = true;
            }
        }

        ~HashDataStream()
        {
        }

        // methods
        public override void Close()
        {
            Close(true);
        }

        /// <summary>
        /// With CloseInnerStream false the wrapped stream stays open for the caller. The hash
        /// objects are disposed either way (once, so a second close passes them by), so results
        /// must be taken before closing.
        /// </summary>
        public void Close(bool CloseInnerStream)
        {
            if (CloseInnerStream && m_Stream != null)
                m_Stream.Close();

            if (m_CertificateHashArray != null)
                foreach (CertificateHash CertificateHash in m_CertificateHashArray)
                    CertificateHash.Dispose();
            m_CertificateHashArray = null;
        }

        public override void Flush()
        {
            throw new NotSupportedException();
        }

        public override int Read(byte[] Buffer, int Offset, int Count)
        {
            Int32 BytesRead = m_Stream.Read(Buffer, Offset, Count);
            // Only the bytes actually read (from Offset on) are hashed, and each certificate's hash
            // gets the same bytes in the same order. Seeking does not reset the hashes, so bytes
            // read again are added again.
            if (this.ComputeHash && m_CertificateHashArray != null && BytesRead > 0)
            {
                byte[] Data = new byte[BytesRead];
                Array.Copy(Buffer, Offset, Data, 0, BytesRead);
                foreach (CertificateHash CertificateHash in m_CertificateHashArray)
                    SystemRoutines.ThrowIfFailed(CertificateHash.CCryptUniHash.AddData(Data, (UInt32)BytesRead, 0));
            }
            return BytesRead;
        }

        public override Int64 Seek(Int64 Offset, SeekOrigin Origin)
        {
            return m_Stream.Seek(Offset, Origin);
        }

        public override void SetLength(Int64 Value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] Buffer, int Offset, int Count)
        {
            throw new NotSupportedException();
        }

        public void ResetHash(X509Certificate2Collection Certificates)
        {
            // The earlier hashes are disposed; the wrapped stream stays open.
            Close(false);
            if (Certificates != null && Certificates.Count > 0)
            {
                // One hash per certificate, at the same index as in the collection.
                m_CertificateHashArray = new CertificateHash[Certificates.Count];
                for (Int32 Index = 0; Index < Certificates.Count; Index++)
                    m_CertificateHashArray[Index] = new CertificateHash(Certificates[Index]);
            }
            else
            {
                m_CertificateHashArray = null;
            }
        }

        public class CertificateHash : IDisposable
        {
            // fields
            private X509Certificate2 m_Certificate;
            private SPS.Crypto.CCryptProv m_CCryptProv;
            private SPS.Crypto.CCryptUniHash m_CCryptUniHash;

            // props
            public X509Certificate2 Certificate { get { return m_Certificate; } }
            public SPS.Crypto.CCryptProv CCryptProv { get { return m_CCryptProv; } }
            public SPS.Crypto.CCryptUniHash CCryptUniHash { get { return m_CCryptUniHash; } }
                
            // ctors
            public CertificateHash(X509Certificate2 Certificate)
            {
                m_Certificate = Certificate;
                string CryptAlgOID = SPS.Crypto.CMS.GetCryptAlgOID(Certificate, SPS.Crypto.WinCrypt.CRYPT_HASH_ALG_OID_GROUP_ID);
                // создаем крипто-провайдер
                m_CCryptProv = new SPS.Crypto.CCryptProv();
                try
                {
                    UInt32 KeySpec;
                    SystemRoutines.ThrowIfFailed(m_CCryptProv.Initialize(m_Certificate, 0, out KeySpec));
                    // создаем объект для хэширования
                    m_CCryptUniHash = new SPS.Crypto.CCryptUniHash();
                    // The hash is created on the provider initialised just above, with the algorithm
                    // OID taken from the certificate, so the provider must be set up first.
                    SystemRoutines.ThrowIfFailed(m_CCryptUniHash.Initialize(m_CCryptProv, CryptAlgOID));
                }
                catch
                {
                    // The caller never gets this object, so what was made is released here.
                    if (m_CCryptUniHash != null)
                        m_CCryptUniHash.Dispose();
                    m_CCryptProv.Dispose();
                    throw;
                }
            }

            public void Dispose()
            {
                // The hash is disposed before the provider it was created on.
                m_CCryptUniHash.Dispose();
                m_CCryptUniHash = null;
                m_CCryptProv.Dispose();
                m_CCryptProv = null;
            }
        }
    }
}
