using System;

namespace MS.RecordPlaybackFramework.RpfNativeCollector
{
    /// <summary>
    /// How the UI Automation bridge returns a native type: AS_INTEGER asks for the MSAA role number.
    /// </summary>
    internal enum NativeTypeReturnAs
    {
        AS_INTEGER
    }
}
