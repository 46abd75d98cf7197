using System.Collections.Generic;

public class ObjectEqualityComparer<T> : IEqualityComparer<T>
{
    public bool Equals(T x, T y)
    {
        // Equality is decided by the objects' own Equals, and null arguments are allowed.
        return object.Equals(x, y);
    }

    public int GetHashCode(T obj)
    {
        return base.GetHashCode();
    }
}
