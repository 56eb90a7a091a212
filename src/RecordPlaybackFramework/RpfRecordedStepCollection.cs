using System;
using System.Collections;
using System.Collections.Generic;

namespace MS.RecordPlaybackFramework
{
    /// <summary>
    /// A collection of all the RecordedStep objects.
    /// </summary>
    [Serializable]
    internal class RpfRecordedStepCollection : RpfCollection
    {
        #region Constructor(s)

        /// <summary>
        /// The empty constructor.
        /// </summary>
        public RpfRecordedStepCollection()
            : base()
        {
        }

        /// <summary>
        /// This constructor specifies the initial capacity of the array.
        /// </summary>
        /// <param name="capacity"></param>
        public RpfRecordedStepCollection(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
        /// This constructor initializes the collection with a RecordedStep object.
        /// </summary>
        /// <param name="recordedStep">The 'IRpfRecordedStep' object.</param>
        public RpfRecordedStepCollection(IRpfRecordedStep recordedStep)
        {
            // The parameterless base constructor runs implicitly before Add, so the step goes into
            // an initialized collection at index 0.
            Add(recordedStep);
        }

        /// <summary>
        /// This constructor initializes the collection with 2 RecordedStep objects.
        /// </summary>
        /// <param name="recordedStep1">The first 'IRpfRecordedStep' object.</param>
        /// <param name="recordedStep2">The second 'IRpfRecordedStep' object.</param>
        public RpfRecordedStepCollection(IRpfRecordedStep recordedStep1, IRpfRecordedStep recordedStep2)
        {
            // Insertion order is kept: recordedStep1 is at index 0 and recordedStep2 at index 1.
            // Both are added even if they are the same object.
            Add(recordedStep1);
            Add(recordedStep2);
        }

        /// <summary>
        /// This constructor makes a deep copy of a base collection.
        /// </summary>
        /// <param name="recordedStepCollection">The collection to be copied.</param>
        public RpfRecordedStepCollection(RpfRecordedStepCollection recordedStepCollection)
            : base(recordedStepCollection)
        {
        }
        #endregion

        #region Accessor Methods

        /// <summary>
        /// Gets the IRpfRecordedStep object at the specified index.
        /// </summary>
        public IRpfRecordedStep this[int index]
        {
            // The cast throws InvalidCastException if the base collection holds an item that does
            // not implement IRpfRecordedStep.
            get { return (IRpfRecordedStep)GetAt(index); }
        }
        #endregion

        /// <summary>
        /// Copies the elements of the 'RpfCollection' to an array, starting at a particular array index.
        /// </summary>
        /// <param name="array">The destination array.</param>
        /// <param name="index">The zero-based index in 'array' at which copying begins.</param>
        public void CopyTo(IRpfRecordedStep[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }
    }
}
