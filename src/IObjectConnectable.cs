/*
 * Manages links to other objects by reference ID and connection type: query, check one link, add,
 * list and clear.
 */
using static Enums;
using System.Collections.Generic;
using UnityEngine;

public interface IObjectConnectable
{
    bool IsConnected(ConnectableObjectType connectableObjectType);
    bool ConnectionExists(string attemptedConnectionObjectReferenceID, ConnectableObjectType connectableObjectType);
    /// <summary>
    /// Tells whether a given connection type may hold more than one link.
    /// </summary>
    bool MultipleConnectionsPossible(ConnectableObjectType connectableObjectType);
    void ConnectObject(string connectedObjectReferenceID, ConnectableObjectType connectableObjetType);
    List<ConnectedObjectDataPackage> GetConnectedObjects();
    /// <summary>
    /// Clears by reference ID alone, with no connection type given.
    /// </summary>
    void ClearConnectedObjectConnection(string connectedObjectReferenceIDToRemove);
}
