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

        /// <summary>
        /// Globalizes the code of a file for the modules of its modules-info file, as the user chooses, and returns it.
        /// </summary>
        string GlobalizeCodeFromFile(string codeFile, string modulesInfoFile);
    }
}
