/*
 * Holds a de-icing fluid depot's saved state: its flags, capacity, level, refill limits and one
 * occupier ID per parking space. SetObjectForSerializer copies these values from a live depot, and
 * the controller's SetObjectFromSerializer reads them back.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DeicingFluidDepotSerializable : PlaceableStructureSerializable
{
    public void SetObjectForSerializer(DeicingFluidDepotController deicingFluidDepot)
    {
        base.SetObjectForSerializer(deicingFluidDepot);
        this.isOffloadingDeicingFluid = deicingFluidDepot.isOffloadingDeicingFluid;
        this.isLoadingDeicingFluid = deicingFluidDepot.isLoadingDeicingFluid;
        this.depotCapacityLiters = deicingFluidDepot.depotCapacityLiters;
        this.currentDeicingFluidLevelLiters = deicingFluidDepot.currentDeicingFluidLevelLiters;
        this.refillAtPercentage = deicingFluidDepot.RefillAtPercentage;
        this.refillMaxPercentage = deicingFluidDepot.RefillMaxPercentage;
        // IDs are added in parking-space order, empty ones included, so the positions line up with
        // the spaces on load.
        for (int i = 0; i < deicingFluidDepot.parkingSpaces.Count; i++)
        {
            this.parkingSpaceOccupierReferenceIDs.Add(deicingFluidDepot.parkingSpaces[i].OccupyingVehicleReferenceID);
        }
    }

    public bool isOffloadingDeicingFluid;
    public bool isLoadingDeicingFluid;
    public float depotCapacityLiters;
    public float currentDeicingFluidLevelLiters;
    /// <summary>
    /// These are the same defaults as the controller's refill properties.
    /// </summary>
    public float refillAtPercentage = 0.1f;
    public float refillMaxPercentage = 1f;
    public List<string> parkingSpaceOccupierReferenceIDs = new List<string>();
}
