using System;
using Nodes;
using UnityEngine;

/// <summary>
/// A structure counts as connected only if every connector sits on a compatible node.
/// </summary>
public class ConnectionValidator<T> where T : Node
{
    public bool IsConnected { get; protected set; }

    public GameObject[] connectors; //array of connectors, each connector will be used to detect any connectable roads.
    public bool shouldBeActivated = true; //most of the time, this will be true. However, in the special case of a gate, this will be false
    public Func<Vector3, T> getNodeAtPosition; //get the id of the node and check if it groups together with any other nodes passed through the function.
    public ObserverWrapper observerWrapper;
    public Func<int> getFloor;
    public Action<int> setType;

    public ConnectionValidator(Func<Vector3, T> getNodeAtPosition, Func<int> getFloor, params GameObject[] connectors)
    {
        this.getNodeAtPosition = getNodeAtPosition;
        this.connectors = connectors;
        this.getFloor = getFloor;
        if (connectors.Length == 0)
        {
            Debug.LogError("Connector validator must contain at least one connector");
        }
    }

    public ConnectionValidator(Func<Vector3, T> getNodeAtPosition, Func<int> getFloor, Transform connectorRoot)
    {
        this.getNodeAtPosition = getNodeAtPosition;
        this.getFloor = getFloor;
        connectors = new GameObject[connectorRoot.childCount];
        for (int i = 0; i < connectorRoot.childCount; i++)
        {
            connectors[i] = connectorRoot.GetChild(i).gameObject;
        }

        if (connectors.Length == 0)
        {
            Debug.LogError("Connector validator must contain at least one connector");
        }
    }

    public IObserverOnShowHide SubscribeToObserver()
    {
        observerWrapper = new ObserverWrapper
        {
            action = CheckIfConnected
        };

        return observerWrapper;
    }

    /// <summary>
    /// This function checks if a a road has at least one connection at which point it will NOT disable the visual connector but set a boolean to true to mark it should be built.
    /// It does so by going through all items in the connector array, check if node at the floor, the position of the connector exists and if its sconnectable.
    /// </summary>
    public void CheckIfConnected(bool shouldBeVisible = true)
    {
        // A new array is allocated on every call.
        bool[] booleans = new bool[connectors.Length];
        int[] types = new int[connectors.Length];
        for (int i = 0; i < connectors.Length; i++)
        {
            //Get node at a position and floor
            T _node = getNodeAtPosition(connectors[i].transform.position.SetZ(getFloor()));

            //if the node is not null
            bool _nodeIsFine = _node != null && IsNodeCompatibile(_node);
            
            // Nodes also have to be activated unless shouldBeActivated is off, as it is for
            // taxiways.
            booleans[i] = shouldBeActivated ? _nodeIsFine && _node.activated : _nodeIsFine;

            if (booleans[i])
            {
                types[i] = _node.NodeType;
            }
            
            // A connector's marker shows only while that connector is unconnected and visibility
            // is wanted.
            Utils.AttemptEnableDisableGameObject(connectors[i], !booleans[i] && shouldBeVisible);
        }

        bool _allHaveSameType = true;
        for (int i = 0; i < booleans.Length; i++)
        {
            if (!booleans[i])
            {
                IsConnected = false;
                return;
            }

            // Only neighbouring pairs are compared, so for example types 1,1,2 fails at the second
            // pair.
            if (_allHaveSameType && i < booleans.Length - 1 && types[i] != types[i + 1])
            {
                _allHaveSameType = false;
            }
        }

        // setType runs only when all connectors are connected and share one type.
        if (_allHaveSameType && setType != null)
        {
            setType(types[0]);
        }

        IsConnected = true;
    }

    protected virtual bool IsNodeCompatibile(Node node)
    {
        return true;
    }
}
