using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.Security.Cryptography;
using LordeNix.Wizard;
using SPS.UI.WinForms.Wizard;

namespace LordeNix
{
    public class Wizard<T> : WizardBase<WizardContext<T>> where T : FileData
    {
        //  Конфигурация мастера (XML)
        private string m_WizardConfig;
        //  Надо ли отображать окно в панели задач
        private bool m_ShowInTaskbar;
        //  Иконка приложения
        private Icon m_Icon;
        //  PictureBox для картинки страницы
        private PictureBox pictureBox_Logo = new PictureBox();
        public String ApplicationKey = "";


        public Wizard( String WizardConfig, WizardContext<T> context, int initialPageNumber, bool ShowInTaskbar, Icon Icon )
            : base( context, initialPageNumber )
        {
            //  Свойства
            m_ShowInTaskbar = ShowInTaskbar;
            m_Icon = Icon;
            //  Инициализация
            Initialize( WizardConfig );
            // The certificate chain policy DLL is installed once per wizard. A failure code throws
            // here, before any page runs.
            SystemRoutines.ThrowIfFailed( CryptoRoutines.InstallCertDllVerifyCertificateChainPolicy() );
        }


        /// <summary>
        /// Инициализация формы
        /// </summary>
        /// <param name="WizardConfig">Конфигурация мастера (XML)</param>
        private void Initialize( string WizardConfig )
        {
            //  Параметры главной формы мастера
            ShowInTaskbar = m_ShowInTaskbar;
            ShowIcon = true;
            // Falls back to the bundled logo when the caller passes no icon.
            Icon = m_Icon == null ? Properties.Resources.fj_logo : m_Icon;
            MinimumSize = new Size( 795, 450 );
            //  Логотип
            ( ( ISupportInitialize ) pictureBox_Logo ).BeginInit();
            pictureBox_Logo.Image = Properties.Resources.logo_sc;
            pictureBox_Logo.Location = new Point( 3, 3 );
            pictureBox_Logo.Name = "pictureBox_Logo";
            pictureBox_Logo.Size = new Size( panel_Logo.Width - 6, panel_Logo.Height - 6 );
            pictureBox_Logo.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox_Logo.TabIndex = 0;
            pictureBox_Logo.TabStop = false;
            ( ( ISupportInitialize ) pictureBox_Logo ).EndInit();
            panel_Logo.Controls.Add( pictureBox_Logo );
            panel_Logo.PerformLayout();
            //  Проверяем входную конфигурацию мастера
            if ( String.IsNullOrEmpty( WizardConfig ) )
                throw new ArgumentNullException( Properties.Resources.WizardConfigIsNull );
            m_WizardConfig = WizardConfig;
            //  Загружаем данные конфигурации
            Engine.Context.Wizard = this;
            LoadEngineConfig();
        }


        public override void LoadEngineConfig()
        {
            XmlDocument confDocument = new XmlDocument();
            confDocument.LoadXml( m_WizardConfig );
            Engine.LoadConfig( confDocument );
            SetupStepIndicator();
            // The title from the config may contain the program-name alias, which is replaced with
            // the name from settings.
            Text = Engine.WizardTitle.Replace( Properties.Resources.ProgramNameAlias, Settings.Load().ProgramName );
        }

        protected override void OnFinishButtonClick()
        {
            Close();
        }

        protected override void WizardBase_FormClosing( object sender, FormClosingEventArgs e )
        {
            // Closing is allowed from the last page at any time. On other pages the active page
            // decides through CanClose.
            if ( Engine.ActivePageInfo == Engine.PageInfos[ Engine.PageInfos.Count - 1 ] || Engine.ActivePage.CanClose )
                PostClosing();
            else
                e.Cancel = true;
        }

        public void GotoNextPage()
        {
            OnNextButtonClick();
        }


        /// <summary>
        /// Saves settings. When ApplicationKey is set, it also relaunches this executable with the
        /// key followed by the quoted output paths of the OK tasks.
        /// </summary>
        private void PostClosing()
        {
            Settings.Save();

            if ( !String.IsNullOrEmpty( ApplicationKey ) )
            {
                string cmdLine = "";

                foreach ( T task in Engine.Context.Tasks )
                {
                    // Only OK tasks contribute paths. An OK task with an empty OutputFile still
                    // adds a pair of empty quotes.
                    if ( task.Result.State == ProceedState.OK )
                        cmdLine += String.Format( " \"{0}\"", task.OutputFile );
                }

                System.Diagnostics.Process proc = new System.Diagnostics.Process();
                proc.StartInfo.FileName = System.Reflection.Assembly.GetExecutingAssembly().Location;
                proc.StartInfo.Arguments = ApplicationKey + cmdLine;
                proc.Start();
            }
        }
    }
}
