using System;

namespace MS.RecordPlaybackFramework
{
    /// <summary>
    /// An aggregator: applies its rules to recorded steps.
    /// </summary>
    internal interface IRpfAggregator
    {
        /// <summary>
        /// Applies the aggregator's rules to the given steps and returns the result.
        /// </summary>
        RpfRecordedStepCollection ApplyRules(RpfRecordedStepCollection recordedSteps);
    }
}
