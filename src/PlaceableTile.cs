/*
 * Places tarmac-style ground tiles whose cost, sprite and tile data depend on quality.
 * IsLegalPosition allows overlaps only with a fixed set of outdoor structure types, then checks
 * the tiles and the world position. GetVariations and SetVariation work as a pair: quality Low is
 * the vintage concrete, Medium is asphalt and High is concrete.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlaceableTile : PlaceableOutside, ITileSource, ISnapable
{
	public Enums.TileType TileType => Enums.TileType.Tarmac;

	public override float ObjectCost
	{
		get
		{
			// For example, High quality costs 17.5 and Medium costs 15. Low falls back to the base
			// cost.
			return objectQuality switch
			{
				Enums.QualityType.Medium => 15,
				Enums.QualityType.High => 17.5f,
				_ => base.ObjectCost
			};
		}
	}

	public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText)
	{
		var isLegalPosition = true;
		List<PlaceableObject> objectsInWorld = GridController.Instance.GetListOfAllObjectsFromVectors<PlaceableObject>(positionArray);
		for (var i = 0; i < objectsInWorld.Count; i++)
		{
			// Any object that is not a structure blocks the tile. A structure blocks it unless its
			// type is in this list of outdoor structures that may sit on tarmac.
			if (!(objectsInWorld[i] is PlaceableStructure structure) ||
			    (structure.structureType != Enums.StructureType.ServiceVehicleParkingLot &&
			    structure.structureType != Enums.StructureType.FuelDepot &&
			    structure.structureType != Enums.StructureType.VehicleDepot &&
			    structure.structureType != Enums.StructureType.WeatherStation &&
			    structure.structureType != Enums.StructureType.Windsock &&
			    structure.structureType != Enums.StructureType.Vegetation &&
			    structure.structureType != Enums.StructureType.StreetLight &&
			    structure.structureType != Enums.StructureType.RadarTower &&
			    structure.structureType != Enums.StructureType.ATCTower &&
			    structure.structureType != Enums.StructureType.PAPI &&
			    structure.structureType != Enums.StructureType.FloodLight &&
			    structure.structureType != Enums.StructureType.Fence &&
			    structure.structureType != Enums.StructureType.BirdStrikePrevention &&
			    structure.structureType != Enums.StructureType.AttachableFuelTank &&
			    structure.structureType != Enums.StructureType.RunwayEntrance &&
			    structure.structureType != Enums.StructureType.AirportDecoration))
			{
				isLegalPosition = false;
				helperText = LocalizationManager.GetLocalizedValue("PlaceableOutside.cs.key.10");
				break;
			}
		}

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

	public override Variation[] GetVariations()
	{
		var list = new List<Variation>();
		// The vintage option needs the high variation to be unlocked and either of the two DLCs.
		// Asphalt is always offered.
		var vintageVariation = new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, DataPlaceholderMaterials.Instance.concreteSpriteVintage,
			LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.10"));
		var lowVariation = new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 0, DataPlaceholderMaterials.Instance.asphaltSprite,
			LocalizationManager.GetLocalizedValue("PlaceableStructure.cs.key.3"));
		var highVariation = new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.High, 1, DataPlaceholderMaterials.Instance.concreteSprite,
			LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.10"));

		// One unlock check controls both the vintage and the concrete entries. For example, when
		// it is unlocked and a DLC is owned, the list is vintage, asphalt, concrete. Without the
		// unlock, the list is only asphalt.
		var unlocked = ProgressionManager.Instance.IsStructureUnlocked(structureType, highVariation);
		if (unlocked && (DLCManager.OwnsVintageDLC || DLCManager.OwnsBeastsOfTheEastDLC))
		{
			list.Add(vintageVariation);
		}

		list.Add(lowVariation);

		if (unlocked)
		{
			list.Add(highVariation);
		}

		return list.ToArray();
	}

	public override void SetVariation(Enums.ThreeStepScale sizeType, Enums.QualityType qualityType, int variationIndex, bool invokedAtPlacement)
	{
		// The base call stores the variation first. The child named "Sprite" is then given the
		// sprite for the quality, which replaces whatever the base appearance set.
		base.SetVariation(sizeType, qualityType, variationIndex, invokedAtPlacement);

		var sr = transform.Find("Sprite").GetComponent<SpriteRenderer>();
		switch (qualityType)
		{
			case Enums.QualityType.Low:
				sr.sprite = DataPlaceholderMaterials.Instance.concreteSpriteVintageNoBanner;
				break;
			case Enums.QualityType.Medium:
				sr.sprite = DataPlaceholderMaterials.Instance.asphaltSprite;
				break;
			case Enums.QualityType.High:
				sr.sprite = DataPlaceholderMaterials.Instance.concreteSprite;
				break;
		}
	}

	public Vector3[] GetBorderPositions(Vector3 position)
	{
		return TiledObjectsManager.GetFullGridPositions(position, (int)snapSize);
	}

	public void AddTileToGrid(Vector4 position)
	{
		// The tile stores the object's Quality, so the grid tile carries the same variant that was
		// chosen.
		TiledObjectsManager.Instance.AddTileable(new DecorationTile(position, IsPlanned, Quality));
	}
}
