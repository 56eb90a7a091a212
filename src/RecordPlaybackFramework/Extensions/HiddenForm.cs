/*
 * Forms deriving from this class get a window created as a tool window without the app-window
 * style, which keeps them off the taskbar and Alt+Tab.
 */
using System.Windows.Forms;

namespace MS.RecordPlaybackFramework.Extensions
{
    class HiddenForm : Form
    {
        private const int WS_EX_TOOLWINDOW = 0x00000080;
        private const int WS_EX_APPWINDOW = 0x00040000;

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams ret = base.CreateParams;

                // Clearing WS_EX_APPWINDOW matters because that style forces a taskbar button even
                // on a tool window.
                ret.ExStyle = ret.ExStyle & (~WS_EX_APPWINDOW);
                ret.ExStyle = ret.ExStyle | WS_EX_TOOLWINDOW;

                return ret;
            }
        }
    }
}
