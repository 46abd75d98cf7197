/*
 * Keeps a static registry of areas of type T, each a connected set of grid PersonNodes found by
 * breadth-first flood fill over node neighbours. Subclasses supply the delegates that decide which
 * nodes belong together and how an area number is read from and written to a node. CreateArea
 * floods from a seed, stamps unnumbered nodes with a new number and merges any already numbered
 * areas it touches. ResetArea and QueueResetArea zero node numbers and queue the areas that lost
 * nodes; ValidateAreas later re-floods each queued area and splits off pieces that no longer
 * connect.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Nodes;

//Generic manager for different kind of Areas, will set all positions of the area and combine when needed
public abstract class AreaManager<T> where T : Area
{
    /// <summary>
    /// Delegates filled in by subclasses; as static fields of a generic class, each closed
    /// AreaManager&lt;T&gt; has its own set, and each must be assigned before any flood or lookup
    /// runs, since invoking an unassigned delegate throws NullReferenceException.
    /// </summary>
    protected static Func<PersonNode, PersonNode, bool> nodesCompatible;
    protected static Func<PersonNode, bool> isCorrectType;
    protected static Func<PersonNode, int> getAreaNbr;
    protected static Action<PersonNode, int> setAreaNbr;

    /// <summary>
    /// Both collections hold the same areas, keyed by nbr in the dictionary; AddArea and RemoveArea
    /// keep them in step.
    /// </summary>
    protected static Dictionary<int, T> areasByID = new Dictionary<int, T>();
    protected static List<T> areasList = new List<T>();

    /// <summary>
    /// Flood-fill scratch state shared across calls and reset by ClearLists; closedSet is keyed by
    /// worldPosition, so two nodes at one position count as visited together.
    /// </summary>
    private static readonly List<PersonNode> result = new List<PersonNode>();
    private static readonly HashSet<Vector3> closedSet = new HashSet<Vector3>();
    private static readonly HashSet<Vector3> checkedNodes = new HashSet<Vector3>();
    private static readonly Queue<PersonNode> openSet = new Queue<PersonNode>();
    private static readonly HashSet<int> foundAreasSet = new HashSet<int>();
    private static readonly List<T> foundAreasList = new List<T>();

    // New array for Areas that will be Validated, removes a lot of because Areas end up in the list twice
    private static readonly List<T> areasToValidate = new List<T>();
    public static int AreasToValidateCount => areasToValidate.Count; 

    /// <summary>
    /// When true, a transition node's linked transitionNode is treated as one more neighbour during
    /// floods, under the same compatibility and visited checks.
    /// </summary>
    protected static bool allowTransitionAreas = false;
    public static int AreaCount => areasList.Count;

    public static void CreateArea(Vector3 startPosition)
    {
        if (GridManager.TryGetPersonNodeFromPosition(startPosition, out PersonNode personNode)) CreateArea(personNode);
    }

    /// <summary>
    /// A seed that is not compatible with itself never starts an area. The new number comes from
    /// Utils.GetNextNumber over the registered areas, and T needs a public constructor taking that
    /// int or Activator throws.
    /// </summary>
    public static void CreateArea(PersonNode startNode)
    {
        if (startNode == null) return;
        if (!nodesCompatible(startNode, startNode)) return;

        ClearLists();

        int newAreaNbr = Utils.GetNextNumber(areasByID);
        T newArea = Activator.CreateInstance(typeof(T), new object[] { newAreaNbr }) as T;
        
        result.Add(startNode);
        setAreaNbr(startNode, newAreaNbr);
        foundAreasSet.Clear();
        foundAreasList.Clear();

        openSet.Enqueue(startNode);
        while (openSet.Count > 0)
        {
            PersonNode currentNode = openSet.Dequeue();
            closedSet.Add(currentNode.worldPosition);

            for (int i = 0, length = currentNode.NeighbourCount; i < length; i++)
            {
                PersonNode neighbourNode = currentNode.neighbours[i];
                if (neighbourNode == null || !nodesCompatible(currentNode, neighbourNode) || closedSet.Contains(neighbourNode.worldPosition)) continue;

                // A neighbour carrying another positive number belongs to an existing area: it is
                // closed so the flood stops there, and its area is recorded once for merging. Any
                // other neighbour, numbered 0 or below or already carrying the new number, is
                // claimed and expanded.
                int neighURAN = getAreaNbr(neighbourNode);
                if (neighURAN != newAreaNbr && neighURAN > 0)
                {
                    closedSet.Add(neighbourNode.worldPosition);
                    if (!foundAreasSet.Contains(neighURAN))
                    {
                        foundAreasSet.Add(neighURAN);
                        // A number with no registered area is logged and skipped; the node stays
                        // closed, so the flood does not pass through it.
                        try
                        {
                            foundAreasList.Add(areasByID[neighURAN]);
                        }
                        catch (KeyNotFoundException)
                        {
                            Debug.Log("Try to get key: " + neighURAN + " Area Count: " + areasByID.Count);
                        }
                    }
                }
                else
                {
                    setAreaNbr(neighbourNode, newAreaNbr);
                    openSet.Enqueue(neighbourNode);
                    closedSet.Add(neighbourNode.worldPosition);
                    result.Add(neighbourNode);
                }
            }

            // Same claim-or-record rule as for ordinary neighbours, applied to the linked
            // transition node.
            if (allowTransitionAreas && currentNode.IsTransitionNode && currentNode.transitionData.transitionNode != null && nodesCompatible(currentNode, currentNode.transitionData.transitionNode) && !closedSet.Contains(currentNode.transitionData.transitionNode.worldPosition))
            {
                int transNeighURAN = getAreaNbr(currentNode.transitionData.transitionNode);
                if (transNeighURAN != newAreaNbr && transNeighURAN > 0)
                {
                    closedSet.Add(currentNode.transitionData.transitionNode.worldPosition);
                    if (!foundAreasSet.Contains(transNeighURAN))
                    {
                        foundAreasSet.Add(transNeighURAN);
                        try
                        {
                            foundAreasList.Add(areasByID[transNeighURAN]);
                        }
                        catch (KeyNotFoundException)
                        {
                            Debug.Log("Try to get key: " + transNeighURAN + " Area Count: " + areasByID.Count);
                        }
                    }
                }
                else
                {
                    setAreaNbr(currentNode.transitionData.transitionNode, newAreaNbr);
                    openSet.Enqueue(currentNode.transitionData.transitionNode);
                    closedSet.Add(currentNode.transitionData.transitionNode.worldPosition);
                    result.Add(currentNode.transitionData.transitionNode);
                }
            }
        }

        // The new area takes the lowest number among itself and the areas it touched; e.g. new
        // number 7 touching areas 3 and 5 ends as 3.
        int lowestAreaNbr = newArea.nbr;
        for (int i = 0; i < foundAreasList.Count; i++)
        {
            if (foundAreasList[i].nbr >= lowestAreaNbr) continue;

            lowestAreaNbr = foundAreasList[i].nbr;
        }

        newArea.nbr = lowestAreaNbr;
        newArea.AddRange(result);
        newArea.MergeInAreas(foundAreasList);

        // Registration comes after the number is settled because areasByID is keyed by nbr.
        AddArea(newArea);
    }

    /// <summary>
    /// Re-floods one area from its first stored node, following compatibility only, to check it
    /// still connects. If the flood reaches at least Size nodes the area is left alone; otherwise
    /// the reached nodes move to a new area with a fresh number and the remainder is validated
    /// again. E.g. Size 10 with the seed in a piece of 6: 6 &lt; 10, those 6 move out, and the 4
    /// left are re-checked and kept.
    /// </summary>
    protected static void ValidateArea(T currentArea)
    {
        if (currentArea == null) return;
        if (currentArea.Size == 0) 
        {
            RemoveArea(currentArea); 
            return; 
        }

        // The seed is the first slot of the area's node array; a null there aborts without
        // changes.
        PersonNode firstNode = currentArea.nodes.array[0];
        if (firstNode == null) 
        {
            Debug.Log("Area has no start node!");
            return; 
        }

        ClearLists();

        result.Add(firstNode);

        openSet.Enqueue(firstNode);
        while (openSet.Count > 0)
        {
            PersonNode currentNode = openSet.Dequeue();
            closedSet.Add(currentNode.worldPosition);

            for (int i = 0, length = currentNode.NeighbourCount; i < length; i++)
            {
                PersonNode neighbourNode = currentNode.neighbours[i];
                if (neighbourNode == null || !nodesCompatible(currentNode, neighbourNode) || closedSet.Contains(neighbourNode.worldPosition)) continue;

                openSet.Enqueue(neighbourNode);
                closedSet.Add(neighbourNode.worldPosition);
                result.Add(neighbourNode);
            }

            //Add transition node if allowed
            if (allowTransitionAreas && currentNode.IsTransitionNode && currentNode.transitionData.transitionNode != null && nodesCompatible(currentNode, currentNode.transitionData.transitionNode) && !closedSet.Contains(currentNode.transitionData.transitionNode.worldPosition))
            {
                openSet.Enqueue(currentNode.transitionData.transitionNode);
                closedSet.Add(currentNode.transitionData.transitionNode.worldPosition);
                result.Add(currentNode.transitionData.transitionNode);
            }
        }

        if (result.Count >= currentArea.Size) return;

        T newArea = Activator.CreateInstance(typeof(T), new object[] { Utils.GetNextNumber(areasByID) }) as T;
        for (int i = 0; i < result.Count; i++)
        {
            currentArea.RemoveNode(result[i]);
            newArea.Add(result[i]);
        }
        AddArea(newArea);

        // With nothing left, the old area is removed and, for a TerminalArea, its job-task
        // terminal assignments are unassigned; otherwise they are split between the old and new
        // numbers before the remainder is re-checked.
        if (currentArea.Size == 0)
        {
            RemoveArea(currentArea);

            if (currentArea is TerminalArea terminalArea) JobTaskController.Instance.UnassignJobTaskAgentTerminalAssignment(currentArea.nbr);
        }
        else
        {
            if (currentArea is TerminalArea terminalArea) JobTaskController.Instance.SplitJobTaskAgentTerminalAssignment(currentArea.nbr, newArea.nbr);
            ValidateArea(currentArea);
        }
    }

    /// <summary>
    /// Queues each given area through AddIfNotContains for the next ValidateAreas pass.
    /// </summary>
    private static void AddAreasToValidate(List<T> areas)
    {
        for (int i = 0; i < areas.Count; i++)
        {
            areasToValidate.AddIfNotContains(areas[i]);
        }
    }
    /// <summary>
    /// Validates every queued area, empties the queue and then drops any area left with no nodes.
    /// </summary>
    public static void ValidateAreas()
    {
        for (int i = 0; i < areasToValidate.Count; i++)
        {
            ValidateArea(areasToValidate[i]);
        }
        areasToValidate.Clear();
        RemoveEmptyAreas();
    }
    /// <summary>
    /// Pending validations run first so the node's area reflects earlier removals; an unknown area
    /// number yields null, which ValidateArea ignores.
    /// </summary>
    public static void ValidateAreaFrom(PersonNode currentNode)
    {
        ValidateAreas();
        ValidateArea(GetArea(getAreaNbr(currentNode)));
        RemoveEmptyAreas();
    }
    public static void ValidateAreaFrom(Vector3 position) => ValidateAreaFrom(GridManager.GetPersonNodeFromPosition(position));

    /// <summary>
    /// Offers every given node to every area's RemoveNode and collects the areas for which it
    /// reported a removal; cost grows with areas times nodes.
    /// </summary>
    protected static List<T> RemoveAreaPosition(PersonNode[] nodes)
    {
        List<T> validationAreas = new List<T>();

        for (int areaIndex = 0; areaIndex < areasList.Count; areaIndex++)
        {
            bool hasAdded = validationAreas.Contains(areasList[areaIndex]);

            for (int i = 0; i < nodes.Length; i++)
            {
                if (!areasList[areaIndex].RemoveNode(nodes[i]) || hasAdded) continue;
                validationAreas.Add(areasList[areaIndex]);
            }
        }

        return validationAreas;
    }

    /// <summary>
    /// The OnAreaRemove hook runs before the area leaves both collections; pass false to skip it.
    /// </summary>
    public static void RemoveArea(T area, bool callOnAreaRemove = true) 
    {
        if (callOnAreaRemove) area.OnAreaRemove();

        areasByID.Remove(area.nbr);
        areasList.Remove(area);
    }

    protected static void RemoveEmptyAreas()
    {
        // Walks backwards because RemoveArea shrinks areasList during the loop.
        for (int i = areasList.Count - 1; i >= 0; i--)
        {
            if (areasList[i].Size != 0) continue;

            RemoveArea(areasList[i]);
        }
    }
    protected static void RemoveFromArea(PersonNode node) 
    {
        // A node without a registered area is ignored through the null-conditional call.
        GetArea(node)?.RemoveNode(node);
        RemoveEmptyAreas();
    }

    public static void AddArea(T area) 
    {
        // Dictionary.Add throws ArgumentException if an area with this nbr is already registered,
        // so the number must be unused.
        areasByID.Add(area.nbr, area);
        areasList.Add(area);
    }

    protected static bool AreaExists(Vector3 position)
    {
        return GridManager.TryGetGridReferenceFromPosition(position, out GridReference grid) && AreaExists(grid.personNode);
    }
    /// <summary>
    /// True only when the node's stored number is a registered key; unnumbered nodes carry 0.
    /// </summary>
    protected static bool AreaExists(PersonNode node)
    {
        return areasByID.ContainsKey(getAreaNbr(node));
    }

    public static void UpdateZoneArea(Vector3[] zonePositions)
    {
        for (int i = 0; i < zonePositions.Length; i++)
        {
            UpdateZoneArea(GridManager.GetPersonNodeFromPosition(zonePositions[i]));
        }

        RemoveEmptyAreas();
    }
    /// <summary>
    /// Unlike the single-node overload, this one only creates areas for correctly typed nodes whose
    /// number is 0; wrongly typed nodes are not taken out of their areas.
    /// </summary>
    public static void UpdateZoneArea(PersonNode[] nodes) 
    {
        for (int i = 0; i < nodes.Length; i++)
        {
            UpdateAreaFromPersonNode(nodes[i]);
        }

        RemoveEmptyAreas();
    }
    /// <summary>
    /// A wrongly typed node leaves its area, a correctly typed node with no registered area seeds a
    /// new flood, and otherwise nothing changes.
    /// </summary>
    public static void UpdateZoneArea(PersonNode node)
    {
        if (node == null) return;
        if (!isCorrectType(node))
        {
            RemoveFromArea(node);
            return;
        }
        if (!AreaExists(node))
        {
            CreateArea(node);
        }
    }
    public static void UpdateAreaFromPersonNode(PersonNode node)
    {
        if (isCorrectType(node) && getAreaNbr(node) == 0) CreateArea(node);
    }

    public static bool TryGetArea(int areaNbr, out T area) => areasByID.TryGetValue(areaNbr, out area);

    public static T GetArea(int areaNbr) => areasByID.TryGetValue(areaNbr, out T area) ? area : null;
    public static T GetArea(PersonNode node) => GetArea(getAreaNbr(node));

    public static T GetArea(Vector3 position) => GridManager.TryGetPersonNodeFromPosition(position, out PersonNode personNode) ? GetArea(getAreaNbr(personNode)) : null;
    /// <summary>
    /// Returns -1 when no node exists at the position, distinct from 0 for an unnumbered node.
    /// </summary>
    public static int GetAreaNumber(Vector3 position) => GridManager.TryGetPersonNodeFromPosition(position, out PersonNode personNode) ? getAreaNbr(personNode) : -1;

    /// <summary>
    /// False if either position has no node; two unnumbered nodes both carry 0 and so count as
    /// matching.
    /// </summary>
    public static bool DoAreaNumberMatch(Vector3 firstPosition, Vector3 secondPosition)
    {
        return GridManager.TryGetPersonNodeFromPosition(firstPosition, out PersonNode first) && GridManager.TryGetPersonNodeFromPosition(secondPosition, out PersonNode second) 
            && getAreaNbr(first) == getAreaNbr(second);
    }

    /// <summary>
    /// Returns the live registry list, so changes to it alter the manager's state.
    /// </summary>
    public static List<T> GetAllAreas() => areasList;
    /// <summary>
    /// Returns the highest area number plus one, not the count: numbers 1, 2 and 5 give 6, and no
    /// areas gives 1.
    /// </summary>
    public static int GetNbrOfAreas()
    {
        int result = 0;
        for (int i = 0; i < areasList.Count; i++)
        {
            if (areasList[i].nbr > result) result = areasList[i].nbr;
        }
        return result + 1;
    }
    /// <summary>
    /// Pending validations run first, then each position's node is zeroed and offered for removal
    /// to every area; positions without a node are skipped. With validate, the touched areas are
    /// queued for the next ValidateAreas instead of checked now.
    /// </summary>
    public static void ResetArea(Vector3[] positions, bool validate = true)
    {
        ValidateAreas();

        List<PersonNode> nodeList = new List<PersonNode>(positions.Length);
        for (int i = 0; i < positions.Length; i++)
        {
            if (!GridManager.TryGetPersonNodeFromPosition(positions[i], out PersonNode node))
            {
                continue;
            }

            nodeList.Add(node);
            setAreaNbr(node, 0);
        }

        if (validate) AddAreasToValidate(RemoveAreaPosition(nodeList.ToArray()));
        else RemoveAreaPosition(nodeList.ToArray());
    }
    /// <summary>
    /// Removes one node from its area and queues that area for ValidateAreas; the node's number is
    /// zeroed even when no area was found.
    /// </summary>
    public static void QueueResetArea(Vector3 position) 
    {
        if (GridManager.TryGetPersonNodeFromPosition(position, out PersonNode node))
        {
            if (TryGetArea(getAreaNbr(node), out T currentArea))
            {
                currentArea.RemoveNode(node);
                if (!areasToValidate.Contains(currentArea))
                {
                    areasToValidate.Add(currentArea);
                }
            }
            setAreaNbr(node, 0);
        }
    }
    public static void ResetArea(PersonNode[] nodes, bool validate = true)
    {
        ValidateAreas();

        for (int i = 0; i < nodes.Length; i++)
        {
            setAreaNbr(nodes[i], 0);
        }

        if (validate) AddAreasToValidate(RemoveAreaPosition(nodes));
        else RemoveAreaPosition(nodes);
    }

    /// <summary>
    /// Called at the start of each flood so visited marks and results from an earlier flood don't
    /// carry over.
    /// </summary>
    private static void ClearLists()
    {
        closedSet.Clear();
        openSet.Clear();
        result.Clear();
        checkedNodes.Clear();
    }

    /// <summary>
    /// Forgets every area and the pending queue without calling OnAreaRemove or zeroing the numbers
    /// stored on nodes.
    /// </summary>
    public static void ClearAreas()
    {
        areasByID.Clear();
        areasList.Clear();
        areasToValidate.Clear();
    }

    public static void ClearAllAreaObjects()
    {
        for (int i = 0; i < areasList.Count; i++)
        {
            areasList[i]?.ClearAllObjects();
        }
    }
}
