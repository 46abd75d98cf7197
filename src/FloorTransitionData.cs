/*
 * Wraps a placed object that links a lower and an upper node through one or more transition pairs.
 * It answers whether a person on a given floor may cross, which area lies across, and which node
 * to walk to. Direction None allows both ways, Up only lower to upper, and Down only upper to
 * lower. The constructor registers the instance for the object's build notification, which
 * switches every pair's nodes on. Remove resets those nodes and unregisters the instance from
 * GenericAreaManager, and gCost and hCost order instances in a heap through CompareItemTo.
 */
using UnityEngine;
using System;
using System.Linq;
using Nodes;

[Serializable]
public class FloorTransitionData : IEquatable<FloorTransitionData>, IHeapItem<FloorTransitionData>, IObserverOnBuild
{

    #region Properties
    /// <summary>
    /// The upper and lower ends come from the first pair only, so these properties need at least
    /// one pair. Later pairs are reached only by the methods that loop over the array.
    /// </summary>
    public PersonNode UpperNode
    {
        get { return transitionPair[0].transitionNodeUpper; }
    }

    public PersonNode LowerNode
    {
        get { return transitionPair[0].transitionNodeLower; }
    }

    public int HeapIndex { get; set; }

    public int FCost
    {
        get { return gCost + hCost; }
    }

    public Vector3 FloorPosition
    {
        get { return transitionObject.FloorPosition; }
    }

    public byte[] ReferenceBytes
    {
        get { return transitionObject.ReferenceBytes; }
    }
    #endregion

    #region Variables
    public PlaceableObject transitionObject;
    public TransitionPair[] transitionPair;
    public bool isSecurityCheckpoint;
    public bool isStand;
    /// <summary>
    /// This is the direction of the whole transition, read by CanTransition and GetOppositeArea.
    /// The node methods read each pair's own direction instead.
    /// </summary>
    public Enums.EscalatorDirection direction;
    /// <summary>
    /// Copied from FloorPosition once in the constructor, while the FloorPosition property reads
    /// the object each time.
    /// </summary>
    public Vector3 position;
    public int gCost;
    public int hCost;
    public bool ignoreNodeZoneTransitionWarning;
    /// <summary>
    /// Marked non-serialized, so it is false again after the data is deserialized.
    /// </summary>
    [NonSerialized]
    public bool hasSpawnedWorldNotification;
    #endregion
    #region Constructor
    public FloorTransitionData(PlaceableObject transitionObject, TransitionPair[] transitionPair)
    {
        this.transitionObject = transitionObject;
        this.transitionPair = transitionPair;
        position = transitionObject.FloorPosition;
        transitionObject.SubscribeToBuild(this);
    }
    #endregion

    #region Funcionality

    public PersonNode GetRandomLowerTransitionNode()
    {
        return transitionPair.RandomItemInCollection().transitionNodeLower;
    }

    public PersonNode GetRandomUpperTransitionNode()
    {
        return transitionPair.RandomItemInCollection().transitionNodeUpper;
    }

    /// <summary>
    /// Checks only the first pair's ends, by area number.
    /// </summary>
    public bool ExistInArea(GenericArea area)
    {
        return LowerNode.areaNbr == area.nbr || UpperNode.areaNbr == area.nbr;
    }

    /// <summary>
    /// Example: an Up transition from floor 0 to floor 1 gives true for floor 0 and false for floor
    /// 1, but true for floor 1 when checkFromOpposite is set, which tests from the arrival end.
    /// Planned, deactivated or inactive transitions are refused before direction is looked at, and
    /// None passes any floor.
    /// </summary>
    public bool CanTransition(int floor, bool checkFromOpposite = false)
    {
        if (transitionObject.IsPlanned)
        {
            return false;
        }

        if (transitionObject.isActivated == false)
        {
            return false;
        }

        if (TransitionActive() == false)
        {
            return false;
        }

        if (direction == Enums.EscalatorDirection.None)
        {
            return true;
        }

        if (checkFromOpposite)
        {
            if (floor == UpperNode.Floor && direction == Enums.EscalatorDirection.Up)
            {
                return true;
            }

            if (floor == LowerNode.Floor && direction == Enums.EscalatorDirection.Down)
            {
                return true;
            }
        }
        else
        {
            if (floor == LowerNode.Floor && direction == Enums.EscalatorDirection.Up)
            {
                return true;
            }

            if (floor == UpperNode.Floor && direction == Enums.EscalatorDirection.Down)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the area across the transition only when currentArea is the end travel may start
    /// from: the lower end for Up, the upper end for Down. Otherwise the result is null, for
    /// example when an Up transition is asked from its upper area.
    /// </summary>
    public GenericArea GetOppositeArea(GenericArea currentArea)
    {
        if (direction == Enums.EscalatorDirection.None)
        {
            if (UpperNode.areaNbr == currentArea.nbr)
            {
                return AreaManager<GenericArea>.GetArea(LowerNode.areaNbr);
            }

            if (LowerNode.areaNbr == currentArea.nbr)
            {
                return AreaManager<GenericArea>.GetArea(UpperNode.areaNbr);
            }
        }
        else if (direction == Enums.EscalatorDirection.Up)
        {
            if (LowerNode.areaNbr == currentArea.nbr)
            {
                return AreaManager<GenericArea>.GetArea(UpperNode.areaNbr);
            }
        }
        else if (direction == Enums.EscalatorDirection.Down)
        {
            if (UpperNode.areaNbr == currentArea.nbr)
            {
                return AreaManager<GenericArea>.GetArea(LowerNode.areaNbr);
            }
        }

        return null;
    }

    public PersonNode GetTransitionNode(
        PersonNode currentNode, 
        bool reverseDirection = false,
        bool overrideForSecurityStaff = false)
    {
        // The scan starts one past a random index and wraps, so each pair is tried once and
        // choices spread over the pairs. Example: with three pairs and a random index of 2, the
        // order is 0, 1, 2.
        int secureCounter = 0;
        int indexCEffect = transitionPair.Length;
        int secureIndex = transitionPair.RandomIndexInCollectionThreadSafe();

        while (secureCounter < indexCEffect)
        {
            secureCounter++;
            secureIndex++;

            if (secureIndex >= indexCEffect)
            {
                secureIndex = 0;
            }

            TransitionPair pair = transitionPair[secureIndex];

            // Without reverseDirection, the entry end is returned when the current node shares its
            // area: the upper node of a Down pair or the lower node of an Up pair. With
            // reverseDirection, the exit end is returned instead.
            if (reverseDirection == false)
            {
                if (pair.direction == Enums.EscalatorDirection.Down && currentNode.CompareArea(pair.transitionNodeUpper))
                {
                    return pair.transitionNodeUpper;
                }
                if (pair.direction == Enums.EscalatorDirection.Up && currentNode.CompareArea(pair.transitionNodeLower))
                {
                    return pair.transitionNodeLower;
                }
            }
            else
            {
                if (pair.direction == Enums.EscalatorDirection.Down && currentNode.CompareArea(pair.transitionNodeLower))
                {
                    return pair.transitionNodeLower;
                }
                if (pair.direction == Enums.EscalatorDirection.Up && currentNode.CompareArea(pair.transitionNodeUpper))
                {
                    return pair.transitionNodeUpper;
                }
            }


            // A pair with no direction returns at once, falling back to the lower node if the
            // current area matches neither end.
            if (pair.direction == Enums.EscalatorDirection.None)
            {
                if (currentNode.CompareArea(pair.transitionNodeUpper))
                {
                    return pair.transitionNodeUpper;
                }
                else
                {
                    return pair.transitionNodeLower;
                }
            }

            // Security staff may take a directed pair that no area check matched, choosing the end
            // on their current floor, upper first.
            if (overrideForSecurityStaff)
            {
                if (pair.transitionNodeUpper.Floor == currentNode.Floor)
                {
                    return pair.transitionNodeUpper;
                }
                else if (pair.transitionNodeLower.Floor == currentNode.Floor)
                {
                    return pair.transitionNodeLower;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the far end of a pair whose near end has the same world position and area as
    /// currentNode. Without reverseDirection the near end must be the entry end, and with it the
    /// exit end. A None pair returns at once with the end opposite the current area.
    /// </summary>
    public PersonNode GetOppositeTransitionNode(
        PersonNode currentNode,
        PersonPermissions permissions,
        bool reverseDirection = false)
    {
        for (int i = 0; i < transitionPair.Length; i++)
        {
            TransitionPair pair = transitionPair[i];

            if (reverseDirection)
            {
                if (pair.direction == Enums.EscalatorDirection.Down && 
                    pair.transitionNodeLower.worldPosition == currentNode.worldPosition &&
                    currentNode.CompareArea(pair.transitionNodeLower))
                {
                    return pair.transitionNodeUpper;
                }
                if (pair.direction == Enums.EscalatorDirection.Up && 
                    pair.transitionNodeUpper.worldPosition == currentNode.worldPosition &&
                    currentNode.CompareArea(pair.transitionNodeUpper))
                {
                    return pair.transitionNodeLower;
                }
            }
            else
            {
                if (pair.direction == Enums.EscalatorDirection.Down &&
                    pair.transitionNodeUpper.worldPosition == currentNode.worldPosition &&
                    currentNode.CompareArea(pair.transitionNodeUpper))
                {
                    return pair.transitionNodeLower;
                }
                if (pair.direction == Enums.EscalatorDirection.Up && 
                    pair.transitionNodeLower.worldPosition == currentNode.worldPosition &&
                    currentNode.CompareArea(pair.transitionNodeLower))
                {
                    return pair.transitionNodeUpper;
                }
            }

            if (pair.direction == Enums.EscalatorDirection.None)
            {
                if (currentNode.CompareArea(pair.transitionNodeUpper))
                {
                    return pair.transitionNodeLower;
                }
                else
                {
                    return pair.transitionNodeUpper;
                }
            }
        }

        // When no pair matched, this falls back to the first pair's end that shares the current
        // node's area, which is that same side rather than the far one. It logs the node IDs when
        // neither end does.
        if (currentNode.CompareArea(UpperNode))
        {
            return UpperNode;
        }
        else if (currentNode.CompareArea(LowerNode))
        {
            return LowerNode;
        }
        else
        {
            Debug.Log("Could not get opposite Node: " + currentNode.ID + "   A: " + UpperNode.ID + "   B: " + LowerNode.ID);
        }

        return null;  
    }
    #endregion

    #region Interface_Implementations
    /// <summary>
    /// Orders by total cost, then by heuristic cost on a tie. Example: FCost 10 and 10 with hCost 3
    /// and 5 gives a negative result, so the first item sorts ahead.
    /// </summary>
    public int CompareItemTo(FloorTransitionData other)
    {
        int compare = FCost.CompareTo(other.FCost);

        if (compare == 0)
        {
            compare = hCost.CompareTo(other.hCost);
        }

        return compare;
    }

    /// <summary>
    /// Two instances are equal when their objects compare as zero, not only when they are the same
    /// reference. This is what List.Remove in GenericAreaManager.RemoveTransitionItem goes by.
    /// </summary>
    public bool Equals(FloorTransitionData other)
    {
        return transitionObject.CompareTo(other.transitionObject) == 0;
    }

    /// <summary>
    /// Resets the nodes of every pair before dropping this instance from the shared transition
    /// list.
    /// </summary>
    public void Remove()
    {
        for (int i = 0; i < transitionPair.Length; i++)
        {
            transitionPair[i].ResetTransitionNodes();
        }
        GenericAreaManager.RemoveTransitionItem(this);
    }
    /// <summary>
    /// Judged from the first pair's lower node alone; no pairs or a null node count as inactive.
    /// </summary>
    public bool TransitionActive()
    {
        if (transitionPair.Length <= 0)
        {
            return false;
        }

        PersonNode node = transitionPair[0].transitionNodeLower;

        if (node == null)
        {
            return false;
        }

        return node.TransitionNodeActive;
    }

    /// <summary>
    /// Switches both nodes of each pair on; the constructor passes this instance to
    /// SubscribeToBuild so it receives this call.
    /// </summary>
    public void NotifyOnBuild()
    {
        for (int i = 0; i < transitionPair.Length; i++)
        {
            transitionPair[i].transitionNodeLower.ToggleTransitionNode(true);
            transitionPair[i].transitionNodeUpper.ToggleTransitionNode(true);
        }
    } 
    #endregion
}
