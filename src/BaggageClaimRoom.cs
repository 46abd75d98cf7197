/*
 * Models a placed baggage claim room that links to one baggage bay by reference ID and checks that
 * its conveyor belts can carry bags in from that bay. Once placed, the room subscribes to the
 * connection manager. Its CheckConnections asks for a conveyor path from the bay's arrival node
 * into the room, and the result comes back through Callback, which sets connectedToBaggageBay and
 * shows or clears the not-connected notification. CheckConnections also chooses the belt node used
 * as the claim target. The linked bay ID is the state shared by all the connection methods, and it
 * is saved and loaded through BaggageClaimRoomSerializable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using TMPro;
using UnityEngine.Video;
using Nodes;

[System.Serializable]
public class BaggageClaimRoom : PlaceableRoom, IObjectConnectable, IConnectionObserver
{
    /// <summary>
    /// Belt node that bags are aimed at inside this room. CheckConnections chooses it when it is
    /// null or still sits at the world origin.
    /// </summary>
    public ConveyorBeltNode baggageClaimAreaConveyorBeltTargetNode;

    /// <summary>
    /// Reference ID of the single linked baggage bay; an empty string means no link. The connection
    /// methods read or write only this field.
    /// </summary>
    public string connectedCargoBayReferenceID = "";

    /// <summary>
    /// The room counts as usable only with at least three overground conveyor belts among its
    /// items. For example, two overground belts plus any number of belts of other node types still
    /// fail.
    /// </summary>
    public override bool RoomRequirementsMet()
    {
        return ItemsManager.GetListOfRoomItems<ConveyorBeltModel>(this, true, Enums.ItemType.ConveyorBelt).Where(b => b.NodeType == Enums.ConveyorBeltNodeType.OvergroundBelt).ToList().Count >= 3;
    }

    public override void ChangeToPlaced(bool activateOnBuild)
    {
        base.ChangeToPlaced(activateOnBuild);

        // Registering after placement lets the connection manager drive CheckConnections and the
        // IObjectConnectable calls for this room.
        ConnectionManager.Instance.SubscribeGenericConnectableObject(this);
    }

    public override void HighlightInteractors()
    {
        base.HighlightInteractors();
        // Highlights each transportable asset whose destination is this baggage claim area,
        // matched by this room's ReferenceID.
        MultipleSelectionHighlightContoller.Instance.CreateSelectionHighlighters(AirportController.Instance.GetAssetSelectionHighlighterDatas<TransportableAssetController>(AirportController.Instance.GetTransportableAssetReferenceIDListByDestionationTypeAndDestinationReferenceID(Enums.TransportableAssetTargetObjectType.BaggageClaimArea, this.ReferenceID)), Enums.InteractableObjectType.Asset, this, false);
    }

    public override void UnhighlightInteractors()
    {
        base.UnhighlightInteractors();
        // Deletes highlighters for the same asset ID list that HighlightInteractors builds, so the
        // two queries must stay in step.
        MultipleSelectionHighlightContoller.Instance.DeleteSelectionHighlighters(AirportController.Instance.GetTransportableAssetReferenceIDListByDestionationTypeAndDestinationReferenceID(Enums.TransportableAssetTargetObjectType.BaggageClaimArea, this.ReferenceID));
    }

    #region IObjectConnectable

    /// <summary>
    /// Only the BaggageBay type is handled. A link counts only while the stored ID still resolves
    /// to an existing object, so a removed bay reads as disconnected even before the ID is cleared.
    /// </summary>
    public bool IsConnected(Enums.ConnectableObjectType connectableObjectType)
    {
        if (connectableObjectType == Enums.ConnectableObjectType.BaggageBay)
        {
            return BuildingController.Instance.CheckIfObjectExists(this.connectedCargoBayReferenceID);
        }

        return false;
    }

    /// <summary>
    /// Uses an exact string match against the stored bay ID; other object types always return
    /// false.
    /// </summary>
    public bool ConnectionExists(string connectedObjectReferenceID, Enums.ConnectableObjectType connectableObjectType)
    {
        if (connectableObjectType == Enums.ConnectableObjectType.BaggageBay)
        {
            return connectedCargoBayReferenceID.Equals(connectedObjectReferenceID);
        }
        return false;
    }

    /// <summary>
    /// At most one bay link is kept, so ConnectObject overwrites the link rather than adding to it.
    /// </summary>
    public bool MultipleConnectionsPossible(Enums.ConnectableObjectType connectableObjectType)
    {
        return false;
    }

    /// <summary>
    /// Replaces any earlier bay link; calls with other object types are ignored.
    /// </summary>
    public void ConnectObject(string connectedObjectReferenceID, Enums.ConnectableObjectType connectableObjectType)
    {
        if (connectableObjectType == Enums.ConnectableObjectType.BaggageBay)
        {
            this.connectedCargoBayReferenceID = connectedObjectReferenceID;
        }
    }

    public List<ConnectedObjectDataPackage> GetConnectedObjects()
    {
        // Always returns exactly one package; when no bay is linked, that package carries the
        // empty ID.
        return new List<ConnectedObjectDataPackage>() { new ConnectedObjectDataPackage(Enums.ConnectableObjectType.BaggageBay, this.connectedCargoBayReferenceID) };
    }

    public void ClearConnectedObjectConnection(string connectedObjectReferenceIDToRemove)
    {
        // Clears the link only on a matching ID, so removing an unrelated object leaves the link
        // intact.
        if (connectedCargoBayReferenceID.Equals(connectedObjectReferenceIDToRemove))
        {
            connectedCargoBayReferenceID = "";
        }
    }

    #endregion

    #region IConnectionObserver

    public void CheckConnections()
    {
        // Unplaced or unbuilt rooms skip both the reachability test and the choice of target node.
        if (this.isPlaced == false || this.isBuilt == false)
        {
            return;
        }

        // Resolves the ID through BuildingController, so a stale ID whose bay is gone yields null
        // here.
        var connectedBaggageBay = GetConnectedBaggageBay();
        if (connectedBaggageBay != null)
        {
            // The search starts at the bay's arrival belt node and ends at a belt inside this
            // room; Callback handles the outcome.
            PerformConnectedBaggageBayReachabilityTest(connectedBaggageBay.GetAttachedConveyorBeltNode(Enums.ConveyorBeltNodeType.BaggageBayArrival));
        }
        else
        {
            // With no linked bay, any not-connected warning is removed rather than shown.
            NotificationController.Instance.RemoveNotification(Enums.NotificationType.ObjectNotConnected, this.ReferenceBytes);
        }

        // A target node at exactly the world origin is treated as unset, the same as null.
        if (this.baggageClaimAreaConveyorBeltTargetNode == null || this.baggageClaimAreaConveyorBeltTargetNode.worldPosition == Vector3.zero)
        {
            var allConveyorBeltsInRoom = ItemsManager.GetListOfRoomItems<ConveyorBeltModel>(Enums.ItemType.ConveyorBelt, false, this);

            var turnConveyors = new List<ConveyorBeltNode>();
            ConveyorBeltNode trueFrontNodeConveyor = null;

            for (int i = 0; i < allConveyorBeltsInRoom.Count; i++)
            {
                // Turn pieces among the overground belts are collected as preferred targets; all
                // other belts only feed the fallback.
                if (allConveyorBeltsInRoom[i].NodeType == Enums.ConveyorBeltNodeType.OvergroundBelt && allConveyorBeltsInRoom[i].ConveyorBeltNode.isTurn)
                {
                    turnConveyors.Add(allConveyorBeltsInRoom[i].ConveyorBeltNode);
                }
                else
                {
                    // The fallback keeps only the first non-turn overground belt that has a
                    // TrueFrontNode.
                    if (trueFrontNodeConveyor == null && allConveyorBeltsInRoom[i].NodeType == Enums.ConveyorBeltNodeType.OvergroundBelt
                        && allConveyorBeltsInRoom[i].ConveyorBeltNode.TrueFrontNode != null)
                    {
                        trueFrontNodeConveyor = allConveyorBeltsInRoom[i].ConveyorBeltNode;
                    }
                }
            }

            // Order of preference is a random turn belt, then the fallback. If neither exists, the
            // target stays unset and the search runs again on the next check.
            if (turnConveyors.Count > 0)
            {
                this.baggageClaimAreaConveyorBeltTargetNode = Utils.RandomItemInCollection(turnConveyors);
            }
            else
            {
                if (trueFrontNodeConveyor != null)
                {
                    this.baggageClaimAreaConveyorBeltTargetNode = trueFrontNodeConveyor;
                }
            }
        }
    }

    /// <summary>
    /// Collects every non-null overground belt in the room as a candidate end node, then asks the
    /// conveyor path service for a route from startNode to one of them chosen at random.
    /// </summary>
    private void PerformConnectedBaggageBayReachabilityTest(Nodes.ConveyorBeltNode startNode)
    {
        var allConveyorBeltsInRoom = ItemsManager.GetListOfRoomItems<ConveyorBeltModel>(Enums.ItemType.ConveyorBelt, false, this);

        List<ConveyorBeltNode> endNodes = new List<ConveyorBeltNode>();

        for (int i = 0; i < allConveyorBeltsInRoom.Count; i++)
        {
            if (allConveyorBeltsInRoom[i] != null && allConveyorBeltsInRoom[i].ConveyorBeltNode.conveyorBeltNodeType == Enums.ConveyorBeltNodeType.OvergroundBelt)
            {
                endNodes.Add(allConveyorBeltsInRoom[i].ConveyorBeltNode);
            }
        }

        var endNode = Utils.RandomItemInCollection(endNodes);

        if (endNodes.Count > 0)
        {
            PathRequestManagerConveyorBelt.Instance.RequestPath(startNode, endNode, Callback);
        }
        else
        {
            // With no overground belt to aim for, the result is reported as a failed empty path,
            // so the warning still appears.
            Callback(new ConveyorBeltNode[0], false);
        }
    }

    /// <summary>
    /// Only the success flag is used; the path itself is ignored. Failure spawns a world
    /// notification at the room's floor position keyed by ReferenceBytes, and success removes it.
    /// </summary>
    public void Callback(ConveyorBeltNode[] path, bool success)
    {
        this.connectedToBaggageBay = success;

        if (!connectedToBaggageBay)
        {
            NotificationController.Instance.SpawnWorldNotification(Enums.NotificationType.ObjectNotConnected, this.FloorPosition, false, this.ReferenceBytes, LocalizationManager.GetLocalizedValue("BaggageClaimRoom.cs.key.0"), this, null, false);
        }
        else
        {
            NotificationController.Instance.RemoveNotification(Enums.NotificationType.ObjectNotConnected, this.ReferenceBytes);
        }
    }

    /// <summary>
    /// True whenever the linked bay still exists; this does not look at the path result stored in
    /// connectedToBaggageBay.
    /// </summary>
    public bool IsConnectedToBaggageBay()
    {
        return GetConnectedBaggageBay() != null;
    }

    public CargoBayController GetConnectedBaggageBay()
    {
        return BuildingController.Instance.GetObjectByReferenceID<CargoBayController>(this.connectedCargoBayReferenceID);
    }

    #endregion

    /// <summary>
    /// Loads the base room data first, then the bay link. A non-empty connectedCargoBayReferenceID
    /// wins; otherwise connectedCargoBayReferenceIDNew is used, which is the field
    /// SetBaggageClaimRoomForSerializer writes.
    /// </summary>
    public void SetBaggageClaimRoomFromSerializer(BaggageClaimRoomSerializable baggageClaim)
    {
        this.SetPlaceableRoomFromSerializer(baggageClaim);

        if (string.IsNullOrEmpty(baggageClaim.connectedCargoBayReferenceID))
        {
            this.connectedCargoBayReferenceID = baggageClaim.connectedCargoBayReferenceIDNew;
        }
        else
        {
            this.connectedCargoBayReferenceID = baggageClaim.connectedCargoBayReferenceID;
        }
    }
}

[System.Serializable]
public class BaggageClaimRoomSerializable : PlaceableRoomSerializable
{
    /// <summary>
    /// Save-time copy of the linked bay ID; it is empty when the room has no link.
    /// </summary>
    public string connectedCargoBayReferenceIDNew = "";

    public void SetBaggageClaimRoomForSerializer(BaggageClaimRoom room)
    {
        this.SetPlaceableRoomForSerializer(room);
        // Saving writes the bay ID only to this field, which is why loading falls back to it.
        this.connectedCargoBayReferenceIDNew = room.connectedCargoBayReferenceID;
    }
}
