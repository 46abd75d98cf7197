using System;

/// <summary>
/// One node-to-node leg of a person path search.
/// </summary>
public struct PathRequestDetailPerson
{
    public Nodes.PersonNode startNode;
    public Nodes.PersonNode targetNode;
    public PersonPermissions permissions;
    public Action<Nodes.PersonNode[], bool> callback;
}
