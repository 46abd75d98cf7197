/*
 * Keeps construction orders in a serializable list, whose order is the work order, alongside a
 * runtime dictionary keyed by order reference for fast lookup. AddOrder and RemoveOrder update
 * both together. Lookups by object reference or by position scan the list and return the first
 * match, while lookup by order reference goes through the dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ConstructionSimulationData {
    public List<ConstructionOrder> orderQueue;
    [NonSerialized] public Dictionary<string, ConstructionOrder> orderSet;
    public int nbrOfDeployedContractors;
    public int nbrOfExpectedDeployedContractors;
    [NonSerialized] private readonly List<ConstructionOrder> tempConstructionOrderList = new List<ConstructionOrder>();
    /// <summary>
    /// Asks the AirportController for the live contractor count instead of reading the stored
    /// nbrOfDeployedContractors field.
    /// </summary>
    public int NbrOfDeployedContractors => Singleton<AirportController>.Instance.GetNumberOfContractorsInWorld();
    public int Count => orderQueue.Count;

    //Constructor
    public ConstructionSimulationData() {
        orderQueue = new List<ConstructionOrder>();
        orderSet = new Dictionary<string, ConstructionOrder>();
    }

    public ConstructionOrder GetOrderByObjectReference(string objectReference) {
        for (var i = 0; i < Count; i++) {
            if (orderQueue[i].IsPhysical && orderQueue[i].constructionObjectReferenceID.Equals(objectReference)) {
                return orderQueue[i];
            }
        }
        return null;
    }

    public ConstructionOrder GetNonPhysicalOrderByObjectPosition(Vector4 objectPosition) {
        for (var i = 0; i < Count; i++) {
            // Matches only orders with no object reference, comparing the build location exactly
            // on all four components.
            if (!orderQueue[i].IsPhysical && orderQueue[i].constructionLocation == objectPosition) {
                return orderQueue[i];
            }
        }

        return null;
    }

    public ConstructionOrder GetOrderByReference(string orderReference) {
        orderSet.TryGetValue(orderReference, out var constructionOrder);
        return constructionOrder;
    }

    public List<ConstructionOrder> GetOrdersByObjectReferenceID(string objectReferenceID) {
        // One list is reused for every call, so the returned list is emptied and refilled by the
        // next call; copy it if it must be kept.
        tempConstructionOrderList.Clear();

        if (!string.IsNullOrEmpty(objectReferenceID)) {
            for (int i = 0; i < orderQueue.Count; i++) {
                if (orderQueue[i] != null && !string.IsNullOrEmpty(orderQueue[i].constructionObjectReferenceID) && orderQueue[i].constructionObjectReferenceID.Equals(objectReferenceID)) {
                    tempConstructionOrderList.Add(orderQueue[i]);
                }
            }
        }
        return tempConstructionOrderList;
    }

    public int GetConstructionOrderQueueCount() {
        return orderQueue.Count;
    }

    public bool ContainsObject(string referenceID) {
        if (string.IsNullOrEmpty(referenceID)) {
            return false;
        }

        for (var i = 0; i < Count; i++) {
            if (orderQueue[i] != null && !string.IsNullOrEmpty(orderQueue[i].constructionObjectReferenceID) && orderQueue[i].constructionObjectReferenceID.Equals(referenceID)) {
                return true;
            }
        }
        return false;
    }

    public void AddOrder(ConstructionOrder constructionOrder, bool isPrio) {
        // Priority orders go to the front of the queue so they are reached first; all others are
        // appended at the end.
        if (isPrio) orderQueue.Insert(0, constructionOrder);
        else orderQueue.Add(constructionOrder);
        // Dictionary.Add throws on a reference ID already in the set, so the same order can only
        // be added once until it is removed.
        orderSet.Add(constructionOrder.constructionOrderReferenceID, constructionOrder);
    }

    public void RemoveOrder(ConstructionOrder constructionOrder) {
        if (constructionOrder != null) {
            // An order that was displaced at least once may have raised an object-not-reachable
            // notification for its object, and that notification is withdrawn before the order is
            // dropped.
            if (constructionOrder.displacedCounter > 0 && constructionOrder.InvestigateableObject != null) {
                Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectNotReachable, constructionOrder.InvestigateableObject.ReferenceBytes);
            }
            orderQueue.Remove(constructionOrder);
            orderSet.Remove(constructionOrder.constructionOrderReferenceID);
        }
    }

    /// <summary>
    /// Clears the list and the dictionary together so that scans and keyed lookups keep agreeing.
    /// </summary>
    public void ClearData() {
        orderQueue.Clear();
        orderSet.Clear();
    }
}
