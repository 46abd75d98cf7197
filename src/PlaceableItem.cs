/*
 * Extends a placeable object with item rules: where it may be placed, which zone and room it ends
 * up in, and which visual variations it offers. During placement, PrePlacement applies a
 * variation. IsLegalPosition then checks zones, overlapping objects, tiles and blocked stand
 * positions, and builds helper text for the first failure reported. When placed, ChangeToPlaced
 * and UpdateItemZoneTypes record the zone, room type and parentRoomReferenceID. Cleaning,
 * maintenance and power audio later read those values. PlaceableItemSerializable saves and
 * restores the item type and the parent room reference.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlaceableItem : PlaceableObject, IVariation, IComparable<PlaceableItem>
{
	[Space]
	[Header("--- PREFAB VALUES (PLI) ---")]
	public Enums.ItemType itemType;

	[Space]
	public Enums.ItemPlacementArea itemPlacementArea;

	[Space]
	[Header("--- Placement (PLI) ---")]
	public Enums.GenericZoneType[] allowedGenericZones;

	public Enums.SpecificZoneType[] allowedSpecificZones;

	/// <summary>
	/// Used only when mustBeWithinRoom is set; an overlapping room whose roomType is in this list
	/// satisfies the rule.
	/// </summary>
	public Enums.RoomType[] allowedRooms;

	[Space]
	public bool mustBeWithinGenericZone;

	public bool mustBeWithinSpecificZone;

	public bool mustBeWithinRoom;

	[Space]
	[Header("--- STATE VALUES (PLI)(set in-game) ---")]
	public string parentRoomReferenceID;

	[Space]
	public Enums.GenericZoneType currentGenericZoneType;

	public Enums.SpecificZoneType currentSpecificZoneType;

	public Enums.RoomType currentRoomType;

	/// <summary>
	/// Position of this item inside an item manager array, kept current through SwapIndex.
	/// </summary>
	public IndexWrapper itemManagerIndex;

	/// <summary>
	/// Lazily resolved cache behind ParentRoom.
	/// </summary>
	private PlaceableRoom currentParentRoom;

	public override string ObjectName {
		get {
			return base.ObjectName;
		}
		set {
			// An empty name asks for a generated one: the item type, optionally prefixed with the
			// size, then the count of this type already in the world. For example, a Plant with a
			// count of 3 and skipSizeInName set passes "Plant 3" to the readable-string converter.
			if (value.Equals(""))
			{
				int nbrOfSpecificItemTypesInWorld = Singleton<BuildingController>.Instance.GetNbrOfSpecificItemTypesInWorld(itemType);
				if (skipSizeInName)
				{
					objectName = Utils.ConvertEnumStringToReadableString(itemType.ToString() + " " + nbrOfSpecificItemTypesInWorld);
				}
				else
				{
					objectName = Utils.ConvertEnumStringToReadableString(objectSize.ToString() + itemType.ToString() + " " + nbrOfSpecificItemTypesInWorld);
				}
			}
			else
			{
				objectName = value;
			}
		}
	}

	/// <summary>
	/// Width comes from GetWorldNotificationSize; height is 1 only when objectType's underlying
	/// value is zero, otherwise 0.05.
	/// </summary>
	public override Vector3 WorldNotificationContainerDimensions => new Vector3(GetWorldNotificationSize(), ((int)objectType == 0) ? 1 : 0.05f, 0.25f);

	public override Vector3 RandomConstructionPosition => GetRandomPositionOutsideBorderEdge();

	public PlaceableRoom ParentRoom
	{
		get
		{
			// A failed lookup leaves the cache null, so the next access tries again. After the
			// first successful lookup, the cached room is returned without rereading
			// parentRoomReferenceID.
			if (currentParentRoom == null)
			{
				currentParentRoom = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableRoom>(parentRoomReferenceID);
			}
			return currentParentRoom;
		}
	}

	public override bool ShouldSpawnWorldNotifications
	{
		get
		{
			// Items inside a parent room don't spawn their own world notifications.
			if (!string.IsNullOrEmpty(parentRoomReferenceID))
			{
				return false;
			}
			return true;
		}
	}

	protected bool CantHaveParentRoom
	{
		get
		{
			// True for self check-in desks, check-in desks, security checkpoints and boarding
			// desks. SetZoneAndRoomTypes then never assigns them a room type or parent room.
			if (itemType != Enums.ItemType.SelfCheckInDesk && itemType != Enums.ItemType.CheckInDesk && itemType != Enums.ItemType.SecurityCheckpoint)
			{
				return itemType == Enums.ItemType.BoardingDesk;
			}
			return true;
		}
	}

	public override bool DisplayPriceText
	{
		get
		{
			// Plants, gate seating, tables and decorations never show a price; every other type
			// defers to the base class.
			switch (itemType)
			{
			default:
				return base.DisplayPriceText;
			case Enums.ItemType.Plant:
			case Enums.ItemType.GateSeating:
			case Enums.ItemType.Table:
			case Enums.ItemType.Decoration:
				return false;
			}
		}
	}

	public override Variation[] GetVariations()
	{
		// Each entry is (size, quality, variation index, icon, label). Item types not listed here
		// return an empty array.
		List<Variation> list = new List<Variation>();
		if (itemType == Enums.ItemType.Window)
		{
			list.Add(new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.mediumDoorIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.3")));
			list.Add(new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.largeDoorIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.4")));
		}
		else if (itemType == Enums.ItemType.Table)
		{
			list.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.tableIcon, LocalizationManager.GetLocalizedValue("object-variation-name.key.square-table")));
			list.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 1, SingletonNonDestroy<DataPlaceholderItems>.Instance.tableIcon, LocalizationManager.GetLocalizedValue("object-variation-name.key.round-table")));
		}
		else if (itemType == Enums.ItemType.Plant)
		{
			list.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.smallPlantIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.7")));
			list.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 1, SingletonNonDestroy<DataPlaceholderItems>.Instance.smallPlantIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.8")));
			list.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 2, SingletonNonDestroy<DataPlaceholderItems>.Instance.smallPlantIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.9")));
			list.Add(new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.mediumPlantIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.7")));
			list.Add(new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Low, 1, SingletonNonDestroy<DataPlaceholderItems>.Instance.mediumPlantIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.8")));
			list.Add(new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.largePlantIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.9")));
			list.Add(new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.High, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.holidayTreeIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.13")));
		}
		else if (itemType == Enums.ItemType.LogoDecoration)
		{
			list.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.decorationSprite, "Small"));
			list.Add(new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.decorationSprite, "Medium"));
		}
		else if (itemType == Enums.ItemType.BusShelter)
		{
			list.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.busShelterIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.14")));
			list.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.High, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.busShelterIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.15")));
		}
		else if (itemType == Enums.ItemType.Decoration)
		{
			list.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.High, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.decorationSprite, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.16")));
		}
		else if (itemType == Enums.ItemType.FoodCounter)
		{
			list.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.foodCounterIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.17")));
			list.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 1, SingletonNonDestroy<DataPlaceholderItems>.Instance.foodCounterIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.18")));
			list.Add(new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.drinkCounterIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.19")));
			list.Add(new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Low, 1, SingletonNonDestroy<DataPlaceholderItems>.Instance.drinkCounterIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.20")));
		}
		else if (itemType == Enums.ItemType.AirportOfTheYearStatue)
		{
			// The statue's entries depend on airport awards, so the list holds zero, one or two
			// entries: the runner-up version and/or the winner version.
			if (Singleton<AirportController>.Instance.AirportData.runnerUpAOTY)
			{
				list.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.decorationSprite, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.10")));
			}
			if (Singleton<AirportController>.Instance.AirportData.winnerAOTY)
			{
				list.Add(new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.High, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.decorationSprite, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.11")));
			}
		}
		else if (itemType == Enums.ItemType.Stove)
		{
			list.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.stoveIcon, LocalizationManager.GetLocalizedValue("object-name.key.stove")));
			list.Add(new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.foodCounterIcon, LocalizationManager.GetLocalizedValue("object-name.key.stainless-counter")));
			list.Add(new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Low, 1, SingletonNonDestroy<DataPlaceholderItems>.Instance.foodCounterIcon, LocalizationManager.GetLocalizedValue("object-name.key.kitchen-sink")));
		}
		else if (itemType == Enums.ItemType.Statue)
		{
			list.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.statueIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.12")));
			list.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 1, SingletonNonDestroy<DataPlaceholderItems>.Instance.statueIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.22")));
			list.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 2, SingletonNonDestroy<DataPlaceholderItems>.Instance.statueIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.25")));
			list.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 3, SingletonNonDestroy<DataPlaceholderItems>.Instance.statueIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.26")));
			list.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 4, SingletonNonDestroy<DataPlaceholderItems>.Instance.statueIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.28")));
		}
		return list.ToArray();
	}

	protected void Awake()
	{
		// Base setup runs first; the folder is then chosen by item type, and the object is marked
		// as an item.
		base.Awake();
		objectFolder = FolderController.Instance.GetFolder(itemType);
		objectType = Enums.ObjectType.Item;
	}

	public override void PrePlacement(TemplateObject templateObject = null)
	{
		base.PrePlacement();
		base.name = itemType.ToString();
		ToggleSprite(true);
		if (hasOverlaySprite)
		{
			overlay.TogglePlacementOverlay(true);
			overlay.ToggleConstructionOverlay(false);
		}
		// Without a template, the variation comes from the current selection in VariationsHandler;
		// with one, the template's size, quality and variation are copied.
		if (templateObject == null)
		{
			SetVariation(VariationsHandler.CurrentVariationSizeType, VariationsHandler.CurrentVariationQualityType, VariationsHandler.currentVariationIndex, true);
		}
		else
		{
			SetVariation(templateObject.size, templateObject.quality, templateObject.variation, true);
		}
		// Overlays are set up only for a fresh placement, not when placing from a template.
		if (templateObject == null)
		{
			Singleton<UIController>.Instance.SetupOverlays();
		}
	}

	/// <summary>
	/// Runs a series of checks that share isLegal and helperText. A later failing check overwrites
	/// the helper text of an earlier one. The result is ANDed with the base class check at the end.
	/// </summary>
	public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText)
	{
		bool isLegal = true;
		// Each "allowed" flag starts true when its rule isn't required, so only the active rules
		// can fail.
		bool isInAllowedRoom = !mustBeWithinRoom;
		bool isInAllowedGenericZone = !mustBeWithinGenericZone;
		bool isInAllowedSpecificZone = !mustBeWithinSpecificZone;
		bool isInAllowedArea = false;
		// Cleared first, so zone and room types reflect only this candidate position.
		ResetZoneAndRoomTypes();
		if (mustBeWithinGenericZone || mustBeWithinSpecificZone)
		{
			bool[] specificZoneMatches = new bool[positionArray.Length];
			bool[] genericZoneMatches = new bool[positionArray.Length];
			GridReference[] gridReferencesArrayFromPositions = SingletonNonDestroy<GridController>.Instance.GetGridReferencesArrayFromPositions(positionArray);
			// For each cell, the loop marks whether its zone matches any allowed zone, then
			// rescans all match flags. Flags for cells not yet visited are still false, so a
			// required zone flag turns true only at the last cell, and only when every cell
			// matched. For example, with three cells all in allowed zones, the flag becomes true
			// when i is 2.
			for (int i = 0; i < gridReferencesArrayFromPositions.Length; i++)
			{
				if (!isInAllowedGenericZone)
				{
					for (int j = 0; j < allowedGenericZones.Length; j++)
					{
						// A null grid reference gives a null zone, which never matches, so
						// off-grid cells fail the zone rule.
						Enums.GenericZoneType? genericZoneType = gridReferencesArrayFromPositions[i]?.personNode.GenericZoneType;
						Enums.GenericZoneType allowedGenericZoneType = allowedGenericZones[j];
						if (genericZoneType.GetValueOrDefault() == allowedGenericZoneType && genericZoneType.HasValue)
						{
							genericZoneMatches[i] = true;
							break;
						}
					}
					for (int k = 0; k < genericZoneMatches.Length; k++)
					{
						isInAllowedGenericZone = true;
						if (!genericZoneMatches[k])
						{
							isInAllowedGenericZone = false;
							break;
						}
					}
				}
				if (!isInAllowedSpecificZone)
				{
					for (int l = 0; l < allowedSpecificZones.Length; l++)
					{
						Enums.SpecificZoneType? specificZoneType = gridReferencesArrayFromPositions[i]?.personNode.SpecificZoneType;
						Enums.SpecificZoneType allowedSpecificZoneType = allowedSpecificZones[l];
						if (specificZoneType.GetValueOrDefault() == allowedSpecificZoneType && specificZoneType.HasValue)
						{
							specificZoneMatches[i] = true;
							break;
						}
					}
					for (int m = 0; m < specificZoneMatches.Length; m++)
					{
						isInAllowedSpecificZone = true;
						if (!specificZoneMatches[m])
						{
							isInAllowedSpecificZone = false;
							break;
						}
					}
				}
				// Once every required zone rule holds, the zone types of the current cell are
				// recorded as the item's current zone.
				if (isInAllowedSpecificZone && isInAllowedGenericZone)
				{
					currentGenericZoneType = gridReferencesArrayFromPositions[i].personNode.GenericZoneType;
					currentSpecificZoneType = gridReferencesArrayFromPositions[i].personNode.SpecificZoneType;
					break;
				}
			}
		}
		List<PlaceableObject> listOfAllObjectsFromVectors = SingletonNonDestroy<GridController>.Instance.GetListOfAllObjectsFromVectors<PlaceableObject>(positionArray);
		for (int n = 0; n < listOfAllObjectsFromVectors.Count; n++)
		{
			PlaceableObject placeableObject = listOfAllObjectsFromVectors[n];
			// The item's own footprint doesn't block itself, for example while relocating.
			if (placeableObject == this)
			{
				continue;
			}
            PlaceableItem placeableItem = placeableObject as PlaceableItem;
            // Items may not overlap other items, with these exceptions: this item is a Decoration,
            // LogoDecoration or SmallLogotype; the other item is a SmallLogotype; or the other
            // item is the object being relocated.
            if (placeableItem != null && itemType != Enums.ItemType.Decoration && itemType != Enums.ItemType.LogoDecoration && itemType != Enums.ItemType.SmallLogotype && placeableItem.itemType != Enums.ItemType.SmallLogotype && placeableItem != Singleton<BuildingController>.Instance.relocatedObject)
            {
                isLegal = false;
                helperText = LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.21");
                break;
            }
            if (placeableObject is PlaceableRoad && !(this is PlaceableLogotype))
            {
                helperText = LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.24");
                isLegal = false;
                break;
            }
            // Reaching this point means this object raised no blocking conflict, so the flag is
            // set back to legal before the remaining checks.
            isLegal = true;
            // Outside planning mode, a real item can't overlap anything still planned.
            if (!Singleton<BuildingController>.Instance.PlanningMode && placeableObject.IsPlanned)
            {
                isLegal = false;
                break;
            }
            // A "Both" item counts as in its allowed area when it lies on a stop or delivery site
            // structure, or on any non-structure object. A logotype counts on any structure. In
            // every case, the overlapped object must not be planned unless this item is planned
            // too.
            if (itemPlacementArea == Enums.ItemPlacementArea.Both)
            {
                PlaceableStructure placeableStructure;
                if ((placeableStructure = placeableObject as PlaceableStructure) != null)
                {
                    if (this is PlaceableLogotype)
                    {
                        if (IsPlanned || !placeableObject.IsPlanned)
                        {
                            isInAllowedArea = true;
                        }
                    }
                    else if ((placeableStructure.structureType == Enums.StructureType.BusStop || placeableStructure.structureType == Enums.StructureType.TaxiStop || placeableStructure.structureType == Enums.StructureType.CarStop || placeableStructure.structureType == Enums.StructureType.ServiceCarStop || placeableStructure.structureType == Enums.StructureType.AirsideShuttleBusStop || placeableStructure.structureType == Enums.StructureType.DeliverySite) && (IsPlanned || !placeableObject.IsPlanned))
                    {
                        isInAllowedArea = true;
                    }
                }
                else if (IsPlanned || !placeableObject.IsPlanned)
                {
                    isInAllowedArea = true;
                }
            }
            else if (itemPlacementArea == Enums.ItemPlacementArea.Outside)
            {
                PlaceableStructure placeableStructure2;
                if ((placeableStructure2 = placeableObject as PlaceableStructure) != null)
                {
                    if ((placeableStructure2.structureType == Enums.StructureType.BusStop || placeableStructure2.structureType == Enums.StructureType.TaxiStop || placeableStructure2.structureType == Enums.StructureType.CarStop || placeableStructure2.structureType == Enums.StructureType.ServiceCarStop || placeableStructure2.structureType == Enums.StructureType.AirsideShuttleBusStop || placeableStructure2.structureType == Enums.StructureType.DeliverySite) && (IsPlanned || !placeableObject.IsPlanned))
                    {
                        isInAllowedArea = true;
                    }
                }
            }
            // Cleared for each overlapped object, so only a room met afterwards leaves a parent
            // room reference.
            parentRoomReferenceID = "";
			PlaceableRoom placeableRoom;
			if ((placeableRoom = placeableObject as PlaceableRoom) != null)
			{
				SetZoneAndRoomTypes(placeableRoom);
			}
			if (mustBeWithinRoom && !isInAllowedRoom && (placeableRoom = placeableObject as PlaceableRoom) != null)
			{
				// A planned room satisfies the room rule only for a planned item; a real item in a
				// planned room fails with its own helper text.
				for (int roomIndex = 0; roomIndex < allowedRooms.Length; roomIndex++)
				{
					if (allowedRooms[roomIndex] == placeableRoom.roomType)
					{
						if (placeableRoom.isPlanned && !IsPlanned)
						{
							helperText = LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.31");
							isLegal = false;
						}
						else
						{
							isInAllowedRoom = true;
						}
					}
				}
			}
			// Fence gates can't overlap any structure.
			if (itemType == Enums.ItemType.FenceGate && placeableObject is PlaceableStructure)
			{
				helperText = LocalizationManager.GetLocalizedValue("PlaceableOutside.cs.key.11");
				isLegal = false;
				break;
			}
		}
		if (isLegal)
		{
			PlaceableDoor placeableDoor;
			// Wall tiles are forbidden unless the item is a PlaceableDoor of non-Medium quality or
			// a PlaceableWindow.
			if ((placeableDoor = this as PlaceableDoor) == null || placeableDoor.objectQuality == Enums.QualityType.Medium)
			{
				if (!(this is PlaceableWindow))
				{
					nonLegalTiles = new Enums.TileType[1] { Enums.TileType.Wall };
					isLegal = IsLegalTiles(positionArray, out var _, true, 1);
					if (!isLegal)
					{
						helperText = LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.23");
					}
				}
			}
		}
		if (isLegal)
		{
			// When itemPlacementArea's underlying value is zero, or is Both, the tile check is
			// used inverted. A failing IsLegalTiles call whose match count reaches the number of
			// positions marks the item as being in its allowed area. For Both, those tiles are
			// Floor or Sidewalk.
			if ((int)itemPlacementArea == 0 || itemPlacementArea == Enums.ItemPlacementArea.Both)
			{
				if (itemPlacementArea == Enums.ItemPlacementArea.Both)
				{
					nonLegalTiles = new Enums.TileType[2]
					{
						Enums.TileType.Floor,
						Enums.TileType.Sidewalk
					};
				}
				else
				{
					nonLegalTiles = new Enums.TileType[1];
				}
				if (!IsLegalTiles(positionArray, out var matchingTilesCount, false, 0) && matchingTilesCount >= positionArray.Length)
				{
					isInAllowedArea = true;
				}
			}
			// Outside items not already allowed must have a sidewalk under every position. Fence
			// gates skip the sidewalk requirement.
			if (!isInAllowedArea && itemPlacementArea == Enums.ItemPlacementArea.Outside)
			{
				isInAllowedArea = true;
				if (itemType != Enums.ItemType.FenceGate)
				{
					for (int positionIndex = 0; positionIndex < positionArray.Length; positionIndex++)
					{
						if (!Singleton<TiledObjectsManager>.Instance.ContainsTileable(positionArray[positionIndex], Enums.TileType.Sidewalk))
						{
							isInAllowedArea = false;
							break;
						}
					}
				}
			}
		}
		// Doors are exempt from the blocked stand position check. Otherwise the result of that
		// check becomes isLegal, and the helper text is set either way.
		if (isLegal && !(this is PlaceableDoor))
		{
			isLegal = Singleton<BuildingController>.Instance.CheckBlockedStandPositions(positionArray);
			helperText = LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.99");
		}
		// A logotype on floor zero or below is always treated as in its allowed area.
		if (this is PlaceableLogotype && !isInAllowedArea && Floor <= 0)
		{
			isInAllowedArea = true;
		}
		// The messages are assigned in order room, generic zone, specific zone, area. When several
		// rules fail, the last one assigned is shown. Each name loop keeps only the key of the
		// final array element.
		if (isLegal && (!isInAllowedRoom || !isInAllowedGenericZone || !isInAllowedSpecificZone || !isInAllowedArea))
		{
			if (!isInAllowedRoom)
			{
				string roomName = "";
				for (int roomIndex = 0; roomIndex < allowedRooms.Length; roomIndex++)
				{
					roomName = LocalizationManager.GetGenericKeyFromEnum(allowedRooms[roomIndex]);
				}
				helperText = LocalizationManager.GetLocalizedValueVariables("PlaceableItem.cs.key.27", roomName);
			}
			if (!isInAllowedGenericZone)
			{
				string genericZoneName = "";
				for (int zoneIndex = 0; zoneIndex < allowedGenericZones.Length; zoneIndex++)
				{
					genericZoneName = LocalizationManager.GetGenericKeyFromEnum(allowedGenericZones[zoneIndex]);
				}
				helperText = LocalizationManager.GetLocalizedValueVariables("PlaceableItem.cs.key.27", genericZoneName);
			}
			if (!isInAllowedSpecificZone)
			{
				string specificZoneName = "";
				for (int zoneIndex = 0; zoneIndex < allowedSpecificZones.Length; zoneIndex++)
				{
					specificZoneName = LocalizationManager.GetGenericKeyFromEnum(allowedSpecificZones[zoneIndex]);
				}
				helperText = LocalizationManager.GetLocalizedValueVariables("PlaceableItem.cs.key.27", specificZoneName);
			}
			if (!isInAllowedArea)
			{
				if (itemPlacementArea == Enums.ItemPlacementArea.Both)
				{
					helperText = LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.34");
				}
				else
				{
					helperText = LocalizationManager.GetLocalizedValueVariables("PlaceableItem.cs.key.35", LocalizationManager.GetGenericKeyFromEnum(itemPlacementArea));
				}
			}
			isLegal = false;
		}
		return isLegal && base.IsLegalPosition(positionArray, ref helperText);
	}

	public override void ChangeToPlaced(bool setFolder)
	{
		// The same zero-or-Both placement areas as in the legality check decide whether the item
		// is tested for being inside. A Both item that ends up outside gets the outside structure
		// overlay layer.
		if ((int)itemPlacementArea == 0 || itemPlacementArea == Enums.ItemPlacementArea.Both)
		{
			CheckIfPlacedInside();
			if (!isInside && itemPlacementArea == Enums.ItemPlacementArea.Both)
			{
				overlay.SetOverlayLayerToStructureOutside();
			}
		}
		// Items restored from save data skip the recomputation of zone types, because their state
		// comes from the serializer.
		if (!spawnFromSerializable)
		{
			// The boundary's zone type is set before base placement, and the item's own zone and
			// room types are updated after it.
			boundary.SetZoneTypeFromBoundary(Floor);
		}
		base.ChangeToPlaced(setFolder);
		if (!spawnFromSerializable)
		{
			UpdateItemZoneTypes();
		}
		GenericBuilder component = ((Component)base.transform).GetComponent<GenericBuilder>();
		// When placementType's underlying value is zero and the builder is disabled, neighbouring
		// builders are updated with this builder's first item type.
		if ((int)placementType == 0 && component != null && !component.enableBuilder)
		{
			component.UpdateNeighborBuilders(component.ItemTypes[0]);
		}
		if (this is PlaceableLogotype)
		{
			// Logotypes are moved to a small negative Z after placement.
			Position = Utils.SetZ(Position, -0.0001f);
		}
	}

	public override bool ShouldShowOnFloor(int floor)
	{
		// Inside items, and outside items below ground, show only on their own floor. Other
		// outside items show on every floor from zero up.
		if (isInside || (!isInside && Floor < 0))
		{
			return floor == Floor;
		}
		return floor >= 0;
	}

	public override void SwapIndex(Guid arrayHashCode, int newIndex)
	{
		// Only the index whose array ID matches is updated; any other array is handled by the base
		// class.
		if (itemManagerIndex.ArrayID == arrayHashCode)
		{
			itemManagerIndex.Index = newIndex;
		}
		else
		{
			base.SwapIndex(arrayHashCode, newIndex);
		}
	}

	/// <summary>
	/// Recomputes the zone and room of a placed item from its border cells, counting null grid
	/// references toward the total but not toward any zone.
	/// </summary>
	public void UpdateItemZoneTypes()
	{
		ResetZoneAndRoomTypes();
		GridReference[] gridReferencesArrayFromPositions = SingletonNonDestroy<GridController>.Instance.GetGridReferencesArrayFromPositions(GetAllBorderPositions());
		int secureZoneCount = 0;
		int defaultSpecificZoneCount = 0;
		int internationalZoneCount = 0;
		for (int i = 0; i < gridReferencesArrayFromPositions.Length; i++)
		{
			if (gridReferencesArrayFromPositions[i] == null)
			{
				continue;
			}
			if (gridReferencesArrayFromPositions[i].personNode.GenericZoneType == Enums.GenericZoneType.SecureZone)
			{
				secureZoneCount++;
			}
			if ((int)gridReferencesArrayFromPositions[i].personNode.SpecificZoneType == 0)
			{
				defaultSpecificZoneCount++;
			}
			else if (gridReferencesArrayFromPositions[i].personNode.SpecificZoneType == Enums.SpecificZoneType.InternationalZone)
			{
				internationalZoneCount++;
			}
		}
		// One secure cell is enough to mark the whole item as SecureZone; otherwise it is
		// OpenZone.
		if (secureZoneCount > 0)
		{
			currentGenericZoneType = Enums.GenericZoneType.SecureZone;
		}
		else
		{
			currentGenericZoneType = Enums.GenericZoneType.OpenZone;
		}
		// A specific zone needs a strict majority of border cells. With 4 cells, 3 cells whose
		// specific zone has an underlying value of zero give 3 > 2, which yields StaffZone. Two
		// international cells give 2 > 2, which is false, so the type stays None from the reset.
		if ((float)defaultSpecificZoneCount > (float)gridReferencesArrayFromPositions.Length / 2f)
		{
			currentSpecificZoneType = Enums.SpecificZoneType.StaffZone;
		}
		else if ((float)internationalZoneCount > (float)gridReferencesArrayFromPositions.Length / 2f)
		{
			currentSpecificZoneType = Enums.SpecificZoneType.InternationalZone;
		}
		List<PlaceableObject> listOfAllObjectsFromListGridReference = SingletonNonDestroy<GridController>.Instance.GetListOfAllObjectsFromListGridReference<PlaceableObject>(gridReferencesArrayFromPositions);
		// Cleared before scanning, so an item with no overlapping room keeps an empty parent
		// reference. If several rooms overlap, the last one scanned wins.
		parentRoomReferenceID = "";
		for (int j = 0; j < listOfAllObjectsFromListGridReference.Count; j++)
		{
			PlaceableRoom placeableRoom;
			if ((placeableRoom = listOfAllObjectsFromListGridReference[j] as PlaceableRoom) != null)
			{
				SetZoneAndRoomTypes(placeableRoom);
			}
		}
	}

	private void ResetZoneAndRoomTypes()
	{
		currentGenericZoneType = Enums.GenericZoneType.GlobalZone;
		currentSpecificZoneType = Enums.SpecificZoneType.None;
		currentRoomType = Enums.RoomType.None;
	}

	private void SetZoneAndRoomTypes(PlaceableRoom parentRoom)
	{
		// Baggage claim areas, and items that can't have a parent room, leave both the room type
		// and the reference unchanged.
		if (!CantHaveParentRoom && parentRoom.roomType != Enums.RoomType.BaggageClaimArea)
		{
			currentRoomType = parentRoom.roomType;
			parentRoomReferenceID = parentRoom.ReferenceID;
		}
	}

	public override void SetVariation(Enums.ThreeStepScale sizeType, Enums.QualityType qualityType, int variationIndex, bool invokedAtPlacement)
	{
		// Quality is always stored. Size, index and appearance change only for items that have
		// variations.
		objectQuality = qualityType;
		if (hasVariations)
		{
			objectSize = sizeType;
			this.variationIndex = variationIndex;
			SetObjectAppearance();
		}
	}

	public override void SetObjectAppearance()
	{
		// The variation sprite is chosen by type, size, quality and index. A matching base sprite
		// is also set only when requiresMatchingBaseSprite is true.
		if (!ignoreVariationSpriteSetting)
		{
			SetObjectVariationSprite(SingletonNonDestroy<DataPlaceholderItems>.Instance.GetItemVariationSprite(itemType, objectSize, objectQuality, variationIndex));
			if (requiresMatchingBaseSprite)
			{
				SetObjectBaseSprite(SingletonNonDestroy<DataPlaceholderItems>.Instance.GetItemBaseSprite(itemType, objectSize, objectQuality, variationIndex));
			}
		}
	}

	public override void InvokePlayPowerOnOffAudio(bool status)
	{
		// Items with a room type skip the power on/off sound.
		if (currentRoomType == Enums.RoomType.None)
		{
			base.InvokePlayPowerOnOffAudio(status);
		}
	}

	public override void ReverseSnapOffset()
	{
		// Snap sizes other than 1 use the base behaviour. At size 1 the offset is rotated by
		// swapping: (x, y) becomes (y, -x), so (0.5, 0) becomes (0, -0.5).
		if (snapSize != 1f)
		{
			base.ReverseSnapOffset();
			return;
		}
		snapOffset = new Vector2(snapOffset.y, 0f - snapOffset.x);
	}

	public override void UpdateObjectCleanliness()
	{
		base.UpdateObjectCleanliness();
		if (IsFilthy())
		{
			// Cleaning is requested with the item's current generic zone, so the zone must be up
			// to date before this runs.
			JobTaskRequestManager.RequestObjectCleaning(ReferenceID, GetEmployeeAccessPoint(), currentGenericZoneType);
		}
	}

	public override void UpdateObjectFunctionality()
	{
		base.UpdateObjectFunctionality();
		// Maintenance is requested when the item is broken, or when its condition is below 0.5 and
		// proactive repairs are enabled.
		if (isBroken || (Condition < 0.5f && Singleton<AirportController>.Instance.AirportData.proactiveRepairsEnabled))
		{
			JobTaskRequestManager.RequestObjectMaintenance(ReferenceID, GetEmployeeAccessPoint(), currentGenericZoneType);
		}
	}

	public virtual void SetObjectFromSerializer(PlaceableItemSerializable plis)
	{
		base.SetObjectFromSerializer(plis);
		itemType = plis.itemType;
		parentRoomReferenceID = plis.parentRoomReferenceID;
		// After base data is restored, the Z rotation is rounded to an integer degree and passed
		// to CorrectObjectRotation.
		CorrectObjectRotation(Utils.RoundToIntLikeANormalPerson(Rotation.eulerAngles.z));
	}

	public int CompareTo(PlaceableItem other)
	{
		// Items are ordered using the base object comparison only.
		return base.CompareTo((PlaceableObject)other);
	}
}
