/*
 * Records one user action on a UI element and builds the identification strings used to find that
 * element again. A step is created from an accessibility element, a click offset and a time.
 * UpdateRecordedStep then walks the element's accessibility ancestors and stacks per-element query
 * parts with InsertStringWithUniqueDelimiter. It also resolves a parent window through
 * UpdateParentWindow, which fills the parent-window name, class and MSAA-name fields that the
 * query builders read afterwards. GenerateFullQueryId and GenerateWindowQueryId build longer
 * diagnostic ids from the same base element and those parent-window fields.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using MS.RecordPlaybackFramework;
using MS.RecordPlaybackFramework.Extensions;
using System.Globalization;
using System.Collections.Specialized;
using System.IO;

namespace MS.RecordPlaybackFramework.RpfNativeCollector
{
    /// <summary>
    /// Every field not marked [NonSerialized] travels with the step. The live base element, window
    /// handles and the sibling-search scratch state do not, so they are null or zero after
    /// deserialization and after the copy constructor.
    /// </summary>
    [Serializable]
    internal class RecordedStep : IRpfRecordedStep, IDisposable
    {
        #region Fields

        /// <summary>
        /// Element path collected by UpdateMsaaElementInfoInRecordedStep: index 0 is the base
        /// element and each later entry is an ancestor visited on the way up. The QueryId of index
        /// 0 receives the final short query id.
        /// </summary>
        private MsaaElementInfoCollection _msaaElements;
        private string _actionName;
        private Point _coordinates;
        private Point _coordinatesAbsolute;
        private string _keyModifiers;
        /// <summary>
        /// Text built in InitializeRecordedStep: the invariant-culture date text followed by the
        /// second and millisecond in parentheses.
        /// </summary>
        private string _time;
        /// <summary>
        /// These three are written by UpdateParentWindow: the window text, the class after
        /// FixDynamicClassName, and an accessible name used when the text is empty or the window
        /// class was filtered out. The query builders read them afterwards.
        /// </summary>
        private string _parentWindowName;
        private string _parentWindowClass;
        private string _parentWindowMsaaName;
        /// <summary>
        /// Holds a private copy of the caller's array, so later changes to the caller's array do
        /// not reach the step.
        /// </summary>
        private string[] _additionalInfo;
        private string _targetProcessName;
        /// <summary>
        /// After UpdateLoadedModulesInfo this holds only the directory of the target process's main
        /// module, not the file name.
        /// </summary>
        internal string _mainModulePath;
        private string[] _loadedFileNames;
        private string _recordingPerformance;
        /// <summary>
        /// Only stored and copied here; it is set through the SortingKey property.
        /// </summary>
        long _sortingKey;
        /// <summary>
        /// Captured from NativeCollector._recordingOptions at construction. It decides whether
        /// control ids are used, whether HTML DOM info is collected and whether the
        /// nameless-element NextTo search runs.
        /// </summary>
        private NativeCollectorRecordingOptions _recordingOptions;
        private byte[] _snapShotBuffer;

        //
        // following members are not serialized, used only during recording
        //
        // Used to avoid re-entering NativeCollector constructor when
        // Automatable elements in WPF throw exceptions in ElementHasLanguageNeutralId().
        [NonSerialized]
        private bool _processingRecordedStep;
        /// <summary>
        /// Result of UpdateParentWindow. Inside that method the field also serves as the walking
        /// cursor, so its value is only meaningful after the method returns.
        /// </summary>
        [NonSerialized]
        internal IntPtr _hWndParentWindow;
        /// <summary>
        /// Base element of the step. It is disposed by Dispose() and is not copied by the copy
        /// constructor.
        /// </summary>
        [NonSerialized]
        internal MsaaElementInfo _msaaElementInfo;
        /// <summary>
        /// FindChildWithClassCallback can only receive a handle and an IntPtr, so the class to
        /// match and the running count are passed through these two fields. The count must be reset
        /// to 0 before each enumeration.
        /// </summary>
        [NonSerialized]
        private string _classNameOfSiblingWindow;
        [NonSerialized]
        private int _numberOfFoundSiblingWindows;
        /// <summary>
        /// Cache for MsaaNameForParentWindow and MsaaRoleForParentWindow. UpdateParentWindow nulls
        /// it at each window it visits, so the cache never outlives the window it was built for.
        /// </summary>
        [NonSerialized]
        private MsaaElementInfo _msaaElementParentWindow;

        // Determines whether the object has been disposed
        private bool _disposed;

        /// <summary>
        /// Fragments matched case-insensitively anywhere inside a candidate parent window's class.
        /// A match makes UpdateParentWindow refuse that window as the parent; for example,
        /// "SysTreeView32" contains "Tree".
        /// </summary>
        private static string[] NotAcceptableClassesPartial = new string[]
        {
            "Grid",
            "List",
            "Tree",
            "Tab",
            "Edit",
            "Combo",
            "Button",
            "Edit",
            "AfxControlBar",
            "ToolBarWindow"
        };

        /// <summary>
        /// Within classes already rejected by the partial list, a class containing one of these
        /// fragments can still become the fallback parent when it has a non-empty MSAA name.
        /// "ToolBarWindow" is in both lists, so "ToolBarWindow32" is never taken directly but can
        /// become the MSAA-name fallback.
        /// </summary>
        private static string[] AcceptableForFairWindowClassesPartial = new string[]
        {
            "ToolBarWindow"
        };

        /// <summary>
        /// Compared with ==, so only a whole, case-sensitive class name matches.
        /// </summary>
        private static string[] NotAcceptableClassesExact = new string[]
        {
            "MsoCommandBar",
            "MsoCommandBarDock",
            "WorkerW",
            "MMCChildFrm"
        };

        /// <summary>
        /// Upper bound on moves in the sibling walk of UpdateMSAAElementsForNamelessElement. Each
        /// attempt is one previous-sibling move or one hop through the parent's previous sibling
        /// into its last child.
        /// </summary>
        private static int ATTEMPTS_FOR_NAMELESS_ELEMENT = 100;

        /// <summary>
        /// MSAA navigation directions passed to NavigateTo.
        /// </summary>
        private const int NAVDIR_PREVIOUS = 6;
        private const int NAVDIR_LASTCHILD = 8;

        /// <summary>
        /// MSAA role numbers compared against RoleInt.
        /// </summary>
        private const int ROLE_SYSTEM_MENUBAR = 2;
        private const int ROLE_SYSTEM_ROW = 28;
        private const int ROLE_SYSTEM_LIST = 33;
        private const int ROLE_SYSTEM_LISTITEM = 34;
        private const int ROLE_SYSTEM_OUTLINE = 35;
        private const int ROLE_SYSTEM_OUTLINEITEM = 36;
        private const int ROLE_SYSTEM_COMBOBOX = 46;
        private const int ROLE_SYSTEM_DROPLIST = 47;

        #endregion Fields

        #region Properties

        internal MsaaElementInfoCollection MsaaElements
        {
            get { return _msaaElements; }
        }

        internal string ActionName
        {
            get { return _actionName; }
            set { _actionName = value; }
        }

        internal Point Coordinates
        {
            get { return _coordinates; }
        }

        /// <summary>
        /// Offset plus the top-left of the element's bounding rectangle, computed at construction.
        /// For example, a click at (5,3) on an element whose rectangle starts at (100,200) gives
        /// (105,203). It stays (0,0) when the step is built outside recording or without an
        /// element.
        /// </summary>
        internal Point AbsoluteCoordinates
        {
            get { return _coordinatesAbsolute; }
        }

        internal string KeyModifiers
        {
            get { return _keyModifiers; }
            set { _keyModifiers = value; }
        }

        internal string Time
        {
            get { return _time; }
            set { _time = value; }
        }

        internal string ParentWindowName
        {
            get { return _parentWindowName; }
            set { _parentWindowName = value; }
        }

        internal string ParentWindowClass
        {
            get { return _parentWindowClass; }
            set { _parentWindowClass = value; }
        }

        internal string ParentWindowMsaaName
        {
            get { return _parentWindowMsaaName; }
            set { _parentWindowMsaaName = value; }
        }

        internal byte[] SnapshotBuffer
        {
            get { return _snapShotBuffer; }
            set { _snapShotBuffer = value; }
        }

        internal string TargetProcessName
        {
            get { return _targetProcessName; }
        }

        internal string MainModulePath
        {
            get { return _mainModulePath; }
        }

        internal string[] LoadedFileNames
        {
            get { return _loadedFileNames; }
        }

        internal string RecordingPerformance
        {
            get { return _recordingPerformance; }
            set { _recordingPerformance = value; }
        }

        public long SortingKey
        {
            get { return _sortingKey; }
            set { _sortingKey = value; }
        }

        internal NativeCollectorRecordingOptions RecordingOptions
        {
            get { return _recordingOptions; }
            set { _recordingOptions = value; }
        }

        #endregion Properties

        #region Methods

        #region Constructors/Disposal

        /// <summary>
        /// Used by the extreamly fast serialization
        /// </summary>
        internal RecordedStep(RecordedStep recordedStep)
        {
            // A null source leaves every field at its default, including a null element list.
            if (recordedStep == null) { return; }

            // The list is new but holds the same element objects as the source, so the elements
            // themselves are shared between the two steps.
            _msaaElements = new MsaaElementInfoCollection();

            if (recordedStep._msaaElements != null)
            {
                foreach (MsaaElementInfo msaaElementInfo in recordedStep._msaaElements)
                {
                    _msaaElements.Add(msaaElementInfo);
                }
            }

            _actionName = recordedStep._actionName;
            _coordinates = recordedStep._coordinates;
            _coordinatesAbsolute = recordedStep._coordinatesAbsolute;
            _time = recordedStep._time;
            _keyModifiers = recordedStep._keyModifiers;
            if (recordedStep._additionalInfo != null)
            {
                // Arrays are cloned so that the two steps never share array storage; null arrays
                // stay null.
                _additionalInfo = (string[])recordedStep._additionalInfo.Clone();
            }
            _parentWindowName = recordedStep._parentWindowName;
            _parentWindowClass = recordedStep._parentWindowClass;
            _parentWindowMsaaName = recordedStep._parentWindowMsaaName;
            _sortingKey = recordedStep._sortingKey;
            // Read through the property, which returns the same field.
            _recordingOptions = recordedStep.RecordingOptions;
            _targetProcessName = recordedStep._targetProcessName;
            _mainModulePath = recordedStep._mainModulePath;
            if (recordedStep._loadedFileNames != null)
            {
                _loadedFileNames = (string[])recordedStep._loadedFileNames.Clone();
            }
            _recordingPerformance = recordedStep._recordingPerformance;
            if (recordedStep.SnapshotBuffer != null)
            {
                // The snapshot bytes are cloned as well, so changing one step's buffer does not
                // touch the other.
                _snapShotBuffer = (byte[])recordedStep.SnapshotBuffer.Clone();
            }
        }

        internal RecordedStep(MsaaElementInfo msaaElementInfo, string actionName, Point coordinates, DateTime time, string keyModifiers, string[] additionalInfo)
        {
            // Both public-facing constructors funnel into InitializeRecordedStep; the shorter one
            // passes null modifiers and no additional info.
            InitializeRecordedStep(msaaElementInfo, actionName, coordinates, time, keyModifiers, additionalInfo);
        }

        internal RecordedStep(MsaaElementInfo msaaElementInfo, string actionName, Point coordinates, DateTime time)
        {
            InitializeRecordedStep(msaaElementInfo, actionName, coordinates, time, null, null);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only marks the object as disposed and suppresses finalization; this class owns no
            // unmanaged handle of its own.
            if (!_disposed)
            {
                _disposed = true;
                if (disposing)
                {
                    GC.SuppressFinalize(this);
                }
            }
        }

        public void Dispose()
        {
            // The base element is disposed on every call, before the _disposed check in
            // Dispose(bool) is reached.
            if (_msaaElementInfo != null)
            {
                _msaaElementInfo.Dispose();
            }
            Dispose(true);
        }

        ~RecordedStep()
        {
            // Only flips the flag; the finalizer path does not touch _msaaElementInfo.
            Dispose(false);
        }

        private void InitializeRecordedStep(MsaaElementInfo msaaElementInfo, string actionName, Point coordinates, DateTime time, string keyModifiers, string[] additionalInfo)
        {
            _msaaElementInfo = msaaElementInfo;

            // Absolute coordinates are only computed while RpfRecorder reports recording and an
            // element exists, because they need a fresh bounding rectangle from the live element.
            if (_msaaElementInfo != null && RpfRecorder._isRecording)
            {
                _msaaElementInfo.UpdateBoudingRectangle();
                _coordinatesAbsolute = new Point(coordinates.X + _msaaElementInfo.BoundingRectangle.Left, coordinates.Y + _msaaElementInfo.BoundingRectangle.Top);
            }

            _actionName = actionName;
            _coordinates = new Point(coordinates.X, coordinates.Y);
            // For second 7 and millisecond 42, the suffix is " (7 : 42)", appended after the
            // invariant-culture date text.
            _time = time.ToString(CultureInfo.InvariantCulture) + " (" + time.Second + " : " + time.Millisecond + ")";
            _keyModifiers = keyModifiers;

            // Parent-window fields start empty; they are filled only when UpdateParentWindow runs
            // during UpdateRecordedStep or UpdateWindowsInfoForBaseElement.
            _parentWindowName = null;
            _parentWindowClass = null;
            _parentWindowMsaaName = null;

            _recordingPerformance = null;

            // A null input stays null; otherwise each string reference is copied into a new array
            // of the same length.
            if (additionalInfo == null)
            {
                _additionalInfo = null;
            }
            else
            {
                _additionalInfo = new string[additionalInfo.Length];
                for (int i = 0; i < additionalInfo.Length; i++)
                {
                    _additionalInfo[i] = additionalInfo[i];
                }
            }

            // Initialize this last so data is available
            _msaaElements = new MsaaElementInfoCollection();

            // Options are read once here, so changes to NativeCollector's options after
            // construction do not affect this step.
            _recordingOptions = NativeCollector._recordingOptions;
        }

        internal string[] AdditionalInfo()
        {
            return _additionalInfo;
        }

        /// <summary>
        /// The rectangle is refreshed from the live element on each call. A step without a base
        /// element, such as one made by the copy constructor, returns an empty Rect.
        /// </summary>
        internal Rect BoundingRectForRawStep()
        {
            if (_msaaElementInfo != null)
            {
                _msaaElementInfo.UpdateBoudingRectangle();
                return _msaaElementInfo.BoundingRectangle;
            }
            else
                return new Rect();
        }

        internal static string FixDynamicClassName(string className)
        {
            // Three rewrites are applied in order to the same string, and a single name can match
            // more than one of them. A null input passes through all three unchanged.
            string fixedClassName = className;

            /**
				If the class name of a WindowsForms control ends with parts made only of hex characters,
				these parts are stripped out, in order to query the element by a static class name which will
				succeed in differents runs.
			 */

            if ((fixedClassName != null) && (-1 != fixedClassName.IndexOf("WindowsForms", StringComparison.Ordinal)))
            {
                // Trailing dot-separated parts are removed while they are pure hex. For example,
                // "WindowsForms10.Window.8.app.0.33c0d9d" loses "33c0d9d", then "0", and stops at
                // "app" because 'p' is not hex, giving "WindowsForms10.Window.8.app".
                int lastSeparator = fixedClassName.LastIndexOf(".", StringComparison.Ordinal);
                while (lastSeparator > 0)
                {
                    string hexData = fixedClassName.Substring(lastSeparator + 1);
                    // After lower-casing, the test below accepts only '0'-'9' and 'a'-'f'. An
                    // empty trailing part (a class ending in '.') passes the test and is removed
                    // too.
                    hexData = hexData.ToLower(CultureInfo.CurrentCulture);

                    bool contansOnlyHexCharacters = true;
                    foreach (char ch in hexData)
                    {
                        if ((ch < '0') || (ch > 'f') || ((ch > '9') && ch < 'a'))
                        {
                            // Not a valid hex character
                            contansOnlyHexCharacters = false;
                            break;
                        }
                    }

                    // If the last part contains only hex characters, it will be stripped out
                    if (!contansOnlyHexCharacters)
                    {
                        break;
                    }
                    else
                    {
                        // The while condition already ensures lastSeparator > 0. A separator at
                        // index 0 ends the loop, so a part that starts the string is never
                        // stripped.
                        if (0 < lastSeparator)
                        {
                            fixedClassName = fixedClassName.Substring(0, lastSeparator);
                        }
                    }

                    lastSeparator = fixedClassName.LastIndexOf(".", StringComparison.Ordinal);
                }
            }

            /**
				The Microsoft Foundation Classes framework (MFC), ATL messages are being enumerated after the typename.
				E.g.: Afx:400000:0
				Only the text up to the first colon is used in the helper: Afx:400000:0 => Afx:
			 */

            if ((fixedClassName != null) && ((-1 != fixedClassName.IndexOf("Afx", StringComparison.Ordinal)) || (-1 != fixedClassName.IndexOf("ATL", StringComparison.Ordinal))))
            {
                // The colon is kept in the result, and a colon at index 0 leaves the name
                // unchanged. The test matches "Afx" or "ATL" anywhere in the name, not only at its
                // start.
                int firstSeparator = fixedClassName.IndexOf(":", StringComparison.Ordinal);
                if (0 < firstSeparator)
                {
                    fixedClassName = fixedClassName.Substring(0, firstSeparator+1);
                }
            }

            /**
				Some children of HTCB_SUPERCLASSED class names could start with HwndWrapper[Project Name;Guid;#].
				E.g.: HwndWrapper[OutlookStressProject;2;#c1230ecf-8a64-43ff-979a-077ce2bea6fc]
				Only the text before the first semicolon is used in the helper: HwndWrapper[OutlookStressProject;2;#c1230ecf-8a64-43ff-979a-077ce2bea6fc] => HwndWrapper[OutlookStressProject
			 */

            if ((fixedClassName != null) && (-1 != fixedClassName.IndexOf("HwndWrapper", StringComparison.Ordinal)))
            {
                // Unlike the Afx case, the semicolon itself is dropped. A name without a
                // semicolon, or with one at index 0, is left as is.
                int firstSeparator = fixedClassName.IndexOf(";", StringComparison.Ordinal);
                if (0 < firstSeparator)
                {
                    fixedClassName = fixedClassName.Substring(0, firstSeparator);
                }
            }
            return fixedClassName;
        }

        internal void UpdateWindowsInfoForBaseElement(bool isMenu)
        {
            // Without a base element the handle stays zero, and UpdateParentWindow then starts its
            // walk directly at the desktop window.
            IntPtr hwnd = IntPtr.Zero;
            if (null != _msaaElementInfo)
            {
                _msaaElementInfo.UpdateWindowHandle();
                hwnd = _msaaElementInfo._hWnd;
            }

            UpdateParentWindow(hwnd, isMenu);
        }

        /// <summary>
        /// This is entry function for updating this recorded step, all other update are inside this function
        /// attention: this function must get called only once. 
        /// </summary>
        internal void UpdateRecordedStep()
        {
            // The flag guards against nested calls while element info is being read, since reading
            // properties can call back into code that builds another step.
            if (_processingRecordedStep)
            {
                throw new InvalidOperationException("RecordedStep constructor was re-entered during processing");
            }

            _processingRecordedStep = true;

            // Clearing first makes the base element the first entry added, which keeps it at index
            // 0, where the final query id is stored.
            _msaaElements.Clear();
            UpdateMsaaElementInfoInRecordedStep();
            // Process and module info depend only on the base element's process id, not on the
            // query-id work above.
            UpdateLoadedModulesInfo();

            _processingRecordedStep = false;
        }

        /// <summary>
        /// Callback used to check if more than one child window with the given class name exist.
        /// The enumeration stops once the specified # of sibling windows is found
        /// (right now it's 2).
        /// </summary>
        /// <param name="hWnd">
        /// Handle of sibling window
        /// </param>
        /// <param name="lParam">
        /// IntPtr to the handle of the parent window.
        /// </param>
        /// <returns>
        /// True to continue enumeration(not stop), false otherwise
        /// </returns>
        private bool FindChildWithClassCallback(IntPtr hWnd, IntPtr lParam)
        {
            // The element's own window is also a child of the enumerated parent, so a count of 2
            // means at least one other window shares its class. Returning false ends the
            // enumeration early; lParam is not read.
            WindowInfo childWnd = new WindowInfo(hWnd);
            if (childWnd.Class == _classNameOfSiblingWindow)
            {
                if (++_numberOfFoundSiblingWindows == 2)
                {
                    childWnd.Dispose();
                    return false;  // stop
                }
            }

            childWnd.Dispose();
            return true;  // continue
        }

        /// <summary>
        /// Stacks query parts with a delimiter that does not occur in the part being added. With a
        /// null insertString, only sourceString is searched and the chosen delimiter is put in
        /// front of it. Otherwise insertString is searched, every occurrence of sourceString's
        /// first character is replaced by the new delimiter, and delimiter + insertString is
        /// prepended. The returned delimiter now leads the string, and callers feed it back in, so
        /// the delimiter never decreases. Example: ";A" plus "B;C" picks '&lt;', because ';' occurs
        /// in "B;C", and gives "&lt;B;C&lt;A".
        /// </summary>
        private static char InsertStringWithUniqueDelimiter(char originalDelimiter, ref string sourceString, string insertString)
        {
            char delimiter = originalDelimiter;
            char firstLetterInSourceString = '\0';
            bool uniqueDelimiterWasFound = false;
            string stringToBeSearched = null;

            if (insertString == null)
            {
                stringToBeSearched = sourceString;
            }
            else
            {
                stringToBeSearched = insertString;
                // In insert mode, sourceString must be non-empty, because its first character is
                // taken as the delimiter currently in use.
                firstLetterInSourceString = sourceString[0];
            }

            // Candidates run upward from the current delimiter to character 253, and the first one
            // absent from the searched text wins.
            for (delimiter = originalDelimiter; delimiter < 254; ++delimiter)
            {
                if (stringToBeSearched.IndexOf(delimiter) == -1)
                {
                    uniqueDelimiterWasFound = true;
                    break;
                }
            }

            // When no candidate is free, an explanatory prefix is inserted instead and the
            // original delimiter is returned unchanged.
            if (!uniqueDelimiterWasFound)
            {
                if (firstLetterInSourceString == '\0')
                {
                    sourceString = sourceString.Insert(0, "Couldn't find delimiter for the following QueryId: ");
                }
                else
                {
                    sourceString = sourceString.Insert(0, "Couldn't find delimiter for the following QueryId: " + stringToBeSearched + originalDelimiter);
                }

                delimiter = originalDelimiter;
            }
            else
            {
                if (firstLetterInSourceString == '\0')
                {
                    sourceString = delimiter + sourceString;
                }
                else
                {
                    // Replace changes every occurrence of the old delimiter character in
                    // sourceString, not only the separator positions.
                    if (firstLetterInSourceString != delimiter)
                    {
                        sourceString = sourceString.Replace(firstLetterInSourceString, delimiter);
                    }

                    sourceString = sourceString.Insert(0, delimiter + insertString);
                }
            }

            return delimiter;
        }

        /// <summary>
        /// An element counts as identifiable without its display name if it has an automation id,
        /// or, for a window whose parent is not the desktop, a control id (when enabled) or a
        /// control name. Null elements, windowless elements without an automation id and top-level
        /// windows all yield false.
        /// </summary>
        private bool ElementHasLanguageNeutralId(MsaaElementInfo uiElement, IntPtr desktopWindow)
        {
            bool hasId = false;

            if (uiElement == null)
            {
                return false;
            }

            if (uiElement.UpdateAutomationId())
            {
                return true;
            }

            if (uiElement._hWnd != IntPtr.Zero)
            {
                // Top-level windows are skipped because their parent is the desktop; only child
                // windows are checked for control ids and names.
                if (desktopWindow != NativeMethods.GetAncestor(uiElement._hWnd, NativeMethods.GA_PARENT))
                {
                    if (_recordingOptions.UseControlId)
                    {
                        hasId = uiElement.UpdateControlId();
                        // A control id equal to the window handle's numeric value would change
                        // between runs along with the handle, so it is not counted as an id.
                        if (uiElement.ControlId == uiElement.Hwnd.ToInt32())
                        {
                            hasId = false;
                        }
                    }

                    if (!hasId)
                    {
                        hasId = uiElement.UpdateControlName();
                    }
                }
            }

            return hasId;
        }

        /// <summary>
        /// Tries to make a nameless base element findable and returns the element from which the
        /// ancestor walk should continue. A null return tells the caller to restore its old query
        /// id and continue from the base element's parent. The method may rewrite
        /// shortQueryIdForBaseElement and advance the delimiter through the ref parameters.
        /// </summary>
        private MsaaElementInfo UpdateMSAAElementsForNamelessElement(IntPtr desktopWindow, ref char delimiter, ref string shortQueryIdForBaseElement)
        {
            string singleQueryId;
            // Returning at once when the parent has an id leaves the short query unchanged; the
            // caller's ancestor walk will then add the parent's id.
            MsaaElementInfo uiElement = _msaaElementInfo.GetParent();
            // If you failed to get the parent, there is no more left to do
            if (null == uiElement)
            {
                return (null);
            }
            uiElement.UpdateWindowHandle();
            if (ElementHasLanguageNeutralId(uiElement, desktopWindow))
            {
                return (uiElement);
            }

            //First, do we perhaps have an HTML element?
            MsaaElementInfo msaaElement = new MsaaElementInfo(_msaaElementInfo);
            // An element that already has an HTML id needs no NextTo anchor.
            if (_msaaElementInfo.HtmlId != null)
            {
                return(uiElement);
            }
            if(_recordingOptions.CollectHTMLDOMInfo)
            {
                try
                {
                    // A missing file while reading HTML info is ignored, and the HTML-based query
                    // below is still attempted.
                    msaaElement.UpdateHTMLInfo();
                }
                catch(FileNotFoundException)
                {
                }

                // On success, the HTML-based query replaces the base element's short query
                // entirely and gets its own leading delimiter.
                if (msaaElement.GenerateSingleQueryId(_recordingOptions, SingleQIdGenerationFlags.UseHTMLInfo))
                {
                    shortQueryIdForBaseElement = msaaElement.SingleQueryId;
                    delimiter = InsertStringWithUniqueDelimiter(delimiter, ref shortQueryIdForBaseElement, null);
                    return(uiElement);
                }
            }

            // nSameRoles counts elements passed on the way to a named sibling that share the base
            // element's role; the base element itself is the first.
            int roleOfCurrentElement = msaaElement.RoleInt;
            int nSameRoles = 1;

            for (int i = 0; i < ATTEMPTS_FOR_NAMELESS_ELEMENT; i++)
            {
                MsaaElementInfo tempElement = msaaElement.NavigateTo(NAVDIR_PREVIOUS);

                // With no previous sibling, the walk goes to the parent, then to the parent's
                // previous sibling, then to that sibling's last child. This continues the search
                // in the preceding subtree; any missing hop ends the search with null.
                if (tempElement == null)
                {
                    // Try mochit controls to see if you have one
                    if (null == (msaaElement = msaaElement.GetParent()))
                    {
                        return (null);
                    }
                    if (null == (msaaElement = msaaElement.NavigateTo(NAVDIR_PREVIOUS)))
                    {
                        return (null);
                    }
                    if (null == (msaaElement = msaaElement.NavigateTo(NAVDIR_LASTCHILD)))
                    {
                        return (null);
                    }
                }
                else
                {
                    msaaElement = new MsaaElementInfo(tempElement);
                }

                msaaElement.UpdateMsaaRole(false);
                if (roleOfCurrentElement == msaaElement.RoleInt)
                {
                    nSameRoles++;
                }
                msaaElement.UpdateMsaaName();
                // Names made only of spaces are not accepted as anchors.
                if (msaaElement.Name != null && msaaElement.Name.Replace(" ", "").Length > 0)
                {
                    // "[NextTo]" goes right after the leading delimiter character. Example: the
                    // walk passes one nameless sibling with the same role and then reaches a named
                    // sibling with a different role, so nSameRoles is 2 and " #2" is appended. If
                    // the named sibling shares the role, it is counted and then uncounted, which
                    // still gives 2.
                    shortQueryIdForBaseElement = shortQueryIdForBaseElement.Insert(1, "[NextTo]");
                    if (roleOfCurrentElement == msaaElement.RoleInt)
                    {
                        nSameRoles--;
                    }
                    if (nSameRoles > 1)
                    {
                        shortQueryIdForBaseElement = shortQueryIdForBaseElement + " #" + nSameRoles;
                    }

                    msaaElement.GenerateSingleQueryId(_recordingOptions, SingleQIdGenerationFlags.UseName | SingleQIdGenerationFlags.UseLanguageNeutralWindowId);

                    singleQueryId = msaaElement.SingleQueryId;
                    // The named sibling's query is prepended, so the short query reads as the
                    // anchor first and then the NextTo part for the base element.
                    delimiter = InsertStringWithUniqueDelimiter(delimiter, ref shortQueryIdForBaseElement, singleQueryId);

                    if (null == (uiElement = msaaElement.GetParent()))
                    {
                        return (null);
                    }
                    uiElement.UpdateWindowHandle();
                    // An anchor whose parent sits directly under the desktop is rejected, and the
                    // caller falls back to the old query.
                    if (desktopWindow == NativeMethods.GetAncestor(uiElement._hWnd, NativeMethods.GA_PARENT))
                    {
                        return (null);
                    }

                    // the following is being done when the next to element is found
                    if (tempElement != null)
                    {
                        return uiElement;
                    }
                    //Arrived here if we found a Mochit element
                    if (null == (uiElement = (uiElement.GetParent())))
                    {
                        return (null);
                    }
                    uiElement.UpdateWindowHandle();
                    if (desktopWindow == NativeMethods.GetAncestor(uiElement._hWnd, NativeMethods.GA_PARENT))
                    {
                        return (null);
                    }
                    return (uiElement);
                }
            }

            // No named element within the attempt limit gives null.
            return (null);
        }

        /// <summary>
        /// Updates the element information for this recorded step
        /// </summary>
        private void UpdateMsaaElementInfoInRecordedStep()
        {
            // Without a live base element there is nothing to describe, and _msaaElements stays
            // empty.
            if (null == _msaaElementInfo || null == _msaaElementInfo._pAcc)
            {
                return;
            }
            // Starts at ';' and is only ever replaced by the return value of
            // InsertStringWithUniqueDelimiter, so each stacked part gets a delimiter that is
            // absent from its own text.
            char delimiter = ';';
            string singleQueryId;
            string parentWindowClassSingleQueryId;
            string currentMsaaStepHash;
            string comboBoxExpandLiteral = null;
            IntPtr hDesktopWindow = NativeMethods.GetDesktopWindow();
            int stepCount = 0;
            MsaaElementInfo parentMenuElement = null;
            bool findNextParent = false;
            bool useName = true;
            bool foundComboBox = false;
            bool hasId = false;
            bool addedParentQueryId = false;
            bool dontUseAutomationId = true;
            MsaaElementInfo uiElement = null;
            MsaaElementInfo parentUiElement = null;

            // Fresh role, name, control id, control name and automation id are read from the base
            // element before any query id is generated.
            _msaaElementInfo.UpdateMsaaInfo(_recordingOptions.CollectHTMLDOMInfo);
            _msaaElementInfo.UpdateControlId();
            _msaaElementInfo.UpdateControlName();
            _msaaElementInfo.UpdateAutomationId();

            // If the element is a UIA list item of a WPF application, its parent combo box is searched
            if (_msaaElementInfo.RoleInt == ROLE_SYSTEM_LISTITEM)
            {
                if (_msaaElementInfo._accTechnology == AccTechnology.UIA)
                {
                    AccessibleUia focusedObject = AccessibleUia.FocusedAccessibleUia();
                    string frameworkId = focusedObject != null ? focusedObject.FrameworkIdProperty : null;
                    if (focusedObject != null && frameworkId == "WPF")
                    {
                        uiElement = new MsaaElementInfo(focusedObject, 0);
                        bool foundParentWithRoleComboBox = false;
                        uiElement = uiElement.GetParent();
                        while (null != uiElement)
                        {
                            uiElement.UpdateMsaaRole(false);
                            if (uiElement.RoleInt == ROLE_SYSTEM_COMBOBOX)
                            {
                                foundParentWithRoleComboBox = true;
                                break;
                            }

                            uiElement = uiElement.GetParent();
                        }
                        if (!(foundParentWithRoleComboBox))
                        {
                            if (null != uiElement)
                            {
                                uiElement.Dispose();
                                uiElement = null;
                            }
                        }
                    }
                }
            }

            // Added before any ancestor, so the base element is index 0.
            _msaaElements.Add(_msaaElementInfo);
            _msaaElementInfo.GenerateSingleQueryId(_recordingOptions, SingleQIdGenerationFlags.UseName);
            singleQueryId = _msaaElementInfo.SingleQueryId;
            // The base query is named-based and now starts with its delimiter; every later part is
            // prepended in front of it.
            delimiter = InsertStringWithUniqueDelimiter(delimiter, ref singleQueryId, null);
            // A menu item switches the walk into menu mode, which collects menu-item and menu-bar
            // names instead of window ids.
            if (_msaaElementInfo.RoleInt == NativeMethods.ROLE_SYSTEM_MENUITEM)
            {
                findNextParent = true;
            }

            if (null == uiElement)
            {
                uiElement = _msaaElementInfo.GetParent();
            }
            // A UIA element with its own language-neutral id is never given a NextTo anchor.
            bool addNextTo = (_msaaElementInfo._accTechnology == AccTechnology.UIA && ElementHasLanguageNeutralId(_msaaElementInfo, hDesktopWindow));
            //QuertId for nameless elements
            if (!addNextTo
                && _recordingOptions.GenerateNextToForNameless
                && (_msaaElementInfo.Name == null || _msaaElementInfo.Name.Length == 0))
            {
                // For a nameless base element, the NextTo search is skipped only when its parent
                // has an id or a name and the Children query below does not return exactly two
                // entries. Otherwise the search runs.
                bool parentAcceptableIdOrName = false;
                bool siblingsWithEqualRolesCount = true;
                if (null != uiElement)
                {
                    uiElement.UpdateWindowHandle();
                }
                if (ElementHasLanguageNeutralId(uiElement, hDesktopWindow))
                {
                    parentAcceptableIdOrName = true;
                }
                else
                {
                    if (null != uiElement)
                    {
                        uiElement.UpdateMsaaName();
                    }
                    if (uiElement != null && uiElement.Name != null && uiElement.Name.Length != 0)
                    {
                        parentAcceptableIdOrName = true;
                    }
                }
                if (parentAcceptableIdOrName && null != uiElement)
                {
                    // siblingsWithEqualRolesCount becomes true only when the call returns exactly
                    // two children of the base element's role.
                    MsaaElementInfoCollection siblings = uiElement.Children(true, _msaaElementInfo.RoleInt, 2);
                    siblingsWithEqualRolesCount = (siblings != null && 2 == siblings.Count);
                }
                if (!(parentAcceptableIdOrName && !siblingsWithEqualRolesCount))
                {
                    string oldSingleQueryId = singleQueryId;
                    // A null result restores the plain query and continues the walk from the base
                    // element's parent.
                    if (null == (uiElement = UpdateMSAAElementsForNamelessElement(hDesktopWindow, ref delimiter, ref singleQueryId)))
                    {
                        // the old query is a better solution then nothing
                        singleQueryId = oldSingleQueryId;
                        uiElement = _msaaElementInfo.GetParent();
                    }
                }
            }

            // Each pass handles one ancestor. parentUiElement is fetched first, so every continue
            // moves the loop one level up. The loop ends after the first ancestor whose query gets
            // added, at the desktop, or at a menu bar.
            for (;(uiElement != null) && (uiElement._pAcc != null); uiElement = parentUiElement)
            {
                // stepCount is 1 for the first ancestor handled. After the Add below,
                // _msaaElements[stepCount] is the entry added in this pass.
                ++stepCount;
                parentUiElement = uiElement.GetParent();
                if (uiElement == null || uiElement._pAcc == null)
                {
                    break;
                }
                uiElement.UpdateMsaaRole(false);
                _msaaElements.Add(uiElement);
                // Elements with no role are kept in the list but contribute nothing to the query.
                if (0 >= uiElement.RoleInt)
                {
                    continue;
                }

                //
                // Skips list items, outline items and rows.
                //
                if (
                    uiElement.RoleInt == ROLE_SYSTEM_LISTITEM
                    || uiElement.RoleInt == ROLE_SYSTEM_OUTLINEITEM
                    || uiElement.RoleInt == ROLE_SYSTEM_ROW
                    )
                {
                    continue;
                }

                // In menu mode, the last popup menu seen is remembered for the parent-window step
                // after the loop. Each menu item or menu bar name is prepended, and a menu bar
                // ends the walk.
                if (findNextParent)
                {
                    if (uiElement.RoleInt == NativeMethods.ROLE_SYSTEM_MENUPOPUP)
                    {
                        if (parentMenuElement != null)
                        {
                            parentMenuElement.Dispose();
                        }
                        parentMenuElement = new MsaaElementInfo(uiElement); ;
                    }

                    if (uiElement.RoleInt == NativeMethods.ROLE_SYSTEM_MENUITEM || uiElement.RoleInt == ROLE_SYSTEM_MENUBAR)
                    {
                        uiElement.UpdateMsaaName();
                        uiElement.GenerateSingleQueryId(_recordingOptions, SingleQIdGenerationFlags.UseName);
                        parentWindowClassSingleQueryId = uiElement.SingleQueryId;
                        delimiter = InsertStringWithUniqueDelimiter(delimiter, ref singleQueryId, parentWindowClassSingleQueryId);

                        if (uiElement.RoleInt == ROLE_SYSTEM_MENUBAR)
                        {
                            if (parentMenuElement != null)
                            {
                                parentMenuElement.Dispose();
                            }

                            parentMenuElement = new MsaaElementInfo(uiElement);
                            break;
                        }
                    }
                    continue;
                }
                
                // Reaching the desktop ends the walk. If no ancestor id was found, the
                // parent-window fields come from the last ancestor copied into parentMenuElement.
                uiElement.UpdateWindowHandle();
                if (hDesktopWindow == uiElement._hWnd)
                {
                    if (!hasId)
                    {
                        if (parentMenuElement != null)
                        {
                            StringBuilder window_text = new StringBuilder(1024);
                            if (0 < NativeMethods.GetWindowText(parentMenuElement._hWnd, window_text, window_text.Capacity))
                            {
                                _parentWindowName = window_text.ToString();
                            }
                            else
                            {
                                _parentWindowName = null;
                            }
                            parentMenuElement.UpdateClassName();
                            _parentWindowClass = FixDynamicClassName(parentMenuElement.ClassName);

                            // The accessible name is only read when the window text is empty.
                            if (_parentWindowName == null || _parentWindowName.Length == 0)
                            {
                                parentMenuElement.UpdateMsaaName();
                                _parentWindowMsaaName = parentMenuElement.Name;
                            }
                        }
                    }

                    // useName false prevents the fallback UpdateParentWindow call after the loop
                    // from overwriting these fields.
                    useName = false;
                    break;
                }

                uiElement.UpdateClassName();
                // Outside menu mode, parentMenuElement is reused as a copy of the last ancestor
                // handled, which the desktop branch above reads.
                hasId = ElementHasLanguageNeutralId(uiElement, hDesktopWindow);
                if (parentMenuElement != null)
                {
                    parentMenuElement.Dispose();
                }
                parentMenuElement = new MsaaElementInfo(uiElement);
                bool siblingsWithEqualRolesCount = false;
                if (!hasId)
                {
                    // A window in the first step is not recorded when it is near the top level
                    if (1 == stepCount && NativeMethods.ROLE_SYSTEM_WINDOW == uiElement.RoleInt)
                    {
                        IntPtr parentWindow = NativeMethods.GetAncestor(uiElement._hWnd, NativeMethods.GA_PARENT);
                        if (hDesktopWindow == parentWindow)
                        {
                            // Leaf window is top level window
                            // Don't record this step
                            break;
                        }
                        IntPtr hParent = NativeMethods.GetAncestor(parentWindow, NativeMethods.GA_PARENT);
                        if (hDesktopWindow == hParent)
                        {
                            // Leaf window is child window of top level window
                            // Don't record this step
                            break;
                        }
                        continue;
                    }
                    else
                    {
                        uiElement.UpdateMsaaName();
                        // For a nameless ancestor, a parent window with an id takes its place.
                        // Otherwise sibling windows with the same class are counted; two or more
                        // mark the ancestor as ambiguous, so its query is not added.
                        if (uiElement.Name == null || 0 == uiElement.Name.Length)
                        {
                            if (parentUiElement != null)
                            {
                                parentUiElement.UpdateMsaaRole(false);
                                if (parentUiElement.RoleInt == NativeMethods.ROLE_SYSTEM_WINDOW && uiElement.ClassName != null && 0 < uiElement.ClassName.Length)
                                {
                                    parentUiElement.UpdateWindowHandle();
                                    if (ElementHasLanguageNeutralId(parentUiElement, hDesktopWindow))
                                    {
                                        if (uiElement != null)
                                        {
                                            uiElement.Dispose();
                                        }
                                        uiElement = new MsaaElementInfo(parentUiElement);
                                    }
                                    else
                                    {
                                        IntPtr grandParentUiElement = NativeMethods.GetParent(uiElement._hWnd);
                                        if (grandParentUiElement != IntPtr.Zero)
                                        {
                                            IntPtr retVal = IntPtr.Zero;
                                            _classNameOfSiblingWindow = uiElement.ClassName;
                                            _numberOfFoundSiblingWindows = 0;
                                            NativeMethods.EnumChildWindows(grandParentUiElement, new NativeMethods.Win32Callback(FindChildWithClassCallback), ref retVal);
                                            if (_numberOfFoundSiblingWindows == 2)
                                            {
                                                siblingsWithEqualRolesCount = true;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // For a parent that is not a window, ambiguity is decided by
                                    // the parent's children with this ancestor's role, in the same
                                    // way as for the base element.
                                    MsaaElementInfoCollection siblings = parentUiElement.Children(true, uiElement.RoleInt, 2);
                                    siblingsWithEqualRolesCount = (siblings != null && 2 == siblings.Count);
                                }
                            }
                        }
                    }
                }
                else if (1 == stepCount && uiElement != null && uiElement._pAcc != null && !foundComboBox)
                {
                    // At the first step, when this ancestor has an id, the base element's query
                    // may be regenerated without its name. This requires that the ancestor has
                    // exactly one child of the base element's role, that nothing was skipped in
                    // between (list count 2), and that the query has a single part. Splitting ";X"
                    // on ';' gives "" and "X", which is two tokens.
                    bool tryReduceByOne = true;
                    // Combo boxes, drop lists, lists and outlines keep the full query id
                    if (uiElement.RoleInt == ROLE_SYSTEM_COMBOBOX || uiElement.RoleInt == ROLE_SYSTEM_DROPLIST || uiElement.RoleInt == ROLE_SYSTEM_LIST || uiElement.RoleInt == ROLE_SYSTEM_OUTLINE)
                    {
                        tryReduceByOne = false;
                    }

                    if (tryReduceByOne
                        && null != singleQueryId
                        && singleQueryId.Length > 0
                        && _msaaElements.Count == 2)
                    {
                        MsaaElementInfoCollection children = uiElement.Children(true, _msaaElements[0].RoleInt, 2);
                        if (1 == children.Count)
                        {
                            string[] queryTokens = singleQueryId.Split(singleQueryId[0]);
                            if (queryTokens.Length == 2)
                            {
                                _msaaElements[0].GenerateSingleQueryId(_recordingOptions, SingleQIdGenerationFlags.None);
                                singleQueryId = _msaaElements[0].SingleQueryId;
                                delimiter = InsertStringWithUniqueDelimiter(delimiter, ref singleQueryId, null);
                            }
                        }
                    }
                }
                
                // The ancestor's name-or-window-id query is prepended unless it was found
                // ambiguous or a combo box was already seen.
                if (!siblingsWithEqualRolesCount && !foundComboBox)
                {
                    uiElement.GenerateSingleQueryId(_recordingOptions, SingleQIdGenerationFlags.UseName | SingleQIdGenerationFlags.UseLanguageNeutralWindowId);
                    parentWindowClassSingleQueryId = uiElement.SingleQueryId;
                    delimiter = InsertStringWithUniqueDelimiter(delimiter, ref singleQueryId, parentWindowClassSingleQueryId);

                    addedParentQueryId = true;
                }
                // A class containing "combo" marks the walk. A true combo-box role gets its own
                // query on its list entry, and any other match just moves up a level.
                if (uiElement != null && uiElement.ClassName != null && uiElement.ClassName.ToLower(CultureInfo.CurrentCulture).Contains("combo"))
                {
                    foundComboBox = true;
                    if (uiElement.RoleInt == ROLE_SYSTEM_COMBOBOX && (stepCount < _msaaElements.Count))
                    {
                        bool bHasId = false;
                        if (null != (parentUiElement = uiElement.GetParent()))
                        {
                            parentUiElement.UpdateWindowHandle();
                            // If the combo box's parent has an id, the combo entry's query gets
                            // the parent's window-id part in front, and the combo's own part drops
                            // its name. Otherwise the combo's own part keeps its name.
                            bHasId = ElementHasLanguageNeutralId(parentUiElement, hDesktopWindow);
                        }
                        _msaaElements[stepCount].UpdateMsaaInfo(_recordingOptions.CollectHTMLDOMInfo);
                        if (bHasId)
                        {
                            _msaaElements[stepCount].GenerateSingleQueryId(_recordingOptions, SingleQIdGenerationFlags.None);
                        }
                        else
                        {
                            _msaaElements[stepCount].GenerateSingleQueryId(_recordingOptions, SingleQIdGenerationFlags.UseName);
                        }
                        comboBoxExpandLiteral = _msaaElements[stepCount].SingleQueryId;
                        delimiter = InsertStringWithUniqueDelimiter(delimiter, ref comboBoxExpandLiteral, null);
                        if (bHasId)
                        {
                            parentUiElement.GenerateSingleQueryId(_recordingOptions, SingleQIdGenerationFlags.UseLanguageNeutralWindowId);
                            currentMsaaStepHash = parentUiElement.SingleQueryId;
                            delimiter = InsertStringWithUniqueDelimiter(delimiter, ref comboBoxExpandLiteral, currentMsaaStepHash);
                        }
                        _msaaElements[stepCount].QueryId = comboBoxExpandLiteral;
                    }
                    else
                    {
                        continue;
                    }
                }

                // For a UIA ancestor directly under the desktop whose automation id already leads
                // the query, the name/class window literal below is left out.
                if (addedParentQueryId && null != parentUiElement)
                {
                    parentUiElement.UpdateWindowHandle();
                    if (parentUiElement._accTechnology == AccTechnology.UIA)
                    {
                        if (parentUiElement._hWnd == hDesktopWindow && uiElement != null && uiElement._pAcc != null)
                        {
                            AccessibleUia accessibleObject = (AccessibleUia)uiElement._pAcc;
                            if (singleQueryId.StartsWith(delimiter + "AutomationId = '" + (accessibleObject.AutomationId ?? "").Replace("'", "''") + "'"))
                            {
                                dontUseAutomationId = false;
                            }
                        }
                    }
                }

                // The parent-window search starts at the parent's window when its query was added,
                // otherwise at this ancestor's window, and otherwise at the base element's window.
                if (addedParentQueryId && parentUiElement != null && IntPtr.Zero != parentUiElement._hWnd)
                {
                    _hWndParentWindow = parentUiElement._hWnd;
                }
                else if (uiElement != null && uiElement._hWnd != IntPtr.Zero)
                {
                    _hWndParentWindow = uiElement._hWnd;
                }
                else
                {
                    _hWndParentWindow = _msaaElementInfo._hWnd;
                }

                UpdateParentWindow(_hWndParentWindow, findNextParent);
                useName = false;
                break;
            }

            // After a menu walk, the remembered popup or menu bar decides the parent window. A
            // windowed one goes through UpdateParentWindow; level 0 from a popup means the popup's
            // own window qualified, and " && Role = 'popup menu'" is appended to the window
            // literal.
            if (findNextParent && parentMenuElement != null)
            {
                parentMenuElement.UpdateWindowHandle();
                useName = true;  // Indiacte that we're looking for a window
                if ((parentMenuElement._hWnd != IntPtr.Zero))
                {
                    int popupMenuRes = UpdateParentWindow(parentMenuElement._hWnd, findNextParent);
                    if (popupMenuRes == 0 && parentMenuElement.RoleInt == NativeMethods.ROLE_SYSTEM_MENUPOPUP)
                    {
                        comboBoxExpandLiteral = " && Role = 'popup menu'";
                    }

                    useName = false;
                }
                else if (parentMenuElement.RoleInt == NativeMethods.ROLE_SYSTEM_MENUPOPUP)
                {
                    // A windowless popup counts as top level when it has no parent, or its parent
                    // is the desktop, or its parent is a window whose parent is missing or is the
                    // desktop. Then its accessible name identifies it.
                    bool foundParent = false;
                    // Make sure that the element is top level
                    MsaaElementInfo tempMsaaElement = parentMenuElement.GetParent();
                    if (tempMsaaElement == null)
                    {
                        foundParent = true;
                    }
                    else
                    {
                        tempMsaaElement.UpdateWindowHandle();
                        if (tempMsaaElement._hWnd == hDesktopWindow)
                        {
                            foundParent = true;
                        }
                        tempMsaaElement.UpdateMsaaRole(false);
                        if (tempMsaaElement.RoleInt == NativeMethods.ROLE_SYSTEM_WINDOW)
                        {
                            // The popup can be a child of a window which is a child of top level element
                            tempMsaaElement = tempMsaaElement.GetParent();
                            if (tempMsaaElement == null)
                            {
                                foundParent = true;
                            }
                            else
                            {
                                tempMsaaElement.UpdateWindowHandle();
                                if (tempMsaaElement._hWnd == hDesktopWindow)
                                {
                                    foundParent = true;
                                }
                            }
                        }
                    }
                    if (foundParent)
                    {
                        parentMenuElement.UpdateMsaaName();
                        _parentWindowMsaaName = parentMenuElement.Name;
                        comboBoxExpandLiteral = " && Role = 'popup menu'";
                        useName = false;
                    }
                }
            }

            // Still true when no branch settled the parent window, so the search starts from the
            // base element's own window.
            if (useName)
            {
                UpdateParentWindow(_msaaElementInfo._hWnd, findNextParent);
            }

            if (_msaaElementInfo._accTechnology == AccTechnology.UIA)
            {
                // For UIA steps, an automation id on the chosen parent window is prepended as the
                // window part, and the name/class literal is skipped. Single quotes are doubled
                // inside the literal.
                AccessibleUia uiaElement = AccessibleUia.FromWindow(_hWndParentWindow);
                if (uiaElement != null)
                {
                    string automationId = uiaElement.AutomationId;
                    if (automationId != null && 0 < automationId.Length)
                    {
                        delimiter = InsertStringWithUniqueDelimiter(delimiter, ref singleQueryId, "AutomationId = '" + automationId.Replace("'", "''") + "'");
                        dontUseAutomationId = false;
                    }
                }
            }

            if (dontUseAutomationId)
            {
                // Example: name it's and class MyFrame give "Name => 'it''s' && ClassName =>
                // 'MyFrame'". The trailing " && " is trimmed before any combo or popup suffix is
                // appended.
                string parentWindowIdentificationLiteral = "";

                if (_parentWindowName != null && _parentWindowName.Length > 0)
                {
                    string fixedParentWindowName = _parentWindowName.Replace("'", "''");
                    parentWindowIdentificationLiteral = "Name => '" + fixedParentWindowName + "' && ";
                }
                else if (_parentWindowMsaaName != null && _parentWindowMsaaName.Length > 0)
                {
                    parentWindowIdentificationLiteral += "AccessibleName = '" + _parentWindowMsaaName.Replace("'", "''") + "' && ";
                }
                if (_parentWindowClass != null && _parentWindowClass.Length > 0)
                {
                    parentWindowIdentificationLiteral += "ClassName => '" + _parentWindowClass + "' && ";
                }

                if (parentWindowIdentificationLiteral.EndsWith(" && ", StringComparison.Ordinal))
                {
                    parentWindowIdentificationLiteral = parentWindowIdentificationLiteral.Substring(0, parentWindowIdentificationLiteral.Length - 4);
                }

                if (comboBoxExpandLiteral != null && 0 < comboBoxExpandLiteral.Length)
                {
                    parentWindowIdentificationLiteral += comboBoxExpandLiteral;
                }

                if (parentWindowIdentificationLiteral != null && 0 < parentWindowIdentificationLiteral.Length)
                {
                    delimiter = InsertStringWithUniqueDelimiter(delimiter, ref singleQueryId, parentWindowIdentificationLiteral);

                    // A combo-box step also prefixes the combo entry's separate query with the
                    // same window literal; an out-of-range index is ignored.
                    if (foundComboBox)
                    {
                        try
                        {
                            _msaaElements[stepCount].QueryId = _msaaElements[stepCount].QueryId.Insert(0, delimiter + parentWindowIdentificationLiteral);
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            // Sometimes we get here on chat app
                        }
                    }
                }
            }

            // The stacked result is the step's short query id, stored on the base element's entry.
            _msaaElements[0].QueryId = singleQueryId;

            if (parentMenuElement != null)
            {
                parentMenuElement.Dispose();
            }
        }

        /// <summary>
        /// Builds a diagnostic window-chain id. The base element's query is used first when it is
        /// not a window; then every named window from the base handle up to the root is prepended
        /// as "[Window] Name = ... &amp;&amp; ClassName = ...". The first named window is also
        /// stored as the element's closest window handle.
        /// </summary>
        internal string GenerateWindowQueryId()
        {
            string windowClassQuery;
            // Returned as is when nothing is added: a window-role base element whose handle chain
            // has no named window.
            string singleQueryIdWindow = "Failed to generate";
            IntPtr hwndWindowIter;
            bool iterIsClosestWindow = true;
            char delimiter = ';';

            _msaaElementInfo.UpdateMsaaInfo(_recordingOptions.CollectHTMLDOMInfo);
            if (!(NativeMethods.ROLE_SYSTEM_WINDOW == _msaaElementInfo.RoleInt))
            {
                _msaaElementInfo.GenerateSingleQueryId(_recordingOptions, SingleQIdGenerationFlags.UseName);
                // this is used only for debuging - wrong step analysis
                singleQueryIdWindow = _msaaElementInfo.SingleQueryId;
                delimiter = InsertStringWithUniqueDelimiter(delimiter, ref singleQueryIdWindow, null);
            }

            hwndWindowIter = _msaaElementInfo.Hwnd;
            while (hwndWindowIter != IntPtr.Zero)
            {
                windowClassQuery = "[Window] ";

                WindowInfo winInfo = new WindowInfo(hwndWindowIter);
                // Nameless windows are passed over but the walk continues to their parents.
                if (winInfo.Name != null && 0 < winInfo.Name.Length)
                {
                    windowClassQuery = windowClassQuery + "Name = '" + winInfo.Name.Replace("'", "''") + "'";
                    if (winInfo.Class != null && 0 < winInfo.Class.Length)
                    {
                        windowClassQuery = windowClassQuery + " && ClassName = '" + FixDynamicClassName(winInfo.Class) + "'";
                    }

                    if (iterIsClosestWindow)
                    {
                        _msaaElementInfo._hwndClosestWindowHandle = hwndWindowIter;
                        iterIsClosestWindow = false;
                    }

                    delimiter = InsertStringWithUniqueDelimiter(delimiter, ref singleQueryIdWindow, windowClassQuery);
                }
                winInfo.Dispose();

                // The loop stops when GetAncestor returns a zero handle.
                hwndWindowIter = NativeMethods.GetAncestor(hwndWindowIter, NativeMethods.GA_PARENT);
            }

            return singleQueryIdWindow;
        }

        /// <summary>
        /// Creates the full query id and the window query id of the base element
        /// </summary>
        internal void GenerateFullQueryId()
        {

            // Builds the full query id from the base element's query and its Ancestors list, then
            // stores the window-chain id next to it. The stop test compares ancestors against the
            // parent-window fields, so those fields should already be filled by
            // UpdateParentWindow.
            string singleQueryId;
            bool walkError;
            MsaaElementInfoCollection uiElements;
            WindowInfo window;
            bool stopComparingWindows;

            char delimiter = ';';

            _msaaElementInfo.UpdateMsaaInfo(_recordingOptions.CollectHTMLDOMInfo);
            _msaaElementInfo.GenerateSingleQueryId(_recordingOptions, SingleQIdGenerationFlags.UseName);
            string fullQueryId = _msaaElementInfo.SingleQueryId;
            delimiter = InsertStringWithUniqueDelimiter(delimiter, ref fullQueryId, null);
            uiElements = _msaaElementInfo.Ancestors(out walkError);

            // If the ancestor walk fails, the full id holds only the base part plus a broken-tree
            // message.
            if (walkError)
            {
                fullQueryId += "\r\nMsaa tree is broken \r\n";
            }

            else
            {
                stopComparingWindows = false;
                foreach (MsaaElementInfo element in uiElements)
                {
                    element.UpdateMsaaInfo(_recordingOptions.CollectHTMLDOMInfo);
                    window = new WindowInfo(element._hWnd);

                    // The stop element is a window-role ancestor whose class equals the recorded
                    // parent class and whose window name and accessible name match whenever those
                    // fields are set. That element is still added, but without its control id.
                    if (NativeMethods.ROLE_SYSTEM_WINDOW == element.RoleInt
                        && window.Class == _parentWindowClass &&
                        (_parentWindowName == null || window.Name == _parentWindowName) &&
                        (_parentWindowMsaaName == null || element.Name == _parentWindowMsaaName)
                    )
                    {
                        stopComparingWindows = true;
                    }
                    window.Dispose();

                    bool hasId = false;
                    // Id lookups run in this order: automation id, then control id when enabled,
                    // then control name. They fill the element's data, and hasId itself is not
                    // read afterwards.
                    hasId = element.UpdateAutomationId();
                    if (!hasId)
                    {
                        if (_recordingOptions.UseControlId)
                        {
                            hasId = element.UpdateControlId();
                        }
                    }
                    if (!hasId)
                    {
                        hasId = element.UpdateControlName();
                    }
                    SingleQIdGenerationFlags queryIdGen = SingleQIdGenerationFlags.UseName | SingleQIdGenerationFlags.UseLanguageNeutralWindowId;
                    if (stopComparingWindows)
                    {
                        queryIdGen |= SingleQIdGenerationFlags.DontUseControlId;
                    }
                    element.GenerateSingleQueryId(_recordingOptions, queryIdGen);
                    singleQueryId = element.SingleQueryId;
                    delimiter = InsertStringWithUniqueDelimiter(delimiter, ref fullQueryId, singleQueryId);

                    if (stopComparingWindows)
                    {
                        break;
                    }
                }

            }
            _msaaElementInfo.FullQueryId = fullQueryId;
            _msaaElementInfo.QueryIdWindow = GenerateWindowQueryId();
        }

        internal void UpdateLoadedModulesInfo()
        {
            // Cleared first, so an element without a process leaves all three null.
            _targetProcessName = null;
            _loadedFileNames = null;
            _mainModulePath = null;

            if (_msaaElementInfo == null)
            {
                return;
            }

            int processId; 
            // A process id of 0 is treated as no process.
            if (0 == (processId = _msaaElementInfo.ProcessId()))
            {
                return;
            }

            _targetProcessName = RpfRecorder.TargetProcessName(processId);
            StringCollection fileNames = RpfRecorder.LoadedFileNames(processId, out _mainModulePath);
            if (fileNames != null)
            {
                _loadedFileNames = new string[fileNames.Count];
                fileNames.CopyTo(_loadedFileNames, 0);
            }

            // Cuts at the last directory separator; for example, C:\App\app.exe becomes C:\App.
            if (_mainModulePath != null)
            {
                // keep only the directory of the main module
                _mainModulePath = _mainModulePath.Substring(0, _mainModulePath.LastIndexOf(Path.DirectorySeparatorChar));
            }
        }

        /// <summary>
        /// Gets the MSAA name from a window (used when the name of a window cannot be retrieved through WM_GETTEXT)
        /// </summary>
        /// <returns>MSAA name</returns>
        private string MsaaNameForParentWindow()
        {
            // The element for _hWndParentWindow is created on first use and reused until
            // UpdateParentWindow moves to another window. Null comes back when no element can be
            // made for the window.
            if (_msaaElementParentWindow == null)
            {
                _msaaElementParentWindow = MsaaElementInfo.FromWindow(_hWndParentWindow, _recordingOptions.AccTechnology);
            }
            if (_msaaElementParentWindow != null)
            {
                _msaaElementParentWindow.UpdateMsaaName();
                return _msaaElementParentWindow.Name;
            }

            return null;
        }

        /// <summary>
        /// Gets the MSAA role from a window (used when the window has a strange (?) class)
        /// </summary>
        /// <returns>MSAA role</returns>
        private int MsaaRoleForParentWindow()
        {
            if (_msaaElementParentWindow == null)
            {
                _msaaElementParentWindow = MsaaElementInfo.FromWindow(_hWndParentWindow, _recordingOptions.AccTechnology);
            }
            if (_msaaElementParentWindow != null)
            {
                // A UIA object for the window is reported as a plain window role without reading
                // its role. The method returns 0 when no element exists.
                if (MsaaElementInfo.IsAccessibleUia(_msaaElementParentWindow._pAcc))
                {
                    return NativeMethods.ROLE_SYSTEM_WINDOW;
                }
                else
                {
                    _msaaElementParentWindow.UpdateMsaaRole(false);
                    return _msaaElementParentWindow.RoleInt;
                }
            }
            return 0;
        }

        /// <summary>
        /// Peeks up the window class and name of the first parent window which qualifies
        /// and save them in _parentWindowClass and _parentWindowName in the
        /// RecordedStep object (respectively)
        /// </summary>
        /// <param name="hWnd">Handle of first window</param>
        /// <param name="isMenu">Is the action being recorded happened in a menu?</param>
        /// <returns>
        /// Level in the ancestors tree of _hWndParentWindow
        /// </returns>
        private int UpdateParentWindow(IntPtr hWnd, bool isMenu)
        {
            // Walks window ancestors from hWnd and keeps the first one that qualifies, returning
            // its level (0 for hWnd itself). A named window directly under the desktop always
            // qualifies. A named window with a non-empty class not in the reject lists qualifies
            // when isMenu, or when it has window role and its grandparent is the desktop.
            // Otherwise the first MSAA-named candidate seen is the fallback, and failing that the
            // desktop. Example: an "Edit" control inside a named dialog whose parent is the
            // desktop returns 1 with the dialog's name and class.
            int iterIndex = 0;
            int msaaNameIndex = 0;

            // All three output fields are reset, so a caller never sees values from an earlier
            // search.
            _parentWindowMsaaName = _parentWindowClass = _parentWindowName = null;

            IntPtr hwndDesktopWindow = NativeMethods.GetDesktopWindow();
            IntPtr hAncestor = IntPtr.Zero;
            IntPtr hWndForMsaaWindow = IntPtr.Zero;
            string nameForMsaaWindow = null;
            string classForMsaaWindow = null;
            bool foundDesktopWindow = false;

            // A zero start handle means the walk begins and ends at the desktop window.
            _hWndParentWindow = hWnd;
            if (_hWndParentWindow == IntPtr.Zero)
            {
                _hWndParentWindow = hwndDesktopWindow;
                foundDesktopWindow = true;
            }
                

            while (_hWndParentWindow != IntPtr.Zero)
            {
                
                _msaaElementParentWindow = null;

                WindowInfo window = new WindowInfo(_hWndParentWindow);
                if (window.Class != null && 0 < window.Class.Length)
                {
                    _parentWindowClass = window.Class;
                }
                else
                {
                    _parentWindowClass = null;
                }

                if (window.Name != null && 0 < window.Name.Length)
                {
                    _parentWindowName = window.Name;
                }
                else
                {
                    _parentWindowName = null;
                }
                window.Dispose();

                hAncestor = NativeMethods.GetAncestor(_hWndParentWindow, NativeMethods.GA_PARENT);
                // The top-level test runs before any class filtering, so a named top-level window
                // is accepted even when its class is in a reject list.
                if (_parentWindowName != null && _parentWindowName.Length > 0)
                {
                    if (hwndDesktopWindow == hAncestor)
                    {
                        _parentWindowClass = FixDynamicClassName(_parentWindowClass);
                        return (iterIndex);
                    }
                }
                if (_parentWindowClass != null && _parentWindowClass.Length > 0)
                {
                    bool acceptableClass = true;
                    foreach (string notAcceptableClass in NotAcceptableClassesPartial)
                    {
                        if (_parentWindowClass != null && -1 != _parentWindowClass.ToUpperInvariant().IndexOf(notAcceptableClass.ToUpperInvariant(), StringComparison.CurrentCulture))
                        {
                            acceptableClass = false;
                            break;
                        }
                    }
                    if (acceptableClass)
                    {
                        foreach (string notAcceptableClass in NotAcceptableClassesExact)
                        {
                            if (_parentWindowClass == notAcceptableClass)
                            {
                                acceptableClass = false;
                                break;
                            }
                        }
                    }

                    // Search MSAA role
                    if (!acceptableClass)
                    {
                        // Rejected classes still get their accessible name read; only
                        // ToolBarWindow classes may become the fallback, and only the first such
                        // candidate is kept.
                        _parentWindowMsaaName = MsaaNameForParentWindow();
                        if (_parentWindowMsaaName != null && _parentWindowMsaaName.Length > 0 && hWndForMsaaWindow == IntPtr.Zero)
                        {
                            foreach (string acceptableFairClass in AcceptableForFairWindowClassesPartial)
                            {
                                if (_parentWindowClass != null && -1 != _parentWindowClass.ToUpperInvariant().IndexOf(acceptableFairClass.ToUpperInvariant(), StringComparison.CurrentCulture))
                                {
                                    hWndForMsaaWindow = _hWndParentWindow;
                                    nameForMsaaWindow = _parentWindowMsaaName;
                                    classForMsaaWindow = FixDynamicClassName(_parentWindowClass);
                                    msaaNameIndex = iterIndex;
                                    break;
                                }
                            }
                        }
                    }

                    if (acceptableClass && !foundDesktopWindow)
                    {
                        if (_parentWindowName != null && _parentWindowName.Length > 0)
                        {
                            //KLUDGE: this is PowerPoint show without add-ins 
                            if (isMenu || NativeMethods.ROLE_SYSTEM_WINDOW == MsaaRoleForParentWindow() && hwndDesktopWindow == NativeMethods.GetAncestor(hAncestor, NativeMethods.GA_PARENT))
                            {
                                _parentWindowClass = FixDynamicClassName(_parentWindowClass);
                                return (iterIndex);
                            }
                            // Search MSAA name
                            _parentWindowMsaaName = MsaaNameForParentWindow();
                            // A named window that fails that test can still be the fallback
                            // through its accessible name, if no fallback was recorded yet.
                            if (_parentWindowMsaaName != null && _parentWindowMsaaName.Length > 0 && hWndForMsaaWindow == IntPtr.Zero)
                            {
                                hWndForMsaaWindow = _hWndParentWindow;
                                nameForMsaaWindow = _parentWindowMsaaName;
                                classForMsaaWindow = FixDynamicClassName(_parentWindowClass);
                                msaaNameIndex = iterIndex;
                            }
                        }
                        else 
                        {
                            // Search MSAA name
                            _parentWindowMsaaName = MsaaNameForParentWindow();
                            if (_parentWindowMsaaName != null && _parentWindowMsaaName.Length > 0 && hWndForMsaaWindow == IntPtr.Zero)
                            {
                                hWndForMsaaWindow = _hWndParentWindow;
                                nameForMsaaWindow = _parentWindowMsaaName;
                                classForMsaaWindow = FixDynamicClassName(_parentWindowClass);
                                msaaNameIndex = iterIndex;
                            }
                        }
                    }
                }

                // The desktop pass is the last one, and iterIndex then holds the desktop's level.
                if (foundDesktopWindow)
                {
                    break;
                }

                // At the root, the walk makes one more pass on the desktop itself with the
                // accessible name "Desktop". If the desktop's class is not filtered, that name
                // remains in the output.
                if (IntPtr.Zero == (_hWndParentWindow = hAncestor))
                {
                    _hWndParentWindow = hwndDesktopWindow;
                    foundDesktopWindow = true;
                    _parentWindowMsaaName = "Desktop";
                }

                ++iterIndex;
            }

            //
            // Using Msaa name for parent window
            //
            if (nameForMsaaWindow != null && nameForMsaaWindow.Length > 0)
            {
                // The fallback wins over the desktop. The window name is cleared so that only the
                // accessible name and class identify the window, and the fallback's level is
                // returned.
                _parentWindowName = null;
                _hWndParentWindow = hWndForMsaaWindow;
                _parentWindowMsaaName = nameForMsaaWindow;
                _parentWindowClass = FixDynamicClassName(classForMsaaWindow);

                // only when the MSAA Name was actually assigned to _parentWindowName
                return (msaaNameIndex);
            }

            // this case is hit when the window itself
            //  has already exposed a pointer to a window and the parent window is the desktop -
            else if (foundDesktopWindow)
            {
                // Without a fallback, the fields describe the desktop window and the desktop's
                // level is returned.
                return (iterIndex);
            }
            else
            {
                // Zero handle and -1 signal that no parent window was chosen.
                _hWndParentWindow = IntPtr.Zero;
                return -1;
            }
        }

        #endregion

        #endregion
    }
}
