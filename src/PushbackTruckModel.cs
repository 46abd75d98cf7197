/*
 * Fills in pushback truck defaults after the base model. Newly made vehicles get a localized name
 * plus a random number, while loaded ones keep theirs. PushbackTruck gets speed 10 and 2 nodes,
 * and any other type gets speed 8 and 4 nodes, so vehicleType must be set first.
 */
using UnityEngine;

[System.Serializable]
public class PushbackTruckModel : ServiceVehicleModel {
    public void Initialize() {
        base.Initialize();

        if (!spawnFromSerializer) {
            vehicleName = $"{LocalizationManager.GetLocalizedValue(vehicleType == Enums.VehicleType.PushbackTruck ? "generic.key.pushback-truck" : "generic.key.large-pushback-truck")}{Utils.RandomRangeI(0f, 999f)}";
        }

        if (vehicleType == Enums.VehicleType.PushbackTruck) {
            vehicleModelName = LocalizationManager.GetLocalizedValue("PushbackTruckModel.cs.key.1");
            topSpeed = 10f;
            nodesToOccupy = 2;
        } else {
            vehicleModelName = LocalizationManager.GetLocalizedValue("PushbackTruckModel.cs.key.2");
            topSpeed = 8f;
            nodesToOccupy = 4;
        }

        allowedDeliveryContainers = new() { Enums.DeliveryContainerType.Unspecified };
    }
}
