/*
 * Shows a time stamp's service and stamp details in a read-only modal dialog. The constructor
 * copies the stamp's fields into the form's controls, and the static Show builds, shows and
 * disposes the form. Clicking the certificate link opens a viewer for the stored stamp's TSA
 * certificate.
 */
using System;
using System.Windows.Forms;
using SPS.Crypto;
using static SPS.Crypto.CMS;

namespace LordeNix
{
	public partial class TimeStampInfo : Form
	{
		public TimeStamp TimeStamp
		{
			get;
			private set;
		}

		public TimeStampInfo()
		{
			InitializeComponent();
		}

		public TimeStampInfo(TimeStamp TimeStamp)
			: this()
		{
			// The null check runs after the controls are built by the parameterless constructor,
			// so no field is filled on failure.
			if (TimeStamp == null)
			{
				throw new ArgumentNullException("TimeStampInfo(): TimeStamp == null");
			}
			this.TimeStamp = TimeStamp;
			textBox_Service_TSAName.Text = TimeStamp.TSAName;
			// A stamp without a TSA certificate leaves the link empty; the click handler then does nothing.
			linkLabel_Service_TSACertificate.Text = TimeStamp.TSACertificate != null ? Helper.GetNameComponent(TimeStamp.TSACertificate.Subject, "CN") : "";
			textBox_TimeStamp_SerialNumber.Text = TimeStamp.SerialNumber;
			// Day-first, 24-hour time, with no zone shown.
			textBox_TimeStamp_Time.Text = TimeStamp.Time.ToString("dd.MM.yyyy HH:mm:ss");
			textBox_TimeStamp_Accuracy.Text = TimeStamp.Accuracy.ToString();
			textBox_TimeStamp_PolicyID.Text = TimeStamp.PolicyID;
			textBox_TimeStamp_HashAlgorithm.Text = TimeStamp.HashAlgorithm;
		}

		public static DialogResult Show(IWin32Window Owner, TimeStamp TimeStamp)
		{
			using (TimeStampInfo form = new TimeStampInfo(TimeStamp))
				return form.ShowDialog(Owner);
		}

		private void linkLabel_Service_TSACertificate_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (TimeStamp.TSACertificate != null)
			{
				// Releases the link's mouse capture so the link no longer holds the mouse while
				// the certificate window, owned by this form's handle, is open.
				this.linkLabel_Service_TSACertificate.Capture = false;
				SPS.UI.WinForms.CertificateStore.CertificateDetails.DisplayCertificate(TimeStamp.TSACertificate, this.Handle);
			}
		}
	}
}
