// Stand-in for Windows (oleacc): an accessible element of the described desktop, a full IAccessible
// object (child id 0 is always the element itself) reached through get_accChild, accNavigate, accHitTest.
using System;
using System.Collections.Generic;
using System.Xml;
using Accessibility;

namespace StandInDesktop
{
    /// <summary>
    /// An accessible element: name, role, state, value, description, rectangle, parent and children, and
    /// the UI Automation automation id, class name and framework id when described.
    /// </summary>
    public sealed class DesktopElement : IAccessible
    {
        #region Constants

        public const int ROLE_SYSTEM_WINDOW = 9;
        public const int ROLE_SYSTEM_CLIENT = 10;
        public const int STATE_SYSTEM_FOCUSED = 0x4;
        public const int STATE_SYSTEM_INVISIBLE = 0x8000;

        private const int NAVDIR_NEXT = 5;
        private const int NAVDIR_PREVIOUS = 6;
        private const int NAVDIR_FIRSTCHILD = 7;
        private const int NAVDIR_LASTCHILD = 8;

        #endregion

        private readonly Desktop _desktop;
        private readonly List<DesktopElement> _children = new List<DesktopElement>();
        private int _state;

        internal DesktopElement(Desktop desktop, DesktopWindow window, DesktopElement parent, string name, int role, DesktopRect rect)
        {
            _desktop = desktop;
            Window = window;
            Parent = parent;
            Name = name;
            Role = role;
            Rect = rect;
        }

        /// <summary>Reads the optional attributes of the element's description.</summary>
        internal void Describe(XmlElement node)
        {
            Key = Desktop.Attribute(node, "key");
            _state = Desktop.Int(node, "state", 0);
            Value = Desktop.Attribute(node, "value");
            Description = Desktop.Attribute(node, "description");
            AutomationId = Desktop.Attribute(node, "automationId");
            UiaClassName = Desktop.Attribute(node, "uiaClass");
            FrameworkId = Desktop.Attribute(node, "framework");
        }

        #region Description

        /// <summary>The id WinEvents name the element by (1-based).</summary>
        public int Id { get; internal set; }

        /// <summary>The name the input script may use for the element.</summary>
        public string Key { get; private set; }

        /// <summary>The window the element belongs to (for a window's accessible, the window itself).</summary>
        public DesktopWindow Window { get; private set; }

        public DesktopElement Parent { get; private set; }
        public string Name { get; private set; }
        public int Role { get; private set; }
        public string Value { get; set; }
        public string Description { get; private set; }
        public DesktopRect Rect { get; private set; }
        public string AutomationId { get; private set; }
        public string UiaClassName { get; private set; }
        public string FrameworkId { get; private set; }

        /// <summary>The state: as described, focused when it has the focus, invisible when its window is hidden.</summary>
        public int State
        {
            get
            {
                int state = _state;
                if (this == _desktop.Focused)
                {
                    state |= STATE_SYSTEM_FOCUSED;
                }
                if (!Window.Visible)
                {
                    state |= STATE_SYSTEM_INVISIBLE;
                }
                return state;
            }
            set { _state = value; }
        }

        /// <summary>The elements and child windows in it, in document order.</summary>
        public IList<DesktopElement> Children
        {
            get { return _children; }
        }

        /// <summary>Whether this element is the accessible object of its window.</summary>
        public bool IsWindow
        {
            get { return this == Window.Accessible; }
        }

        internal void AddChild(DesktopElement child)
        {
            _children.Add(child);
        }

        /// <summary>The deepest visible element at the point, this one when no child holds it.</summary>
        public DesktopElement Deepest(int x, int y)
        {
            DesktopElement hit = ChildAt(x, y);
            return null == hit ? this : hit.Deepest(x, y);
        }

        private DesktopElement ChildAt(int x, int y)
        {
            for (int i = _children.Count - 1; i >= 0; i--)
            {
                DesktopElement child = _children[i];
                if (child.Window.Visible && child.Rect.Contains(x, y))
                {
                    return child;
                }
            }
            return null;
        }

        #endregion

        #region IAccessible

        public object accParent
        {
            get { return Parent; }
        }

        public int accChildCount
        {
            get { return _children.Count; }
        }

        public object get_accChild(object varChild)
        {
            int index = Convert.ToInt32(varChild);
            return 0 < index && index <= _children.Count ? _children[index - 1] : null;
        }

        public string get_accName(object varChild)
        {
            return Name;
        }

        public string get_accValue(object varChild)
        {
            return Value;
        }

        public string get_accDescription(object varChild)
        {
            return Description;
        }

        public object get_accRole(object varChild)
        {
            return Role;
        }

        public object get_accState(object varChild)
        {
            return State;
        }

        public string get_accHelp(object varChild)
        {
            return null;
        }

        public int get_accHelpTopic(out string pszHelpFile, object varChild)
        {
            pszHelpFile = null;
            return 0;
        }

        public string get_accKeyboardShortcut(object varChild)
        {
            return null;
        }

        /// <summary>The focused element itself (0) or the child holding it, else null.</summary>
        public object accFocus
        {
            get
            {
                for (DesktopElement focused = _desktop.Focused; null != focused; focused = focused.Parent)
                {
                    if (focused == this)
                    {
                        return 0;
                    }
                    if (focused.Parent == this)
                    {
                        return focused;
                    }
                }
                return null;
            }
        }

        public object accSelection
        {
            get { return null; }
        }

        public string get_accDefaultAction(object varChild)
        {
            return null;
        }

        public void accSelect(int flagsSelect, object varChild)
        {
            _desktop.Focused = this;
        }

        public void accLocation(out int pxLeft, out int pyTop, out int pcxWidth, out int pcyHeight, object varChild)
        {
            pxLeft = Rect.Left;
            pyTop = Rect.Top;
            pcxWidth = Rect.Width;
            pcyHeight = Rect.Height;
        }

        public object accNavigate(int navDir, object varStart)
        {
            List<DesktopElement> siblings = null == Parent ? null : Parent._children;
            int index = null == siblings ? -1 : siblings.IndexOf(this);
            switch (navDir)
            {
                case NAVDIR_FIRSTCHILD:
                    return 0 < _children.Count ? _children[0] : null;
                case NAVDIR_LASTCHILD:
                    return 0 < _children.Count ? _children[_children.Count - 1] : null;
                case NAVDIR_NEXT:
                    return 0 <= index && index + 1 < siblings.Count ? siblings[index + 1] : null;
                case NAVDIR_PREVIOUS:
                    return 0 < index ? siblings[index - 1] : null;
            }
            return null;
        }

        /// <summary>The child at the point, 0 when the point is in the element but in no child, else null.</summary>
        public object accHitTest(int xLeft, int yTop)
        {
            if (!Rect.Contains(xLeft, yTop))
            {
                return null;
            }
            DesktopElement hit = ChildAt(xLeft, yTop);
            return null == hit ? (object)0 : hit;
        }

        public void accDoDefaultAction(object varChild)
        {
            _desktop.Focused = this;
        }

        public void set_accName(object varChild, string pszName)
        {
            Name = pszName;
        }

        public void set_accValue(object varChild, string pszValue)
        {
            Value = pszValue;
        }

        #endregion
    }
}
