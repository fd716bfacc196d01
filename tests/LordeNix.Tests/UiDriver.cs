using System;
using System.Reflection;
using System.Windows.Forms;

namespace LordeNix.Tests
{
    /// <summary>Drives WinForms controls from a test as a user's click would.</summary>
    static class UiDriver
    {
        public static void Click(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
            Application.DoEvents();
        }
    }
}
