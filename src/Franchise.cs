using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Franchise object, should it be needed. Also used for the randomization of places.
/// </summary>
[System.Serializable]
public class Franchise : Business
{
    /// <summary>
    /// Type of franchise. This can be used for typing.
    /// </summary>
    public string franchiseType;

    /// <summary>
    /// Required sqr meter area for this franchise to appear. It is a hard requirement so
    /// if it is unfulfilled, the building must grow (feature not added yet)
    /// or the franchise will not choose that building.
    /// </summary>
    public float reqSqrMeterArea;

    /// <summary>
    /// Text representation of the products sold by this franchise, separated by a comma.
    /// </summary>
    public string[] products;

    /// <summary>
    /// List of potential items a franchise needs to certain buildings to exist.
    /// If building has all of the items, boost the odds of appearing.
    /// </summary>
    public ItemRequirement[] itemRequirements;
}
