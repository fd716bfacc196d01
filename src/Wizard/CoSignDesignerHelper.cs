/*
 * Wizard page for co-sign tasks that puts the initial focus on the wizard's Next button.
 */
using SPS.UI.WinForms.Wizard;
using System.Windows.Forms;

namespace LordeNix.Wizard
{
  public class CoSignDesignerHelper : WizardPageBase<WizardContext<FileData_CoSign>>
  {
    #region Overrides

    public override Control InitialControl
    {
      get
      {
        return Context.Wizard.NextButton;
      }
    }

    #endregion
  }
}
