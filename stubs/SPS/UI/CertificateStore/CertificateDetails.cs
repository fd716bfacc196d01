// Stand-in for X509Certificate2UI.DisplayCertificate, which throws NotImplementedException on Mono: a read-only details form with an OK button (Enter and Escape close it too).
using System;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;

namespace SPS.UI.WinForms.CertificateStore
{
    public static class CertificateDetails
    {
        /// <summary>
        /// Shows the certificate's fields and extensions in a modal read-only window over the
        /// window with handle hwndParent (IntPtr.Zero for none). SignatureAlgorithm, ToString(true)
        /// and PublicKey.Key are not read: Mono throws on them for GOST certificates.
        /// </summary>
        public static void DisplayCertificate(X509Certificate2 certificate, IntPtr hwndParent)
        {
            // Unlike X509Certificate2UI.DisplayCertificate, which opens the system certificate
            // dialog with a certification path tab, this stub builds no chain and shows only these
            // fields and the extensions as plain text.
            StringBuilder text = new StringBuilder();
            text.AppendLine("Subject: " + certificate.Subject);
            text.AppendLine("Issuer: " + certificate.Issuer);
            text.AppendLine("Serial number: " + certificate.SerialNumber);
            text.AppendLine("Valid from: " + certificate.NotBefore);
            text.AppendLine("Valid to: " + certificate.NotAfter);
            text.AppendLine("Thumbprint: " + certificate.Thumbprint);
            text.AppendLine("Key algorithm: " + Describe(certificate.PublicKey.Oid));
            text.AppendLine("Private key: " + (certificate.HasPrivateKey ? "present" : "absent"));
            foreach (X509Extension extension in certificate.Extensions)
            {
                text.AppendLine();
                text.AppendLine("Extension " + Describe(extension.Oid) + (extension.Critical ? " (critical)" : "") + ":");
                text.AppendLine(extension.Format(true).Trim());
            }

            using (Form form = new Form())
            {
                TextBox box = new TextBox();
                box.Multiline = true;
                box.ReadOnly = true;
                box.TabStop = false;
                box.BackColor = SystemColors.Window;
                box.ScrollBars = ScrollBars.Both;
                box.WordWrap = false;
                box.Dock = DockStyle.Fill;
                box.Font = new Font(FontFamily.GenericMonospace, 9);
                box.Text = text.ToString().Replace("\r\n", "\n").Replace("\n", Environment.NewLine);

                form.Text = "Certificate: " + certificate.GetNameInfo(X509NameType.SimpleName, false);
                form.ClientSize = new Size(600, 420);
                form.StartPosition = FormStartPosition.CenterParent;
                form.ShowInTaskbar = false;
                form.MinimizeBox = false;
                form.Controls.Add(box);

                Button close = new Button();
                close.Text = "OK";
                close.DialogResult = DialogResult.OK;
                close.Dock = DockStyle.Bottom;
                form.AcceptButton = close;
                form.CancelButton = close;
                form.Controls.Add(close);

                Control parent = Control.FromHandle(hwndParent);
                if (parent == null)
                    form.ShowDialog();
                else
                    form.ShowDialog(parent);
            }
        }

        private static string Describe(System.Security.Cryptography.Oid oid)
        {
            return string.IsNullOrEmpty(oid.FriendlyName) ? oid.Value : oid.FriendlyName + " (" + oid.Value + ")";
        }
    }
}
