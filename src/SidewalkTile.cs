/*
 * Sidewalk floor tile that turns the person-grid node beneath it from global zone to open zone,
 * resets that position to global zone when removed, and keeps a static count of sidewalks.
 */
using UnityEngine;

public class SidewalkTile : Tile, ITileable, ISnapable, IFloor, IShowOnFloor, ITileType, IPlanable, IWLayer, ICostable, IOperationCostable, IIndexable, IIndexWrapper
{
	public SidewalkTile(Vector3 position, bool isPlanned) : base(position, isPlanned)
	{
		this.Position = position;
		// While a save is loading the tile skips UpdateTile; after loading completes it applies
		// the zone change at once.
		if (SaveLoadGameDataController.loadComplete)
		{
			this.UpdateTile();
		}
		TiledObjectsManager.sidewalkCount++;
	}

	public override void UpdateTile()
	{
		if (this.IsPlanned)
		{
			return;
		}
		Nodes.PersonNode personNode;
		if (GridManager.TryGetPersonNodeFromPosition(this.Position, out personNode, true))
		{
			// Only global-zone nodes change, so a secure or other zone under the tile is kept.
			if (personNode.GenericZoneType == Enums.GenericZoneType.GlobalZone)
			{
				personNode.GenericZoneType = Enums.GenericZoneType.OpenZone;
			}
		}
	}

	public override void Remove()
	{
		base.Remove();
		SingletonNonDestroy<GridController>.Instance.SetGenericZoneTypeAtPosition(this.Position, Enums.GenericZoneType.GlobalZone);
		TiledObjectsManager.sidewalkCount--;
		Utils.ClampMin(TiledObjectsManager.sidewalkCount, 0);
		// Removal schedules a secure-zone tile merge so neighbouring tiles regroup.
		TileMerger.SetSchedueledMergeStatus(Enums.TileType.SecureZone, true);
	}

	public override Enums.TileType TileType
	{
		get
		{
			return Enums.TileType.Sidewalk;
		}
	}

	public Sprite Sprite
	{
		get
		{
			return SingletonNonDestroy<DataPlaceholderMaterials>.Instance.sideWalkTile;
		}
	}

	public Material Material
	{
		get
		{
			return SingletonNonDestroy<DataPlaceholderMaterials>.Instance.allFloors;
		}
	}

	public override bool AffectsArea
	{
		get
		{
			return true;
		}
	}
}
