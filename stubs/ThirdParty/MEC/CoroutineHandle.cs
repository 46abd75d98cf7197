// Stand-in for the MEC ("More Effective Coroutines") package: the handle of a coroutine started by
// Timing.RunCoroutine. The default value names no coroutine.
using System;

namespace MEC
{
    public struct CoroutineHandle : IEquatable<CoroutineHandle>
    {
        private readonly int id;

        internal CoroutineHandle(int id)
        {
            this.id = id;
        }

        public bool Equals(CoroutineHandle other) { return id == other.id; }

        public override bool Equals(object obj) { return obj is CoroutineHandle other && Equals(other); }

        public override int GetHashCode() { return id; }

        public static bool operator ==(CoroutineHandle a, CoroutineHandle b) { return a.id == b.id; }

        public static bool operator !=(CoroutineHandle a, CoroutineHandle b) { return a.id != b.id; }
    }
}
