using System;

namespace MS.RecordPlaybackFramework.RpfNativeCollector
{
    /// <summary>
    /// Where a ListenerRawInfo comes from.
    /// </summary>
    internal enum ListenerRawInfoType
    {
        FromWinEventsThread,
        FromWindowHookThread
    }
}
