using System;

namespace MS.RecordPlaybackFramework
{
    /// <summary>
    /// A collector: turns what the user does into recorded steps and hands them to the recorder.
    /// </summary>
    internal interface IRpfCollector
    {
        /// <summary>
        /// Starts collecting; each recorded step is given to addStep.
        /// </summary>
        void StartCollecting(AddStepHandler addStep, int[] targetProcessIds);

        /// <summary>
        /// Stops collecting.
        /// </summary>
        void StopCollecting();

        /// <summary>
        /// Gets the target process ids.
        /// </summary>
        int[] GetTargetProcessIds();

        /// <summary>
        /// Sets the target process ids.
        /// </summary>
        void SetTargetProcessIds(int[] targetProcIds);

        /// <summary>
        /// The collector's own recording options.
        /// </summary>
        Object RecordingOptions { get; set; }

        /// <summary>
        /// The collector's name.
        /// </summary>
        String Name { get; }
    }
}
