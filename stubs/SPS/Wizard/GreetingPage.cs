// Stand-in for the maker's SPS.UI.WinForms.Wizard.GreetingPage (first page, shows the <Text> of its <Page>).
using System.Drawing;
using System.Windows.Forms;

namespace SPS.UI.WinForms.Wizard
{
    public class GreetingPage<TContext> : WizardPageBase<TContext>
    {
        private readonly Label label_Text = new Label();

        public GreetingPage()
        {
            label_Text.Dock = DockStyle.Fill;
            label_Text.Padding = new Padding(16);
            label_Text.Font = new Font(Font.FontFamily, 10F);
            Controls.Add(label_Text);
            Name = "GreetingPage";
            Size = new Size(700, 400);
        }

        /// <summary>Set by the engine from the page's PageInfo.Text.</summary>
        internal string Message
        {
            get { return label_Text.Text; }
            set { label_Text.Text = value; }
        }
    }
}
