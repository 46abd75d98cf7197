/*
 * Positioned target with an avian flag and index that can be killed.
 */
using UnityEngine;

public interface IStrikeable : IPosition
{
    bool IsAvian { get; }
    int Index { get; }
    void Kill();
}
