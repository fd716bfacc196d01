/*
 * Page base for the verify wizard whose InitialControl is the wizard's Next button.
 */
using System.Windows.Forms;

namespace LordeNix.Wizard
{
    public class VerifyDesignerHelper : SPS.UI.WinForms.Wizard.WizardPageBase<WizardContext<FileData_Verify>>
    {
        public override Control InitialControl
        {
            get
            {
                return Context.Wizard.NextButton;
            }
        }

    }
}
