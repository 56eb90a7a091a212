using System;
using MS.RecordPlaybackFramework.Extensions;

namespace MS.RecordPlaybackFramework
{
    /// <summary>
    /// The element of a step that has none: empty values that a filter's output query may fill.
    /// </summary>
    [Serializable]
    internal class VoidElementInfo : IRpfElementInfo
    {
        private string _name = string.Empty;
        private string _type = string.Empty;
        private string _className = string.Empty;
        private string _additionalInfo = string.Empty;
        private string _value = string.Empty;
        private string _queryId = string.Empty;
        private Rect _boundingRectangle = new Rect();

        public string Name { get { return _name; } set { _name = value; } }
        public string Type { get { return _type; } set { _type = value; } }
        public string ClassName { get { return _className; } set { _className = value; } }
        public string AdditionalInfo { get { return _additionalInfo; } set { _additionalInfo = value; } }
        public string Value { get { return _value; } set { _value = value; } }
        public string QueryId { get { return _queryId; } set { _queryId = value; } }
        public Rect BoundingRectangle { get { return _boundingRectangle; } }
        public IntPtr Hwnd { get { return IntPtr.Zero; } }
    }
}
