// Stand-in for the maker's MouseRoutines (WaitCursor, HourGlass).
using System;
using System.Windows.Forms;

namespace MouseRoutines
{
    /// <summary>
    /// Shows the wait cursor until disposed.
    /// </summary>
    public class WaitCursor : IDisposable
    {
        private readonly Cursor m_Previous;

        public WaitCursor()
        {
            m_Previous = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            Cursor.Current = m_Previous;
        }
    }

    /// <summary>
    /// Application-wide wait cursor. May be set from any thread: the change is handed to the UI
    /// thread of the first open form.
    /// </summary>
    public static class HourGlass
    {
        private static volatile bool m_Enabled;

        public static bool Enabled
        {
            get { return m_Enabled; }
            set
            {
                m_Enabled = value;
                Form form = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
                if (form != null && form.InvokeRequired)
                    form.BeginInvoke(new MethodInvoker(Apply));
                else
                    Apply();
            }
        }

        private static void Apply()
        {
            Application.UseWaitCursor = m_Enabled;
        }
    }
}
