/*
 * Keeps every pending delivery or pickup as a Shipment in a DynamicArray mirrored by a dictionary
 * keyed on referenceID, and dispatches trucks to serve them. Businesses call RequestShipment,
 * which tops up nearby box and roll-container shipments to the 500 truck capacity before adding a
 * new one. Once InitializeShipmentDeliveries starts the coroutine, it runs every five seconds: it
 * validates shipments, drops finished ones and spawns a matching truck when needed. Trucks claim
 * work through GetShipmentToDeliver and report back through ReportShipmentDeliveryCompletion.
 * Awake must run first because it creates the collections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Handles all aspects regarding cargo delivery to business locations around the airport.
/// </summary>
public class AirportDeliveryController : Singleton<AirportDeliveryController>
{
    /// <summary>The quantity capacity of one average-sized delivery box-carrying delivery truck.</summary>
    public static readonly int maxDeliveryTruckQuantityCapacity = 500;
    
    /// <summary>A list of all shipments currently awaiting delivery.</summary>
    DynamicArray<Shipment> allShipmentsList;
    /// <summary>Dictionary of references and shipments for faster access.</summary>
    Dictionary<string, Shipment> allShipmentsDictionary;
    /// <summary>
    /// Scratch references shared by several methods; each call overwrites them, so they carry no
    /// meaning between calls.
    /// </summary>
    Shipment tempShipment;
    Shipment returnShipment;
    /// <summary>
    /// IsShipmentValid fills this during a pass, and it is drained only after both passes finish
    /// walking the array.
    /// </summary>
    List<Shipment> shipmentsToRemove;
    PlaceableStructure tempDeliverySite;

    public List<Shipment> allShipmentsReferenceList;

    void Awake()
    {
        allShipmentsList = new DynamicArray<Shipment>(8, true);
        allShipmentsDictionary = new Dictionary<string, Shipment>();
        shipmentsToRemove = new List<Shipment>();
    }

    public void InitializeShipmentDeliveries()
    {
        StartCoroutine(AnalyzeShipmentDeliveryNeed());
    }

    /// <summary>
    /// Runs forever. Each cycle makes two passes: the first handles construction material only and
    /// the second handles every shipment, so construction material is served first and goes through
    /// IsShipmentValid twice per cycle.
    /// </summary>
    IEnumerator AnalyzeShipmentDeliveryNeed()
    {
        int nbrOfCurrentlyFailedDeliveryAttempts = 0;
        int failedDeliveryAttemptResetCounter = int.MaxValue;

        while (true)
        {
            Shipment shipment;

            for (int i = 0; i < 2; i++)
            {
                bool tryDeliverConstructionMaterialOnlyPass = i == 0;

                // Both are reset at the start of each pass, so after the loop they hold only what
                // the second, all-content pass found.
                shipmentsToRemove.Clear();
                nbrOfCurrentlyFailedDeliveryAttempts = 0;

                for (int j = 0; j < allShipmentsList.Length; j++)
                {
                    shipment = allShipmentsList.array[j];

                    if (tryDeliverConstructionMaterialOnlyPass && shipment.contentType != Enums.DeliveryContentType.ConstructionMaterial) continue;

                    if (!IsShipmentValid(shipment)) continue;

                    if (shipment.deliveryAttemptFailed)
                    {
                        nbrOfCurrentlyFailedDeliveryAttempts++;
                    }

                    Enums.VehicleType deliveryVehicleType = Enums.VehicleType.Unspecified;
                    Enums.VehicleSubType deliveryVehicleSubType = Enums.VehicleSubType.Unspecified;

                    // Liquid tanks need a trailer fluid truck. Boxes, roll containers and trash
                    // bags use delivery trucks, with a hazardous hauler for waste. Any other
                    // container leaves the type Unspecified and spawns nothing.
                    switch (shipment.containerType)
                    {
                        case Enums.DeliveryContainerType.LiquidStorageTank:
                            deliveryVehicleType = Enums.VehicleType.FluidSupplyTruck;
                            deliveryVehicleSubType = Enums.VehicleSubType.Trailer;
                            break;
                        case Enums.DeliveryContainerType.DeliveryBox:
                        case Enums.DeliveryContainerType.RollContainer:
                        case Enums.DeliveryContainerType.TrashBag:
                            deliveryVehicleType = Enums.VehicleType.DeliveryTruck;
                            deliveryVehicleSubType =  shipment.contentType == Enums.DeliveryContentType.Waste ? Enums.VehicleSubType.HazardousHauler : Enums.VehicleSubType.Unspecified;
                            break;
                    }

                    // A truck of a given type and subtype is spawned only when none is queued and
                    // fewer than five are already in the world.
                    if (deliveryVehicleType != Enums.VehicleType.Unspecified && Singleton<TrafficController>.Instance.GetNbrOfDeliveryVehiclesInQueueByTypesAlt(deliveryVehicleType, deliveryVehicleSubType) == 0 && Singleton<TrafficController>.Instance.GetNbrOfDeliveryVehiclesInWorldByTypesAlt(deliveryVehicleType, deliveryVehicleSubType) < 5)
                    {
                        Singleton<TrafficController>.Instance.SpawnVehicleInstantly(deliveryVehicleType, deliveryVehicleSubType, shipment.contentType);
                    }
                }
            }

            for (int i = 0; i < shipmentsToRemove.Count; i++)
            {
                RemoveFromShipmentLists(shipmentsToRemove[i]);
            }

            yield return Utils.fiveSecondWait;

            // In case failing shipments get stuck in a lock of sorts, we want to restart the delivery process a at a maximum interval.
            if (failedDeliveryAttemptResetCounter > allShipmentsList.Length * 5 && failedDeliveryAttemptResetCounter >= nbrOfCurrentlyFailedDeliveryAttempts)
            {
                failedDeliveryAttemptResetCounter = 0;
                ResetFailedDeliveryAttempts();
            }
            else
            {
                failedDeliveryAttemptResetCounter++;
            }
        }
    }

    /// <summary>
    /// Returns true only when a throttled full check passes for an unclaimed, pending shipment of a
    /// handled content type that has, or just got, a delivery site. It also flags unknown content,
    /// queues finished shipments and advances the throttle counter. It may clear, reassign or drop
    /// the site.
    /// </summary>
    bool IsShipmentValid(Shipment shipment)
    {
        // HasBeenClaimed clears a stale claim, so a shipment whose truck has left becomes
        // unclaimed here and can pass on a later call.
        if (shipment == null || shipment.HasBeenClaimed)
        {
            return false;
        }
        
        // Content outside these six types has no delivery path and is flagged undeliverable.
        if (shipment.contentType != Enums.DeliveryContentType.ConstructionMaterial
            && shipment.contentType != Enums.DeliveryContentType.Avgas100LL
            && shipment.contentType != Enums.DeliveryContentType.JetA1
            && shipment.contentType != Enums.DeliveryContentType.DeicingFluid
            && shipment.contentType != Enums.DeliveryContentType.Food
            && shipment.contentType != Enums.DeliveryContentType.Waste)
        {
            shipment.isUndeliverable = true;
        }

        if (shipment.hasBeenDelivered || shipment.isUndeliverable)
        {
            shipmentsToRemove.Add(shipment);
            return false;
        }

        bool shipmentDeliveryObjectReferenceIDIsInvalid = String.IsNullOrEmpty(shipment.shipmentDeliveryObjectReferenceID);

        // Delivery validity check robustness checking every 25 instances to save on computing power.
        if (shipment.deliveranceValidityCounter < 25)
        {
            // Throttle trace: counter values 0 to 24 are bumped and return false, and a value of
            // 25 runs the full check and resets to 0, so the check runs once every 26 calls. A new
            // shipment starts at 25 and is checked in full on its first call.
            shipment.deliveranceValidityCounter++;
            return false;
        }

        shipment.deliveranceValidityCounter = 0;

        // Sometimes tick-updates fail for certain objects for various reason, so we need to safeguard against that and set up a new delivery object reference.
        if (!shipmentDeliveryObjectReferenceIDIsInvalid && Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableStructure>(shipment.shipmentDeliveryObjectReferenceID) == null)
        {
            shipment.shipmentDeliveryObjectReferenceID = "";
            shipmentDeliveryObjectReferenceIDIsInvalid = true;
        }

        // Construction material without a site looks for the nearest delivery site. Other content
        // without a site is taken out of both collections at once, not through shipmentsToRemove.
        if (CanContentBeReassigned(shipment.contentType) && shipmentDeliveryObjectReferenceIDIsInvalid)
        {
            return AttemptAssignDeliveryNewDeliverySite(shipment);
        }
        else if (shipmentDeliveryObjectReferenceIDIsInvalid)
        {
            RemoveFromShipmentLists(shipment);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Clearing the flag makes these shipments eligible again in GetShipmentToDeliver.
    /// </summary>
    void ResetFailedDeliveryAttempts()
    {
        for (int i = 0; i < allShipmentsList.Length; i++)
        {
            allShipmentsList.array[i].deliveryAttemptFailed = false;
        }
    }

    /// <summary>
    /// Dispatches a delivery truck to the requesting business facility.
    /// </summary>
    public void RequestShipment(string requestingBusinessObjectReferenceID, Vector3 genericShipmentDestinationPosition, Enums.DeliveryContainerType containerType, Enums.DeliveryContentType contentType, int quantityToDeliver, string shipmentDeliveryObjectReferenceID = "", bool shipmentIsPickup = false, bool requestInvokedFromUI = false)
    {
        // Request trace: 700 boxes, with one 300-box shipment of the same types within 50 units,
        // adds 200 to that shipment and leaves 500 for a new one. The leftover is never split, so
        // a new shipment can exceed 500.
        int remainingQuantity = quantityToDeliver;

        if (containerType == Enums.DeliveryContainerType.DeliveryBox || containerType == Enums.DeliveryContainerType.RollContainer)
        {
            remainingQuantity = AttemptIncorporateShipmentIntoExisting(genericShipmentDestinationPosition, containerType, contentType, quantityToDeliver);
        }

        if (remainingQuantity > 0)
        {
            // The five-shipment limit applies only to the leftover; quantity already merged above
            // is kept either way.
            if (ShipmentDeliveryObjectCanAcceptMoreDeliveries(shipmentDeliveryObjectReferenceID, requestInvokedFromUI))
            {
                AddToShipmentLists(new Shipment(requestingBusinessObjectReferenceID, genericShipmentDestinationPosition, containerType, contentType, remainingQuantity, shipmentDeliveryObjectReferenceID, shipmentIsPickup));
            }
        }
    }

    public int AttemptIncorporateShipmentIntoExisting(Vector3 genericShipmentDestinationPosition, Enums.DeliveryContainerType containerType, Enums.DeliveryContentType contentType, int quantityToIncorporate)
    {
        for (int i = 0; i < allShipmentsList.Length; i++)
        {
            tempShipment = allShipmentsList.array[i];

            int tempShipmentQuantity = tempShipment.quantity;

            // A candidate must share container and content type, must not be unloading, must hold
            // less than 500 and must lie within 50 units. The existing shipment's requesting
            // business and delivery site are not compared.
            if (tempShipment.isBeingUnloaded || containerType != tempShipment.containerType || contentType != tempShipment.contentType || tempShipmentQuantity >= maxDeliveryTruckQuantityCapacity || Utils.GetDistance(genericShipmentDestinationPosition, tempShipment.genericShipmentDestinationPosition) > 50) continue;

            int availableAmount = maxDeliveryTruckQuantityCapacity - tempShipment.quantity;

            if (availableAmount > quantityToIncorporate)
            {
                tempShipment.quantity += quantityToIncorporate;
                quantityToIncorporate = 0;
            }
            else if (availableAmount > 0)
            {
                tempShipment.quantity += availableAmount;
                quantityToIncorporate -= availableAmount;
            }

            if (quantityToIncorporate <= 0) break;
        }

        return quantityToIncorporate;
    }

    /// <summary>
    /// Maximum 5 deliveries per facility at any one time.
    /// </summary>
    bool ShipmentDeliveryObjectCanAcceptMoreDeliveries(string shipmentDeliveryObjectReferenceID, bool requestInvokedFromUI)
    {
        // A request without a delivery object has no per-site limit. Otherwise every listed
        // shipment for that site counts, including delivered or cancelled ones the coroutine has
        // not yet removed.
        if (string.IsNullOrEmpty(shipmentDeliveryObjectReferenceID)) return true;

        int deliverReceivingObjectShipmentCount = 0;

        for (int i = 0; i < allShipmentsList.Length; i++)
        {
            if (!allShipmentsList.array[i].shipmentDeliveryObjectReferenceID.Equals(shipmentDeliveryObjectReferenceID)) continue;

            deliverReceivingObjectShipmentCount++;
        }

        bool result = deliverReceivingObjectShipmentCount < 5;

        if(requestInvokedFromUI && !result)
        {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("AirportDeliveryController.cs.key.0"), false, TextAlignmentOptions.Center);
        }

        return result;
    }

    /// <summary>
    /// Requests a shipment to be delivered to the requesting delivery vehicle.
    /// </summary>
    public Shipment GetShipmentToDeliver(List<Enums.DeliveryContainerType> containerTypes, string claimingDeliveringObjectReferenceID)
    {
        // The first entry of containerTypes decides whether a construction-material-first pass
        // runs, so the list must not be empty.
        bool isDeliveryBox = containerTypes[0] == Enums.DeliveryContainerType.DeliveryBox;
        int tryDeliverShipmentPassCount = isDeliveryBox ? 2 : 1;

        for (int k = 0; k < tryDeliverShipmentPassCount; k++)
        {
            bool tryDeliverConstructionMaterialOnlyPass = isDeliveryBox && k == 0;

            for (int i = 0; i < allShipmentsList.Length; i++)
            {
                returnShipment = allShipmentsList.array[i];

                if (returnShipment == null || returnShipment.deliveryAttemptFailed || tryDeliverConstructionMaterialOnlyPass && returnShipment.contentType != Enums.DeliveryContentType.ConstructionMaterial) continue;

                // Skips shipments with no site and finished, cancelled or claimed ones, plus
                // containers the truck cannot carry; a failed shipment waits for
                // ResetFailedDeliveryAttempts.
                if (string.IsNullOrEmpty(returnShipment.shipmentDeliveryObjectReferenceID) || returnShipment.hasBeenDelivered || returnShipment.isUndeliverable || returnShipment.HasBeenClaimed || !containerTypes.Contains(returnShipment.containerType)) continue;

                // Writing the truck's ID is the claim; HasBeenClaimed keeps other trucks off the
                // shipment until that truck leaves or the claim is released.
                returnShipment.claimingDeliveringObjectReferenceID = claimingDeliveringObjectReferenceID;

                return returnShipment;
            }
        }

        return null;
    }

    /// <summary>
    /// Reports the delivery completion state back to the requesting business object.
    /// </summary>
    public void ReportShipmentDeliveryCompletion(Shipment shipment, bool deliverySuccessfull)
    {
        if (shipment == null) return;

        if (deliverySuccessfull)
        {
            // Delivered shipments stay listed until the coroutine's next pass removes them.
            shipment.hasBeenDelivered = true;
        }
        else
        {
            SetShipmentAsUndelivered(shipment);
        }
    } 

    public void SetShipmentAsUndelivered(Shipment shipment)
    {
        if (shipment == null) return;

        shipment.claimingDeliveringObjectReferenceID = "";

        tempDeliverySite = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableStructure>(shipment.shipmentDeliveryObjectReferenceID);

        // If the site is gone, reassignable content is flagged failed even when a new site is
        // found, so it waits for the next reset; other content is cancelled.
        if (tempDeliverySite == null)
        {
            if (!CanContentBeReassigned(shipment.contentType))
            {
                CancelShipment(shipment);
            }
            else
            {
                shipment.deliveryAttemptFailed = true;
                AttemptAssignDeliveryNewDeliverySite(shipment);
            }
        }
        else if (tempDeliverySite is IShipmentObject && !(tempDeliverySite as IShipmentObject).IsIncomingShipmentStillDesired())
        {
            CancelShipment(shipment);
        }
        else
        {
            // If the site is still wanted, reassignable content tries the nearest other site,
            // skipping the current one, and stays eligible only if one is found; other content is
            // parked as failed for the same site.
            if (CanContentBeReassigned(shipment.contentType))
            {
                if (!AttemptAssignDeliveryNewDeliverySite(shipment, previousDeliverySiteReference: tempDeliverySite.ReferenceBytes))
                {
                    shipment.deliveryAttemptFailed = true;
                }
                else
                {
                    shipment.deliveryAttemptFailed = false;
                }
            }
            else
            {
                shipment.deliveryAttemptFailed = true;
            }
        }
    }

    bool AttemptAssignDeliveryNewDeliverySite(Shipment shipment, byte[] previousDeliverySiteReference = null)
    {
        // If no site is found, the shipment keeps its previous site ID.
        tempDeliverySite = Singleton<BuildingController>.Instance.GetNearestStructure(Enums.StructureType.DeliverySite, shipment.genericShipmentDestinationPosition, previousDeliverySiteToIgnore: previousDeliverySiteReference);

        if (tempDeliverySite != null)
        {
            shipment.shipmentDeliveryObjectReferenceID = tempDeliverySite.ReferenceID;
        }

        return tempDeliverySite != null;
    }

    public void CancelShipment(Shipment shipment)
    {
        // Only sets the flag. The coroutine skips a claimed shipment before reading this flag, so
        // a cancelled shipment stays listed until its truck's claim ends.
        shipment.isUndeliverable = true;
    }

    public void CancelAllShipmentsForBusiness(string businessObjectReferenceID)
    {
        for (int i = 0; i < allShipmentsList.Length; i++)
        {
            if (!allShipmentsList.array[i].requestingBusinessObjectReferenceID.Equals(businessObjectReferenceID)) continue;

            CancelShipment(allShipmentsList.array[i]);
        }
    }

    /// <summary>
    /// Returns true if the shipment can be "reassigned" to another delivery site in the event of a chosen site's demolition before delivery.
    /// </summary>
    bool CanContentBeReassigned(Enums.DeliveryContentType contentType)
    {
        // Only construction material can move to another delivery site; all other content is tied
        // to its original one.
        bool result = false;

        switch (contentType)
        {
            case Enums.DeliveryContentType.ConstructionMaterial:
                result = true;
                break;
            default:
                break;
        }

        return result;
    }

    public Shipment GetShipmentByReferenceID(string referenceID)
    {
        tempShipment = null;

        allShipmentsDictionary.TryGetValue(referenceID, out tempShipment);

        return tempShipment;
    }

    public GoodsController GetShipmentGoods(Enums.DeliveryContainerType container, Enums.DeliveryContentType content)
    {
        // The instantiated goods are added to the airport's generic list through pooling, so that all goods will be removed on start-up by default, should the shipments be outdated upon reload.
        GoodsController goods = Singleton<ObjectPoolController>.Instance.GetGoods();
        goods.Initialize();
        goods.SetValues(container, content);
        Singleton<AirportController>.Instance.AddAssetToList(goods);
        return goods;
    }

    /// <summary>
    /// Counts only shipments created with a delivery object; a site assigned later by reassignment
    /// does not set hasStaticShipmentDeliveryObject.
    /// </summary>
    public bool DoesShipmentExistForDeliveryObject(string deliveryObjectReferenceID)
    {
        for (int i = 0; i < allShipmentsList.Length; i++)
        {
            tempShipment = allShipmentsList.array[i];

            if (tempShipment.hasStaticShipmentDeliveryObject && tempShipment.shipmentDeliveryObjectReferenceID.Equals(deliveryObjectReferenceID))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Also matches delivered or cancelled shipments still awaiting removal.
    /// </summary>
    public bool DoesShipmentExistForContentType(Enums.DeliveryContentType contentType)
    {
        for (int i = 0; i < allShipmentsList.Length; i++)
        {
            if (allShipmentsList.array[i].contentType == contentType) return true;
        }

        return false;
    }

    public void AddToShipmentLists(Shipment shipment)
    {
        // The referenceID check keeps the array and dictionary in step and ignores a shipment
        // added twice, for example when loading through SetAllShipments.
        if (!allShipmentsDictionary.ContainsKey(shipment.referenceID))
        {
            allShipmentsList.Add(shipment);
            allShipmentsDictionary.Add(shipment.referenceID, shipment);
        }
    }

    public void RemoveFromShipmentLists(Shipment shipment)
    {
        allShipmentsList.Remove(shipment);
        allShipmentsDictionary.Remove(shipment.referenceID);
    }

    public List<Shipment> GetAllShipments()
    {
        // ToList builds a new list, so callers can change its membership freely, but the Shipment
        // objects are shared with the controller.
        return allShipmentsList.ToArray().ToList();
    }

    public void SetAllShipments(List<Shipment> allShipmentsList)
    {
        for (int i = 0; i < allShipmentsList.Count; i++)
        {
            AddToShipmentLists(allShipmentsList[i]);
        }
    }
}
