using System;
using System.Runtime.InteropServices;

namespace MS.RecordPlaybackFramework
{
    /// <summary>
    /// RPF's COM API: QueryIds for an element a client hands in.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRpfInterop
    {
        /// <summary>
        /// QueryIds of an MSAA element; 0 on success.
        /// </summary>
        int GenerateQueryIdForMsaaElement(
            Accessibility.IAccessible pAccObject,
            object childId,
            GenerateQueryId generateQidFlag,
            out string partialQueryId,
            out string fullQueryId);

        /// <summary>
        /// QueryIds of a UI Automation element; 0 on success.
        /// </summary>
        int GenerateQueryIdForUiaElement(
            object automationElement,
            GenerateQueryId generateQidFlag,
            out string partialQueryId,
            out string fullQueryId);
    }
}
