// Stand-in for the Unity engine: the engine's exception classes.
using System;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException()
        {
        }

        public UnityException(string message) : base(message)
        {
        }
    }

    /// <summary>Thrown when a destroyed object is used.</summary>
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException()
        {
        }

        public MissingReferenceException(string message) : base(message)
        {
        }
    }

    /// <summary>Thrown when a field that should reference an object was never assigned.</summary>
    public class UnassignedReferenceException : Exception
    {
        public UnassignedReferenceException()
        {
        }
    }
}
