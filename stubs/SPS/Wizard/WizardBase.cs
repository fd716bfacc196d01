// Stand-in for the maker's SPS.UI.WinForms.Wizard.WizardBase<TContext> (the wizard window: logo, step list, header, page area, buttons).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SPS.UI.WinForms.Wizard
{
    /// <summary>
    /// A wizard form that builds a docked layout and creates its Engine from this form and the
    /// context before any control exists. OnLoad starts the engine at the initial page number. The
    /// internal ShowPage grows the window to fit a page, then updates the header and the bold step
    /// label. SetupStepIndicator needs Engine.PageInfos filled. Closing is cancelled while the
    /// active page's CanClose is false.
    /// </summary>
    public class WizardBase<TContext> : Form
    {
        internal const string FinishButtonText = "Cancel";

        private readonly int m_InitialPageNumber;
        private readonly List<Label> m_StepLabels = new List<Label>();
        private Font m_BoldFont;

        protected Panel panel_Logo;
        private Panel panel_Side;
        private Panel panel_Steps;
        private Panel panel_Header;
        private Label label_Title;
        private Label label_Description;
        private Panel panel_Page;
        private Panel panel_Buttons;

        public WizardBase(TContext context, int initialPageNumber)
        {
            m_InitialPageNumber = initialPageNumber;
            Engine = new WizardEngine<TContext>(this, context);
            InitializeComponent();
            FormClosing += WizardBase_FormClosing;
        }

        public WizardEngine<TContext> Engine { get; private set; }

        public Button NextButton { get; private set; }

        public Button PrevButton { get; private set; }

        /// <summary>Cancel/Close of the whole wizard.</summary>
        public Button FinishButton { get; private set; }

        private void InitializeComponent()
        {
            SuspendLayout();
            ClientSize = new Size(900, 530);
            StartPosition = FormStartPosition.CenterScreen;
            m_BoldFont = new Font(Font, FontStyle.Bold);

            panel_Logo = new Panel();
            panel_Logo.Dock = DockStyle.Top;
            panel_Logo.Size = new Size(180, 120);
            panel_Logo.BackColor = Color.White;

            panel_Steps = new Panel();
            panel_Steps.Dock = DockStyle.Fill;

            panel_Side = new Panel();
            panel_Side.Dock = DockStyle.Left;
            panel_Side.Width = 180;
            panel_Side.BackColor = SystemColors.ControlLight;
            panel_Side.Controls.Add(panel_Steps);
            panel_Side.Controls.Add(panel_Logo);

            label_Title = new Label();
            label_Title.Location = new Point(12, 8);
            label_Title.Size = new Size(700, 20);
            label_Title.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            label_Title.Font = m_BoldFont;

            label_Description = new Label();
            label_Description.Location = new Point(24, 30);
            label_Description.Size = new Size(688, 30);
            label_Description.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            panel_Header = new Panel();
            panel_Header.Dock = DockStyle.Top;
            panel_Header.Size = new Size(720, 64);
            panel_Header.BackColor = Color.White;
            panel_Header.Controls.Add(label_Title);
            panel_Header.Controls.Add(label_Description);

            panel_Page = new Panel();
            panel_Page.Dock = DockStyle.Fill;
            panel_Page.Padding = new Padding(8);

            PrevButton = NewButton("< Back", 414);
            NextButton = NewButton("Next >", 508);
            FinishButton = NewButton(FinishButtonText, 618);
            PrevButton.Click += delegate { OnPrevButtonClick(); };
            NextButton.Click += delegate { OnNextButtonClick(); };
            FinishButton.Click += delegate { OnFinishButtonClick(); };

            panel_Buttons = new Panel();
            panel_Buttons.Dock = DockStyle.Bottom;
            panel_Buttons.Size = new Size(720, 46);
            panel_Buttons.Controls.Add(PrevButton);
            panel_Buttons.Controls.Add(NextButton);
            panel_Buttons.Controls.Add(FinishButton);

            // Docking runs from the last added control: side column first, then buttons, header, page area.
            Controls.Add(panel_Page);
            Controls.Add(panel_Header);
            Controls.Add(panel_Buttons);
            Controls.Add(panel_Side);
            ResumeLayout(false);
        }

        private static Button NewButton(string text, int left)
        {
            Button button = new Button();
            button.Text = text;
            button.Location = new Point(left, 10);
            button.Size = new Size(90, 26);
            button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            return button;
        }

        /// <summary>Builds the step list from the titles of Engine.PageInfos.</summary>
        protected void SetupStepIndicator()
        {
            foreach (Label label in m_StepLabels)
            {
                label.Dispose();
            }
            m_StepLabels.Clear();
            for (int i = 0; i < Engine.PageInfos.Count; i++)
            {
                Label label = new Label();
                label.Text = Engine.PageInfos[i].Title;
                label.Location = new Point(12, 12 + i * 26);
                label.Size = new Size(panel_Steps.Width - 16, 22);
                label.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                label.TextAlign = ContentAlignment.MiddleLeft;
                panel_Steps.Controls.Add(label);
                m_StepLabels.Add(label);
            }
            HighlightStep();
        }

        private void HighlightStep()
        {
            for (int i = 0; i < m_StepLabels.Count; i++)
            {
                bool active = Engine.PageInfos[i] == Engine.ActivePageInfo;
                m_StepLabels[i].Font = active ? m_BoldFont : Font;
                m_StepLabels[i].ForeColor = active ? SystemColors.HotTrack : SystemColors.ControlText;
            }
        }

        /// <summary>Puts the page in the page area (handle created), growing the window until the page fits at its
        /// own (scaled) size, and updates the header and step list.</summary>
        internal void ShowPage(PageInfo info, WizardPageBase<TContext> page)
        {
            PerformLayout();
            Size room = panel_Page.DisplayRectangle.Size;
            ClientSize += new Size(Math.Max(0, page.Width - room.Width), Math.Max(0, page.Height - room.Height));
            page.Dock = DockStyle.Fill;
            panel_Page.Controls.Add(page);
            if (!page.IsHandleCreated)
            {
                page.CreateControl();
            }
            label_Title.Text = info.Title;
            label_Description.Text = info.Description;
            HighlightStep();
        }

        public virtual void LoadEngineConfig()
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            Engine.Start(m_InitialPageNumber);
            base.OnLoad(e);
        }

        protected virtual void OnNextButtonClick()
        {
            Engine.GoNext();
        }

        protected virtual void OnPrevButtonClick()
        {
            Engine.GoPrevious();
        }

        protected virtual void OnFinishButtonClick()
        {
            Close();
        }

        protected virtual void WizardBase_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (Engine.ActivePage != null && !Engine.ActivePage.CanClose)
            {
                e.Cancel = true;
            }
        }
    }
}
