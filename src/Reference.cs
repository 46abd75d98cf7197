/*
 * Identifies an object by a GUID kept both as its string form and as its 16 bytes; a fresh GUID is
 * made when no id, or an empty one, is given.
 */
using UnityEngine;

using System;

[Serializable]
public class Reference : IComparable<Reference>
{
    public string referenceID = "";
    public byte[] referenceBytes = new byte[0];

    public Reference()
    {
        CreateNewGuid();
    }

    public Reference(string referenceID)
    {
        if (!string.IsNullOrEmpty(referenceID))
        {
            this.referenceID = referenceID;
            // new Guid throws a FormatException when the string is not a valid GUID.
            this.referenceBytes = new Guid(referenceID).ToByteArray();
        }
        else
        {
            CreateNewGuid();
        }
    }

    private void CreateNewGuid()
    {
        var guid = Guid.NewGuid();
        referenceID = guid.ToString();
        this.referenceBytes = guid.ToByteArray();
    }

    /// <summary>
    /// Returns 0 only when the byte arrays match and -1 otherwise, so it tests equality rather than
    /// giving an order.
    /// </summary>
    public int CompareTo(Reference other)
    {
        if (other.referenceBytes.Length != referenceBytes.Length)
        {
            return -1;
        }

        for (int i = 0; i < referenceBytes.Length; i++)
        {
            if (referenceBytes[i] != other.referenceBytes[i])
            {
                return -1;
            }
        }
        return 0;
    }
}
