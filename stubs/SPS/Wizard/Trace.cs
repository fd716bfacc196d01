// Stand-in for the maker's SPS.UI.WinForms.Wizard.Trace (trace sink of the wizard library).
using System;

namespace SPS.UI.WinForms.Wizard
{
    public static class Trace
    {
        public static Action<string> TraceMethod;

        internal static void Write(string format, params object[] args)
        {
            Action<string> method = TraceMethod;
            if (method != null)
            {
                method("[SPS.UI.WinForms.Wizard] " + string.Format(format, args));
            }
        }
    }
}
