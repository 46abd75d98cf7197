/*
 * Snapshot of a catering depot's stock, tempo, refill limits and occupancy for saving.
 * SetObjectForSerializer copies it from a live depot, and the depot's SetObjectFromSerializer
 * reads it back.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CateringDepotSerializable : PlaceableStructureSerializable
{
	public int storedFood;
	public int storedMeals;

	public float productionTempoModifier;

	public string occupyingObjectReferenceID;

	public float refillAtPercentage = 0.1f;
	public float refillMaxPercentage = 1f;

	public List<string> parkingSpaceOccupierReferenceIDs = new List<string>();

	public void SetObjectForSerializer(CateringDepotController cateringDepot)
	{
		base.SetObjectForSerializer(cateringDepot);

		storedFood = cateringDepot.StoredFood;
		storedMeals = cateringDepot.StoredMeals;
		productionTempoModifier = cateringDepot.ProductionTempo;
		occupyingObjectReferenceID = cateringDepot.occupyingObjectReferenceID;
		refillAtPercentage = cateringDepot.RefillAtPercentage;
		refillMaxPercentage = cateringDepot.RefillMaxPercentage;

		// Records one occupier ID per parking space, in list order; free spaces keep their empty
		// ID.
		for (int i = 0; i < cateringDepot.parkingSpaces.Count; i++)
		{
			parkingSpaceOccupierReferenceIDs.Add(cateringDepot.parkingSpaces[i].OccupyingVehicleReferenceID);
		}
	}
}
