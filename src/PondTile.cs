/*
 * Represents pond water as grid tiles. PondTileSource turns each placed position into a PondTile
 * and asks the builder manager to refresh all ponds. Each PondTile owns a wall builder whose piece
 * type and rotation pick its sprite. A built pond tile makes its person node unwalkable; removing
 * the tile restores walkability, drops the builder and flags ponds for an update.
 */
using static Enums;
using UnityEngine;

public class PondTile : Tile, ITileable, ISnapable, IFloor, IShowOnFloor, ITileType, IPlanable, IWLayer, ICostable, IOperationCostable, IIndexable, IIndexWrapper
{
	public override TileType TileType
	{
		get
		{
			return TileType.Pond;
		}
	}

	public Sprite Sprite
	{
		get
		{
			// Straight pieces need a sprite rotated by the builder's piece rotation; every other
			// piece type maps to a generic pond sprite.
			BuilderPieceType pieceType = this.pondBuilder.pieceType;
			if (pieceType == BuilderPieceType.Straight)
			{
				return SingletonNonDestroy<DataPlaceholderStructures>.Instance.GetRotatedStraightPiece(this.pondBuilder.pieceRotation, StructureType.Pond);
			}
			return SingletonNonDestroy<DataPlaceholderStructures>.Instance.GetGenericPieceTypeByStructure(this.pondBuilder.pieceType, StructureType.Pond);
		}
	}

	public Material Material
	{
		get
		{
			return SingletonNonDestroy<DataPlaceholderMaterials>.Instance.CurrentWaterTileMaterial;
		}
	}

	public override float ZPosition
	{
		get
		{
			return 0.002f;
		}
	}

	public override bool IsConstructable
	{
		get
		{
			return false;
		}
	}

	public override int Rotation
	{
		get
		{
			return this.pondBuilder.rotation;
		}
	}

	public override bool ReverseSize
	{
		get
		{
			// A negative piece rotation marks the size as reversed.
			return this.pondBuilder.pieceRotation < 0;
		}
	}

	public PondTile(Vector3 position, bool isPlanned) : base(position, isPlanned)
	{
		this.pondBuilder = Singleton<TileBuilderManager>.Instance.CreatePondBuilder(position, this.SnapSize);
		// The builder is created in every case, but the tile is only applied once loading is done
		// and construction isn't being simulated.
		if (SaveLoadGameDataController.loadComplete && !Singleton<ConstructionController>.Instance.simulateConstruction)
		{
			this.UpdateTile();
		}
	}

	public override bool ShouldShowOnFloor(int floor)
	{
		return floor >= 0;
	}

	public override void UpdateTile()
	{
		// Planned tiles leave the node walkable.
		if (!this.IsPlanned)
		{
			Nodes.PersonNode personNode;
			if (GridManager.TryGetPersonNodeFromPosition(this.Position, out personNode, true))
			{
				personNode.isWalkable = false;
			}
		}
	}

	public override bool CompareVariations(ITileable other)
	{
		if (base.CompareVariations(other))
		{
			PondTile pondTile = other as PondTile;
			if (pondTile != null && pondTile.pondBuilder.pieceType == this.pondBuilder.pieceType)
			{
				// Tiles match only when the base check passes, the other is a pond with the same
				// piece type, and their rotations agree.
				return other.Rotation == this.Rotation;
			}
		}
		return false;
	}

	public override void Remove()
	{
		base.Remove();
		Nodes.PersonNode personNode;
		if (GridManager.TryGetPersonNodeFromPosition(this.Position, out personNode, true))
		{
			personNode.isWalkable = true;
		}
		Singleton<TileBuilderManager>.Instance.RemovePondBuilder(this.pondBuilder);
		// Flags ponds so the builder manager refreshes them after this builder is gone.
		Singleton<TileBuilderManager>.Instance.shouldUpdatePonds = true;
	}

	private readonly WallBuilder pondBuilder;
}

public class PondTileSource : PlaceableStructure, ITileSource
{
	public new TileType TileType
	{
		get
		{
			return TileType.Pond;
		}
	}

	public void AddTileToGrid(Vector4 position)
	{
		Singleton<TiledObjectsManager>.Instance.AddTileable(new PondTile((Vector3)Utils.RoundVectorToInt(position), this.IsPlanned));
	}

	public Vector3[] GetBorderPositions(Vector3 position)
	{
		return new Vector3[]
		{
			position
		};
	}

	/// <summary>
	/// Start and end are ignored; every pond is refreshed.
	/// </summary>
	public void UpdateBuilders(UnityEngine.Vector2 startPos, UnityEngine.Vector2 endPos)
	{
		Singleton<TileBuilderManager>.Instance.UpdateAllPonds();
	}
}
