/*
 * Results page for encryption tasks; all behaviour comes from Base_Results.
 */
using System.Windows.Forms;
using SPS.UI.WinForms;

namespace LordeNix.Wizard
{
  class Encrypt_Results : Base_Results<FileData_Encrypt>
  {
  }
}
