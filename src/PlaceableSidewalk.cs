/*
 * Lets sidewalk tiles be placed and added to the tile grid. IsLegalPosition runs checks from
 * cheapest to broadest and stops at the first failure: overlapping structures, then tile legality,
 * then the general world-position test. AddTileToGrid and GetBorderPositions work on one cell at a
 * time.
 */
using UnityEngine;

public class PlaceableSidewalk : PlaceableStructure, ITileSource, ISnapable
{
	public Enums.TileType TileType => Enums.TileType.Sidewalk;

	public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText)
	{
		var objectsInWorld = GridController.Instance.GetListOfAllObjectsFromVectors<PlaceableObject>(positionArray);
		for (var i = 0; i < objectsInWorld.Count; i++)
		{
			// Only structures block here. Street lights, other sidewalks, windsocks, flood lights,
			// decorations and vegetation may share the cell; any other structure type rejects the
			// placement.
			if (objectsInWorld[i] is PlaceableStructure placeableStructure
			    && placeableStructure.structureType != Enums.StructureType.StreetLight
			    && placeableStructure.structureType != Enums.StructureType.SideWalk
			    && placeableStructure.structureType != Enums.StructureType.Windsock
			    && placeableStructure.structureType != Enums.StructureType.FloodLight
			    && placeableStructure.structureType != Enums.StructureType.AirportDecoration
			    && placeableStructure.structureType != Enums.StructureType.Vegetation)
			{
				helperText = LocalizationManager.GetLocalizedValue("PlaceableOutside.cs.key.11");
				return false;
			}
		}

		// The tile count from this call is discarded, because only the pass or fail result matters
		// here.
		if (IsLegalTiles(positionArray, out _) == false)
		{
			helperText = LocalizationManager.GetLocalizedValue("PlaceableOutside.cs.key.11");
			return false;
		}

		foreach (var pos in positionArray)
		{
			if (TiledObjectsManager.Instance.TryGetCenterTile(pos, out var tileable) &&
			    tileable.TileType != Enums.TileType.Sidewalk)
			{
				helperText = LocalizationManager.GetLocalizedValue("PlaceableOutside.cs.key.11");
			}
		}

		return IsLegalWorldPosition(positionArray, ref helperText);
	}

	public void AddTileToGrid(Vector4 position)
	{
		// The position is rounded to whole grid coordinates, so a sidewalk always occupies exactly
		// one integer cell.
		TiledObjectsManager.Instance.AddTileable(new SidewalkTile(position.RoundVectorToInt(), IsPlanned));
	}

	public Vector3[] GetBorderPositions(Vector3 position)
	{
		// A sidewalk covers only the position it is given, unlike terminal floors, which expand to
		// a full snap-sized block.
		return new Vector3[] { position };
	}
}
