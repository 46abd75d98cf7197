/*
 * Serializable vehicle data extending VehicleModel with transport state: the current and last
 * failed activity, the action description list, company, departure location and transit-structure
 * presence.
 */
using System; 
using System.Collections.Generic; 
using UnityEngine; 
using UnityEngine.UI; 
using static Enums;

[System.Serializable]
public class TransportationVehicleModel : VehicleModel {
    public TransportationVehicleActivity currentActivity;
    public TransportationVehicleActivity recentFailedActivity;

    public List<TransportationVehicleAction> currentActionDescriptionList;
    
    public string company;

    public string departureLocation;
    
    public bool isArriving;

    public string currentTransitStructureReferenceID = "";
    public bool isAtTransitStructure;
    
    protected void Initialize() {
        base.Initialize();

        
        // This runs after the base setup and replaces any existing list, so earlier action
        // descriptions are dropped.
        currentActionDescriptionList = new List<TransportationVehicleAction>();
    }
}
