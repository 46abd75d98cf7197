using System;
using UnityEngine;

[Serializable]
public class InteractionOccupancyData : IComparable<InteractionOccupancyData>
{
    public bool isNotOccupiable = false;
    public string occupyingObjectReferenceID = "";

    public Enums.PersonType allowedPersonType;

    /// <summary>
    /// The Transform is not saved and has to be assigned again after loading.
    /// </summary>
    [NonSerialized]
    public Transform transform;
    // Which index this interaction point has in the list
    public int index;
    public int oppositeInteractionPointTransformIndex = -1;
    public bool hasBeenOccupied = false;
    public bool ignoreVerification = false;

    public string OccupyingObjectReferenceID { get => occupyingObjectReferenceID; set => occupyingObjectReferenceID = value; }

    #region IComparable  

    /// <summary>
    /// Returns 0 for the same index, otherwise orders by index ascending.
    /// </summary>
    public int CompareTo(InteractionOccupancyData other)
    {
        if (other.index != this.index)
            return this.index.CompareTo(other.index);
        else
            return 0;
    }

    public InteractionOccupancyData()
    {
    }

    #endregion
}
