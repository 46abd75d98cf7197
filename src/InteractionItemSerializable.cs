/*
 * Copies the interaction item's point list into this serializable snapshot, then lets the
 * placeable base class capture the rest of the item's state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[Serializable]
public class InteractionItemSerializable : PlaceableItemSerializable
{
    public List<InteractionOccupancyData> interactionPoints;


    public void SetObjectForSerializer(InteractionItemModel interactionItem)
    {
        interactionPoints = interactionItem.interactionPoints.ToList();
        base.SetObjectForSerializer(interactionItem);
    }
}
