// Stand-in for the outside library Keysight.NativeMemory.Arrays, which cannot be had here:
// NativeArray<T>, a buffer of unmanaged memory, and NativeArray.CopyTo between two of them.
using System;

namespace Keysight.NativeMemory.Arrays
{
    /// <summary>
    /// Length elements of zeroed unmanaged memory, freed on Dispose.
    /// </summary>
    public unsafe class NativeArray<T> : IDisposable where T : unmanaged
    {
        private T* data;

        public NativeArray(int length)
        {
            data = (T*)System.Runtime.InteropServices.NativeMemory.AllocZeroed((nuint)length, (nuint)sizeof(T));
            Length = length;
        }

        public int Length { get; }

        public bool IsDisposed
        {
            get { return data == null; }
        }

        public T* AsPointer()
        {
            return data;
        }

        public void Dispose()
        {
            System.Runtime.InteropServices.NativeMemory.Free(data);
            data = null;
        }
    }

    public static class NativeArray
    {
        /// <summary>
        /// Copies length elements from source at sourceIndex to destination at destinationIndex.
        /// </summary>
        public static unsafe void CopyTo<T>(NativeArray<T> source, NativeArray<T> destination, int sourceIndex, int destinationIndex, int length) where T : unmanaged
        {
            new Span<T>(source.AsPointer() + sourceIndex, length).CopyTo(new Span<T>(destination.AsPointer() + destinationIndex, length));
        }
    }
}
