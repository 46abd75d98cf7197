/*
 * Keeps the nodes of one international-zone area together with its passport desks, split into
 * entrances and exits by travel direction. Each node stores its list index and area number here
 * before it is also handed to the base Add.
 */
using System.Collections.Generic;
using Nodes;

[System.Serializable]
public class InternationalArea : Area
{
    private readonly List<PassportDeskController> passportCheckpointsEntrances;
    private readonly List<PassportDeskController> passportCheckpointsExits;
    
    public override string AreaPrefix => LocalizationManager.GetGenericKeyFromEnum<string>(Enums.SpecificZoneType.InternationalZone.ToString(), true);
    
    public int PassportCheckpointEntrancesCount => passportCheckpointsEntrances.Count;
    public int PassportCheckpointExitsCount => passportCheckpointsExits.Count;

    public InternationalArea(int nbr) : base(nbr)
    {
        passportCheckpointsEntrances = new List<PassportDeskController>();
        passportCheckpointsExits = new List<PassportDeskController>();    
    }

    /// <summary>
    /// Unlike the generic and terminal areas, this also passes the node to base.Add after its own
    /// bookkeeping.
    /// </summary>
    public override void Add(PersonNode node)
    {
        if (!nodesSet.Contains(node))
        {
            node.internationalIndex = nodes.Add(node);
            nodesSet.Add(node);
            node.internationalZoneAreaNbr = nbr;
            base.Add(node);
        }
    }

    public override bool RemoveNode(PersonNode node)
    {
        if (nodesSet.Contains(node))
        {
            nodes.Remove(node.internationalIndex);
            nodesSet.Remove(node);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Departure desks count as entrances and every other direction as exits.
    /// RemovePassportCheckpoint sorts the same way, so a desk whose direction changes after it is
    /// added is looked for in the other list.
    /// </summary>
    public void AddPassportCheckpoint(PassportDeskController passportCheckpoint)
    {
        if (passportCheckpoint.passthroughDirection == Enums.TravelDirection.Departure)
        {
            passportCheckpointsEntrances.Add(passportCheckpoint);          
        }
        else
        {
            passportCheckpointsExits.Add(passportCheckpoint);  
        }
    }

    public void RemovePassportCheckpoint(PassportDeskController passportCheckpoint)
    {
        if (passportCheckpoint.passthroughDirection == Enums.TravelDirection.Departure)
        {
            passportCheckpointsEntrances.Remove(passportCheckpoint);          
        }
        else
        {
            passportCheckpointsExits.Remove(passportCheckpoint);  
        }
    }
    
    /// <summary>
    /// Empties both desk lists but leaves the nodes in place.
    /// </summary>
    public override void ClearAllObjects()
    {
        passportCheckpointsEntrances.Clear();
        passportCheckpointsExits.Clear();
    }
}
