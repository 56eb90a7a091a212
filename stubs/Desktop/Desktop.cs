// Stand-in for Windows (the desktop): the windows and accessible elements of a described desktop, read
// from an XML file, with the cursor, key and focus state its input device drives. Every AppDomain reads
// the same file, as every process sees the same desktop on Windows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace StandInDesktop
{
    /// <summary>
    /// The described desktop: its windows (the root is the desktop window), their elements and the input device.
    /// </summary>
    public sealed class Desktop
    {
        #region Member data

        /// <summary>The environment variable naming the desktop file.</summary>
        public const string DesktopVariable = "RPF_DESKTOP";

        private static readonly object _lock = new object();
        private static Desktop _current;

        private readonly string _path;
        private readonly DesktopWindow _root;
        private readonly Dictionary<IntPtr, DesktopWindow> _windows = new Dictionary<IntPtr, DesktopWindow>();
        private readonly List<DesktopElement> _elements = new List<DesktopElement>();
        private readonly InputDevice _input;
        private readonly bool[] _keys = new bool[256];
        private int _nextHandle = 0x20000;

        #endregion

        #region Loading

        /// <summary>
        /// The desktop of this AppDomain: the file RPF_DESKTOP names, else desktop.xml in the application's
        /// directory; read again when RPF_DESKTOP names another file.
        /// </summary>
        public static Desktop Current
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(DesktopVariable);
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "desktop.xml");
                }
                lock (_lock)
                {
                    if (null == _current || _current._path != path)
                    {
                        _current = new Desktop(path);
                    }
                    return _current;
                }
            }
        }

        private Desktop(string path)
        {
            _path = path;
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(path);
            XmlElement root = document.DocumentElement;

            // as on Windows, the desktop window has no text and its accessible object the name Desktop
            _root = new DesktopWindow(this, null, null, new IntPtr(0x10010), "#32769", "", 0, null, 0,
                new DesktopRect(0, 0, Int(root, "width", 1280), Int(root, "height", 800)), true);
            _root.Accessible.set_accName(0, "Desktop");
            _windows[_root.Handle] = _root;
            SwapButtons = "true" == root.GetAttribute("swapButtons");

            foreach (XmlNode node in root.ChildNodes)
            {
                if ("Window" == node.Name)
                {
                    ReadWindow((XmlElement)node, _root, _root.Accessible);
                }
            }

            XmlElement input = root["Input"];
            _input = new InputDevice(this, input);
        }

        /// <summary>
        /// Reads a window; with a role, its window object holds a client element of that role, as a control's
        /// window object holds its client object on Windows.
        /// </summary>
        private void ReadWindow(XmlElement node, DesktopWindow parent, DesktopElement parentElement)
        {
            string hwnd = node.GetAttribute("hwnd");
            IntPtr handle = new IntPtr(0 == hwnd.Length ? _nextHandle++ : ParseInt(hwnd));
            DesktopWindow window = new DesktopWindow(
                this, parent, parentElement, handle, node.GetAttribute("class"), node.GetAttribute("text"),
                Int(node, "id", 0), Attribute(node, "name"), Int(node, "pid", 0), Rect(node), "false" != node.GetAttribute("visible"));
            Register(window.Accessible);
            _windows[handle] = window;
            parent.Children.Add(window);
            parentElement.AddChild(window.Accessible);

            DesktopElement content = window.Accessible;
            if (node.HasAttribute("role"))
            {
                content = new DesktopElement(this, window, window.Accessible, window.Text, Int(node, "role", 0), window.Rect);
                Register(content);
                window.Accessible.AddChild(content);
                window.Client = content;
            }
            content.Describe(node);
            ReadChildren(node, window, content);
        }

        private void ReadChildren(XmlElement node, DesktopWindow window, DesktopElement parent)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                if ("Window" == child.Name)
                {
                    ReadWindow((XmlElement)child, window, parent);
                }
                else if ("Element" == child.Name)
                {
                    XmlElement elementNode = (XmlElement)child;
                    DesktopElement element = new DesktopElement(this, window, parent,
                        Attribute(elementNode, "name"), Int(elementNode, "role", DesktopElement.ROLE_SYSTEM_CLIENT), Rect(elementNode));
                    element.Describe(elementNode);
                    Register(element);
                    parent.AddChild(element);
                    ReadChildren(elementNode, window, element);
                }
            }
        }

        private void Register(DesktopElement element)
        {
            _elements.Add(element);
            element.Id = _elements.Count;
        }

        internal static string Attribute(XmlElement node, string name)
        {
            return node.HasAttribute(name) ? node.GetAttribute(name) : null;
        }

        internal static int Int(XmlElement node, string name, int defaultValue)
        {
            return node.HasAttribute(name) ? ParseInt(node.GetAttribute(name)) : defaultValue;
        }

        internal static int ParseInt(string text)
        {
            return text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? int.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                : int.Parse(text, CultureInfo.InvariantCulture);
        }

        private static DesktopRect Rect(XmlElement node)
        {
            return new DesktopRect(Int(node, "left", 0), Int(node, "top", 0), Int(node, "width", 0), Int(node, "height", 0));
        }

        #endregion

        #region Windows and elements

        /// <summary>The desktop window, root of all windows.</summary>
        public DesktopWindow Root
        {
            get { return _root; }
        }

        /// <summary>The mouse and keyboard device replaying the desktop's input.</summary>
        public InputDevice Input
        {
            get { return _input; }
        }

        /// <summary>Whether the mouse buttons are swapped.</summary>
        public bool SwapButtons { get; private set; }

        /// <summary>The window of a handle, or null.</summary>
        public DesktopWindow FindWindow(IntPtr handle)
        {
            DesktopWindow window;
            return _windows.TryGetValue(handle, out window) ? window : null;
        }

        /// <summary>The element of an id (1-based, as WinEvents name it), or null.</summary>
        public DesktopElement FindElement(int id)
        {
            return 0 < id && id <= _elements.Count ? _elements[id - 1] : null;
        }

        /// <summary>The window or element a script names: by its key, else by its name or window text.</summary>
        public DesktopElement FindTarget(string target)
        {
            foreach (DesktopElement element in _elements)
            {
                if (target == element.Key)
                {
                    return element;
                }
            }
            foreach (DesktopElement element in _elements)
            {
                if (target == element.Name)
                {
                    return element;
                }
            }
            throw new ArgumentException("The desktop has no window or element named " + target);
        }

        /// <summary>The deepest visible element at a point of the screen, or null over no window.</summary>
        public DesktopElement ElementFromPoint(int x, int y)
        {
            DesktopElement topWindow = null;
            foreach (DesktopWindow window in _root.Children)
            {
                if (window.Visible && window.Rect.Contains(x, y))
                {
                    topWindow = window.Accessible;
                }
            }
            return null == topWindow ? null : topWindow.Deepest(x, y);
        }

        /// <summary>The element that has the focus, or null.</summary>
        public DesktopElement Focused { get; internal set; }

        /// <summary>The top-level window of the focused element, else the topmost visible window.</summary>
        public DesktopWindow Foreground
        {
            get
            {
                if (null != Focused)
                {
                    DesktopWindow window = Focused.Window;
                    while (window.Parent != _root)
                    {
                        window = window.Parent;
                    }
                    return window;
                }
                DesktopWindow topmost = null;
                foreach (DesktopWindow window in _root.Children)
                {
                    if (window.Visible)
                    {
                        topmost = window;
                    }
                }
                return topmost;
            }
        }

        #endregion

        #region Cursor and keys

        /// <summary>The cursor's position on the screen.</summary>
        public int CursorX { get; set; }

        /// <summary>The cursor's position on the screen.</summary>
        public int CursorY { get; set; }

        /// <summary>Whether a virtual key (mouse buttons included) is down.</summary>
        public bool IsKeyDown(int virtualKey)
        {
            return _keys[virtualKey & 0xFF];
        }

        internal void SetKey(int virtualKey, bool down)
        {
            _keys[virtualKey & 0xFF] = down;

            // the left and right Shift, Ctrl and Alt keys are also the generic key
            if (0xA0 <= virtualKey && virtualKey <= 0xA5)
            {
                _keys[0x10 + (virtualKey - 0xA0) / 2] = _keys[virtualKey & ~1] || _keys[virtualKey | 1];
            }
        }

        #endregion
    }
}
