using System;

namespace MS.RecordPlaybackFramework
{
    /// <summary>
    /// A code generator: makes playback code from recorded steps.
    /// </summary>
    internal interface IRpfCodeGenerator
    {
    }
}
