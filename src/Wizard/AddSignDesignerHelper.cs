using System.Windows.Forms;

namespace LordeNix.Wizard
{
    /// <summary>
    /// Base of the add-signature wizard's designer pages; focus starts on the Next button.
    /// </summary>
    public class AddSignDesignerHelper : SPS.UI.WinForms.Wizard.WizardPageBase<WizardContext<FileData_AddSign>>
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
