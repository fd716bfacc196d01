/*
 * Shows one of three panels stacked in the same place: the last-check panel with a Check button, a
 * checking panel with a marquee bar, and an update panel with both version numbers. A check starts
 * an asynchronous query, and its success or error callback swaps the panels. The Update button
 * downloads the offered file to a temp folder, starts the installer and closes the dialog.
 * m_Invoking is set from the start of each asynchronous call until its callback, and closing is
 * refused while it is set. Auto-update mode and the last check time are read and written through
 * Settings.Load().
 */
using System;
using System.Windows.Forms;
using LordeNix.UpdateService;
using System.IO;
using System.Reflection;
using System.Drawing;

namespace LordeNix.Update
{
	public partial class UpdateDialog : Form
	{
		#region Properties and Consts

		/// <summary>
		/// Owned by this dialog and used for both the version query and the download.
		/// </summary>
		private readonly SoftwareUpdateService m_SoftwareUpdateService;
		private bool m_Invoking = false;
		/// <summary>
		/// Set only by the info callback; button_Update_Click and the stream callback both read it,
		/// so it must hold the offered update before the Update button is used.
		/// </summary>
		private UpdateInfo m_UpdateInfo = null;
		private bool m_AutoUpdate = false;
		
		/// <summary>
		/// Set just before Close once an installer has been started, so the caller can tell an
		/// update is underway.
		/// </summary>
		public bool Updating = false;
		#endregion

		#region Constructors

		/// <summary>
		/// A non-null argument means the check was already done, so the result is shown at once;
		/// null opens on the last-check panel.
		/// </summary>
		public UpdateDialog(UpdateInfo UpdateInfo)
		{
			m_SoftwareUpdateService = new SoftwareUpdateService();
			m_AutoUpdate = (UpdateInfo != null);

			InitializeComponent();

			// Only one panel is ever visible and all three are moved to the same top, so the group
			// box is cut to one panel's height.
			groupBox_Action.Height = panel_LastCheck.Bottom + 5;

			//Положение панелек с процессами проверки и обновления такое же как у панеле

			panel_Checking.Top = panel_Update.Top = panel_LastCheck.Top;			

			if (m_AutoUpdate == true)
			{
				panel_LastCheck.Visible = false;
				panel_Checking.Visible = false;
				panel_Update.Visible = true;
			}
			else
			{
				panel_LastCheck.Visible = true;
				panel_Checking.Visible = false;
				panel_Update.Visible = false;
			}

			// The settings box sits under the shortened action box, and its SizeChanged handler
			// makes the form height follow its collapsing.
			collapsableGroupBox_Settings.Top = groupBox_Action.Bottom + 5;
			collapsableGroupBox_Settings.Collapsed = true;
			collapsableGroupBox_Settings.SizeChanged += new EventHandler(collapsableGroupBox_Settings_SizeChanged);

			// Maps the saved mode onto the check box and radios; an unknown mode throws, so the
			// dialog cannot be constructed.
			switch (Settings.Load().AutoUpdate)
			{
				case Settings.AutoUpdateMode.Off:
					checkBox.Checked = false;
					radioButton_Day.Enabled = false;
					radioButton_Week.Enabled = false;
					radioButton_Month.Enabled = false;
					break;
				case Settings.AutoUpdateMode.EveryDay:
					checkBox.Checked = true;
					radioButton_Day.Checked = true;
					break;
				case Settings.AutoUpdateMode.EveryWeek:
					checkBox.Checked = true;
					radioButton_Week.Checked = true;
					break;
				case Settings.AutoUpdateMode.EveryMonth:
					checkBox.Checked = true;
					radioButton_Month.Checked = true;
					break;
				default:
					throw new NotSupportedException("Not supported Settings.AutoUpdateMode");
			}

			AutoUpdate_Changed(checkBox, new EventArgs());

			if (m_AutoUpdate == true)
			{
				// Takes the same path as a manual check, which also stamps LastUpdateCheck with
				// the current time before the label below is built.
				SoftwareUpdateService_GetUpdateInfoCallback(UpdateInfo);
			}

			label_LastCheck.Text = LordeNix.Properties.Resources.Text_LastCheck + Settings.Load().LastUpdateCheck.ToString("dd.MM.yyyy HH:mm:ss");
			label_CurrentVersionNumber.Text = SoftwareUpdateService.ApplicationVersion.ToString();
		}

		private void collapsableGroupBox_Settings_SizeChanged(object sender, EventArgs e)
		{
			// Height is the box bottom plus 10, the button height and 10 more. For example, a
			// bottom of 435 and a button height of 25 give 480.
			ClientSize = new Size(ClientSize.Width, collapsableGroupBox_Settings.Bottom + 10 + button_Close.Height + 10);
		}

		#endregion

		/// <summary>
		/// Click handler shared by the check box and all three radios. If neither Week nor Month is
		/// checked, Day is checked and saved as the fallback.
		/// </summary>
		private void AutoUpdate_Changed(object sender, EventArgs e)
		{
			// Does nothing until the form is created, so the constructor's setup writes nothing
			// back to the settings.
			if (this.Created == false)
				return;

			if (checkBox.Checked == true)
			{
				radioButton_Day.Enabled = true;
				radioButton_Week.Enabled = true;
				radioButton_Month.Enabled = true;

				if (radioButton_Week.Checked == true)
				{
					Settings.Load().AutoUpdate = Settings.AutoUpdateMode.EveryWeek;
				}
				else if (radioButton_Month.Checked == true)
				{
					Settings.Load().AutoUpdate = Settings.AutoUpdateMode.EveryMonth;
				}
				else
				{
					radioButton_Day.Checked = true;
					Settings.Load().AutoUpdate = Settings.AutoUpdateMode.EveryDay;
				}
			}
			else
			{
				radioButton_Day.Enabled = false;
				radioButton_Week.Enabled = false;
				radioButton_Month.Enabled = false;
				Settings.Load().AutoUpdate = Settings.AutoUpdateMode.Off;
			}
		}

		private void button_Check_Click(object sender, EventArgs e)
		{
			m_Invoking = true;

			panel_LastCheck.Visible = false;
			panel_Checking.Visible = true;
			panel_Update.Visible = false;

			// Clears the bold "no updates" look a previous check may have left.
			label_Checking.Font = new Font(label_Checking.Font, FontStyle.Regular);
			label_Checking.Text = LordeNix.Properties.Resources.Text_SearchingForUpdates;

			collapsableGroupBox_Settings.Enabled = false;
			
			MouseRoutines.HourGlass.Enabled = true;
			m_SoftwareUpdateService.GetUpdateInfoAsync(SoftwareUpdateService_GetUpdateInfoCallback, SoftwareUpdateService_ErrorCallback);
		}

		private void UpdateDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Also covers the Close button and Esc, since both end up here.
			if (m_Invoking == true)
			{
				e.Cancel = true;
				MessageBox.Show(String.Format(LordeNix.Properties.Resources.Text_WaitForOperationEnd), LordeNix.Properties.Resources.MessageBox_Caption_Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void SoftwareUpdateService_GetUpdateInfoCallback(UpdateInfo UpdateInfo)
		{
			// Dereferences UpdateInfo, so callers must pass a non-null value.
			Settings.Trace(String.Format("[{0}] > [{1}] - [UpdateInfo] = {2}", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString(), SoftwareUpdateService.GetSystemVersion(UpdateInfo.Version).ToString()));

			m_Invoking = false;
			m_UpdateInfo = UpdateInfo;
			MouseRoutines.HourGlass.Enabled = false;

			if (SoftwareUpdateService.ApplicationVersion >= SoftwareUpdateService.GetSystemVersion(UpdateInfo.Version))
			{
				panel_LastCheck.Visible = false;
				panel_Checking.Visible = true;
				panel_Update.Visible = false;

				label_Checking.Font = new Font(label_Checking.Font, FontStyle.Bold);
				label_Checking.Text = LordeNix.Properties.Resources.Text_NoUpdates;
				progressBar_Checking.Visible = false;
			}
			else
			{
				panel_LastCheck.Visible = false;
				panel_Checking.Visible = false;
				panel_Update.Visible = true;

				label_NewVersionNumber.Text = SoftwareUpdateService.GetSystemVersion(UpdateInfo.Version).ToString();

				button_Update.Enabled = true;
			}

			// Recorded only on success; the error callback leaves the last check time unchanged.
			Settings.Load().LastUpdateCheck = DateTime.Now;
			label_LastCheck.Text = LordeNix.Properties.Resources.Text_LastCheck + Settings.Load().LastUpdateCheck.ToString("dd.MM.yyyy HH:mm:ss");

			collapsableGroupBox_Settings.Enabled = true;
		}

		private void SoftwareUpdateService_ErrorCallback(Exception Ex)
		{
			m_Invoking = false;
			MouseRoutines.HourGlass.Enabled = false;

			// Restores the last-check panel so the user can try again.
			panel_LastCheck.Visible = true;
			panel_Checking.Visible = false;
			panel_Update.Visible = false;

			collapsableGroupBox_Settings.Enabled = true;

			MessageBox.Show(String.Format(LordeNix.Properties.Resources.Text_CheckUpdateError, Ex.Message), LordeNix.Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		private void button_Update_Click(object sender, EventArgs e)
		{
			m_Invoking = true;
			MouseRoutines.HourGlass.Enabled = true;

			button_Update.Enabled = false;
			collapsableGroupBox_Settings.Enabled = false;

			m_SoftwareUpdateService.GetUpdateStreamAsync(m_UpdateInfo, 0, SoftwareUpdateService_GetUpdateStreamCallback, SoftwareUpdateService_ErrorCallback);
		}

		private void SoftwareUpdateService_GetUpdateStreamCallback(Stream Stream)
		{
			m_Invoking = false;

			try
			{
				// Path.GetFileName keeps only the name part of the offered file name, so the
				// download lands in this folder, which is created if it is missing.
				string PathString = FileRoutines.GetFilePath(Path.GetTempPath());
				Directory.CreateDirectory(PathString);
				string FilePathName = Path.Combine(PathString, Path.GetFileName(m_UpdateInfo.FileName));

				using (Stream)
				{
					using (Stream outFile = File.Create(FilePathName))
					{
						// Read data from the input stream and write it to the output stream
						byte[] buffer = new byte[32768];
						int bytesRead;
						// Copies in 32 KB chunks until Read returns 0. Both streams are disposed
						// before the installer starts, so the file is complete and closed.
						while ((bytesRead = Stream.Read(buffer, 0, buffer.Length)) > 0)
						{
							outFile.Write(buffer, 0, bytesRead);
						}
					}
				}
				
				string Extension = "";
				// Only exact lower-case ".exe" and ".msp" start an installer; any other extension
				// still sets Updating and closes.
				if (FileRoutines.GetFileExtension(FilePathName, ref Extension) == true)
				{
					if (Extension.Equals(".exe") == true)
					{
						System.Diagnostics.ProcessStartInfo oInfo = new System.Diagnostics.ProcessStartInfo();
						oInfo.FileName = FilePathName;
						// The inner quotes are escaped so the whole /V value, including the log
						// path under TEMP, reaches the executable as one argument.
						oInfo.Arguments = String.Format("/S /V\"/qb! /L*v \\\"{0}\\SPS.LordeNix2.log\\\" REBOOT=ReallySuppress LAUNCHAPP=1\"", Environment.GetEnvironmentVariable("TEMP"));
						oInfo.UseShellExecute = true;
						System.Diagnostics.Process.Start(oInfo);
					}
					else if(Extension.Equals(".msp") == true)
					{
						System.Diagnostics.ProcessStartInfo oInfo = new System.Diagnostics.ProcessStartInfo();
						oInfo.FileName = "msiexec.exe";
						// msiexec /p applies the downloaded file as a patch, with a verbose log
						// written under TEMP.
						oInfo.Arguments = String.Format("/p \"{0}\" /qb! /L*v \"{1}\\SPS.LordeNix2.log\" REBOOT=ReallySuppress LAUNCHAPP=1", FilePathName, Environment.GetEnvironmentVariable("TEMP"));
						oInfo.UseShellExecute = false;
						System.Diagnostics.Process.Start(oInfo);

					}
				}

				// The callers end the program once this dialog is closed: under Mono, Application.Exit
				// here would end only the dialog's message loop.
				Updating = true;
				// m_Invoking was already cleared, so FormClosing lets this close through.
				Close();

			}
			catch (Exception Ex)
			{
				// m_Invoking is already false, so after a failure the user can retry or close.
				button_Update.Enabled = true;
				collapsableGroupBox_Settings.Enabled = true;
				MessageBox.Show(String.Format(LordeNix.Properties.Resources.Text_InstallUpdateError, Ex.Message), LordeNix.Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				// Turns the hourglass off on both success and failure.
				MouseRoutines.HourGlass.Enabled = false;
		}
		}
		
		private void button_Close_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
