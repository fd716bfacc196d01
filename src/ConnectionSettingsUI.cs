/*
 * A modal dialog for editing timestamp connection settings: two request flags, the timestamp
 * server's auth type and credentials, and an optional proxy with its own auth type and
 * credentials. Callers pass a ConnectionSettings in; the dialog keeps its own copy, fills the
 * controls from it, writes the controls back into that copy on OK, and returns it through the same
 * property. Both auth combo boxes list the descriptions of AuthTypes, and EnumRoutines maps text
 * to enum and back. The selected type decides whether the matching username and password boxes are
 * enabled, and FormClosing checks the entries before an OK close goes through.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using SPS.UI.WinForms.BaseRoutines;

namespace LordeNix
{
    public partial class ConnectionSettingsUI : Form
    {
        /// <summary>
        /// When true, checkboxes and combo boxes are disabled, while text boxes are only made
        /// ReadOnly so their contents can still be selected and copied.
        /// </summary>
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DefaultValue(false)]
        public bool ReadOnly
        {
            get
            {
                return m_ReadOnly;
            }
            set
            {
                m_ReadOnly = value;

                checkBox_CertReq.Enabled = !value;
                checkBox_UseNonce.Enabled = !value;

                comboBox_Tsp_AuthType.Enabled = !value;
                textBox_Tsp_Username.ReadOnly = value;
                textBox_Tsp_Password.ReadOnly = value;

                textBox_Proxy_ProxyUri.ReadOnly = value;

                comboBox_Proxy_AuthType.Enabled = !value;
                textBox_Proxy_Username.ReadOnly = value;
                textBox_Proxy_Password.ReadOnly = value;
            }
        }

        /// <summary>
        /// Backing field for ReadOnly; only the setter writes it.
        /// </summary>
        private bool m_ReadOnly = false;

        /// <summary>
        /// When set to true, only the timestamp group stays and the other two groups are hidden;
        /// when set to false, the timestamp group is hidden and the rest move up. Each set
        /// subtracts a height from the form again, so the layout assumes a single set on the
        /// designer layout.
        /// </summary>
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DefaultValue(true)]
        public bool ShowTimestampSettings
        {
            get
            {
                return m_ShowTimestampSettings;
            }
            set
            {
                // The assignment chain stores value in both the field and groupBox_Stamp.Visible,
                // and the branch is then taken on value itself.
                if (groupBox_Stamp.Visible = m_ShowTimestampSettings = value)
                {
                    groupBox_Tsp.Visible = false;
                    groupBox_Proxy.Visible = false;

                    // With the designer layout, Tsp starts at 75 and Proxy ends at 195 + 145 =
                    // 340, so Delta = 340 - 75 + 5 = 270 and the minimum height drops from 420 to
                    // 150.
                    int Delta = groupBox_Proxy.Bottom - groupBox_Tsp.Top + 5;
                    // MinimumSize is lowered before Height, because a form cannot be made shorter
                    // than its current minimum size.
                    this.MinimumSize = new System.Drawing.Size(this.Width, this.MinimumSize.Height - Delta);
                    this.Height -= Delta;

                    // The buttons are anchored to the bottom and move when Height changes, so they
                    // are placed after the resize: 70 + 15 = 85 with the designer layout.
                    button_OK.Top = button_Cancel.Top = groupBox_Stamp.Bottom + 15;
                }
                else
                {
                    // Tsp moves up to 5 and Proxy to 5 + 115 + 5 = 125, and the form shrinks by
                    // the stamp height of 65 plus 5 = 70.
                    groupBox_Tsp.Top = groupBox_Stamp.Top;
                    groupBox_Proxy.Top = groupBox_Tsp.Bottom + 5;

                    int Delta = groupBox_Stamp.Height + 5;
                    this.MinimumSize = new System.Drawing.Size(this.Width, this.MinimumSize.Height - Delta);
                    this.Height -= Delta;

                    button_OK.Top = button_Cancel.Top = groupBox_Proxy.Bottom + 15;

                }
            }
        }

        /// <summary>
        /// Starts as true to match the designer layout with all groups shown, without running the
        /// setter.
        /// </summary>
        private bool m_ShowTimestampSettings = true;

        /// <summary>
        /// The getter returns the dialog's internal copy, which button_OK_Click has filled from the
        /// controls.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ConnectionSettings ConnectionSettings
        {
            get
            {
                return m_ConnectionSettings;
            }
            set
            {
                // On null, only the controls are reset to defaults: both flags checked, auth None,
                // empty text. m_ConnectionSettings keeps its earlier contents.
                if (value == null)
                {
                    checkBox_CertReq.Checked = true;
                    checkBox_UseNonce.Checked = true;

                    SetComboBoxAuthType(comboBox_Tsp_AuthType, ConnectionSettings.AuthTypes.None);
                    textBox_Tsp_Username.Text = "";
                    textBox_Tsp_Password.Text = "";

                    textBox_Proxy_ProxyUri.Text = "";
                    SetComboBoxAuthType(comboBox_Proxy_AuthType, ConnectionSettings.AuthTypes.None);
                    textBox_Proxy_Username.Text = "";
                    textBox_Proxy_Password.Text = "";
                }
                else
                {
                    // A new object is built from value, so edits in the dialog do not go through
                    // the caller's reference.
                    m_ConnectionSettings = new ConnectionSettings(value);

                    checkBox_CertReq.Checked = m_ConnectionSettings.CertReq;
                    checkBox_UseNonce.Checked = m_ConnectionSettings.UseNonce;

                    SetComboBoxAuthType(comboBox_Tsp_AuthType, m_ConnectionSettings.AuthType);
                    textBox_Tsp_Username.Text = m_ConnectionSettings.Username;
                    textBox_Tsp_Password.Text = m_ConnectionSettings.Password;

                    // The proxy controls are filled only when a proxy URI exists. Otherwise they
                    // keep whatever they held before.
                    if (!string.IsNullOrEmpty(m_ConnectionSettings.ProxyUri))
                    {
                        textBox_Proxy_ProxyUri.Text = m_ConnectionSettings.ProxyUri;
                        SetComboBoxAuthType(comboBox_Proxy_AuthType, m_ConnectionSettings.ProxyAuthType);
                        textBox_Proxy_Username.Text = m_ConnectionSettings.ProxyUsername;
                        textBox_Proxy_Password.Text = m_ConnectionSettings.ProxyPassword;
                    }
                }
            }
        }

        /// <summary>
        /// Starts as a fresh instance, so the getter and button_OK_Click have an object to work
        /// with even if the setter never ran.
        /// </summary>
        private ConnectionSettings m_ConnectionSettings = new ConnectionSettings();

        public ConnectionSettingsUI()
        {
            // The combo items must be added after InitializeComponent creates the controls. Until
            // SetComboBoxAuthType runs, neither combo has a selection.
            this.InitializeComponent();

            this.checkBox_CertReq.Checked = true;
            this.checkBox_UseNonce.Checked = true;

            comboBox_Tsp_AuthType.Items.AddRange(EnumRoutines.GetVariantsDescription<ConnectionSettings.AuthTypes>(true));
            comboBox_Proxy_AuthType.Items.AddRange(EnumRoutines.GetVariantsDescription<ConnectionSettings.AuthTypes>(true));
        }

        /// <summary>
        /// Properties are set in order ReadOnly, ShowTimestampSettings, ConnectionSettings. The
        /// last of these fills the combos and so sets which credential boxes are enabled.
        /// </summary>
        public ConnectionSettingsUI(bool ReadOnly, bool ShowTimestampSettings, ConnectionSettings ConnectionSettings) : this()
        {
            // The check runs before any property is set. A null argument throws here instead of
            // reaching the setter's reset branch.
            if (ConnectionSettings == null)
            {
                throw new ArgumentNullException("ConnectionSettingsUI(): ConnectionSettings == null");
            }

            this.ReadOnly = ReadOnly;
            this.ShowTimestampSettings = ShowTimestampSettings;
            this.ConnectionSettings = ConnectionSettings;
        }

        private void textBox_Proxy_ProxyUri_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string NextText;

            // A valid URI is replaced with the text IsUriValid hands back. An invalid one cancels
            // validation, so focus stays in the box.
            if (NetRoutines.IsUriValid(textBox_Proxy_ProxyUri.Text, out NextText, true))
            {
                textBox_Proxy_ProxyUri.Text = NextText;
            }
            else
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Selects the item whose text equals the description of AuthType. If there is no match,
        /// the selection stays at -1.
        /// </summary>
        private void SetComboBoxAuthType(ComboBox ComboBox, ConnectionSettings.AuthTypes AuthType)
        {
            // Clearing first makes the result depend only on the search, not on the previous
            // selection.
            ComboBox.SelectedIndex = -1;

            for (int i = 0; i < ComboBox.Items.Count; i++)
            {
                if (((string)ComboBox.Items[i]) == EnumRoutines.GetVariantDescription(AuthType))
                {
                    ComboBox.SelectedIndex = i;

                    break;
                }
            }

            // Both handlers are called directly to refresh both credential pairs, even when the
            // selected index did not change and so raised no event.
            comboBox_Tsp_AuthType_SelectedIndexChanged(null, null);
            comboBox_Proxy_AuthType_SelectedIndexChanged(null, null);
        }

        private void comboBox_Tsp_AuthType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only Basic and NTLM return early with the credential boxes enabled. Every other
            // known type breaks out to the disabling code below, and a value outside the enum
            // throws.
            switch (EnumRoutines.GetVariantFromDescription<ConnectionSettings.AuthTypes>(comboBox_Tsp_AuthType.Text, false))
            {
                case ConnectionSettings.AuthTypes.None:
                    break;
                case ConnectionSettings.AuthTypes.CADES_AUTH_ANONYMOUS:
                    break;
                case ConnectionSettings.AuthTypes.CADES_AUTH_DIGEST:
                    break;
                case ConnectionSettings.AuthTypes.CADES_AUTH_BASIC:
                case ConnectionSettings.AuthTypes.CADES_AUTH_NTLM:
                    this.textBox_Tsp_Username.Enabled = true;
                    this.textBox_Tsp_Password.Enabled = true;
                    return;
                case ConnectionSettings.AuthTypes.CADES_AUTH_NEGOTIATE:
                    break;
                default:
                    throw new NotSupportedException("comboBox_Tsp_AuthType_SelectedIndexChanged(): not supported AuthType");
            }

            this.textBox_Tsp_Username.Enabled = false;
            this.textBox_Tsp_Password.Enabled = false;
        }

        private void comboBox_Proxy_AuthType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Same mapping as the Tsp handler, applied to the proxy combo and proxy credential
            // boxes.
            switch (EnumRoutines.GetVariantFromDescription<ConnectionSettings.AuthTypes>(comboBox_Proxy_AuthType.Text, false))
            {
                case ConnectionSettings.AuthTypes.None:
                    break;
                case ConnectionSettings.AuthTypes.CADES_AUTH_ANONYMOUS:
                    break;
                case ConnectionSettings.AuthTypes.CADES_AUTH_DIGEST:
                    break;
                case ConnectionSettings.AuthTypes.CADES_AUTH_BASIC:
                case ConnectionSettings.AuthTypes.CADES_AUTH_NTLM:
                    this.textBox_Proxy_Username.Enabled = true;
                    this.textBox_Proxy_Password.Enabled = true;
                    return;
                case ConnectionSettings.AuthTypes.CADES_AUTH_NEGOTIATE:
                    break;
                default:
                    throw new NotSupportedException("comboBox_Tsp_AuthType_SelectedIndexChanged(): not supported AuthType");
            }

            this.textBox_Proxy_Username.Enabled = false;
            this.textBox_Proxy_Password.Enabled = false;
        }

        private void ConnectionSettingsUI_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The checks run only on an OK result with CloseReason.None, the reason given when a
            // modal dialog closes through DialogResult.
            if ((DialogResult == DialogResult.OK) && (e.CloseReason == CloseReason.None))
            {
                switch (EnumRoutines.GetVariantFromDescription<ConnectionSettings.AuthTypes>(comboBox_Tsp_AuthType.Text, false))
                {
                    case ConnectionSettings.AuthTypes.None:
                        // Types that do not use credentials have both boxes cleared, so leftover
                        // entries are not kept on the form.
                        this.textBox_Tsp_Username.Text = "";
                        this.textBox_Tsp_Password.Text = "";
                        break;
                    case ConnectionSettings.AuthTypes.CADES_AUTH_ANONYMOUS:
                        this.textBox_Tsp_Username.Text = "";
                        this.textBox_Tsp_Password.Text = "";
                        break;
                    case ConnectionSettings.AuthTypes.CADES_AUTH_DIGEST:
                        this.textBox_Tsp_Username.Text = "";
                        this.textBox_Tsp_Password.Text = "";
                        break;
                    case ConnectionSettings.AuthTypes.CADES_AUTH_BASIC:
                    case ConnectionSettings.AuthTypes.CADES_AUTH_NTLM:
                        // Basic and NTLM need both a username and a password. If either is empty,
                        // the close is cancelled and the dialog stays open.
                        if (string.IsNullOrEmpty(this.textBox_Tsp_Username.Text) || string.IsNullOrEmpty(this.textBox_Tsp_Password.Text))
                        {
                            MessageBox.Show(string.Format(Properties.Resources.Text_AuthTypeNeedsLoginAndPassword, this.comboBox_Tsp_AuthType.Text), Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            e.Cancel = true;
                            return;
                        }
                        break;
                    case ConnectionSettings.AuthTypes.CADES_AUTH_NEGOTIATE:
                        this.textBox_Tsp_Username.Text = "";
                        this.textBox_Tsp_Password.Text = "";
                        break;
                    default:
                        throw new NotSupportedException("ConnectionSettingsUI_FormClosing(): not supported AuthType");
                }

                // The proxy combo goes through the same rules as the Tsp combo, but only after the
                // Tsp check has passed.
                switch (EnumRoutines.GetVariantFromDescription<ConnectionSettings.AuthTypes>(comboBox_Proxy_AuthType.Text, false))
                {
                    case ConnectionSettings.AuthTypes.None:
                        this.textBox_Proxy_Username.Text = "";
                        this.textBox_Proxy_Password.Text = "";
                        break;
                    case ConnectionSettings.AuthTypes.CADES_AUTH_ANONYMOUS:
                        this.textBox_Proxy_Username.Text = "";
                        this.textBox_Proxy_Password.Text = "";
                        break;
                    case ConnectionSettings.AuthTypes.CADES_AUTH_DIGEST:
                        this.textBox_Proxy_Username.Text = "";
                        this.textBox_Proxy_Password.Text = "";
                        break;
                    case ConnectionSettings.AuthTypes.CADES_AUTH_BASIC:
                    case ConnectionSettings.AuthTypes.CADES_AUTH_NTLM:
                        if (string.IsNullOrEmpty(this.textBox_Proxy_Username.Text) || string.IsNullOrEmpty(this.textBox_Proxy_Password.Text))
                        {
                            MessageBox.Show(string.Format(Properties.Resources.Text_AuthTypeNeedsLoginAndPassword, this.comboBox_Proxy_AuthType.Text), Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            e.Cancel = true;
                            return;
                        }
                        break;
                    case ConnectionSettings.AuthTypes.CADES_AUTH_NEGOTIATE:
                        this.textBox_Proxy_Username.Text = "";
                        this.textBox_Proxy_Password.Text = "";
                        break;
                    default:
                        throw new NotSupportedException("ConnectionSettingsUI_FormClosing(): not supported AuthType");
                }
            }
        }

        private void collapsableGroupBox_CheckBox_Proxy_CheckedChanged(object sender, EventArgs e)
        {
            // Re-selects the current proxy type, which runs both enable handlers again through
            // SetComboBoxAuthType.
            SetComboBoxAuthType(comboBox_Proxy_AuthType, EnumRoutines.GetVariantFromDescription<ConnectionSettings.AuthTypes>(comboBox_Proxy_AuthType.Text, false));
        }

        /// <summary>
        /// This runs when OK is clicked, before FormClosing runs its checks, so the controls are
        /// copied into m_ConnectionSettings first.
        /// </summary>
        private void button_OK_Click(object sender, EventArgs e)
        {
            m_ConnectionSettings.CertReq = this.checkBox_CertReq.Checked;
            m_ConnectionSettings.UseNonce = this.checkBox_UseNonce.Checked;

            m_ConnectionSettings.AuthType = EnumRoutines.GetVariantFromDescription<ConnectionSettings.AuthTypes>(comboBox_Tsp_AuthType.Text, false);
            m_ConnectionSettings.Username = this.textBox_Tsp_Username.Text;
            m_ConnectionSettings.Password = this.textBox_Tsp_Password.Text;

            // An empty proxy URI resets every proxy field to empty and None, whatever the proxy
            // combo and text boxes hold.
            if (!string.IsNullOrEmpty(textBox_Proxy_ProxyUri.Text))
            {
                m_ConnectionSettings.ProxyUri = textBox_Proxy_ProxyUri.Text;
                m_ConnectionSettings.ProxyAuthType = EnumRoutines.GetVariantFromDescription<ConnectionSettings.AuthTypes>(comboBox_Proxy_AuthType.Text, false);
                m_ConnectionSettings.ProxyUsername = textBox_Proxy_Username.Text;
                m_ConnectionSettings.ProxyPassword = textBox_Proxy_Password.Text;
            }
            else
            {
                m_ConnectionSettings.ProxyUri = "";
                m_ConnectionSettings.ProxyAuthType = ConnectionSettings.AuthTypes.None;
                m_ConnectionSettings.ProxyUsername = "";
                m_ConnectionSettings.ProxyPassword = "";
            }
        }
    }
}
