using System;
using System.Text;

namespace MS.RecordPlaybackFramework.RpfNativeCollector
{
    /// <summary>
    /// The text and class name of a window.
    /// </summary>
    [Serializable]
    internal class WindowInfo : IDisposable
    {
        private const int MaxTextLength = 1024;

        private string _name;
        private string _class;
        private bool _disposed;

        internal WindowInfo(IntPtr hWnd)
        {
            StringBuilder text = new StringBuilder(MaxTextLength);
            if (0 < NativeMethods.GetWindowText(hWnd, text, text.Capacity))
            {
                _name = text.ToString();
            }

            text = new StringBuilder(MaxTextLength);
            if (0 < NativeMethods.GetClassName(hWnd, text, text.Capacity))
            {
                _class = text.ToString();
            }
        }

        /// <summary>
        /// The window's text.
        /// </summary>
        internal string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// The window's class name.
        /// </summary>
        internal string Class
        {
            get { return _class; }
        }

        /// <summary>
        /// The control id of a child window.
        /// </summary>
        internal static int GetWindowControlId(IntPtr hWnd)
        {
            return NativeMethods.GetDlgCtrlID(hWnd);
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                _name = null;
                _class = null;
                GC.SuppressFinalize(this);
            }
        }
    }
}
