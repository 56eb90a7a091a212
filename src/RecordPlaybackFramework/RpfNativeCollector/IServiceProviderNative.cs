using System;
using System.Runtime.InteropServices;

namespace MS.RecordPlaybackFramework.RpfNativeCollector
{
    /// <summary>
    /// The COM IServiceProvider, through which an accessible object of a web page hands out its HTML element.
    /// </summary>
    [ComImport]
    [Guid("6d5140c1-7436-11ce-8034-00aa006009fa")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IServiceProviderNative
    {
        void QueryService(ref Guid guidService, ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out object ppvObject);
    }
}
