/*
 * Holds the saved bags, tools and commodities lists; CreateFromJSON fills a new instance from a
 * JSON string through Unity's JsonUtility, matching JSON keys to the field names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Save file content of the assets (AssetData.json).
/// </summary>
[Serializable]
public class AssetWrapper
{
    public List<BagModel> bags = new List<BagModel>();
    public List<ToolModel> tools = new List<ToolModel>();
    public List<GoodsModel> commodities = new List<GoodsModel>();

    public int TotalObjectsCount { get => bags.Count + tools.Count + commodities.Count; }

    public static AssetWrapper CreateFromJSON(string jsonString)
    {
        return JsonUtility.FromJson<AssetWrapper>(jsonString);
    }
}
