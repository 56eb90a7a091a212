using System;
using System.IO;
using System.Reflection;
using Color=System.Drawing.Color;
using MS.RecordPlaybackFramework.RpfNativeCollector;

namespace MS.RecordPlaybackFramework.Extensions
{
    //
    // A Point is specifed by an x and y coordinate,
    // which indicate it's position on a Cartesian grid.
    // This is identical to System.Windows.Point and System.Drawing.Point,
    // except that it stores the coordinates as doubles instead of as float or int.
    //
    [Serializable]
    internal class Point
    {
        //
        // Create a point at 0,0
        //
        internal Point()
        {
            _x = _y = 0.0;
        }

        //
        // Create a point at x, y
        //
        internal Point(double x, double y)
        {
            _x = x;
            _y = y;
        }

        //
        // Override of ToString.  This override uses the CurrentCulture for math tranlation,
        // but only uses "," as a seperator, not the NumberFormatInfo.NumberDecimalSeparator.
        //
        public override string ToString()
        {
            return ToString(System.Globalization.CultureInfo.CurrentCulture);
        }

        #region IFormattable

        //
        // Provide culture-sensitive formatting for numerics in point.
        //
        internal string ToString(IFormatProvider formatProvider)
        {
            return _x.ToString(formatProvider) + ", " + _y.ToString(formatProvider);
        }

        #endregion

        #region public properties
        //
        // Coordinates of this point.
        //

        internal double X
        {
            get { return _x; }
            set { _x = value; }
        }

        internal double Y
        {
            get { return _y; }
            set { _y = value; }
        }

        #endregion

        #region Private Fields

        //
        // Coordinates.
        //


        private double _x;
        private double _y;

        #endregion

    }

    //
    // A rectangle with integer coordinates
    //
    [Serializable]
    internal sealed class Rect
    {
        //
        // Create an empty, 0,0,0,0-based rect.
        //
        internal Rect()
        {
            _left = _top = _width = _height = _right = _bottom = 0;
            _topLeft = new Point(_left, _top);
        }

        //
        // Create a rect with specific x, y, width, height.
        //
        internal Rect(int left, int top, int width, int height)
        {
            _left = left;
            _top = top;
            _width = width;
            _height = height;

            _right = left + width;
            _bottom = top + height;
            _topLeft = new Point(left, top);
        }

        #region public properties
        //
        // Returns true if this rect is 0,0,0,0.
        //
        internal bool IsEmpty
        {
            get
            {
                return _left == 0 && _top == 0 && _width == 0 && _height == 0;
            }
        }

        //
        // Make placement of _left, top, _width, _height on rect private because we're going to
        // force getting to them through the Left, Top, Right, Bottom, TopLeft, Width, and Height properties.
        //
        #endregion

        #region object virtuals
        //
        // Override of ToString.  This override uses the CurrentCulture for math tranlation,
        // but only uses "," as a seperator, not the NumberFormatInfo.NumberDecimalSeparator.
        //
        public override string ToString()
        {
            return ToString(System.Globalization.CultureInfo.CurrentCulture);
        }

        #endregion object virtuals

        #region IFormattable

        //
        // Provide culture-sensitive formatting for numerics in point.
        //
        internal string ToString(IFormatProvider formatProvider)
        {
            return (_left.ToString(formatProvider) + ", "
                + _top.ToString(formatProvider) + ", "
                + _right.ToString(formatProvider) + ", "
                + _bottom.ToString(formatProvider));
        }

        #endregion IFormattable

        #region public properties
        internal int Left
        {
            get { return _left; }
            set { _left = value; _width = _right - _left; _topLeft = new Point(_left, _top); }
        }

        internal int Top
        {
            get { return _top; }
            set { _top = value; _height = _bottom - _top; _topLeft = new Point(_left, _top); }
        }


        internal int Right
        {
            get { return _right; }
            set { _right = value; _width = _right - _left; }
        }

        internal int Bottom
        {
            get { return _bottom; }
            set { _bottom = value; _height = _bottom - _top; }
        }

        //
        // The Point describing the Left,Top position of the rect.
        //

        internal Point TopLeft
        {
            get { return _topLeft; }
        }

        internal int Height
        {
            get { return _height; }
        }

        internal int Width
        {
            get { return _width; }
        }


        #endregion



        #region private fields

        #region private data
        //
        // These four data items are used to store left, top, right, and bottom.
        //
        private int _left;
        private int _top;
        private int _right;
        private int _bottom;
        //
        // The rest of the data members are read-only calculations.
        //
        private int _width;
        private int _height;
        private Point _topLeft;

        #endregion private data

        #endregion
    }
    internal sealed class UIAutomationExtensions
    {
        UIAutomationExtensions()
        {
        }

        static bool _isConsoleAllocated;
        static bool _debugMode;
        static ScreenRect _screenRect;

        public static bool DebugMode
        {
            get { return _debugMode; }
            set
            {
                _debugMode = value;
                if (_debugMode)
                {
                    if (NativeMethods.AllocConsole())
                        _isConsoleAllocated = true;
                    if (null == _screenRect)
                        _screenRect = new ScreenRect();
                    _screenRect.InitializeDrawing();
                }
                else
                {
                    if (_isConsoleAllocated)
                        NativeMethods.FreeConsole();
                    if (null != _screenRect)
                        _screenRect.StopDrawing();
                }
            }
        }

        internal static void DrawRect(Rect rect, Color color)
        {
            if (null != _screenRect)
                _screenRect.DrawRect(rect, color);
        }

        public static void DismissCurrentRect()
        {
            if (null != _screenRect)
                _screenRect.DismissCurrentRect();
        }

        public static void WriteDebugLine(ConsoleColor color, string line)
        {
            System.Diagnostics.Debug.WriteLine(line);
            WriteConsoleLine(color, line);
        }

        internal static void WriteConsoleLine(ConsoleColor color, string line)
        {
            ConsoleColor temp = System.Console.ForegroundColor;
            Console.ForegroundColor = color;
            System.Console.WriteLine(line);
            Console.ForegroundColor = temp;
        }

        public static ScreenElementId ConvertQueryIdToScreenId(string queryId)
        {
            if (null == queryId || 0 == queryId.Length)
                return null;

            //down just one control (type is stripped off)
            if (queryId[queryId.Length - 1] == queryId[0])
                queryId = queryId.Substring(0, queryId.Length - 1);

            string[] split = queryId.Split(queryId[0]);
            ScreenElementId screenElementId = new ScreenElementId(split[split.Length - 1]);
            for (int i = split.Length - 2; i > 0; --i)
                screenElementId = screenElementId.NextTo(new ScreenElementId(split[i]));

            return screenElementId;
        }

        public static Assembly LoadAssembly(string assemblyFileName)
        {
            // If the file name has no extension then default to *.dll
            if(!Path.HasExtension(assemblyFileName))
            {
                assemblyFileName = Path.ChangeExtension(assemblyFileName, ".dll");
            }

            Assembly assembly = null;
            try
            {
                // Attempt to load assembly given a simple file name
                assembly = Assembly.Load(Path.ChangeExtension(assemblyFileName, null));
            }
            catch(IOException)
            {
                // Attempt to load assembly given a fully qualified path
                assembly = Assembly.LoadFrom(assemblyFileName);
            }

            // If the assembly has still not been loaded, then throw an exception
            if(assembly == null)
            {
                throw new FileNotFoundException("Could not load assembly " + assemblyFileName);
            }

            // Return the loaded assembly
            return assembly;
        }
    }
}
