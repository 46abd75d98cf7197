/*
 * Sets the police car's stats after the base model: type, speed, and a capacity of four seats over
 * two nodes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AirportPoliceCarModel : ServiceVehicleModel
{
    public void Initialize()    
    {
        base.Initialize();

        // Only new cars get a localized name plus a random number; serialized ones keep theirs.
        if(!spawnFromSerializer)
        {
            vehicleName = LocalizationManager.GetLocalizedValue("generic.key.airport-police-car") + " " + Utils.RandomRangeI(0, 999);
        }

        vehicleType = Enums.VehicleType.AirportPoliceCar;
        
        topSpeed = 27.5f;
        maxQuantityLoadedGoods = 4f;
        allowedDeliveryContainers = new System.Collections.Generic.List<Enums.DeliveryContainerType>(){Enums.DeliveryContainerType.Seat};
        nodesToOccupy = 2;
    }
}
