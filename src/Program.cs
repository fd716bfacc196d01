/*
 * Starts the application either as a main window or, when command-line arguments are given, as a
 * single wizard for one file operation: encryption, decryption, signing, verification, adding a
 * signature, co-signing or deleting a signature. Before any UI appears, Main may start a
 * background update check; its callback later marshals an update dialog onto whichever form is
 * stored in m_MainForm. Each wizard mode follows the same sequence. It builds tasks from the file
 * list, copies options from Settings into the task type's static Initialize, runs the wizard, and
 * then writes options back through Save into Settings before Settings.Save persists them. A static
 * constructor installs AllowAddFile as the default gate for adding files, which limits unlicensed
 * use to files under 200 KB.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using SPS.UI.WinForms.Wizard;
using SPS.UI.WinForms;
using SPS.Crypto;
using SPS.UI.License;

namespace LordeNix {
    /// <summary>
    /// Holds the single form running the message loop, which is both the dialog owner and the
    /// thread-marshalling target for the asynchronous update callback.
    /// </summary>
    static class Program {
        /// <summary>
        /// Matches the signature of DoShowUpdateDialog so it can be passed to BeginInvoke together
        /// with the update info as its one argument.
        /// </summary>
        private delegate void ShowUpdateDialog(UpdateService.UpdateInfo UpdateInfo);
        /// <summary>
        /// Stays null until Main picks a mode; the update callback checks for null, so an update
        /// found before the form is assigned shows no dialog.
        /// </summary>
        private static Form m_MainForm;

        /// <summary>
        /// Runs before Main, so every file-selection page created by any mode already uses the
        /// license and size check in AllowAddFile.
        /// </summary>
        static Program() {
            ChooseFiles.AllowAddFileDefault = AllowAddFile;
        }

        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary>
        [STAThread]
        static void Main(string[] Args) {
            #region Проверка обновлений
            // Tracing is wired before Settings.Load so that anything the crypto and wizard layers
            // trace goes through Settings.Trace.
            CMS.TraceMethod = Settings.Trace;
            SPS.UI.WinForms.Wizard.Trace.TraceMethod = Settings.Trace;

            // Only this loaded instance is read for the update decision; later steps call
            // Settings.Load again for each option they read or write.
            Settings Instance = Settings.Load();

            // Проверяем необходимость проверки обновлений
            switch (Instance.AutoUpdate) {
                case Settings.AutoUpdateMode.EveryDay:
                    // The check is due once the last check time plus the interval has passed. For
                    // example, a last check at 10:00 yesterday is due at 10:00 today or later, and
                    // a weekly check made on the 1st is due from the 8th.
                    if (Instance.LastUpdateCheck.AddDays(1) <= DateTime.Now) {
                        Thread UpdateThread;

                        // The update request runs on its own thread so window creation in Main is
                        // not delayed by the network call.
                        UpdateThread = new Thread(AutoUpdate);
                        UpdateThread.Start();
                    }
                    break;

                case Settings.AutoUpdateMode.EveryWeek:
                    if (Instance.LastUpdateCheck.AddDays(7) <= DateTime.Now) {
                        Thread UpdateThread;

                        UpdateThread = new Thread(AutoUpdate);
                        UpdateThread.Start();
                    }
                    break;

                case Settings.AutoUpdateMode.EveryMonth:
                    if (Instance.LastUpdateCheck.AddDays(30) <= DateTime.Now) {
                        Thread UpdateThread;

                        UpdateThread = new Thread(AutoUpdate);
                        UpdateThread.Start();
                    }
                    break;

                case Settings.AutoUpdateMode.Off:
                    // Ничего не делаем
                    break;

                default:
                    // An unrecognised update mode ends Main before any window opens and before
                    // Settings.Save runs.
                    throw new NotSupportedException();
            }
            #endregion

            // With no arguments, the main form opens; no file list is built and no wizard is used.
            if (Args.Length < 1) {
                #region Визуализация частного приложения
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                m_MainForm = new MainForm.Form();
                Application.Run(m_MainForm);
                #endregion
            }
            else {
                #region Обработка командной строки
                // The list is built before the mode switch, so the same parsing applies to every
                // flag; for a lone "-e" it is empty and the wizard opens with no tasks.
                IEnumerable<string> InputFiles = GetFiles(Args);

                switch (Args[0]) {
                    case "-e":
                        #region Зашифровывание
                        Application.EnableVisualStyles();
                        Application.SetCompatibleTextRenderingDefault(false);

                        WizardContext<FileData_Encrypt> WizardContextEncrypt = new WizardContext<FileData_Encrypt>();

                        foreach (string FileName in InputFiles) {
                            // Each file gets a fresh Guid as its task identity, so the same path
                            // listed twice becomes two separate tasks.
                            WizardContextEncrypt.Tasks.Add(new FileData_Encrypt(Guid.NewGuid(), FileName, 0, ""));
                        }

                        // Static options must be set before the wizard is constructed, because
                        // every task of this type shares them rather than carrying its own copy.
                        FileData_Encrypt.Initialize(Settings.Load().Base64Encrypt
                            , Settings.Load().DefaultCertificatesEncrypt);

                        // The start page is 0 when the greeting is enabled and 1 when it is
                        // disabled, which skips the first page of the configured wizard.
                        m_MainForm = new Wizard<FileData_Encrypt>(
                            Properties.Resources.WizardConfig_Encrypt
                            , WizardContextEncrypt
                            , Settings.Load().ShowGreetingEncrypt ? 0 : 1
                            , true
                            , Properties.Resources.fj_logo);
                        Application.Run(m_MainForm);

                        // Runs only after Application.Run returns, writing the option chosen in
                        // the wizard into the Settings field that Settings.Save persists at the
                        // end of Main.
                        FileData_Encrypt.Save(out Settings.Load().Base64Encrypt);
                        #endregion

                        break;

                    case "-d":
                        #region Расшифровывание
                        Application.EnableVisualStyles();
                        Application.SetCompatibleTextRenderingDefault(false);

                        WizardContext<FileData_Decrypt> WizardContextDecrypt = new WizardContext<FileData_Decrypt>();

                        foreach (string FileName in InputFiles) {
                            WizardContextDecrypt.Tasks.Add(new FileData_Decrypt(Guid.NewGuid(), FileName, 0, "", null));
                        }

                        m_MainForm = new Wizard<FileData_Decrypt>(
                            Properties.Resources.WizardConfig_Decrypt
                            , WizardContextDecrypt
                            , Settings.Load().ShowGreetingDecrypt ? 0 : 1
                            , true
                            , Properties.Resources.fj_logo);
                        Application.Run(m_MainForm);
                        #endregion

                        break;

                    case "-s":
                        #region Подписывание
                        Application.EnableVisualStyles();
                        Application.SetCompatibleTextRenderingDefault(false);

                        WizardContext<FileData_Sign> WizardContextSign = new WizardContext<FileData_Sign>();

                        foreach (string FileName in InputFiles) {
                            WizardContextSign.Tasks.Add(new FileData_Sign(Guid.NewGuid(), FileName, 0, ""));
                        }

                        // The stored AttachedSign flag is passed negated here, and Save below
                        // writes it back into the same field.
                        FileData_Sign.Initialize(Settings.Load().Base64Sign
                            , !Settings.Load().AttachedSign
                            , Settings.Load().DefaultCertificatesSign);

                        m_MainForm = new Wizard<FileData_Sign>(
                            Properties.Resources.WizardConfig_Sign
                            , WizardContextSign
                            , Settings.Load().ShowGreetingSign ? 0 : 1
                            , true
                            , Properties.Resources.fj_logo);
                        Application.Run(m_MainForm);

                        FileData_Sign.Save(out Settings.Load().Base64Sign
                            , out Settings.Load().AttachedSign);
                        #endregion

                        break;

                    case "-v":
                        #region Проверка подписи
                        Application.EnableVisualStyles();
                        Application.SetCompatibleTextRenderingDefault(false);

                        WizardContext<FileData_Verify> WizardContextVerify = new WizardContext<FileData_Verify>();

                        foreach (string FileName in InputFiles) {
                            // Only this mode catches per file. A file that
                            // CryptoRoutines.IsDetached or the constructor rejects is reported and
                            // skipped, while the rest are still added; in the other modes such an
                            // exception would end Main.
                            try {
                                WizardContextVerify.Tasks.Add(new FileData_Verify(Guid.NewGuid(), FileName, 0, ""
                                    , CryptoRoutines.IsDetached(FileName), false));
                            }
                            catch (Exception Ex) {
                                MessageBox.Show(String.Format(Properties.Resources.Text_AddFileError, FileName
                                    , Ex.Message), Properties.Resources.Text_Error, MessageBoxButtons.OK
                                    , MessageBoxIcon.Error);
                            }
                        }

                        FileData_Verify.Initialize(Settings.Load().CheckCertificatesVerify);

                        m_MainForm = new Wizard<FileData_Verify>(
                            Properties.Resources.WizardConfig_Verify
                            , WizardContextVerify
                            , Settings.Load().ShowGreetingVerify ? 0 : 1
                            , true
                            , Properties.Resources.fj_logo);
                        Application.Run(m_MainForm);

                        FileData_Verify.Save(out Settings.Load().CheckCertificatesVerify);
                        #endregion
                        break;

                    case "-a":
                        #region Добавление подписи
                        Application.EnableVisualStyles();
                        Application.SetCompatibleTextRenderingDefault(false);

                        WizardContext<FileData_AddSign> WizardContextAddSign = new WizardContext<FileData_AddSign>();

                        foreach (string FileName in InputFiles) {
                            // The detached flag is computed once per file here, when the task is
                            // created, not when the wizard later processes it.
                            WizardContextAddSign.Tasks.Add(new FileData_AddSign(Guid.NewGuid(), FileName, 0, ""
                                , CryptoRoutines.IsDetached(FileName), ""));
                        }

                        FileData_AddSign.Initialize(Settings.Load().Base64AddSign
                            , Settings.Load().DefaultCertificatesAddSign);

                        m_MainForm = new Wizard<FileData_AddSign>(
                            Properties.Resources.WizardConfig_AddSign
                            , WizardContextAddSign
                            , Settings.Load().ShowGreetingAddSign ? 0 : 1
                            , true
                            , Properties.Resources.fj_logo);
                        Application.Run(m_MainForm);

                        FileData_AddSign.Save(out Settings.Load().Base64AddSign);
                        #endregion
                        break;

                    case "-c":
                        #region Заверение подписи
                        Application.EnableVisualStyles();
                        Application.SetCompatibleTextRenderingDefault(false);

                        WizardContext<FileData_CoSign> WizardContextCoSign = new WizardContext<FileData_CoSign>();

                        foreach (string FileName in InputFiles) {
                            WizardContextCoSign.Tasks.Add(new FileData_CoSign(Guid.NewGuid(), FileName, 0, ""
                                , CryptoRoutines.IsDetached(FileName), ""));
                        }

                        FileData_CoSign.Initialize(Settings.Load().Base64CoSign
                            , Settings.Load().CheckCertificatesCoSign
                            , Settings.Load().DefaultCertificatesCoSign);

                        m_MainForm = new Wizard<FileData_CoSign>(
                            Properties.Resources.WizardConfig_CoSign
                            , WizardContextCoSign
                            , Settings.Load().ShowGreetingCoSign ? 0 : 1
                            , true
                            , Properties.Resources.fj_logo);
                        Application.Run(m_MainForm);

                        FileData_CoSign.Save(out Settings.Load().Base64CoSign
                            , out Settings.Load().CheckCertificatesCoSign);
                        #endregion

                        break;

                    case "-l":
                        #region Удаление подписи
                        Application.EnableVisualStyles();
                        Application.SetCompatibleTextRenderingDefault(false);

                        WizardContext<FileData_DeleteSign> WizardContextDeleteSign = new WizardContext<FileData_DeleteSign>();

                        foreach (string FileName in InputFiles) {
                            WizardContextDeleteSign.Tasks.Add(new FileData_DeleteSign(Guid.NewGuid(), FileName, 0, ""
                                , CryptoRoutines.IsDetached(FileName), ""));
                        }

                        FileData_DeleteSign.Initialize(Settings.Load().Base64DeleteSign
                            , Settings.Load().CheckCertificatesDeleteSign);

                        m_MainForm = new Wizard<FileData_DeleteSign>(
                            Properties.Resources.WizardConfig_DeleteSign
                            , WizardContextDeleteSign
                            , Settings.Load().ShowGreetingDeleteSign ? 0 : 1
                            , true
                            , Properties.Resources.fj_logo);
                        Application.Run(m_MainForm);

                        FileData_DeleteSign.Save(out Settings.Load().Base64DeleteSign
                            , out Settings.Load().CheckCertificatesDeleteSign);
                        #endregion

                        break;

                    // An unknown flag falls back to the main form, and any file names given are
                    // ignored.
                    default:
                        #region Режим работы с файлами не определён
                        Application.EnableVisualStyles();
                        Application.SetCompatibleTextRenderingDefault(false);
                        m_MainForm = new MainForm.Form();
                        Application.Run(m_MainForm);
                        #endregion

                        break;
                }
                #endregion
            }

            // Reached after the chosen form closes in every mode, including when the update dialog
            // calls Application.Exit, so options saved by a wizard are persisted here.
            Settings.Save();
        }

        /// <summary>
        /// Args[0] is the mode flag, so parsing starts at index 1. With "-fl", every later argument
        /// is a list file whose lines are file names; otherwise every later argument is a file
        /// name. For example, "-s a.doc b.doc" yields both names, and "-s -fl list.txt" yields the
        /// valid lines of list.txt.
        /// </summary>
        private static IEnumerable<string> GetFiles(IList<string> Args) {
            List<string> Result = new List<string>();

            if (Args.Count > 1) {
                if (Args[1] == "-fl") {
                    #region Берём файлы из списка
                    for (int i = 2; i < Args.Count; i++) {
                        // A list file is read only if its name is valid and it exists; a missing
                        // list file is skipped silently and the remaining ones are still read.
                        if(FileRoutines.IsValidFileName(Args[i]) && File.Exists(Args[i])) {
                            string[] FileNames = File.ReadAllLines(Args[i]);

                            foreach(string FileName in FileNames) {
                                // Listed names and direct arguments are filtered only for a valid
                                // name, not for existence, so missing files reach the wizard as
                                // tasks.
                                if (FileRoutines.IsValidFileName(FileName)) {
                                    Result.Add(FileName);
                                }
                            }
                        }
                    }
                    #endregion
                }
                else {
                    for (int i = 1; i < Args.Count; i++) {
                        if (FileRoutines.IsValidFileName(Args[i])) {
                            Result.Add(Args[i]);
                        }
                    }
                }
            }

            return Result;
        }

        /// <summary>
        /// Автоматическая проверка наличия обновлений программного обеспечения.
        /// </summary>
        private static void AutoUpdate() {
            // Called on the thread started in Main; this method only starts the asynchronous
            // request and returns, and the outcome arrives through one of the two callbacks.
            SoftwareUpdateService Service = new SoftwareUpdateService();

            Service.GetUpdateInfoAsync(
                SoftwareUpdateService_GetUpdateInfoCallback
                , SoftwareUpdateService_ErrorCallback);
        }

        /// <summary>
        /// Runs off the UI thread. The timestamp advances only on a successful reply, because the
        /// error callback records nothing, so a failed check is retried at the next start.
        /// </summary>
        private static void SoftwareUpdateService_GetUpdateInfoCallback(UpdateService.UpdateInfo UpdateInfo) {
            Settings.Load().LastUpdateCheck = DateTime.Now;

            // Устанавливаем версию, а не релиз, т.к. Владельцы могут выпускать обновления с обновлением версий БО, а не ПО
            if (SoftwareUpdateService.ApplicationVersion < SoftwareUpdateService.GetSystemVersion(UpdateInfo.Version)) {
                if (m_MainForm != null) {
                    // BeginInvoke queues the dialog on the form's UI thread and returns at once,
                    // so this callback does not wait for the user.
                    m_MainForm.BeginInvoke(new ShowUpdateDialog(DoShowUpdateDialog), UpdateInfo);
                }
            }
        }

        private static void DoShowUpdateDialog(UpdateService.UpdateInfo UpdateInfo) {
            // Shown modally over the current form. If the user chooses to update, Application.Exit
            // ends the message loop and Main continues to its save steps.
            Update.UpdateDialog Dialog = new Update.UpdateDialog(UpdateInfo);
            Dialog.ShowDialog(m_MainForm);
            if (Dialog.Updating)
                Application.Exit();
        }

        private static void SoftwareUpdateService_ErrorCallback(Exception Ex) {
        }

        /// <summary>
        /// Returns true at once when the stored license is compliant. Otherwise it opens the
        /// license box for the user and re-verifies, returning false only if the license is still
        /// not compliant after the box closes.
        /// </summary>
        public static bool ActiveLicense(IWin32Window Owner) {
            License Lic = new License();
            if (Lic.LoadAndVerifyLicense(Product.LordeNix) !=
                LicenseState.Compliant) {

                LicensesBox.ShowBox(Owner, Product.LordeNix);
                if (Lic.LoadAndVerifyLicense(Product.LordeNix) !=
                    LicenseState.Compliant) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks the license without any UI; the double negation is simply a comparison that the
        /// state equals Compliant.
        /// </summary>
        public static bool ActiveLicense() {
            License Lic = new License();
            return !(Lic.LoadAndVerifyLicense(Product.LordeNix) !=
                LicenseState.Compliant);
        }

         /// <summary>
         /// Used as the default file-addition check, so it runs once for each file offered. A
         /// missing file returns false with no message. An existing file is accepted when the
         /// license is compliant or when its size is below 204800 bytes.
         /// </summary>
         public static bool AllowAddFile(string FileName){
             FileInfo Info = new FileInfo(FileName);
             if (Info.Exists) {
                if (ActiveLicense() ||
                    (Info.Length < 200 *1024)) {  //200 KB max ограничение
                    return true;
                }
                else {
                    // Shown only for existing files that are too large without a license, naming
                    // the full path; the method then falls through to return false.
                    MessageBox.Show(
                        String.Format(Properties.Resources.Text_FileAddNotAllowed, Info.FullName),
                        Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);


                }
             }
             return false;
        }
    }
}
