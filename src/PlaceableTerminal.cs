/*
 * Places terminal floor blocks, which may be stacked on upper floors, and records that they exist.
 * IsLegalPosition checks the candidate floor and, for upper floors, also the ground level below
 * it. ChangeToPlaced marks the ground nodes underneath with hasTerminalAbove, and
 * PlaceableStructure.IsLegalPosition later reads that flag. Once built, the terminal marks the
 * objects inside its footprint as inside. AddTileToGrid writes one TerminalFloor tile per cell of
 * the snap-sized block and records the position in PlacementUtils.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlaceableTerminal : PlaceableStructure, IPlaceableObjectBuilderUpdate, ITileSource, ISnapable
{
	public Enums.TileType TileType => Enums.TileType.Floor;

	public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText)
	{
		var isLegalPosition = true;
		List<PlaceableObject> objectsInWorld =
			SingletonNonDestroy<GridController>.Instance.GetListOfAllObjectsFromVectors<PlaceableObject>(positionArray);

		// On upper floors, the objects at ground level are collected as well. This lets ground
		// structures flagged cannotBuiltBelowTerminal block a terminal above them.
		if (Floor > 0)
		{
			objectsInWorld.AddRange(SingletonNonDestroy<GridController>.Instance.GetListOfAllObjectsFromVectors<PlaceableObject>(positionArray.SetZ(0)));
		}

		for (var i = 0; i < objectsInWorld.Count; i++)
		{
			// A structure blocks the terminal if it is not vegetation and either forbids a
			// terminal above it or shares the terminal's floor.
			if (objectsInWorld[i] is PlaceableStructure placeableStructure &&
			    placeableStructure.structureType != Enums.StructureType.Vegetation &&
			    (placeableStructure.cannotBuiltBelowTerminal || placeableStructure.Floor == Floor))
			{
				isLegalPosition = false;
				break;
			}
		}

		// Z is set to the terminal's floor only after the overlap check, so the tile and world
		// checks look at the correct floor.
		positionArray = positionArray.SetZ(Floor);

		if (isLegalPosition)
		{
			isLegalPosition = IsLegalTiles(positionArray, out _);
		}

		if (isLegalPosition)
		{
			return IsLegalWorldPosition(positionArray, ref helperText);
		}

		helperText = LocalizationManager.GetLocalizedValue("PlaceableOutside.cs.key.11");
		return false;
	}

	public override void ChangeToPlaced(bool setFolder)
	{
		if (Floor > 0)
		{
			// These flags are set before the base placement runs, on every ground border position
			// under an elevated terminal.
			foreach (var zeroLevelPosition in boundary.GetAllBorderPositions(0))
			{
				GridManager.GetPersonNodeFromPosition(zeroLevelPosition).hasTerminalAbove = true;
			}
		}

		base.ChangeToPlaced(setFolder);
	}

	public override void ChangeToBuilt(bool activateOnBuild)
	{
		// isInside is set before the base build step, so the terminal itself counts as inside
		// during that step.
		isInside = true;
		base.ChangeToBuilt(activateOnBuild);

		// Every other object in the footprint is marked inside and its sprite materials are
		// refreshed.
		if (boundary != null)
		{
			var borderPositions = GetAllBorderPositions();
			var objectsInWorld = GridController.Instance.GetListOfAllObjectsFromVectors<PlaceableObject>(borderPositions);

			for (var i = 0; i < objectsInWorld.Count; i++)
			{
				if (objectsInWorld[i] == this)
				{
					continue;
				}

				objectsInWorld[i].isInside = true;
				objectsInWorld[i].UpdateSpriteMaterials(true);
			}
		}
	}

	public override bool CanBuildOnFloor(int floor)
	{
		// Floors at or below 0 are always allowed. A higher floor needs a tile on the floor below.
		// A planned tile there supports only a planned terminal, while a built tile supports any
		// terminal.
		if (floor <= 0)
		{
			return true;
		}

		if (TiledObjectsManager.Instance.TryGetTileable(Position.RoundVectorToInt().SetZ(floor - 1), out var tileable))
		{
			if (tileable.IsPlanned == false)
			{
				return true;
			}

			return IsPlanned;
		}

		return false;
	}

	public void UpdateBuilders(Vector2 startPos, Vector2 endPos)
	{
		TileBuilderManager.Instance.UpdateAllRoofs();
	}

	public void AddTileToGrid(Vector4 position)
	{
		// One TerminalFloor is added for each cell of the snap-sized block, not just the given
		// position.
		var fullTilePositions = GetBorderPositions(position);
		foreach (var pos in fullTilePositions)
		{
			TiledObjectsManager.Instance.AddTileable(new TerminalFloor(pos, IsPlanned, 6));
		}

		PlacementUtils.placedFloorVectorList.Add(position);
	}

	public Vector3[] GetBorderPositions(Vector3 position)
	{
		return TiledObjectsManager.GetFullGridPositions(position, (int)snapSize);
	}
}
