/*
 * Tile that can sit under a MergedTile parent, decides whether to merge, compares variations with
 * other tiles, and exposes sprite, material, color, sorting and position data.
 */
using UnityEngine;

public interface ITileable : ISnapable, IFloor, IShowOnFloor, ITileType, IPlanable, IWLayer, ICostable, IOperationCostable, IIndexable, IIndexWrapper
{
    /// <summary>
    /// Sets the parent that HasTileParent and Parent then report.
    /// </summary>
    void SetTileParent(MergedTile tile);
    void ResetTile();
    void UpdateTile();
    void Remove();
    bool CompareVariations(ITileable other);
    bool HasTileParent();
    bool ShouldMerge();

    MergedTile Parent { get; }
    Sprite Sprite { get; }
    Material Material { get; }
    Color Color { get; }
    /// <summary>
    /// A Vector4, the same type IBuildable and ITileSource.AddTileToGrid use for positions.
    /// </summary>
    Vector4 Position { get; }
    /// <summary>
    /// Settable here, while IQuality exposes quality as read-only.
    /// </summary>
    byte Quality { get; set; }
    int Layer { get; }
    int Rotation { get; }
    int SortingLayerID { get; }
    int SortingOrder { get; }
    float ZPosition { get; }
    bool AffectsArea { get; }
    bool ReverseSize { get; }
    bool IsConstructable { get; }
}
