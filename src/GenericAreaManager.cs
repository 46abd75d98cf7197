/*
 * Plugs generic-zone rules into the shared area manager by assigning its static callbacks, and
 * keeps one static list of every floor transition. Two nodes belong together when neither is a
 * global or restricted zone and both share the same generic zone type. Transitions are registered
 * and removed here and counted per area.
 */
using System.Collections.Generic;
using Nodes;
using UnityEngine;

public class GenericAreaManager : AreaManager<GenericArea>
{

    public static List<FloorTransitionData> allTransitionItems = new List<FloorTransitionData>();

    /// <summary>
    /// Clears the transition list, so call it before transitions are added, not after.
    /// </summary>
    public static void InitializeGenericManager()
    {
        nodesCompatible = NodesCompatible;
        getAreaNbr = GetAreaNbr;
        setAreaNbr = SetAreaNbr;
        isCorrectType = IsCorrectType;

        allTransitionItems.Clear();
    }

    private static bool NodesCompatible (PersonNode currentNode, PersonNode neighbourNode)
    {
        // Example: two open-zone nodes match, while an open and a secure node, or any restricted
        // node, do not.
        return IsCorrectType(currentNode) && IsCorrectType(neighbourNode) && currentNode.GenericZoneType == neighbourNode.GenericZoneType;
    }

    private static bool IsCorrectType (PersonNode node)
    {
        if (node == null)
        {
            return false;
        }

        if (node.GenericZoneType == Enums.GenericZoneType.GlobalZone)
        {
            return false;
        }

        if (node.GenericZoneType == Enums.GenericZoneType.RestrictedZone)
        {
            return false;
        }

        return true;
    }

    private static int GetAreaNbr (PersonNode currentNode)
    {
        return currentNode.areaNbr;
    }

    private static void SetAreaNbr (PersonNode currentNode, int areaNbr)
    {
        currentNode.areaNbr = areaNbr;
    }

    public static void AddTransitionItem(FloorTransitionData transitionData)
    {
        allTransitionItems.Add(transitionData);
    }

    public static void RemoveTransitionItem(FloorTransitionData transitionData)
    {
        allTransitionItems.Remove(transitionData);
    }

    /// <summary>
    /// RemoveTransitionItem removes the first item that Equals matches by object. This method
    /// instead compares references and removes only the last entry that is this very instance.
    /// </summary>
    public static void SpecialRemoveTransitionItem(FloorTransitionData transitionData)
    {
        for (int i = allTransitionItems.Count - 1; i >= 0; i--)
        {
            bool sameItem = allTransitionItems[i] == transitionData;

            if (sameItem)
            {
                allTransitionItems.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// Counts transitions that touch the area at pos, skipping stands, security checkpoints and
    /// null entries; returns 0 when no area is there.
    /// </summary>
    public static int GetTransitionItemCount(Vector3 pos)
    {
        GenericArea area;
        if ((area = GetArea(pos)) == null)
        {
            return 0;
        }

        int count = 0;
        for (int i = 0; i < allTransitionItems.Count; i++)
        {
            FloorTransitionData floorTransitionData = allTransitionItems[i];
            if (floorTransitionData != null)
            {
                if(!floorTransitionData.isStand && !floorTransitionData.isSecurityCheckpoint)
                {
                    if (floorTransitionData.ExistInArea(area))
                    {
                        count++;
                    }
                }
            }
        }

        return count;
    }
}
