/*
 * Gives de-icing trucks fixed stats: speed 12.5, capacity 5000, liquid storage tanks only and 3
 * nodes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DeicingTruckModel : ServiceVehicleModel
{
    public void Initialize()
    {
        base.Initialize();

        // A random numbered, localized name is given only to trucks not restored by the
        // serializer.
        if (!spawnFromSerializer)
        {
            vehicleName = $"{LocalizationManager.GetLocalizedValue("generic.key.deicing-truck")} {Utils.RandomRangeI(0, 999)}";
        }

        vehicleType = Enums.VehicleType.DeicingTruck;
        vehicleModelName = "Hawt De-icing Truck";
        topSpeed = 12.5f;
        maxQuantityLoadedGoods = 5000;
        allowedDeliveryContainers = new List<Enums.DeliveryContainerType>() { Enums.DeliveryContainerType.LiquidStorageTank };
        nodesToOccupy = 3;
    }
}
