/*
 * Compares byte arrays by content, so they can serve as keys in hashed collections.
 */
using System.Collections.Generic;

/// <summary>
/// A class to compare Byte arrays to byte arrays.
/// </summary>
public class ByteEqualityComparer : IEqualityComparer<byte[]>
{
    public bool Equals(byte[] x, byte[] y)
    {
        if (x.Length != y.Length)
        {
            return false;
        }

        for (int i = 0; i < x.Length; i++)
        {
            if (!x[i].Equals(y[i]))
            {
                return false;
            }
        }
        return true;
    }

    public int GetHashCode(byte[] obj)
    {
        int hash = 17;

        for (int i = 0; i < obj.Length; i++)
        {
            // Example: {1, 2} gives 17*23+1 = 392, then 392*23+2 = 9018; equal arrays always hash
            // alike.
            hash = hash * 23 + obj[i];
        }

        return hash;
    }
}
