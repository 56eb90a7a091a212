using System;
using System.Runtime.InteropServices;

namespace MS.RecordPlaybackFramework.RpfNativeCollector
{
    /// <summary>
    /// The constants, structures and callbacks of the Win32 functions RPF calls; the functions themselves
    /// are declared in NativeMethods.Win32.cs.
    /// </summary>
    internal static partial class NativeMethods
    {
        #region Constants

        internal const uint GA_PARENT = 1;
        internal const uint GW_HWNDNEXT = 2;

        internal static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        internal const uint SWP_NOSIZE = 0x0001;

        internal const int SM_CXVIRTUALSCREEN = 78;
        internal const int SM_CYVIRTUALSCREEN = 79;

        internal const int WM_QUIT = 0x0012;
        internal const int WM_KEYDOWN = 0x0100;
        internal const int WM_KEYUP = 0x0101;
        internal const int WM_SYSKEYDOWN = 0x0104;
        internal const int WM_MOUSEMOVE = 0x0200;
        internal const int WM_LBUTTONDOWN = 0x0201;
        internal const int WM_LBUTTONUP = 0x0202;
        internal const int WM_RBUTTONDOWN = 0x0204;
        internal const int WM_RBUTTONUP = 0x0205;
        internal const int WM_MOUSEWHEEL = 0x020A;

        internal const uint AW_HIDE = 0x00010000;
        internal const uint AW_CENTER = 0x00000010;

        internal const int ROLE_SYSTEM_WINDOW = 9;
        internal const int ROLE_SYSTEM_MENUPOPUP = 11;
        internal const int ROLE_SYSTEM_MENUITEM = 12;

        internal const int SM_SWAPBUTTON = 23;
        internal const int SM_CXDOUBLECLK = 36;
        internal const int SM_CYDOUBLECLK = 37;
        internal const int SM_CXDRAG = 68;
        internal const int SM_CYDRAG = 69;

        internal const uint WINEVENT_OUTOFCONTEXT = 0x0000;
        internal const uint EVENT_OBJECT_SHOW = 0x8002;
        internal const uint EVENT_OBJECT_FOCUS = 0x8005;
        internal const uint EVENT_OBJECT_SELECTION = 0x8006;
        internal const uint EVENT_OBJECT_STATECHANGE = 0x800A;
        internal const uint EVENT_OBJECT_VALUECHANGE = 0x800E;

        #endregion

        #region Structures

        internal enum HookType : int
        {
            WH_JOURNALRECORD = 0,
            WH_KEYBOARD_LL = 13,
            WH_MOUSE_LL = 14
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct POINT
        {
            internal int x;
            internal int y;

            internal POINT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct RECT
        {
            internal int left;
            internal int top;
            internal int right;
            internal int bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct MSG
        {
            internal IntPtr hwnd;
            internal int message;
            internal IntPtr wParam;
            internal IntPtr lParam;
            internal uint time;
            internal POINT pt;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct MSLLHOOKSTRUCT
        {
            internal POINT pt;
            internal int mouseData;
            internal int flags;
            internal int time;
            internal IntPtr dwExtraInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal class KBDLLHOOKCLASS
        {
            internal int vkCode;
            internal int scanCode;
            internal int flags;
            internal int time;
            internal IntPtr dwExtraInfo;
        }

        #endregion

        #region Callbacks

        internal delegate IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam);

        internal delegate bool Win32Callback(IntPtr hWnd, IntPtr lParam);

        internal delegate void WinEventProc(IntPtr hWinEventHook, uint eventType, IntPtr hwnd, int idObject, int idChild, uint dwEventThread, uint dwmsEventTime);

        #endregion

        /// <summary>
        /// Moves the cursor to the given point of the screen.
        /// </summary>
        internal static bool SetAbsoluteCursorPos(int x, int y)
        {
            return SetCursorPos(x, y);
        }
    }
}
