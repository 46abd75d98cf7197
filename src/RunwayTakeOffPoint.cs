using System;
using UnityEngine;

/// <summary>
/// Take-off points for one aircraft size, one per runway direction.
/// </summary>
[Serializable]
public class RunwayTakeOffPoint
{
    public Enums.ThreeStepScale aircraftSize;
    public Transform[] takeOffPoints;
}
