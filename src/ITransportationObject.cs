/*
 * Vehicle stop that reports its road type and load counts, tracks occupancy by reference ID, gives
 * parking rotation and transfer position, and handles unloading and goods loading.
 */
using UnityEngine;
using static Enums;

public interface ITransportationObject : IVehicleAccessible, IFloor, IPosition, ITerminalAreaNumber
{
    bool UseAlternativeEntry { get; }

    RoadType GetConnectedRoadType();

    int GetNbrOfObjectsToLoad();

    int GetNbrOfObjectsBeingLoaded();

    void VerifyLoadingObjects();

    /// <summary>
    /// overrideSelfCheck is false when omitted.
    /// </summary>
    bool IsOccupied(string occupyingObjectReferenceID, bool overrideSelfCheck = false);

    void Occupy(string occupyingObjectReferenceID);

    Vector3 GetVehicleParkingRotation();

    /// <summary>
    /// Takes the same reference ID that was passed to Occupy.
    /// </summary>
    void Unoccupy(string occupyingObjectReferenceID);

    // Load - Unload object related
    Vector3 GetDeliveryTransferPosition();

    /// <summary>
    /// Returns a bool, so callers learn whether the unload of that container, content and quantity
    /// went through.
    /// </summary>
    bool AttemptUnloadObject(DeliveryContainerType containerType, DeliveryContentType contentType, int quantity);

    void EnableDisableDeliveryTransferEffect(int parkingSpaceIndex, bool status);

    /// <summary>
    /// Takes the vehicle, the parking space index and the shipment to load.
    /// </summary>
    void StartGoodsLoadingProcess(VehicleController vehicle, int parkingSpaceIndex, Shipment shipment);
}
