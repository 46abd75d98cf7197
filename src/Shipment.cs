/*
 * Serializable record of one requested delivery or pickup, identified by a fresh GUID string,
 * whose flags the delivery controller moves through claimed, delivered, failed and undeliverable.
 * HasBeenClaimed checks the claiming vehicle live through TrafficController and drops the claim
 * when that vehicle is missing, is not a delivery vehicle, or is leaving the airport.
 */
using System;
using UnityEngine;

[Serializable]
public class Shipment : IComparable<Shipment>
{
    public string referenceID;
    public string requestingBusinessObjectReferenceID;
    public Vector3 genericShipmentDestinationPosition;
    /// <summary>Where the shipment will be delivered.</summary>
    public string shipmentDeliveryObjectReferenceID;
    /// <summary>
    /// Set only in the constructor, from whether a delivery object ID was supplied; later site
    /// changes leave it as it is.
    /// </summary>
    public bool hasStaticShipmentDeliveryObject;
    public Enums.DeliveryContainerType containerType;
    public Enums.DeliveryContentType contentType;
    public bool shipmentIsPickup;
    public int quantity;

    /// <summary>The ID of whichever vehicle is responsible for transporting this shipment.</summary>
    public string claimingDeliveringObjectReferenceID;
    public bool isBeingUnloaded;
    public bool hasBeenDelivered;
    /// <summary>If the delivery couldn't complete, set this to true so that the delivery process can be retried at a later point.</summary>
    public bool deliveryAttemptFailed;
    public bool isUndeliverable;
    public bool HasBeenClaimed
    {
        get 
        {
            if (String.IsNullOrEmpty(claimingDeliveringObjectReferenceID))
            {
                return false;
            }

            VehicleController tempVehicle = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<VehicleController>(claimingDeliveringObjectReferenceID);

            IDeliveryVehicle deliveringVehicle = tempVehicle as IDeliveryVehicle;

            if (deliveringVehicle != null && !deliveringVehicle.IsLeavingAirport)
            {
                return true;
            }

            // A claim that no longer points at a delivery vehicle still at the airport is erased
            // here, so reading the property can change the shipment.
            claimingDeliveringObjectReferenceID = "";

            return false;
        } 
    }
    /// <summary>
    /// Starting at 25 makes the controller's first validity check run in full instead of waiting.
    /// </summary>
    public int deliveranceValidityCounter = 25;

    public Shipment(string requestingBusinessObjectReferenceID, Vector3 genericShipmentDestinationPosition, Enums.DeliveryContainerType containerType, Enums.DeliveryContentType contentType, int quantity, string shipmentDeliveryObjectReferenceID = "", bool shipmentIsPickup = false)
    {
        referenceID = System.Guid.NewGuid().ToString();
        this.requestingBusinessObjectReferenceID = requestingBusinessObjectReferenceID;
        this.genericShipmentDestinationPosition = genericShipmentDestinationPosition;
        this.shipmentDeliveryObjectReferenceID = shipmentDeliveryObjectReferenceID;
        this.hasStaticShipmentDeliveryObject = !String.IsNullOrEmpty(shipmentDeliveryObjectReferenceID);
        this.containerType = containerType;
        this.contentType = contentType;
        this.shipmentIsPickup = shipmentIsPickup;
        this.quantity = quantity;
        this.claimingDeliveringObjectReferenceID = "";
    }

    /// <summary>
    /// Gives no ordering, only identity: 0 for the same instance and 1 for any other, including
    /// null.
    /// </summary>
    public int CompareTo(Shipment other)
    {
        if (other == this)
        {
            return 0;
        }
        else
        {
            return 1;
        }
    }
}
