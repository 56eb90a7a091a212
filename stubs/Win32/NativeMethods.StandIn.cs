// Stand-in for Windows (user32, kernel32, oleacc): managed bodies of the functions NativeMethods.Win32.cs
// declares, answering over the described desktop of StandInDesktop. A handle of one of RPF's own forms
// (Control.FromHandle) is answered by that form. Compiled into RPF instead of NativeMethods.Win32.cs where
// Windows is missing (UseWin32 false).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Accessibility;
using StandInDesktop;

namespace MS.RecordPlaybackFramework.RpfNativeCollector
{
    internal static partial class NativeMethods
    {
        #region Stand-in data

        private const int E_FAIL = unchecked((int)0x80004005);
        private const int OBJID_WINDOW = 0;
        private static readonly List<string> _registeredMessages = new List<string>();
        private static readonly Dictionary<IntPtr, IntPtr> _allocations = new Dictionary<IntPtr, IntPtr>();

        private static Desktop CurrentDesktop
        {
            get { return Desktop.Current; }
        }

        private static DesktopWindow DesktopWindowOf(IntPtr hWnd)
        {
            return CurrentDesktop.FindWindow(hWnd);
        }

        /// <summary>One of RPF's own forms or controls, or null.</summary>
        private static Control OwnControl(IntPtr hWnd)
        {
            if (IntPtr.Zero == hWnd || null != DesktopWindowOf(hWnd))
            {
                return null;
            }
            Control control = Control.FromHandle(hWnd);
            return null == control || control.IsDisposed ? null : control;
        }

        private static T OnControlThread<T>(Control control, Func<T> call)
        {
            return control.InvokeRequired ? (T)control.Invoke(call) : call();
        }

        #endregion

        #region user32: hooks and messages

        internal static IntPtr SetWindowsHookEx(HookType hookType, HookProc lpfn, IntPtr hMod, uint dwThreadId)
        {
            return CurrentDesktop.Input.AddHook((int)hookType, delegate(InputEvent inputEvent)
            {
                object hookStruct;
                if (HookType.WH_MOUSE_LL == hookType)
                {
                    MSLLHOOKSTRUCT mouse = new MSLLHOOKSTRUCT();
                    mouse.pt = new POINT(inputEvent.X, inputEvent.Y);
                    mouse.mouseData = inputEvent.MouseData;
                    mouse.time = Environment.TickCount;
                    hookStruct = mouse;
                }
                else
                {
                    KBDLLHOOKCLASS keyboard = new KBDLLHOOKCLASS();
                    keyboard.vkCode = inputEvent.VirtualKey;
                    keyboard.time = Environment.TickCount;
                    hookStruct = keyboard;
                }

                IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(hookStruct));
                try
                {
                    Marshal.StructureToPtr(hookStruct, lParam, false);
                    lpfn(0, new IntPtr(inputEvent.Message), lParam);
                }
                finally
                {
                    Marshal.FreeHGlobal(lParam);
                }
            });
        }

        internal static bool UnhookWindowsHookEx(IntPtr hhk)
        {
            return CurrentDesktop.Input.RemoveHook(hhk);
        }

        internal static IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam)
        {
            // every hook is called by the input device itself: there is no chain to go on with
            return IntPtr.Zero;
        }

        internal static IntPtr SetWinEventHook(uint eventMin, uint eventMax, IntPtr hmodWinEventProc, WinEventProc lpfnWinEventProc, uint idProcess, uint idThread, uint dwFlags)
        {
            IntPtr hook = IntPtr.Zero;
            hook = CurrentDesktop.Input.AddHook(InputEvent.WINEVENT, delegate(InputEvent inputEvent)
            {
                uint eventType = (uint)inputEvent.Message;
                if (eventMin <= eventType && eventType <= eventMax)
                {
                    lpfnWinEventProc(hook, eventType, inputEvent.Hwnd, inputEvent.IdObject, inputEvent.IdChild, GetCurrentThreadId(), (uint)Environment.TickCount);
                }
            });
            return hook;
        }

        internal static bool UnhookWinEvent(IntPtr hWinEventHook)
        {
            return CurrentDesktop.Input.RemoveHook(hWinEventHook);
        }

        internal static int GetMessage(out MSG lpMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax)
        {
            PostedMessage posted = MessageQueues.Get();
            lpMsg = new MSG();
            lpMsg.message = posted.Message;
            lpMsg.wParam = posted.WParam;
            lpMsg.lParam = posted.LParam;
            return WM_QUIT == posted.Message ? 0 : 1;
        }

        internal static bool TranslateMessage(ref MSG lpMsg)
        {
            // thread messages carry no keys to translate
            return false;
        }

        internal static IntPtr DispatchMessage(ref MSG lpMsg)
        {
            // thread messages have no window procedure to go to
            return IntPtr.Zero;
        }

        internal static bool PostThreadMessage(uint idThread, int msg, IntPtr wParam, IntPtr lParam)
        {
            return MessageQueues.Post(idThread, msg, wParam, lParam);
        }

        #endregion

        #region user32: windows

        internal static bool IsWindow(IntPtr hWnd)
        {
            return null != DesktopWindowOf(hWnd) || null != OwnControl(hWnd);
        }

        internal static bool IsWindowVisible(IntPtr hWnd)
        {
            DesktopWindow window = DesktopWindowOf(hWnd);
            if (null != window)
            {
                return window.Visible;
            }
            Control control = OwnControl(hWnd);
            return null != control && OnControlThread(control, () => control.Visible);
        }

        internal static IntPtr GetForegroundWindow()
        {
            DesktopWindow window = CurrentDesktop.Foreground;
            return null == window ? IntPtr.Zero : window.Handle;
        }

        internal static IntPtr GetDesktopWindow()
        {
            return CurrentDesktop.Root.Handle;
        }

        internal static IntPtr GetAncestor(IntPtr hWnd, uint gaFlags)
        {
            DesktopWindow window = DesktopWindowOf(hWnd);
            if (null != window)
            {
                return null == window.Parent ? IntPtr.Zero : window.Parent.Handle;
            }
            Control control = OwnControl(hWnd);
            if (null == control)
            {
                return IntPtr.Zero;
            }
            return OnControlThread(control, () => null == control.Parent ? GetDesktopWindow() : control.Parent.Handle);
        }

        internal static IntPtr GetParent(IntPtr hWnd)
        {
            IntPtr parent = GetAncestor(hWnd, GA_PARENT);
            return parent == GetDesktopWindow() ? IntPtr.Zero : parent;
        }

        internal static IntPtr GetWindow(IntPtr hWnd, uint uCmd)
        {
            DesktopWindow window = DesktopWindowOf(hWnd);
            if (GW_HWNDNEXT != uCmd || null == window || null == window.Parent)
            {
                return IntPtr.Zero;
            }
            // the next window below in z-order: the one before it in document order
            int index = window.Parent.Children.IndexOf(window);
            return 0 < index ? window.Parent.Children[index - 1].Handle : IntPtr.Zero;
        }

        internal static bool EnumChildWindows(IntPtr hWndParent, Win32Callback lpEnumFunc, ref IntPtr lParam)
        {
            DesktopWindow parent = DesktopWindowOf(hWndParent);
            return null != parent && EnumChildWindows(parent, lpEnumFunc, lParam);
        }

        private static bool EnumChildWindows(DesktopWindow parent, Win32Callback lpEnumFunc, IntPtr lParam)
        {
            foreach (DesktopWindow child in parent.Children)
            {
                if (!lpEnumFunc(child.Handle, lParam) || !EnumChildWindows(child, lpEnumFunc, lParam))
                {
                    return false;
                }
            }
            return true;
        }

        internal static int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount)
        {
            DesktopWindow window = DesktopWindowOf(hWnd);
            Control control = OwnControl(hWnd);
            return CopyText(null != window ? window.ClassName : null != control ? control.GetType().Name : null, lpClassName, nMaxCount);
        }

        internal static int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount)
        {
            DesktopWindow window = DesktopWindowOf(hWnd);
            Control control = OwnControl(hWnd);
            return CopyText(null != window ? window.Text : null != control ? OnControlThread(control, () => control.Text) : null, lpString, nMaxCount);
        }

        private static int CopyText(string text, StringBuilder buffer, int maxCount)
        {
            buffer.Length = 0;
            if (string.IsNullOrEmpty(text) || maxCount <= 0)
            {
                return 0;
            }
            buffer.Append(text.Length < maxCount ? text : text.Substring(0, maxCount - 1));
            return buffer.Length;
        }

        internal static int GetDlgCtrlID(IntPtr hWnd)
        {
            DesktopWindow window = DesktopWindowOf(hWnd);
            return null == window ? 0 : window.ControlId;
        }

        internal static bool GetWindowRect(IntPtr hWnd, ref RECT lpRect)
        {
            DesktopWindow window = DesktopWindowOf(hWnd);
            if (null != window)
            {
                lpRect.left = window.Rect.Left;
                lpRect.top = window.Rect.Top;
                lpRect.right = window.Rect.Right;
                lpRect.bottom = window.Rect.Bottom;
                return true;
            }
            Control control = OwnControl(hWnd);
            if (null == control)
            {
                return false;
            }
            System.Drawing.Rectangle bounds = OnControlThread(control, () => control is Form ? control.Bounds : control.RectangleToScreen(control.ClientRectangle));
            lpRect.left = bounds.Left;
            lpRect.top = bounds.Top;
            lpRect.right = bounds.Right;
            lpRect.bottom = bounds.Bottom;
            return true;
        }

        internal static bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags)
        {
            Form form = OwnControl(hWnd) as Form;
            if (null == form)
            {
                // the described desktop's windows do not move
                return false;
            }
            return OnControlThread(form, delegate()
            {
                form.TopMost = HWND_TOPMOST == hWndInsertAfter || form.TopMost;
                if (0 != (uFlags & SWP_NOSIZE))
                {
                    form.Location = new System.Drawing.Point(x, y);
                }
                else
                {
                    form.Bounds = new System.Drawing.Rectangle(x, y, cx, cy);
                }
                return true;
            });
        }

        internal static bool AnimateWindow(IntPtr hWnd, int dwTime, uint dwFlags)
        {
            Control control = OwnControl(hWnd);
            if (null == control)
            {
                return false;
            }
            return OnControlThread(control, delegate()
            {
                control.Visible = 0 == (dwFlags & AW_HIDE);
                return true;
            });
        }

        internal static uint GetWindowThreadProcessId(IntPtr hWnd, ref int lpdwProcessId)
        {
            DesktopWindow window = DesktopWindowOf(hWnd);
            if (null != window)
            {
                lpdwProcessId = window.ProcessId;
                return 1;
            }
            if (null != OwnControl(hWnd))
            {
                lpdwProcessId = Process.GetCurrentProcess().Id;
                return 1;
            }
            return 0;
        }

        internal static int RegisterWindowMessageA(string lpString)
        {
            lock (_registeredMessages)
            {
                int index = _registeredMessages.IndexOf(lpString);
                if (-1 == index)
                {
                    _registeredMessages.Add(lpString);
                    index = _registeredMessages.Count - 1;
                }
                return 0xC000 + index;
            }
        }

        /// <summary>
        /// Answers WM_GETCONTROLNAME: with no buffer, the size of the name in bytes; with a buffer, the name
        /// copied into it.
        /// </summary>
        internal static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            DesktopWindow window = DesktopWindowOf(hWnd);
            if (null == window || msg != RegisterWindowMessageA("WM_GETCONTROLNAME") || string.IsNullOrEmpty(window.ControlName))
            {
                return IntPtr.Zero;
            }
            byte[] name = Encoding.Unicode.GetBytes(window.ControlName + "\0");
            if (IntPtr.Zero == lParam)
            {
                return new IntPtr(name.Length);
            }
            Marshal.Copy(name, 0, lParam, Math.Min(name.Length, wParam.ToInt32()));
            return new IntPtr(1);
        }

        internal static IntPtr SendMessageTimeout(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, int fuFlags, int uTimeout, IntPtr lpdwResult)
        {
            // the described windows always answer in time
            return IsWindow(hWnd) ? new IntPtr(1) : IntPtr.Zero;
        }

        #endregion

        #region user32: input and metrics

        internal static short GetKeyState(int nVirtKey)
        {
            return (short)(CurrentDesktop.IsKeyDown(nVirtKey) ? 0x8000 : 0);
        }

        internal static short GetAsyncKeyState(int vKey)
        {
            // the described desktop keeps one key state, not one per thread
            return GetKeyState(vKey);
        }

        internal static int GetSystemMetrics(int nIndex)
        {
            switch (nIndex)
            {
                case SM_CXVIRTUALSCREEN:
                    return SystemInformation.VirtualScreen.Width;
                case SM_CYVIRTUALSCREEN:
                    return SystemInformation.VirtualScreen.Height;
                case SM_SWAPBUTTON:
                    return CurrentDesktop.SwapButtons ? 1 : 0;
                case SM_CXDOUBLECLK:
                case SM_CYDOUBLECLK:
                    return 4;
                case SM_CXDRAG:
                case SM_CYDRAG:
                    return 4;
            }
            return 0;
        }

        internal static uint GetDoubleClickTime()
        {
            return 500;
        }

        internal static bool GetCursorPos(out POINT lpPoint)
        {
            lpPoint = new POINT(CurrentDesktop.CursorX, CurrentDesktop.CursorY);
            return true;
        }

        internal static bool SetCursorPos(int x, int y)
        {
            CurrentDesktop.CursorX = x;
            CurrentDesktop.CursorY = y;
            return true;
        }

        #endregion

        #region kernel32

        internal static uint GetCurrentThreadId()
        {
            return MessageQueues.CurrentThreadId;
        }

        internal static IntPtr OpenProcess(int dwDesiredAccess, bool bInheritHandle, int dwProcessId)
        {
            // every described window lives in this process's memory
            return new IntPtr(-1);
        }

        internal static bool CloseHandle(IntPtr hObject)
        {
            return true;
        }

        internal static IntPtr VirtualAllocEx(IntPtr hProcess, IntPtr lpAddress, IntPtr dwSize, int flAllocationType, int flProtect)
        {
            IntPtr memory = Marshal.AllocHGlobal(dwSize);
            lock (_allocations)
            {
                _allocations[memory] = dwSize;
            }
            return memory;
        }

        internal static bool VirtualFreeEx(IntPtr hProcess, IntPtr lpAddress, IntPtr dwSize, int dwFreeType)
        {
            lock (_allocations)
            {
                if (!_allocations.Remove(lpAddress))
                {
                    return false;
                }
            }
            Marshal.FreeHGlobal(lpAddress);
            return true;
        }

        internal static bool ReadProcessMemory(IntPtr hProcess, IntPtr lpBaseAddress, byte[] lpBuffer, IntPtr dwSize, IntPtr lpNumberOfBytesRead)
        {
            lock (_allocations)
            {
                IntPtr size;
                if (!_allocations.TryGetValue(lpBaseAddress, out size) || size.ToInt64() < dwSize.ToInt64())
                {
                    return false;
                }
            }
            Marshal.Copy(lpBaseAddress, lpBuffer, 0, dwSize.ToInt32());
            return true;
        }

        internal static bool AllocConsole()
        {
            // the process's console is its standard output
            return true;
        }

        internal static bool FreeConsole()
        {
            return true;
        }

        #endregion

        #region oleacc

        internal static int AccessibleObjectFromPoint(POINT ptScreen, ref IAccessible ppacc, ref object pvarChild)
        {
            DesktopElement element = CurrentDesktop.ElementFromPoint(ptScreen.x, ptScreen.y);
            if (null == element)
            {
                return E_FAIL;
            }
            ppacc = element;
            pvarChild = 0;
            return 0;
        }

        internal static int AccessibleObjectFromWindow(IntPtr hwnd, int dwObjectID, ref Guid riid, ref IAccessible ppvObject)
        {
            DesktopWindow window = DesktopWindowOf(hwnd);
            if (null == window)
            {
                return E_FAIL;
            }
            ppvObject = window.Accessible;
            return 0;
        }

        internal static int AccessibleObjectFromEvent(IntPtr hwnd, int dwObjectID, int dwChildID, out IAccessible ppacc, out object pvarChild)
        {
            DesktopWindow window = DesktopWindowOf(hwnd);
            ppacc = null == window ? null : OBJID_WINDOW == dwObjectID ? window.Accessible : CurrentDesktop.FindElement(dwChildID);
            pvarChild = 0;
            return null == ppacc ? E_FAIL : 0;
        }

        internal static uint WindowFromAccessibleObject(IAccessible pacc, ref IntPtr phwnd)
        {
            DesktopElement element = pacc as DesktopElement;
            if (null == element)
            {
                return unchecked((uint)E_FAIL);
            }
            phwnd = element.Window.Handle;
            return 0;
        }

        /// <summary>
        /// The role's English text, as RPF's own role table names it.
        /// </summary>
        internal static uint GetRoleText(int dwRole, StringBuilder lpszRole, uint cchRoleMax)
        {
            MethodInfo convertRoleToString = typeof(MsaaElementInfo).GetMethod("ConvertRoleToString", BindingFlags.NonPublic | BindingFlags.Static);
            return (uint)CopyText((string)convertRoleToString.Invoke(null, new object[] { dwRole }), lpszRole, (int)cchRoleMax);
        }

        #endregion
    }
}
