/*
 * Defines a flower bed grid tile whose quality byte indexes its sprite in the flower bed sprite
 * array. It cannot be constructed, and it matches other tiles only at the same quality.
 */
using UnityEngine;

public class FlowerBed : Tile, ITileable, ISnapable, IFloor, IShowOnFloor, ITileType, IPlanable, IWLayer, ICostable, IOperationCostable, IIndexable, IIndexWrapper
{
    public override Enums.TileType TileType
    {
        get { return Enums.TileType.FlowerBed; }
    }

    public Sprite Sprite
    {
        // Quality must be a valid index into flowerBedSprites.
        get { return DataPlaceholderStructures.Instance.flowerBedSprites[this.Quality]; }
    }

    public Material Material
    {
        get { return DataPlaceholderMaterials.Instance.externalSpritesMaterial; }
    }

    public override bool IsConstructable { get { return false; } }


    #region System methods

    public FlowerBed(Vector3 position, bool isPlanned, byte quality) : base(position, isPlanned)
    {
        Quality = quality;
    }

    #endregion

    /// <summary>
    /// Base comparison plus equal quality, so beds of different colours do not match.
    /// </summary>
    public override bool CompareVariations(ITileable other)
    {
        return base.CompareVariations(other) && other.Quality == Quality;
    }
}
