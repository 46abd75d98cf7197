/*
 * Tells an object its index in the array identified by a Guid has changed.
 */
using System;

public interface IIndexable
{
    void SwapIndex(Guid arrayID, int newIndex);
}
