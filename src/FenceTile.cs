/*
 * Represents one fence segment on the tile grid, backed by a FenceBuilder that supplies its piece
 * shape, rotations and sprite. The constructor registers the builder and counts the fence.
 * UpdateTile blocks walking on the node unless another buildable shares the position. Remove makes
 * the node walkable again, drops the builder and flags fences for a refresh.
 */
using UnityEngine;

public class FenceTile : Tile, ITileable, ISnapable, IFloor, IShowOnFloor, ITileType, IPlanable, IWLayer, ICostable, IOperationCostable, IIndexable, IIndexWrapper
{
    /// <summary>
    /// Created in the constructor and released in Remove; it is the source of the piece type and
    /// rotations.
    /// </summary>
    private readonly FenceBuilder fenceBuilder;
    
    public override Enums.TileType TileType
    {
        get { return Enums.TileType.Fence; }
    }

    public Sprite Sprite
    {
        get
        {
            // Straight pieces need a sprite chosen by rotation, while other piece types use one
            // sprite per type.
            if (this.fenceBuilder.pieceType == Enums.BuilderPieceType.Straight)
            {
                return DataPlaceholderStructures.Instance.GetRotatedStraightPiece(fenceBuilder.pieceRotation, Enums.StructureType.Fence);
            }
            else
            {
                return DataPlaceholderStructures.Instance.GetGenericPieceTypeByStructure(fenceBuilder.pieceType, Enums.StructureType.Fence);
            }
        }
    }
    
    public Material Material
    {
        get { return DataPlaceholderMaterials.Instance.externalSpritesMaterial; }
    }

    public override int Rotation
    {
        get
        {
            return this.fenceBuilder.rotation;
        }
    }

    public override bool ReverseSize
    {
        get
        {
            // A negative piece rotation flips the size axes.
            return this.fenceBuilder.pieceRotation < 0;
        }
    }
    
    #region System methods

    public FenceTile(Vector4 position, bool isPlanned) : base(position, isPlanned)
    {
        fenceBuilder = TileBuilderManager.Instance.CreateFenceBuilder(position);

        // The walkability update is skipped while a save is still loading or while construction is
        // only simulated.
        if (SaveLoadGameDataController.loadComplete && !ConstructionController.Instance.simulateConstruction)
        {
            UpdateTile();
        }

        // Counts each constructed fence tile, planned ones included; Remove decrements the count.
        TiledObjectsManager.fenceCount++;
    }

    public override void UpdateTile()
    {
        // A fence that shares its position with another buildable leaves the node's walkability
        // unchanged.
        if (!TiledObjectsManager.Instance.ContainsBuildable(Position))
        {
            Nodes.PersonNode node;
            if (GridManager.TryGetPersonNodeFromPosition((Vector3)Position, out node, true))
            {
                node.IsWalkable = false;
            }
        }
    }

    #endregion

    public override bool CompareVariations(ITileable other)
    {
        if (base.CompareVariations(other))
        {
            var otherFenceTile = other as FenceTile;
            // Matches only another FenceTile with the same piece type and rotation, so two
            // straight pieces at different rotations do not match.
            if (otherFenceTile != null && otherFenceTile.fenceBuilder.pieceType == fenceBuilder.pieceType)
            {
                return other.Rotation == Rotation;
            }
        }
        return false;
    }

    public override void Remove()
    {
        base.Remove();

        Nodes.PersonNode node;
        if (GridManager.TryGetPersonNodeFromPosition((Vector3)Position, out node, true))
        {
            node.IsWalkable = true;
        }

        TileBuilderManager.Instance.RemoveFenceBuilder(fenceBuilder);
        // Requests a fence refresh so that the remaining builders can be recomputed.
        TileBuilderManager.Instance.shouldUpdateFences = true;
        TiledObjectsManager.fenceCount--.ClampMin(0);
    }
}
