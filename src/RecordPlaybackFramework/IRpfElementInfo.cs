using System;
using MS.RecordPlaybackFramework.Extensions;

namespace MS.RecordPlaybackFramework
{
    /// <summary>
    /// The element a recorded step acted on, as filters and the code generator read it.
    /// </summary>
    internal interface IRpfElementInfo
    {
        string Name { get; set; }
        string Type { get; set; }
        string ClassName { get; set; }
        string AdditionalInfo { get; set; }
        string Value { get; set; }
        string QueryId { get; set; }
        Rect BoundingRectangle { get; }
        IntPtr Hwnd { get; }
    }
}
