/*
 * Typed view over RpfCollection for MsaaElementInfo items: the indexer casts whatever GetAt
 * returns, so reading an item of another type throws InvalidCastException, and CopyTo forwards to
 * the base ICollection copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace MS.RecordPlaybackFramework.RpfNativeCollector
{
    /// <summary>
    /// A collection of all the MsaaElementInfo objects.
    /// </summary>
    [Serializable]
    internal class MsaaElementInfoCollection : RpfCollection
    {
        internal MsaaElementInfoCollection()
            : base()
        {
        }

        internal MsaaElementInfoCollection(MsaaElementInfoCollection elementInfoCollection)
            : base(elementInfoCollection)
        {
        }

        internal MsaaElementInfo this[int index]
        {
            get { return (MsaaElementInfo)GetAt(index); }
        }

        internal void CopyTo(MsaaElementInfo[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }
    }
}
