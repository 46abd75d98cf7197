/*
 * Stop where people board vehicles: gives cargo, boarding, deboarding and assembly points per
 * parking space, keeps queueing and boarding lists by reference ID, and reports activation and
 * vehicle availability.
 */
using UnityEngine;
using static Enums;

public interface IPersonTransportationObject : ITransportationObject
{
    bool IsActivated { get; }

    Vector3 FloorPosition { get; }

    // Vehicle owner - vehicle pickup
    Transform GetRandomVehicleCargoPoint(int vehicleParkingSpaceIndex);
    Transform GetPersonAssemblyPoint();
    Vector3 GetRandomWalkablePositionWithinBorder();

    /// <summary>
    /// Removes by reference ID, matching the IDs given to AddPersonToQueueingList.
    /// </summary>
    void RemovePersonFromQueueingList(string referenceID);

    string OccupyingObjectReferenceID { get; }

    /// <summary>
    /// Takes a parking space index, while OccupyingObjectReferenceID takes none.
    /// </summary>
    string GetOccupyingObjectReferenceIDByParkingSpaceIndex(int vehicleParkingSpaceIndex);

    void AddPersonToBoardingList(string referenceID);

    Transform GetPersonBoardingPoint(int vehicleParkingSpaceIndex);

    Transform GetPersonDeboardingPoint(int vehicleParkingSpaceIndex);

    /// <summary>
    /// The business ID defaults to an empty string, so callers may omit it.
    /// </summary>
    bool IsVehicleAvailable(VehicleType vehicleType, string businessObjectReferenceID = "");

    /// <summary>
    /// Takes the person object itself, unlike the list methods, which take reference IDs.
    /// </summary>
    void RequestBoarding(PersonController person, int vehicleParkingSpaceIndex);

    StructureType StructureType { get; }

    bool CanLoadObjects();

    void AddPersonToQueueingList(string referenceID);
}
