/*
 * Represents one terminal as a set of nodes plus the placed objects counted inside it. Adding a
 * node marks it as part of a terminal and stamps the terminal number, which TerminalAreaManager
 * uses to group nodes. The area subscribes to FloorManager when constructed, keeps the returned
 * index current through SwapIndex, and unsubscribes when the area is removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nodes;
using UnityEngine;

[Serializable]
public class TerminalArea : Area, IMultipleFloorToggler, IIndexable
{
    private readonly List<IAreaObject> areaObjects;
    public IndexWrapper floorManagerIndex;

    #region Accessors

    public override string AreaPrefix => LocalizationManager.GetLocalizedValue("buildbuttons-panel.key.terminal-header");
    public int AreaObjectsCount => areaObjects.Count;

    #endregion

    #region Constructor

    public TerminalArea(int nbr) : base(nbr)
    {
        areaObjects = new List<IAreaObject>();
        floorManagerIndex = FloorManager.Subscribe(this, true);
    }

    #endregion
    
    #region Functionality

    /// <summary>
    /// Counts objects whose runtime type is T or derives from it; TerminalAreaManager uses this for
    /// transit structures.
    /// </summary>
    public int GetCount<T>()
        where T : PlaceableObject
    {
        int count = 0;
        for (int i = 0; i < areaObjects.Count; i++)
        {
            if (areaObjects[i] is T)
            {
                count++;
            }
        }

        return count;
    }

    public override void Add(PersonNode node)
    {
        if (!nodesSet.Contains(node))
        {
            node.terminalIndex = nodes.Add(node);
            nodesSet.Add(node);
            node.TerminalNbr = nbr;
            node.isPartOfTerminal = true;
        }
    }

    public override bool RemoveNode(PersonNode node)
    {
        if (nodesSet.Contains(node))
        {
            nodes.Remove(node.terminalIndex);
            nodesSet.Remove(node);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Removal also drops the employees and vehicles of this terminal number. It clears the
    /// no-pathway notification under the same key TerminalManager builds, so a removed terminal
    /// leaves no stale warning.
    /// </summary>
    public override void OnAreaRemove()
    {
        AirportController.Instance.RemoveEmployeesFromTerminal(nbr);
        TrafficController.Instance.RemoveVehiclesFromTerminal(nbr);
        UIController.Instance.HighlightTerminalObjects();
        FloorManager.UnSubscribe(floorManagerIndex);
        
        NotificationController.Instance.RemoveNotificationBySituationReference(Enums.NotificationType.TerminalNoPathway, "Terminal" + nbr + "cannotConnect");
    }

    /// <summary>
    /// After the base merge, job tasks of each absorbed area number are reassigned to this area's
    /// number.
    /// </summary>
    public override void MergeInAreas<T>(List<T> areas, bool callOnAreaRemove = true)
    {
        base.MergeInAreas(areas, callOnAreaRemove);
        UIController.Instance.HighlightTerminalObjects();

        for (int i = 0; i < areas.Count; i++)
        {
            JobTaskController.Instance.UpdateJobTaskAgentTerminalAssignment(areas[i].nbr, nbr);
        }
    }

    /// <summary>
    /// Picks a random walkable node of the open zone or of the secure zone, scanning each node at
    /// most once from a random start; returns null if none fits.
    /// </summary>
    public PersonNode GetRandomWalkableNode()
    {
        // Example: with four nodes and a random start of 3, nodes 0, 1, 2 and 3 are tried in that
        // order.
        int numb = 0;
        int indexEffcien = nodes.Length;
        int secureIndex = nodes.GetRandomIndex();

        while (numb < indexEffcien)
        {
            numb++;
            secureIndex++;

            if (secureIndex >= indexEffcien)
            {
                secureIndex = 0;
            }

            if (nodes.array[secureIndex].isWalkable)
            {
                if (nodes.array[secureIndex].GenericZoneType == Enums.GenericZoneType.OpenZone ||
                    nodes.array[secureIndex].GenericZoneType == Enums.GenericZoneType.SecureZone)
                {
                    return nodes.array[secureIndex];
                }
            }
        }

        return null;
    }
    
    public void AddAreaObject(IAreaObject areaObject)
    {
        areaObjects.Add(areaObject);
    }
    
    public void RemoveAreaObject(IAreaObject areaObject)
    {
        areaObjects.Remove(areaObject);
    }
    
    public override void ClearAllObjects()
    {
        areaObjects.Clear();
    }

    /// <summary>
    /// The floor argument is ignored; any floor change just refreshes the terminal highlight.
    /// </summary>
    public void ShowHide(int floor)
    {
        UIController.Instance.HighlightTerminalObjects();
    }

    /// <summary>
    /// Updates the index only when the swap happened in the array this area is registered in,
    /// matched by ArrayID.
    /// </summary>
    public void SwapIndex(Guid arrayHashCode, int newIndex)
    {
        if (floorManagerIndex.ArrayID == arrayHashCode)
        {
            floorManagerIndex.Index = newIndex;
        }
    }
    #endregion
}
