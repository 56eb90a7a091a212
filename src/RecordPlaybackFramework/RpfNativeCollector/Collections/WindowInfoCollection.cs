/*
 * Typed view over RpfCollection for WindowInfo items: the indexer casts whatever GetAt returns, so
 * reading an item of another type throws InvalidCastException, and CopyTo forwards to the base
 * ICollection copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace MS.RecordPlaybackFramework.RpfNativeCollector
{
    /// <summary>
    /// A collection of all the WindowInfo objects.
    /// </summary>
    [Serializable]
    internal class WindowInfoCollection : RpfCollection
    {
        internal WindowInfoCollection()
            : base()
        {
        }

        internal WindowInfoCollection(WindowInfoCollection windowInfoCollection)
            : base(windowInfoCollection)
        {
        }

        internal WindowInfo this[int index]
        {
            get { return (WindowInfo)GetAt(index); }
        }

        internal void CopyTo(WindowInfo[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }
    }
}
