/*
 * A ground animal that wanders between random grid positions using the person path finder. Each
 * roam requests a path, Move walks its waypoints, and on arrival it waits a random number of
 * frames before roaming again. A blocked waypoint starts a new roam at once, and when the roam
 * counter reaches maxWorldRoams the animal kills itself.
 */
using UnityEngine;

public class LandAnimal : Animal, IStrikeable, IPosition
{
    int maxWorldRoams;
    PersonPermissions animalPermission;
    int worldRoamCounter;
    bool canMove;
    bool shouldWait;

    Nodes.PersonNode[] currentPath;
    int waypointIndex;
    Nodes.PersonNode waypointNode;
    Vector3 waypointPosition;
    int waitCounter;
    int maxWait;

    public bool IsAvian => false;

    public override void Spawn(Vector3 startPos,Vector3 target, int index)
    {
        base.Spawn(startPos, target, index);
        animalPermission = new PersonPermissions
        { restrictedGlobalAccess = true };
        maxWorldRoams = Utils.RandomRangeI(5, 10);
        GetComponentInChildren<ShadowHandler>().ActivateShadow(false, true);
        RoamWorld();
    }

    void RoamWorld()
    {
        // The counter increments before the check, so with maxWorldRoams 5, four paths are
        // requested and the fifth call kills the animal.
        worldRoamCounter++;
        if (worldRoamCounter == maxWorldRoams)
        {
            Kill();
            return;
        }
        Singleton<PathRequestManagerPerson>.Instance.RequestContractorPath(transform.position, new Vector3(Utils.RandomRangeI(0, GridManager.worldSizeX), Utils.RandomRangeI(0, GridManager.worldSizeY), 0), OnPathFound, animalPermission, Think);
    }

    public override void Move()
    {
        if (canMove)
        {
            float distance = Utils.GetDistance2D(transform.position, waypointPosition);
            // Within 0.1 units the next waypoint is taken. distance still holds the old small
            // value, so no rotation happens on that frame.
            if (distance <= .1f)
            {
                waypointIndex++;
                if (waypointIndex >= currentPath.Length)
                {
                    CompleteMovement(true);
                    return;
                }
                else
                {
                    waypointNode = currentPath[waypointIndex];
                    waypointPosition = waypointNode.worldPosition;
                }
            }
            // A waypoint that has become unwalkable abandons the path and roams again immediately,
            // without waiting.
            if (waypointNode.isWalkable == false)
            {
                CompleteMovement(false);
                return;
            }

            MovementManager.Move(transform, waypointPosition, 2f);
            if (distance > .25f)
            {
                MovementManager.RotateTowards(transform, waypointPosition, 3f, false);
            }
        }
        else if (shouldWait)
        {
            // Waiting is counted in Move calls, not in seconds.
            waitCounter++;
            if (waitCounter == maxWait)
            {
                shouldWait = false;
                RoamWorld();
            }
        }
    }

    void OnPathFound(Nodes.PersonNode[] newPath, bool pathFound)
    {
        canMove = pathFound;
        // The this != null check uses Unity's destroyed-object comparison, because the animal may
        // have been killed before the path request answers. A failed or empty path leads to a wait
        // followed by a new roam.
        if (this != null && pathFound && newPath.Length != 0)
        {
            currentPath = newPath;
            waypointIndex = 0;
            waypointNode = currentPath[waypointIndex];
            waypointPosition = waypointNode.worldPosition;
            shouldWait = false;
            waitCounter = 0;
            maxWait = 0;
        }
        else
        {
            CompleteMovement();
        }
    }

    void CompleteMovement(bool shouldWait = true)
    {
        canMove = false;
        currentPath = null;
        this.shouldWait = shouldWait;
        if(shouldWait)
        {
            waitCounter = 0;
            // The wait length comes from RandomRangeI(50, 500), counted in Move calls.
            maxWait = Utils.RandomRangeI(50, 500);
        }
        else
        {
            RoamWorld();
        }
    }

    void Think(string animalThought)
    {

    }

    public override void Kill()
    {
        base.Kill();
    }
}
