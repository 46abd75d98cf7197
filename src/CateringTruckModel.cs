/*
 * Sets a catering truck model's fixed defaults on top of the shared vehicle setup: its type,
 * speed, 500-meal capacity, roll containers only and four occupied nodes.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CateringTruckModel : ServiceVehicleModel
{
    public void Initialize()
    {
        base.Initialize();

        // A name with a random number from 0 to 999 is generated only for new vehicles; those
        // restored by the serializer keep theirs.
        if (!spawnFromSerializer) vehicleName = LocalizationManager.GetLocalizedValue("generic.key.catering-truck") + " " + Utils.RandomRangeI(0f, 999f);
        vehicleType = Enums.VehicleType.CateringTruck;

        vehicleModelName = "MJ Catering Truck";
        topSpeed = 10f;
        maxQuantityLoadedGoods = 500f;
        allowedDeliveryContainers = new List<Enums.DeliveryContainerType>() {Enums.DeliveryContainerType.RollContainer};
        nodesToOccupy = 4;
    }
}
