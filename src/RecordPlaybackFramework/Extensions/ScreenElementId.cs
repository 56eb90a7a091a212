using System;
using System.Text;

namespace MS.RecordPlaybackFramework.Extensions
{
    /// <summary>
    /// An element of the screen named by one QueryId segment, in the chain of the elements it stands in.
    /// </summary>
    internal class ScreenElementId
    {
        private readonly string _segment;
        private ScreenElementId _nextTo;

        internal ScreenElementId(string segment)
        {
            _segment = segment;
        }

        /// <summary>
        /// Links the element this chain stands in or next to, and returns the chain.
        /// </summary>
        internal ScreenElementId NextTo(ScreenElementId element)
        {
            ScreenElementId outermost = this;
            while (null != outermost._nextTo)
            {
                outermost = outermost._nextTo;
            }
            outermost._nextTo = element;
            return this;
        }

        /// <summary>
        /// The QueryId of the chain, outermost element first, with a delimiter no segment holds.
        /// </summary>
        public override string ToString()
        {
            string segments = string.Empty;
            for (ScreenElementId element = this; null != element; element = element._nextTo)
            {
                segments += element._segment;
            }

            char delimiter = ';';
            while (-1 != segments.IndexOf(delimiter))
            {
                ++delimiter;
            }

            StringBuilder queryId = new StringBuilder();
            for (ScreenElementId element = this; null != element; element = element._nextTo)
            {
                queryId.Insert(0, delimiter + element._segment);
            }
            return queryId.ToString();
        }
    }
}
