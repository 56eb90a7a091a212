using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Accessibility;
using MS.RecordPlaybackFramework.Extensions;
using Point = MS.RecordPlaybackFramework.Extensions.Point;

namespace MS.RecordPlaybackFramework.RpfNativeCollector
{
    /// <summary>
    /// The recording engine of the native collector: hooks the mouse, the keyboard and the WinEvents,
    /// turns what they report into RecordedSteps and hands each to the recorder.
    /// </summary>
    internal class Listener : IDisposable
    {
        #region Member data

        // The element that had the focus last, as the focus WinEvents report it (MsaaElementInfo.FromLastFocusedElement)
        internal static IntPtr _lastFocusedHwnd;
        internal static IAccessible _lastFocusedPAcc;
        internal static object _lastFocusedChildId;

        private const int OBJID_WINDOW = 0;

        private AddStepHandler _addStep;
        private NativeCollectorRecordingOptions _recordingOptions;
        private long _sortingKey;
        private bool _disposed;

        // hook thread
        private Thread _hookThread;
        private uint _hookThreadId;
        private ManualResetEvent _hooksInstalled;
        private NativeMethods.HookProc _mouseHookProc;
        private NativeMethods.HookProc _keyboardHookProc;
        private NativeMethods.WinEventProc _winEventProc;
        private bool _hooksFailed;
        private bool _leftButtonDown;

        // processing thread
        private Thread _processingThread;
        private Queue _rawInfos = new Queue();
        private AutoResetEvent _rawInfoQueued = new AutoResetEvent(false);
        private volatile bool _keepProcessing;

        // mouse state seen by the processing
        private NativeMethods.POINT _leftDownPoint;
        private DateTime _leftDownTime;
        private bool _leftDownCanDoubleClick;
        private bool _leftIsDown;
        private bool _dragging;

        #endregion

        /// <summary>
        /// A raw info with the time it happened and the key modifiers held then.
        /// </summary>
        private class QueuedRawInfo
        {
            internal ListenerRawInfo _rawInfo;
            internal string _keyModifiers;
            internal DateTime _time = DateTime.Now;

            internal QueuedRawInfo(ListenerRawInfo rawInfo, string keyModifiers)
            {
                _rawInfo = rawInfo;
                _keyModifiers = keyModifiers;
            }
        }

        #region Constructor/Disposal

        internal Listener(AddStepHandler addStep)
        {
            _addStep = addStep;
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                StopRecording();
                _rawInfoQueued.Close();
                GC.SuppressFinalize(this);
            }
        }

        #endregion

        #region Start/Stop

        /// <summary>
        /// Installs the hooks on a thread of their own and starts turning what they report into steps.
        /// </summary>
        internal void StartRecording(int[] targetProcessIds)
        {
            ActionString.LoadActionStrings();
            _recordingOptions = NativeCollector._recordingOptions;
            _leftButtonDown = _leftIsDown = _dragging = _leftDownCanDoubleClick = false;

            MsaaElementInfo.StartWindowFromAccessibleObjectThread();

            _keepProcessing = true;
            _processingThread = new Thread(new ThreadStart(ProcessingThread));
            _processingThread.SetApartmentState(ApartmentState.STA);
            _processingThread.Start();

            _hooksInstalled = new ManualResetEvent(false);
            _hookThread = new Thread(new ThreadStart(HookThread));
            _hookThread.SetApartmentState(ApartmentState.STA);
            _hookThread.Start();
            _hooksInstalled.WaitOne();
            _hooksInstalled.Close();

            if (_hooksFailed)
            {
                StopRecording();
                throw new WindowHookException("The mouse and keyboard hooks could not be installed");
            }
        }

        /// <summary>
        /// Ends the hook thread with WM_QUIT, processes what is queued, and stops.
        /// </summary>
        internal void StopRecording()
        {
            if (null != _hookThread)
            {
                while (!NativeMethods.PostThreadMessage(_hookThreadId, NativeMethods.WM_QUIT, IntPtr.Zero, IntPtr.Zero) && _hookThread.IsAlive)
                {
                    // the hook thread has no message queue until it calls GetMessage
                    Thread.Sleep(10);
                }
                _hookThread.Join();
                _hookThread = null;
            }

            if (null != _processingThread)
            {
                _keepProcessing = false;
                _rawInfoQueued.Set();
                _processingThread.Join();
                _processingThread = null;
            }

            MsaaElementInfo.StopWindowFromAccessibleObjectThread();
        }

        #endregion

        #region Hook thread

        private void HookThread()
        {
            _hookThreadId = NativeMethods.GetCurrentThreadId();

            _mouseHookProc = new NativeMethods.HookProc(MouseHookProc);
            _keyboardHookProc = new NativeMethods.HookProc(KeyboardHookProc);
            _winEventProc = new NativeMethods.WinEventProc(WinEventProc);

            IntPtr hInstance = Marshal.GetHINSTANCE(Assembly.GetExecutingAssembly().GetModules()[0]);
            IntPtr mouseHook = NativeMethods.SetWindowsHookEx(NativeMethods.HookType.WH_MOUSE_LL, _mouseHookProc, hInstance, 0);
            IntPtr keyboardHook = NativeMethods.SetWindowsHookEx(NativeMethods.HookType.WH_KEYBOARD_LL, _keyboardHookProc, hInstance, 0);
            IntPtr winEventHook = NativeMethods.SetWinEventHook(
                NativeMethods.EVENT_OBJECT_SHOW, NativeMethods.EVENT_OBJECT_VALUECHANGE, IntPtr.Zero, _winEventProc, 0, 0, NativeMethods.WINEVENT_OUTOFCONTEXT);
            _hooksFailed = IntPtr.Zero == mouseHook || IntPtr.Zero == keyboardHook;
            _hooksInstalled.Set();

            NativeMethods.MSG message;
            int bRet;
            while (0 != (bRet = NativeMethods.GetMessage(out message, IntPtr.Zero, 0, 0)))
            {
                if (-1 == bRet)
                {
                    break;
                }
                NativeMethods.TranslateMessage(ref message);
                NativeMethods.DispatchMessage(ref message);
            }

            NativeMethods.UnhookWindowsHookEx(mouseHook);
            NativeMethods.UnhookWindowsHookEx(keyboardHook);
            NativeMethods.UnhookWinEvent(winEventHook);
        }

        private IntPtr MouseHookProc(int code, IntPtr wParam, IntPtr lParam)
        {
            if (code >= 0)
            {
                NativeMethods.MSLLHOOKSTRUCT hookStruct = (NativeMethods.MSLLHOOKSTRUCT)
                    Marshal.PtrToStructure(lParam, typeof(NativeMethods.MSLLHOOKSTRUCT));
                long messageId = wParam.ToInt64();
                // the left button as the processing counts it: swapped buttons are turned back unless the physical ones are asked for
                bool swapped = 0 != NativeMethods.GetSystemMetrics(NativeMethods.SM_SWAPBUTTON) && !_recordingOptions.RecordPhysicalMouseButtons;

                if ((swapped ? NativeMethods.WM_RBUTTONDOWN : NativeMethods.WM_LBUTTONDOWN) == messageId)
                {
                    _leftButtonDown = true;
                }
                else if ((swapped ? NativeMethods.WM_RBUTTONUP : NativeMethods.WM_LBUTTONUP) == messageId)
                {
                    _leftButtonDown = false;
                }

                // Only the moves the processing mode asks for are queued: while the left button is down
                if (NativeMethods.WM_MOUSEMOVE != messageId || _leftButtonDown)
                {
                    Enqueue(new ListenerRawInfo(
                        messageId,
                        hookStruct.pt,
                        '\0',
                        0,
                        hookStruct.mouseData >> 16,
                        0 != NativeMethods.GetSystemMetrics(NativeMethods.SM_SWAPBUTTON),
                        _leftButtonDown,
                        NativeMethods.HookType.WH_MOUSE_LL));
                }
            }
            return NativeMethods.CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
        }

        private IntPtr KeyboardHookProc(int code, IntPtr wParam, IntPtr lParam)
        {
            if (code >= 0)
            {
                NativeMethods.KBDLLHOOKCLASS hookStruct = (NativeMethods.KBDLLHOOKCLASS)
                    Marshal.PtrToStructure(lParam, typeof(NativeMethods.KBDLLHOOKCLASS));
                NativeMethods.POINT cursor;
                NativeMethods.GetCursorPos(out cursor);

                Enqueue(new ListenerRawInfo(
                    wParam.ToInt64(),
                    cursor,
                    (char)hookStruct.vkCode,
                    (uint)hookStruct.scanCode,
                    0,
                    false,
                    false,
                    NativeMethods.HookType.WH_KEYBOARD_LL));
            }
            return NativeMethods.CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
        }

        private void WinEventProc(IntPtr hWinEventHook, uint eventType, IntPtr hwnd, int idObject, int idChild, uint dwEventThread, uint dwmsEventTime)
        {
            if (NativeMethods.EVENT_OBJECT_FOCUS == eventType
                || NativeMethods.EVENT_OBJECT_SELECTION == eventType
                || NativeMethods.EVENT_OBJECT_STATECHANGE == eventType
                || NativeMethods.EVENT_OBJECT_VALUECHANGE == eventType
                || (NativeMethods.EVENT_OBJECT_SHOW == eventType && OBJID_WINDOW == idObject))
            {
                Enqueue(new ListenerRawInfo((int)eventType, hwnd, idObject, idChild));
            }
        }

        private void Enqueue(ListenerRawInfo rawInfo)
        {
            QueuedRawInfo queued = new QueuedRawInfo(rawInfo, CurrentKeyModifiers());
            lock (_rawInfos.SyncRoot)
            {
                _rawInfos.Enqueue(queued);
            }
            _rawInfoQueued.Set();
        }

        /// <summary>
        /// The modifier keys held now, joined by "+".
        /// </summary>
        private static string CurrentKeyModifiers()
        {
            string modifiers = string.Empty;
            if (IsKeyDown(Keys.ControlKey))
            {
                modifiers = "Ctrl";
            }
            if (IsKeyDown(Keys.Menu))
            {
                modifiers += (0 < modifiers.Length ? "+" : "") + "Alt";
            }
            if (IsKeyDown(Keys.ShiftKey))
            {
                modifiers += (0 < modifiers.Length ? "+" : "") + "Shift";
            }
            if (IsKeyDown(Keys.LWin) || IsKeyDown(Keys.RWin))
            {
                modifiers += (0 < modifiers.Length ? "+" : "") + "Win";
            }
            return modifiers;
        }

        private static bool IsKeyDown(Keys key)
        {
            return 0 != (NativeMethods.GetAsyncKeyState((int)key) & 0x8000);
        }

        #endregion

        #region Processing

        private void ProcessingThread()
        {
            while (true)
            {
                QueuedRawInfo queued = null;
                lock (_rawInfos.SyncRoot)
                {
                    if (0 < _rawInfos.Count)
                    {
                        queued = (QueuedRawInfo)_rawInfos.Dequeue();
                    }
                }

                if (null == queued)
                {
                    if (!_keepProcessing)
                    {
                        break;
                    }
                    _rawInfoQueued.WaitOne();
                    continue;
                }

                try
                {
                    if (ListenerRawInfoType.FromWinEventsThread == queued._rawInfo._type)
                    {
                        ProcessWinEvent(queued._rawInfo);
                    }
                    else if (NativeMethods.HookType.WH_MOUSE_LL == queued._rawInfo._hookType)
                    {
                        ProcessMouse(queued._rawInfo, queued._keyModifiers, queued._time);
                    }
                    else
                    {
                        ProcessKey(queued._rawInfo, queued._keyModifiers);
                    }
                }
                catch (COMException)
                {
                    // the element went away while it was read
                }
                catch (InvalidOperationException)
                {
                    // the element went away while it was read
                }
            }
        }

        private void ProcessMouse(ListenerRawInfo rawInfo, string keyModifiers, DateTime now)
        {
            long messageId = rawInfo._messageId;

            // The hook reports the physical buttons: unless those are asked for, swapped buttons are turned back
            if (rawInfo._mouseButtonsSwapped && !_recordingOptions.RecordPhysicalMouseButtons)
            {
                if (NativeMethods.WM_LBUTTONDOWN == messageId) messageId = NativeMethods.WM_RBUTTONDOWN;
                else if (NativeMethods.WM_LBUTTONUP == messageId) messageId = NativeMethods.WM_RBUTTONUP;
                else if (NativeMethods.WM_RBUTTONDOWN == messageId) messageId = NativeMethods.WM_LBUTTONDOWN;
                else if (NativeMethods.WM_RBUTTONUP == messageId) messageId = NativeMethods.WM_LBUTTONUP;
            }

            NativeMethods.POINT pt = rawInfo._win32Pt;
            switch (messageId)
            {
                case NativeMethods.WM_LBUTTONDOWN:
                {
                    bool doubleClick = _recordingOptions.UnderstandDoubleClick
                        && _leftDownCanDoubleClick
                        && (now - _leftDownTime).TotalMilliseconds <= NativeMethods.GetDoubleClickTime()
                        && Math.Abs(pt.x - _leftDownPoint.x) <= NativeMethods.GetSystemMetrics(NativeMethods.SM_CXDOUBLECLK) / 2
                        && Math.Abs(pt.y - _leftDownPoint.y) <= NativeMethods.GetSystemMetrics(NativeMethods.SM_CYDOUBLECLK) / 2;

                    _leftIsDown = true;
                    _dragging = false;
                    _leftDownPoint = pt;
                    _leftDownTime = now;
                    _leftDownCanDoubleClick = !doubleClick;

                    if (doubleClick)
                    {
                        RecordMouseStep(ActionString.LeftButtonDoubleClick, pt, keyModifiers, null);
                    }
                    else if (_recordingOptions.RecordLeftButtonDown)
                    {
                        RecordMouseStep(ActionString.LeftButtonDown, pt, keyModifiers, null);
                    }
                    break;
                }
                case NativeMethods.WM_LBUTTONUP:
                {
                    if (_dragging)
                    {
                        RecordMouseStep(ActionString.StopDragging, pt, keyModifiers, null);
                    }
                    else if (_recordingOptions.RecordLeftButtonUp)
                    {
                        RecordMouseStep(ActionString.LeftButtonUp, pt, keyModifiers, null);
                    }
                    _leftIsDown = false;
                    _dragging = false;
                    break;
                }
                case NativeMethods.WM_RBUTTONDOWN:
                {
                    _leftDownCanDoubleClick = false;
                    if (_recordingOptions.RecordRightButtonDown)
                    {
                        RecordMouseStep(ActionString.RightButtonDown, pt, keyModifiers, null);
                    }
                    break;
                }
                case NativeMethods.WM_RBUTTONUP:
                {
                    if (_recordingOptions.RecordRightButtonUp)
                    {
                        RecordMouseStep(ActionString.RightButtonUp, pt, keyModifiers, null);
                    }
                    break;
                }
                case NativeMethods.WM_MOUSEWHEEL:
                {
                    if (_recordingOptions.RecordMouseWheel)
                    {
                        RecordMouseStep(ActionString.MouseWheel, pt, keyModifiers,
                            new string[] { rawInfo._mouseDataForMouseWheel.ToString(System.Globalization.CultureInfo.InvariantCulture) });
                    }
                    break;
                }
                case NativeMethods.WM_MOUSEMOVE:
                {
                    if (!rawInfo._recordMovingMouse || !_leftIsDown)
                    {
                        break;
                    }

                    if (_recordingOptions.UnderstandDragging && !_dragging
                        && (Math.Abs(pt.x - _leftDownPoint.x) > NativeMethods.GetSystemMetrics(NativeMethods.SM_CXDRAG)
                            || Math.Abs(pt.y - _leftDownPoint.y) > NativeMethods.GetSystemMetrics(NativeMethods.SM_CYDRAG)))
                    {
                        _dragging = true;
                        _leftDownCanDoubleClick = false;
                        RecordMouseStep(ActionString.StartDragging, _leftDownPoint, keyModifiers, null);
                    }

                    if (MouseMoveProcessingMode.LeftButtonDown == _recordingOptions.MouseMoveProcessingMode)
                    {
                        RecordMouseStep(ActionString.MouseMove, pt, keyModifiers, null);
                    }
                    break;
                }
            }
        }

        private void ProcessKey(ListenerRawInfo rawInfo, string keyModifiers)
        {
            bool keyDown = NativeMethods.WM_KEYDOWN == rawInfo._messageId || NativeMethods.WM_SYSKEYDOWN == rawInfo._messageId;
            if ((keyDown && !_recordingOptions.RecordKeyDown) || (!keyDown && !_recordingOptions.RecordKeyUp))
            {
                return;
            }

            Keys key = (Keys)rawInfo._virtualCode;
            if (IsModifierKey(key))
            {
                // The modifiers are recorded with the keys they modify
                return;
            }

            PressedKeyInfo pressedKey = PressedKey(key, keyModifiers);
            MsaaElementInfo element = MsaaElementInfo.FromLastFocusedElement(_recordingOptions.AccTechnology);
            if (null == element || IsOwnElement(element))
            {
                return;
            }

            RecordStep(element, keyDown ? ActionString.KeyDown : ActionString.KeyUp, new Point(), keyModifiers, new string[] { pressedKey._key });
        }

        private void ProcessWinEvent(ListenerRawInfo rawInfo)
        {
            IAccessible accessible;
            object childId;
            if (0 != NativeMethods.AccessibleObjectFromEvent(rawInfo._hwnd, rawInfo._idObject, rawInfo._idChild, out accessible, out childId)
                || null == accessible)
            {
                return;
            }

            uint accEvent = (uint)rawInfo._accEvent;
            if (NativeMethods.EVENT_OBJECT_FOCUS == accEvent)
            {
                _lastFocusedHwnd = rawInfo._hwnd;
                // the focused element as the technology recorded names it
                _lastFocusedPAcc = AccTechnology.UIA == _recordingOptions.AccTechnology ? (IAccessible)AccessibleUia.FocusedAccessibleUia() ?? accessible : accessible;
                _lastFocusedChildId = childId;
            }

            if (!_recordingOptions.RecordAllWinEvents)
            {
                return;
            }

            MsaaElementInfo element = new MsaaElementInfo(rawInfo._hwnd, accessible, childId);
            if (IsOwnElement(element))
            {
                return;
            }

            string actionName = null;
            switch (accEvent)
            {
                case NativeMethods.EVENT_OBJECT_FOCUS:
                    actionName = ActionString.FocusChange;
                    break;
                case NativeMethods.EVENT_OBJECT_SELECTION:
                    actionName = ActionString.Select;
                    break;
                case NativeMethods.EVENT_OBJECT_VALUECHANGE:
                    actionName = ActionString.ChangeValue;
                    break;
                case NativeMethods.EVENT_OBJECT_SHOW:
                    actionName = ActionString.WindowOpened;
                    break;
                case NativeMethods.EVENT_OBJECT_STATECHANGE:
                {
                    int state = element.UpdateMsaaState() ? (int)element._msaaState : 0;
                    if (0 != (state & MsaaElementInfo.STATE_SYSTEM_EXPANDED))
                    {
                        actionName = ActionString.Expand;
                    }
                    else if (0 != (state & MsaaElementInfo.STATE_SYSTEM_COLLAPSED))
                    {
                        actionName = ActionString.Collapse;
                    }
                    break;
                }
            }

            if (null != actionName)
            {
                RecordStep(element, actionName, new Point(), string.Empty, null);
            }
        }

        /// <summary>
        /// A step on the element under the point, with the point relative to the element's top-left.
        /// </summary>
        private void RecordMouseStep(string actionName, NativeMethods.POINT pt, string keyModifiers, string[] additionalInfo)
        {
            MsaaElementInfo element = MsaaElementInfo.FromPoint(pt.x, pt.y, _recordingOptions.AccTechnology);
            if (null == element || IsOwnElement(element))
            {
                return;
            }

            element.UpdateBoudingRectangle();
            Point coordinates = new Point(pt.x - element.BoundingRectangle.Left, pt.y - element.BoundingRectangle.Top);
            RecordStep(element, actionName, coordinates, keyModifiers, additionalInfo);
        }

        private void RecordStep(MsaaElementInfo element, string actionName, Point coordinates, string keyModifiers, string[] additionalInfo)
        {
            RecordedStep step = new RecordedStep(element, actionName, coordinates, DateTime.Now, keyModifiers, additionalInfo);
            step.SortingKey = ++_sortingKey;
            step.UpdateRecordedStep();

            if (_recordingOptions.TakeStepSnapshot)
            {
                step.SnapshotBuffer = Snapshot(step.BoundingRectForRawStep(), _recordingOptions.StepSnapshotSize);
            }

            if (UIAutomationExtensions.DebugMode)
            {
                UIAutomationExtensions.WriteDebugLine(ConsoleColor.Green, step.ActionName + " " + keyModifiers + " " + element.QueryId);
            }

            _addStep(step);
        }

        /// <summary>
        /// Steps on RPF's own windows are recorded only when the options ask for them.
        /// </summary>
        private bool IsOwnElement(MsaaElementInfo element)
        {
            return !_recordingOptions.RecordStepsAgainstRPF && RpfRecorder.CurrentProcessId == element.ProcessId();
        }

        #endregion

        #region Keys and snapshots

        private static bool IsModifierKey(Keys key)
        {
            switch (key)
            {
                case Keys.ShiftKey: case Keys.LShiftKey: case Keys.RShiftKey:
                case Keys.ControlKey: case Keys.LControlKey: case Keys.RControlKey:
                case Keys.Menu: case Keys.LMenu: case Keys.RMenu:
                case Keys.LWin: case Keys.RWin:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The key's text: the printable character, or the key's name in braces.
        /// </summary>
        private PressedKeyInfo PressedKey(Keys key, string keyModifiers)
        {
            if (key >= Keys.A && key <= Keys.Z)
            {
                string letter = ((char)key).ToString();
                return new PressedKeyInfo(-1 != keyModifiers.IndexOf("Shift", StringComparison.Ordinal) ? letter : letter.ToLowerInvariant(), true);
            }
            if (key >= Keys.D0 && key <= Keys.D9)
            {
                return new PressedKeyInfo(((char)key).ToString(), true);
            }
            if (key >= Keys.NumPad0 && key <= Keys.NumPad9)
            {
                return _recordingOptions.RecordNumpadSeparately
                    ? new PressedKeyInfo("{" + key.ToString().ToUpperInvariant() + "}", false)
                    : new PressedKeyInfo(((char)('0' + (key - Keys.NumPad0))).ToString(), true);
            }
            switch (key)
            {
                case Keys.Space: return new PressedKeyInfo(" ", true);
                case Keys.Back: return new PressedKeyInfo("{BACKSPACE}", false);
                case Keys.Return: return new PressedKeyInfo("{ENTER}", false);
                case Keys.Escape: return new PressedKeyInfo("{ESC}", false);
                case Keys.Next: return new PressedKeyInfo("{PGDN}", false);
                case Keys.Prior: return new PressedKeyInfo("{PGUP}", false);
            }
            return new PressedKeyInfo("{" + key.ToString().ToUpperInvariant() + "}", false);
        }

        /// <summary>
        /// A PNG of the screen's rectangle, scaled down into size when a size is given.
        /// </summary>
        private static byte[] Snapshot(Rect rect, Size size)
        {
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return null;
            }

            Size snapshotSize = new Size(rect.Width, rect.Height);
            if (!size.IsEmpty && (rect.Width > size.Width || rect.Height > size.Height))
            {
                double scale = Math.Min((double)size.Width / rect.Width, (double)size.Height / rect.Height);
                snapshotSize = new Size(Math.Max(1, (int)(rect.Width * scale)), Math.Max(1, (int)(rect.Height * scale)));
            }

            try
            {
                using (Bitmap screen = new Bitmap(rect.Width, rect.Height))
                using (Bitmap snapshot = new Bitmap(snapshotSize.Width, snapshotSize.Height))
                using (MemoryStream png = new MemoryStream())
                {
                    using (Graphics graphics = Graphics.FromImage(screen))
                    {
                        graphics.CopyFromScreen(rect.Left, rect.Top, 0, 0, screen.Size);
                    }
                    using (Graphics graphics = Graphics.FromImage(snapshot))
                    {
                        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        graphics.DrawImage(screen, 0, 0, snapshotSize.Width, snapshotSize.Height);
                    }
                    snapshot.Save(png, ImageFormat.Png);
                    return png.ToArray();
                }
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // no screen to copy from
                return null;
            }
        }

        #endregion
    }
}
