using System;
using System.Windows.Forms;

namespace RPF
{
    /// <summary>
    /// RPF.exe's start.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Opens RPF's main window.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new RpfMain());
        }
    }
}
