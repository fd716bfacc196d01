using System.Windows.Forms;

namespace LordeNix.Wizard
{
    /// <summary>
    /// Base of the sign wizard's designer pages; focus starts on the Next button.
    /// </summary>
    public class SignDesignerHelper : SPS.UI.WinForms.Wizard.WizardPageBase<WizardContext<FileData_Sign>>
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
