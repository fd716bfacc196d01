// Stand-in for the maker's SPS.UI.WinForms.Wizard.WizardPageBase<TContext> (base of every wizard page).
using System.Windows.Forms;

namespace SPS.UI.WinForms.Wizard
{
    public class WizardPageBase<TContext> : UserControl
    {
        /// <summary>Set by the engine before the page is asked anything.</summary>
        public TContext Context { get; internal set; }

        /// <summary>Control the engine focuses after Activate.</summary>
        public virtual Control InitialControl
        {
            get { return null; }
        }

        /// <summary>Read when the wizard window is closed while this page is active.</summary>
        public virtual bool CanClose
        {
            get { return true; }
        }

        /// <summary>Called each time the page becomes the active page.</summary>
        public virtual void Activate()
        {
        }

        public virtual bool CanGoNextPage()
        {
            return true;
        }

        public virtual bool CanGoPreviousPage()
        {
            return true;
        }

        /// <summary>True makes the engine pass over this page in both directions.</summary>
        public virtual bool SkeepMe()
        {
            return false;
        }
    }
}
