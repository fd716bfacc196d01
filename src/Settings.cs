using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml.Xsl;
using System.Data;
using System.Resources;
using SPS.Crypto;
using SPS.UI;
using Microsoft.Win32;
using SPS.UI.WinForms.BaseRoutines;

namespace LordeNix
{
    /// <summary>
    /// Класс настроек программы.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Статический объект настроек.
        /// </summary>
        private static volatile Settings m_Settings;

        /// <summary>
        /// Режимы режим автоматического обновления программы.
        /// </summary>
        public enum AutoUpdateMode
        {
            /// <summary>
            /// Проверка при запуске программы отключена.
            /// </summary>
            Off = 0,

            /// <summary>
            /// Проверка один раз в день.
            /// </summary>
            EveryDay = 1,

            /// <summary>
            /// Проверка один раз в неделю.
            /// </summary>
            EveryWeek = 2,

            /// <summary>
            /// Проверка один раз в месяц.
            /// </summary>
            EveryMonth = 3
        }

        /// <summary>
        /// Включить режим трассировки.
        /// </summary>
        private bool m_Trace;

        /// <summary>
        /// Закрытый конструктор.
        /// </summary>
        private Settings() { }

        /// <summary>
        /// Имя программы.
        /// </summary>
        public string ProgramName;                                      // Название программы.

        /// <summary>
        /// Тип автоматического обновления.
        /// </summary>
        public Settings.AutoUpdateMode AutoUpdate;

        /// <summary>
        /// Момент последней проверки обновлений.
        /// </summary>
        public DateTime LastUpdateCheck;

        /// <summary>
        /// Отображать окно приветствия для операции Добавить подпись.
        /// </summary>
        public bool ShowGreetingAddSign;

        /// <summary>
        /// Отображать окно приветствия для операции Проверить и добавить подпись.
        /// </summary>
        public bool ShowGreetingCAdES;

        /// <summary>
        /// Отображать окно приветствия для операции Добавить встречную подпись.
        /// </summary>
        public bool ShowGreetingCoSign;

        /// <summary>
        /// Отображать окно приветствия для операции Дешифровать.
        /// </summary>
        public bool ShowGreetingDecrypt;

        /// <summary>
        /// Отображать окно приветствия для операции Удалить подпись.
        /// </summary>
        public bool ShowGreetingDeleteSign;

        /// <summary>
        /// Отображать окно приветствия для операции Зашифровать.
        /// </summary>
        public bool ShowGreetingEncrypt;

        /// <summary>
        /// Отображать окно приветствия для операции Подписать.
        /// </summary>
        public bool ShowGreetingSign;

        /// <summary>
        /// Отображать окно приветствия для операции Проверить.
        /// </summary>
        public bool ShowGreetingVerify;
        
        /// <summary>
        /// Результат в кодировке Base64 при выполнении операции Добавить подпись.
        /// </summary>
        public bool Base64AddSign;

        /// <summary>
        /// Результат в кодировке Base64 при выполнении операции Добавить встречную подпись.
        /// </summary>
        public bool Base64CoSign;

        /// <summary>
        /// Результат в кодировке Base64 при выполнении операции Удалить подпись.
        /// </summary>
        public bool Base64DeleteSign;

        /// <summary>
        /// Результат в кодировке Base64 при выполнении операции Зашифровать.
        /// </summary>
        public bool Base64Encrypt;
        
        /// <summary>
        /// Результат в кодировке Base64 при выполнении операции Подписать.
        /// </summary>
        public bool Base64Sign;

        /// <summary>
        /// Включить в результат данные при выполнении операции Подписать.
        /// </summary>
        public bool AttachedSign;

        /// <summary>
        /// Проверить сертификаты при выполнении операции Проверить и добавить подпись.
        /// </summary>
        public bool CheckCertificatesCAdES;

        /// <summary>
        /// Проверить сертификаты при выполнении операции Добавить встречную подпись.
        /// </summary>
        public bool CheckCertificatesCoSign;

        /// <summary>
        /// Проверить сертификаты при выполнении операции Удалить подпись.
        /// </summary>
        public bool CheckCertificatesDeleteSign;

        /// <summary>
        /// Проверить сертификаты при выполнении операции Проверить подписи.
        /// </summary>
        public bool CheckCertificatesVerify;

        /// <summary>
        /// Параметры подключения к сервисам штампов времени.
        /// </summary>
        public Dictionary<string, ConnectionSettings> TSA = new Dictionary<string, ConnectionSettings>();

        /// <summary>
        /// Сертификаты получателей по умолчанию, выбираемые при выполнении операции Зашифровать.
        /// </summary>
        public X509Certificate2Collection DefaultCertificatesEncrypt = new X509Certificate2Collection();

        /// <summary>
        /// Сертификаты владельца по умолчанию, выбираемый при выполнении операции Дешифровать.
        /// </summary>
        public X509Certificate2Collection DefaultCertificatesDecrypt = new X509Certificate2Collection();

        /// <summary>
        /// Сертификат владельца по умолчанию, выбираемый при выполнении операции Подписать.
        /// </summary>
        public X509Certificate2Collection DefaultCertificatesSign = new X509Certificate2Collection();

        /// <summary>
        /// Дополнительные подписанты по умолчанию, выбираемые при выполнении операции Подписать.
        /// </summary>
        public X509Certificate2Collection DefaultCertificatesAddSign = new X509Certificate2Collection();

        /// <summary>
        /// Подписанты по умолчанию, выбираемые при выполнении операции Добавить встречную подпись.
        /// </summary>
        public X509Certificate2Collection DefaultCertificatesCoSign = new X509Certificate2Collection();

        /// <summary>
        /// Местоположение подписанта по умолчанию, выбираемое при выполнении операции Подписать.
        /// </summary>
        public Dictionary<string, string> DefaultSignerLocation = new Dictionary<string, string>();

        /// <summary>
        /// Загрузить параметры конфигурации.
        /// </summary>
        /// <returns>Параметры конфигурации.</returns>
        public static Settings Load()
        {
            // The object is built only once; every later call goes straight to the return with the
            // same instance, so field changes made in memory stay until Save writes them out.
            if (m_Settings == null)
            {
                // Скопировать настройки программы из старого в новый раздел реестра.

                try
                {
                    // The migration step moves "LordeNix" and copies "Licenses" from the LormeRix
                    // key into the LorviTec key. Any exception here is swallowed, including the
                    // case where there is nothing to migrate, so loading always goes on to read
                    // the current key.
                    using (RegistryKey Software = Registry.CurrentUser.OpenSubKey("Software", RegistryKeyPermissionCheck.ReadWriteSubTree))
                    using (RegistryKey LormeRix = Software.OpenSubKey("LormeRix", RegistryKeyPermissionCheck.ReadWriteSubTree))
                    using (RegistryKey LorviTec = Software.CreateSubKey("LorviTec"))
                    {
                        // Скопировать из LormeRix в LorviTec.

                        Routines20.SystemEx.RegistryEx.MoveKey(LormeRix, "LordeNix", LorviTec, "LordeNix");
                        // MoveKey and CopyKey share one try block, so if MoveKey throws, the
                        // Licenses copy is skipped as well and the failure goes unreported.
                        Routines20.SystemEx.RegistryEx.CopyKey(LormeRix, "Licenses", LorviTec, "Licenses");
                    }
                }
                catch { } // Ошибка копирования настроек.

                // The static field is set before any registry read, so if a read below throws,
                // later Load calls get this partly filled object back rather than trying again.
                m_Settings = new Settings();

                // The assembly that holds Program provides the product name, the title used in the
                // registry path, and its file location for the last-update-check fallback.
                System.Reflection.Assembly Assembly = typeof(Program).Assembly;

                System.Reflection.AssemblyProductAttribute ProductAttribute = (System.Reflection.AssemblyProductAttribute)
                    Attribute.GetCustomAttribute(Assembly, typeof(System.Reflection.AssemblyProductAttribute));

                // When the assembly has no product attribute, the program name comes from a
                // resource string.
                m_Settings.ProgramName = ProductAttribute != null ? ProductAttribute.Product : Properties.Resources.Text_Program;

                System.Reflection.AssemblyTitleAttribute TitleAttribute = (System.Reflection.AssemblyTitleAttribute)
                    Attribute.GetCustomAttribute(Assembly, typeof(System.Reflection.AssemblyTitleAttribute));

                // The prefix and the title are joined with no separator added, so any backslash
                // between them must already be in the resource text; Save builds the same path the
                // same way.
                String RegistryPath = Properties.Resources.RegistryPath + TitleAttribute.Title;

                RegistryKey RegistryKey = null;

                try
                {
                    // The key is opened writable because the branch below may add values and the
                    // later CreateSubKey calls need write access on this handle.
                    RegistryKey = Registry.CurrentUser.OpenSubKey(RegistryPath, RegistryKeyPermissionCheck.ReadWriteSubTree);

                    // Создать конфигурацию, если её не существует.

                    if (RegistryKey == null)
                    {
                        // CreateSubKey creates every missing key along the path, so a first run on
                        // a clean profile gets a complete key here.
                        RegistryKey = Registry.CurrentUser.CreateSubKey(RegistryPath);

                        // A new configuration starts with automatic update checks turned off. This
                        // differs from the EveryDay fallback used further down when the stored
                        // value cannot be read.
                        RegistryKey.SetValue(Properties.Resources.Settings_AutoUpdate, (int)AutoUpdateMode.Off, RegistryValueKind.DWord);

                        // Дата последнего изменения исполняемого файла программы.

                        RegistryKey.SetValue(Properties.Resources.Settings_LastUpdateCheck, new FileInfo(Assembly.Location).LastWriteTime.Ticks, RegistryValueKind.QWord);

                        // All greeting windows are enabled for a new configuration; each flag is
                        // written as DWORD 1 through WriteBool.
                        WriteBool(RegistryKey, Properties.Resources.Settings_ShowGreetingAddSign, true);
                        WriteBool(RegistryKey, Properties.Resources.Settings_ShowGreetingCoSign, true);
                        WriteBool(RegistryKey, Properties.Resources.Settings_ShowGreetingDecrypt, true);
                        WriteBool(RegistryKey, Properties.Resources.Settings_ShowGreetingDeleteSign, true);
                        WriteBool(RegistryKey, Properties.Resources.Settings_ShowGreetingEncrypt, true);
                        WriteBool(RegistryKey, Properties.Resources.Settings_ShowGreetingSign, true);
                        WriteBool(RegistryKey, Properties.Resources.Settings_ShowGreetingVerify, true);

                        // A new configuration stores the Base64 flags as 0, so they read back as
                        // false. The true defaults passed to ReadBool further down apply only when
                        // a value is missing or is not a DWORD.
                        WriteBool(RegistryKey, "Base64AddSign", false);
                        WriteBool(RegistryKey, "Base64CoSign", false);
                        WriteBool(RegistryKey, "Base64DeleteSign", false);
                        WriteBool(RegistryKey, "Base64Encrypt", false);
                        WriteBool(RegistryKey, "Base64Sign", false);
                        // Attached signing, which includes the data in the signature result, is on
                        // by default.
                        WriteBool(RegistryKey, "AttachedSign", true);

                        // Certificate checking starts off for these three operations; each value
                        // is written as DWORD 0.
                        WriteBool(RegistryKey, Properties.Resources.Settings_CheckCertificatesCoSign, false);
                        WriteBool(RegistryKey, Properties.Resources.Settings_CheckCertificatesDeleteSign, false);
                        WriteBool(RegistryKey, Properties.Resources.Settings_CheckCertificatesVerify, false);

                        // Empty subkeys for the certificate lists are created now, so the first
                        // Save can delete them with DeleteSubKeyTree, which throws when the subkey
                        // does not exist.
                        RegistryKey.CreateSubKey("DefaultCertificatesEncrypt");
                        RegistryKey.CreateSubKey("DefaultCertificatesDecrypt");
                        RegistryKey.CreateSubKey("DefaultCertificatesSign");
                        RegistryKey.CreateSubKey("DefaultCertificatesAddSign");
                        RegistryKey.CreateSubKey("DefaultCertificatesCoSign");

                        // Like the certificate list keys, this subkey has to exist before Save
                        // runs DeleteSubKeyTree on it.
                        RegistryKey.CreateSubKey("DefaultSignerLocation");
                    }

                    // Only whether a Debug subkey exists matters for tracing; nothing inside it is
                    // read. The handle is released as soon as the check is done.
                    using (RegistryKey Debug = RegistryKey.OpenSubKey("Debug"))
                    {
                        // With tracing on, Trace writes messages through System.Diagnostics.Trace;
                        // with it off, Trace does nothing.
                        m_Settings.m_Trace = Debug != null;
                    }

                    // GetValue returns a boxed object. A missing value yields null, and unboxing
                    // null throws, which lands in the catch below.
                    try
                    {
                        // A DWORD comes back as a boxed int, and the runtime lets a boxed int be
                        // unboxed straight to this int-based enum; for example, a stored 2 gives
                        // EveryWeek.
                        m_Settings.AutoUpdate = (AutoUpdateMode)RegistryKey.GetValue(Properties.Resources.Settings_AutoUpdate);
                    }
                    catch
                    {
                        // A missing or non-DWORD value falls back to daily checks, not to the Off
                        // value that is written for a new key.
                        m_Settings.AutoUpdate = AutoUpdateMode.EveryDay;
                    }

                    try
                    {
                        // The moment is stored as DateTime ticks in a QWORD, which comes back as a
                        // boxed long. A value stored as a DWORD would come back as a boxed int,
                        // fail to unbox to long, and take the fallback.
                        m_Settings.LastUpdateCheck = new DateTime((long)RegistryKey.GetValue(Properties.Resources.Settings_LastUpdateCheck));
                    }
                    catch
                    {
                        // The fallback uses the executable's last write time, the same moment
                        // written into a new key above.
                        m_Settings.LastUpdateCheck = new FileInfo(Assembly.Location).LastWriteTime;
                    }

                    // Load runs only once per instance, so the dictionary is still empty here; the
                    // Clear keeps any earlier entries from being merged in.
                    m_Settings.TSA.Clear();

                    // CreateSubKey opens the services key or creates it if missing, so Services is
                    // never null inside this block.
                    using (RegistryKey Services = RegistryKey.CreateSubKey(Properties.Resources.TSA))
                    {
                        foreach (String ServiceName in Services.GetSubKeyNames())
                        {
                            // Each subkey name becomes the dictionary key for one time-stamp
                            // service.
                            if (!String.IsNullOrEmpty(ServiceName))
                            {
                                using (RegistryKey Service = Services.OpenSubKey(ServiceName))
                                {
                                    // A service is loaded only when its Uri is a non-empty string.
                                    // An entry saved from a null ConnectionSettings has Uri "" and
                                    // so vanishes on the next Load.
                                    if (!String.IsNullOrEmpty(Service.GetValue("Uri") as string))
                                    {
                                        // Subkey names under one key are unique, so Add does not
                                        // meet a duplicate key here.
                                        m_Settings.TSA.Add(ServiceName, ReadConnectionSettings(Service));
                                    }
                                }
                            }
                        }
                    }
                    // A missing greeting flag defaults to true, which matches what a new key is
                    // given.
                    m_Settings.ShowGreetingAddSign = ReadBool(RegistryKey, Properties.Resources.Settings_ShowGreetingAddSign, true);
                    m_Settings.ShowGreetingCoSign = ReadBool(RegistryKey, Properties.Resources.Settings_ShowGreetingCoSign, true);
                    m_Settings.ShowGreetingDecrypt = ReadBool(RegistryKey, Properties.Resources.Settings_ShowGreetingDecrypt, true);
                    m_Settings.ShowGreetingDeleteSign = ReadBool(RegistryKey, Properties.Resources.Settings_ShowGreetingDeleteSign, true);
                    m_Settings.ShowGreetingEncrypt = ReadBool(RegistryKey, Properties.Resources.Settings_ShowGreetingEncrypt, true);
                    m_Settings.ShowGreetingSign = ReadBool(RegistryKey, Properties.Resources.Settings_ShowGreetingSign, true);
                    m_Settings.ShowGreetingVerify = ReadBool(RegistryKey, Properties.Resources.Settings_ShowGreetingVerify, true);

                    // These fallbacks are true, unlike the 0 values written for a new key; see the
                    // note on those writes above.
                    m_Settings.Base64AddSign = ReadBool(RegistryKey, "Base64AddSign", true);
                    m_Settings.Base64CoSign = ReadBool(RegistryKey, "Base64CoSign", true);
                    m_Settings.Base64DeleteSign = ReadBool(RegistryKey, "Base64DeleteSign", true);
                    m_Settings.Base64Encrypt = ReadBool(RegistryKey, "Base64Encrypt", true);
                    m_Settings.Base64Sign = ReadBool(RegistryKey, "Base64Sign", true);
                    m_Settings.AttachedSign = ReadBool(RegistryKey, "AttachedSign", true);

                    // A missing certificate-check flag defaults to false, which matches the
                    // new-key values.
                    m_Settings.CheckCertificatesCoSign = ReadBool(RegistryKey, Properties.Resources.Settings_CheckCertificatesCoSign, false);
                    m_Settings.CheckCertificatesDeleteSign = ReadBool(RegistryKey, Properties.Resources.Settings_CheckCertificatesDeleteSign, false);
                    m_Settings.CheckCertificatesVerify = ReadBool(RegistryKey, Properties.Resources.Settings_CheckCertificatesVerify, false);

                    // Each list is cleared and then refilled from the numbered subkeys. Entries
                    // whose certificate is no longer found in the stores are left out, so the list
                    // can be shorter than the key.
                    m_Settings.DefaultCertificatesEncrypt.Clear();
                    // CreateSubKey rather than OpenSubKey, so a key with no such subkey gives an
                    // empty list instead of a null handle.
                    using (RegistryKey Recipients = RegistryKey.CreateSubKey("DefaultCertificatesEncrypt"))
                    {
                        m_Settings.DefaultCertificatesEncrypt.AddRange(ReadCertificates(Recipients));
                    }

                    m_Settings.DefaultCertificatesDecrypt.Clear();
                    using (RegistryKey Owners = RegistryKey.CreateSubKey("DefaultCertificatesDecrypt"))
                    {
                        m_Settings.DefaultCertificatesDecrypt.AddRange(ReadCertificates(Owners));
                    }

                    m_Settings.DefaultCertificatesSign.Clear();
                    using (RegistryKey Signers = RegistryKey.CreateSubKey("DefaultCertificatesSign"))
                    {
                        m_Settings.DefaultCertificatesSign.AddRange(ReadCertificates(Signers));
                    }

                    m_Settings.DefaultCertificatesAddSign.Clear();
                    using (RegistryKey AltSigners = RegistryKey.CreateSubKey("DefaultCertificatesAddSign"))
                    {
                        m_Settings.DefaultCertificatesAddSign.AddRange(ReadCertificates(AltSigners));
                    }

                    m_Settings.DefaultCertificatesCoSign.Clear();
                    using (RegistryKey CoSigners = RegistryKey.CreateSubKey("DefaultCertificatesCoSign"))
                    {
                        m_Settings.DefaultCertificatesCoSign.AddRange(ReadCertificates(CoSigners));
                    }

                    // Местоположение подписанта.

                    m_Settings.DefaultSignerLocation.Clear();
                    // The subkey is created if missing; its value names are the eight fixed
                    // location fields.
                    using (RegistryKey SignerLocation = RegistryKey.CreateSubKey("DefaultSignerLocation"))
                    {
                        // This replaces the cleared dictionary with a new one that has all eight
                        // keys, and a key whose registry value is missing maps to null.
                        m_Settings.DefaultSignerLocation = ReadSignerLocation(SignerLocation);
                    }
                }
                finally
                {
                    // Закрыть ключ реестра.

                    if (RegistryKey != null) RegistryKey.Close();
                }
            }

            // Returns the shared instance, whether it was built in this call or an earlier one.
            return m_Settings;
        }

        /// <summary>
        /// Сохранить параметры конфигурации.
        /// </summary>
        public static void Save()
        {
            // Save only writes values from an instance that Load has built; before that there is
            // nothing to store.
            if (m_Settings == null) return;

            System.Reflection.Assembly Assembly = typeof(Program).Assembly;

            System.Reflection.AssemblyTitleAttribute TitleAttribute = (System.Reflection.AssemblyTitleAttribute)
                Attribute.GetCustomAttribute(Assembly, typeof(System.Reflection.AssemblyTitleAttribute));

            // This must match the path built in Load, or Save would write to a different key than
            // the one Load reads.
            String RegistryPath = Properties.Resources.RegistryPath + TitleAttribute.Title;

            RegistryKey RegistryKey = null;
            RegistryKey Services = null;

            try
            {
                // OpenSubKey with true asks for write access, which the SetValue, CreateSubKey and
                // DeleteSubKeyTree calls below need.
                RegistryKey = Registry.CurrentUser.OpenSubKey(RegistryPath, true);

                // If the key was removed while the program ran, it is recreated so the writes
                // below still have a target.
                if (RegistryKey == null) RegistryKey = Registry.CurrentUser.CreateSubKey(RegistryPath);

                // The enum is stored by its int value as a DWORD, the form Load can unbox back to
                // AutoUpdateMode.
                RegistryKey.SetValue(Properties.Resources.Settings_AutoUpdate, (int)m_Settings.AutoUpdate, RegistryValueKind.DWord);
                // Stored as a QWORD of ticks so Load reads it back as a boxed long.
                RegistryKey.SetValue(Properties.Resources.Settings_LastUpdateCheck, m_Settings.LastUpdateCheck.Ticks, RegistryValueKind.QWord);

                // OpenSubKey is used only to test whether the services key exists before deleting
                // it.
                Services = RegistryKey.OpenSubKey(Properties.Resources.TSA);
                if (Services != null)
                {
                    // The handle from the existence check is closed first, so the same variable
                    // can take the new handle below and still be closed in the finally block.
                    Services.Close();
                    // Removing the whole subtree means a service deleted from the dictionary also
                    // disappears from the registry, not just the entries that are rewritten.
                    RegistryKey.DeleteSubKeyTree(Properties.Resources.TSA);
                }
            
                // The new handle stays in Services, and the finally block closes it even if a
                // write below throws.
                Services = RegistryKey.CreateSubKey(Properties.Resources.TSA);

                // Each dictionary entry gets its own subkey named by its key, which Load turns
                // back into the dictionary key.
                foreach (String ServiceName in m_Settings.TSA.Keys)
                {
                    using (RegistryKey Service = Services.CreateSubKey(ServiceName))
                    {
                        // This writes every connection field, including Uri, which Load requires
                        // to be a non-empty string before it keeps the service.
                        WriteConnectionSettings(Service, m_Settings.TSA[ServiceName]);
                    }
                }

                // Booleans are written as DWORD 1 or 0 through WriteBool, the form ReadBool
                // expects.
                WriteBool(RegistryKey, Properties.Resources.Settings_ShowGreetingAddSign, m_Settings.ShowGreetingAddSign);
                WriteBool(RegistryKey, Properties.Resources.Settings_ShowGreetingCoSign, m_Settings.ShowGreetingCoSign);
                WriteBool(RegistryKey, Properties.Resources.Settings_ShowGreetingDecrypt, m_Settings.ShowGreetingDecrypt);
                WriteBool(RegistryKey, Properties.Resources.Settings_ShowGreetingDeleteSign, m_Settings.ShowGreetingDeleteSign);
                WriteBool(RegistryKey, Properties.Resources.Settings_ShowGreetingEncrypt, m_Settings.ShowGreetingEncrypt);
                WriteBool(RegistryKey, Properties.Resources.Settings_ShowGreetingSign, m_Settings.ShowGreetingSign);
                WriteBool(RegistryKey, Properties.Resources.Settings_ShowGreetingVerify, m_Settings.ShowGreetingVerify);

                // The Base64 flags are written back under literal names, the same names Load
                // reads.
                WriteBool(RegistryKey, "Base64AddSign", m_Settings.Base64AddSign);
                WriteBool(RegistryKey, "Base64CoSign", m_Settings.Base64CoSign);
                WriteBool(RegistryKey, "Base64DeleteSign", m_Settings.Base64DeleteSign);
                WriteBool(RegistryKey, "Base64Encrypt", m_Settings.Base64Encrypt);
                WriteBool(RegistryKey, "Base64Sign", m_Settings.Base64Sign);
                WriteBool(RegistryKey, "AttachedSign", m_Settings.AttachedSign);

                // Only these three certificate-check flags are written, matching the three that
                // Load reads.
                WriteBool(RegistryKey, Properties.Resources.Settings_CheckCertificatesCoSign, m_Settings.CheckCertificatesCoSign);
                WriteBool(RegistryKey, Properties.Resources.Settings_CheckCertificatesDeleteSign, m_Settings.CheckCertificatesDeleteSign);
                WriteBool(RegistryKey, Properties.Resources.Settings_CheckCertificatesVerify, m_Settings.CheckCertificatesVerify);

                // DeleteSubKeyTree(string) throws if the subkey is absent. Load creates every list
                // subkey, so the usual order of Load and then Save meets this requirement.
                RegistryKey.DeleteSubKeyTree("DefaultCertificatesEncrypt");

                // Recreating the subkey after the delete renumbers the entries from 0 and removes
                // any stale indexes beyond the current count.
                using (RegistryKey Recipients = RegistryKey.CreateSubKey("DefaultCertificatesEncrypt"))
                {
                    WriteCertificates(Recipients, m_Settings.DefaultCertificatesEncrypt);
                }

                // Same delete-and-rewrite pattern as the list above, here for the default
                // decryption certificates.
                RegistryKey.DeleteSubKeyTree("DefaultCertificatesDecrypt");

                using (RegistryKey Owners = RegistryKey.CreateSubKey("DefaultCertificatesDecrypt"))
                {
                    WriteCertificates(Owners, m_Settings.DefaultCertificatesDecrypt);
                }

                // Same delete-and-rewrite pattern, here for the default signing certificates.
                RegistryKey.DeleteSubKeyTree("DefaultCertificatesSign");

                using (RegistryKey Signers = RegistryKey.CreateSubKey("DefaultCertificatesSign"))
                {
                    WriteCertificates(Signers, m_Settings.DefaultCertificatesSign);
                }

                // Same delete-and-rewrite pattern, here for the default additional signers.
                RegistryKey.DeleteSubKeyTree("DefaultCertificatesAddSign");

                using (RegistryKey AltSigners = RegistryKey.CreateSubKey("DefaultCertificatesAddSign"))
                {
                    WriteCertificates(AltSigners, m_Settings.DefaultCertificatesAddSign);
                }

                // Same delete-and-rewrite pattern, here for the default co-signers.
                RegistryKey.DeleteSubKeyTree("DefaultCertificatesCoSign");

                using (RegistryKey CoSigners = RegistryKey.CreateSubKey("DefaultCertificatesCoSign"))
                {
                    WriteCertificates(CoSigners, m_Settings.DefaultCertificatesCoSign);
                }

                // Местоположение подписанта.

                RegistryKey.DeleteSubKeyTree("DefaultSignerLocation");

                // The location key is recreated empty, so a field whose value is null in the
                // dictionary is simply absent and reads back as null.
                using (RegistryKey SignerLocation = RegistryKey.CreateSubKey("DefaultSignerLocation"))
                {
                    // Only non-null values are written; see WriteSignerLocation.
                    WriteSignerLocation(SignerLocation, m_Settings.DefaultSignerLocation);
                }
            }
            finally
            {
                // Закрыть ключи реестра.

                if (RegistryKey != null) RegistryKey.Close();

                // Services is still open only when the rebuild above got past its CreateSubKey
                // call; otherwise it is null or already closed.
                if (Services != null) Services.Close();
            }
        }

        /// <summary>
        /// Прочитать значение логического типа из подключа реестра.
        /// </summary>
        /// <param name="RegistryKey">Подключ реестра.</param>
        /// <param name="Name">Имя параметра.</param>
        /// <param name="DefaultValue">Значение по умолчанию.</param>
        /// <returns>Значение логического типа.</returns>
        public static bool ReadBool(RegistryKey RegistryKey, string Name, bool DefaultValue)
        {
            // The exception message is passed where ArgumentNullException expects a parameter
            // name, so the text appears as the parameter name.
            if (RegistryKey == null || String.IsNullOrEmpty(Name))
                throw new ArgumentNullException("ReadBool(): RegistryKey == null || String.IsNullOrEmpty( Name ).");

            try
            {
                // Any nonzero DWORD counts as true; for example, 5 gives true. A missing value
                // unboxes from null and throws, and a string value fails the cast; both give
                // DefaultValue.
                return (int)RegistryKey.GetValue(Name) != 0;
            }
            catch
            {
                // Every read failure is swallowed here, so the caller cannot tell a missing value
                // from a mistyped one.
                return DefaultValue;
            }
        }

        /// <summary>
        /// Прочитать тип аутентификации из подключа реестра.
        /// </summary>
        /// <param name="RegistryKey">Подключ реестра.</param>
        /// <param name="Name">Имя параметра.</param>
        /// <param name="DefaultValue">Значение по умолчанию.</param>
        /// <returns>Тип аутентификации.</returns>
        public static ConnectionSettings.AuthTypes ReadAuthType(RegistryKey RegistryKey, string Name,
            ConnectionSettings.AuthTypes DefaultValue)
        {
            // Same argument check as in ReadBool.
            if (RegistryKey == null || String.IsNullOrEmpty(Name))
                throw new ArgumentNullException("ReadAuthType(): RegistryKey == null || String.IsNullOrEmpty( Name ).");

            try
            {
                // The stored DWORD is unboxed to int and mapped to an AuthTypes variant by
                // EnumRoutines. Any exception from the unboxing or the mapping gives DefaultValue.
                return EnumRoutines.GetVariantFromValue<ConnectionSettings.AuthTypes>((int)RegistryKey.GetValue(Name));
            }
            catch
            {
                // Load falls back to AuthTypes.None through ReadConnectionSettings.
                return DefaultValue;
            }
        }

        /// <summary>
        /// Прочитать идентификатор сертификата из подключа реестра.
        /// </summary>
        /// <param name="RegistryKey">Подключ реестра.</param>
        /// <param name="Prefix">Префикс имен параметров.</param>
        /// <returns>Сертификат.</returns>
        public static X509Certificate2 ReadCertificate(RegistryKey RegistryKey, string Prefix)
        {
            // A null Prefix is rejected, but an empty one is allowed and gives the value names
            // "_IssuerName" and "_SerialNumber".
            if (RegistryKey == null || Prefix == null)
                throw new ArgumentNullException("ReadCertificate(): RegistryKey == null || Prefix == null.");

            // A single certificate is stored as two values, Prefix_IssuerName and
            // Prefix_SerialNumber, in the same key as the other connection settings; a certificate
            // list instead uses one subkey per entry.
            X509IssuerSerial IssuerSerial = new X509IssuerSerial();

            // The as cast turns a missing or non-string value into null instead of throwing.
            IssuerSerial.IssuerName = RegistryKey.GetValue(Prefix + "_IssuerName") as string;
            IssuerSerial.SerialNumber = RegistryKey.GetValue(Prefix + "_SerialNumber") as string;

            // An empty pair, which WriteCertificate writes for a null certificate, reads back as
            // null without a store lookup. Otherwise only the My store is searched, whereas
            // ReadCertificates also searches AddressBook.
            if (String.IsNullOrEmpty(IssuerSerial.IssuerName) || String.IsNullOrEmpty(IssuerSerial.SerialNumber)) return null;
            else return CryptoRoutines.FindCertificate(IssuerSerial, StoreName.My);
        }

        /// <summary>
        /// Прочитать совокупность сертификатов из подключа реестра.
        /// </summary>
        /// <param name="RegistryKey">Подключ реестра.</param>
        /// <returns>Сертификаты.</returns>
        public static X509Certificate2Collection ReadCertificates(RegistryKey RegistryKey)
        {
            // Every caller in this class passes a key from CreateSubKey, so this check fires only
            // for outside callers.
            if (RegistryKey == null) throw new ArgumentNullException("ReadCertificates(): RegistryKey == null.");

            X509Certificate2Collection Collection = new X509Certificate2Collection();

            // One IssuerSerial is reused for every entry. Both fields are overwritten on each
            // pass, and only the certificate that was found is kept, so the reuse does not leak
            // values from one entry to the next.
            X509IssuerSerial IssuerSerial = new X509IssuerSerial();

            // The subkey names are the indexes "0", "1" and so on written by WriteCertificates;
            // the names themselves are not parsed.
            foreach (String CertificateIndex in RegistryKey.GetSubKeyNames())
            {
                if (!String.IsNullOrEmpty(CertificateIndex))
                {
                    // The subkey is opened read-only, since only its two values are read.
                    using (RegistryKey CertificateKey = RegistryKey.OpenSubKey(CertificateIndex))
                    {
                        IssuerSerial.IssuerName = CertificateKey.GetValue("IssuerName") as string;
                        IssuerSerial.SerialNumber = CertificateKey.GetValue("SerialNumber") as string;

                        // An entry with either part missing is skipped rather than failing the
                        // whole list.
                        if (!String.IsNullOrEmpty(IssuerSerial.IssuerName) && !String.IsNullOrEmpty(IssuerSerial.SerialNumber))
                        {
                            // The lookup covers both the My and AddressBook stores, so recipients
                            // whose certificates have no private key can still be found.
                            X509Certificate2 Certificate = CryptoRoutines.FindCertificate(IssuerSerial, StoreName.My, StoreName.AddressBook);

                            // A certificate not found in either store is left out of the list
                            // without an error.
                            if (Certificate != null) Collection.Add(Certificate);
                        }
                    }
                }
            }

            // Returns a new collection each time; Load copies its contents into its own lists with
            // AddRange.
            return Collection;
        }

        /// <summary>
        /// Прочитать параметры подключения из подключа реестра.
        /// </summary>
        /// <param name="RegistryKey">Подключ реестра.</param>
        /// <returns>Параметры подключения.</returns>
        public static ConnectionSettings ReadConnectionSettings(RegistryKey RegistryKey)
        {
            // The caller is expected to pass an open service subkey, as Load does for each one it
            // keeps.
            if (RegistryKey == null) throw new ArgumentNullException("ReadConnectionSettings(): RegistryKey == null.");

            // The arguments must stay in the order of the ConnectionSettings constructor. Missing
            // values fall back to true for both flags, None for both auth types, "" for the
            // strings and null for the client certificate. The direct (string) cast on Uri throws
            // for a non-string value, but Load calls this only after checking Uri is a non-empty
            // string.
            return new ConnectionSettings(
                ReadBool(RegistryKey, "CertReq", true),
                ReadBool(RegistryKey, "UseNonce", true),
                (string)RegistryKey.GetValue("Uri"),
                ReadAuthType(RegistryKey, "AuthType", ConnectionSettings.AuthTypes.None),
                (string)RegistryKey.GetValue("Username", ""),
                (string)RegistryKey.GetValue("Password", ""),
                ReadCertificate(RegistryKey, "ClientCertificate"),
                (string)RegistryKey.GetValue("ProxyUri", ""),
                ReadAuthType(RegistryKey, "ProxyAuthType", ConnectionSettings.AuthTypes.None),
                (string)RegistryKey.GetValue("ProxyUsername", ""),
                (string)RegistryKey.GetValue("ProxyPassword", ""));
        }

        /// <summary>
        /// Местоположение подписанта.
        /// </summary>
        /// <param name="RegistryKey">Подключ реестра.</param>
        /// <returns>Параметры местоположения подписанта.</returns>
        public static Dictionary<string, string> ReadSignerLocation(RegistryKey RegistryKey)
        {
            // The result always holds exactly these eight keys, whatever the subkey contains.
            if (RegistryKey == null) throw new ArgumentNullException("ReadSignerLocation(): RegistryKey == null.");

            Dictionary<string, string> SignerLocation = new Dictionary<string, string>();

            // The direct (string) cast gives null for a missing value but throws
            // InvalidCastException for a value of another type, and that exception is not caught
            // here.
            SignerLocation.Add("CountryName", (string)RegistryKey.GetValue("CountryName"));
            SignerLocation.Add("LocalityName", (string)RegistryKey.GetValue("LocalityName"));
            // The six address lines are stored as PostalAddress_1 to PostalAddress_6, each under
            // its own value name.
            SignerLocation.Add("PostalAddress_1", (string)RegistryKey.GetValue("PostalAddress_1"));
            SignerLocation.Add("PostalAddress_2", (string)RegistryKey.GetValue("PostalAddress_2"));
            SignerLocation.Add("PostalAddress_3", (string)RegistryKey.GetValue("PostalAddress_3"));
            SignerLocation.Add("PostalAddress_4", (string)RegistryKey.GetValue("PostalAddress_4"));
            SignerLocation.Add("PostalAddress_5", (string)RegistryKey.GetValue("PostalAddress_5"));
            SignerLocation.Add("PostalAddress_6", (string)RegistryKey.GetValue("PostalAddress_6"));

            // Returns a new dictionary, which Load assigns in place of the cleared one.
            return SignerLocation;
        }

        /// <summary>
        /// Записать значение логического типа в подключ реестра.
        /// </summary>
        /// <param name="RegistryKey">Подключ реестра.</param>
        /// <param name="Name">Имя параметра.</param>
        /// <param name="Value">Значение параметра.</param>
        public static void WriteBool(RegistryKey RegistryKey, string Name, bool Value)
        {
            // Same argument check as in ReadBool, so the two helpers accept the same names.
            if (RegistryKey == null || String.IsNullOrEmpty(Name))
                throw new ArgumentNullException("WriteBool(): RegistryKey == null || String.IsNullOrEmpty( Name ).");
            
            // Stored as DWORD 1 or 0, which ReadBool reads back as true or false.
            RegistryKey.SetValue(Name, Value ? 1 : 0, RegistryValueKind.DWord);
        }

        /// <summary>
        /// Записать строку символов в подключ реестра.
        /// </summary>
        /// <param name="RegistryKey">Подключ реестра.</param>
        /// <param name="Name">Имя параметра.</param>
        /// <param name="Value">Значение параметра.</param>
        public static void WriteString(RegistryKey RegistryKey, string Name, string Value)
        {
            // Only the key and the name are checked; a null Value is allowed.
            if (RegistryKey == null || String.IsNullOrEmpty(Name))
                throw new ArgumentNullException("WriteString(): RegistryKey == null || String.IsNullOrEmpty( Name ).");

            // A null string is stored as "", so later reads get an empty string rather than a
            // missing value.
            RegistryKey.SetValue(Name, Value ?? "", RegistryValueKind.String);
        }

        /// <summary>
        /// Записать тип аутентификации в подключ реестра.
        /// </summary>
        /// <param name="RegistryKey">Подключ реестра.</param>
        /// <param name="Name">Имя параметра.</param>
        /// <param name="Value">Значение параметра.</param>
        public static void WriteAuthType(RegistryKey RegistryKey, string Name, ConnectionSettings.AuthTypes Value)
        {
            if (RegistryKey == null || String.IsNullOrEmpty(Name))
                throw new ArgumentNullException("WriteAuthType(): RegistryKey == null || String.IsNullOrEmpty( Name ).");

            // The enum is stored by its int value, which ReadAuthType maps back to a variant.
            RegistryKey.SetValue(Name, (int)Value, RegistryValueKind.DWord);
        }

        /// <summary>
        /// Записать идентификатор сертификата в подключ реестра.
        /// </summary>
        /// <param name="RegistryKey">Подключ реестра.</param>
        /// <param name="Prefix">Префикс имен параметров.</param>
        /// <param name="Value">Сертификат.</param>
        public static void WriteCertificate(RegistryKey RegistryKey, string Prefix, X509Certificate2 Value)
        {
            // Same checks as in ReadCertificate, so any prefix one accepts the other does too.
            if (RegistryKey == null || Prefix == null)
                throw new ArgumentNullException("WriteCertificate(): RegistryKey == null || Prefix == null.");

            // A null certificate is stored as two empty strings, which ReadCertificate turns back
            // into null.
            if (Value == null)
            {
                WriteString(RegistryKey, Prefix + "_IssuerName", "");
                WriteString(RegistryKey, Prefix + "_SerialNumber", "");
            }
            else
            {
                // Issuer is the issuer's distinguished name; together with the serial number it is
                // what ReadCertificate looks up in the store.
                WriteString(RegistryKey, Prefix + "_IssuerName", Value.Issuer);
                WriteString(RegistryKey, Prefix + "_SerialNumber", Value.SerialNumber);
            }
        }

        /// <summary>
        /// Записать совокупность сертификатов в подключ реестра.
        /// </summary>
        /// <param name="RegistryKey">Подключ реестра.</param>
        /// <param name="Certificates">Совокупность сертификатов.</param>
        public static void WriteCertificates(RegistryKey RegistryKey, X509Certificate2Collection Certificates)
        {
            if (RegistryKey == null)
                throw new ArgumentNullException("WriteCertificates(): RegistryKey == null.");

            // A null collection writes nothing, leaving the freshly recreated subkey empty, which
            // reads back as an empty list.
            if (Certificates == null) return;

            // Entries are numbered by their position, so a list of three certificates gives the
            // subkeys "0", "1" and "2".
            for (int Index = 0; Index < Certificates.Count; Index++)
            {
                X509Certificate2 Certificate = Certificates[Index];

                using (RegistryKey CertificateKey = RegistryKey.CreateSubKey(Index.ToString()))
                {
                    // The value names here have no prefix, unlike WriteCertificate, because each
                    // certificate gets its own subkey.
                    WriteString(CertificateKey, "IssuerName", Certificate.Issuer);
                    WriteString(CertificateKey, "SerialNumber", Certificate.SerialNumber);
                }
            }
        }

        /// <summary>
        /// Записать параметры подключения в подключ реестра.
        /// </summary>
        /// <param name="RegistryKey">Подключ реестра.</param>
        /// <param name="Value">Значение параметров подключения.</param>
        public static void WriteConnectionSettings(RegistryKey RegistryKey, ConnectionSettings Value)
        {
            // A null Value is allowed and handled below; only a null key is rejected.
            if (RegistryKey == null)
                throw new ArgumentNullException("WriteConnectionSettings(): RegistryKey == null.");

            // For a null Value this writes the same defaults ReadConnectionSettings falls back to.
            // Because Uri becomes "", Load skips such an entry, so a service saved as null is gone
            // after the next Load.
            if (Value == null)
            {
                WriteBool(RegistryKey, "CertReq", true);
                WriteBool(RegistryKey, "UseNonce", true);
                WriteString(RegistryKey, "Uri", "");
                WriteAuthType(RegistryKey, "AuthType", ConnectionSettings.AuthTypes.None);
                WriteString(RegistryKey, "Username", "");
                WriteString(RegistryKey, "Password", "");
                // This writes the empty issuer and serial pair that stands for no client
                // certificate.
                WriteCertificate(RegistryKey, "ClientCertificate", null);
                WriteString(RegistryKey, "ProxyUri", "");
                WriteAuthType(RegistryKey, "ProxyAuthType", ConnectionSettings.AuthTypes.None);
                WriteString(RegistryKey, "ProxyUsername", "");
                WriteString(RegistryKey, "ProxyPassword", "");
            }
            else
            {
                // Each field is written under the value name that ReadConnectionSettings reads;
                // null strings become "" through WriteString.
                WriteBool(RegistryKey, "CertReq", Value.CertReq);
                WriteBool(RegistryKey, "UseNonce", Value.UseNonce);
                WriteString(RegistryKey, "Uri", Value.Uri);
                WriteAuthType(RegistryKey, "AuthType", Value.AuthType);
                WriteString(RegistryKey, "Username", Value.Username);
                // The password is written as an ordinary string value, just as
                // ReadConnectionSettings reads it back.
                WriteString(RegistryKey, "Password", Value.Password);
                WriteCertificate(RegistryKey, "ClientCertificate", Value.ClientCertificate);
                WriteString(RegistryKey, "ProxyUri", Value.ProxyUri);
                WriteAuthType(RegistryKey, "ProxyAuthType", Value.ProxyAuthType);
                WriteString(RegistryKey, "ProxyUsername", Value.ProxyUsername);
                WriteString(RegistryKey, "ProxyPassword", Value.ProxyPassword);
            }
        }

        /// <summary>
        /// Запись местоположения подписанта.
        /// </summary>
        /// <param name="RegistryKey">Подключ реестра.</param>
        /// <param name="SignerLocation">Параметры местоположения подписанта.</param>
        public static void WriteSignerLocation(RegistryKey RegistryKey, Dictionary<string, string> SignerLocation)
        {
            // A null key throws, while a null dictionary below just returns.
            if (RegistryKey == null) throw new ArgumentNullException("WriteSignerLocation(): RegistryKey == null.");
            // With a null dictionary nothing is written, so after Save's delete and recreate,
            // every location field reads back as null.
            if (SignerLocation == null) return;

            foreach (KeyValuePair<string, string> Parameter in SignerLocation)
            {
                // Null values are skipped rather than stored as "", so a field that was missing
                // stays missing across Load and Save; an empty string, however, is stored and
                // reads back as "".
                if (Parameter.Value != null) WriteString(RegistryKey, Parameter.Key, Parameter.Value);
            }
        }

        /// <summary>
        /// Вывести сообщение в окно отладочного вывода.
        /// </summary>
        /// <param name="Message">Текст сообщения.</param>
        public static void Trace(string Message)
        {
            // Load builds the settings on the first call, so tracing triggers a full load. A
            // message such as "start" comes out as "LordeNix: start.".
            if (Load().m_Trace) System.Diagnostics.Trace.WriteLine(String.Format("LordeNix: {0}.", Message));
        }
    }
}
