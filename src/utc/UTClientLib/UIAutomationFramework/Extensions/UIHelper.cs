using System;
using System.Windows.Forms;

namespace MS.RecordPlaybackFramework.Extensions
{
    /// <summary>
    /// Helpers for RPF's own windows.
    /// </summary>
    internal static class UIHelper
    {
        /// <summary>
        /// Enables or disables a control from any thread: from another thread through the control's own.
        /// </summary>
        internal static void EnableControl(this Control control, bool enable)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(new Action<Control, bool>(EnableControl), control, enable);
            }
            else
            {
                control.Enabled = enable;
            }
        }
    }
}
