/*
 * Validates road connectors by looking up road nodes through the traffic controller. A node is
 * accepted only if it is drivable and its road type matches, and RoadType.Both accepts any road
 * type. GetConnectedRoadType reports the road type of the first compatible node found under any
 * connector.
 */
using System;
using static Enums;
using Nodes;
using UnityEngine;

public class RoadConnectionValidator : ConnectionValidator<RoadNode>
{
    public RoadType roadType;

    public RoadConnectionValidator(RoadType roadType, Func<int> getFloor, params GameObject[] connectors) : base(
        Singleton<TrafficController>.Instance.GetNodeAtPosition, getFloor, connectors)
    {
        this.roadType = roadType;
    }

    public RoadConnectionValidator(RoadType roadType, Func<int> getFloor, Transform connectorRoot) : base(Singleton<TrafficController>.Instance.GetNodeAtPosition, getFloor, connectorRoot)
    {
        this.roadType = roadType;
    }

    protected override bool IsNodeCompatibile(Node node)
    {
        // Casts without a check, so every node passed in must be a RoadNode.
        return (roadType == RoadType.Both || (node as RoadNode).roadType == roadType) && !(node as RoadNode).nodeNonDrivable;
    }

    public RoadType GetConnectedRoadType()
    {
        for (int i = 0; i < connectors.Length; i++)
        {
            // Looks the node up on the current floor by replacing the connector's z with
            // getFloor().
            RoadNode _node = getNodeAtPosition(connectors[i].transform.position.SetZ(getFloor())); 
            if (_node != null && IsNodeCompatibile(_node))
            {
                return _node.roadType;
            }
        }

        // Returned when no connector sits on a compatible node, including when there are no
        // connectors.
        return RoadType.Unspecified;
    }
}
