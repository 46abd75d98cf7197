/*
 * Serializable snapshot of a merged tile's type, quality, placement, size, floor, rotation and
 * planned flag. SnapSize is 4 for Tarmac and Taxiway tiles and 1 for every other type.
 */
using static Enums;
using System;
using UnityEngine;

[Serializable]
public class MergedTileSerializeable
{
    public TileType tileType;
    public byte quality;
    public Vector3 position;
    public Vector2 size;
    public int floor;
    public int rotation;
    public bool isPlanned;
    public int SnapSize
    {
        get
        {
            if (tileType == TileType.Tarmac || tileType == TileType.Taxiway)
            {
                return 4;
            }
            else
            {
                return 1;
            }
        }
    }
}
