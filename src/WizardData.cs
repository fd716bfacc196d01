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


    /// <summary>
    /// Состояние обработки файла
    /// </summary>
    public enum ProceedState
    {
        None,
        OK,
        Error,
        Abort,
        Wait
    }


    /// <summary>
    /// Context shared by the pages of one wizard: the per-file tasks and the wizard form.
    /// </summary>
    public class WizardContext<T> where T : FileData
    {
        /// <summary>
        /// Never null; pages add, remove and reorder tasks in place.
        /// </summary>
        public List<T> Tasks { get; private set; }

        public Wizard<T> Wizard { get; set; }

        public WizardContext()
        {
            Tasks = new List<T>();
        }
    }


    /// <summary>
    /// Данные файла, подлежащего подписанию
    /// </summary>
    public class FileData_Sign : FileData
    {
        public static bool Base64;
        public static bool Detached;
        public static bool Zip;
        public static X509IncludeOption X509IncludeOption = X509IncludeOption.EndCertOnly;
        public static bool TokenGostMode;
        public static ConnectionSettings CAdES_ConnectionSettings;
        public static List<ConnectionSettings> MessageTimestamp_TSA;
        public static List<ConnectionSettings> SignatureTimestamp_TSA;
        public static bool SignerLocation;
        public static string SignerLocation_Country;
        public static string SignerLocation_Locality;
        /// <summary>
        /// Six address lines, matching PostalAddress_1..6 of the saved signer location; lines may be null.
        /// </summary>
        public static string[] SignerLocation_PostalAddress = new string[ 6 ];

        private static X509Certificate2Collection m_Certificates = new X509Certificate2Collection();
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
                m_Certificates = value ?? new X509Certificate2Collection();
            }
        }

        public static void Initialize( bool Base64, bool Detached, X509Certificate2Collection Certificates )
        {
            FileData_Sign.Base64 = Base64;
            FileData_Sign.Detached = Detached;
            FileData_Sign.Certificates.Clear();
            if ( Certificates != null )
                FileData_Sign.Certificates.AddRange( Certificates );
        }
        /// <summary>
        /// The setting stores "attached", the inverse of Detached (Initialize is passed !Attached).
        /// </summary>
        public static void Save( out bool Base64, out bool Attached )
        {
            Base64 = FileData_Sign.Base64;
            Attached = !FileData_Sign.Detached;
        }


        public FileData_Sign( Guid ID, String InputFile, long InputFileSize, String OutputFile )
            : base( ID, InputFile, InputFileSize, OutputFile )
        { }
    }


    /// <summary>
    /// Data of a file whose signed message is opened by an analysis or verify page. The opened
    /// message fields are filled through out arguments, so they are fields.
    /// </summary>
    public abstract class FileData_SignedMessage : FileData
    {
        public bool Detached { get; private set; }

        public SPS.Crypto.HCRYPTMSG HCRYPTMSG;
        public List<X509IssuerSerial> IssuerSerials;
        public X509Certificate2Collection Certificates;
        public List<SPS.Crypto.CMS.Signature> Signatures;
        public SortedDictionary<SPS.Crypto.CMS.Signature, CryptoRoutines.SignatureStatus> SignaturesStatus;


        public FileData_SignedMessage( Guid ID, String InputFile, long InputFileSize, String OutputFile, bool Detached )
            : base( ID, InputFile, InputFileSize, OutputFile )
        {
            this.Detached = Detached;
            IssuerSerials = new List<X509IssuerSerial>();
            Certificates = new X509Certificate2Collection();
            Signatures = new List<SPS.Crypto.CMS.Signature>();
            SignaturesStatus = new SortedDictionary<SPS.Crypto.CMS.Signature, CryptoRoutines.SignatureStatus>();
        }
    }


    /// <summary>
    /// Данные файла, подпись которого проверяется
    /// </summary>
    public class FileData_Verify : FileData_SignedMessage
    {
        public static bool CheckCertificates;

        public static void Initialize( bool CheckCertificates )
        {
            FileData_Verify.CheckCertificates = CheckCertificates;
        }
        public static void Save( out bool CheckCertificates )
        {
            CheckCertificates = FileData_Verify.CheckCertificates;
        }

        /// <summary>
        /// True once the files page has accepted the output file of this task.
        /// </summary>
        public bool Commited { get; set; }


        public FileData_Verify( Guid ID, String InputFile, long InputFileSize, String OutputFile, bool Detached, bool Commited )
            : base( ID, InputFile, InputFileSize, OutputFile, Detached )
        {
            this.Commited = Commited;
        }
    }


    /// <summary>
    /// Данные файла, к которому добавляется подпись
    /// </summary>
    public class FileData_AddSign : FileData
    {
        public static bool Base64;
        public static X509IncludeOption X509IncludeOption = X509IncludeOption.EndCertOnly;
        // No AddSign page sets these: they stay null and no time stamps are added.
        public static ConnectionSettings CAdES_ConnectionSettings;
        public static List<ConnectionSettings> MessageTimestamp_TSA;
        public static List<ConnectionSettings> SignatureTimestamp_TSA;

        private static X509Certificate2Collection m_Certificates = new X509Certificate2Collection();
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
                m_Certificates = value ?? new X509Certificate2Collection();
            }
        }

        public static void Initialize( bool Base64, X509Certificate2Collection Certificates )
        {
            FileData_AddSign.Base64 = Base64;
            FileData_AddSign.Certificates.Clear();
            if ( Certificates != null )
                FileData_AddSign.Certificates.AddRange( Certificates );
        }
        public static void Save( out bool Base64 )
        {
            Base64 = FileData_AddSign.Base64;
        }

        public bool Detached { get; private set; }
        /// <summary>
        /// Data file of a detached signature; empty for an attached one.
        /// </summary>
        public string SourceFile { get; private set; }


        public FileData_AddSign( Guid ID, String InputFile, long InputFileSize, String OutputFile, bool Detached, String SourceFile )
            : base( ID, InputFile, InputFileSize, OutputFile )
        {
            this.Detached = Detached;
            this.SourceFile = SourceFile;
        }
    }


    /// <summary>
    /// Данные файла, подписи которого заверяются
    /// </summary>
    public class FileData_CoSign : FileData_SignedMessage
    {
        public static bool Base64;
        public static bool CheckCertificates;
        public static X509IncludeOption X509IncludeOption = X509IncludeOption.EndCertOnly;
        // No CoSign page sets these: they stay null and no time stamps are added.
        public static ConnectionSettings CAdES_ConnectionSettings;
        public static List<ConnectionSettings> MessageTimestamp_TSA;
        public static List<ConnectionSettings> SignatureTimestamp_TSA;

        private static X509Certificate2Collection m_CoSignCertificates = new X509Certificate2Collection();
        /// <summary>
        /// The setter turns null into an empty collection, so readers never see null.
        /// </summary>
        public static X509Certificate2Collection CoSignCertificates
        {
            get
            {
                return m_CoSignCertificates;
            }
            set
            {
                m_CoSignCertificates = value ?? new X509Certificate2Collection();
            }
        }

        public static void Initialize( bool Base64, bool CheckCertificates, X509Certificate2Collection CoSignCertificates )
        {
            FileData_CoSign.Base64 = Base64;
            FileData_CoSign.CheckCertificates = CheckCertificates;
            FileData_CoSign.CoSignCertificates.Clear();
            if ( CoSignCertificates != null )
                FileData_CoSign.CoSignCertificates.AddRange( CoSignCertificates );
        }
        public static void Save( out bool Base64, out bool CheckCertificates )
        {
            Base64 = FileData_CoSign.Base64;
            CheckCertificates = FileData_CoSign.CheckCertificates;
        }

        public string SourceFile { get; private set; }
        /// <summary>
        /// Signatures chosen on the signatures page.
        /// </summary>
        public List<SPS.Crypto.CMS.Signature> CheckedSignatures = new List<SPS.Crypto.CMS.Signature>();


        public FileData_CoSign( Guid ID, String InputFile, long InputFileSize, String OutputFile, bool Detached, String SourceFile )
            : base( ID, InputFile, InputFileSize, OutputFile, Detached )
        {
            this.SourceFile = SourceFile;
        }
    }


    /// <summary>
    /// Данные файла, из которого удаляются подписи
    /// </summary>
    public class FileData_DeleteSign : FileData_SignedMessage
    {
        public static bool Base64;
        public static bool CheckCertificates;

        public static void Initialize( bool Base64, bool CheckCertificates )
        {
            FileData_DeleteSign.Base64 = Base64;
            FileData_DeleteSign.CheckCertificates = CheckCertificates;
        }
        public static void Save( out bool Base64, out bool CheckCertificates )
        {
            Base64 = FileData_DeleteSign.Base64;
            CheckCertificates = FileData_DeleteSign.CheckCertificates;
        }

        public string SourceFile { get; private set; }
        /// <summary>
        /// Signatures chosen on the signatures page for deletion.
        /// </summary>
        public List<SPS.Crypto.CMS.Signature> CheckedSignatures = new List<SPS.Crypto.CMS.Signature>();


        public FileData_DeleteSign( Guid ID, String InputFile, long InputFileSize, String OutputFile, bool Detached, String SourceFile )
            : base( ID, InputFile, InputFileSize, OutputFile, Detached )
        {
            this.SourceFile = SourceFile;
        }
    }
}
