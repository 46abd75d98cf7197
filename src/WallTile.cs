/*
 * A terminal wall tile that always sits on W layer 1. Its look comes from a `WallBuilder` created
 * in the constructor: the sprite, rotation and size reversal all read the builder's piece type and
 * rotation. A built wall makes its cell unwalkable unless a buildable is at that position.
 * `Remove` refunds through the base class, makes the cell walkable again, drops the builder and
 * raises the manager's `shouldUpdateWalls` flag.
 */
using UnityEngine;

public class WallTile : Tile, ITileable, ISnapable, IFloor, IShowOnFloor, ITileType, IPlanable, IWLayer, ICostable, IOperationCostable, IIndexable, IIndexWrapper
{
    private readonly WallBuilder wallBuilder;

    public override Enums.TileType TileType => Enums.TileType.Wall;

    /// <summary>
    /// Straight pieces use a straight sprite rotated by the piece rotation. Every other piece type
    /// uses that type's generic terminal-wall sprite.
    /// </summary>
    public Sprite Sprite => wallBuilder.pieceType == Enums.BuilderPieceType.Straight ? SingletonNonDestroy<DataPlaceholderStructures>.Instance.GetRotatedStraightPiece(wallBuilder.pieceRotation, Enums.StructureType.TerminalWall) : SingletonNonDestroy<DataPlaceholderStructures>.Instance.GetGenericPieceTypeByStructure(wallBuilder.pieceType, Enums.StructureType.TerminalWall);

    public Material Material => SingletonNonDestroy<DataPlaceholderMaterials>.Instance.wallTile;

    public override bool AffectsArea => true;

    public override int WLayer => 1;

    public override int Rotation => wallBuilder.rotation;

    public override int SortingLayerID => SortingLayer.NameToID(Floor > 0 ? Utils.GetItemsLayer(Floor) : "Walls");

    public override float ZPosition => Floor > 0 ? FloorManager.TERMINAL_FLOOR_SHIFT : 0;

    /// <summary>
    /// A negative piece rotation reverses the tile's size.
    /// </summary>
    public override bool ReverseSize => wallBuilder.pieceRotation < 0;

    public WallTile(Vector4 position, bool isPlanned) : base(position, isPlanned)
    {
        wallBuilder = Singleton<TileBuilderManager>.Instance.CreateWallBuilder(position, SnapSize);

        // The person-grid update is skipped both while loading and during simulated construction.
        if (SaveLoadGameDataController.loadComplete && !Singleton<ConstructionController>.Instance.simulateConstruction)
            UpdateTile();
    }

    public override bool ShouldShowOnFloor(int floor)
    {
        return Floor == floor;
    }

    public override void UpdateTile()
    {
        // Planned walls, and cells holding a buildable at this position, keep their walkability.
        if (!IsPlanned && !Singleton<TiledObjectsManager>.Instance.ContainsBuildable(Position) && GridManager.TryGetPersonNodeFromPosition(Position, out Nodes.PersonNode personNode))
        {
            personNode.IsWalkable = false;
        }
    }

    public override bool CompareVariations(ITileable other)
    {
        // Besides the base checks, a merge needs the other tile to be a `WallTile` with the same
        // builder piece type and the same rotation.
        return base.CompareVariations(other) && other is WallTile otherWallTile && otherWallTile.wallBuilder.pieceType == wallBuilder.pieceType && other.Rotation == Rotation;
    }

    public override void Remove()
    {
        base.Remove();

        if (GridManager.TryGetPersonNodeFromPosition(Position, out Nodes.PersonNode personNode))
        {
            // Walkability is set to true even when `UpdateTile` had left it unchanged.
            personNode.IsWalkable = true;
        }

        Singleton<TileBuilderManager>.Instance.RemoveWallBuilder(wallBuilder);
        // The flag is raised after the builder is gone.
        Singleton<TileBuilderManager>.Instance.shouldUpdateWalls = true;
    }
}
