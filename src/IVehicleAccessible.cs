using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A structure that vehicles drive to and park at. Parking spaces are addressed by index; an index
/// of -1 asks for the structure's general entry or exit rather than one space.
/// </summary>
public interface IVehicleAccessible : IFloor, ITerminalAreaNumber
{
    string ReferenceID { get; }
    string ObjectName { get; set; }

    Enums.VehicleParkingObjectType ParkingObjectType { get; }
    Enums.VehicleClassType ParkeableVehicleClass { get; }
    Enums.VehicleType RequestingVehicleType { get; }
    Enums.VehicleSubType RequestingVehicleSubType { get; }
    bool NonJobTaskParkingAllowed { get; }
    bool StaffOnlyParking { get; }

    List<ParkingSpace> ParkingSpaces { get; }
    int MaxCapacity { get; }
    int RemainingCapacity { get; }
    float CapacityRatio { get; }

    /// <summary>
    /// When true, only one vehicle at a time may be moving in: arriving vehicles wait for
    /// VehicleInMotion to clear, then set it.
    /// </summary>
    bool YieldForVehicleInMotion { get; }
    bool VehicleInMotion { get; set; }
    bool ExitPointOccupied { get; set; }
    Transform ExitRestorePoint { get; }

    bool IsAvailable();
    bool IsAccessible();
    bool CanPark(ServiceVehicleController serviceVehicle);

    Vector3 GetEntryExitPoint(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex = -1);
    VehicleNonNodePath GetEntryPath(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex, Vector3 requestingVehiclePosition, bool getPathToWaitArea);
    VehicleNonNodePath GetExitPath(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex, Vector3 requestingVehiclePosition);

    ParkingSpace GetParkingSpaceByIndex(int parkingSpaceIndex);
    /// <summary>
    /// Returns -1 (OccupyAvailableParkingSpace returns null) when no space is free.
    /// </summary>
    int OccupyAvailableParkingSpaceIndex(string vehicleReferenceID, Enums.VehicleType vehicleType, bool overrideSelfCheck = false);
    ParkingSpace OccupyAvailableParkingSpace(string vehicleReferenceID, Enums.VehicleType vehicleType, bool overrideSelfCheck);
    void PreParkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex);
    void ParkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex, bool isPerformingJobTask);
    void UnparkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex, bool isPerformingJobTask);
    void ValidateParkedVehicles();
}
