using System;

namespace MS.RecordPlaybackFramework
{
    /// <summary>
    /// This class carries any RecordedStep updates to subscribers of RecordedStepsUpdated event.
    /// </summary>
    [Serializable]
    internal class RecordedStepsUpdatedEventArgs : EventArgs 
    {
        /// <summary>
        /// Initializes new instance of the RecordedStepsUpdatedEventArgs class.
        /// </summary>
        /// <param name="insertIndex">0 based index of position to insert updated RecordedSteps</param>
        /// <param name="aggregatorRulesApplied">Indicates if recording aggregator rules have been applied</param>
        /// <param name="updatedSteps">Collection of updated RecordedSteps </param>
        public RecordedStepsUpdatedEventArgs(
            int insertIndex,
            bool aggregatorRulesApplied,
            RpfRecordedStepCollection updatedSteps)
        {
            // Sets the three read-only fields once; there is no setter, so a raised instance keeps
            // these values for every subscriber.
            _insertIndex = insertIndex;
            _aggregatorRulesApplied = aggregatorRulesApplied; 
            // The reference is kept as passed, with no null check, so UpdatedSteps can be null,
            // and later changes to the collection's contents show through to subscribers.
            _updatedSteps = updatedSteps;
        }
        
        /// <summary>
        /// 0 based index of position to insert updated RecordedSteps
        /// </summary>
        public int InsertIndex
        {
            get { return _insertIndex; }
        }
        /// <summary>
        /// Indicates if recording aggregator rules have been applied 
        /// </summary>
        public bool AggregatorRulesApplied 
        { 
            get { return _aggregatorRulesApplied; } 
        }
        /// <summary>
        /// Collection of updated RecordedSteps 
        /// </summary>
        public RpfRecordedStepCollection UpdatedSteps 
        { 
            get { return _updatedSteps; } 
        }
        
        #region Private fields

        /// <summary>
        /// Readonly fields make the index and flag fixed after construction, but not the contents
        /// of the step collection.
        /// </summary>
        private readonly int _insertIndex;
        private readonly bool _aggregatorRulesApplied;
        private readonly RpfRecordedStepCollection _updatedSteps;
        #endregion
    }
}
