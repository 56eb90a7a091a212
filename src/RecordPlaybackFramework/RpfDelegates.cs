using System;

namespace MS.RecordPlaybackFramework
{
    /// <summary>
    /// Hands a recorded step from a collector to the recorder.
    /// </summary>
    internal delegate void AddStepHandler(IRpfRecordedStep recordedStep);

    /// <summary>
    /// Handles the recorder's RecordedStepsUpdated event.
    /// </summary>
    internal delegate void RecordedStepsUpdatedEventHandler(object sender, RecordedStepsUpdatedEventArgs e);
}
