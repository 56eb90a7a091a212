// Stand-in for Windows (the mouse, the keyboard and the hooks): replays the described desktop's input
// script, in order, into the low-level mouse and keyboard hooks and the WinEvent hooks installed in this
// AppDomain. As on Windows, each hook runs on the thread that installed it, inside its message loop, and
// the device waits for the hooks to return before the next event.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;

namespace StandInDesktop
{
    /// <summary>
    /// One event of the input script, as a hook receives it.
    /// </summary>
    public sealed class InputEvent
    {
        public const int WH_KEYBOARD_LL = 13;
        public const int WH_MOUSE_LL = 14;
        public const int WINEVENT = -1;

        /// <summary>The kind of hook it goes to.</summary>
        public int HookKind;

        /// <summary>The window message (WM_MOUSEMOVE, WM_LBUTTONDOWN, WM_KEYDOWN, …) or the WinEvent.</summary>
        public int Message;

        public int X;
        public int Y;

        /// <summary>The wheel delta in the high word, as MSLLHOOKSTRUCT.mouseData.</summary>
        public int MouseData;

        public int VirtualKey;

        /// <summary>The window and the element (0 for the window's own object) a WinEvent is about.</summary>
        public IntPtr Hwnd;
        public int IdObject;
        public int IdChild;
    }

    /// <summary>
    /// The scripted mouse and keyboard: Move, Down, Up, Wheel, Key, Focus and Event elements of the
    /// desktop's Input, replayed with a pause between them once a hook is installed.
    /// </summary>
    public sealed class InputDevice
    {
        #region Member data

        private const int OBJID_WINDOW = 0;
        private const int OBJID_CLIENT = -4;
        private const int EVENT_OBJECT_SHOW = 0x8002;
        private const int EVENT_OBJECT_FOCUS = 0x8005;
        private const int EVENT_OBJECT_SELECTION = 0x8006;
        private const int EVENT_OBJECT_STATECHANGE = 0x800A;
        private const int EVENT_OBJECT_VALUECHANGE = 0x800E;
        private const int HookTimeout = 5000;

        private readonly Desktop _desktop;
        private readonly List<XmlElement> _script = new List<XmlElement>();
        private readonly int _pause;
        private readonly Dictionary<IntPtr, Hook> _hooks = new Dictionary<IntPtr, Hook>();
        private int _nextHook = 0x7000;
        private Thread _replayThread;

        private class Hook
        {
            internal int _kind;
            internal uint _threadId;
            internal Action<InputEvent> _procedure;
        }

        #endregion

        internal InputDevice(Desktop desktop, XmlElement input)
        {
            _desktop = desktop;
            _pause = null == input ? 0 : Desktop.Int(input, "pause", 50);
            if (null != input)
            {
                foreach (XmlNode node in input.ChildNodes)
                {
                    if (node is XmlElement)
                    {
                        _script.Add((XmlElement)node);
                    }
                }
            }
        }

        #region Hooks

        /// <summary>
        /// Installs a hook of the calling thread (WH_MOUSE_LL, WH_KEYBOARD_LL or WINEVENT) and starts the
        /// replay when none runs.
        /// </summary>
        public IntPtr AddHook(int kind, Action<InputEvent> procedure)
        {
            Hook hook = new Hook();
            hook._kind = kind;
            hook._threadId = MessageQueues.CurrentThreadId;
            hook._procedure = procedure;
            MessageQueues.CreateQueue(hook._threadId);

            lock (_hooks)
            {
                IntPtr handle = new IntPtr(_nextHook++);
                _hooks[handle] = hook;
                if (null == _replayThread && 0 < _script.Count)
                {
                    _replayThread = new Thread(Replay);
                    _replayThread.IsBackground = true;
                    _replayThread.Start();
                }
                return handle;
            }
        }

        /// <summary>Removes a hook; false when it is not installed.</summary>
        public bool RemoveHook(IntPtr handle)
        {
            lock (_hooks)
            {
                return _hooks.Remove(handle);
            }
        }

        /// <summary>
        /// Runs the hooks of the event's kind, each on its own thread, and waits until they have returned.
        /// </summary>
        private void Deliver(InputEvent inputEvent)
        {
            List<KeyValuePair<IntPtr, Hook>> hooks;
            lock (_hooks)
            {
                hooks = new List<KeyValuePair<IntPtr, Hook>>(_hooks);
            }

            List<ManualResetEvent> done = new List<ManualResetEvent>();
            foreach (KeyValuePair<IntPtr, Hook> pair in hooks)
            {
                if (pair.Value._kind != inputEvent.HookKind)
                {
                    continue;
                }
                IntPtr handle = pair.Key;
                Hook hook = pair.Value;
                ManualResetEvent returned = new ManualResetEvent(false);
                bool posted = MessageQueues.Post(hook._threadId, delegate()
                {
                    try
                    {
                        bool installed;
                        lock (_hooks)
                        {
                            installed = _hooks.ContainsKey(handle);
                        }
                        if (installed)
                        {
                            hook._procedure(inputEvent);
                        }
                    }
                    finally
                    {
                        returned.Set();
                    }
                });
                if (posted)
                {
                    done.Add(returned);
                }
            }
            foreach (ManualResetEvent returned in done)
            {
                returned.WaitOne(HookTimeout);
                returned.Close();
            }
        }

        #endregion

        #region Replay

        private void Replay()
        {
            // let the installing thread put in the rest of its hooks
            Thread.Sleep(Math.Max(_pause, 200));
            try
            {
                foreach (XmlElement step in _script)
                {
                    Play(step);
                    Thread.Sleep(_pause);
                }
            }
            finally
            {
                lock (_hooks)
                {
                    _replayThread = null;
                }
            }
        }

        private void Play(XmlElement step)
        {
            switch (step.Name)
            {
                case "Move":
                    _desktop.CursorX = Desktop.Int(step, "x", _desktop.CursorX);
                    _desktop.CursorY = Desktop.Int(step, "y", _desktop.CursorY);
                    Mouse(0x0200, 0);
                    break;
                case "Down":
                case "Up":
                    Button(step.GetAttribute("button"), "Down" == step.Name);
                    break;
                case "Wheel":
                    Mouse(0x020A, Desktop.Int(step, "delta", 120) << 16);
                    break;
                case "Key":
                    int virtualKey = Desktop.Int(step, "vk", 0);
                    if ("false" != step.GetAttribute("down"))
                    {
                        Key(virtualKey, true);
                    }
                    if ("true" != step.GetAttribute("down"))
                    {
                        Key(virtualKey, false);
                    }
                    break;
                case "Focus":
                    _desktop.Focused = _desktop.FindTarget(step.GetAttribute("target"));
                    WinEvent(EVENT_OBJECT_FOCUS, _desktop.Focused);
                    break;
                case "Event":
                    DesktopElement element = _desktop.FindTarget(step.GetAttribute("target"));
                    if (step.HasAttribute("state"))
                    {
                        element.State = Desktop.Int(step, "state", 0);
                    }
                    if (step.HasAttribute("value"))
                    {
                        element.Value = step.GetAttribute("value");
                    }
                    WinEvent(EventType(step.GetAttribute("type")), element);
                    break;
                default:
                    throw new XmlException("Unknown input event " + step.Name);
            }
        }

        private static int EventType(string type)
        {
            switch (type)
            {
                case "Show": return EVENT_OBJECT_SHOW;
                case "Focus": return EVENT_OBJECT_FOCUS;
                case "Selection": return EVENT_OBJECT_SELECTION;
                case "StateChange": return EVENT_OBJECT_STATECHANGE;
                case "ValueChange": return EVENT_OBJECT_VALUECHANGE;
            }
            throw new XmlException("Unknown WinEvent " + type);
        }

        private void Button(string button, bool down)
        {
            switch (button)
            {
                case "Right":
                    _desktop.SetKey(0x02, down);
                    Mouse(down ? 0x0204 : 0x0205, 0);
                    break;
                case "Middle":
                    _desktop.SetKey(0x04, down);
                    Mouse(down ? 0x0207 : 0x0208, 0);
                    break;
                default:
                    _desktop.SetKey(0x01, down);
                    Mouse(down ? 0x0201 : 0x0202, 0);
                    break;
            }
        }

        private void Mouse(int message, int mouseData)
        {
            InputEvent inputEvent = new InputEvent();
            inputEvent.HookKind = InputEvent.WH_MOUSE_LL;
            inputEvent.Message = message;
            inputEvent.X = _desktop.CursorX;
            inputEvent.Y = _desktop.CursorY;
            inputEvent.MouseData = mouseData;
            Deliver(inputEvent);
        }

        private void Key(int virtualKey, bool down)
        {
            InputEvent inputEvent = new InputEvent();
            inputEvent.HookKind = InputEvent.WH_KEYBOARD_LL;
            inputEvent.Message = down ? 0x0100 : 0x0101;
            inputEvent.VirtualKey = virtualKey;
            inputEvent.X = _desktop.CursorX;
            inputEvent.Y = _desktop.CursorY;
            // as on Windows, the hook sees the key state from before the key
            Deliver(inputEvent);
            _desktop.SetKey(virtualKey, down);
        }

        private void WinEvent(int eventType, DesktopElement element)
        {
            InputEvent inputEvent = new InputEvent();
            inputEvent.HookKind = InputEvent.WINEVENT;
            inputEvent.Message = eventType;
            inputEvent.Hwnd = element.Window.Handle;
            inputEvent.IdObject = element.IsWindow ? OBJID_WINDOW : OBJID_CLIENT;
            inputEvent.IdChild = element.IsWindow ? 0 : element.Id;
            Deliver(inputEvent);
        }

        #endregion
    }
}
