using System;
using System.Threading;
using System.Windows.Forms;
using MS.RecordPlaybackFramework.RpfNativeCollector;

namespace MS.RecordPlaybackFramework.Extensions
{
    /// <summary>
    /// Helpers for RPF's own windows, safe to call from any thread: from another thread each runs on the
    /// thread of the control it acts on.
    /// </summary>
    internal static class UIHelper
    {
        #region Controls

        /// <summary>
        /// Sets the text of a control (a form's caption).
        /// </summary>
        internal static void SetControlText(Control control, string text)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(new Action<Control, string>(SetControlText), control, text);
            }
            else
            {
                control.Text = text;
            }
        }

        /// <summary>
        /// Enables or disables a control.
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

        /// <summary>
        /// The rectangle of a control on the screen: a form's with its frame.
        /// </summary>
        internal static NativeMethods.RECT GetControlRect(Control control)
        {
            NativeMethods.RECT rect = new NativeMethods.RECT();
            NativeMethods.GetWindowRect(WindowHandle(control), ref rect);
            return rect;
        }

        /// <summary>
        /// The window handle of a control, taken on the control's thread.
        /// </summary>
        private static IntPtr WindowHandle(Control control)
        {
            if (control.InvokeRequired)
            {
                return (IntPtr)control.Invoke(new Func<Control, IntPtr>(WindowHandle), control);
            }
            return control.Handle;
        }

        #endregion

        #region Forms

        /// <summary>
        /// Places a form in the z-order and on the screen, as the Win32 SetWindowPos does.
        /// </summary>
        internal static void SetWindowPos(Form form, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags)
        {
            NativeMethods.SetWindowPos(WindowHandle(form), hWndInsertAfter, x, y, cx, cy, uFlags);
        }

        /// <summary>
        /// Moves a form to a point of the screen, bouncing on arrival.
        /// </summary>
        internal static void MoveWindowFancy(Form form, int x, int y)
        {
            InspectorForm.MoveWindowFancy(WindowHandle(form), x, y);
        }

        /// <summary>
        /// Closes the inspector and ends its monitoring thread, which holds its mouse and keyboard hooks.
        /// </summary>
        internal static void CloseInspetorForm(InspectorForm inspectorForm)
        {
            if (inspectorForm.InvokeRequired)
            {
                inspectorForm.Invoke(new Action<InspectorForm>(CloseInspetorForm), inspectorForm);
                return;
            }
            inspectorForm.Close();
            while (!NativeMethods.PostThreadMessage(inspectorForm._inspectorMonitoringThreadId, NativeMethods.WM_QUIT, IntPtr.Zero, IntPtr.Zero)
                && inspectorForm._inspectorMonitoringThread.IsAlive)
            {
                // the monitoring thread has no message queue until it installs its hooks
                Thread.Sleep(10);
            }
        }

        #endregion
    }
}
