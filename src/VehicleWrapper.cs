/*
 * Holds the saved vehicles and trailers as eighteen lists, one per kind, filled from JSON by
 * Unity's JsonUtility in CreateFromJSON. TotalObjectsCount adds up the sizes of all eighteen lists
 * to give the number of saved objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Save file content of the vehicles and trailers (VehicleData.json), one list per vehicle kind.
/// </summary>
[Serializable]
public class VehicleWrapper
{
    public List<BusModel> busses = new List<BusModel>();
    public List<DeliveryTruckModel> deliveryTrucks = new List<DeliveryTruckModel>();
    public List<PersonCarModel> personCars = new List<PersonCarModel>();
    public List<FuelTruckModel> fuelTrucks = new List<FuelTruckModel>();
    public List<ServiceTruckModel> serviceTrucks = new List<ServiceTruckModel>();
    public List<ServiceCarModel> serviceCars = new List<ServiceCarModel>();
    public List<PushbackTruckModel> pushbackTrucks = new List<PushbackTruckModel>();
    public List<BeltLoaderTruckModel> beltLoaderTrucks = new List<BeltLoaderTruckModel>();
    public List<StairTruckModel> stairTrucks = new List<StairTruckModel>();
    public List<AirsideShuttleBusModel> airsideShuttleBuses = new List<AirsideShuttleBusModel>();
    public List<CateringTruckModel> cateringTrucks = new List<CateringTruckModel>();
    public List<DeicingTruckModel> deicingTrucks = new List<DeicingTruckModel>();
    public List<AircraftCabinCleaningTruckModel> aircraftCabinCleaningTrucks = new List<AircraftCabinCleaningTruckModel>();
    public List<MiniBusModel> miniBuses = new List<MiniBusModel>();
    public List<AirportPoliceCarModel> airportPoliceCars = new List<AirportPoliceCarModel>();
    public List<AmbulanceModel> ambulances = new List<AmbulanceModel>();
    public List<FireTruckModel> fireTrucks = new List<FireTruckModel>();
    public List<TrailerModel> trailers = new List<TrailerModel>();

    public int TotalObjectsCount
    {
        get
        {
            // Every list is read without a null check, so a list set to null makes this throw. A
            // list added as a new field is left out of the total unless it is also added here. For
            // example, 2 busses, 3 trailers and every other list empty give 5.
            return busses.Count + deliveryTrucks.Count + personCars.Count + fuelTrucks.Count + serviceTrucks.Count + serviceCars.Count
                + pushbackTrucks.Count + beltLoaderTrucks.Count + stairTrucks.Count + airsideShuttleBuses.Count + cateringTrucks.Count
                + deicingTrucks.Count + aircraftCabinCleaningTrucks.Count + miniBuses.Count + airportPoliceCars.Count + ambulances.Count
                + fireTrucks.Count + trailers.Count;
        }
    }

    public static VehicleWrapper CreateFromJSON(string jsonString)
    {
        // JsonUtility matches JSON keys to the public field names exactly, so the saved data must
        // use these spellings, such as "busses" and "airsideShuttleBuses". Keys that match no
        // field are ignored.
        return JsonUtility.FromJson<VehicleWrapper>(jsonString);
    }
}
