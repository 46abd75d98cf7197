/*
 * Minibus defaults: a randomised name, 12 seats as capacity, 3 nodes, a top speed of 12, and a
 * random colour.
 */
using UnityEngine;
using System.Collections.Generic;



[System.Serializable]
public class MiniBusModel : TransportationVehicleModel
{
    public override bool RandomizeColor => true;

    public void Initialize()
    {
        base.Initialize();
        vehicleName = LocalizationManager.GetLocalizedValue("generic.key.mini-bus") + " " + Utils.RandomRangeI(0, 999);
        vehicleType = Enums.VehicleType.MiniBus;
        vehicleModelName = "M1N1";
        topSpeed = 12f;
        maxQuantityLoadedGoods = 12;
        allowedDeliveryContainers = new List<Enums.DeliveryContainerType> { Enums.DeliveryContainerType.Seat };

        nodesToOccupy = 3;

        // Every initialized minibus starts flagged as arriving.
        isArriving = true;
    }

}
