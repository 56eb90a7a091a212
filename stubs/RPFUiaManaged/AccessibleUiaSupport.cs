// Stand-in for the UI Automation bridge (RPFUiaManaged.dll, which wraps Windows UI Automation, missing
// here): the AccessibleUiaSupport that RPF's AccessibleUia loads by name and calls by reflection, answering
// over the described desktop. An automation element is a desktop element; as in UI Automation, a window
// described with a role is one element, its client object, not a window object holding a client object.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using StandInDesktop;

namespace RPFUiaManaged
{
    /// <summary>
    /// UI Automation over the described desktop: elements by point, window and focus, the tree walked from
    /// them and their properties, read from the description.
    /// </summary>
    public class AccessibleUiaSupport
    {
        #region Constants

        private const int ROLE_SYSTEM_STATICTEXT = 41;

        private const int STATE_SYSTEM_UNAVAILABLE = 0x1;
        private const int STATE_SYSTEM_EXPANDED = 0x200;
        private const int STATE_SYSTEM_COLLAPSED = 0x400;
        private const int STATE_SYSTEM_INVISIBLE = 0x8000;
        private const int STATE_SYSTEM_OFFSCREEN = 0x10000;
        private const int STATE_SYSTEM_FOCUSABLE = 0x100000;
        private const int STATE_SYSTEM_PROTECTED = 0x20000000;

        private const int NAVDIR_NEXT = 5;
        private const int NAVDIR_PREVIOUS = 6;
        private const int NAVDIR_FIRSTCHILD = 7;
        private const int NAVDIR_LASTCHILD = 8;

        /// <summary>The UI Automation control type of each MSAA role; other roles are Custom.</summary>
        private static readonly Dictionary<int, string> _controlTypes = new Dictionary<int, string>
        {
            { 1, "TitleBar" }, { 2, "MenuBar" }, { 3, "ScrollBar" }, { 9, "Window" }, { 10, "Pane" },
            { 11, "Menu" }, { 12, "MenuItem" }, { 13, "ToolTip" }, { 15, "Document" }, { 16, "Pane" },
            { 18, "Window" }, { 20, "Group" }, { 21, "Separator" }, { 22, "ToolBar" }, { 23, "StatusBar" },
            { 24, "Table" }, { 25, "HeaderItem" }, { 29, "DataItem" }, { 30, "Hyperlink" }, { 33, "List" },
            { 34, "ListItem" }, { 35, "Tree" }, { 36, "TreeItem" }, { 37, "TabItem" }, { 39, "Thumb" },
            { 40, "Image" }, { 41, "Text" }, { 42, "Edit" }, { 43, "Button" }, { 44, "CheckBox" },
            { 45, "RadioButton" }, { 46, "ComboBox" }, { 47, "ComboBox" }, { 48, "ProgressBar" },
            { 51, "Slider" }, { 52, "Spinner" }, { 56, "SplitButton" }, { 57, "MenuItem" }, { 60, "Tab" }
        };

        /// <summary>The control pattern each control type supports whatever its state.</summary>
        private static readonly Dictionary<string, string> _controlPatterns = new Dictionary<string, string>
        {
            { "Button", "InvokePattern" }, { "MenuItem", "InvokePattern" }, { "Hyperlink", "InvokePattern" },
            { "SplitButton", "InvokePattern" }, { "CheckBox", "TogglePattern" }, { "RadioButton", "SelectionItemPattern" },
            { "ListItem", "SelectionItemPattern" }, { "TreeItem", "SelectionItemPattern" }, { "TabItem", "SelectionItemPattern" },
            { "List", "SelectionPattern" }, { "ComboBox", "SelectionPattern" }, { "Tree", "SelectionPattern" },
            { "Tab", "SelectionPattern" }, { "Slider", "RangeValuePattern" }, { "Spinner", "RangeValuePattern" },
            { "ProgressBar", "RangeValuePattern" }, { "ScrollBar", "RangeValuePattern" }, { "Window", "WindowPattern" }
        };

        /// <summary>The control types that lie in a direction, told by their rectangle.</summary>
        private static readonly string[] _orientedTypes = { "ScrollBar", "Slider", "ToolBar", "Separator", "Tab" };

        /// <summary>The control types UI Automation leaves out of the content view.</summary>
        private static readonly string[] _nonContentTypes = { "TitleBar", "ScrollBar", "Thumb", "Separator" };

        #endregion

        #region Elements

        /// <summary>The deepest element at a point of the screen, or null over no window.</summary>
        public object AutomationElementFromPoint(int x, int y)
        {
            DesktopElement element = Desktop.Current.ElementFromPoint(x, y);
            return null == element ? null : UiaElement(element);
        }

        /// <summary>The element of a window, or null for no window of the desktop.</summary>
        public object AutomationElementFromHwnd(IntPtr hwnd)
        {
            DesktopWindow window = Desktop.Current.FindWindow(hwnd);
            return null == window ? null : window.Client;
        }

        /// <summary>The element that has the keyboard focus, or null.</summary>
        public object GetFocusedAutomationElement()
        {
            DesktopElement focused = Desktop.Current.Focused;
            return null == focused ? null : UiaElement(focused);
        }

        /// <summary>The handle of the window the element belongs to.</summary>
        public IntPtr WindowFromAutomationElement(object automationElement)
        {
            return Element(automationElement).Window.Handle;
        }

        #endregion

        #region Tree

        /// <summary>The next or previous sibling, or the first or last child; null for other directions.</summary>
        public object NavigateTo(object automationElement, int navDir)
        {
            DesktopElement element = Element(automationElement);
            DesktopElement parent = Parent(element);
            List<DesktopElement> siblings = null == parent ? new List<DesktopElement>() : Children(parent);
            List<DesktopElement> children = Children(element);
            int index = siblings.IndexOf(element);
            switch (navDir)
            {
                case NAVDIR_NEXT:
                    return 0 <= index && index + 1 < siblings.Count ? siblings[index + 1] : null;
                case NAVDIR_PREVIOUS:
                    return 0 < index ? siblings[index - 1] : null;
                case NAVDIR_FIRSTCHILD:
                    return 0 < children.Count ? children[0] : null;
                case NAVDIR_LASTCHILD:
                    return 0 < children.Count ? children[children.Count - 1] : null;
            }
            return null;
        }

        public object[] AutomationElementGetArrayOfAllChildren(object automationElement)
        {
            return Children(Element(automationElement)).ToArray();
        }

        /// <summary>The parent element; null for the desktop.</summary>
        public object AutomationElementGetParent(object automationElement)
        {
            return Parent(Element(automationElement));
        }

        /// <summary>The runtime id from the element's place in the tree: its window's handle, then the index of each element under the window's element.</summary>
        public int[] AutomationElementGetRuntimeId(object automationElement)
        {
            DesktopElement element = Element(automationElement);
            List<int> runtimeId = new List<int>();
            for (; element != element.Window.Client; element = Parent(element))
            {
                runtimeId.Insert(0, Children(Parent(element)).IndexOf(element));
            }
            runtimeId.Insert(0, element.Window.Handle.ToInt32());
            return runtimeId.ToArray();
        }

        #endregion

        #region Properties

        public string AutomationElementGetName(object automationElement)
        {
            return Element(automationElement).Name;
        }

        /// <summary>
        /// The control type: the MSAA role number when RPF asks for it AS_INTEGER, else the localized control type.
        /// </summary>
        public object AutomationElementGetControlType(object automationElement, object returnAs)
        {
            DesktopElement element = Element(automationElement);
            if ("AS_INTEGER" == returnAs.ToString())
            {
                return element.Role;
            }
            return GetLocalizedControlTypeProperty(element);
        }

        /// <summary>The described automation id, else a window's control name or, for a child window, its control id; else null.</summary>
        public string AutomationElementGetAutomationId(object automationElement)
        {
            DesktopElement element = Element(automationElement);
            DesktopWindow window = element.Window;
            if (null != element.AutomationId)
            {
                return element.AutomationId;
            }
            if (element != window.Client)
            {
                return null;
            }
            if (null != window.ControlName)
            {
                return window.ControlName;
            }
            bool isChildWindow = null != window.Parent && null != window.Parent.Parent;
            return isChildWindow && 0 != window.ControlId ? window.ControlId.ToString(CultureInfo.InvariantCulture) : null;
        }

        /// <summary>The described class name, else the window class of a window's element; else null.</summary>
        public string AutomationElementGetClassName(object automationElement)
        {
            DesktopElement element = Element(automationElement);
            if (null != element.UiaClassName)
            {
                return element.UiaClassName;
            }
            return element == element.Window.Client ? element.Window.ClassName : null;
        }

        /// <summary>The rectangle as left, top, right, bottom.</summary>
        public int[] AutomationElementGetBoundingRectangle(object automationElement)
        {
            DesktopRect rect = Element(automationElement).Rect;
            return new int[] { rect.Left, rect.Top, rect.Right, rect.Bottom };
        }

        /// <summary>The value, or null for an element without one.</summary>
        public string AutomationElementGetValue(object automationElement)
        {
            return Element(automationElement).Value;
        }

        /// <summary>The MSAA state of the element itself (each child is an element of its own, so no child id applies).</summary>
        public object AutomationElementGetState(object automationElement, int childId)
        {
            return Element(automationElement).State;
        }

        /// <summary>The keyboard shortcut when it is not an Alt access key, else null.</summary>
        public string GetAcceleratorKeyProperty(object automationElement)
        {
            string shortcut = Element(automationElement).get_accKeyboardShortcut(0);
            return null == shortcut || shortcut.StartsWith("Alt+", StringComparison.Ordinal) ? null : shortcut;
        }

        /// <summary>The keyboard shortcut when it is an Alt access key, else null.</summary>
        public string GetAccessKeyProperty(object automationElement)
        {
            string shortcut = Element(automationElement).get_accKeyboardShortcut(0);
            return null != shortcut && shortcut.StartsWith("Alt+", StringComparison.Ordinal) ? shortcut : null;
        }

        /// <summary>The centre of the rectangle, as x, y.</summary>
        public int[] GetClickablePointProperty(object automationElement)
        {
            DesktopRect rect = Element(automationElement).Rect;
            return new int[] { rect.Left + rect.Width / 2, rect.Top + rect.Height / 2 };
        }

        /// <summary>The culture of the desktop's user interface: the description names none, so this machine's.</summary>
        public CultureInfo GetCultureProperty(object automationElement)
        {
            return CultureInfo.CurrentUICulture;
        }

        /// <summary>The framework described on the element or its nearest ancestor, else null.</summary>
        public string GetFrameworkIdProperty(object automationElement)
        {
            for (DesktopElement element = Element(automationElement); null != element; element = element.Parent)
            {
                if (null != element.FrameworkId)
                {
                    return element.FrameworkId;
                }
            }
            return null;
        }

        public bool GetHasKeyboardFocusProperty(object automationElement)
        {
            DesktopElement focused = Desktop.Current.Focused;
            return null != focused && UiaElement(focused) == Element(automationElement);
        }

        /// <summary>The element's description.</summary>
        public string GetHelpTextProperty(object automationElement)
        {
            return Element(automationElement).Description;
        }

        public bool GetIsContentElementProperty(object automationElement)
        {
            return GetIsControlElementProperty(automationElement)
                && -1 == Array.IndexOf(_nonContentTypes, ControlType(Element(automationElement)));
        }

        public bool GetIsKeyboardFocusableProperty(object automationElement)
        {
            return 0 != (Element(automationElement).State & STATE_SYSTEM_FOCUSABLE);
        }

        public bool GetIsOffscreenProperty(object automationElement)
        {
            return 0 != (Element(automationElement).State & (STATE_SYSTEM_OFFSCREEN | STATE_SYSTEM_INVISIBLE));
        }

        public bool GetIsPasswordProperty(object automationElement)
        {
            return 0 != (Element(automationElement).State & STATE_SYSTEM_PROTECTED);
        }

        /// <summary>The item status: null, as the description carries none.</summary>
        public string GetItemStatusProperty(object automationElement)
        {
            return null;
        }

        /// <summary>The item type: null, as the description carries none.</summary>
        public string GetItemTypeProperty(object automationElement)
        {
            return null;
        }

        /// <summary>The name of the static text just before the element, which labels it; else null.</summary>
        public string GetLabeledByProperty(object automationElement)
        {
            DesktopElement previous = NavigateTo(automationElement, NAVDIR_PREVIOUS) as DesktopElement;
            return null != previous && ROLE_SYSTEM_STATICTEXT == previous.Role ? previous.Name : null;
        }

        /// <summary>The control type in words, as "list item".</summary>
        public string GetLocalizedControlTypeProperty(object automationElement)
        {
            string controlType = ControlType(Element(automationElement));
            StringBuilder words = new StringBuilder();
            foreach (char c in controlType)
            {
                if (char.IsUpper(c) && 0 < words.Length)
                {
                    words.Append(' ');
                }
                words.Append(char.ToLowerInvariant(c));
            }
            return words.ToString();
        }

        /// <summary>Horizontal or Vertical by the rectangle for the control types that lie in a direction, else None.</summary>
        public string GetOrientationProperty(object automationElement)
        {
            DesktopElement element = Element(automationElement);
            if (-1 == Array.IndexOf(_orientedTypes, ControlType(element)))
            {
                return "None";
            }
            return element.Rect.Width < element.Rect.Height ? "Vertical" : "Horizontal";
        }

        public int GetProcessIdProperty(object automationElement)
        {
            return Element(automationElement).Window.ProcessId;
        }

        /// <summary>Whether the element is a control: it has a role.</summary>
        public bool GetIsControlElementProperty(object automationElement)
        {
            return 0 < Element(automationElement).Role;
        }

        public bool GetIsEnabledProperty(object automationElement)
        {
            return 0 == (Element(automationElement).State & STATE_SYSTEM_UNAVAILABLE);
        }

        /// <summary>
        /// The patterns the element supports, comma separated: its control type's, ExpandCollapsePattern when
        /// it is expanded or collapsed, ValuePattern when it has a value.
        /// </summary>
        public string GetPatternsAvailable(object automationElement)
        {
            DesktopElement element = Element(automationElement);
            List<string> patterns = new List<string>();
            string pattern;
            if (_controlPatterns.TryGetValue(ControlType(element), out pattern))
            {
                patterns.Add(pattern);
            }
            if (0 != (element.State & (STATE_SYSTEM_EXPANDED | STATE_SYSTEM_COLLAPSED)))
            {
                patterns.Add("ExpandCollapsePattern");
            }
            if (null != element.Value)
            {
                patterns.Add("ValuePattern");
            }
            return string.Join(", ", patterns.ToArray());
        }

        #endregion

        #region Tree of automation elements

        /// <summary>The automation element RPF hands in: a desktop element, a window's object standing for its client object.</summary>
        private static DesktopElement Element(object automationElement)
        {
            return UiaElement((DesktopElement)automationElement);
        }

        private static DesktopElement UiaElement(DesktopElement element)
        {
            return element.IsWindow ? element.Window.Client : element;
        }

        private static List<DesktopElement> Children(DesktopElement element)
        {
            List<DesktopElement> children = new List<DesktopElement>();
            foreach (DesktopElement child in element.Children)
            {
                children.Add(UiaElement(child));
            }
            return children;
        }

        /// <summary>The parent, past the window object that holds a client object.</summary>
        private static DesktopElement Parent(DesktopElement element)
        {
            DesktopElement parent = element.Parent;
            if (null != parent && parent.IsWindow && parent.Window.Client == element)
            {
                parent = parent.Parent;
            }
            return null == parent ? null : UiaElement(parent);
        }

        private static string ControlType(DesktopElement element)
        {
            string controlType;
            return _controlTypes.TryGetValue(element.Role, out controlType) ? controlType : "Custom";
        }

        #endregion
    }
}
