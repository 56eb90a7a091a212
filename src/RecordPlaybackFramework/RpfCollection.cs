using System;
using System.Collections;

namespace MS.RecordPlaybackFramework
{
    /// <summary>
    /// RpfCollection class : A base class for all RPF collections
    /// </summary>        
    [Serializable]
    abstract class RpfCollection : ICollection
    {
        #region data members
            private ArrayList _itemsList;
        #endregion data members

        #region c'tor
        /// <summary>
        /// default c'tor
        /// </summary>
        protected RpfCollection()
        {
            _itemsList = new ArrayList();
        }
            
        /// <summary>
        /// capability c'tor
        /// </summary>
        /// <param name="capacity">number of elements that the collection can hold at first</param>
        protected RpfCollection(int capacity)
        {
            _itemsList = new ArrayList(capacity);
        }
        
        /// <summary>
        /// copy c'tor - constructs a copy of the given collection
        /// </summary>
        /// <param name="recorderCollection">the other collection</param>
        protected RpfCollection(RpfCollection recorderCollection)
        {
            if (null != recorderCollection)
            {
                _itemsList = new ArrayList(recorderCollection);
            }
            else
            {
                _itemsList = new ArrayList();
            }
        }
        #endregion c'tor

        #region ICollection members
        /// <summary>
        /// copy the entire collection to the given array in the given index
        /// </summary>
        /// <param name="array">the array to copy the collection to</param>
        /// <param name="index">the index to start from</param>
        public virtual void CopyTo(Array array, int index)
        {
            _itemsList.CopyTo(array, index);
        }
        /// <summary>
        /// returns number of elements in the collection
        /// </summary>
        public int Count
        {
            get 
            {
                return _itemsList.Count; 
            }
        }

        /// <summary>
        /// Synchronized objects - in .Net does not help.
        /// </summary>
        public virtual object SyncRoot { get { return this; } }

        /// <summary>
        /// is the collection synchronized - in .Net does not help.
        /// </summary>
        public virtual bool IsSynchronized { get { return false; } }
        /// <summary>
        /// get an .Net enumerator for the collection
        /// </summary>
        /// <returns>enumerator</returns>
        public IEnumerator GetEnumerator()
        {
            return _itemsList.GetEnumerator();
        }
        #endregion

        #region public and protected methods

        /// <summary>
        /// get the object in the given index
        /// </summary>
        /// <param name="index">index of the object to get</param>
        /// <returns>the object</returns>
        protected object GetAt(int index)
        {
            return _itemsList[index];
        }

        /// <summary>
        /// add a new item to the collection
        /// </summary>
        /// <param name="item">item to add</param>
        public void Add(object item)
        {
            _itemsList.Add(item);
        }

        /// <summary>
        /// remove an item from the collection by its index
        /// </summary>
        /// <param name="index"></param>
        public void RemoveAt(int index)
        {
            _itemsList.RemoveAt(index);
        }
        
        /// <summary>
        /// insert a new item to the collection in the given index
        /// </summary>
        /// <param name="index">index of an element to insert item after</param>
        /// <param name="item">item itself</param>
        public void Insert(int index, object item)
        {
            _itemsList.Insert(index, item);
        }


        /// <summary>
        /// remove range of items from the collection
        /// </summary>
        /// <param name="index">Starting index</param>
        /// <param name="count">amount of items to remove</param>
        public void RemoveRange(int index, int count)
        {
            _itemsList.RemoveRange(index, count);
        }

        /// <summary>
        /// remove all items from the collection
        /// </summary>
        public void Clear()
        {
            while (Count > 0) RemoveAt(0);
        }        
        #endregion public methods
    }
}
