using System;

namespace MS.RecordPlaybackFramework
{
    /// <summary>
    /// A step recorded by a collector, as the RPF recorder orders it.
    /// </summary>
    internal interface IRpfRecordedStep
    {
        /// <summary>
        /// The key the recorder orders the steps by.
        /// </summary>
        long SortingKey { get; }
    }
}
