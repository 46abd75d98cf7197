/*
 * Holds the stair truck's model data: a fixed type, top speed 9, an unspecified container and a
 * three-node footprint, plus a localized name with a random number unless spawnFromSerializer is
 * set.
 */
using System.Collections.Generic;

[System.Serializable]
public class StairTruckModel : ServiceVehicleModel
{
    public void Initialize()
    {
        base.Initialize();

        if (!spawnFromSerializer)
            vehicleName = LocalizationManager.GetLocalizedValue("StairTruckModel.cs.key.0") + Utils.RandomRangeI(0f, 999f);

        vehicleType = Enums.VehicleType.StairTruck;
        topSpeed = 9f;
        allowedDeliveryContainers = new List<Enums.DeliveryContainerType>() { Enums.DeliveryContainerType.Unspecified };

        nodesToOccupy = 3;
    }
}
