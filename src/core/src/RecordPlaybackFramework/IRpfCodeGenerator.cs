using System;

namespace MS.RecordPlaybackFramework
{
    /// <summary>
    /// A code generator: makes playback code from recorded steps.
    /// </summary>
    internal interface IRpfCodeGenerator
    {
        /// <summary>
        /// Generates the playback code of the steps, as the user chooses, and returns it.
        /// </summary>
        string GenerateCode(RpfRecordedStepCollection recordedSteps);
    }
}
