/*
 * Wraps one accessible element, an IAccessible plus a child id, and collects its MSAA or UIA
 * properties so that a recorder can describe it and build a single query string that finds it
 * again. Elements are created from a screen point, a window, the last focused element, or by
 * walking to parents, children, navigation targets and hit-test results. The Update methods then
 * fill cached fields. Each UpdateMsaaInfo call repeats the cheap reads, but reads the window,
 * class, name and state only once per instance. Most reads of the remote object go through the
 * Safe wrappers, which turn a fixed list of exceptions into null results plus a line in the
 * element's warning list. Window handles are found by climbing ancestors. When the calling thread
 * is refused with one specific error, the work is handed to a static STA helper thread through a
 * mutex and two events, which only happens between StartWindowFromAccessibleObjectThread and
 * StopWindowFromAccessibleObjectThread.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Threading;
using System.Collections.Specialized;
using Accessibility;
using MS.RecordPlaybackFramework.Extensions;
using System.Globalization;

namespace MS.RecordPlaybackFramework.RpfNativeCollector
{
    //-----------------------------------------------------------------------
    // MsaaElementInfo class - holds MSAA information about an MSAA element
    // Refer to MSAA SDK for more detailed information
    //-----------------------------------------------------------------------
    [Serializable]
    internal class MsaaElementInfo : IRpfElementInfo, IDisposable
    {
        /// <summary>
        /// Upper bound on ancestor steps for the window-handle climbs and for Ancestors. It is also
        /// baked into _errorHierarchyDepthString when the type initializes, so that text reads
        /// "Hierarchy depth exceeded "100" elements".
        /// </summary>
        [NonSerialized]
        internal const int MAX_HIERARCHY_DEPTH = 100;

        //HTML info related
        [NonSerialized]
        const string HTML_TAG = "HTML.";
        /// <summary>
        /// Attribute names that, placed after the HTML_TAG prefix, spell the same keys that
        /// GenerateSingleQueryId writes as literal text, such as HTML.Id and HTML.TagName.
        /// HTML_InnerText holds "IdInnerText", which is the spelling GenerateSingleQueryId writes
        /// for inner text.
        /// </summary>
        [NonSerialized]
        const string HTML_Id = "Id";
        [NonSerialized]
        const string HTML_InnerText = "IdInnerText";
        [NonSerialized]
        const string HTML_OuterText = "OuterText";
        [NonSerialized]
        const string HTML_InnerHTML = "InnerHTML";
        [NonSerialized]
        const string HTML_OuterHTML = "OuterHTML";
        [NonSerialized]
        const string HTML_TagName = "TagName";

        //MSAA roles
        internal const int ROLE_UNKNOWN = 0;
        /// <summary>
        /// Role numbers as returned by get_accRole. RoleConversionTable maps each of them to the
        /// English text used in query ids. ROLE_UNKNOWN (0) also serves as the "any role" value in
        /// Children.
        /// </summary>
        internal const int ROLE_SYSTEM_TITLEBAR = 1;
        internal const int ROLE_SYSTEM_MENUBAR = 2;
        internal const int ROLE_SYSTEM_SCROLLBAR = 3;
        internal const int ROLE_SYSTEM_GRIP = 4;
        internal const int ROLE_SYSTEM_SOUND = 5;
        internal const int ROLE_SYSTEM_CURSOR = 6;
        internal const int ROLE_SYSTEM_CARET = 7;
        internal const int ROLE_SYSTEM_ALERT = 8;
        internal const int ROLE_SYSTEM_WINDOW = 9;
        internal const int ROLE_SYSTEM_CLIENT = 10;
        internal const int ROLE_SYSTEM_MENUPOPUP = 11;
        internal const int ROLE_SYSTEM_MENUITEM = 12;
        internal const int ROLE_SYSTEM_TOOLTIP = 13;
        internal const int ROLE_SYSTEM_APPLICATION = 14;
        internal const int ROLE_SYSTEM_DOCUMENT = 15;
        internal const int ROLE_SYSTEM_PANE = 16;
        internal const int ROLE_SYSTEM_CHART = 17;
        internal const int ROLE_SYSTEM_DIALOG = 18;
        internal const int ROLE_SYSTEM_BORDER = 19;
        internal const int ROLE_SYSTEM_GROUPING = 20;
        internal const int ROLE_SYSTEM_SEPARATOR = 21;
        internal const int ROLE_SYSTEM_TOOLBAR = 22;
        internal const int ROLE_SYSTEM_STATUSBAR = 23;
        internal const int ROLE_SYSTEM_TABLE = 24;
        internal const int ROLE_SYSTEM_COLUMNHEADER = 25;
        internal const int ROLE_SYSTEM_ROWHEADER = 26;
        internal const int ROLE_SYSTEM_COLUMN = 27;
        internal const int ROLE_SYSTEM_ROW = 28;
        internal const int ROLE_SYSTEM_CELL = 29;
        internal const int ROLE_SYSTEM_LINK = 30;
        internal const int ROLE_SYSTEM_HELPBALLOON = 31;
        internal const int ROLE_SYSTEM_CHARACTER = 32;
        internal const int ROLE_SYSTEM_LIST = 33;
        internal const int ROLE_SYSTEM_LISTITEM = 34;
        internal const int ROLE_SYSTEM_OUTLINE = 35;
        internal const int ROLE_SYSTEM_OUTLINEITEM = 36;
        internal const int ROLE_SYSTEM_PAGETAB = 37;
        internal const int ROLE_SYSTEM_PROPERTYPAGE = 38;
        internal const int ROLE_SYSTEM_INDICATOR = 39;
        internal const int ROLE_SYSTEM_GRAPHIC = 40;
        internal const int ROLE_SYSTEM_STATICTEXT = 41;
        internal const int ROLE_SYSTEM_TEXT = 42;
        internal const int ROLE_SYSTEM_PUSHBUTTON = 43;
        internal const int ROLE_SYSTEM_CHECKBUTTON = 44;
        internal const int ROLE_SYSTEM_RADIOBUTTON = 45;
        internal const int ROLE_SYSTEM_COMBOBOX = 46;
        internal const int ROLE_SYSTEM_DROPLIST = 47;
        internal const int ROLE_SYSTEM_PROGRESSBAR = 48;
        internal const int ROLE_SYSTEM_DIAL = 49;
        internal const int ROLE_SYSTEM_HOTKEYFIELD = 50;
        internal const int ROLE_SYSTEM_SLIDER = 51;
        internal const int ROLE_SYSTEM_SPINBUTTON = 52;
        internal const int ROLE_SYSTEM_DIAGRAM = 53;
        internal const int ROLE_SYSTEM_ANIMATION = 54;
        internal const int ROLE_SYSTEM_EQUATION = 55;
        internal const int ROLE_SYSTEM_BUTTONDROPDOWN = 56;
        internal const int ROLE_SYSTEM_BUTTONMENU = 57;
        internal const int ROLE_SYSTEM_BUTTONDROPDOWNGRID = 58;
        internal const int ROLE_SYSTEM_WHITESPACE = 59;
        internal const int ROLE_SYSTEM_PAGETABLIST = 60;
        internal const int ROLE_SYSTEM_CLOCK = 61;
        internal const int ROLE_SYSTEM_SPLITBUTTON = 62;
        internal const int ROLE_SYSTEM_IPADDRESS = 63;
        internal const int ROLE_SYSTEM_OUTLINEBUTTON = 64;

        //MSAA states
        internal const int STATE_SYSTEM_UNAVAILABLE = 0x00000001;  // Disabled
        /// <summary>
        /// Each state is a single bit, so a state value is an OR of these flags. The code tests a
        /// flag with (state &amp; FLAG) == FLAG. Example: 0x14 is FOCUSED | CHECKED. INDETERMINATE
        /// is the same bit as MIXED, so both report as "mixed".
        /// </summary>
        internal const int STATE_SYSTEM_SELECTED = 0x00000002;
        internal const int STATE_SYSTEM_FOCUSED = 0x00000004;
        internal const int STATE_SYSTEM_PRESSED = 0x00000008;
        internal const int STATE_SYSTEM_CHECKED = 0x00000010;
        internal const int STATE_SYSTEM_MIXED = 0x00000020;  // 3-state checkbox or toolbar button
        internal const int STATE_SYSTEM_INDETERMINATE = STATE_SYSTEM_MIXED;
        internal const int STATE_SYSTEM_READONLY = 0x00000040;
        internal const int STATE_SYSTEM_HOTTRACKED = 0x00000080;
        internal const int STATE_SYSTEM_DEFAULT = 0x00000100;
        internal const int STATE_SYSTEM_EXPANDED = 0x00000200;
        internal const int STATE_SYSTEM_COLLAPSED = 0x00000400;
        internal const int STATE_SYSTEM_BUSY = 0x00000800;
        internal const int STATE_SYSTEM_FLOATING = 0x00001000;  // Children "owned" not "contained" by parent
        internal const int STATE_SYSTEM_MARQUEED = 0x00002000;
        internal const int STATE_SYSTEM_ANIMATED = 0x00004000;
        internal const int STATE_SYSTEM_INVISIBLE = 0x00008000;
        internal const int STATE_SYSTEM_OFFSCREEN = 0x00010000;
        internal const int STATE_SYSTEM_SIZEABLE = 0x00020000;
        internal const int STATE_SYSTEM_MOVEABLE = 0x00040000;
        internal const int STATE_SYSTEM_SELFVOICING = 0x00080000;
        internal const int STATE_SYSTEM_FOCUSABLE = 0x00100000;
        internal const int STATE_SYSTEM_SELECTABLE = 0x00200000;
        internal const int STATE_SYSTEM_LINKED = 0x00400000;
        internal const int STATE_SYSTEM_TRAVERSED = 0x00800000;
        internal const int STATE_SYSTEM_MULTISELECTABLE = 0x01000000;  // Supports multiple selection
        internal const int STATE_SYSTEM_EXTSELECTABLE = 0x02000000;  // Supports extended selection
        internal const int STATE_SYSTEM_ALERT_LOW = 0x04000000;  // This information is of low priority
        internal const int STATE_SYSTEM_ALERT_MEDIUM = 0x08000000;  // This information is of medium priority
        internal const int STATE_SYSTEM_ALERT_HIGH = 0x10000000;  // This information is of high priority
        internal const int STATE_SYSTEM_PROTECTED = 0x20000000;  // access to this is restricted
        internal const int STATE_SYSTEM_HAS_POPUP = 0x40000000;  // This item has a popup menu
        internal const int STATE_SYSTEM_VALID = 0x3fffffff;  // Set of valid state flags

        /// <summary>
        /// The element is the pair _pAcc and _childId. Child id 0 means the accessible object
        /// itself. A nonzero int names a simple child that has no IAccessible of its own and is
        /// read through _pAcc. Both fields are NonSerialized, so a deserialized instance keeps only
        /// the collected text and numbers.
        /// </summary>
        [NonSerialized]
        internal IAccessible _pAcc;           // IAccessible interface
        [NonSerialized]
        internal object _childId;          // child element index

        //-----------------------------------------------------------------------
        // MSAA Accessible values
        // Store MSAA Role and State as an object because the can either be ints or BSTRs
        //-----------------------------------------------------------------------
        private       string  _msaaRoleText;
        /// <summary>
        /// Filled by native GetRoleText only when UpdateMsaaRole is asked for role text. It becomes
        /// the role text for int roles that RoleConversionTable does not list.
        /// </summary>
        private       string  _msaaRoleLocalizedText;
        private       string  _msaaName;
        /// <summary>
        /// Holds an int role, a string role, or -1 after UpdateMsaaRole failed to read one. Null
        /// means no read has happened yet, and IsRole, UpdateControlId and UpdateControlName use
        /// that to trigger a lazy read.
        /// </summary>
        internal      object  _msaaRole;
        /// <summary>
        /// Boxed int from get_accState, or null when the read failed. Code casts it to int only
        /// after UpdateMsaaState returned true, or after an explicit "is int" check.
        /// </summary>
        internal      object  _msaaState;
        private       string  _className;
        /// <summary>
        /// Set by UpdateValue. When the value read throws UnauthorizedAccessException it becomes
        /// "*" and HasPasswordProperty turns true.
        /// </summary>
        private       string  _valueString;
        private       string  _description;
        //-----------------------------------------------------------------------
        private       string  _queryIdShort = ""; // computed by MsaaElementInfoCollection.GenerateQueryIds
        private       string  _queryIdFull;       // computed by MsaaElementInfoCollection.GenerateQueryIds
        private       string  _queryIdWindow;     // computed by MsaaElementInfoCollection.GenerateQueryIds
        /// <summary>
        /// Built by GenerateSingleQueryId. Unlike the three query id fields above, it is
        /// NonSerialized and is lost when the object is serialized.
        /// </summary>
        [NonSerialized]
        private       string  _singleQueryId;
        //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
        private       string  _additionalInfo = null;
        /// <summary>
        /// Filled from AccessibleUia.PatternsAvailable the first time UpdateMsaaInfo sees a UIA
        /// element while this is still null. _additionalInfo above receives Expanded, Collapsed,
        /// Checked or Unchecked in the same method.
        /// </summary>
        private       string  _patternsAvailable = null;
        //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~

        private Guid IID_IIHTMLElement = new Guid("3050f1ff-98b5-11cf-bb82-00aa00bdce0b");
        private Guid IID_IIHTMLElement2 = new Guid("3050f434-98b5-11cf-bb82-00aa00bdce0b");
        private Guid IID_IIHTMLElement3 = new Guid("3050f673-98b5-11cf-bb82-00aa00bdce0b");
        private Guid IID_IIHTMLElement4 = new Guid("3050f80f-98b5-11cf-bb82-00aa00bdce0b");

        /// <summary>
        /// Set by UpdateBoudingRectangle. Rect is a reference type here, since SafeMsaaLocation can
        /// return null as one, so this stays null until that method runs.
        /// </summary>
        private       Rect    _boundingRect;

        /// <summary>
        /// _hWnd is the resolved window handle and zero means unknown. _hwndBackupWindowHandle
        /// keeps the handle given to the constructor, and UpdateWindowHandle prefers it for as long
        /// as IsWindow still accepts it.
        /// </summary>
        [NonSerialized]
        internal      IntPtr  _hWnd;
        [NonSerialized]
        internal      IntPtr  _hwndBackupWindowHandle;
        [NonSerialized]
        internal      IntPtr  _hwndClosestWindowHandle;

        /// <summary>
        /// _controlId and _controlName are read from the element's window by UpdateControlId and
        /// UpdateControlName. _automationId comes only from a UIA element. GenerateSingleQueryId
        /// prefers any of these over name and role.
        /// </summary>
        internal         int  _controlId;
        internal      string  _controlName;
        internal      string  _automationId;
        private          bool _hasPasswordProperty;

        /// <summary>
        /// Constructors derive this from the runtime type of _pAcc: UIA when it is exactly
        /// AccessibleUia, MSAA otherwise. FromPoint overwrites it with the requested technology. It
        /// steers UpdateControlId and the FromPoint probes in GetClickablePoint.
        /// </summary>
        internal AccTechnology _accTechnology;

        /// <summary>
        /// One text line per failed read, added through AddMsaaWarning. Every constructor creates
        /// the list, so MsaaWarnings can read Count without a null check.
        /// </summary>
        private StringCollection _msaaWarnings;

        /// <summary>
        /// Message id from RegisterWindowMessageA for "WM_GETCONTROLNAME", shared by all instances.
        /// Zero means it has not been registered yet in this process.
        /// </summary>
        [NonSerialized]
        private static int _controlNameMessage;

        //HTML info related
        private           string   _htmlId;
        private           string   _htmlInnerText;
        private           string   _htmlOuterText;
        private           string   _htmlInnerHTML;
        private           string   _htmlOuterHTML;
        private           string   _htmltagName;

        /// <summary>
        /// Guards the one-time half of UpdateMsaaInfo. The copy constructor copies it, so a copy of
        /// an already updated element also skips that half.
        /// </summary>
        [NonSerialized]
        private       bool     _isMsaaInfoUpdated = false;      // check if operation to update MSAA info for a MsaaElement object is performed or not

        /// <summary>
        /// Starts at -1 before a lookup. It is 0 when _pAcc itself yields the window and 2 when the
        /// grandparent does. It is left at the step where the climb stopped, even if no window was
        /// found.
        /// </summary>
        [NonSerialized]
        internal      int      _levelOfAncestorWithHwnd;        // level number of ancestor whose hWnd is found by WindowFromAccessibleObject()
        /// <summary>
        /// The statics below are shared by every instance and make up the hand-off to the helper
        /// thread. A caller holding the mutex writes the request element, resets the finished event
        /// and sets the request event. The thread writes the handle and level, then resets the
        /// request event and sets the finished event.
        /// </summary>
        [NonSerialized]
        internal static Thread   _retrieveWindowHandleThread;     // retrieving window handle thread, this separated thread is used to handle the 
                                                                  // access denied error on m_acc.accParent
        [NonSerialized]
        internal static bool     _keepRetrieveWindowHandleThread; // whether keep using the Thread to retrieve window handle from accessible object
        /// <summary>
        /// Lets only one caller at a time use the single set of request and result statics.
        /// </summary>
        [NonSerialized]
        internal static Mutex    _mutexRetrieveWindowHandle = new Mutex(); // mutex used to prevent data race in multithread environment
        [NonSerialized]
        internal static ManualResetEvent _retrieveWindowHandleThreadStopped = new ManualResetEvent(false); // event used to synchornize with the Thread to stop it
        [NonSerialized]
        internal static ManualResetEvent _retrieveWindowEvent = new ManualResetEvent(false); // event used to synchornize with the Thread to retrieve win
        [NonSerialized]
        private static ManualResetEvent _retrieveWindowFinishedEvent = new ManualResetEvent(false); // event used to tell the retrieving window manager
                                                                                                    // finished task for retrieving window handles
        [NonSerialized]
        internal static IAccessible _currentAccElementInGetWindowThread; // acc element currently used in retrieving window handle thread
        [NonSerialized]
        internal static IntPtr   _returnedHwndInGetWindowThread;   // the window handle returned from retrieving window handle functions in WindowFromAccessible()
        [NonSerialized]
        internal static int      _levelOfAncestorWithHwndInGetWindowThread; // '_levelOfAncestorWithHwnd' used in retrieving window handle thread

        /// <summary>
        /// Interface id passed through UIElementFromWindow to AccessibleObjectFromWindow on the
        /// MSAA path. It is passed by ref, which is why it is a field rather than a local constant.
        /// </summary>
        [NonSerialized]
        private static Guid _riidGUID = new Guid("{618736E0-3C3D-11CF-810C-00AA00389B71}");
        /// <summary>
        /// Warning text that Ancestors records when the climb exceeds MAX_HIERARCHY_DEPTH steps.
        /// </summary>
        [NonSerialized]
        internal static string _errorHierarchyDepthString = "Hierarchy depth exceeded \"" + MAX_HIERARCHY_DEPTH + "\" elements.  Msaa tree may be broken can't generate QueryId";

        /// <summary>
        /// Maps role numbers to the English role text written into query ids. Both ConvertRole
        /// methods scan it in order. Example: 43 gives "push button", 41 gives "text" and 42 gives
        /// "editable text".
        /// </summary>
        private static RoleConversionEntry[] RoleConversionTable = new RoleConversionEntry[]
        {
            new RoleConversionEntry(ROLE_UNKNOWN, "unknown"),
            new RoleConversionEntry(ROLE_SYSTEM_TITLEBAR, "title bar"),
            new RoleConversionEntry(ROLE_SYSTEM_MENUBAR, "menu bar"),
            new RoleConversionEntry(ROLE_SYSTEM_SCROLLBAR, "scroll bar"),
            new RoleConversionEntry(ROLE_SYSTEM_GRIP, "grip"),
            new RoleConversionEntry(ROLE_SYSTEM_SOUND, "sound"),
            new RoleConversionEntry(ROLE_SYSTEM_CURSOR, "cursor"),
            new RoleConversionEntry(ROLE_SYSTEM_CARET, "caret"),
            new RoleConversionEntry(ROLE_SYSTEM_ALERT, "alert"),
            new RoleConversionEntry(ROLE_SYSTEM_WINDOW, "window"),
            new RoleConversionEntry(ROLE_SYSTEM_CLIENT, "client"),
            new RoleConversionEntry(ROLE_SYSTEM_MENUPOPUP, "popup menu"),
            new RoleConversionEntry(ROLE_SYSTEM_MENUITEM, "menu item"),
            new RoleConversionEntry(ROLE_SYSTEM_TOOLTIP, "tool tip"),
            new RoleConversionEntry(ROLE_SYSTEM_APPLICATION, "application"),
            new RoleConversionEntry(ROLE_SYSTEM_DOCUMENT, "document"),
            new RoleConversionEntry(ROLE_SYSTEM_PANE, "pane"),
            new RoleConversionEntry(ROLE_SYSTEM_CHART, "chart"),
            new RoleConversionEntry(ROLE_SYSTEM_DIALOG, "dialog"),
            new RoleConversionEntry(ROLE_SYSTEM_BORDER, "border"),
            new RoleConversionEntry(ROLE_SYSTEM_GROUPING, "grouping"),
            new RoleConversionEntry(ROLE_SYSTEM_SEPARATOR, "separator"),
            new RoleConversionEntry(ROLE_SYSTEM_TOOLBAR, "tool bar"),
            new RoleConversionEntry(ROLE_SYSTEM_STATUSBAR, "status bar"),
            new RoleConversionEntry(ROLE_SYSTEM_TABLE, "table"),
            new RoleConversionEntry(ROLE_SYSTEM_COLUMNHEADER, "column header"),
            new RoleConversionEntry(ROLE_SYSTEM_ROWHEADER, "row header"),
            new RoleConversionEntry(ROLE_SYSTEM_COLUMN, "column"),
            new RoleConversionEntry(ROLE_SYSTEM_ROW, "row"),
            new RoleConversionEntry(ROLE_SYSTEM_CELL, "cell"),
            new RoleConversionEntry(ROLE_SYSTEM_LINK, "link"),
            new RoleConversionEntry(ROLE_SYSTEM_HELPBALLOON, "help balloon"),
            new RoleConversionEntry(ROLE_SYSTEM_CHARACTER, "character"),
            new RoleConversionEntry(ROLE_SYSTEM_LIST, "list"),
            new RoleConversionEntry(ROLE_SYSTEM_LISTITEM, "list item"),
            new RoleConversionEntry(ROLE_SYSTEM_OUTLINE, "outline"),
            new RoleConversionEntry(ROLE_SYSTEM_OUTLINEITEM, "outline item"),
            new RoleConversionEntry(ROLE_SYSTEM_PAGETAB, "page tab"),
            new RoleConversionEntry(ROLE_SYSTEM_PROPERTYPAGE, "property page"),
            new RoleConversionEntry(ROLE_SYSTEM_INDICATOR, "indicator"),
            new RoleConversionEntry(ROLE_SYSTEM_GRAPHIC, "graphic"),
            new RoleConversionEntry(ROLE_SYSTEM_STATICTEXT, "text"),
            new RoleConversionEntry(ROLE_SYSTEM_TEXT, "editable text"),
            new RoleConversionEntry(ROLE_SYSTEM_PUSHBUTTON, "push button"),
            new RoleConversionEntry(ROLE_SYSTEM_CHECKBUTTON, "check box"),
            new RoleConversionEntry(ROLE_SYSTEM_RADIOBUTTON, "radio button"),
            new RoleConversionEntry(ROLE_SYSTEM_COMBOBOX, "combo box"),
            new RoleConversionEntry(ROLE_SYSTEM_DROPLIST, "drop down"),
            new RoleConversionEntry(ROLE_SYSTEM_PROGRESSBAR, "progress bar"),
            new RoleConversionEntry(ROLE_SYSTEM_DIAL, "dial"),
            new RoleConversionEntry(ROLE_SYSTEM_HOTKEYFIELD, "hot key field"),
            new RoleConversionEntry(ROLE_SYSTEM_SLIDER, "slider"),
            new RoleConversionEntry(ROLE_SYSTEM_SPINBUTTON, "spin box"),
            new RoleConversionEntry(ROLE_SYSTEM_DIAGRAM, "diagram"),
            new RoleConversionEntry(ROLE_SYSTEM_ANIMATION, "animation"),
            new RoleConversionEntry(ROLE_SYSTEM_EQUATION, "equation"),
            new RoleConversionEntry(ROLE_SYSTEM_BUTTONDROPDOWN, "drop down button"),
            new RoleConversionEntry(ROLE_SYSTEM_BUTTONMENU, "menu button"),
            new RoleConversionEntry(ROLE_SYSTEM_BUTTONDROPDOWNGRID, "grid drop down button"),
            new RoleConversionEntry(ROLE_SYSTEM_WHITESPACE, "white space"),
            new RoleConversionEntry(ROLE_SYSTEM_PAGETABLIST, "page tab list"),
            new RoleConversionEntry(ROLE_SYSTEM_CLOCK, "clock"),
            new RoleConversionEntry(ROLE_SYSTEM_SPLITBUTTON, "split button"),
            new RoleConversionEntry(ROLE_SYSTEM_IPADDRESS, "IP address"),
            new RoleConversionEntry(ROLE_SYSTEM_OUTLINEBUTTON, "outline button")
        };

        /// <summary>
        /// Maps each state bit to the word that the State property joins. The 0 entry "normal" is
        /// used only when no bit is set at all.
        /// </summary>
        private static StateConversionEntry[] StateConversionTable = new StateConversionEntry[]
        {
            new StateConversionEntry(0x00000000, "normal"),
            new StateConversionEntry(STATE_SYSTEM_UNAVAILABLE, "unavailable"),
            new StateConversionEntry(STATE_SYSTEM_SELECTED, "selected"),
            new StateConversionEntry(STATE_SYSTEM_FOCUSED, "focused"),
            new StateConversionEntry(STATE_SYSTEM_PRESSED, "pressed"),
            new StateConversionEntry(STATE_SYSTEM_CHECKED, "checked"),
            new StateConversionEntry(STATE_SYSTEM_MIXED, "mixed"),
            new StateConversionEntry(STATE_SYSTEM_READONLY, "read only"),
            new StateConversionEntry(STATE_SYSTEM_HOTTRACKED, "hot tracked"),
            new StateConversionEntry(STATE_SYSTEM_DEFAULT, "default"),
            new StateConversionEntry(STATE_SYSTEM_EXPANDED, "expanded"),
            new StateConversionEntry(STATE_SYSTEM_COLLAPSED, "collapsed"),
            new StateConversionEntry(STATE_SYSTEM_BUSY, "busy"),
            new StateConversionEntry(STATE_SYSTEM_FLOATING, "floating"),
            new StateConversionEntry(STATE_SYSTEM_MARQUEED, "marqueed"),
            new StateConversionEntry(STATE_SYSTEM_ANIMATED, "animated"),
            new StateConversionEntry(STATE_SYSTEM_INVISIBLE, "invisible"),
            new StateConversionEntry(STATE_SYSTEM_OFFSCREEN, "offscreen"),
            new StateConversionEntry(STATE_SYSTEM_SIZEABLE, "sizeable"),
            new StateConversionEntry(STATE_SYSTEM_MOVEABLE, "moveable"),
            new StateConversionEntry(STATE_SYSTEM_SELFVOICING, "self voicing"),
            new StateConversionEntry(STATE_SYSTEM_FOCUSABLE, "focusable"),
            new StateConversionEntry(STATE_SYSTEM_SELECTABLE, "selectable"),
            new StateConversionEntry(STATE_SYSTEM_LINKED, "linked"),
            new StateConversionEntry(STATE_SYSTEM_TRAVERSED, "traversed"),
            new StateConversionEntry(STATE_SYSTEM_MULTISELECTABLE, "multiple selectable"),
            new StateConversionEntry(STATE_SYSTEM_EXTSELECTABLE, "extended selectable"),
            new StateConversionEntry(STATE_SYSTEM_ALERT_LOW, "alert low"),
            new StateConversionEntry(STATE_SYSTEM_ALERT_MEDIUM, "alert medium"),
            new StateConversionEntry(STATE_SYSTEM_ALERT_HIGH, "alert high"),
            new StateConversionEntry(STATE_SYSTEM_PROTECTED, "protected"),
            new StateConversionEntry(STATE_SYSTEM_VALID, "valid"),
            new StateConversionEntry(STATE_SYSTEM_HAS_POPUP, "has popup")
        };

        //-----------------------------------------------------------------------
        // Entry mapping an MSAA role value to its text
        //-----------------------------------------------------------------------
        [Serializable]
        private struct RoleConversionEntry
        {
            internal int _roleInt;
            internal string _roleText;

            internal RoleConversionEntry(int roleInt, string roleText)
            {
                _roleInt = roleInt;
                _roleText = roleText;
            }
        }

        //-----------------------------------------------------------------------
        // Entry mapping an MSAA state flag to its text
        //-----------------------------------------------------------------------
        [Serializable]
        private struct StateConversionEntry
        {
            internal int _stateInt;
            internal string _stateText;

            internal StateConversionEntry(int stateInt, string stateText)
            {
                _stateInt = stateInt;
                _stateText = stateText;
            }
        }

        //-----------------------------------------------------------------------
        // Converting MSAA values to what we expect to see in QueryIds (if they exist)
        //-----------------------------------------------------------------------
        static private int ConvertRoleToInteger(string role)
        {
            // Reverse lookup by exact, case-sensitive text. "push button" yields 43, while any
            // text not in the table, such as a localized role name, yields -1.
            for (int i = 0; i < RoleConversionTable.GetLength(0); ++i)
            {
                if (RoleConversionTable[i]._roleText == role)
                    return RoleConversionTable[i]._roleInt;
            }

            return -1;
        }
        /// <summary>
        /// Returns null for an unknown role, which UpdateMsaaRole uses to detect the miss and fall
        /// back to localized text.
        /// </summary>
        static private string ConvertRoleToString(int roleInt)
        {
            for (int i = 0; i < RoleConversionTable.GetLength(0); ++i)
            {
                if (RoleConversionTable[i]._roleInt == roleInt)
                {
                    return RoleConversionTable[i]._roleText;
                }
            }

            return null;
        }
        /// <summary>
        /// Returns an empty string rather than null for a bit that the table lacks, so State can
        /// concatenate the result without a check.
        /// </summary>
        static private string ConvertStateToString(int stateInt)
        {
            for (int i = 0; i < StateConversionTable.GetLength(0); ++i)
            {
                if (StateConversionTable[i]._stateInt == stateInt)
                {
                    return StateConversionTable[i]._stateText;
                }
            }

            return "";
        }

        private bool _disposed;

        /// <summary>
        /// Only sets _disposed and, on the explicit path, suppresses finalization. No COM
        /// reference, handle or event is touched here, and a second call does nothing.
        /// </summary>
        virtual protected void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                this._disposed = true;

                if (disposing)
                {
                    GC.SuppressFinalize(this);
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Runs the same routine with disposing false, which only sets the flag.
        /// </summary>
        ~MsaaElementInfo()
        {
            Dispose(false);
        }

        //------------------------------------------------------------------------
        // Checks       Determines if the object has the popup and is focused
        // Returns      true if the object is a popup and is focused, else false
        //------------------------------------------------------------------------
        internal bool HasPopupAndFocused 
        { 
            // Rereads the state on each access. Example: state 0x40000004 has both HAS_POPUP and
            // FOCUSED and yields true, while 0x40000000 alone yields false. A null _pAcc or a
            // failed state read also gives false.
            get 
            {
                if (null == _pAcc)
                {
                    return false;
                }
                if (!UpdateMsaaState())
                {
                    return false;
                }
                bool fIsPopup = (STATE_SYSTEM_HAS_POPUP == (((int)_msaaState) & STATE_SYSTEM_HAS_POPUP)); // HasPopup
                fIsPopup = fIsPopup && (STATE_SYSTEM_FOCUSED == (((int)_msaaState) & STATE_SYSTEM_FOCUSED)); // Focused

                return fIsPopup;
            }
        }
        //------------------------------------------------------------------------
        // Checks       Gets or Sets the name property of the MsaaElementInfo object.
        // Returns      The name (the description for controls which don't have a 
        //              name, for example a button with only text in it has no MSAA 
        //              name and would have the text as it's description)
        //------------------------------------------------------------------------
        public string Name        { get { return _msaaName;        } set { _msaaName = value;    } }
        internal string Description { get {return _description;} set {_description = value;} }
        /// <summary>
        /// String or null roles read as ROLE_UNKNOWN, but the -1 stored after a failed
        /// UpdateMsaaRole is an int and passes through as -1.
        /// </summary>
        internal int RoleInt     { get { return _msaaRole != null && _msaaRole is int ? (int)_msaaRole : ROLE_UNKNOWN; } }
        //------------------------------------------------------------------------
        // Checks       Gets or Sets the role property of the MsaaElementInfo object.
        // Returns      The string of the role taken from the .NET Control
        //------------------------------------------------------------------------
        internal string Role      { get { return _msaaRoleText;    } }
        /// <summary>
        /// Role and Type expose the same _msaaRoleText. Only Type can set it, and the next
        /// UpdateMsaaRole overwrites whatever was set.
        /// </summary>
        public string Type { get { return _msaaRoleText; } set { _msaaRoleText = value; } }
        //------------------------------------------------------------------------
        // Checks       Gets the control ID of the MsaaElementInfo object.
        // Returns      The control ID (windows control ID)
        //------------------------------------------------------------------------
        internal int ControlId    {        get { return _controlId;         }    }
        //------------------------------------------------------------------------
        // Checks       Gets the control Name of the MsaaElementInfo object. via send message timeout to win control
        // Returns      The control name
        //------------------------------------------------------------------------
        internal string ControlName        {        get { return _controlName;         }    }
        internal string AutomationId        {        get { return _automationId;         }    }
        //------------------------------------------------------------------------
        // Checks       Gets the Child ID of the MsaaElementInfo object.
        // Returns      Return the Child ID (MSAA indexer)
        //------------------------------------------------------------------------
        internal int ChildId      { get { return _childId != null && _childId is int ? (int)_childId : -1; } }

        internal string HtmlId { get { return _htmlId; } }
        internal string HtmlInnerText { get { return _htmlInnerText; } }
        internal string HtmlOuterText { get { return _htmlOuterText; } }
        internal string HtmlInnerHTML { get { return _htmlInnerHTML; } }
        internal string HtmlOuterHTML { get { return _htmlOuterHTML; } }
        internal string HtmltagName { get { return _htmltagName; } }

        //------------------------------------------------------------------------
        // Checks       Gets if the _pAcc is set or not.
        //------------------------------------------------------------------------
        internal IAccessible AccessibleObject { get { return _pAcc; } }
        //------------------------------------------------------------------------
        // Checks       Gets or Sets the Class Name of the element the MsaaElementInfo is referring to
        // Returns      The class name.
        //------------------------------------------------------------------------
        public string ClassName { get { return _className; } set { _className = value; } }
        //------------------------------------------------------------------------
        // Checks       Gets the Value Property (Text from Text Boxes) from the MsaaElementInfo object
        // Returns      Value (text from text boxes)
        //          or  null if there is no window handle.
        //------------------------------------------------------------------------
        public string Value { get { return _valueString; } set { _valueString = value; } }
        //------------------------------------------------------------------------
        // Checks       Gets the bounding rectangle property of the MsaaElementInfo object
        // Returns      The bounding recatngle.
        //------------------------------------------------------------------------
        public Rect BoundingRectangle { get { return _boundingRect; } }
        //------------------------------------------------------------------------
        // Checks       Get/set the query ID
        //------------------------------------------------------------------------
        public string QueryId { get { return _queryIdShort; } set { _queryIdShort = value; } }
        internal string FullQueryId { get { return _queryIdFull; } set { _queryIdFull = value; } }
        internal string QueryIdWindow { get { return _queryIdWindow; } set { _queryIdWindow = value; } }
        internal string SingleQueryId { get { return _singleQueryId; } }

        public string PatternsAvailable { get { return _patternsAvailable; } set { _patternsAvailable = value; } }
        public string AdditionalInfo { get { return _additionalInfo; } set { _additionalInfo = value; } }
        public bool HasPasswordProperty { get { return _hasPasswordProperty; } }
        
        //------------------------------------------------------------------------
        // Checks       Gets the Window Handle of the MsaaElementInfo object.
        // Returns      Window handle
        //          or  null if there is no window handle.
        //------------------------------------------------------------------------
        public IntPtr Hwnd
        {
            // A zero handle triggers UpdateWindowHandle, which may climb ancestors or wait on the
            // helper thread, so this getter can block. It still returns zero when no window is
            // found, and the search repeats on every such access.
            get
            {
                if (_hWnd != IntPtr.Zero)
                {
                    return _hWnd;
                }

                // lazy retrieving of window handle
                UpdateWindowHandle();
                return _hWnd;
            }
        }
        //------------------------------------------------------------------------
        // Checks       Gets the State property of the MsaaElementInfo object.
        // Returns      State
        //------------------------------------------------------------------------
        public string State
        {
            // Builds a comma list from the set bits, lowest bit first. Example: 0x14 gives
            // "focused,checked", 0 gives "normal", and a missing or non-int state gives
            // "Undefined". The TrimEnd removes the comma the loop leaves after the last word.
            get
            {
                if (_msaaState != null && _msaaState is int)
                {
                    int msaaState = (int)_msaaState;
                    string tempState = "";
                    if (0 == msaaState)
                    {
                        tempState = ConvertStateToString(0);
                    }
                    else
                    {
                        // i takes the values 1, 2, 4 and so on while j counts down the 32 bit
                        // positions. On the last pass i is int.MinValue, which tests the sign bit
                        // with the same mask comparison.
                        for (int i = 1, j = 32; 0 != j--; i <<= 1)
                        {
                            if (i == (msaaState & i))
                            {
                                tempState += ConvertStateToString(i) + ",";
                            }
                        }
                    }

                    return tempState.TrimEnd(new char[] { ',', ' ' });
                }
                return "Undefined";
            }
        }

        internal string[] MsaaWarnings
        {
            // Returns a fresh array copy, or null when nothing was recorded, so callers must test
            // for null rather than for length 0.
            get
            {
                if (_msaaWarnings.Count == 0)
                    return null;

                string[] warnings = new string[_msaaWarnings.Count];
                _msaaWarnings.CopyTo(warnings, 0);
                return warnings;
            }
        }
        //------------------------------------------------------------------------
        // Routine      MsaaElementInfo	
        // Purpose      Constructor for the MsaaElementInfo class
        // Parms        none
        //------------------------------------------------------------------------
        internal MsaaElementInfo()
        {
            // Leaves _pAcc null, so every Update method that reads the remote object returns false
            // or null on such an element. Its values come only through the settable properties.
            _childId = 0;
            _hWnd = _hwndBackupWindowHandle = IntPtr.Zero;
           _msaaWarnings = new StringCollection();
        }

        //------------------------------------------------------------------------
        // Routine      MsaaElementInfo	
        // Purpose      Constructor for the MsaaElementInfo class
        //				m_hWnd will be zero unless the pAcc returned an hWnd
        // Parms        IAccessible pAcc: IAccessible interface
        //                  object childId: id of element in pAcc
        //------------------------------------------------------------------------
        internal MsaaElementInfo(IAccessible pAcc, object childId)
        {
            // No handle is known yet, so the first Hwnd access or UpdateMsaaInfo call searches for
            // one.
            _pAcc = pAcc;
            _childId = childId;

            _hWnd = _hwndBackupWindowHandle = IntPtr.Zero;

            _msaaWarnings = new StringCollection();

            _accTechnology = IsAccessibleUia(pAcc) ? AccTechnology.UIA : AccTechnology.MSAA;   
        }

        //------------------------------------------------------------------------
        // Routine      MsaaElementInfo	
        // Purpose      Constructor for the MsaaElementInfo class
        //              The Window Handle is passed in
        // Parms        IntPtr hWnd: Window handle
        //              IAccessible pAcc: IAccessible interface
        //                  object childId: id of element in pAcc
        //------------------------------------------------------------------------
        internal MsaaElementInfo(IntPtr hWnd, IAccessible pAcc, object childId)
        {
            // The given handle becomes both current and backup, so UpdateWindowHandle returns it
            // directly while IsWindow accepts it.
            _pAcc = pAcc;
            _childId = childId;

            // this really won't matter, since we should always know how to find the hwnd
            // of this object, either based on the object, or the first non-null parent
            // that has a hwnd
            _hWnd = _hwndBackupWindowHandle = hWnd;

            _msaaWarnings = new StringCollection();

            _accTechnology = IsAccessibleUia(pAcc) ? AccTechnology.UIA : AccTechnology.MSAA;   
       }

        //------------------------------------------------------------------------
        // Routine      MsaaElementInfo	
        // Purpose      Copy constructor for the MsaaElementInfo class
        // Parms        MsaaElementInfo msaaElement: input element
        //------------------------------------------------------------------------
        internal MsaaElementInfo(MsaaElementInfo msaaElement)
        {
            // Copies the collected values, the COM reference and the handles. The localized role
            // text, full and window query ids, patterns, HTML fields and ancestor level are not
            // copied and start out empty on the copy.
            _msaaRoleText = msaaElement._msaaRoleText;
            _msaaName = msaaElement._msaaName;
            _description = msaaElement._description;
            _className = msaaElement._className;
            _valueString = msaaElement._valueString;
            _queryIdShort = msaaElement._queryIdShort;
            _additionalInfo = msaaElement._additionalInfo;

            _boundingRect = msaaElement._boundingRect;

            _hasPasswordProperty = msaaElement._hasPasswordProperty;

            _msaaRole = msaaElement._msaaRole;
            _msaaState = msaaElement._msaaState;

            _controlId = msaaElement._controlId;
            _controlName = msaaElement._controlName;
            _automationId = msaaElement._automationId;

            _accTechnology = msaaElement._accTechnology;

            // A separate list keeps warnings added to the copy from appearing in the source
            // element, and the reverse.
            _msaaWarnings = new StringCollection();
            foreach (string warning in msaaElement._msaaWarnings)
            {
                _msaaWarnings.Add(warning);
            }

            // The copy holds the same COM reference as the source, so both elements talk to one
            // remote object.
            _pAcc = msaaElement._pAcc;
            _childId = msaaElement._childId;
            _hWnd = msaaElement._hWnd;
            _hwndBackupWindowHandle = msaaElement._hwndBackupWindowHandle;

            _singleQueryId = msaaElement._singleQueryId;

            _isMsaaInfoUpdated = msaaElement._isMsaaInfoUpdated;
        }

        //------------------------------------------------------------------------
        // Returns the _pAcc object for a given point
        // on the current screen
        //------------------------------------------------------------------------
        internal static MsaaElementInfo FromPoint(int x, int y, AccTechnology accTechnology)
        {
            // Returns null when nothing is found at the point. The requested technology overrides
            // the value the constructor derived from the object's runtime type.
            MsaaElementInfo msaaElementInfo = null;
            msaaElementInfo = SafeMsaaAccessibleObjectFromPoint(x, y, accTechnology);
            if (null != msaaElementInfo)
            {
                msaaElementInfo._accTechnology = accTechnology;
            }
            return msaaElementInfo;
        }

        //------------------------------------------------------------------------
        // Returns the _pAcc obejct for a given window
        //------------------------------------------------------------------------
        internal static MsaaElementInfo FromWindow(IntPtr hWnd, AccTechnology accTechnology)
        {
            // Null for a zero or dead handle, for a failed lookup, or for any of the exceptions
            // the wrapper catches.
            return SafeMsaaAccessibleObjectFromWindow(hWnd, accTechnology);
        }

        //------------------------------------------------------------------------
        // Returns the last focused element recorded by <see cref="Listener"/>, or
        // it tries to find last focussed element assuming the lastFocussed is
        // not set
        //------------------------------------------------------------------------
        internal static MsaaElementInfo FromLastFocusedElement(AccTechnology accTechnology)
        {
            // The Listener's recorded focus is used only while its window still exists. Otherwise
            // the focus is searched from the foreground window down.
            if (NativeMethods.IsWindow(Listener._lastFocusedHwnd))
            {
                return new MsaaElementInfo(Listener._lastFocusedHwnd, Listener._lastFocusedPAcc, Listener._lastFocusedChildId);
            }

            // Could not find lastFocused Element, so try to find focused element ourselves
            IntPtr fgHwnd = NativeMethods.GetForegroundWindow();
            // Falls back to the desktop window when there is no foreground window, and returns
            // null only when both are zero.
            if (fgHwnd == IntPtr.Zero)
            {
                fgHwnd = NativeMethods.GetDesktopWindow();
                if (fgHwnd == IntPtr.Zero)
                {
                    return null;
                }
            }

            MsaaElementInfo fgMsaaElement = FromWindow(fgHwnd, accTechnology);
            if (null == fgMsaaElement)
            {
                return null;
            }

            // Walks down the accFocus chain. An IAccessible result becomes the next parent, an int
            // focus id is resolved through get_accChild, and a null focus or a caught exception
            // ends the walk at the current parent.
            object parent = fgMsaaElement._pAcc;
            object child = 0;
            object nextAcc = null;

            while (null != parent)
            {
                try
                {
                    nextAcc = ((IAccessible)parent).accFocus;
                }
                catch (ArgumentException)
                {
                    nextAcc = null;
                }
                catch (COMException)
                {
                    nextAcc = null;
                }
                catch (NotImplementedException)
                {
                    nextAcc = null;
                }
                catch (NullReferenceException)
                {
                    nextAcc = null;
                }
                catch (OutOfMemoryException)
                {
                    nextAcc = null;
                }
                catch (System.UnauthorizedAccessException)
                {
                    nextAcc = null;
                }

                if (null == nextAcc)
                {
                    break;
                }
                else if (nextAcc is int)
                {
                    // child remembers the focus id. If get_accChild then fails or returns null,
                    // the result is the simple child (parent, id) rather than the parent itself.
                    child = nextAcc;
                    try
                    {
                        nextAcc = ((IAccessible)parent).get_accChild(nextAcc);
                    }
                    catch (ArgumentException)
                    {
                        break;
                    }
                    catch (COMException)
                    {
                        break;
                    }
                    catch (NullReferenceException)
                    {
                        break;
                    }

                    // An int from get_accChild means a simple child without its own IAccessible,
                    // so it is returned at once with parent as its container.
                    if (nextAcc is int)
                    {
                        return new MsaaElementInfo((IAccessible)parent, nextAcc);
                    }
                    else if (null == nextAcc)
                    {
                        break;
                    }
                }

                // Descending resets child to 0, so the result stands for the new object itself.
                // Example: the window reports focus 3 and get_accChild(3) returns a list whose
                // focus is null, giving (list, 0).
                parent = nextAcc;
                child = 0;
            }

            return new MsaaElementInfo((IAccessible)parent, child);
        }

        #region Method to determine if clicking on this element is likely to change the value

        //------------------------------------------------------------------------
        // Is it likely that this element is one that changing its value
        // (in case we had to choose it for replay)
        //------------------------------------------------------------------------
        internal bool IsGoodForValueChange()
        {
            // Requires a readable state that is focused and not invisible, unavailable or
            // read-only, and then a non-null value. The value read also refreshes _valueString and
            // the password flag as a side effect.
            if (UpdateMsaaState() == false)
            {
                return false;
            }

            if ((((int)_msaaState) & STATE_SYSTEM_FOCUSED) != STATE_SYSTEM_FOCUSED ||
                (((int)_msaaState) & STATE_SYSTEM_INVISIBLE) == STATE_SYSTEM_INVISIBLE ||
                (((int)_msaaState) & STATE_SYSTEM_UNAVAILABLE) == STATE_SYSTEM_UNAVAILABLE ||
                (((int)_msaaState) & STATE_SYSTEM_READONLY) == STATE_SYSTEM_READONLY)
                return false;

            return UpdateValue();
        }

        //------------------------------------------------------------------------
        // Routine      IsRole
        // Purpose      does this MsaaElement have this role?
        // Parms        role - that we're lookikng for
        //------------------------------------------------------------------------
        internal bool IsRole(int role)
        {
            // Reads the role only while it is null. A failed read leaves it null, so the next call
            // tries again, but the -1 stored by a failed UpdateMsaaRole is kept and never matches
            // a real role.
            if (_msaaRole == null)
            {
                // update the role
                _msaaRole = this.SafeMsaaRole("IsRole");
            }

            if (_msaaRole != null && _msaaRole is int)
                return ((int)_msaaRole == role);

            return false;
        }

        //------------------------------------------------------------------------
        // Routine      SelectedSibling
        // Purpose      In tab control, returns page selected
        //              otherwise return itself
        // Parms        none
        //------------------------------------------------------------------------
        internal MsaaElementInfo SelectedSibling()
        {
            // For a whole object (child id 0) the container is its parent. For a simple child the
            // container is _pAcc itself, which holds that child.
            if (_pAcc == null)
                return this;

            IAccessible accParent = null;

            // if this is a child element, then get parent.
            if ((_childId is int) && ((int)_childId == 0))
                accParent = SafeMsaaParent("SelectedSibling");
            else
                accParent = _pAcc;

            if (accParent == null)
                return this;

            // start at the selection????
            object child = accParent == _pAcc ? SafeMsaaSelection("SelectedSibling") : new MsaaElementInfo(accParent, 0).SafeMsaaSelection("SelectedSibling");
            // The selection is read from the container: directly when the container is _pAcc,
            // otherwise through a temporary element for the parent, whose warnings are dropped
            // with it. No selection returns this element.
            if (child == null)
                return this;

            // An int selection names a child of the container, and get_accChild either returns its
            // IAccessible or another int that confirms a simple child. Any other non-null
            // selection is cast to IAccessible as a whole object.
            if (child is int)
            {
                // if has a child, then return the element for child
                child = SafeMsaaChild("SelectedSibling", accParent, child);
                if (child == null)
                    return this;

                if (child is int)
                    return new MsaaElementInfo(accParent, child);
            }

            return new MsaaElementInfo((IAccessible)child, 0);
        }
        #endregion

        #region Methods to update MSAA info
        //------------------------------------------------------------------------
        // Updates the Accessible name of the MsaaElementInfo object
        //------------------------------------------------------------------------
        internal bool UpdateMsaaName()
        {
            // Line breaks are removed rather than replaced, so "Line1\r\nLine2" becomes
            // "Line1Line2". The result is true only for a non-empty name.
            _msaaName = SafeMsaaName("UpdateMsaaName");
            if (null != _msaaName)
            {
                _msaaName = _msaaName.Replace("\r", "");
                _msaaName = _msaaName.Replace("\n", "");
            }
            return (null != _msaaName && 0 < _msaaName.Length);
        }

        //------------------------------------------------------------------------
        // Updates the Accessible value property of the MsaaElementInfo object
        //------------------------------------------------------------------------
        internal bool UpdateValue()
        {
            // Clears the password flag first, because GenericSafeMsaaMethod sets it only on an
            // access-denied value read. The result is true for any non-null value, including ""
            // and the "*" placeholder.
            _hasPasswordProperty = false;
            _valueString = SafeMsaaValue("UpdateValue");
            return null != _valueString;
        }

        //------------------------------------------------------------------------
        // Updates the Accessible description of the MsaaElementInfo object
        //------------------------------------------------------------------------
        internal bool UpdateMsaaDescription()
        {
            // True for any non-null description, including an empty one.
            _description = SafeMsaaDescription("UpdateMsaaDescription");
            return _description != null;
        }

        //------------------------------------------------------------------------
        // Updates the Accessible role of the MsaaElementInfo object
        //                  bool updateRoleText: if true, update the role text
        //------------------------------------------------------------------------
        internal bool UpdateMsaaRole(bool updateRoleText)
        {
            // Without a COM object both role texts are cleared, but _msaaRole keeps its previous
            // value.
            if (_pAcc == null)
            {
                _msaaRoleText = null;
                _msaaRoleLocalizedText = null;

                return false;
            }

            _msaaRole = SafeMsaaRole("UpdateMsaaRole");
            if (_msaaRole != null && _msaaRole is int)
            {
                //Don't call GetRoleText when we are calling the function from browser
                //Otherwise, we will call OLACC BrowserFrame object which cause
                //browser crash if it has multiple tab.
                if (updateRoleText)
                {
                    // The buffer capacity of 256 is passed as the size limit for the localized
                    // role name.
                    StringBuilder tempString = new StringBuilder(256);

                    NativeMethods.GetRoleText((int)_msaaRole, tempString, (uint)tempString.Capacity);
                    _msaaRoleLocalizedText = tempString.ToString();
                }

                //Determine the role text from the id.  If we don't know about the
                //it or it's an unsupported role such as outline, tab, pane, etc, then we'll
                //never generate querIds for it
                //Try getting role string by value and set _msaaRoleText
                _msaaRoleText = ConvertRoleToString((int)_msaaRole);
                // Example: role 43 gives "push button" from the table. An int role missing from
                // the table takes the localized text, which is null if role text was never
                // requested on this element, or stale from an earlier request.
                if (_msaaRoleText == null)
                {
                    //msaaRoleText == null means we don't know about this id, so set it to the 
                    //localized name
                    _msaaRoleText = _msaaRoleLocalizedText;
                }   
                return true;
            }
            else if (_msaaRole != null && _msaaRole is string)
            {
                // A string role is used as the role text unchanged, and RoleInt reports
                // ROLE_UNKNOWN for it.
                _msaaRoleText = _msaaRole as string;
                return true;
            }
            else
            {
                // -1 marks a failed read and is non-null, so IsRole will not retry, RoleInt
                // returns -1, and UpdateControlId and UpdateControlName skip their lazy role read.
                _msaaRole = -1;
                _msaaRoleText = _msaaRoleLocalizedText = null;
                return false;
            }
        }

        //------------------------------------------------------------------------
        // Updates the Accessible State of the MsaaElementInfo object
        //------------------------------------------------------------------------
        internal bool UpdateMsaaState()
        {
            // Overwrites the state on each call, with null on failure. Callers check the result
            // before casting _msaaState to int.
            _msaaState = SafeMsaaState("UpdateMsaaState");
            return (_msaaState != null && _msaaState is int);
        }

        //------------------------------------------------------------------------
        // Updates the Class Name of the MsaaElementInfo object.
        //------------------------------------------------------------------------
        internal bool UpdateClassName()
        {
            // Requires a window handle even for UIA elements. UIA takes the class from
            // AccessibleUia.ClassName. Otherwise GetClassName fills a 256-character buffer, and a
            // zero return leaves the previous _className in place.
            if (_hWnd == IntPtr.Zero)
            {
                return false;
            }

            if (_pAcc != null && IsAccessibleUia(_pAcc))
            {
                AccessibleUia uiaElement = (AccessibleUia)_pAcc;
                _className = uiaElement.ClassName;
            }
            else
            {
                StringBuilder tempString = new StringBuilder(256);

                if (0 < NativeMethods.GetClassName(_hWnd, tempString, tempString.Capacity))
                {
                    _className = tempString.ToString();
                }
            }
            
            return (null != _className && 0 < _className.Length);
        }

        //------------------------------------------------------------------------
        // Updates the Control ID of the MsaaElementInfo object.
        // Returns: true, if sucess
        //------------------------------------------------------------------------
        internal bool UpdateControlId()
        {
            // Only UIA elements and elements whose role is window get an id from
            // WindowInfo.GetWindowControlId. Every other role, and any element without a handle,
            // ends with 0 and false.
            _controlId = 0;
            if (_hWnd == IntPtr.Zero)
            {
                return false;
            }

            if (null == _msaaRole)
            {
                // Reads the role without localized text, only when it has never been read.
                UpdateMsaaRole(false);
            }

            if (_accTechnology == AccTechnology.UIA || (null != _msaaRole && _msaaRole is int && ROLE_SYSTEM_WINDOW == (int)_msaaRole))
            {
                _controlId = WindowInfo.GetWindowControlId(_hWnd);
                return (0 != _controlId);
            }

            _controlId = 0;
            return false;
        }

        //------------------------------------------------------------------------
        // Updates the Automation ID of the MsaaElementInfo object.
        // Returns: true, if sucess
        //------------------------------------------------------------------------
        internal bool UpdateAutomationId()
        {
            // Cleared first, so a non-UIA element always ends with null and false.
            _automationId = null;
            if (_pAcc != null && IsAccessibleUia(_pAcc))
            {
                _automationId = (_pAcc as AccessibleUia).AutomationId;
            }
            return (null != _automationId && 0 < _automationId.Length);
        }

        
        //------------------------------------------------------------------------
        // Updates the Control Name of the MsaaElementInfo object.
        // Returns: true, if sucess
        //------------------------------------------------------------------------
        internal bool UpdateControlName()
        {
            // Reads the name through a registered window message. The target process writes into a
            // buffer allocated inside that process, and the bytes are then copied back. The cached
            // role is filled lazily first.
            _controlName = null;
            if (_hWnd == IntPtr.Zero)
            {
                return false;
            }

            if (null == _msaaRole)
            {
                UpdateMsaaRole(false);
            }

            // The probe sends message 0 with a one-second timeout and goes on only if the window
            // answered, so a hung window is not queried further.
            if (!NativeMethods.IsWindow(_hWnd) || (IntPtr.Zero != NativeMethods.SendMessageTimeout(_hWnd, 0, IntPtr.Zero, IntPtr.Zero, 0, 1000, IntPtr.Zero)))
            {
                //
                // Get control name by using WM_GETCONTROLNAME
                //
                if (_controlNameMessage == 0)
                {
                    _controlNameMessage = NativeMethods.RegisterWindowMessageA("WM_GETCONTROLNAME");
                }

                IntPtr controlNameSize = (IntPtr)0;
                // The first send, without a buffer, returns the name size, which the code treats
                // as a byte count. A zero reply means no name, and the method returns false.
                if (IntPtr.Zero == (controlNameSize = NativeMethods.SendMessage(_hWnd, _controlNameMessage, IntPtr.Zero, IntPtr.Zero)))
                {
                    return false;
                }

                // The buffer must live in the window's own process, so that process is opened and
                // memory is allocated there. Each failure path below frees whatever was already
                // obtained before it returns false.
                int winPid = 0;
                NativeMethods.GetWindowThreadProcessId(_hWnd, ref winPid);

                IntPtr processHandle = NativeMethods.OpenProcess(0x38, false, winPid); // VM operation, read and write
                if (processHandle == IntPtr.Zero)
                {
                    return false;
                }

                IntPtr allocateDataStart = NativeMethods.VirtualAllocEx(processHandle, IntPtr.Zero, controlNameSize, 0x3000, 4); // Commit | Reserve, read/write
                if (IntPtr.Zero == allocateDataStart)
                {
                    NativeMethods.CloseHandle(processHandle);
                    return false;
                }

                // The second send passes the size and the remote buffer address. A zero reply is
                // treated as failure.
                if (IntPtr.Zero == NativeMethods.SendMessage(_hWnd, _controlNameMessage, controlNameSize, allocateDataStart))
                {
                    NativeMethods.VirtualFreeEx(processHandle, allocateDataStart, IntPtr.Zero, 0x8000); // Release
                    NativeMethods.CloseHandle(processHandle);
                    return false;
                }

                // The bytes are decoded as UTF-16, and trailing NUL characters are trimmed, since
                // new char[1] holds a single '\0'. Example: "OK" followed by a NUL decodes to
                // "OK\0" and trims to "OK".
                byte[] controlNameBytes = new byte[controlNameSize.ToInt64()];
                IntPtr nBytesRead = IntPtr.Zero;
                if (!NativeMethods.ReadProcessMemory(processHandle, allocateDataStart, controlNameBytes, controlNameSize, nBytesRead))
                {
                    NativeMethods.VirtualFreeEx(processHandle, allocateDataStart, IntPtr.Zero, 0x8000); // Release
                    NativeMethods.CloseHandle(processHandle);
                    return false;
                }
                NativeMethods.VirtualFreeEx(processHandle, allocateDataStart, IntPtr.Zero, 0x8000); // Release
                NativeMethods.CloseHandle(processHandle);
                _controlName = Encoding.Unicode.GetString(controlNameBytes).TrimEnd(new char[1]);
            }

            // Line breaks are removed as in UpdateMsaaName. Only a non-empty name counts as
            // success.
            if (null != _controlName)
            {
                _controlName = _controlName.Replace("\r", "");
                _controlName = _controlName.Replace("\n", "");
            }

            return (null != _controlName && 0 < _controlName.Length);
        }

        //------------------------------------------------------------------------
        // Get parent element. Return null on failure
        //------------------------------------------------------------------------
        internal MsaaElementInfo GetParent()
        {
            // if this is a child element, then get parent.
            IAccessible accParent = null;
            // A simple child's parent is its container _pAcc with child id 0. A whole object asks
            // accParent instead. Null when there is no parent or the read failed.
            if ((_childId is int) && (int)_childId == 0)
                accParent = SafeMsaaParent("GetParent");
            else
                accParent = _pAcc;

            if (accParent != null)
                return new MsaaElementInfo(accParent, 0);

            return null;
        }

        //------------------------------------------------------------------------
        // Navigate to a different element. Return null on failure
        //  navDir - navigate direction
        //------------------------------------------------------------------------
        internal MsaaElementInfo NavigateTo(int navDir)
        {
            // accNavigate receives this element's own child id. An int result is a simple child of
            // the same _pAcc, an IAccessible result is a whole object, and anything else gives
            // null.
            object child = SafeNavigate("NavigateTo", navDir);
            if (null == child)
            {
                return null;
            }
            else if (child is int)
            {
                return new MsaaElementInfo(_pAcc, child);
            }
            else if (child is IAccessible)
            {
                return new MsaaElementInfo(child as IAccessible, 0);
            }
            else
                return null;
        }
        //------------------------------------------------------------------------
        // Routine      Updates the location of the MsaaElementInfo object.
        // Parms        none
        //------------------------------------------------------------------------
        internal void UpdateBoudingRectangle()
        {
            // A failed read leaves all four values at -1. Any ArgumentException while building the
            // Rect falls back to an empty rectangle at the origin.
            int xLeft, yTop, cxWidth, cyHeight;
            GetBoudingRectangle(out xLeft, out yTop, out cxWidth, out cyHeight);
            try
            {
                _boundingRect = new Rect(xLeft, yTop, cxWidth, cyHeight);
            }
            catch (ArgumentException)
            {
                _boundingRect = new Rect(0, 0, 0, 0);
            }
        }
        //------------------------------------------------------------------------
        // Updates the HTML Information
        //------------------------------------------------------------------------
        internal void UpdateHTMLInfo()
        {
            // Elements without a COM object keep their HTML fields unchanged.
            if (_pAcc == null)
                return;

            object pHTMLElement;
            mshtml.IHTMLElement phtmlElement = null;

            try
            {
                // _pAcc is cast to the service-provider interface and asked for the HTML element
                // interface, with the same id passed as both service and interface. A non-HTML
                // object throws InvalidCastException and lands in the clearing branch.
                IServiceProviderNative pSrvProvider = (IServiceProviderNative)_pAcc;
                pSrvProvider.QueryService(ref IID_IIHTMLElement, ref IID_IIHTMLElement, out pHTMLElement);
                phtmlElement = (mshtml.IHTMLElement)pHTMLElement;
                _htmlId = phtmlElement.id;
                _htmlInnerText = phtmlElement.innerText;
                _htmlOuterText = phtmlElement.outerText;
                _htmlInnerHTML = phtmlElement.innerHTML;
                _htmlOuterHTML = phtmlElement.outerHTML;
                _htmltagName = phtmlElement.tagName;
            }
            catch (InvalidCastException)
            {
                _htmlId = _htmlInnerText = _htmlOuterText = _htmlInnerHTML = _htmlOuterHTML= _htmltagName = null; ;
            }
            catch (ArgumentException)
            {
                _htmlId = _htmlInnerText = _htmlOuterText = _htmlInnerHTML = _htmlOuterHTML= _htmltagName = null; ;
            }
            catch (COMException)
            {
                _htmlId = _htmlInnerText = _htmlOuterText = _htmlInnerHTML = _htmlOuterHTML= _htmltagName = null; ;
            }
            catch (NotImplementedException)
            {
                _htmlId = _htmlInnerText = _htmlOuterText = _htmlInnerHTML = _htmlOuterHTML= _htmltagName = null; ;
            }
        }
        //------------------------------------------------------------------------
        // Updates the MSAA Informatio
        // This function is split out from MsaaElementInfo constructor because
        // it's too expensive to get MSAA element info for large tree. Instead,
        // we get MSAA info only for those elements with a non-empty query id
        //------------------------------------------------------------------------
        internal void UpdateMsaaInfo(bool updateHTMLInfo)
        {
            // Everything before the _isMsaaInfoUpdated check repeats on each call: the bounding
            // rectangle, the role with localized text, the value and the description, plus
            // optional HTML data. UIA patterns are read only while they are still null.
            if (_pAcc != null && IsAccessibleUia(_pAcc) && null == _patternsAvailable)
            {
                AccessibleUia uiaElement = (AccessibleUia)_pAcc;
                _patternsAvailable = uiaElement.PatternsAvailable;
            }
            
            UpdateBoudingRectangle();
            UpdateMsaaRole(true);
            UpdateValue();
            UpdateMsaaDescription();

            if (updateHTMLInfo)
            {
                try
                {
                    UpdateHTMLInfo();
                }
                catch (FileNotFoundException)
                {
                    //ignore exception. This occures because mshtml.dll not found.
                }
            }

            // Runs once per instance. It resolves the window, then reads the class, name and
            // state. The control id is set to 0 here and not recomputed, so UpdateControlId must
            // be called separately.
            if (!_isMsaaInfoUpdated)
            {
                if (_hWnd == IntPtr.Zero)
                {
                    UpdateWindowHandle();
                }
                _controlId = 0;
                _className = null;
                if (IntPtr.Zero != _hWnd)
                {
                    //Class exist only for a Window handle
                    UpdateClassName();
                }

                // The name is read unless the window exists but fails to answer message 0 within
                // one second.
                if (!NativeMethods.IsWindow(_hWnd) || (IntPtr.Zero != NativeMethods.SendMessageTimeout(_hWnd, 0, IntPtr.Zero, IntPtr.Zero, 0, 1000, IntPtr.Zero)))
                {
                    UpdateMsaaName();
                }

                //
                // Additional info for MSAA state
                //
                if (UpdateMsaaState())
                {
                    // Expanded wins when both bits are set, and a check button then replaces
                    // either word with Checked or Unchecked. If the state read fails,
                    // _additionalInfo keeps whatever it held.
                    if ((STATE_SYSTEM_EXPANDED == (((int)_msaaState) & STATE_SYSTEM_EXPANDED)))
                    {
                        _additionalInfo = "Expanded";
                    }
                    else if ((STATE_SYSTEM_COLLAPSED == (((int)_msaaState) & STATE_SYSTEM_COLLAPSED)))
                    {
                        _additionalInfo = "Collapsed";
                    }

                    //
                    // Additional info for MSAA checkbutton state
                    //
                    if ((_msaaRole is int && ROLE_SYSTEM_CHECKBUTTON == (int)_msaaRole))
                    {
                        if ((STATE_SYSTEM_CHECKED == (((int)_msaaState) & STATE_SYSTEM_CHECKED)))
                        {
                            _additionalInfo = "Checked";
                        }
                        else
                        {
                            _additionalInfo = "Unchecked";
                        }
                    }
                }

                _isMsaaInfoUpdated = true;
            }
        }

        //------------------------------------------------------------------------
        // Update the window handle of the element
        //------------------------------------------------------------------------
        internal void UpdateWindowHandle()
        {
            // A stale backup handle is dropped, so a closed window forces a fresh search.
            if (!NativeMethods.IsWindow(_hwndBackupWindowHandle))
            {
                _hwndBackupWindowHandle = IntPtr.Zero;
            }

            if (_hwndBackupWindowHandle != IntPtr.Zero)
            {
                // use the hwnd provided by WinEvent
                _hWnd = _hwndBackupWindowHandle;
                return;
            }

            // Clears the handle and the level before the climb, so a failed search leaves zero
            // rather than an old value.
            _hWnd = IntPtr.Zero;
            _levelOfAncestorWithHwnd = -1;

            uint getWindowHr = 0;
            IAccessible elementToQueryHwnd;

            // get window from top level windows
            try
            {
                elementToQueryHwnd = _pAcc;
                while (null != elementToQueryHwnd)
                {
                    // The level rises before each query, so levels 0 through 100 are queried: up
                    // to 101 elements starting with _pAcc itself.
                    if (++_levelOfAncestorWithHwnd > MAX_HIERARCHY_DEPTH)
                    {
                        break;
                    }

                    // UIA elements ask AccessibleUia and others ask the native call. Success
                    // requires both a zero result and a nonzero handle.
                    uint hr = WindowFromUIElement(elementToQueryHwnd, ref _hWnd);

                    getWindowHr = hr;

                    if ((0 == hr) && IntPtr.Zero != _hWnd)
                    {
                        break; // we've got the window
                    }

                    // The existing comment calls this result a refusal for the calling thread, so
                    // the climb stops and the retry below may take over.
                    if (0x8001010D == getWindowHr)
                    {
                        // the call can't be made from this thread.  don't need to go any further
                        break;
                    }

                    // work up
                    elementToQueryHwnd = SafeMsaaParent(elementToQueryHwnd);
                }
            }
            catch (COMException)
            {
                // We must catch exception while we access to _pAcc since it is remote object.
                // We expect this to happen in debuggee process. (plus call may fail in LB scenario)
            }
            catch (InvalidCastException)
            {
                // We must catch exception while we access to _pAcc since it is remote object.
                // We expect this to happen in debuggee process. (plus call may fail in LB scenario)
            }

            // Since we failed to get window from this element, if it is on another thread
            // the call may be refused.  In that case retry on the retrieving window handle thread
            if (getWindowHr == 0x8001010D && _retrieveWindowHandleThread != null)
            {
                // Enter Retrieve Window section
                _mutexRetrieveWindowHandle.WaitOne();

                // The request element goes into a static, the finished event is reset before the
                // request is signalled, and this caller then blocks without a timeout while
                // holding the mutex.
                _currentAccElementInGetWindowThread = _pAcc; // prepare for retrieving window handle
                _retrieveWindowFinishedEvent.Reset();
                _retrieveWindowEvent.Set(); // signal retrieving window manager to retrieve window handle
                _retrieveWindowFinishedEvent.WaitOne(); // wait for retrieving window handle to finish

                // Results are copied out before the mutex is released, because the next caller's
                // request overwrites the same statics.
                _levelOfAncestorWithHwnd = _levelOfAncestorWithHwndInGetWindowThread;
                _hWnd = _returnedHwndInGetWindowThread; // get window handle from retrieving window handle

                _mutexRetrieveWindowHandle.ReleaseMutex();
                // Exit Retrieve Window section
            }

            // Any handle that IsWindow rejects, including one from the helper thread, is turned
            // into zero.
            if (!NativeMethods.IsWindow(_hWnd))
            {
                _hWnd = IntPtr.Zero;
            }
        }

        // this is the function used in retrieving window handle thread
        internal static void WindowFromAccessibleObjectThread()
        {
            // Serves one request at a time until the keep flag is cleared. Its climb is the same
            // as UpdateWindowHandle's but writes to the static results.
            while (_keepRetrieveWindowHandleThread)
            {
                _retrieveWindowEvent.WaitOne(); // this is a waiting for a retrieving window handle request

                // StopWindowFromAccessibleObjectThread clears the flag and then sets the request
                // event, so this check distinguishes a stop from a real request.
                if (!_keepRetrieveWindowHandleThread)
                {
                    break;
                }

                // Results are cleared first, so a failed climb reports a zero handle and the level
                // where it stopped.
                _returnedHwndInGetWindowThread = IntPtr.Zero;
                _levelOfAncestorWithHwndInGetWindowThread = -1;

                uint getWindowHr = 0;

                // get window from top level windows
                try
                {
                    IAccessible elementToQueryHwnd = _currentAccElementInGetWindowThread;
                    while (null != elementToQueryHwnd)
                    {
                        if (++_levelOfAncestorWithHwndInGetWindowThread > MAX_HIERARCHY_DEPTH)
                        {
                            break;
                        }

                        uint hr = WindowFromUIElement(elementToQueryHwnd, ref _returnedHwndInGetWindowThread);

                        getWindowHr = hr;

                        if ((0 == hr) && IntPtr.Zero != _returnedHwndInGetWindowThread)
                        {
                            // we've got the window
                            break;
                        }

                        if (0x8001010D == getWindowHr)
                        {
                            // the call can't be made from this thread.  don't need to go any further
                            break;
                        }

                        // work up
                        elementToQueryHwnd = SafeMsaaParent(elementToQueryHwnd);
                    }
                }
                catch (COMException)
                {
                    // We must catch exception while we access to _pAcc since it is remote object.
                    // We expect this to happen in debuggee process. (plus call may fail in LB scenario)
                }
                catch (InvalidCastException)
                {
                    // We must catch exception while we access to _pAcc since it is remote object.
                    // We expect this to happen in debuggee process. (plus call may fail in LB scenario)
                }

                // The request event is reset before the finished event is set, so after finishing
                // the loop blocks on the next WaitOne instead of running the same request again.
                _retrieveWindowEvent.Reset(); // finished retrieving window handle thread task
                _retrieveWindowFinishedEvent.Set();  // signal waiting thread that retrieving window handle thread is finished
            }

            // Lets StopWindowFromAccessibleObjectThread stop waiting.
            _retrieveWindowHandleThreadStopped.Set(); // finish retrieving window handle thread
        }

        internal static void StartWindowFromAccessibleObjectThread()
        {
            // create Thread to retrieve window handle from accessible object and start it
            _retrieveWindowHandleThread = new Thread(new ThreadStart(WindowFromAccessibleObjectThread));
            // SetApartmentState must precede Start, and the COM calls on this thread then run in a
            // single-threaded apartment.
            _retrieveWindowHandleThread.SetApartmentState(ApartmentState.STA);

            // The flag is set before Start, so the loop does not find it false on entry and exit
            // at once.
            _keepRetrieveWindowHandleThread = true; // set flag to tell the do-while loop to keep reading request from event
            _retrieveWindowHandleThread.Start();
        }

        internal static void StopWindowFromAccessibleObjectThread()
        {
            if (null != _retrieveWindowHandleThread)
            {
                // The flag goes false before the request event is set, so the woken thread sees it
                // and exits.
                _keepRetrieveWindowHandleThread = false; // tell the do-while loop to stop reading request from event
                _retrieveWindowEvent.Set();
                // Waits up to 30 seconds and then clears the reference either way, so
                // UpdateWindowHandle stops handing work off.
                _retrieveWindowHandleThreadStopped.WaitOne(30000, true); // Allow 30 seconds for things to shutdown cleanly

                _retrieveWindowHandleThread = null;
            }
        }

        //------------------------------------------------------------------------
        // Routine      GetBoudingRectangle
        // Purpose      returns the bounding rectangle for the provided object
        // Parms        Out int xLeft - in screen coordinates (right up is positive)
        //              Out int yTop - in screen coordinates (right up is positive)
        //              Out int cxWidth - width of rectangle
        //              Out int cyHeight - height of rectangle
        // Return       Returns false if it failed to access the bounding rectangle.
        //------------------------------------------------------------------------
        internal bool GetBoudingRectangle(out int xLeft, out int yTop, out int cxWidth, out int cyHeight)
        {
            // All four outputs are -1 whenever the location read fails.
            cyHeight = cxWidth = yTop = xLeft = -1;

            Rect loc = SafeMsaaLocation("GetBoudingRectangle");
            if (loc == null)
                return false;

            xLeft  = loc.Left;
            yTop   = loc.Top;

            // For some reason, XP controls will bloat their HitTestRange because they have AccChildCount, 
            // but return empty boundingRects.  
            cxWidth  = loc.Width;
            cyHeight = loc.Height;

            return true;
        }

        //------------------------------------------------------------------------
        // Get ProcessId of the MsaaElementInfo object.
        // Returns: Process ID, 0 for unable to get process id.
        //------------------------------------------------------------------------
        internal int ProcessId()
        {
            // Re-resolves the window handle on every call, and returns 0 when none is found.
            int pid = 0;

            UpdateWindowHandle();

            if (IntPtr.Zero == _hWnd)
                return 0;

            NativeMethods.GetWindowThreadProcessId(_hWnd, ref pid);

            return pid;
        }

        //------------------------------------------------------------------------
        // Get all parent elements in the element hierarchy
        //------------------------------------------------------------------------
        internal MsaaElementInfoCollection Ancestors(out bool msaaTreeBroken)
        {
            // Each entry is a whole object with child id 0. A simple child first yields its
            // container _pAcc. Example: (list, 3) gives (list, 0), then list's parent, and so on
            // up to the root.
            MsaaElementInfoCollection ancestorElements = new MsaaElementInfoCollection();
            msaaTreeBroken = false;
            IAccessible parentAcc = _pAcc;
            object childId = _childId;
            int counter = 0;
            while (null != parentAcc)
            {
                try
                {
                    // Only a whole object climbs through accParent. A simple child's first step
                    // keeps parentAcc and just sets the child id to 0.
                    if (childId is int && 0 == (int)childId)
                    {
                        parentAcc = SafeMsaaParent(parentAcc);
                    }
                    else
                    {
                        childId = 0;
                    }
                    if (null != parentAcc)
                    {
                        ancestorElements.Add(new MsaaElementInfo(parentAcc, childId));
                    }
                    // The counter is checked after the add, so passes 0 through 101 can add
                    // entries and the 102nd pass stops with a warning and msaaTreeBroken set.
                    if (MAX_HIERARCHY_DEPTH < counter)
                    {
                        AddMsaaWarning("accParent", _errorHierarchyDepthString);
                        msaaTreeBroken = true;
                        return ancestorElements;
                    }
                }
                catch (COMException e)
                {
                    msaaTreeBroken = true;
                    AddMsaaWarning("accParent", e);
                    return ancestorElements;
                }
                ++counter;
            }

            return ancestorElements;
        }

        //------------------------------------------------------------------------
        // Get children Elements based ma.Children(bool includeInvisible, int role, int maxCount)
        //------------------------------------------------------------------------
        internal MsaaElementInfoCollection Children(bool includeInvisible, int role, int maxCount)
        {
            // Only a whole object with a COM reference has children here. Simple children or a
            // null _pAcc give an empty collection.
            MsaaElementInfoCollection children = new MsaaElementInfoCollection();
            if (null != _pAcc && _childId is int && ((int)_childId) == 0)
            {
                IAccessible tempChild = null;
                MsaaElementInfo msaaElement;
                IEnumerator objEnumerator = null;
                Type tTemp;
                int counter = 0;

                try
                {
                    // Enumerating _pAcc yields child ids or child objects. Any listed failure
                    // leaves the enumerator null, and the loop then falls back to numbered ids.
                    objEnumerator = (IEnumerator)_pAcc;
                    objEnumerator.Reset();
                }
                catch (InvalidCastException)
                {
                    objEnumerator = null;
                }
                catch (InvalidOperationException)
                {
                    objEnumerator = null;
                }
                catch (COMException)
                {
                    objEnumerator = null;
                }
                catch (FileNotFoundException)
                {
                    //ignore exception. This occures because mshtml.dll not found.
					objEnumerator = null;
               }

                // The child count sets the number of passes even while enumerating. A failed count
                // reads as 0, and the loop does nothing.
                int cChildCount = SafeMsagetChildCount("Children");
                for (int iChild = 0; iChild < cChildCount; ++iChild)
                {
                    msaaElement  = null;
                    object curObj = null;

                    // First iterate through any generic enumerators
                    if (null != objEnumerator)
                    {
                        try
                        {
                            // A failed MoveNext skips this pass with a warning, and the loop still
                            // ends after the child-count number of passes.
                            objEnumerator.MoveNext();
                        }
                        catch (COMException exc)
                        {
                            AddMsaaWarning(@"IEnumerator.MoveNext()", exc);
                            continue;
                        }

                        curObj = objEnumerator.Current;
                        if (null != curObj)
                        {
                            tTemp = curObj.GetType();
                        }
                        else
                        {
                            continue;
                        }

                        // A value-type item is taken as the child id for the get_accChild call
                        // below.
                        if (tTemp.IsValueType)
                        {
                            // we have a childId
                            counter = (int)objEnumerator.Current;
                        }
                    }
                    else
                    {
                        // Without an enumerator the ids are 1 through the count. Example: a count
                        // of 3 asks for children 1, 2 and 3.
                        tTemp = typeof(Int32);
                        counter = iChild + 1;
                    }

                    try
                    {
                        // Ids go through get_accChild. COM objects are used as IAccessible
                        // directly. Windows Forms and AccessibleUia objects are wrapped as they
                        // are. Any other item type is skipped.
                        if (tTemp.IsValueType)
                        {
                            try
                            {
                                object objChild = SafeMsaaChild("Children", _pAcc, counter);
                                tempChild = (IAccessible)objChild;
                            }
                            catch (InvalidCastException exc)
                            {
                                // A result that is not an IAccessible, such as an int, leaves
                                // tempChild null, and the child becomes a simple child below.
                                AddMsaaWarning(@"accTmpChild = (IAccessible)objChild", exc);
                                tempChild = null;
                            }
                        }
                        else if (tTemp.IsCOMObject)
                        {
                            tempChild = (IAccessible)objEnumerator.Current;
                        }
                        else if (tTemp == typeof(System.Windows.Forms.Control.ControlAccessibleObject))
                        {
                            msaaElement = new MsaaElementInfo((IAccessible)curObj, 0);
                        }
                        else if (tTemp == typeof(AccessibleUia))
                        {
                            msaaElement = new MsaaElementInfo((AccessibleUia)curObj, 0);
                        }
                        else
                        {
                            continue;
                        }

                        // A real child object becomes (child, 0). Otherwise the id is kept as a
                        // simple child of _pAcc.
                        if (null == msaaElement)
                        {
                            if (null != tempChild)
                            {
                                counter = 0;
                                msaaElement = new MsaaElementInfo(tempChild, counter);
                            }
                            else
                            {
                                msaaElement = new MsaaElementInfo(_pAcc, counter);
                            }
                        }
                        
                        if (false == includeInvisible)
                        {
                            //
                            // Update state and roles and include only not-invisible controls
                            //
                            msaaElement.UpdateMsaaState();
                            // Drops elements that are unavailable, or invisible without also being
                            // offscreen. Example: 0x18000 (INVISIBLE | OFFSCREEN) stays, 0x8000 is
                            // dropped, and 0x1 is dropped. A failed state read keeps the element.
                            if (msaaElement._msaaState is int && (
                                    (STATE_SYSTEM_INVISIBLE == (((int)msaaElement._msaaState) & STATE_SYSTEM_INVISIBLE) &&
                                     STATE_SYSTEM_OFFSCREEN != (((int)msaaElement._msaaState) & STATE_SYSTEM_OFFSCREEN)) ||
                                    ((((int)msaaElement._msaaState) & STATE_SYSTEM_UNAVAILABLE) == STATE_SYSTEM_UNAVAILABLE)
                               ))
                            {
                                continue;
                            }
                            //
                            // Update role and filter control based on the specified role
                            //
                            else if (role == ROLE_UNKNOWN || (msaaElement.UpdateMsaaRole(false) && role == msaaElement.RoleInt))
                            {
                                // ROLE_UNKNOWN accepts every role without reading it. Any other
                                // role is read without localized text and must equal RoleInt
                                // exactly.
                                children.Add(msaaElement);
                            }
                        }
                        else
                        {
                            //
                            // Include invisible controls and filter based on role only
                            //
                            if (role == ROLE_UNKNOWN || (msaaElement.UpdateMsaaRole(false) && role == msaaElement.RoleInt))
                            {
                                children.Add(msaaElement);
                            }
                        }
                    }
                    catch (Exception err)
                    {
                        // Any other exception in this pass is recorded and the child is skipped,
                        // so one broken child does not end the enumeration.
                        AddMsaaWarning("General Exception in get_accChild", err);
                        continue;
                    }

                    // 
                    // Optionally exit on reaching max count
                    //
                    if (0 < maxCount && maxCount == children.Count)
                    {
                        // A maxCount of 0 or less means no limit. Otherwise the loop stops once
                        // that many children were kept, which can be fewer than the number
                        // visited.
                        break;
                    }
                }
            }

            return children;
        }

        //------------------------------------------------------------------------
        // Get Element below specified coordinate
        //------------------------------------------------------------------------
        internal MsaaElementInfo GetElementInWindowBelow(Point relativeCoordinates, AccTechnology accTechnology)
        {
            // Returns null when the bounding rectangle cannot be read or no window below contains
            // the point.
            MsaaElementInfo tempAccessible = null;
            IntPtr hwnd = (IntPtr)0;
            NativeMethods.RECT bounding;

            int x, y, width, height;
            if (GetBoudingRectangle(out x, out y, out width, out height))
            {
                // The point is the element's top-left corner plus the offset. Example: a rectangle
                // at (100, 200) with an offset of (5, 10) gives (105, 210).
                x += (int)relativeCoordinates.X;
                y += (int)relativeCoordinates.Y;

                bounding = new NativeMethods.RECT();
                // Starts from _hWnd itself, not the Hwnd property, so the handle must already be
                // resolved, and walks the windows that follow it with GW_HWNDNEXT.
                hwnd = NativeMethods.GetWindow(_hWnd, NativeMethods.GW_HWNDNEXT);
                while (hwnd != IntPtr.Zero)
                {
                    if (NativeMethods.IsWindowVisible(hwnd))
                    {
                        if (NativeMethods.GetWindowRect(hwnd, ref bounding))
                        {
                            // The test is strict, so a point on the window's edge does not count
                            // as inside.
                            if (y > bounding.top && y < bounding.bottom &&
                                x > bounding.left && x < bounding.right)
                                break; // found it
                        }
                    }

                    hwnd = NativeMethods.GetWindow(hwnd, NativeMethods.GW_HWNDNEXT);
                }
            }

            if (hwnd != IntPtr.Zero)
            {
                tempAccessible = FromWindow(hwnd, accTechnology);

                // Hit testing repeats down the tree. An IAccessible result descends, an int result
                // becomes a simple child of the current object and ends the walk, and null or any
                // other result stops at the current element.
                object child = null != tempAccessible ? tempAccessible.SafeMsaaHitTest("GetElementInWindowBelow", x, y) : null;
                while (null != child)
                {
                    IAccessible accChild = child as IAccessible;
                    if (null != accChild)
                    {
                        tempAccessible = new MsaaElementInfo(accChild, 0);
                    }
                    else if (child is int)
                    {
                        tempAccessible = new MsaaElementInfo(tempAccessible._pAcc, child);
                        break;
                    }
                    else
                    {
                        break;
                    }

                    child = tempAccessible.SafeMsaaHitTest("GetElementInWindowBelow", x, y);
                }
            }

            return tempAccessible;
        }
        #endregion
        #region Methods to safely access MSAA properties
        //------------------------------------------------------------------------
        // Safely get ChildId
        //------------------------------------------------------------------------
        private int SafeChildId(string function)
        {
            // A missing or non-int id is recorded as a warning and read as 0, the object itself.
            if (_childId != null && _childId is int)
                return (int)_childId;

            AddMsaaWarning(function, "Child Id is null or not int");

            return 0;
        }

        //------------------------------------------------------------------------
        // Safely get a Child Element given a IAccessible object and childId
        //------------------------------------------------------------------------
        private object SafeMsaaChild(string function, IAccessible pAcc, object childId)
        {
            // Like the other Safe wrappers below, it returns null for a fixed set of exception
            // types and logs each under "get_accChild in <caller>". Any other exception type
            // propagates to the caller.
            if (pAcc == null)
                return null;

            string op = "get_accChild in " + function;
            try
            {
                return pAcc.get_accChild(childId);
            }
            catch (ArgumentException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
            catch (COMException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
            catch (InvalidCastException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
            catch (InvalidOperationException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
            catch (NotImplementedException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
            catch (NullReferenceException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
            catch (OutOfMemoryException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
            catch (System.Runtime.Remoting.RemotingException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
            catch (System.Runtime.InteropServices.InvalidComObjectException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
            catch (System.UnauthorizedAccessException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
        }

        //------------------------------------------------------------------------
        // Safely get a child from screen position
        //------------------------------------------------------------------------
        private object SafeMsaaHitTest(string function, int x, int y)
        {
            if (_pAcc == null)
                return null;

            // The result is an IAccessible, an int child id, or null.
            string op = @"accHitTest in " + function;
            try
            {
                return _pAcc.accHitTest(x, y);
            }
            catch (ArgumentException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
            catch (COMException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
            catch (InvalidCastException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
            catch (InvalidOperationException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
            catch (NotImplementedException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
            catch (NullReferenceException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
            catch (OutOfMemoryException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
            catch (System.Runtime.Remoting.RemotingException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
            catch (System.Runtime.InteropServices.InvalidComObjectException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
            catch (System.UnauthorizedAccessException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
        }

        //------------------------------------------------------------------------
        // Safely navigate to an element In the given direction
        //------------------------------------------------------------------------
        private object SafeNavigate(string function, int navDir)
        {
            if (_pAcc == null)
                return null;

            string op = @"accNavigate in " + function;
            try
            {
                // Navigates from this element's own child id, so a simple child navigates relative
                // to itself within _pAcc.
                return _pAcc.accNavigate(navDir, _childId);
            }
            catch (ArgumentException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
            catch (COMException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
            catch (InvalidCastException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
            catch (InvalidOperationException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
            catch (NotImplementedException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
            catch (NullReferenceException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
            catch (OutOfMemoryException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
            catch (System.Runtime.Remoting.RemotingException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
            catch (System.Runtime.InteropServices.InvalidComObjectException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
            catch (System.UnauthorizedAccessException e)
            {
                AddMsaaWarning(op, e);
                return null;
            }
        }

        //------------------------------------------------------------------------
        // Get accessible object from screen position
        //------------------------------------------------------------------------
        static private MsaaElementInfo SafeMsaaAccessibleObjectFromPoint(int x, int y, AccTechnology accTechnology)
        {
            try
            {
                IAccessible accessible = null;
                object child = null;
                int hr;
                NativeMethods.POINT pnt = new NativeMethods.POINT(x, y);
                // Success requires both a zero result and a non-null object. The returned child id
                // becomes the new element's child id.
                hr = UIElementFromPoint(pnt, ref accessible, ref child, accTechnology);
                if (hr == 0 && null != accessible)
                {
                    return new MsaaElementInfo(accessible, child);
                }
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }
            catch (COMException)
            {
                return null;
            }
            catch (InvalidCastException)
            {
                return null;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
            catch (NotImplementedException)
            {
                return null;
            }
            catch (NullReferenceException)
            {
                return null;
            }
            catch (OutOfMemoryException)
            {
                return null;
            }
            catch (System.Runtime.Remoting.RemotingException)
            {
                return null;
            }
            catch (System.Runtime.InteropServices.InvalidComObjectException)
            {
                return null;
            }
            catch (System.UnauthorizedAccessException)
            {
                return null;
            }
        }

        //------------------------------------------------------------------------
        // Params       Window handle
        //------------------------------------------------------------------------
        static private MsaaElementInfo SafeMsaaAccessibleObjectFromWindow(IntPtr hWnd, AccTechnology accTechnology)
        {
            try
            {
                IAccessible accessible = null;

                // Dead or zero handles give null without a lookup. Object id 0 and _riidGUID are
                // passed through for the MSAA call.
                if (IntPtr.Zero != hWnd && NativeMethods.IsWindow(hWnd))
                {
                    int hr = UIElementFromWindow(hWnd, 0, ref _riidGUID, ref accessible, accTechnology);
                    if (0 == hr)
                    {
                        // The handle is stored as the backup, so later lookups reuse it.
                        return new MsaaElementInfo(hWnd, accessible, 0);
                    }
                }
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }
            catch (COMException)
            {
                return null;
            }
            catch (InvalidCastException)
            {
                return null;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
            catch (NotImplementedException)
            {
                return null;
            }
            catch (NullReferenceException)
            {
                return null;
            }
            catch (OutOfMemoryException)
            {
                return null;
            }
            catch (System.Runtime.Remoting.RemotingException)
            {
                return null;
            }
            catch (System.Runtime.InteropServices.InvalidComObjectException)
            {
                return null;
            }
            catch (System.UnauthorizedAccessException)
            {
                return null;
            }
        }

        //------------------------------------------------------------------------
        // Safely get parent element
        //------------------------------------------------------------------------
        internal static IAccessible SafeMsaaParent(IAccessible pAcc)
        {
            // This static form records no warnings, since it has no element to record them on. Any
            // listed failure, or a parent that is not an IAccessible, gives null.
            try
            {
                return (IAccessible)pAcc.accParent;
            }
            catch (ArgumentException)
            {
                return null;
            }
            catch (COMException)
            {
                return null;
            }
            catch (InvalidCastException)
            {
                return null;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
            catch (NotImplementedException)
            {
                return null;
            }
            catch (NullReferenceException)
            {
                return null;
            }
            catch (OutOfMemoryException)
            {
                return null;
            }
            catch (System.Runtime.Remoting.RemotingException)
            {
                return null;
            }
            catch (System.Runtime.InteropServices.InvalidComObjectException)
            {
                return null;
            }
            catch (System.UnauthorizedAccessException)
            {
                return null;
            }
        }

        //------------------------------------------------------------------------
        // Generic safe method to access any MSAA property
        //------------------------------------------------------------------------
        private object GenericSafeMsaaMethod(string function, string msaaMethod)
        {
            if (_pAcc == null)
                return null;

            try
            {
                // Dispatches on the exact method text. Per-child properties pass the child id from
                // SafeChildId, while focus, selection, parent and child count are read for the
                // object as a whole.
                if (msaaMethod == "get_accName")
                    return _pAcc.get_accName(SafeChildId(msaaMethod + " in " + function));

                else if (msaaMethod == "get_accValue")
                    return _pAcc.get_accValue(SafeChildId(msaaMethod + " in " + function));

                else if (msaaMethod == "get_accDescription")
                    return _pAcc.get_accDescription(SafeChildId(msaaMethod + " in " + function));

                else if (msaaMethod == "get_accRole")
                    return _pAcc.get_accRole(SafeChildId(msaaMethod + " in " + function));

                else if (msaaMethod == "get_accState")
                    return _pAcc.get_accState(SafeChildId(msaaMethod + " in " + function));

                else if (msaaMethod == "get_accFocus")
                    return _pAcc.accFocus;

                else if (msaaMethod == "get_accSelection")
                    return _pAcc.accSelection;

                else if (msaaMethod == "get_accParent")
                    return _pAcc.accParent;

                else if (msaaMethod == "get_accChildCount")
                    return _pAcc.accChildCount;

                else if (msaaMethod == "accLocation")
                {
                    int x, y, w, h;
                    // Returns the location as a boxed Rect, which SafeMsaaLocation casts back.
                    _pAcc.accLocation(out x, out y, out w, out h, SafeChildId(msaaMethod + " in " + function));
                    return new Rect(x, y, w, h);
                }
            }

            // Catches all the known exceptions that can be thrown by these
            // methods so that all other ones will get to the debugger
            catch (ArgumentException e)
            {
                AddMsaaWarning(msaaMethod, e);
                return null;
            }
            catch (COMException e)
            {
                AddMsaaWarning(msaaMethod, e);
                return null;
            }
            catch (InvalidCastException e)
            {
                AddMsaaWarning(msaaMethod, e);
                return null;
            }
            catch (InvalidOperationException e)
            {
                AddMsaaWarning(msaaMethod, e);
                return null;
            }
            catch (NotImplementedException e)
            {
                AddMsaaWarning(msaaMethod, e);
                return null;
            }
            catch (NullReferenceException e)
            {
                AddMsaaWarning(msaaMethod, e);
                return null;
            }
            catch (OutOfMemoryException e)
            {
                AddMsaaWarning(msaaMethod, e);
                return null;
            }
            catch (System.Runtime.Remoting.RemotingException e)
            {
                AddMsaaWarning(msaaMethod, e);
                return null;
            }
            catch (System.Runtime.InteropServices.InvalidComObjectException e)
            {
                AddMsaaWarning(msaaMethod, e);
                return null;
            }
            catch (System.UnauthorizedAccessException e)
            {
                AddMsaaWarning(msaaMethod, e);
                // An access-denied value read is taken as a password field: the value becomes "*"
                // and the flag is set for HasPasswordProperty.
                if (msaaMethod == "get_accValue")
                {
                    _hasPasswordProperty = true;
                    return "*";
                }
                return null;
            }

            // Reached for a method text not listed above, which returns null without a warning.
            return null;
        }

        //------------------------------------------------------------------------
        // Safely get Accessible name of the element
        //------------------------------------------------------------------------
        private string SafeMsaaName(string function)
        {
            try
            {
                // The cast throws InvalidCastException when the property returns something other
                // than a string, and that case is treated as no name.
                return (string)GenericSafeMsaaMethod(function, "get_accName");
            }
            catch (InvalidCastException)
            {
                return null;
            }
        }

        //------------------------------------------------------------------------
        // Safely get Accessible value of the element (for edit boxes and the like)
        //------------------------------------------------------------------------
        private string SafeMsaaValue(string function)
        {
            // Same pattern as SafeMsaaName, so a non-string value reads as null. The "*"
            // placeholder passes through as a string.
            try
            {
                return (string)GenericSafeMsaaMethod(function, "get_accValue");
            }
            catch (InvalidCastException)
            {
                return null;
            }
        }

        //------------------------------------------------------------------------
        // Safely get Accessible description of the element
        //------------------------------------------------------------------------
        private string SafeMsaaDescription(string function)
        {
            try
            {
                return (string)GenericSafeMsaaMethod(function, "get_accDescription");
            }
            catch (InvalidCastException)
            {
                return null;
            }
        }

        //------------------------------------------------------------------------
        // Safely get Accessible role of the element
        // For reporting, We want to keep this as an int for internal consistency
        //
        // Changing to an object to accomadate UIA control type, which are
        // GUIDs
        //------------------------------------------------------------------------
        private object SafeMsaaRole(string function)
        {
            // Returns the raw object: an int, a string, or null. UpdateMsaaRole decides which case
            // applies.
            return GenericSafeMsaaMethod(function, "get_accRole");
        }

        //------------------------------------------------------------------------
        // Safely get Accessible state of the element
        //------------------------------------------------------------------------
        private object SafeMsaaState(string function)
        {
            return GenericSafeMsaaMethod(function, "get_accState");
        }

        //------------------------------------------------------------------------
        // Safely get the currently focused element
        //------------------------------------------------------------------------
        private object SafeMsaaFocused(string function)
        {
            return GenericSafeMsaaMethod(function, "get_accFocus");
        }

        //------------------------------------------------------------------------
        // Safely get the currently selected element
        //------------------------------------------------------------------------
        private object SafeMsaaSelection(string function)
        {
            return GenericSafeMsaaMethod(function, "get_accSelection");
        }

        //------------------------------------------------------------------------
        // Safely get Accessible object parent
        //------------------------------------------------------------------------
        internal IAccessible SafeMsaaParent(string function)
        {
            try
            {
                // A parent that is not an IAccessible reads as null.
                return (IAccessible)GenericSafeMsaaMethod(function, "get_accParent");
            }
            catch (InvalidCastException)
            {
                return null;
            }
        }

        //------------------------------------------------------------------------
        // Safely get the Child Count of the Accessible object
        //------------------------------------------------------------------------
        private int SafeMsagetChildCount(string function)
        {
            // A failed read or a non-int result reads as zero children.
            object numChildren = GenericSafeMsaaMethod(function, "get_accChildCount");
            return (numChildren == null || !(numChildren is int)) ? 0 : (int)numChildren;
        }

        //------------------------------------------------------------------------
        // Safely get location of the element
        //------------------------------------------------------------------------
        private Rect SafeMsaaLocation(string function)
        {
            try
            {
                // Null comes back when the location read failed.
                return (Rect)GenericSafeMsaaMethod(function, "accLocation");
            }
            catch (InvalidCastException)
            {
                return null;
            }
        }
        #endregion

        #region Methods for generating query IDs

        //------------------------------------------------------------------------
        // Compares two MSAA elements to determine if they are the same.  Useful
        // when we need to determine if an element dropped down has the same
        // properties as it did before it was dropped.
        //------------------------------------------------------------------------
        static private bool CompareMsaaElements(MsaaElementInfo lhMsaaElement, MsaaElementInfo rhMsaaElement)
        {
            // If one or more is NULL, then it can't be same
            if (null == lhMsaaElement || null == rhMsaaElement)
                return false;

            // When both objects are exactly AccessibleUia, only the RuntimeId arrays are compared,
            // element by element. Example: [42, 7] equals [42, 7], while [42] versus [42, 7] fails
            // on length.
            if (null != lhMsaaElement._pAcc &&
                null != rhMsaaElement._pAcc &&
                typeof(AccessibleUia) == lhMsaaElement._pAcc.GetType() &&
                typeof(AccessibleUia) == rhMsaaElement._pAcc.GetType())
            {
                int[] lhRuntimeId = ((AccessibleUia)lhMsaaElement._pAcc).RuntimeId;
                int[] rhRuntimeId = ((AccessibleUia)rhMsaaElement._pAcc).RuntimeId;
                int costElementsLength = lhRuntimeId.Length;
                if (costElementsLength != rhRuntimeId.Length)
                {
                    return false;
                }
            
                for (int i = 0; i < costElementsLength ; i++)
                {
                    if (lhRuntimeId[i] != rhRuntimeId[i]) 
                    {
                        return false;
                    }
                }
                
                return true;
            }

            // Refreshes both elements. The one-time half of UpdateMsaaInfo runs at most once per
            // element, so later comparisons reuse the window, class and name read the first time.
            lhMsaaElement.UpdateMsaaInfo(false);
            rhMsaaElement.UpdateMsaaInfo(false);

            // If they don't have the same window handle, they're not the same
            // If one or both of them doesn't have a window handle, we'll compare based on 
            // the remaining available parameters            
            if (lhMsaaElement._hWnd != IntPtr.Zero && 
                rhMsaaElement._hWnd != IntPtr.Zero &&
                lhMsaaElement._hWnd != rhMsaaElement._hWnd)
                return false;

            // If they both don't have child IDs then we compare the other parameters
            if (lhMsaaElement._childId == null && rhMsaaElement._childId == null)
            {
                // When both child ids are null the method returns true at once, and name, role and
                // class are not compared on this path.
                return true;
            }

            else if (lhMsaaElement._childId == null || rhMsaaElement._childId == null)
            {
                return false;
            }

            // The current element is the same as the control the mouse is hovering
            // over if it has the same child id, msaa name, class name and msaa role
            else if ((int)lhMsaaElement._childId == (int)rhMsaaElement._childId &&
                     lhMsaaElement._msaaName == rhMsaaElement._msaaName &&
                     lhMsaaElement._msaaRoleText == rhMsaaElement._msaaRoleText &&
                     lhMsaaElement._className == rhMsaaElement.ClassName)
            {
                // Equal child ids, names, role texts and class names mean the same element.
                return true;
            }

            return false;
        }

        //------------------------------------------------------------------------
        // Generate a clickable point given an MSAA element
        //------------------------------------------------------------------------
        private bool GetClickablePoint(out Point clickablePoint)
        {
            // The result is (0, 0) whenever the method returns false.
            clickablePoint = new Point(0, 0);
            Point testPoint = new Point(0, 0);

            if (null == _pAcc)
                return false;

            int xLeft, yTop, cxWidth, cyHeight;
            if (!GetBoudingRectangle(out xLeft, out yTop, out cxWidth, out cyHeight))
                return false;

            // Five probes: the center, then points 2 pixels inside the left, right, top and bottom
            // edges at mid-line. Example: rectangle (100, 50, 40, 20) probes (120,60), (102,60),
            // (138,60), (120,52) and (120,68).
            Point[] testCenterPoints = new Point[]
            {
                new Point((xLeft) + (cxWidth/2), (yTop) + (cyHeight/2)),
                new Point((xLeft) + (2), (yTop) + (cyHeight/2)),
                new Point((xLeft) + (cxWidth - 2), (yTop) + (cyHeight/2)),
                new Point((xLeft) + (cxWidth/2), (yTop) + (2)),
                new Point((xLeft) + (cxWidth/2),(yTop) + (cyHeight - 2))
            };

            foreach (Point pT in testCenterPoints)
            {
                // Each probe builds a fresh element at that point and compares it with this one.
                // Because a comparison may call UpdateMsaaInfo, probing can be slow.
                if (CompareMsaaElements(this, FromPoint((int)pT.X, (int)pT.Y, _accTechnology)))
                {
                    clickablePoint = new Point(pT.X, pT.Y);
                    return true;
                }
            }

            // Then walks the diagonal in 10-pixel steps along x, with y kept proportional.
            // Example: for (100, 50, 40, 20) the ratio is 0.5 and the points are (100,50),
            // (110,55), (120,60), (130,65) and (140,70).
            float heightToWidth = ((float)cyHeight) / ((float)cxWidth);
            for (testPoint.X = xLeft,
                 testPoint.Y = yTop;
                 (testPoint.X <= xLeft + cxWidth &&
                  testPoint.Y <= yTop + cyHeight);
                 testPoint.X += 10, testPoint.Y = yTop + (int)((testPoint.X - xLeft) * heightToWidth))
            {
                if (CompareMsaaElements(this, FromPoint((int)testPoint.X, (int)testPoint.Y, _accTechnology)))
                {
                    clickablePoint = new Point(testPoint.X, testPoint.Y);
                    return true;
                }
            }

            return false;
        }

        //------------------------------------------------------------------------
        // Generates a single QueryId suitable for a QTree expression based on a target element
        // NOTE: The caller should generate the tree of objects first
        //------------------------------------------------------------------------
        internal bool GenerateSingleQueryId(
                NativeCollectorRecordingOptions recordingOptions,
                SingleQIdGenerationFlags generationFlags)
        {
            // Conditions are tried in a fixed priority order: automation id, then control name,
            // then control id, then a combination of HTML, name, role and class. Single quotes
            // inside values are doubled, so "Bob's" is written as 'Bob''s'.
            _singleQueryId = "";

            bool usedHtmlAttributes      = false;
            bool usedName                = false;
            bool usedMsaaRole            = false;
            string modifiedClassName     = null;

            // The control id is used only when the recording options allow it and the caller did
            // not pass DontUseControlId.
            bool useControlId = recordingOptions.UseControlId && 0 == (generationFlags & SingleQIdGenerationFlags.DontUseControlId);
            bool useHtmlId    = recordingOptions.UseHtmlId;

            bool alwaysUseHTMLInfo = 0 != (generationFlags & SingleQIdGenerationFlags.UseHTMLInfo);
            bool useName           = 0 != (generationFlags & SingleQIdGenerationFlags.UseName);
            bool supportLanguageNeutralWindows = 0 != (generationFlags & SingleQIdGenerationFlags.UseLanguageNeutralWindowId);

            if (null != _automationId && 0 < _automationId.Length)
            {
                string defaultControlIdString = _controlId.ToString(CultureInfo.InvariantCulture);
                // An automation id equal to the numeric control id text is written as a ControlId
                // condition instead. Example: automation id "1001" with control id 1001 gives
                // ControlId = '1001'.
                if (!_automationId.Equals(defaultControlIdString, StringComparison.InvariantCulture))
                {
                    _singleQueryId = "AutomationId = \'" + _automationId.Replace("\'","\'\'") + "\'";
                }
                else
                {
                    _singleQueryId = "ControlId = \'" + defaultControlIdString + "\'";
                }
            }
            else if (supportLanguageNeutralWindows && null != _controlName && 0 < _controlName.Length)
            {
                // Control name and control id are used only when the caller asks for
                // language-neutral window ids.
                _singleQueryId = "ControlName = \'" + _controlName.Replace("\'","\'\'") + "\'";
            }
            else if (supportLanguageNeutralWindows && useControlId && (0 < _controlId && _controlId != (int)_hWnd))
            {
                // A control id that matches the handle's numeric value is not used.
                _singleQueryId = "ControlId = \'" + _controlId.ToString(CultureInfo.InvariantCulture) + "\'";
            }
            else
            {
                if(alwaysUseHTMLInfo || useHtmlId)
                {
                    // The HTML id is written whenever HTML info is forced or the options ask for
                    // HTML ids and the element has one.
                    if (_htmlId != null)
                    {
                        _singleQueryId = "HTML.Id = \'" + _htmlId.Replace("\'","\'\'") + "\' && ";
                        usedHtmlAttributes = true;
                    }
                }
                // Name is appended only when the flags ask for it. Example: name "OK" with role
                // "push button" yields Name = 'OK' && Role = 'push button'.
                if (useName && _msaaName != null && _msaaName.Length > 0)
                {
                    string name = _msaaName.Replace("\'","\'\'");
                    _singleQueryId += "Name = \'" + name + "\' && ";
                    usedName = true;
                }
                else if (alwaysUseHTMLInfo && _htmlId == null)
                {
                    // Without an HTML id the first available HTML value is used, in the order tag
                    // name, outer HTML, inner HTML, outer text, inner text. Assignment is safe
                    // here because nothing was written before this point.
                    if (_htmltagName != null)
                    {
                        _singleQueryId = "HTML.TagName = \'" + _htmltagName + "\' && ";
                        usedHtmlAttributes = true;
                    }
                    else if (_htmlOuterHTML != null)
                    {
                        _singleQueryId = "HTML.OuterHTML = \'" + _htmlOuterHTML.Replace("\'","\'\'") + "\' && ";
                        usedHtmlAttributes = true;
                    }
                    else if (_htmlInnerHTML != null)
                    {
                        _singleQueryId = "HTML.InnerHTML = \'" + _htmlInnerHTML.Replace("\'","\'\'") + "\' && ";
                        usedHtmlAttributes = true;
                    }
                    else if (_htmlOuterText != null)
                    {
                        _singleQueryId = "HTML.OuterText = \'" + _htmlOuterText.Replace("\'","\'\'") + "\' && ";
                        usedHtmlAttributes = true;
                    }
                    else if (_htmlInnerText != null)
                    {
                        _singleQueryId = "HTML.IdInnerText = \'" + _htmlInnerText.Replace("\'","\'\'") + "\' && ";
                        usedHtmlAttributes = true;
                    }
                }
                // Role text is written unescaped, which matches the table words and may differ for
                // localized text.
                if (null != _msaaRoleText && _msaaRoleText.Length > 0)
                {
                    _singleQueryId += "Role = \'" + _msaaRoleText + "\' && ";
                    usedMsaaRole = true;
                }
                if (null != _className)
                {
                    // When RecordedStep.FixDynamicClassName changes the class name, the "=>"
                    // operator is written instead of "=".
                    modifiedClassName = RecordedStep.FixDynamicClassName(_className);
                }
                // The class is added when a requested name or HTML attribute could not be used, or
                // when no role was written and a class name exists.
                if (!((!useName || usedName) &&
                      (!alwaysUseHTMLInfo || usedHtmlAttributes) &&
                      (usedMsaaRole || null == modifiedClassName || 0 == modifiedClassName.Length)))
                {
                    if (modifiedClassName == _className)
                    {
                        _singleQueryId += "ClassName = \'" + _className + "\' && ";
                    }
                    else
                    {
                        _singleQueryId += "ClassName => \'" + modifiedClassName + "\' && ";
                    }
                }

                if (_singleQueryId.EndsWith(" && ", StringComparison.Ordinal))
                {
                    // Removes the four-character " && " left after the last condition.
                    _singleQueryId = _singleQueryId.Substring(0, _singleQueryId.Length - 4);
                }
            }

            if (_singleQueryId.Length == 0)
            {
                // Written when nothing was usable. The method still returns normally.
                _singleQueryId = "ERROR: Not enough information to generate QueryId! Use 'Instance = n' to workaround the problem";
            }

            // True only when an HTML condition was written. The automation id, control name and
            // control id branches return false.
            return usedHtmlAttributes;
        }
        #endregion

        #region utility functions

        //------------------------------------------------------------------------
        // Is this element same as another element
        //------------------------------------------------------------------------
        internal bool SameAs(MsaaElementInfo rhMsaaElement)
        {
            // Same rules as CompareMsaaElements, including refreshing both elements' info.
            return CompareMsaaElements(this, rhMsaaElement);
        }

        //------------------------------------------------------------------------
        // Add a warning detected during MSAA data collection
        //------------------------------------------------------------------------
        private void AddMsaaWarning(string function, Exception ex)
        {
            // Produces text such as: Operation "get_accName in X" failed with Exception "message".
            _msaaWarnings.Add("Operation \"" + function + "\" failed with Exception \"" + ex.Message + "\"");
        }

        private void AddMsaaWarning(string function, string additionalInfo)
        {
            // Produces: Operation "function" - "info". Either part is left out when null.
            string temp = "";
            if (null != function)
            {
                temp += "Operation \"" + function + "\" - ";
            }
            if (null != additionalInfo)
            {
                temp += "\"" + additionalInfo + "\"";
            }

            _msaaWarnings.Add(temp);
        }

        //-----------------------------------------------------------------------
        // Get window handle of parent by checking against
        // each ancestor's window handle returned with AccessibleObjectFromWindow
        //------------------------------------------------------------------------
        static public uint WindowFromUIElement(IAccessible pAcc, ref IntPtr hWnd)
        {
            // Routes on the object's exact type: AccessibleUia objects use their own lookup, and
            // the rest use the native call.
            if (IsAccessibleUia(pAcc))
            {
                return AccessibleUia.WindowFromAccessible(pAcc, ref hWnd);
            }

            return NativeMethods.WindowFromAccessibleObject(pAcc, ref hWnd);
        }

        //------------------------------------------------------------------------
        // Encapsulates function with accessible technology
        //------------------------------------------------------------------------
        static public int UIElementFromWindow(
            IntPtr hWnd, 
            int dwObjectID, 
            ref Guid riid, 
            ref IAccessible pAcc, 
            AccTechnology accTechnology)
        {
            if (accTechnology == AccTechnology.MSAA)
            {
                // On the MSAA path the native call's result code is returned unchanged.
                return NativeMethods.AccessibleObjectFromWindow(hWnd, dwObjectID, ref riid, ref pAcc);
            }
            else if (accTechnology == AccTechnology.UIA)
            {
                // The UIA path reports 0 whatever AccessibleUia.FromWindow returns. Any technology
                // other than these two throws NotImplementedException.
                pAcc = AccessibleUia.FromWindow(hWnd);
                return 0;
            }
            else
            {
                throw new NotImplementedException("Acssictive technology is not supported");
            }
        }

        //------------------------------------------------------------------------
        // Encapsulates functions with accessible technology, AccessibleObjectFromPoint or FindElementAtPos
        //------------------------------------------------------------------------
        static public int UIElementFromPoint(
            NativeMethods.POINT ptScreen, 
            ref IAccessible pAcc, 
            ref object child, 
            AccTechnology accTechnology)
        {
            if (accTechnology == AccTechnology.MSAA)
            {
                return NativeMethods.AccessibleObjectFromPoint(ptScreen, ref pAcc, ref child);
            }
            else if (accTechnology == AccTechnology.UIA)
            {
                // The UIA path always reports child id 0 and result 0.
                pAcc = AccessibleUia.FromPoint(ptScreen.x, ptScreen.y);
                child = 0;
                return 0;
            }
            else
            {
                throw new NotImplementedException("Acssictive technology is not supported");
            }
        }

        public static bool IsAccessibleUia(IAccessible pAcc)
        {
            if (null == pAcc)
            {
                return false;
            }

            // An exact type match, so a subclass of AccessibleUia is treated as MSAA.
            return (typeof(AccessibleUia) == pAcc.GetType());
        }

        #endregion
    }
}
