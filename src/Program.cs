using System;
using System.Windows.Forms;
using MS.RecordPlaybackFramework.Extensions;

namespace RPF
{
    /// <summary>
    /// RPF.exe's start.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Opens RPF's main window; with /debug, in UIAutomationExtensions' debug mode.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            if (Array.IndexOf(args, "/debug") >= 0)
            {
                UIAutomationExtensions.DebugMode = true;
            }
            Application.EnableVisualStyles();
            Application.Run(new RpfMain());
        }
    }
}
