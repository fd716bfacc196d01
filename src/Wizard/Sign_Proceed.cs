/*
 * Runs the signing step of the wizard and shows its progress. LoadTasks fills the files grid and
 * the certificates grid. While Proceeded is false, CanGoNextPage locks navigation, totals the
 * bytes for progress and starts DoProceed on a new thread. DoProceed handles the tasks in order.
 * For each one it opens a hashing input stream, builds a layered output stream, calls
 * CryptoRoutines.Sign and records the task's state and message. The Pass and Abort flags are
 * shared with the page buttons and are reset before each worker start. PIN entry goes back to the
 * UI thread through Invoke.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using LordeNix.Properties;
using SPS.UI.WinForms.Wizard;
using SPS.Crypto;

namespace LordeNix.Wizard
{
	public class Sign_Proceed : Base_Proceed<FileData_Sign>
	{
		/// <summary>
		/// Output column header and tooltip both use Sign_File. The certificates come from the
		/// static FileData_Sign.Certificates, so one signer set applies to every task.
		/// </summary>
		protected override void LoadTasks()
		{
			Settings.Trace(string.Format("[{0}] > [{1}] - ",
				System.Reflection.MethodBase.GetCurrentMethod().DeclaringType,
				System.Reflection.MethodBase.GetCurrentMethod()));

            this.filesGrid.Column_InputFile.HeaderText =
                Resources.Base_Files_Column_InputFile_HeaderText;
            this.filesGrid.Column_InputFile.ToolTipText =
                Resources.Base_Files_Column_InputFile_HeaderText;
            this.filesGrid.Column_Length.HeaderText =
                Resources.Base_Files_Column_Length_HeaderText;
            this.filesGrid.Column_Length.ToolTipText =
                Resources.Base_Files_Column_Length_ToolTipText;
            this.filesGrid.Column_OutputFile.HeaderText =
                Resources.Sign_File;
            this.filesGrid.Column_OutputFile.ToolTipText =
                Resources.Sign_File;

			foreach (FileData_Sign task in this.Context.Tasks)
			{
				this.filesGrid.AddFile(task.ID, task.InputFile, new FilesGrid.CellText(false, task.OutputFile));
            }
            this.certificatesGrid.Certificates = FileData_Sign.Certificates;
            
			Settings.Trace(string.Format("[{0}] < [{1}] - ",
				System.Reflection.MethodBase.GetCurrentMethod().DeclaringType,
				System.Reflection.MethodBase.GetCurrentMethod()));
		}

		/// <summary>
		/// Returns Proceeded, so the page cannot advance until the worker has set it. When
		/// Proceeded is false, each call disables Prev, Next and Finish, enables Pass and Abort,
		/// adds to AllFilesLength and starts a new worker thread.
		/// </summary>
		public override bool CanGoNextPage()
		{
			Settings.Trace(string.Format("[{0}] > [{1}] - ",
				System.Reflection.MethodBase.GetCurrentMethod().DeclaringType,
				System.Reflection.MethodBase.GetCurrentMethod()));

			if (!Proceeded)
			{
				this.Context.Wizard.PrevButton.Enabled = false;
				this.Context.Wizard.NextButton.Enabled = false;
				this.Context.Wizard.FinishButton.Enabled = false;
				this.button_Pass.Enabled = true;
				this.button_Abort.Enabled = true;
            
                foreach (FileData_Sign task in this.Context.Tasks)
				{
					// Empty files add nothing to the progress total.
					if (task.InputFileSize > 0)
					{
                        // Detached signatures, or signatures with no CAdES settings and no
                        // timestamp authority, count each byte once; the rest count it twice. For
                        // example, a 1000-byte file signed attached with a message timestamp adds
                        // 2000.
                        if (FileData_Sign.Detached || (FileData_Sign.CAdES_ConnectionSettings == null && FileData_Sign.MessageTimestamp_TSA == null && FileData_Sign.SignatureTimestamp_TSA == null))
						{
							this.AllFilesLength = this.AllFilesLength + task.InputFileSize;
						}
						else
						{ // для незаявленного отсоединенного не для ЦАБС вычисляем еще содержимое архива
							this.AllFilesLength = this.AllFilesLength + (task.InputFileSize << 1);
						}
					}
				}
			
				// Both flags are cleared before the thread starts, so a flag left over from an
				// earlier run cannot stop or skip the first task.
				this.Pass = false;
				this.Abort = false;
				Thread thread = new Thread(new ThreadStart(this.DoProceed));
				thread.Start();
			}
			
            Settings.Trace(string.Format("[{0}] < [{1}] - ",
				System.Reflection.MethodBase.GetCurrentMethod().DeclaringType,
				System.Reflection.MethodBase.GetCurrentMethod()));

			return Proceeded;
		}

        /// <summary>
        /// Called at the start of each task. The previous task's CurrentFileLength is added to
        /// AllFilesDone before the new length replaces it, so AllFilesDone sums only finished
        /// files. Returning false, which happens when Abort is set, makes DoProceed stop.
        /// </summary>
        protected override bool DoUpdateTaskProgress(FileData Task)
		{
			Settings.Trace(string.Format("[{0}] > [{1}] - ",
				System.Reflection.MethodBase.GetCurrentMethod().DeclaringType,
				System.Reflection.MethodBase.GetCurrentMethod()));

			// Tasks that are not FileData_Sign fall back to their plain input size.
			FileData_Sign task = Task as FileData_Sign;

			this.AllFilesDone = this.AllFilesDone + this.CurrentFileLength;
			
			if (task != null)
			{
				// This must stay the same as the test in CanGoNextPage, or the done total will not
				// reach AllFilesLength.
				if (FileData_Sign.Detached || (FileData_Sign.CAdES_ConnectionSettings == null && FileData_Sign.MessageTimestamp_TSA == null && FileData_Sign.SignatureTimestamp_TSA == null))
				{
					this.CurrentFileLength = task.InputFileSize;
				}
				else
				{ // для незаявленного отсоединенного не для ЦАБС вычисляем еще содержимое архива
					this.CurrentFileLength = task.InputFileSize << 1;
				}
				this.label_FileName.Text = task.InputFile;
			}
			else
			{
				this.CurrentFileLength = Task.InputFileSize;
				this.label_FileName.Text = Task.InputFile;
			}
			
			Settings.Trace(string.Format("[{0}] < [{1}] - ",
				System.Reflection.MethodBase.GetCurrentMethod().DeclaringType,
				System.Reflection.MethodBase.GetCurrentMethod()));

			return !this.Abort;
		}

		/// <summary>
		/// Runs on the worker thread. Each stage below runs only while task.Result.State is still
		/// None, so a failure in one stage skips the later ones. Closing and cleanup still run.
		/// </summary>
		protected override void DoProceed()
		{
			Settings.Trace(string.Format("[{0}] > [{1}] - ",
				System.Reflection.MethodBase.GetCurrentMethod().DeclaringType,
				System.Reflection.MethodBase.GetCurrentMethod()));

			// Per-file errors and cancellations are stored only on the task. The overall result
			// changes only when the loop is aborted.
			ProceedResult proceedResult = new ProceedResult(ProceedState.OK, "All Done");

			foreach (FileData_Sign task in Context.Tasks)
			{
				Settings.Trace(string.Format("[{0}] | [{1}] - [task.InputFile = {2}]",
					System.Reflection.MethodBase.GetCurrentMethod().DeclaringType,
					System.Reflection.MethodBase.GetCurrentMethod(), task.InputFile));

                DateTime start = DateTime.Now;
			
                // Проверяем флаг Abort, флагом Pass мы пропускаем текущую задачу.
				if (this.Abort || !this.InvokeUpdateTaskProgress(task))
				{
					// The remaining tasks are left unprocessed and keep their current state.
					proceedResult.State = ProceedState.Abort;

					task.ProceedTime = DateTime.Now - start;
					break;
				}
			
				// Входной поток
				HashDataStream inStream = null;
				if (task.Result.State == ProceedState.None)
				{
					try
					{
	                    // In token GOST mode, an empty certificate collection is given to
	                    // HashDataStream in place of the configured certificates.
	                    if (FileData_Sign.TokenGostMode)
                        {
                            inStream = new HashDataStream(new FileStream(task.InputFile, FileMode.Open, FileAccess.Read), new System.Security.Cryptography.X509Certificates.X509Certificate2Collection());
                        }
                        else
                        {
						    inStream = new HashDataStream(new FileStream(task.InputFile, FileMode.Open, FileAccess.Read), FileData_Sign.Certificates);
						}
                    }
					catch (Exception error)
					{
						// inStream stays null, so the output and signing stages are skipped for
						// this task.
						task.Result.State = ProceedState.Error;
						task.Result.Message = string.Format(Resources.Sign_Proceed_InputFileError, error.Message);
					}
				}
				
				// Выходной поток
				Stream outStream = null;
				if (task.Result.State == ProceedState.None)
				{
					try
					{
						// Собственно выходной файл.
						outStream = new FileStream(task.OutputFile, FileMode.Create, FileAccess.Write);
						
						// Если присоединенная подпись и используется ZIP - архив, оборачиваем выходной поток.
						if (!FileData_Sign.Detached && FileData_Sign.Zip)
						{
							// The zip entry is named after the output file without its extension.
							ZipOutputStream zipStream = new ZipOutputStream(outStream);
							// Keeps the archive in classic zip format, without Zip64 extensions.
							zipStream.UseZip64 = UseZip64.Off;
							zipStream.PutNextEntry(new ZipEntry(Path.GetFileNameWithoutExtension(task.OutputFile)));
							// The Base64 layer wraps the zip stream. Signed data is therefore
							// encoded first and then stored in the zip entry, which is written to
							// the file.
							outStream = zipStream;
						}
						
						// Base64 - кодировка.
						outStream = new Base64BinaryStream(outStream, FileData_Sign.Base64 ? Base64BinaryStream.ConvertType.ToBase64 : Base64BinaryStream.ConvertType.ToBinary);
					}
					catch (Exception error)
					{
						// outStream still holds the last layer that was built, so a partly built
						// chain is still closed and its file deleted below.
						task.Result.State = ProceedState.Error;
						task.Result.Message = string.Format(Resources.Sign_Proceed_OutputFileError, task.OutputFile, error.Message);
					}
				}

				// Подписываем
				if (task.Result.State == ProceedState.None)
				{
				    try
				    {


                        // Подписываем
                        if (FileData_Sign.SignerLocation)
                        {
                            // This hook is a static on CMS and is shared across the process. The
                            // finally block clears it, so a later signing run with the location
                            // turned off does not inherit it.
                            SPS.Crypto.CMS.SignedAttibutesPreprocess = AddSignerLocation;
                        }

						// InvokeUpdateFileProgress reports progress within the file.
						// InvokeEnterPin handles PIN prompts.
						CryptoRoutines.Sign(
							inStream, outStream,
							FileData_Sign.Detached, // В случае отсоединенной подписи поток закрывать не будем.
							FileData_Sign.Certificates,
							FileData_Sign.X509IncludeOption,
                            FileData_Sign.MessageTimestamp_TSA,
                            FileData_Sign.SignatureTimestamp_TSA,
                            FileData_Sign.CAdES_ConnectionSettings,
							new SPS.Crypto.CMS.ProgressNotifier(this.InvokeUpdateFileProgress),
                            FileData_Sign.TokenGostMode, // ГОСТ
                            new CryptoRoutines.EnterPinDelegate(InvokeEnterPin));

						// A task is OK only if Sign returns without throwing.
						task.Result.State = ProceedState.OK;
						task.Result.Message = string.Format(Resources.Proceed_OK_ResultSavedInFile, task.OutputFile);


					}
					catch (OperationCanceledException)
					{
						// A cancelled PIN prompt ends up here. The task is marked Abort, but the
						// loop goes on to the next task.
						task.Result.State = ProceedState.Abort;
						task.Result.Message = string.Format(Resources.Proceed_Pass);
						this.Pass = false;
					}
					catch (Exception error)
					{
						task.Result.State = ProceedState.Error;
						task.Result.Message = string.Format(Resources.Proceed_Error, error.Message);
					} finally {
                        if (FileData_Sign.SignerLocation)
                        {
                            SPS.Crypto.CMS.SignedAttibutesPreprocess = null;
                        }
                    }
				}
				
				// Закрываем входной поток.
				if (inStream != null)
				{
					inStream.Close();
				}
				
				// Закрываем выходной поток.
				if (outStream != null)
				{
					// Closes the outermost wrapper of the chain.
					outStream.Close();
					
					// В случае ошибки удаляем файл.
					if (task.Result.State == ProceedState.Abort || task.Result.State == ProceedState.Error)
					{
						try
						{
							// A failed delete is ignored so that the remaining tasks still run.
							File.Delete(task.OutputFile);
						} catch {}
					}
				}

				task.ProceedTime = DateTime.Now - start;

				// Times under one second are shown as one second in the trace.
				Settings.Trace(string.Format("[{0}] | [{1}] - [task.InputFile = {2}], [task.ProceedTime = {3}], [task.Result.State = {4}], [task.Result.Message = {5}]",
					System.Reflection.MethodBase.GetCurrentMethod().DeclaringType,
					System.Reflection.MethodBase.GetCurrentMethod(), 
					task.InputFile,
					SPS.UI.WinForms.BaseRoutines.TimeSpanRoutines.ToString((int) task.ProceedTime.TotalSeconds == 0 ? new System.TimeSpan(0, 0, 1) : task.ProceedTime, "HH:mm:ss"),
					SPS.UI.WinForms.BaseRoutines.EnumRoutines.GetVariantName(task.Result.State), 
					task.Result.Message));
			}
			
			// Called once, with OK or Abort.
			InvokeProceedFinished(proceedResult);

			Settings.Trace(string.Format("[{0}] < [{1}] - ",
				System.Reflection.MethodBase.GetCurrentMethod().DeclaringType,
				System.Reflection.MethodBase.GetCurrentMethod()));
		}


        /// <summary>
        /// Static callback given to CMS. It takes the encoded signed attributes and returns them
        /// with the country, locality and postal address from the static FileData_Sign settings.
        /// </summary>
        public static byte[] AddSignerLocation(byte[] Attibutes)
        {

            return SPS.Crypto.CMS.AddSignerLocation(Attibutes, FileData_Sign.SignerLocation_Country, FileData_Sign.SignerLocation_Locality, FileData_Sign.SignerLocation_PostalAddress);


        }


        /// <summary>
        /// Called by Sign on the worker thread. Invoke runs the EnterPin dialog on the UI thread
        /// and blocks until it closes. The serial and repeat flag are passed through to the dialog.
        /// </summary>
        private string InvokeEnterPin(string serial, bool repeat)
        {
            string pin = (string)this.Invoke(new CryptoRoutines.EnterPinDelegate(delegate(string s, bool r)
            {
                EnterPin f = new EnterPin(s, r);
                if (f.ShowDialog(this) == DialogResult.OK)
                {
                    return f.Pin;
                }
                else
                {
                    // Cancel answers null; the worker then throws, since Mono's Invoke hands an
                    // exception thrown here back wrapped in TargetInvocationException.
                    return null;
                }
            }), serial, repeat);
            if (pin == null)
                // Sign's caller treats it as a skip of the current file.
                throw new OperationCanceledException();
            return pin;
        }

	}
}
