namespace LordeNix.Wizard
{
  /// <summary>
  /// Helper class for EncryptWizardPage wizard page
  /// </summary>
  public class EncryptDesignerHelper : SPS.UI.WinForms.Wizard.WizardPageBase<WizardContext<FileData_Encrypt>>
  {
    /// <summary>
    /// Initial control for initial TAB order
    /// </summary>
    public override System.Windows.Forms.Control InitialControl
    {
      // Focus starts on the wizard's Next button, so pressing Enter moves forward without tabbing
      // through the page first.
      get { return Context.Wizard.NextButton; }
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public EncryptDesignerHelper()
    {
    }
  }
}
