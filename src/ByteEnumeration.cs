using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// An implementation of a enum class based off a byte. enums can only be byte or int. Enums that declare byte also use casts to convert to byte
/// </summary>
public abstract class ByteEnumeration : IComparable<ByteEnumeration>
{
    public string Name { get; private set; }
    public byte Id { get; private set; }

    protected ByteEnumeration(byte id, string name)
    {
        Id = id;
        Name = name;
    }

    public override string ToString() => Name;

    /// <summary>
    /// Every public static field declared on T is returned, so each such field must hold a T or the
    /// cast throws.
    /// </summary>
    public static IEnumerable<T> GetAll<T>() where T : ByteEnumeration =>
        typeof(T).GetFields(BindingFlags.Public |
                            BindingFlags.Static |
                            BindingFlags.DeclaredOnly)
                    .Select(f => f.GetValue(null))
                    .Cast<T>();

    public override bool Equals(object obj)
    {
        if (!(obj is ByteEnumeration otherValue))
        {
            return false;
        }

        // Equality needs the same concrete type as well as the same Id, so two subclasses sharing
        // an Id are not equal.
        var typeMatches = GetType().Equals(obj.GetType());
        var valueMatches = Id.Equals(otherValue.Id);

        return typeMatches && valueMatches;
    }

    public int CompareTo(ByteEnumeration other) => Id.CompareTo(other.Id);

    public override int GetHashCode()
    {
        unchecked
        {
            // The hash mixes Name as well as Id, so two values that are equal should also share a
            // Name.
            var hashCode = 1460282102;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
            hashCode = hashCode * -1521134295 + Id.GetHashCode();
            return hashCode;
        }
    }
}
