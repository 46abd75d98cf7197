using UnityEngine;

public class AircraftDoorManager : MonoBehaviour
{
    [Header("Front doors")] public Transform rightFrontDoor;
    public Transform leftFrontDoor;

    [Header("Rear doors")] public Transform rightRearDoor;
    public Transform leftRearDoor;

    [Header("Special doors")] public Transform[] accessDoors;
    public Transform[] cargoDoors;
    public Transform[] galleyDoors;
    public Transform[] cleaningDoors;
    public Transform[] wasteAcceessDoors;

    [Header("Special positions")] public Transform[] deicingPositions;

    [Header("Aircraft boundaries")] public Transform wingMiddlePoint;
    public Transform rightWingEndPoint;
    public Transform leftWingEndPoint;
    public Transform tailWingEndPoint;

    /// <summary>
    /// Returns null for a special door group with no entries, and this object's own transform for
    /// an unhandled door type.
    /// </summary>
    public Transform GetDoorPoint(Enums.VehicleDoorType doorType)
    {
        switch (doorType)
        {
            case Enums.VehicleDoorType.RightFrontDoor:
                return rightFrontDoor;
            case Enums.VehicleDoorType.LeftFrontDoor:
                // LeftFrontDoor returns leftFrontDoor.
                return leftFrontDoor;
            case Enums.VehicleDoorType.RightRearDoor:
                return rightRearDoor;
            case Enums.VehicleDoorType.LeftRearDoor:
                return leftRearDoor;
            case Enums.VehicleDoorType.PrimaryAccessDoor:
                if (accessDoors.Length == 0) return null; // For aircraft without assigned doors
                return accessDoors[0];
            case Enums.VehicleDoorType.SecondaryAccessDoor:
                if (accessDoors.Length == 0) return null; // For aircraft without assigned doors
                if (accessDoors.Length == 1) return accessDoors[0]; // For aircraft with only one designated door
                return accessDoors[1];
            case Enums.VehicleDoorType.ThirdAccessDoor:
                if (accessDoors.Length == 0) return null; // For aircraft without assigned doors

                // Falls back to the last access door when fewer than three exist, e.g. two doors
                // give index 1.
                return accessDoors[Utils.ClampMax(2, accessDoors.Length - 1)];
            case Enums.VehicleDoorType.PrimaryCargoDoor:
                if (cargoDoors.Length == 0) return null; // For aircraft without assigned doors
                return cargoDoors[0];
            case Enums.VehicleDoorType.SecondaryCargoDoor:
                if (cargoDoors.Length == 0) return null; // For aircraft without assigned doors
                // Like the access doors, the secondary entries in these groups fall back to
                // the single entry when a group has only one.
                if (cargoDoors.Length == 1) return cargoDoors[0]; // For aircraft with only one designated door
                return cargoDoors[1];
            case Enums.VehicleDoorType.PrimaryGalleyDoor:
                if (galleyDoors.Length == 0) return null; // For aircraft without assigned doors
                return galleyDoors[0];
            case Enums.VehicleDoorType.SecondaryGalleyDoor:
                if (galleyDoors.Length == 0) return null; // For aircraft without assigned doors
                if (galleyDoors.Length == 1) return galleyDoors[0]; // For aircraft with only one designated door
                return galleyDoors[1];
            case Enums.VehicleDoorType.PrimaryCabinCleaningDoor:
                if (cleaningDoors.Length == 0) return null; // For aircraft without assigned doors
                return cleaningDoors[0];
            case Enums.VehicleDoorType.SecondaryCabinCleaningDoor:
                if (cleaningDoors.Length == 0) return null; // For aircraft without assigned doors
                if (cleaningDoors.Length == 1) return cleaningDoors[0]; // For aircraft with only one designated door
                return cleaningDoors[1];
            case Enums.VehicleDoorType.PrimarySepticTankAccessDoor:
                if (wasteAcceessDoors.Length == 0) return null; // For aircraft without assigned doors
                return wasteAcceessDoors[0];
            case Enums.VehicleDoorType.SecondarySepticTankAccessDoor:
                if (wasteAcceessDoors.Length == 0) return null; // For aircraft without assigned doors
                if (wasteAcceessDoors.Length == 1) return wasteAcceessDoors[0]; // For aircraft with only one designated door
                return wasteAcceessDoors[1];
        }

        Debug.Log("WARNING: An un-assigned door type was (obviously) not returned.");
        return transform;
    }

    /// <summary>
    /// Only Deicing has positions; any other action, or an index past the end, yields this object's
    /// own transform.
    /// </summary>
    public Transform GetSpecaialPosition(Enums.AircraftAction aircraftAction, int positionIndex)
    {
        Transform[] transforms;
        if (aircraftAction == Enums.AircraftAction.Deicing)
            transforms = deicingPositions;
        else return transform;

        if (transforms.Length - 1 >= positionIndex)
            return transforms[positionIndex];
        return transform;
    }

    public Transform GetAircraftBoundaryPoint(Enums.DirectionNonCompass direction)
    {
        switch (direction)
        {
            case Enums.DirectionNonCompass.Middle:
                return wingMiddlePoint;
            case Enums.DirectionNonCompass.Right:
                return rightWingEndPoint;
            case Enums.DirectionNonCompass.Left:
                return leftWingEndPoint;
            case Enums.DirectionNonCompass.Back:
                return tailWingEndPoint;
        }

        return transform;
    }

    /// <summary>
    /// Picks whichever wing tip is nearer to the given position; ties go to the left wing.
    /// </summary>
    public Transform GetAircraftBoundaryPoint(Vector3 position)
    {
        if (Utils.GetDistance(position, rightWingEndPoint.position) <
            Utils.GetDistance(position, leftWingEndPoint.position))
            return rightWingEndPoint;
        return leftWingEndPoint;
    }

    /// <summary>
    /// Includes inactive children so disabled paths are also updated.
    /// </summary>
    public void CenterAllPathPivots()
    {
        var allHandlers = GetComponentsInChildren<BezierPathHandler>(true);
        foreach (var h in allHandlers)
        {
            h.UpdatePath();
        }
    }
}
