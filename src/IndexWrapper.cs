/*
 * Pairs a slot index with the Guid of the array that holds it.
 */
using System;

public struct IndexWrapper
{
    public int Index { get; set; }
    public Guid ArrayID { get; set; }
}
