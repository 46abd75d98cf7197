// Stand-in for the Unity.Collections package: NativeArray<T> (a managed array shared by all copies), Allocator,
// NativeArrayOptions and the ReadOnly/WriteOnly job-field attributes.
using System;

namespace Unity.Collections
{
    /// <summary>
    /// Unity's Temp (2) and TempJob (3) are missing, so Persistent is the only allocator the
    /// constructor accepts.
    /// </summary>
    public enum Allocator
    {
        Invalid = 0,
        None = 1,
        Persistent = 4
    }

    public enum NativeArrayOptions
    {
        UninitializedMemory = 0,
        ClearMemory = 1
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class ReadOnlyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class WriteOnlyAttribute : Attribute
    {
    }

    // Copies of a NativeArray share one buffer; after Dispose every copy refuses access.
    public struct NativeArray<T> : IDisposable where T : struct
    {
        private sealed class Buffer
        {
            internal T[] data;
        }

        private Buffer m_Buffer;

        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
        {
            if (length < 0) throw new ArgumentOutOfRangeException("length", "Length must be >= 0");
            if (allocator <= Allocator.None) throw new ArgumentException("Allocator must be Temp, TempJob or Persistent", "allocator");
            // The options are ignored; a new array is always zeroed, even for UninitializedMemory.
            m_Buffer = new Buffer { data = new T[length] };
        }

        public bool IsCreated { get { return m_Buffer != null; } }

        public int Length { get { return Data.Length; } }

        public T this[int index]
        {
            get { return Data[index]; }
            set { Data[index] = value; }
        }

        private T[] Data
        {
            get
            {
                if (m_Buffer == null || m_Buffer.data == null) throw new ObjectDisposedException("The NativeArray has been deallocated, it is not allowed to access it");
                return m_Buffer.data;
            }
        }

        public void Dispose()
        {
            if (m_Buffer == null) throw new ObjectDisposedException("The NativeArray can not be Disposed because it was not allocated with a valid allocator.");
            m_Buffer.data = null;
            m_Buffer = null;
        }
    }
}
