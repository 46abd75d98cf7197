using UnityEngine;

/// <summary>
/// A taxiway path request; the nearest taxiway nodes are looked up from the positions, and
/// pathRequest carries the callback.
/// </summary>
public struct PathRequestAircraft
{
    public Vector3 startPosition;
    public Vector3 targetPosition;
    public bool enablePenalty;
    public Enums.ThreeStepScale size;
    public Enums.TravelDirection travelDirection;
    public PathRequest<Nodes.TaxiwayNode> pathRequest;
}
