/*
 * Holds the localized display names for recorded actions, plus two plain data carriers used by the
 * collector. ActionString is a static cache, and LoadActionStrings must run before its properties
 * are read. Every property returns its backing field, which stays null until then. ListenerRawInfo
 * packs one raw notification, either from a WinEvents callback or from a window hook. Its _type
 * tells which constructor filled it, and so which fields carry data. PressedKeyInfo pairs a key's
 * text with whether it is printable.
 */
using System;
using System.Text;
using System.Globalization;
using System.Resources;
using System.Threading;
using System.Reflection;


namespace MS.RecordPlaybackFramework.RpfNativeCollector
{
    /// <summary>
    /// Static-only holder: the private constructor blocks instances, and all state is shared across
    /// the process.
    /// </summary>
    internal sealed class ActionString
    {
        #region Constructors

        // Prevent instantiation.
        private ActionString() { }

        #endregion

        #region Member data

        /// <summary>
        /// Set once the strings are read, so later LoadActionStrings calls return without touching
        /// the resources again; it is never reset, so the culture seen on the first load stays in
        /// effect.
        /// </summary>
        static bool _stringLoaded;

        /// <summary>
        /// Labels for raw mouse and keyboard input, each filled from the resource key of the same
        /// name.
        /// </summary>
        static string _leftButtonDown;
        static string _leftButtonUp;
        static string _leftButtonDoubleClick;
        static string _mouseMove;
        static string _mouseWheel;
        static string _rightButtonDown;
        static string _rightButtonUp;
        static string _keyDown;
        static string _keyUp;

        /// <summary>
        /// Labels for higher-level UI actions, filled the same way.
        /// </summary>
        static string _focusChange;
        static string _acquireFocus;
        static string _expand;
        static string _collapse;
        static string _select;
        static string _changeValue;
        static string _windowOpened;
        static string _startDragging;
        static string _stopDragging;
        static string _verify;

        #endregion

        #region Properties

        /// <summary>
        /// Returns null until LoadActionStrings has run; the same holds for every property below.
        /// </summary>
        internal static string LeftButtonDown
        {
            get
            {
                return _leftButtonDown;
            }
        }

        internal static string LeftButtonUp
        {
            get
            {
                return _leftButtonUp;
            }
        }

        internal static string LeftButtonDoubleClick
        {
            get
            {
                return _leftButtonDoubleClick;
            }
        }

        internal static string MouseMove
        {
            get
            {
                return _mouseMove;
            }
        }

        internal static string MouseWheel
        {
            get
            {
                return _mouseWheel;
            }
        }

        internal static string RightButtonDown
        {
            get
            {
                return _rightButtonDown;
            }
        }

        internal static string RightButtonUp
        {
            get
            {
                return _rightButtonUp;
            }
        }

        internal static string KeyDown
        {
            get
            {
                return _keyDown;
            }
        }

        internal static string KeyUp
        {
            get
            {
                return _keyUp;
            }
        }

        internal static string FocusChange
        {
            get
            {
                return _focusChange;
            }
        }
        internal static string AcquireFocus
        {
            get
            {
                return _acquireFocus;
            }
        }
        internal static string Expand
        {
            get
            {
                return _expand;
            }
        }
        internal static string Collapse
        {
            get
            {
                return _collapse;
            }
        }
        internal static string Select
        {
            get
            {
                return _select;
            }
        }
        internal static string ChangeValue
        {
            get
            {
                return _changeValue;
            }
        }
        internal static string WindowOpened
        {
            get
            {
                return _windowOpened;
            }
        }
        internal static string StartDragging
        {
            get
            {
                return _startDragging;
            }
        }
        internal static string StopDragging
        {
            get
            {
                return _stopDragging;
            }
        }
        internal static string Verify
        {
            get
            {
                return _verify;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Reads each label from the RPF.RpfMain resources of this assembly, using the calling
        /// thread's current UI culture; the ResourceManager falls back through parent cultures to
        /// the neutral resources, and a key with no entry anywhere yields null for that label.
        /// </summary>
        internal static void LoadActionStrings()
        {
            if (_stringLoaded)
                return;

            ResourceManager rm = new ResourceManager("RPF.RpfMain", Assembly.GetExecutingAssembly());

            CultureInfo ci = Thread.CurrentThread.CurrentUICulture;

            _leftButtonDown = rm.GetString("LeftButtonDown", ci);
            _leftButtonUp = rm.GetString("LeftButtonUp", ci);
            _leftButtonDoubleClick = rm.GetString("LeftButtonDoubleClick", ci);
            _mouseMove = rm.GetString("MouseMove", ci);
            _mouseWheel = rm.GetString("MouseWheel", ci);
            _rightButtonDown = rm.GetString("RightButtonDown", ci);
            _rightButtonUp = rm.GetString("RightButtonUp", ci);
            _keyDown = rm.GetString("KeyDown", ci);
            _keyUp = rm.GetString("KeyUp", ci);

            _focusChange = rm.GetString("FocusChange", ci);
            _acquireFocus = rm.GetString("AcquireFocus", ci);
            _expand = rm.GetString("Expand", ci);
            _collapse = rm.GetString("Collapse", ci);
            _select = rm.GetString("Select", ci);
            _changeValue = rm.GetString("ChangeValue", ci);
            _windowOpened = rm.GetString("WindowOpened", ci);
            _startDragging = rm.GetString("StartDragging", ci);
            _stopDragging = rm.GetString("StopDragging", ci);
            _verify = rm.GetString("Verify", ci);

            // Set only after all lookups finish, so an exception from the resource manager leaves
            // the flag false and the next call tries again.
            _stringLoaded = true;
        }


        #endregion
    }
    #region class ListenerRawInfo
    /// <summary>
    /// Raw event record whose meaningful fields depend on _type.
    /// </summary>
    internal class ListenerRawInfo
    {
        /// <summary>
        /// Tells which constructor built this record: FromWinEventsThread fills the accessibility
        /// fields, FromWindowHookThread the hook fields.
        /// </summary>
        internal ListenerRawInfoType _type;

        internal int _accEvent;
        internal IntPtr _hwnd;
        internal int _idObject;
        internal int _idChild;

        internal NativeMethods.HookType _hookType;
        internal bool _mouseButtonsSwapped;
        internal int _mouseDataForMouseWheel;

        internal long _messageId;
        internal NativeMethods.POINT _win32Pt;
        internal char _virtualCode;
        internal UInt32 _scanCode;

        internal bool _recordMovingMouse;

        /// <summary>
        /// Used for WinEvent notifications: keeps the event id, window and object and child ids,
        /// and leaves the hook data at defaults with a zeroed point.
        /// </summary>
        internal ListenerRawInfo(int accEvent, IntPtr hwnd, int idObject, int idChild)
        {
            this._type = ListenerRawInfoType.FromWinEventsThread;
            this._accEvent = accEvent;
            this._hwnd = hwnd;
            this._idObject = idObject;
            this._idChild = idChild;

            this._win32Pt = new NativeMethods.POINT();
            // Place holder
            this._hookType = NativeMethods.HookType.WH_JOURNALRECORD;
        }

        /// <summary>
        /// Used for window-hook notifications: stores the message, point, key codes and mouse
        /// state, and clears the window handle.
        /// </summary>
        internal ListenerRawInfo(
            long messageId,
            NativeMethods.POINT win32Pt,
            char virtualCode,
            UInt32 scanCode,
            int mouseDataForMouseWheel,
            bool mouseButtonsSwapped,
            bool recordMovingMouse,
            NativeMethods.HookType hookType
            )
        {
            this._type = ListenerRawInfoType.FromWindowHookThread;
            this._recordMovingMouse = recordMovingMouse;
            this._mouseButtonsSwapped = mouseButtonsSwapped;
            this._messageId = messageId;
            this._win32Pt = win32Pt;
            this._virtualCode = virtualCode;
            this._scanCode = scanCode;
            this._hookType = hookType;
            this._mouseDataForMouseWheel = mouseDataForMouseWheel;
            // The chained assignment copies _idChild, still at its default of 0, into _idObject
            // and _accEvent, so all three read 0.
            _accEvent = this._idObject = this._idChild;
            this._hwnd = IntPtr.Zero;
        }
    }
    #endregion

    /// <summary>
    /// Pairs a key's text with a flag telling whether it is printable.
    /// </summary>
    internal class PressedKeyInfo
    {
        internal string _key;
        internal bool _isPrintable;
        internal PressedKeyInfo(string key, bool isPrintable)
        {
            this._key = key;
            this._isPrintable = isPrintable;
        }
    }
}
