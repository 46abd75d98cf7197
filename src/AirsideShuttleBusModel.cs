/*
 * Sets fixed shuttle bus stats on each Initialize. Only a bus that was not spawned from a saved
 * game gets a new localized name with a random suffix, but the bus number is regenerated every
 * time.
 */
using System;
[Serializable]
public class AirsideShuttleBusModel : ServiceVehicleModel
{
    public string busNbr;

    public void Initialize()
    {
        base.Initialize();

        if (!spawnFromSerializer)
        {
            vehicleName = LocalizationManager.GetLocalizedValue("generic.key.airside-shuttle-bus") + " " + Utils.RandomRangeI(0, 999);
        }

        vehicleType = Enums.VehicleType.AirsideShuttleBus;
        vehicleModelName = "Conbus";
        topSpeed = 10f;
        maxQuantityLoadedGoods = 75;
        allowedDeliveryContainers = new System.Collections.Generic.List<Enums.DeliveryContainerType>() { Enums.DeliveryContainerType.Seat };
        nodesToOccupy = 4;

        busNbr = GenerateBusNbr();
    }

    string GenerateBusNbr()
    {
        // Both assigns the field and returns it, so the caller's assignment writes the same value
        // again.
        return busNbr = Utils.RandomRangeI(1, 999).ToString();
    }
}
