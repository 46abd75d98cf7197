/*
 * Defines a decorative floor tile that reports itself as tarmac, snaps to a 4-unit grid and takes
 * its sprite from its quality byte. Two tiles only count as the same variation when their
 * qualities match.
 */
using UnityEngine;

public class DecorationTile : Tile, ITileable, ISnapable, IFloor, IShowOnFloor, ITileType, IPlanable, IWLayer, ICostable, IOperationCostable, IIndexable, IIndexWrapper
{
    public override Enums.TileType TileType
    {
        get { return Enums.TileType.Tarmac; }
    }

    public Sprite Sprite
    {
        get
        {
            // Quality 0 gives the vintage concrete sprite, 1 gives asphalt and 2 gives concrete;
            // any other value falls back to asphalt.
            switch (Quality)
            {
                case 0:
                    return DataPlaceholderMaterials.Instance.concreteSpriteVintageNoBanner;
                case 1:
                    return DataPlaceholderMaterials.Instance.asphaltSprite;
                case 2:
                    return DataPlaceholderMaterials.Instance.concreteSprite;
                default:
                    return DataPlaceholderMaterials.Instance.asphaltSprite;
            }
        }
    }
    
    public Material Material
    {
        get { return DataPlaceholderMaterials.Instance.allFloors; }
    }
    
    public override float SnapSize
    {
        get { return 4; }
    }
    
    
    #region System methods

    public DecorationTile(Vector3 position, bool isPlanned, byte quality) : base(position, isPlanned)
    {
        // Quality is stored as given, and the Sprite switch and CompareVariations both read it.
        Quality = quality;
    }
    
    #endregion

    /// <summary>
    /// Base comparison plus equal quality, so an asphalt tile (1) does not match a concrete tile
    /// (2).
    /// </summary>
    public override bool CompareVariations(ITileable other)
    {
        return base.CompareVariations(other) && other.Quality == Quality;
    }
}
