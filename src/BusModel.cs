/*
 * Initializes a bus with a random model name and company from fixed lists, a random bus number,
 * and the player's airport city as departure. It is marked as arriving and always gets a
 * randomized colour.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class BusModel : TransportationVehicleModel
{
    #region private variables--():

    private readonly string[] availTypes      =  {"Vulvu","Skamia","MUN","Maracas", "Aleksander Demiis" };
    private readonly string[] availCompanies  =  { "City Bus","AirConnect","Flugbussarna"};
    /// <summary>
    /// Stored as a string built from a random integer in Initialize.
    /// </summary>
    public  string busNbr;

    #endregion

    public override bool RandomizeColor
    {
        get{ return true; }
    }

    public void Initialize()
    {
        base.Initialize();
        
        // unique variables
        vehicleName = LocalizationManager.GetLocalizedValue("BusModel.cs.key.0");
        vehicleType = Enums.VehicleType.Bus;
        vehicleModelName              = Utils.RandomItemInCollection(availTypes);
        topSpeed                      = 10f;
        maxQuantityLoadedGoods        = 50f;
        allowedDeliveryContainers = new List<Enums.DeliveryContainerType>() {Enums.DeliveryContainerType.Seat};
        nodesToOccupy = 4;
             
        // Initilize busNbr and airline company
        company                       = Utils.RandomItemInCollection(availCompanies);
        departureLocation             = GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport.city.cityName;
        isArriving = true;
        busNbr                        = Utils.RandomRangeI(1, 999).ToString();
    }  
}
