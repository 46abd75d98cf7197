/*
 * Initializes a delivery truck with a random model name and company, a 1000-unit capacity, and a
 * random departure city within range of the player's airport. Allowed containers are left to the
 * controller's SetVehicleVariation.
 */
using UnityEngine;
using System;

[Serializable]
public class DeliveryTruckModel : TransportationVehicleModel
{
    #region private variables--():

    private readonly string[] availTypes      =  {"Vulvu","Skamia","MUN","Maracas", "Aleksander Demiis" };
    private readonly string[] availCompanies  =  { "OOPS","FezEcs","Märsk"};

    #endregion

    public override bool RandomizeColor
    {
        get{ return true; }
    }

    public void Initialize()
    {
        base.Initialize();
        
        // unique variables
        vehicleName = LocalizationManager.GetLocalizedValue("DeliveryTruckModel.cs.key.8");
        vehicleType = Enums.VehicleType.DeliveryTruck;
        vehicleModelName              = Utils.RandomItemInCollection(availTypes);
        topSpeed                      = 10f;
        maxQuantityLoadedGoods        = 1000f;
        nodesToOccupy = 4;
        
        // Initilize company and departure location
        company                       = Utils.RandomItemInCollection(availCompanies);
        // Looks up the player's airport and picks a random city within its range as the departure
        // location.
        departureLocation             = TravelController.GetRandomCityWithinAirportRange(GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport).cityName;
        isArriving = true;
    }
}
