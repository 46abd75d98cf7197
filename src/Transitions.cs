/*
 * Pairs two byte arrays as an unordered key. Equals matches them in either order, and the XOR hash
 * is the same for both orders.
 */
using System;
using UnityEngine;
using Nodes;

public struct Transitions : IEquatable<Transitions>
{
    public byte[] transitionItemA, transitionItemB;

    public bool Equals(Transitions other)
    {
        // == on arrays compares references, so equal contents held in separate arrays do not
        // match.
        if ((transitionItemA == other.transitionItemA && transitionItemB == other.transitionItemB) || (transitionItemA == other.transitionItemB && transitionItemB == other.transitionItemA))
        {
            return true;
        }
        return false;
    }

    public override int GetHashCode()
    {
        int hashA = transitionItemA == null ? 0 : transitionItemA.GetHashCode();
        int hashB = transitionItemB == null ? 0 : transitionItemB.GetHashCode();
        return hashA ^ hashB;
    }
}
