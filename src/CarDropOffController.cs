/*
 * Transit structure whose only change is a load cap of 15 objects.
 */
using UnityEngine;

public class CarDropOffController : TransitStructureController
{
    public override int MaxObjectsToLoad => 15;
}
