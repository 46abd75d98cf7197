/*
 * Places single-cell walls on a separate W layer and keeps zone areas consistent as walls appear
 * and disappear. IsLegalPosition rejects items underneath, unsuitable tiles and blocked stand
 * positions. UpdateBuilders runs during placement. Unless removal is under way, it removes secure
 * and international zoning from the cells the wall covers, then resets and revalidates the area
 * managers and schedules the zone merges. Remove resets the same areas before the base removal.
 */
using UnityEngine;

public class PlaceableWall : PlaceableStructure, ITileSource, ISnapable, IPlaceableObjectBuilderUpdate
{
	public Enums.TileType TileType => Enums.TileType.Wall;

	/// <summary>
	/// Layer 1 keeps wall tiles apart from floor tiles at the same cell, through
	/// GetBorderPositions.
	/// </summary>
	public override int WLayer => 1;

	public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText)
	{
		var objectsInWorld = GridController.Instance.GetListOfAllObjectsFromVectors<PlaceableObject>(positionArray);
		for (var i = 0; i < objectsInWorld.Count; i++)
		{
			if (objectsInWorld[i] is PlaceableItem)
			{
				helperText = LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.21");
				return false;
			}
		}

		// A true result from this call rejects the wall. Otherwise the count it returns is used
		// for the final check.
		if (IsLegalTiles(positionArray, out var legalTileCount, false))
		{
			helperText = LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.21");
			return false;
		}

		if (BuildingController.Instance.CheckBlockedStandPositions(positionArray) == false)
		{
			helperText = LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.99");
			return false;
		}

		// Every position must be counted as a legal tile. For example, 4 positions with 3 legal
		// tiles fails.
		return legalTileCount >= positionArray.Length;
	}

	public override void Remove()
	{
		// The areas under the wall are reset and revalidated before the base removal, so zones
		// that the wall had split can be recomputed.
		var borders = GetBorderPositions(FloorPosition);
		AreaManager<GenericArea>.ResetArea(borders);
		AreaManager<ZoneArea>.ResetArea(borders);
		AreaManager<InternationalArea>.ResetArea(borders);

		AreaManager<GenericArea>.ValidateAreas();
		AreaManager<InternationalArea>.ValidateAreas();
		AreaManager<ZoneArea>.ValidateAreas();

		base.Remove();
	}

	public void UpdateBuilders(Vector2 startPos, Vector2 endPos)
	{
		var structurePositions = Utils.GetAllPositionsBetweenPositions(startPos, endPos, Floor);
		// Holding Control or having demolition active is treated as removal. In that case the zone
		// flags on the nodes are left unchanged.
		var removeSchedule = PlayerInputController.Instance.IsHoldingDownControl() || DemolitionController.Instance.demolitionActive;
		var scheduleSecureResolve = false;
		var scheduleInternationalResolve = false;

		for (var i = 0; i < structurePositions.Length; i++)
		{
			if (!removeSchedule)
			{
				// Each covered node loses secure or international zoning. The flags below record
				// which merges are needed afterwards.
				var personNode = SingletonNonDestroy<GridController>.Instance.GetPersonNodeFromPosition(structurePositions[i]);
				if (personNode.GenericZoneType == Enums.GenericZoneType.SecureZone)
				{
					personNode.GenericZoneType = Enums.GenericZoneType.OpenZone;
					scheduleSecureResolve = true;
				}

				if (personNode.SpecificZoneType == Enums.SpecificZoneType.InternationalZone)
				{
					personNode.SpecificZoneType = Enums.SpecificZoneType.None;
					scheduleInternationalResolve = true;
				}
			}
		}

		AreaManager<GenericArea>.ResetArea(structurePositions);
		AreaManager<ZoneArea>.ResetArea(structurePositions);
		AreaManager<InternationalArea>.ResetArea(structurePositions);

		// On removal, the generic area is grown back into the freed positions. Otherwise the
		// existing areas are only revalidated.
		if (removeSchedule)
		{
			AreaManager<GenericArea>.UpdateZoneArea(structurePositions);
		}
		else
		{
			AreaManager<GenericArea>.ValidateAreas();
		}

		AreaManager<InternationalArea>.ValidateAreas();
		AreaManager<ZoneArea>.ValidateAreas();

		if (scheduleInternationalResolve)
		{
			TileMerger.MergeSpecificZones(Enums.SpecificZoneType.InternationalZone);
		}

		if (scheduleSecureResolve)
		{
			TileMerger.SetSchedueledMergeStatus(Enums.TileType.SecureZone, true);
		}

		// Wall visuals are rebuilt last, after the zone and area state has settled.
		TileBuilderManager.Instance.UpdateAllWalls();
	}

	public void AddTileToGrid(Vector4 position)
	{
		TiledObjectsManager.Instance.AddTileable(new WallTile(position.RoundVectorToInt(), IsPlanned));
	}

	public Vector3[] GetBorderPositions(Vector3 position)
	{
		return new Vector3[] { position.SetW(WLayer) };
	}
}
