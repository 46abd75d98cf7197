using System;
using UnityEngine;

/// <summary>
/// A person path request. A first request gives positions (startPos, targetPos); the retries the
/// manager sends for adjacent areas and full searches give the nodes found on the first try and,
/// for a full search, the areas and the floor transitions reachable from the start.
/// </summary>
public struct PathRequestPerson
{
    public Vector3 startPos;
    public Vector3 targetPos;
    public Nodes.PersonNode startNode;
    public Nodes.PersonNode targetNode;
    public Action<Nodes.PersonNode[], bool> callback;
    public PersonPermissions permissions;
    public Enums.PathFindingType pathFindingType;
    public Action<string> log;
    public float randomA;
    public float randomB;
    public GenericArea startArea;
    public GenericArea targetArea;
    public FloorTransitionData[] reachableTransitionsFromStart;
}
