/*
 * Provides the shared behaviour for outdoor and building structures: naming, variation lists,
 * placement legality, lifecycle hooks and job requests. During placement, PrePlacement sets up the
 * sprite, variation and overlays, and IsLegalPosition gates each candidate position.
 * ChangeToPlaced, ChangeToBuilt and Remove then update the terrain, roads and earth patches around
 * the structure. Subclasses such as walls, terminals, sidewalks and tiles override IsLegalPosition
 * and add their own tile handling. The field structureManagerIndex ties the object to a slot in an
 * external array, which SwapIndex keeps in sync.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

/// <summary>
/// In Unity's scene view, clicking a child object selects this object instead.
/// </summary>
[SelectionBase]
public class PlaceableStructure : PlaceableObject, IComparable<PlaceableStructure>
{
	[Space, Header("--- PREFAB VALUES (PLS) ---")]
	public Enums.StructureType structureType;
	/// <summary>
	/// This field is read by CanBuildOnFloor, and it only matters for negative floors.
	/// </summary>
	public bool canBuildBelowGround;
	/// <summary>
	/// IsLegalPosition reads this for ground floor cells that have a terminal above.
	/// PlaceableTerminal's overlap check also reads it.
	/// </summary>
	public bool cannotBuiltBelowTerminal;
	/// <summary>
	/// When set, IsLegalPosition ignores overlapping structures of the same type, so dragging can
	/// lay one piece over another.
	/// </summary>
	public bool allowDragOnTop;
	/// <summary>
	/// SwapIndex compares this field's ArrayID and updates its Index.
	/// </summary>
	public IndexWrapper structureManagerIndex;

	public override string ObjectName
	{
		get { return base.ObjectName; }
		set
		{
			// An empty string asks for a generated name made from the type and its current count
			// in the world. For example, a RadarTower with a count of 3 becomes "RadarTower 3", or
			// "MediumRadarTower 3" when the size is included. The string is then passed through
			// ConvertEnumStringToReadableString. A null value throws, because Equals is called on
			// it.
			if (value.Equals(""))
			{
				var nbrOfType = BuildingController.Instance.GetNbrOfSpecificStructureTypesInWorld(structureType);
				if (skipSizeInName)
				{
					objectName = Utils.ConvertEnumStringToReadableString(structureType + " " + nbrOfType);
				}
				else
				{
					objectName = Utils.ConvertEnumStringToReadableString(objectSize + structureType.ToString() + " " + nbrOfType);
				}
			}
			else
			{
				objectName = value;
			}
		}
	}

	/// <summary>
	/// By default any service vehicle may park. Subclasses can narrow this.
	/// </summary>
	public virtual bool CanPark(ServiceVehicleController serviceVehicle)
	{
		return true;
	}

	/// <summary>
	/// This is the W component used for border positions. PlaceableWall overrides it to 1.
	/// </summary>
	public virtual int WLayer => 0;

	public bool AffectsArea => affectsAreas;

	public int SortingOrder => 0;

	public override bool DisplayPriceText
	{
		get
		{
			// ATC towers never display a price, whatever the base class decides.
			if (structureType == Enums.StructureType.ATCTower)
			{
				return false;
			}

			return base.DisplayPriceText;
		}
	}

	/// <summary>
	/// The result is built per type. Any locked variation is left out. ATC towers, tarmac and
	/// weather stations always start with one base entry. Radar towers start empty, so they can
	/// return an empty array. For example, an ATC tower with only the medium size unlocked yields
	/// [Small, Medium].
	/// </summary>
	public override Variation[] GetVariations()
	{
		List<Variation> list;
		if (structureType == Enums.StructureType.ATCTower)
		{
			list = new List<Variation>
			{
				new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, DataPlaceholderStructures.Instance.smallATCTowerIcon,
					LocalizationManager.GetLocalizedValue("PlaceableStructure.cs.key.1"))
			};
			var variation = new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Low, 0,
				DataPlaceholderStructures.Instance.smallATCTowerIcon, LocalizationManager.GetLocalizedValue("generic.key.medium"));
			if (ProgressionManager.Instance.IsStructureUnlocked(structureType, variation))
			{
				list.Add(variation);
			}

			variation = new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.Low, 0, DataPlaceholderStructures.Instance.largeATCTowerIcon,
				LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.4"));
			if (ProgressionManager.Instance.IsStructureUnlocked(structureType, variation))
			{
				list.Add(variation);
			}
		}
		else if (structureType == Enums.StructureType.RadarTower)
		{
			list = new List<Variation>();
			var variation = new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Low, 0, DataPlaceholderStructures.Instance.radarTowerIcon,
				LocalizationManager.GetLocalizedValue("generic.key.medium"));
			if (ProgressionManager.Instance.IsStructureUnlocked(structureType, variation))
			{
				list.Add(variation);
			}

			variation = new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.Low, 0, DataPlaceholderStructures.Instance.radarTowerIcon,
				LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.4"));
			if (ProgressionManager.Instance.IsStructureUnlocked(structureType, variation))
			{
				list.Add(variation);
			}
		}
		else if (structureType == Enums.StructureType.Tarmac)
		{
			list = new List<Variation>
			{
				new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, DataPlaceholderMaterials.Instance.asphaltSprite,
					LocalizationManager.GetLocalizedValue("PlaceableStructure.cs.key.3"))
			};
			var variation = new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.High, 1, DataPlaceholderMaterials.Instance.concreteSprite,
				LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.10"));
			if (ProgressionManager.Instance.IsStructureUnlocked(structureType, variation))
			{
				list.Add(variation);
			}
		}
		else if (structureType == Enums.StructureType.WeatherStation)
		{
			list = new List<Variation>
			{
				new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, DataPlaceholderStructures.Instance.smallWeatherStationIcon,
					LocalizationManager.GetLocalizedValue("generic.key.small"))
			};
			var variation = new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.Low, 0, DataPlaceholderStructures.Instance.largeWeatherStationIcon,
				LocalizationManager.GetLocalizedValue("generic.key.large"));
			if (ProgressionManager.Instance.IsStructureUnlocked(structureType, variation))
			{
				list.Add(variation);
			}
		}
		else
		{
			// Every other structure type returns null rather than an empty array, so callers must
			// check for null.
			return null;
		}

		return list.ToArray();
	}

	protected override void Awake()
	{
		base.Awake();

		// The null-conditional operator means that if there is no FolderController instance,
		// objectFolder is left null instead of throwing.
		objectFolder = FolderController.Instance?.GetFolder(structureType);
		objectType = Enums.ObjectType.Structure;
	}

	public override void PrePlacement(TemplateObject templateObject = null)
	{
		base.PrePlacement();
		name = structureType.ToString();

		ToggleSprite(true);
		if (hasOverlaySprite)
		{
			overlay.TogglePlacementOverlay(true);
			overlay.ToggleConstructionOverlay(false);
		}

		// Without a template, the variation chosen in the VariationsHandler is used. With a
		// template, its size, quality and variation are applied instead.
		if (templateObject == null)
		{
			SetVariation(VariationsHandler.CurrentVariationSizeType, VariationsHandler.CurrentVariationQualityType, VariationsHandler.currentVariationIndex, true);
		}
		else
		{
			SetVariation(templateObject.size, templateObject.quality, templateObject.variation, true);
		}

		// The first two overlay flags are on only for terminal walls. The fifth is on only for
		// taxiway nodes.
		UIController.Instance.SetupOverlays(structureType == Enums.StructureType.TerminalWall, structureType == Enums.StructureType.TerminalWall,
			false, false, structureType == Enums.StructureType.TaxiwayNode);
	}

	public override bool CanInitiatePlacement()
	{
		// Contractor transfer sites and delivery sites skip the base class's initiation check
		// completely.
		if (structureType == Enums.StructureType.ContractorTransferSite ||
		    structureType == Enums.StructureType.DeliverySite)
		{
			return true;
		}

		return base.CanInitiatePlacement();
	}

	/// <summary>
	/// Placement is checked in four stages, and each rejection sets helperText. The stages are
	/// overlapping objects, the tiles under each position, the terminal-above rule, and finally
	/// IsLegalWorldPosition.
	/// </summary>
	public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText)
	{
		var objectsInWorld = SingletonNonDestroy<GridController>.Instance.GetListOfAllObjectsFromVectors<PlaceableObject>(positionArray);
		for (var i = 0; i < objectsInWorld.Count; i++)
		{
			// An overlap is ignored in these cases: it is not a structure, it is this object, it
			// is the same type when allowDragOnTop is set, it is tarmac, it is vegetation under
			// non-vegetation, or it is the object being relocated. Any other structure rejects the
			// placement.
			if (!(objectsInWorld[i] is PlaceableStructure structure) ||
			    structure == this ||
			    (allowDragOnTop &&
			    structure.structureType == structureType) ||
			    structure.structureType == Enums.StructureType.Tarmac ||
			    (structure.structureType == Enums.StructureType.Vegetation && structureType != Enums.StructureType.Vegetation) ||
			    structure == BuildingController.Instance.relocatedObject)
			{
				continue;
			}

			helperText = LocalizationManager.GetLocalizedValue("PlaceableOutside.cs.key.11");
			return false;
		}

		foreach (var pos in positionArray)
		{
			// The exact tile is tried first, then the centre tile. Positions with neither are
			// free.
			if (TiledObjectsManager.Instance.TryGetTileable(pos, out var tileable) == false &&
			    TiledObjectsManager.Instance.TryGetCenterTile(pos, out tileable) == false)
			{
				continue;
			}

			// Pond, flower-bed and fence sources accept these cases: a tile of their own type,
			// tarmac, pond or flower beds, or a fence whose planned state matches the current
			// planning mode.
			if (this is ITileSource source &&
			    (source.TileType == Enums.TileType.Pond ||
			     source.TileType == Enums.TileType.FlowerBed ||
			     source.TileType == Enums.TileType.Fence))
			{
				if (source.TileType == tileable.TileType ||
				    source.TileType == Enums.TileType.None ||
				    (tileable.TileType == Enums.TileType.Fence &&
				     BuildingController.Instance.PlanningMode == tileable.IsPlanned) ||
				    tileable.TileType == Enums.TileType.Tarmac ||
				    tileable.TileType == Enums.TileType.Pond ||
				    tileable.TileType == Enums.TileType.FlowerBed)
				{
					continue;
				}

				helperText = LocalizationManager.GetLocalizedValue("PlaceableOutside.cs.key.11");
				return false;
			}

			// Every other structure may sit only on tarmac, pond or flower-bed tiles, or on a
			// fence in the same planning state. Any other tile rejects the placement.
			switch (tileable.TileType)
			{
				case Enums.TileType.Tarmac:
				case Enums.TileType.Pond:
				case Enums.TileType.FlowerBed:
					continue;
				case Enums.TileType.Fence when tileable.IsPlanned == BuildingController.Instance.PlanningMode:
					continue;
				default:
					helperText = LocalizationManager.GetLocalizedValue("PlaceableOutside.cs.key.11");
					return false;
			}
		}

		if (cannotBuiltBelowTerminal)
		{
			// The border is checked on this structure's own floor. A grid node flagged by a
			// terminal placed above blocks the placement.
			foreach (var pos in boundary.GetAllBorderPositions(Floor))
			{
				if (GridManager.TryGetGridReferenceFromPosition(pos, out var gridRef, false) &&
				    gridRef.personNode.hasTerminalAbove)
				{
					helperText = LocalizationManager.GetLocalizedValue("PlaceableStructure.cs.key.terminal-above");
					return false;
				}
			}
		}

		return IsLegalWorldPosition(positionArray, ref helperText);
	}

	public override void ChangeToPlaced(bool setFolder)
	{
		// Terrain objects under the footprint are cleared only for fresh placements, not for
		// objects restored from a save. Vegetation and terminal walls leave the terrain alone.
		if (spawnFromSerializable == false &&
		    structureType != Enums.StructureType.Vegetation &&
		    structureType != Enums.StructureType.TerminalWall)
		{
			EnvironmentController.Instance.AttemptRemoveTerrainObjects(GetAllBorderPositions());
		}

		base.ChangeToPlaced(setFolder);
	}

	public override void ChangeToBuilt(bool activateOnBuild)
	{
		base.ChangeToBuilt(activateOnBuild);

		// Road builders within twice the larger grid dimension are refreshed. For example, a 3×5
		// structure updates roads within 10 units of its position.
		if (affectsRoadNodes)
		{
			TrafficController.Instance.UpdateAllRoadNodes();
			BuildingController.Instance.UpdateBuildersByTypeAndWithinPos<RoadBuilder, PlaceableStructure>(
				BuildingController.Instance.GetDynamicArrayOfSpecificStructureType(Enums.StructureType.Road),
				transform.position, Math.Max(objectGridSize.x, objectGridSize.y) * 2);
		}
	}

	public override void Remove()
	{
		// Earth patches are left behind only when a built structure is removed. Vegetation,
		// terminal walls and taxiway nodes leave none.
		if (isBuilt &&
		    structureType != Enums.StructureType.Vegetation &&
		    structureType != Enums.StructureType.TerminalWall &&
		    structureType != Enums.StructureType.TaxiwayNode)
		{
			EnvironmentController.Instance.PlaceEarthPatches(FloorPosition, GetAdjustedObjectAreaSize(), true, Floor);
		}

		base.Remove();
	}

	public override bool CanBuildOnFloor(int floor)
	{
		// Floor 0 is always allowed. Negative floors need canBuildBelowGround, and positive floors
		// are never allowed. For example, floor -1 is allowed only when that flag is set.
		return floor == 0 || (floor < 0 && canBuildBelowGround);
	}

	public override bool ShouldShowOnFloor(int floor)
	{
		// On top of the base check, the structure shows on its own floor, and a non-negative
		// structure also shows on every non-negative floor. For example, a structure on floor 0
		// shows on floor 2, but one on floor -1 shows only on floor -1.
		return base.ShouldShowOnFloor(floor) && (Floor == floor || (Floor >= 0 && floor >= 0));
	}

	public override void SwapIndex(Guid arrayHashCode, int newIndex)
	{
		// Only the array that structureManagerIndex belongs to is handled here. Other arrays are
		// passed to the base class.
		if (structureManagerIndex.ArrayID == arrayHashCode)
		{
			structureManagerIndex.Index = newIndex;
		}
		else
		{
			base.SwapIndex(arrayHashCode, newIndex);
		}
	}

	public override void SetVariation(Enums.ThreeStepScale sizeType, Enums.QualityType qualityType, int variationIndex, bool invokedAtPlacement)
	{
		// Structures without variations keep their current size, quality and index.
		if (hasVariations == false)
		{
			return;
		}

		objectQuality = qualityType;
		objectSize = sizeType;
		this.variationIndex = variationIndex;
		SetObjectAppearance();
	}

	public override void SetObjectAppearance()
	{
		// When ignoreVariationSpriteSetting is set, the sprites are left as they are. A base
		// sprite is swapped only when the prefab requires one that matches.
		if (ignoreVariationSpriteSetting == false)
		{
			SetObjectVariationSprite(DataPlaceholderStructures.Instance.GetStructureVariationSprite(structureType, objectSize, objectQuality, variationIndex));
			if (requiresMatchingBaseSprite)
			{
				SetObjectBaseSprite(DataPlaceholderStructures.Instance.GetStructureBaseSprite(structureType, objectSize, objectQuality, variationIndex));
			}
		}
	}

	public override void UpdateObjectCleanliness()
	{
		base.UpdateObjectCleanliness();
		// A cleaning job is requested only after the base update finds the structure filthy.
		if (IsFilthy())
		{
			JobTaskRequestManager.RequestObjectCleaning(ReferenceID, GetEmployeeAccessPoint());
		}
	}

	public override void UpdateObjectFunctionality()
	{
		base.UpdateObjectFunctionality();
		// Maintenance is requested when the structure is broken. It is also requested when
		// proactive repairs are on and condition is below 0.5, for example at 0.4.
		if (isBroken || (Condition < 0.5f && AirportController.Instance.AirportData.proactiveRepairsEnabled))
		{
			JobTaskRequestManager.RequestObjectMaintenance(ReferenceID, GetEmployeeAccessPoint());
		}
	}

	public override bool CanBeRelocated(out string reason)
	{
		// Structures can never be relocated, and the reason given is empty.
		reason = "";
		return false;
	}

	public void SetObjectFromSerializer(PlaceableStructureSerializable plss)
	{
		base.SetObjectFromSerializer(plss);
		structureType = plss.structureType;

		// Once the base fields load, the stored Z rotation is rounded to a whole number and
		// corrected.
		CorrectObjectRotation(Rotation.eulerAngles.z.RoundToIntLikeANormalPerson());
	}

	public int CompareTo(PlaceableStructure other)
	{
		// The comparison is the same as the base object's ordering.
		return base.CompareTo(other);
	}
}
