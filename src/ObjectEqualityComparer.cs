using System.Collections.Generic;

public class ObjectEqualityComparer<T> : IEqualityComparer<T>
{
    public bool Equals(T x, T y)
    {
        // Equality is decided only by the hash code, so two objects with the same hash count as
        // equal.
        return x.GetHashCode().Equals(y.GetHashCode());
    }

    public int GetHashCode(T obj)
    {
        return base.GetHashCode();
    }
}
