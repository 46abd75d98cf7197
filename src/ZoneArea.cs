/*
 * A secure-zone Area that tracks person nodes plus the security stations, passport desks and
 * security exits inside it. Add stores the index returned by the node collection in the node's
 * secureIndex and stamps the zone number on the node. RemoveNode relies on that index, so a node
 * must be added through Add before it can be removed.
 */
using System.Runtime.CompilerServices;
using System;
using System.Collections.Generic;
using Unity.Mathematics;
using System.Diagnostics.Contracts;
using UnityEngine;

[Serializable]
public class ZoneArea : Area
{
    #region get / set

    private readonly List<SecurityStationController> securityCheckpoints;
    private readonly List<PassportDeskController> passportCheckpoints;
    private readonly List<SecurityAreaExitController> securityExits;

    public override string AreaPrefix => LocalizationManager.GetGenericKeyFromEnum<string>(Enums.GenericZoneType.SecureZone.ToString(), true);

    /// <summary>
    /// Passport desks do not count towards accessibility; only security checkpoints and exits do.
    /// </summary>
    public bool IsAccessible => SecurityCheckpointCount > 0 || SecurityExitCount > 0;

    public int SecurityCheckpointCount => securityCheckpoints.Count;

    public int PassportCheckpointCount => passportCheckpoints.Count;

    public int SecurityExitCount => securityExits.Count;

    #endregion

    public ZoneArea(int nbr) : base(nbr)
    {
        securityCheckpoints = new List<SecurityStationController>();
        passportCheckpoints = new List<PassportDeskController>();
        securityExits = new List<SecurityAreaExitController>();
    }

    public override void Add(Nodes.PersonNode node)
    {
        if (!ContainsNode(node))
        {
            node.secureIndex = nodes.Add(node);
            nodesSet.Add(node);
            node.zoneAreaNbr = nbr;
        }
    }

    public override bool RemoveNode(Nodes.PersonNode node)
    {
        if (nodesSet.Contains(node))
        {
            nodes.Remove(node.secureIndex);
            nodesSet.Remove(node);
            return true;
        }
        return false;
    }

    public void AddSecurityCheckpoint(SecurityStationController securityCheckpoint)
    {
        securityCheckpoints.Add(securityCheckpoint);
    }

    public void RemoveSecurityCheckpoint(SecurityStationController securityCheckpoint)
    {
        securityCheckpoints.Remove(securityCheckpoint);
    }

    public void AddPassportCheckpoint(PassportDeskController passportCheckpoint)
    {
        passportCheckpoints.Add(passportCheckpoint);
    }

    public void RemovePassportCheckpoint(PassportDeskController passportCheckpoint)
    {
        passportCheckpoints.Remove(passportCheckpoint);
    }

    public void AddSecurityExit(SecurityAreaExitController securityExit)
    {
        securityExits.Add(securityExit);
    }

    public void RemoveSecurityExit(SecurityAreaExitController securityExit)
    {
        securityExits.Remove(securityExit);
    }

    public override void ClearAllObjects()
    {
        securityCheckpoints.Clear();
        passportCheckpoints.Clear();
        securityExits.Clear();
    }
}
