/*
 * Initializes a private car or taxi. Taxis keep their colour, since RandomizeColor is false for
 * them. Capacity is random, and SetVehicleVariationIndexValues sets model name and speed for
 * variations 0 to 3, with "N/A" and speed 10 for any other index.
 */
using UnityEngine;
using System;

[Serializable]
public class PersonCarModel : TransportationVehicleModel
{
    public override bool RandomizeColor
    {
        get{ return vehicleSubType != Enums.VehicleSubType.Taxi; }
    }

    public void Initialize()
    {
        base.Initialize();

        vehicleName                        = LocalizationManager.GetLocalizedValue("generic.key.person-car");
        vehicleType = Enums.VehicleType.PersonCar;
        // With a 25% chance, the upper bound is itself drawn from RandomRangeI(2, 4); otherwise
        // both bounds are 1.
        maxQuantityLoadedGoods             = Utils.RandomRangeI(1, (Utils.ChanceOccured(0.25f)) ? Utils.RandomRangeI(2, 4) : 1);
        allowedDeliveryContainers          = new System.Collections.Generic.List<Enums.DeliveryContainerType>(){Enums.DeliveryContainerType.Seat};
        nodesToOccupy                      = 3;
        company                            = "Personal";
        departureLocation                  = TravelController.GetRandomCityWithinAirportRange(GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport).cityName;
        isArriving                         = true;
    }

    /// <summary>
    /// Fills model name and top speed from variationIndex; indices 4 to 6, which the controller
    /// renders, fall to the default case.
    /// </summary>
    public override void SetVehicleVariationIndexValues()
    {
        switch (variationIndex)
        {
            case 0:
                vehicleModelName               = "WWW Crafter";
                topSpeed               = 8f;
                break;
            case 1:
                vehicleModelName               = "Geep Runger";
                topSpeed                   = 10f;
                break;
            case 2:
                vehicleModelName               = "Fjord Sedan";
                topSpeed               = 12.5f;
                break;
            case 3:
                vehicleModelName               = "Mertjedez Bienz";
                topSpeed               = 15f;
                break;
            default:
                vehicleModelName               = "N/A";
                topSpeed               = 10f;
                break;
        }
    }
}
