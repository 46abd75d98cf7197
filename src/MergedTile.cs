/*
 * Draws a tiled sprite stretched to a given size, standing in for a merged group of tiles. SetTile
 * copies the appearance and metadata of a source ITileable and registers the tile with
 * FloorManager. Floor visibility is delegated to that source tile. SwapIndex lets the registries
 * update the stored slot when they move this tile. GetSerializable captures its state for saving.
 */
using System;
using static Enums;
using UnityEngine;

public class MergedTile : MonoBehaviour, IMultipleFloorObject, IFloor, IMultipleFloorToggler, IIndexable, IShowOnFloor, IPlanable, ITileType
{
    /// <summary>
    /// Set only by SetTile. ShowHide and ShouldShowOnFloor dereference it, so SetTile must be
    /// called before the first floor change.
    /// </summary>
    private IShowOnFloor parentObject;
    public SpriteRenderer spriteRenderer;
    
    public IndexWrapper floorManagerIndex;
    /// <summary>
    /// Matched in SwapIndex against the array Guid, the same way as floorManagerIndex.
    /// </summary>
    public IndexWrapper tileMergerIndex;

    public TileType TileType { get; set; }
    public byte Quality { get; set; }
    public int Floor { get; set; }
    public int Rotation { get; set; }
    /// <summary>
    /// Terminal zone tiles are excluded from saving. Every other tile type is serializable.
    /// </summary>
    public bool IsSerializable => TileType != TileType.TerminalZone;
    public Color Color => spriteRenderer.color;
    public bool IsPlanned { get; set; }

    /// <summary>
    /// The size sets the sprite renderer's drawn area, so one renderer covers the whole merged
    /// region in Tiled draw mode.
    /// </summary>
    public void SetTile(ITileable tile, Vector2 size)
    {
        spriteRenderer.sprite = tile.Sprite;
        spriteRenderer.material = tile.Material;
        spriteRenderer.color = tile.Color;
        spriteRenderer.drawMode = SpriteDrawMode.Tiled;
        spriteRenderer.tileMode = SpriteTileMode.Adaptive;
        // Fence tiles get an adaptive threshold of 1 and every other tile type gets 0.
        spriteRenderer.adaptiveModeThreshold = tile.TileType == TileType.Fence ? 1 : 0;
        spriteRenderer.sortingLayerID = tile.SortingLayerID;
        spriteRenderer.sortingOrder = tile.SortingOrder;
        spriteRenderer.size = size;
        Floor = tile.Floor;
        TileType = tile.TileType;
        Quality = tile.Quality;
        IsPlanned = tile.IsPlanned;
        Rotation = tile.Rotation;
        parentObject = tile;
        
        gameObject.layer = tile.Layer;

        // The returned index is kept so SwapIndex can follow this tile when FloorManager moves it
        // within its array.
        floorManagerIndex = FloorManager.Subscribe(this, true);
    }

    public void ShowHide(int floor)
    {
        spriteRenderer.enabled = ShouldShowOnFloor(floor);
    }

    public bool ShouldShowOnFloor(int floor)
    {
        return parentObject.ShouldShowOnFloor(floor);
    }

    public void SetColor(Color color)
    {
        spriteRenderer.color = color;
    }

    /// <summary>
    /// Only the index whose ArrayID matches is updated. If both shared a Guid, only
    /// floorManagerIndex would change.
    /// </summary>
    public void SwapIndex(Guid arrayHashCode, int newIndex)
    {
        if (floorManagerIndex.ArrayID == arrayHashCode)
        {
            floorManagerIndex.Index = newIndex;
        }
        else if (tileMergerIndex.ArrayID == arrayHashCode)
        {
            tileMergerIndex.Index = newIndex;
        }
    }

    /// <summary>
    /// Position comes from the transform and size from the renderer, so the snapshot reflects any
    /// later moves or resizes.
    /// </summary>
    public MergedTileSerializeable GetSerializable()
    {
        return new MergedTileSerializeable
        {
            tileType = TileType,
            position = transform.position,
            size = spriteRenderer.size,
            floor = Floor,
            quality = Quality,
            isPlanned = IsPlanned,
            rotation = Rotation
        };
    }
}
