using System;
using System.Runtime.InteropServices;

namespace MS.RecordPlaybackFramework
{
    /// <summary>
    /// Which QueryIds RpfInterop generates for an element.
    /// </summary>
    [Flags]
    [ComVisible(true)]
    public enum GenerateQueryId
    {
        PartialQueryId = 1,
        FullQueryId = 2
    }
}
