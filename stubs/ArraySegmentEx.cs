// Stand-in for the outside library Agilent.Common.MemoryManager, which cannot be had here:
// ArraySegmentEx<T>, a part of an array that MathUtilities reads and fills in place.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Agilent.Common.MemoryManager
{
    /// <summary>
    /// Length elements of an inner array from InnerLowerBound on; the indexer counts from the
    /// segment's start. Fixed in size, like an array.
    /// </summary>
    public class ArraySegmentEx<T> : IList<T>
    {
        private readonly ArraySegment<T> segment;

        public ArraySegmentEx(T[] array, int offset, int length)
        {
            segment = new ArraySegment<T>(array, offset, length);
        }

        public T[] InnerArray()
        {
            return segment.Array;
        }

        public int InnerLowerBound
        {
            get { return segment.Offset; }
        }

        public int Length
        {
            get { return segment.Count; }
        }

        public int Count
        {
            get { return segment.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public T this[int index]
        {
            get { return segment[index]; }
            set { segment[index] = value; }
        }

        public int IndexOf(T item)
        {
            return ((IList<T>)segment).IndexOf(item);
        }

        public bool Contains(T item)
        {
            return ((IList<T>)segment).Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            segment.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)segment).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        void ICollection<T>.Add(T item)
        {
            throw new NotSupportedException("ArraySegmentEx is fixed in size.");
        }

        void IList<T>.Insert(int index, T item)
        {
            throw new NotSupportedException("ArraySegmentEx is fixed in size.");
        }

        bool ICollection<T>.Remove(T item)
        {
            throw new NotSupportedException("ArraySegmentEx is fixed in size.");
        }

        void IList<T>.RemoveAt(int index)
        {
            throw new NotSupportedException("ArraySegmentEx is fixed in size.");
        }

        void ICollection<T>.Clear()
        {
            throw new NotSupportedException("ArraySegmentEx is fixed in size.");
        }
    }
}
