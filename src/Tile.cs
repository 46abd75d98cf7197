/*
 * The base for grid tiles. It holds a 4D position (x, y, floor in z, layer in w), a quality byte
 * and a planned flag. Virtual defaults let subclasses override sorting, layers, rotation and floor
 * visibility. Costs come from `TiledObjectsManager` and are scaled by quality. The merging helpers
 * track one `MergedTile` parent. `Remove` refunds built tiles, and the `IIndexable` members keep
 * the tile's slot in an indexed array.
 */
using UnityEngine;

public class Tile : IShowOnFloor
{
    public MergedTile Parent { get; private set; }

    public virtual Enums.TileType TileType { get; }

    /// <summary>
    /// Walls are charged the flat tile cost. Other types are scaled by `QualityModifier`; for
    /// example, a cost of 100 at quality 1 gives 150.
    /// </summary>
    public float ObjectCost => Singleton<TiledObjectsManager>.Instance.GetTileCost(TileType) * (TileType == Enums.TileType.Wall ? 1f : QualityModifier);

    public float OperationsCost => Singleton<TiledObjectsManager>.Instance.GetTileOperationCost(TileType, Quality);

    public Vector4 Position { get; set; }

    /// <summary>
    /// `Floor` is the truncated z of `Position`. Assigning to it has no effect, so change
    /// `Position` instead.
    /// </summary>
    public int Floor { get => (int)Position.z; set { } }

    public virtual byte Quality { get; set; }

    public virtual float ZPosition => 0;

    public virtual float SnapSize => 1;

    public virtual int SortingOrder => 0;

    public virtual int Layer => 0;

    public virtual int WLayer => 0;

    public virtual int Rotation => 0;

    public Color Color => Color.white;

    public virtual int SortingLayerID => SortingLayer.NameToID("Background");

    public bool IsPlanned { get; set; }

    public virtual bool ReverseSize => false;

    public virtual bool IsConstructable => true;

    public virtual bool AffectsArea => false;

    /// <summary>
    /// Quality 0 gives 1, 1 gives 1.5, and every higher value gives 2. Operations use the same
    /// steps but stop at 1.75.
    /// </summary>
    public float QualityModifier => Quality == 0 ? 1 : (Quality == 1 ? 1.5f : 2);
    public float OperationQualityModifier => Quality == 0 ? 1 : (Quality == 1 ? 1.5f : 1.75f);

    public Tile(Vector4 position, bool isPlanned)
    {
        // `WLayer` is virtual and read inside the base constructor, so a subclass override
        // (`WallTile` returns 1) decides w here. With `WLayer` 0 the w passed in is kept.
        Position = WLayer == 0 ? position : Utils.SetW(position, WLayer);
        IsPlanned = isPlanned;
    }

    /// <summary>
    /// Used primarily when merging tiles.
    /// </summary>
    public virtual bool CompareVariations(ITileable other)
    {
        return other.TileType == TileType && other.IsPlanned == IsPlanned;
    }

    /// <summary>
    /// Used primarily when merging tiles.
    /// </summary>
    public bool HasTileParent() => Parent != null;

    /// <summary>
    /// Used primarily when merging tiles.
    /// </summary>
    public void ResetTile() => Parent = null;

    /// <summary>
    /// Used primarily when merging tiles.
    /// </summary>
    public void SetTileParent(MergedTile abstractTile) => Parent = abstractTile;

    /// <summary>
    /// Used primarily when merging tiles.
    /// </summary>
    public virtual bool ShouldMerge() => !HasTileParent();

    public virtual void UpdateTile() { }
     
    public virtual void Remove()
    {
        // Planned tiles were never paid for, so only built tiles are refunded, using both object
        // and operation cost.
        if (!IsPlanned)
            Singleton<EconomyController>.Instance.CollectTiledRefund(ObjectCost, Position, OperationsCost);
    }

    /// <summary>
    /// By default a tile shows on its own floor. A ground-floor tile also shows on every upper
    /// floor but not in basements; for example, Floor 0 shows on 0, 1 and 2 but not on -1.
    /// </summary>
    public virtual bool ShouldShowOnFloor(int floor) => floor == Floor || (Floor == 0 && !(floor < 0));

    #region IIndexable

    public IndexWrapper IndexWrapper { get; set; }
    public void SwapIndex(System.Guid arrayHashCode, int newIndex)
    {
        // Swaps from other arrays are ignored. Only the array whose ID is stored in the wrapper
        // may move this tile's index.
        if (IndexWrapper.ArrayID.Equals(arrayHashCode))
        {
            // The index is changed on a local copy and written back through the setter, so the
            // property ends up holding the new value.
            var indexWrapper = IndexWrapper;
            indexWrapper.Index = newIndex;
            IndexWrapper = indexWrapper;
        }
    }

    #endregion
}
