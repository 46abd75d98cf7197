/*
 * Fills in service car defaults: a localized name plus a random number for new vehicles only, then
 * type ServiceCar, speed 12, 4 loaded goods, seat containers and 2 nodes.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ServiceCarModel : ServiceVehicleModel {
    public void Initialize() {
        base.Initialize();

        if (!spawnFromSerializer) {
            vehicleName = $"{LocalizationManager.GetLocalizedValue("ServiceCarModel.cs.key.0")}{Utils.RandomRangeI(0f, 999f)}";
        }

        vehicleType = Enums.VehicleType.ServiceCar;
        topSpeed = 12f;
        maxQuantityLoadedGoods = 4f;
        allowedDeliveryContainers = new List<Enums.DeliveryContainerType> { Enums.DeliveryContainerType.Seat };
        nodesToOccupy = 2;
    }
}
