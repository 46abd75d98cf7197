using UnityEngine;

/// <summary>
/// A road path request; the nearest road nodes of the given road type are looked up from the
/// positions, and pathRequest carries the callback.
/// </summary>
public struct PathRequestVehicle
{
    public Vector3 startPosition;
    public Vector3 targetPosition;
    public Enums.RoadType roadType;
    public Enums.VehicleType vehicleType;
    public Enums.VehicleSubType vehicleSubType;
    public bool enablePenalty;
    public PathRequest<Nodes.RoadNode> pathRequest;
}
