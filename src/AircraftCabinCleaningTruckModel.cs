/*
 * Sets the cabin cleaning truck's fixed stats on top of the base model: type, speed, a 500-unit
 * trash-bag capacity and the number of nodes it occupies.
 */
using UnityEngine;
using System;

[Serializable]
public class AircraftCabinCleaningTruckModel : ServiceVehicleModel
{
    public void Initialize()
    {
        base.Initialize();

        // A model spawned from the serializer keeps its stored name; new trucks get the localized
        // name plus a random number.
        if(!spawnFromSerializer)
        {
            vehicleName = LocalizationManager.GetLocalizedValue("generic.key.aircraft-cabin-cleaning-truck") + " " + Utils.RandomRangeI(0, 999);
        }
        
        vehicleType = Enums.VehicleType.AircraftCabinCleaningTruck;
        vehicleModelName = "MJ Aircraft Cabin Cleaning Truck";
        
        topSpeed = 12.5f;
        maxQuantityLoadedGoods = 500f;
        allowedDeliveryContainers = new System.Collections.Generic.List<Enums.DeliveryContainerType>(){Enums.DeliveryContainerType.TrashBag};
        nodesToOccupy = 3;
    }
}
