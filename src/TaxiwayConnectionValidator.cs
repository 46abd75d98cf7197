using System;
using static Enums;
using Nodes;
using UnityEngine;

/// <summary>
/// This custom connection validator makes the necessary checks to see if a gate can be placed or not by checking if the taxiway node connection type is either of two things and seeing if the gate should be placed.
/// </summary>
public class TaxiwayConnectionValidator : ConnectionValidator<TaxiwayNode>
{
    public StructureType structureType;

    public TaxiwayConnectionValidator(StructureType structureType, Func<int> getFloor, params GameObject[] connectors) : base(
        Singleton<TaxiwayController>.Instance.GetNodeAtPosition, getFloor, connectors)
    {
        this.structureType = structureType;
        // Gates may attach to taxiway nodes that are not activated.
        shouldBeActivated = false;
    }

    public TaxiwayConnectionValidator(StructureType structureType, Func<int> getFloor, Transform connectorRoot) : base(Singleton<TaxiwayController>.Instance.GetNodeAtPosition,
        getFloor, connectorRoot)
    {
        this.structureType = structureType;
        shouldBeActivated = false;
    }
    
    protected override bool IsNodeCompatibile(Node node)
    {
        // Compatible means the node's structureType equals the one given.
        return (node as TaxiwayNode).structureType == structureType;
    }

    public Vector3 GetFirstConnectorPosition()
    {
        // Fails when there are no connectors.
        return connectors[0].transform.position;
    }
}
