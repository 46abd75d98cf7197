/*
 * Sets ambulance stats on each Initialize: top speed 25, six seats and three nodes. Only an
 * ambulance not spawned from a saved game gets a new localized name with a random number.
 */
using System;
[Serializable]
public class AmbulanceModel : ServiceVehicleModel
{
    public void Initialize()
    {
        base.Initialize();

        if (!spawnFromSerializer)
        {
            vehicleName = LocalizationManager.GetLocalizedValue("generic.key.ambulance") + " " + Utils.RandomRangeI(0, 999);
        }

        vehicleType = Enums.VehicleType.Ambulance;
        topSpeed = 25f;
        maxQuantityLoadedGoods = 6;
        allowedDeliveryContainers = new System.Collections.Generic.List<Enums.DeliveryContainerType>() { Enums.DeliveryContainerType.Seat };
        nodesToOccupy = 3;
    }
}
