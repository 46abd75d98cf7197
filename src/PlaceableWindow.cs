/*
 * Makes a window piece that sits in a wall. Once placed, it clears the wall tiles along its border
 * and attaches two wall builders at its connector transforms. It also removes secure and
 * international zone markings that the border touched. ChangeToPlaced does the tile, zone and area
 * clean-up only for fresh placements, not for objects spawned from serialized data, and then hands
 * over to the base placement. Remove drops both wall builders before the base removal.
 */
using System.Collections.Generic;
using static Enums;
using UnityEngine;

public class PlaceableWindow : PlaceableItem
{
	public override bool DisplayPriceText
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Offers three sizes, all with medium quality and variation index 0, each with its own icon
	/// and localized label.
	/// </summary>
	public override Variation[] GetVariations()
	{
		return new Variation[]
		{
			new Variation(ThreeStepScale.Small, QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.smallWindowIcon, LocalizationManager.GetLocalizedValue("PlaceableStructure.cs.key.1")),
			new Variation(ThreeStepScale.Medium, QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.mediumWindowIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.3")),
			new Variation(ThreeStepScale.Large, QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.largeWindowIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.4"))
		};
	}

	public override void ChangeToPlaced(bool setFolder)
	{
		UnityEngine.Vector3[] allBorderPositions = GetAllBorderPositions();
		// Only for a fresh placement: the tileable at each border position is removed after that
		// position's W component is set to 1.
		if (!this.spawnFromSerializable)
		{
			for (int i = 0; i < allBorderPositions.Length; i++)
			{
				Singleton<TiledObjectsManager>.Instance.RemoveTileable(Utils.SetW(allBorderPositions[i], 1f), true);
			}
		}

		// Both builders are created on every path, so Remove can always release them. Each
		// connector position gets its Z set to the window's floor.
		this.wallBuilderA = Singleton<TileBuilderManager>.Instance.CreateWallBuilder(Utils.SetZ(wallConnectorA.position, (float)Floor), 1f);
		this.wallBuilderB = Singleton<TileBuilderManager>.Instance.CreateWallBuilder(Utils.SetZ(wallConnectorB.position, (float)Floor), 1f);
		if (!this.spawnFromSerializable)
		{
			Singleton<TileBuilderManager>.Instance.UpdateAllWalls();

			// Tracks whether any border node lost a zone marking, so the merges below run only
			// when needed.
			bool shouldMergeSecureZones = false;
			bool shouldMergeInternationalZones = false;

			for (int j = 0; j < allBorderPositions.Length; j++)
			{
				Nodes.PersonNode personNodeFromPosition = SingletonNonDestroy<GridController>.Instance.GetPersonNodeFromPosition(allBorderPositions[j]);
				if (personNodeFromPosition.GenericZoneType == GenericZoneType.SecureZone)
				{
					personNodeFromPosition.GenericZoneType = GenericZoneType.OpenZone;
					shouldMergeSecureZones = true;
				}
				if (personNodeFromPosition.SpecificZoneType == SpecificZoneType.InternationalZone)
				{
					personNodeFromPosition.SpecificZoneType = SpecificZoneType.None;
					shouldMergeInternationalZones = true;
				}
			}
			// All three area kinds are reset over the border first, and validated only after every
			// reset is done.
			AreaManager<GenericArea>.ResetArea(allBorderPositions, true);
			AreaManager<ZoneArea>.ResetArea(allBorderPositions, true);
			AreaManager<InternationalArea>.ResetArea(allBorderPositions, true);
			AreaManager<GenericArea>.ValidateAreas();
			AreaManager<InternationalArea>.ValidateAreas();
			AreaManager<ZoneArea>.ValidateAreas();

			if (shouldMergeInternationalZones)
			{
				TileMerger.MergeSpecificZones(SpecificZoneType.InternationalZone);
			}
			if (shouldMergeSecureZones)
			{
				TileMerger.SetSchedueledMergeStatus(TileType.SecureZone, true);
			}
		}
		// Base placement runs last, after walls, zones and areas are updated.
		base.ChangeToPlaced(setFolder);
	}

	public override void Remove()
	{
		Singleton<TileBuilderManager>.Instance.RemoveWallBuilder(this.wallBuilderA);
		Singleton<TileBuilderManager>.Instance.RemoveWallBuilder(this.wallBuilderB);
		base.Remove();
	}

	public Transform wallConnectorA;

	public Transform wallConnectorB;

	private WallBuilder wallBuilderA;

	private WallBuilder wallBuilderB;
}
