// Stand-in for Windows (the desktop): a window of the described desktop.
using System;
using System.Collections.Generic;

namespace StandInDesktop
{
    /// <summary>
    /// A rectangle of the screen.
    /// </summary>
    public struct DesktopRect
    {
        public readonly int Left;
        public readonly int Top;
        public readonly int Width;
        public readonly int Height;

        public DesktopRect(int left, int top, int width, int height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        public int Right
        {
            get { return Left + Width; }
        }

        public int Bottom
        {
            get { return Top + Height; }
        }

        public bool Contains(int x, int y)
        {
            return Left <= x && x < Right && Top <= y && y < Bottom;
        }
    }

    /// <summary>
    /// A window: handle, class, text, control id and name, process id, rectangle, visibility, its child
    /// windows in z-order (the last on top) and its accessible object, of role window.
    /// </summary>
    public sealed class DesktopWindow
    {
        private readonly List<DesktopWindow> _children = new List<DesktopWindow>();

        internal DesktopWindow(Desktop desktop, DesktopWindow parent, DesktopElement parentElement, IntPtr handle, string className, string text,
            int controlId, string controlName, int processId, DesktopRect rect, bool visible)
        {
            Parent = parent;
            Handle = handle;
            ClassName = className;
            Text = text;
            ControlId = controlId;
            ControlName = controlName;
            ProcessId = processId;
            Rect = rect;
            Visible = visible;
            Accessible = new DesktopElement(desktop, this, parentElement, text, DesktopElement.ROLE_SYSTEM_WINDOW, rect);
            Client = Accessible;
        }

        public IntPtr Handle { get; private set; }
        public DesktopWindow Parent { get; private set; }
        public string ClassName { get; private set; }
        public string Text { get; private set; }
        public int ControlId { get; private set; }
        public string ControlName { get; private set; }
        public int ProcessId { get; private set; }
        public DesktopRect Rect { get; private set; }
        public bool Visible { get; private set; }

        /// <summary>The window's accessible object: its text as name, its elements and child windows as children.</summary>
        public DesktopElement Accessible { get; private set; }

        /// <summary>The window's client object: the element of its role when described with one, else its accessible object.</summary>
        public DesktopElement Client { get; internal set; }

        /// <summary>The child windows, bottom first.</summary>
        public IList<DesktopWindow> Children
        {
            get { return _children; }
        }
    }
}
