/*
 * Road with a foundation, type and border positions, plus an inside flag it can recompute.
 */
using static Enums;
using UnityEngine;

public interface IRoad
{
    FoundationType Foundation { get; }
    RoadType RoadType { get; }
    Vector3[] GetAllBorderPositions();
    bool IsInside { get; }
    void CheckIfPlacedInside();
}
