using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;
using Accessibility;
using System.Reflection;
using System.IO;

using System.Drawing;
using Point = System.Drawing.Point;
using System.Globalization;
using MS.RecordPlaybackFramework.Extensions;

namespace MS.RecordPlaybackFramework.RpfNativeCollector
{
    // This class represents the UIA element using System.Accessibility for our Accessibility based RPF system
    // accNavigate method just goes to an element pointed to.
    // get_accFocus and get_accSelection are not supported in UIA.


    internal class AccessibleUia : IAccessible, IEnumerator
    {
        internal static bool _rpfUiaUnmanagedLoaded = false;
        private static object _rpfUiaUnmanagedObject = null;
        internal static bool _rpfUiaManagedLoaded = false;
        private static object _rpfUiaManagedObject = null;
        private static Type _rpfUiaManagedType = null;
        private static MethodInfo _methodAutomationElementFromHwnd = null;
        private static MethodInfo _methodGetFocusedAutomationElement = null;
        private static MethodInfo _methodWindowFromAutomationElement = null;
        private static MethodInfo _methodAutomationElementFromPoint = null;
        private static MethodInfo _methodAutomationElementGetName = null;
        private static MethodInfo _methodAutomationElementGetControlType = null;
        private static MethodInfo _methodNavigateTo = null;
        private static MethodInfo _methodAutomationElementGetArrayOfAllChildren = null;
        private static MethodInfo _methodAutomationElementGetParent = null;
        private static MethodInfo _methodAutomationElementGetAutomationId = null;
        private static MethodInfo _methodAutomationElementGetClassName = null;
        private static MethodInfo _methodAutomationElementGetBoundingRectangle = null;
        private static MethodInfo _methodAutomationElementGetRuntimeId = null;
        private static MethodInfo _methodAutomationElementGetValue = null;
        private static MethodInfo _methodAutomationElementGetState = null;
        

        private static MethodInfo _methodGetAcceleratorKeyProperty = null;
        private static MethodInfo _methodGetAccessKeyProperty = null;
        private static MethodInfo _methodGetClickablePointProperty = null;
        private static MethodInfo _methodGetCultureProperty = null;
        private static MethodInfo _methodGetFrameworkIdProperty = null;
        private static MethodInfo _methodGetHasKeyboardFocusProperty = null;
        private static MethodInfo _methodGetHelpTextProperty = null;
        private static MethodInfo _methodGetIsContentElementProperty = null;
        private static MethodInfo _methodGetIsKeyboardFocusableProperty = null;
        private static MethodInfo _methodGetIsOffscreenProperty = null;
        private static MethodInfo _methodGetIsPasswordProperty = null;
        private static MethodInfo _methodGetItemStatusProperty = null;
        private static MethodInfo _methodGetItemTypeProperty = null;
        private static MethodInfo _methodGetLabeledByProperty = null;
        private static MethodInfo _methodGetLocalizedControlTypeProperty = null;
        private static MethodInfo _methodGetOrientationProperty = null;
        private static MethodInfo _methodGetProcessIdProperty = null;
        private static MethodInfo _methodGetIsControlElementProperty = null;
        private static MethodInfo _methodGetIsEnabledProperty = null;

        private static MethodInfo _methodGetPatternsAvailable = null;
        object _automationElement = null;
        List<AccessibleUia> _children = null;
        int _nNumChildren = 0;
        int _currentChildIndex = 0;
        
        public AccessibleUia(Object automationElement)
        {
             _automationElement = automationElement;
        }

        public static bool LoadRRPFUiaComponent(out string errorMessage)
        {
            LoadRRPFUiaUnmanaged(out errorMessage);
            LoadRRPFUiaManaged(out errorMessage);
            return _rpfUiaUnmanagedLoaded || _rpfUiaManagedLoaded;
        }
        public static bool LoadRRPFUiaUnmanaged(out string errorMessage)
        {
            errorMessage = "";
            if (_rpfUiaUnmanagedLoaded)
            {
                return true;
            }
            //
            // first load unmanaged dll
            //
            Type type = null;
            try
            {
                type = Type.GetTypeFromProgID("RpfUiaUnmanaged.RpfComponent");
            }
            catch (NotImplementedException)
            {
                // Mono has no COM activation: no component is registered there
            }
            if (null == type)
            {
                errorMessage = "RpfUiaUnmanaged.dll is not registered";
                return false;
            }
            _rpfUiaUnmanagedObject = null;
            try
            {
                _rpfUiaUnmanagedObject = Activator.CreateInstance(type);
            }
            catch (FileNotFoundException exception)
            {
                errorMessage = "Can not activate RpfUiaUnmanaged.dll - " + exception.Message;
                return false;
            }
            catch (ArgumentNullException exception)
            {
                errorMessage = "Can not activate RpfUiaUnmanaged.dll - " + exception.Message;
                return false;
            }
            catch (COMException exception)
            {
                errorMessage = "Can not activate RpfUiaUnmanaged.dll - " + exception.Message;

                return false;
            }
            _rpfUiaUnmanagedLoaded = true;
            return true;
        }


        public static bool LoadRRPFUiaManaged(out string errorMessage)
        {
            errorMessage = "";
            if (_rpfUiaManagedLoaded)
            {
                return true;
            }

            //first try as a plain assembly
            string assemblyName = "RPFUiaManaged.dll";
            Assembly assembly = null;
            try
            {
                assembly = Assembly.Load(System.IO.Path.ChangeExtension(assemblyName, null));
            }
            catch (FileNotFoundException)
            {
                try
                {
                    assembly = UIAutomationExtensions.LoadAssembly(assemblyName);
                }
                catch (FileNotFoundException ex)
                {             
                    errorMessage = ex.ToString();
                    return false;
                }
            }

            if (assembly == null)
            {
                errorMessage = "Assembly.Load returned null";
                return false;
            }

            try
            {
                _rpfUiaManagedType = assembly.GetType("RPFUiaManaged.AccessibleUiaSupport");
                _rpfUiaManagedObject = Activator.CreateInstance(_rpfUiaManagedType);

                _methodAutomationElementFromPoint = _rpfUiaManagedType.GetMethod("AutomationElementFromPoint");
                _methodAutomationElementFromHwnd = _rpfUiaManagedType.GetMethod("AutomationElementFromHwnd");
                _methodGetFocusedAutomationElement = _rpfUiaManagedType.GetMethod("GetFocusedAutomationElement");
                _methodWindowFromAutomationElement = _rpfUiaManagedType.GetMethod("WindowFromAutomationElement");
                _methodAutomationElementGetName = _rpfUiaManagedType.GetMethod("AutomationElementGetName");
                _methodAutomationElementGetControlType = _rpfUiaManagedType.GetMethod("AutomationElementGetControlType");
                _methodNavigateTo = _rpfUiaManagedType.GetMethod("NavigateTo");
                _methodAutomationElementGetArrayOfAllChildren = _rpfUiaManagedType.GetMethod("AutomationElementGetArrayOfAllChildren");
                _methodAutomationElementGetParent = _rpfUiaManagedType.GetMethod("AutomationElementGetParent");
                _methodAutomationElementGetAutomationId = _rpfUiaManagedType.GetMethod("AutomationElementGetAutomationId");
                _methodAutomationElementGetClassName = _rpfUiaManagedType.GetMethod("AutomationElementGetClassName");
                _methodAutomationElementGetBoundingRectangle = _rpfUiaManagedType.GetMethod("AutomationElementGetBoundingRectangle");
                _methodAutomationElementGetRuntimeId = _rpfUiaManagedType.GetMethod("AutomationElementGetRuntimeId");
                _methodAutomationElementGetValue = _rpfUiaManagedType.GetMethod("AutomationElementGetValue");
                _methodAutomationElementGetState = _rpfUiaManagedType.GetMethod("AutomationElementGetState");
                           
                _methodGetAcceleratorKeyProperty  = _rpfUiaManagedType.GetMethod("GetAcceleratorKeyProperty");
                _methodGetAccessKeyProperty = _rpfUiaManagedType.GetMethod("GetAccessKeyProperty");
                _methodGetClickablePointProperty = _rpfUiaManagedType.GetMethod("GetClickablePointProperty");
                _methodGetCultureProperty = _rpfUiaManagedType.GetMethod("GetCultureProperty");
                _methodGetFrameworkIdProperty = _rpfUiaManagedType.GetMethod("GetFrameworkIdProperty");
                _methodGetHasKeyboardFocusProperty = _rpfUiaManagedType.GetMethod("GetHasKeyboardFocusProperty");
                _methodGetHelpTextProperty = _rpfUiaManagedType.GetMethod("GetHelpTextProperty");
                _methodGetIsContentElementProperty = _rpfUiaManagedType.GetMethod("GetIsContentElementProperty");
                _methodGetIsKeyboardFocusableProperty = _rpfUiaManagedType.GetMethod("GetIsKeyboardFocusableProperty");
                _methodGetIsOffscreenProperty = _rpfUiaManagedType.GetMethod("GetIsOffscreenProperty");
                _methodGetIsPasswordProperty = _rpfUiaManagedType.GetMethod("GetIsPasswordProperty");
                _methodGetItemStatusProperty = _rpfUiaManagedType.GetMethod("GetItemStatusProperty");
                _methodGetItemTypeProperty = _rpfUiaManagedType.GetMethod("GetItemTypeProperty");
                _methodGetLabeledByProperty = _rpfUiaManagedType.GetMethod("GetLabeledByProperty");
                _methodGetLocalizedControlTypeProperty = _rpfUiaManagedType.GetMethod("GetLocalizedControlTypeProperty");
                _methodGetOrientationProperty = _rpfUiaManagedType.GetMethod("GetOrientationProperty");
                _methodGetProcessIdProperty = _rpfUiaManagedType.GetMethod("GetProcessIdProperty");
                _methodGetIsControlElementProperty = _rpfUiaManagedType.GetMethod("GetIsControlElementProperty");
                _methodGetIsEnabledProperty  = _rpfUiaManagedType.GetMethod("GetIsEnabledProperty");

                _methodGetPatternsAvailable = _rpfUiaManagedType.GetMethod("GetPatternsAvailable");
            }
            catch (TargetInvocationException exception)
            {
                errorMessage = exception.ToString();
                return false;
            }
            catch (ArgumentNullException exception)
            {
                errorMessage = exception.ToString();
                return false;
            }
            _rpfUiaManagedLoaded = true;
            return true;
        }

        static object InvokeRRPFUiaComponentMethod(ref MethodInfo method, string methodName, object[] parameters)
        {
            string exceptionMessage;

            if (false == LoadRRPFUiaComponent(out exceptionMessage) || (null == method && false == _rpfUiaUnmanagedLoaded))
            {

                return null;
            }
            if (_rpfUiaUnmanagedLoaded)
            {

                BindingFlags bindingFlags = BindingFlags.DeclaredOnly |
                                              BindingFlags.Instance | BindingFlags.Static |
                                              BindingFlags.Public | BindingFlags.NonPublic |
                                              BindingFlags.InvokeMethod;
                try
                {
                    return _rpfUiaUnmanagedObject.GetType().InvokeMember(methodName,
                        bindingFlags, null, _rpfUiaUnmanagedObject, parameters, CultureInfo.InvariantCulture);
                }
                catch (TargetInvocationException)
                {
                }
                catch (COMException)
                {
                }
            }
            else if (_rpfUiaManagedLoaded)
            {
                try
                {
                    return method.Invoke(_rpfUiaManagedObject, parameters);
                }
                catch (TargetInvocationException)
                {
                    return null;
                }
            }
            return null;
        }

        // accFocus property not supported. RPF only supports get_accFocus(), not the accFocus property
        public object accFocus
        {
            get
            {
                return null;
            }
        }

        // accSelection property not supported. RPF only supports accSelection(), not the accSelection property
        public object accSelection
        {
            get
            {
                return null;
            }
        }

        // accDoDefaultAction not supported.
        public void accDoDefaultAction(object varChild)
        {
            // Not supported
        }
   
        // accHitTest not supported
        public object accHitTest(int xLeft, int yTop)
        {
            return null;
        }

        // accSelect not supported
        public void accSelect(int flagsSelect, object varChild)
        {
            // Not supported
        }

        // get_accDefaultAction not supported
        public string get_accDefaultAction(object varChild)
        {
            // Not supported
            return null;
        }

        // get_accDescription not supported
        public string get_accDescription(object varChild)
        {
            // Not supported
            return null;
        }

        // get_accHelp not supported
        public string get_accHelp(object varChild)
        {
            // Not supported
            return null;
        }

        // get_accHelpTopic not supported
        public int get_accHelpTopic(out string pszHelpFile, object varChild)
        {
          
            pszHelpFile = null;
            return 0;
        }

        // set_accName not supported
        public void set_accName(object varChild, string pszName)
        {
            // Not supported
        }

        // set_accValue not supported
        public void set_accValue(object varChild, string pszValue)
        {
            // Not supported
        }

        // get_accChild -- No longer used.
        public object get_accChild(object varChild)
        {
            return null;
        }

        // get_accChildCount - This method is basically no longer used. All RPF Collection needs is a non-zero
        // value to determine if this element has children.
        public int accChildCount
        {
            get
            {
                return _nNumChildren;
            }
        }

        #region Navigation Methods


        // get_accParent
        public object accParent
        {
            get
            {
                
                Object obj = InvokeRRPFUiaComponentMethod(ref _methodAutomationElementGetParent,
                    "AutomationElementGetParent", new object[] { _automationElement });
                if (null != obj)
                {
                    return new AccessibleUia(obj);
                }
                return null;    
            }
        }

        // accNavigate
        public object accNavigate(int navDir, object varStart)
        {
            Object obj = InvokeRRPFUiaComponentMethod(ref _methodNavigateTo,
                "NavigateTo", new object[] { _automationElement, navDir });
            if (null != obj)
            {
                return new AccessibleUia(obj);
            }
            return null;
        }

        #endregion


        #region get/set methods

        // get_accLocation
        public void accLocation(out int pxLeft, out int pyTop, out int pcxWidth, out int pcyHeight, object varChild)
        {           
            Object obj = InvokeRRPFUiaComponentMethod(ref _methodAutomationElementGetBoundingRectangle,
                "AutomationElementGetBoundingRectangle", new object[] { _automationElement });
                
            if (null != obj)
            {
                if (typeof(int[]) == obj.GetType())
                {
                    int[] rect = (int[])obj;
                    pxLeft = rect[0];
                    pyTop = rect[1];
                    pcxWidth = rect[2] - rect[0];
                    pcyHeight = rect[3] - rect[1];
                }
                else
                {
                    Rectangle rect = (Rectangle)(obj);
                    pxLeft = rect.Left;
                    pyTop = rect.Top;
                    pcxWidth = rect.Width;
                    pcyHeight = rect.Height;
                }
            }
            else
            {
                pxLeft = pyTop = pcxWidth = pcyHeight = -1;
            }
        }

        // get_accName
        public string get_accName(object varChild)
        {
            return InvokeRRPFUiaComponentMethod(ref _methodAutomationElementGetName,
                "AutomationElementGetName", new object[] { _automationElement }) as string;
        }

        // get_accRole
        public object get_accRole(object varChild)
        {
            return InvokeRRPFUiaComponentMethod(ref _methodAutomationElementGetControlType,
                "AutomationElementGetControlType", new object[] { _automationElement, NativeTypeReturnAs.AS_INTEGER });            
        }

        // get_accState
        public object get_accState(object varChild)
        {

            return InvokeRRPFUiaComponentMethod(ref _methodAutomationElementGetState,
                "AutomationElementGetState", new object[] { _automationElement, -1 });
        }

        // get_accValue
        public string get_accValue(object varChild)
        {
            return InvokeRRPFUiaComponentMethod(ref _methodAutomationElementGetValue,
                "AutomationElementGetValue", new object[] { _automationElement }) as string;
        }
        // get_accKeyboardShortcut
        public string get_accKeyboardShortcut(object varChild)
        {
        // Return NULL since there is no replacement for this Accessible 
        return null;
        }
        #endregion

        public static uint WindowFromAccessible(Accessibility.IAccessible pAcc, ref System.IntPtr hWnd)
        {
            // Arg checkings

            if (null == pAcc)
                return 0x80004005;

            try
            {
                if (typeof(AccessibleUia) == pAcc.GetType())
                {
                    AccessibleUia accessible = (pAcc as AccessibleUia);
                    if ((null == accessible) ||
                        (null == accessible._automationElement))
                    {
                        return 0x80004005;
                    }
                    try
                    {
                        Object obj = InvokeRRPFUiaComponentMethod(ref _methodWindowFromAutomationElement,
                            "WindowFromAutomationElement", new object[] { accessible._automationElement });
                        if (null != obj)
                        {
                            if (typeof(int) == obj.GetType())
                            {
                                hWnd = new IntPtr((int)obj);
                                return 0;
                            }
                            else if (typeof(IntPtr) == obj.GetType())
                            {
                                hWnd = (IntPtr)(obj);
                                return 0;
                            }
                        }
                    }
                    catch (NullReferenceException)
                    {
                        hWnd = IntPtr.Zero;
                        return 0x80004005;
                    }
                }
                else
                {

                    hWnd = IntPtr.Zero;
                    return 0x80004005;
                }
            }
            catch (InvalidOperationException)
            {
                hWnd = IntPtr.Zero;
                return 0x80004005;
            }
            return 0x80004005;
        }

        public static AccessibleUia FromWindow(IntPtr hWnd)
        {


            Object obj = InvokeRRPFUiaComponentMethod(ref _methodAutomationElementFromHwnd,
                "AutomationElementFromHwnd", new object[] { hWnd });
            if (null != obj)
            {
                return new AccessibleUia(obj);
            }
            return null;
        }

        public static AccessibleUia FocusedAccessibleUia()
        {


            Object obj = InvokeRRPFUiaComponentMethod(ref _methodGetFocusedAutomationElement,
                "GetFocusedAutomationElement", null);
                
            if (null != obj)
            {
                return new AccessibleUia(obj);
            }

            return null;
        }

        public static AccessibleUia FromPoint(int x, int y)
        {


            Object obj = InvokeRRPFUiaComponentMethod(ref _methodAutomationElementFromPoint,
                 "AutomationElementFromPoint", new object[] { x, y });
            if (null != obj)
            {
                return new AccessibleUia(obj);
            }
            return null;
        }

       #region IEnumerator Interface Properties and Methods
        public object Current
        {
            get
            {
                if(_currentChildIndex < _nNumChildren)
                {
                    return _children[_currentChildIndex];
                }
                else
                {
                    throw new InvalidOperationException("Current index is greater then the number of childern");
                }
            }
        }

        public bool MoveNext()
        {
            _currentChildIndex++;
            return _currentChildIndex < _nNumChildren;
        }

        public void Reset()
        {
            Object[] childElements = (Object[])InvokeRRPFUiaComponentMethod(ref _methodAutomationElementGetArrayOfAllChildren,
                "AutomationElementGetArrayOfAllChildren", new object[] { _automationElement });
            _children = new List<AccessibleUia>();
            _nNumChildren = 0; // On a multi proc system we can't count ++ children until add them to _children
            _currentChildIndex = -1; // Reset current child
            // If no children, don't do anything
            if (null != childElements && childElements.Length > 0)
            {
                foreach (Object pElement in childElements)
                {
                    _children.Add(new AccessibleUia(pElement));
                    _nNumChildren++;
                }
            }
        }
        #endregion

        #region UIA Property Accessors

        public string ClassName
        {
            get
            {
                return InvokeRRPFUiaComponentMethod(ref _methodAutomationElementGetClassName,
                    "AutomationElementGetClassName", new object[] { _automationElement }) as string;
            }
        }

        // AutomationId
        public string AutomationId
        {
            get
            {
                return InvokeRRPFUiaComponentMethod(ref _methodAutomationElementGetAutomationId,
                    "AutomationElementGetAutomationId", new object[] { _automationElement }) as string;
            }

        }

        public int[] RuntimeId
        {
            get
            {
                return (int[])InvokeRRPFUiaComponentMethod(ref _methodAutomationElementGetRuntimeId,
                    "AutomationElementGetRuntimeId", new object[] { _automationElement });
            }
        }

        public string RuntimeIdString
        {
            get
            {
                string strRuntimeId = "";
                Object obj = InvokeRRPFUiaComponentMethod(ref _methodAutomationElementGetRuntimeId,
                    "AutomationElementGetRuntimeId", new object[] { _automationElement });
                if (null != obj)
                {
                    int[] runtimeId = (int[])obj;
                    if (null != runtimeId)
                    {
                        foreach (int id in runtimeId)
                        {
                            strRuntimeId += id + ":";
                        }
                    }
                    strRuntimeId = strRuntimeId.TrimEnd(':');
                }

                return strRuntimeId;
            }
        }

        public string AcceleratorKey
        {
            get
            {
                return InvokeRRPFUiaComponentMethod(ref _methodGetAcceleratorKeyProperty,
                    "GetAcceleratorKeyProperty", new object[] { _automationElement }) as string;
            }
        }

        public string AccessKey
        {
            get
            {
                return InvokeRRPFUiaComponentMethod(ref _methodGetAccessKeyProperty,
                    "GetAccessKeyProperty", new object[] { _automationElement }) as string;
            }
        }

        public Point ClickablePoint
        {
            get
            {
                Point point = new Point();
                Object obj = InvokeRRPFUiaComponentMethod(ref _methodGetClickablePointProperty,
                    "GetClickablePointProperty", new object[] { _automationElement });
                if (null != obj)
                {
                    if (typeof(int[]) == obj.GetType())
                    {
                        int[] ipoint = (int[])obj;
                        point = new Point(ipoint[0], ipoint[1]);
                    }
                    else
                    {
                        point = (Point)obj;
                    }
                }

                return point;
            }
        }

        public CultureInfo Culture
        {
            get
            {


                return InvokeRRPFUiaComponentMethod(ref _methodGetCultureProperty,
                    "GetCultureProperty", new object[] { _automationElement }) as System.Globalization.CultureInfo;

            }
        }

        public string FrameworkIdProperty
        {
            get
            {
                return InvokeRRPFUiaComponentMethod(ref _methodGetFrameworkIdProperty,
                    "GetFrameworkIdProperty", new object[] { _automationElement }) as string;
            }
        }

        public bool HasKeyboardFocus
        {
            get
            {
                return (bool)(InvokeRRPFUiaComponentMethod(ref _methodGetHasKeyboardFocusProperty,
                    "GetHasKeyboardFocusProperty", new object[] { _automationElement }) ?? false);
            }
        }

        public string HelpText
        {
            get
            {
                return InvokeRRPFUiaComponentMethod(ref _methodGetHelpTextProperty,
                    "GetHelpTextProperty", new object[] { _automationElement }) as string;

            }
        }

        public bool IsContentElement
        {
            get
            {
                return (bool)(InvokeRRPFUiaComponentMethod(ref _methodGetIsContentElementProperty,
                    "GetIsContentElementProperty", new object[] { _automationElement }) ?? false);

            }
        }

        public bool IsKeyboardFocusable
        {
            get
            {
                return (bool)(InvokeRRPFUiaComponentMethod(ref _methodGetIsKeyboardFocusableProperty,
                    "GetIsKeyboardFocusableProperty", new object[] { _automationElement }) ?? false);
            }
        }

        public bool IsOffscreen
        {
            get
            {
                return (bool)(InvokeRRPFUiaComponentMethod(ref _methodGetIsOffscreenProperty,
                    "GetIsOffscreenProperty", new object[] { _automationElement }) ?? false);
            }
        }

        public bool IsPassword
        {
            get
            {
                return (bool)(InvokeRRPFUiaComponentMethod(ref _methodGetIsPasswordProperty,
                    "GetIsPasswordProperty", new object[] { _automationElement }) ?? false);
            }
        }

        public string ItemStatus
        {
            get
            {
                return InvokeRRPFUiaComponentMethod(ref _methodGetItemStatusProperty,
                    "GetItemStatusProperty", new object[] { _automationElement }) as string;
            }
        }

        public string ItemType
        {
            get
            {
                return InvokeRRPFUiaComponentMethod(ref _methodGetItemTypeProperty,
                    "GetItemTypeProperty", new object[] { _automationElement }) as string;
            }
        }

        public string LabeledBy
        {
            get
            {
                return InvokeRRPFUiaComponentMethod(ref _methodGetLabeledByProperty,
                    "GetLabeledByProperty", new object[] { _automationElement }) as string;
            }
        }

        public string LocalizedControlType
        {
            get
            {
                return InvokeRRPFUiaComponentMethod(ref _methodGetLocalizedControlTypeProperty,
                    "GetLocalizedControlTypeProperty", new object[] { _automationElement }) as string;

            }
        }

        public string Orientation
        {
            get
            {
                return InvokeRRPFUiaComponentMethod(ref _methodGetOrientationProperty,
                    "GetOrientationProperty", new object[] { _automationElement }) as string;
            }
        }

        public int ProcessId
        {
            get
            {
                return (int)(InvokeRRPFUiaComponentMethod(ref _methodGetProcessIdProperty,
                    "GetProcessIdProperty", new object[] { _automationElement }) ?? 0);
            }
        }

        public bool IsControlElement
        {
            get
            {
                return (bool)(InvokeRRPFUiaComponentMethod(ref _methodGetIsControlElementProperty,
                    "GetIsControlElementProperty", new object[] { _automationElement }) ?? false);
            }
        }

        public bool IsEnabled
        {
            get
            {
                return (bool)(InvokeRRPFUiaComponentMethod(ref _methodGetIsEnabledProperty,
                    "GetIsEnabledProperty", new object[] { _automationElement }) ?? false);
            }
        }

        public string PatternsAvailable
        {
            get
            {
                return InvokeRRPFUiaComponentMethod(ref _methodGetPatternsAvailable, "GetPatternsAvailable",
                    new object[] { _automationElement }) as string;
            }
        }

        #endregion
    } // End Class AccessibleUia
}
