/*
 * Sets fixed fire truck values after the base setup: type, top speed 20, a liquid tank limit of
 * 50000 and four nodes, plus a random-numbered localized name unless restored by the serializer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FireTruckModel : ServiceVehicleModel {
    public void Initialize() {
        base.Initialize();

        if (!spawnFromSerializer) {
            vehicleName = LocalizationManager.GetLocalizedValue("generic.key.fire-truck") + " " + Utils.RandomRangeI(0f, 999f);
        }
        vehicleType = Enums.VehicleType.FireTruck;
        topSpeed = 20f;
        maxQuantityLoadedGoods = 50000f;
        allowedDeliveryContainers = new List<Enums.DeliveryContainerType>() {
            Enums.DeliveryContainerType.LiquidStorageTank
        };
        nodesToOccupy = 4;
    }
}
