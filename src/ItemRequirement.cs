using System;

/// <summary>
/// A number of items of one type that a room needs, e.g. cooking stations for a restaurant.
/// </summary>
[Serializable]
public class ItemRequirement
{
    public Enums.ItemType item;
    public int amount;
}
