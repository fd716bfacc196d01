using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using static SPS.Crypto.CMS;

namespace LordeNix
{
    /// <summary>
    /// Результат обработки
    /// </summary>
    public class ProceedResult
    {
        public ProceedState State;
        public String Message;


        public ProceedResult()
        {
            State = ProceedState.None;
            Message = "";
        }
        public ProceedResult( ProceedState State, String Message )
        {
            this.State = State;
            // Message is never null. A null argument becomes an empty string.
            this.Message = Message ?? "";
        }
    }


    /// <summary>
    /// Данные файла, подлежащего обработке
    /// </summary>
    public abstract class FileData
    {
        public Guid ID { get; private set; }
        /// <summary>
        /// Result is created in the constructor and never replaced. Callers change its State and
        /// Message in place.
        /// </summary>
        public ProceedResult Result { get; private set; }

        public String InputFile { get; private set; }
        public long InputFileSize { get; set; }
        public String OutputFile { get; set; }

        public TimeSpan ProceedTime { get; set; }

        public FileData( Guid ID, String InputFile, long InputFileSize, String OutputFile )
        {
            this.ID = ID;
            Result = new ProceedResult();
            this.InputFile = InputFile;
            this.InputFileSize = InputFileSize;
            this.OutputFile = OutputFile;
        }
    }


    /// <summary>
    /// Данные файла, подлежащего шифрованию
    /// </summary>
    public class FileData_Encrypt : FileData
    {
        public static bool Base64 { get; set; }
        
        private static X509Certificate2Collection m_Certificates;
        /// <summary>
        /// The setter turns null into an empty collection, so readers never see null.
        /// </summary>
        public static X509Certificate2Collection Certificates
        {
            get
            {
                return m_Certificates;
            }
            set
            {
                if ( value == null )
                    m_Certificates = new X509Certificate2Collection();
                else
                    m_Certificates = value;
            }
        }
        
        static FileData_Encrypt()
        {
            Base64 = false;
            Certificates = new X509Certificate2Collection();
        }

        /// <summary>
        /// Fills the shared collection in place instead of replacing it, so existing references to
        /// Certificates stay valid. Passing null leaves it empty.
        /// </summary>
        public static void Initialize( bool Base64, X509Certificate2Collection Certificates )
        {
            FileData_Encrypt.Base64 = Base64;
            FileData_Encrypt.Certificates.Clear();
            if ( Certificates != null )
                FileData_Encrypt.Certificates.AddRange( Certificates );
        }
        public static void Save( out bool Base64 )
        {
            Base64 = FileData_Encrypt.Base64;
        }


        public FileData_Encrypt( Guid ID, String InputFile, long InputFileSize, String OutputFile )
            : base( ID, InputFile, InputFileSize, OutputFile )
        { }
    }


    /// <summary>
    /// Данные файла, подлежащего дешифрованию
    /// </summary>
    public class FileData_Decrypt : FileData
    {
        public X509Certificate2 Certificate { get; set; }

        public List<X509IssuerSerial> IssuerSerials;


        public FileData_Decrypt( Guid ID, String InputFile, long InputFileSize, String OutputFile, X509Certificate2 Certificate )
            : base( ID, InputFile, InputFileSize, OutputFile )
        {
            this.Certificate = Certificate;
        }
    }
}
