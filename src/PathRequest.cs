/*
 * Request structs that carry a start node, a target node and a callback, which receives the found
 * path and a success flag. The conveyor-belt variant wraps the generic request for
 * ConveyorBeltNode.
 */
using System;
using UnityEngine;

public struct PathRequest<T> where T : Nodes.Node
{
    public T startNode;
    public T targetNode;
    public Action<T[], bool> callback;

    public PathRequest(T startNode, T targetNode, Action<T[], bool> callback)
    {
        this.startNode = startNode;
        this.targetNode = targetNode;
        this.callback = callback;
    }
}

public struct PathRequestConveyorBelt
{
    public PathRequest<Nodes.ConveyorBeltNode> pathRequest;

    public PathRequestConveyorBelt(Nodes.ConveyorBeltNode startNode, Nodes.ConveyorBeltNode targetNode, Action<Nodes.ConveyorBeltNode[], bool> callback)
    {
        this.pathRequest = new PathRequest<Nodes.ConveyorBeltNode>(startNode, targetNode, callback);
    }
}
