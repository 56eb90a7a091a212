/*
 * Holds the switches a native collector records with: which mouse and keyboard events become
 * steps, how query IDs are built, snapshot settings, processing modes and the accessibility
 * technology. The constructor calls SetDefault, so each new instance starts from the same values,
 * and plain properties then change single switches. The hierarchy-stack filter list has no setter
 * and changes only through InitHierarchyStackAdvancedFilters or SetDefault.
 */
using System;

namespace MS.RecordPlaybackFramework.RpfNativeCollector
{
    /// <summary>
    /// Defines the available flags for recording the steps.
    /// </summary>
    [Serializable]
    internal class NativeCollectorRecordingOptions
    {
        #region Private Fields

        private bool _recordLeftButtonDown;
        private bool _recordLeftButtonUp;
        private bool _recordRightButtonDown;
        private bool _recordRightButtonUp;        
        private bool _recordPhysicalMouseButtons;
        private bool _understandDoubleClick;
        private bool _recordMouseWheel;
        private bool _recordKeyDown;
        private bool _recordKeyUp;
        private bool _recordNumpadSeparately;
        private bool _understandDragging;
        private bool _takeStepSnapshot;

        //This is mainly for debugging purpose
        private bool _recordAllWinEvents;

        //This flag is used to decide whether Id should be used to construct the Query Ids
        private bool _useControlId;

        //This flag is used to decide whether HtmlId should be used to construct the Query Ids
        private bool _useHtmlId;

        //This flag is used to decide whether 'next to' should be used to construct the Query Ids for steps without Names
        private bool _generateNextToForNameless;

        /// <summary>
        /// Backs the CollectHTMLDOMInfo property, whose name differs from this field's.
        /// </summary>
        private bool _generateHTMLDOMInfo;
        private bool _recordStepsAgainstRPF;
        
        /// <summary>
        /// SetDefault never sets this, so a new instance has a 0 by 0 size, and a later SetDefault
        /// keeps whatever size was assigned.
        /// </summary>
        private System.Drawing.Size _stepSnapshotSize;
        private MouseMoveProcessingMode _mouseMoveProcessingMode;
        private RawStepProcessingMode _rawStepProcessingMode;
        private AccTechnology _accTechnology;
        /// <summary>
        /// Null after construction and after every SetDefault call, until
        /// InitHierarchyStackAdvancedFilters is called.
        /// </summary>
        private AdvancedFilterCollection _hierarchyStackAdvancedFilters;

        #endregion

        #region Constructor(s)

        internal NativeCollectorRecordingOptions()
        {
            SetDefault();
        }
        #endregion

        #region Accessor Methods

        #region Public Properties

        internal bool  RecordLeftButtonDown
        {
            get { return _recordLeftButtonDown; }
            set { _recordLeftButtonDown = value; }
        }
        
        internal bool  RecordLeftButtonUp
        {
            get { return _recordLeftButtonUp; }
            set { _recordLeftButtonUp = value; }
        }
        
        internal bool  RecordRightButtonDown
        {
            get { return _recordRightButtonDown; }
            set { _recordRightButtonDown = value; }
        }
        
        internal bool  RecordRightButtonUp
        {
            get { return _recordRightButtonUp; }
            set { _recordRightButtonUp = value; }
        }
        
        internal bool RecordPhysicalMouseButtons
        {
            get { return _recordPhysicalMouseButtons; }
            set { _recordPhysicalMouseButtons = value; }
        }
        
        internal bool  UnderstandDoubleClick
        {
            get { return _understandDoubleClick; }
            set { _understandDoubleClick = value; }
        }
        
        internal bool RecordMouseWheel
        {
            get { return _recordMouseWheel; }
            set { _recordMouseWheel = value; }
        }
        
        internal bool RecordKeyDown
        {
            get { return _recordKeyDown; }
            set { _recordKeyDown = value; }
        }
        
        internal bool RecordKeyUp
        {
            get { return _recordKeyUp; }
            set { _recordKeyUp = value; }
        }
        
        internal bool  RecordNumpadSeparately
        {
            get { return _recordNumpadSeparately; }
            set { _recordNumpadSeparately = value; }
        }
        
        internal bool UnderstandDragging
        {
            get { return _understandDragging; }
            set { _understandDragging = value; }
        }
        
        internal bool TakeStepSnapshot
        {
            get { return _takeStepSnapshot; }
            set { _takeStepSnapshot = value; }
        }
        
        internal bool RecordAllWinEvents
        {
            get { return _recordAllWinEvents; }
            set { _recordAllWinEvents = value; }
        }

        internal bool UseControlId
        {
            get { return _useControlId; }
            set { _useControlId = value; }
        }

        internal bool UseHtmlId
        {
            get { return _useHtmlId; }
            set { _useHtmlId = value; }
        }

        internal bool GenerateNextToForNameless
        {
            get { return _generateNextToForNameless; }
            set { _generateNextToForNameless = value; }
        }

        /// <summary>
        /// RpfInterop switches this on for the temporary step it builds to generate query IDs.
        /// </summary>
        internal bool CollectHTMLDOMInfo
        {
            get { return _generateHTMLDOMInfo; }
            set { _generateHTMLDOMInfo = value; }
        }

        internal bool RecordStepsAgainstRPF
        {
            get { return _recordStepsAgainstRPF; }
            set { _recordStepsAgainstRPF = value; }
        }

        internal System.Drawing.Size StepSnapshotSize
        {
            get { return _stepSnapshotSize; }
            set { _stepSnapshotSize = value; }
        }
        internal MouseMoveProcessingMode MouseMoveProcessingMode
        {
            get { return _mouseMoveProcessingMode; }
            set { _mouseMoveProcessingMode = value; }
        }

        internal RawStepProcessingMode RawStepProcessingMode
        {
            get { return _rawStepProcessingMode; }
            set { _rawStepProcessingMode = value; }
        }


        internal AccTechnology AccTechnology
        {
            get { return _accTechnology; }
            set { _accTechnology = value; }
        }
       
        /// <summary>
        /// Read-only and possibly null; replace the list through InitHierarchyStackAdvancedFilters.
        /// </summary>
        internal AdvancedFilterCollection HierarchyStackAdvancedFilters
        {
            get { return _hierarchyStackAdvancedFilters; }
        }
        #endregion
        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the default recording flags.
        /// </summary>
        internal void SetDefault()
        {
            // For mouse buttons, only the down transitions of the left and right buttons are
            // recorded by default; their up events are not.
            _recordLeftButtonDown = true;
            _recordLeftButtonUp = false;
            _recordRightButtonDown = true;
            _recordRightButtonUp = false;
            _recordPhysicalMouseButtons = false;
            // Wheel events are recorded, and double clicks and drags are recognised by default.
            _recordMouseWheel = true;
            _understandDoubleClick = true;
            // For the keyboard, only key-down events are recorded by default, and numpad keys
            // aren't recorded separately.
            _recordKeyDown = true;
            _recordKeyUp = false;
            _recordNumpadSeparately = false;
            _understandDragging = true;
            _takeStepSnapshot = true;
            _recordAllWinEvents = false;

            // All three query-ID aids start on: control Id, HTML Id and "next to" for nameless
            // elements.
            _useControlId = true;
            _useHtmlId = true;
            _generateNextToForNameless = true;
            _generateHTMLDOMInfo = true;
            
            // Mouse moves are processed in LeftButtonDown mode, raw steps are processed
            // immediately, and MSAA is the default technology.
            _recordStepsAgainstRPF = false;
            _mouseMoveProcessingMode = MouseMoveProcessingMode.LeftButtonDown;
            _rawStepProcessingMode = RawStepProcessingMode.Immediate;
            // Calling SetDefault after InitHierarchyStackAdvancedFilters drops the filters that
            // were stored.
            _hierarchyStackAdvancedFilters = null;
            _accTechnology = AccTechnology.MSAA;
        }

        /// <summary>
        /// Stores a new AdvancedFilterCollection built from the argument, not the caller's
        /// instance, replacing any earlier list.
        /// </summary>
        internal void InitHierarchyStackAdvancedFilters(AdvancedFilterCollection hierarchyStackAdvancedFilters)
        {
            _hierarchyStackAdvancedFilters = 
                new AdvancedFilterCollection(hierarchyStackAdvancedFilters);
        }
        #endregion
    }
}
