/*
 * Places a door or fence gate. On placement it cuts the wall or fence tiles under its border,
 * attaches wall or fence builders to its two connector points, copies the zone types from both
 * sides onto its own tiles and registers itself as the interactable on the person nodes it covers.
 * Fence gates are kept on floor 0 both when placed and when loaded from a save. Tile and zone work
 * is skipped when spawnFromSerializable is set, but the builders and node links are set up either
 * way. Remove tears down whichever builder pair ConnectWithWall and ConnectWithFence select.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlaceableDoor : PlaceableItem, INodeInteractable, IVariation {
    public override Variation[] GetVariations() {
        // All three sizes use variation index 0 and differ only by size, icon and name; the medium
        // and large entries share one name key.
        return new Variation[]{
                new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.smallDoorIcon, LocalizationManager.GetLocalizedValue("PlaceableDoor.cs.key.0")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.mediumDoorIcon, LocalizationManager.GetLocalizedValue("PlaceableDoor.cs.key.1")),
                new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.largeDoorIcon, LocalizationManager.GetLocalizedValue("PlaceableDoor.cs.key.1"))};
    }

	public DoorController doorController;
    public SpriteRenderer[] allSpriteRenderers;

    public Transform wallConnectorA, wallConnectorB;
    /// <summary>
    /// Created in ChangeToPlaced and handed back in Remove; they are held as TileBuilder and cast
    /// to WallBuilder or FenceBuilder when removed.
    /// </summary>
    private TileBuilder wallBuilderA, wallBuilderB;
    /// <summary>
    /// True for any nonzero objectSize; wherever both are tested, the wall connection wins over the
    /// fence connection.
    /// </summary>
    public bool ConnectWithWall => objectSize != 0;
    /// <summary>
    /// Only consulted when ConnectWithWall is false.
    /// </summary>
    public bool ConnectWithFence => objectQuality == Enums.QualityType.Medium;

    public override bool DisplayPriceText => false;

    private void Awake() {
        base.Awake();

        doorController = transform.Find("Sprite").GetComponentInChildren<DoorController>();
        // Marks the sprite toggle as custom, matching the ToggleSprite override below, which also
        // switches every renderer in allSpriteRenderers.
        usesCustomSpriteToggle = true;
    }

	public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText) {
        // Fence gates may only be placed on floor 0; every other item type falls through to the
        // base check.
        if (itemType == Enums.ItemType.FenceGate && FloorManager.currentFloor != 0) {
            helperText = LocalizationManager.GetLocalizedValueVariables("PlaceableObject.cs.key.cannotfloor", System.Array.Empty<string>());
            return false;
        }
		return base.IsLegalPosition(positionArray, ref helperText);
	}

	public override void ChangeToPlaced(bool setFolder) {
        base.ChangeToPlaced(setFolder);

        // Border positions are used for tile removal, for zone copying in UpdateZonePosition and
        // for linking person nodes.
        Vector3[] cutoutPositions = GetAllBorderPositions();

        // Tile removal runs only for a fresh placement; an object rebuilt from a save skips it.
        if (!spawnFromSerializable) {
            if (itemType != Enums.ItemType.FenceGate) {
                for (int i = 0; i < cutoutPositions.Length; i++) {
                    // Non-gate doors remove tiles on W layer 1.
                    Singleton<TiledObjectsManager>.Instance.RemoveTileable(cutoutPositions[i].SetW(1), true);// Remove tiles on all border positions
                }
            }
            else {
                // Remove fence
				for (int i = 0; i < cutoutPositions.Length; i++) {
                    // Fence tiles sit on W layer 0, and the matching buildable tile is also taken
                    // out of the renderer.
                    Singleton<TiledObjectsManager>.Instance.RemoveTileable(cutoutPositions[i].SetW(0), Enums.TileType.Fence, true);
                    if(Singleton<TiledObjectsManager>.Instance.TryGetBuildableTile(cutoutPositions[i], out IBuildable buildable)) {
                        Singleton<TileRenderManager>.Instance.RemoveBuildableTile(buildable);
                    }
                }
            }
        }

        if (ConnectWithWall) {
            // Builders sit at the two connector transforms, with Z replaced by this object's
            // floor.
            wallBuilderA = Singleton<TileBuilderManager>.Instance.CreateWallBuilder(wallConnectorA.position.SetZ(Floor), 1f);
            wallBuilderB = Singleton<TileBuilderManager>.Instance.CreateWallBuilder(wallConnectorB.position.SetZ(Floor), 1f);
        }
        else if (ConnectWithFence) {
            wallBuilderA = Singleton<TileBuilderManager>.Instance.CreateFenceBuilder((Vector4)wallConnectorA.position.SetZ(Floor));
            wallBuilderB = Singleton<TileBuilderManager>.Instance.CreateFenceBuilder((Vector4)wallConnectorB.position.SetZ(Floor));
        }

        if (!spawnFromSerializable) {
            // After a fresh placement, gates refresh only fences; other doors refresh walls and
            // then rebuild zones and areas.
            if (itemType == Enums.ItemType.FenceGate) {
                Singleton<TileBuilderManager>.Instance.UpdateAllFences();
            }
            else {
                Singleton<TileBuilderManager>.Instance.UpdateAllWalls();
                // Zone merges, zone and international areas and terminal objects are refreshed
                // only when UpdateZonePosition wrote a zone onto the door; the generic area is
                // created either way.
                if (UpdateZonePosition()) {
                    TileMerger.MergeSecureZone();
                    TileMerger.MergeSpecificZones(Enums.SpecificZoneType.StaffZone);
                    TileMerger.MergeSpecificZones(Enums.SpecificZoneType.InternationalZone);
                    AreaManager<ZoneArea>.CreateArea(FloorPosition);
                    AreaManager<InternationalArea>.CreateArea(FloorPosition);
                    TerminalManager.UpdateAllTerminalObjects();
                }
                AreaManager<GenericArea>.CreateArea(FloorPosition);
            }
        }

        // Set this PlaceableDoor as the PersonNode interactable nodes in door
        for(int i = 0; i < cutoutPositions.Length; i++) {
            // Runs for fresh and loaded doors alike, so person nodes under the door send their
            // interactions to Interact.
            if(GridManager.TryGetPersonNodeFromPosition(cutoutPositions[i], out Nodes.PersonNode node)) {
                node.iNodeInteractable = this;
            }
        }
    }

    /// <summary>
    /// Samples the zone types at each child of ZonePositions and, if the samples agree, copies them
    /// onto every border tile so the door joins the zone around it. Returns true when either zone
    /// type was written. Expects at least one child, because the first sample is the reference.
    /// </summary>
    private bool UpdateZonePosition() {
        Transform zonePositionsParent = transform.Find("ZonePositions");
        Transform[] zonePositions = new Transform[zonePositionsParent.childCount];

        for(int i = 0; i < zonePositionsParent.childCount; i++) {
            zonePositions[i] = zonePositionsParent.GetChild(i);
        }

        Enums.GenericZoneType[] genericTypes = new Enums.GenericZoneType[zonePositions.Length];
        Enums.SpecificZoneType[] specificTypes = new Enums.SpecificZoneType[zonePositions.Length];

        for(int i = 0; i < zonePositions.Length; i++) {
            Vector3 originalPosition = zonePositions[i].position.SetZ(Floor);
            genericTypes[i] = GridManager.GetGenericZoneTypeFromPosition(originalPosition);
            specificTypes[i] = GridManager.GetSpecificZoneTypeFromPosition(originalPosition);
        }

        bool updateGenericZone = true;
        bool updateSpecificZone = true;
        for(int i = 0; i < genericTypes.Length; i++) {
            // Generic zones are copied only when every sample is equal and none is GlobalZone or
            // 0. Example: samples A, A copy A; samples A, B, or any GlobalZone sample, copy
            // nothing.
            if(genericTypes[i] == Enums.GenericZoneType.GlobalZone || genericTypes[i] == 0) {
                updateGenericZone = false;
                break;
            }
            else {
                if (genericTypes[i] != genericTypes[0]) {
                    updateGenericZone = false;
                    break;
                }
            }
        }

        for(int i = 0; i < specificTypes.Length; i++) {
            // Specific zones follow the same rule, with None and RestrictedZone blocking the copy;
            // the two checks are independent, so one kind may be written without the other.
            if(specificTypes[i] == Enums.SpecificZoneType.None || specificTypes[i] == Enums.SpecificZoneType.RestrictedZone) {
                updateSpecificZone = false;
                break;
            }
            else {
                if (specificTypes[i] != specificTypes[0]) {
                    updateSpecificZone = false;
                    break;
                }
            }
        }

        if(!updateGenericZone && !updateSpecificZone) {
            return false;
        }

        Vector3[] allBordedPositions = GetAllBorderPositions();

        for(int i = 0; i < allBordedPositions.Length; i++) {
            if (updateGenericZone) {
                SingletonNonDestroy<GridController>.Instance.SetGenericZoneTypeAtPosition(allBordedPositions[i], genericTypes[0]);
            }
            if (updateSpecificZone) {
                SingletonNonDestroy<GridController>.Instance.SetSpecificZoneTypeAtPosition(allBordedPositions[i], specificTypes[0]);
            }
        }

        return true;
    }

    public override void Remove() {
        // Which builder pair is removed depends on the current size and quality, the same tests
        // ChangeToPlaced used to create them.
        if (ConnectWithWall) {
            Singleton<TileBuilderManager>.Instance.RemoveWallBuilder(wallBuilderA as WallBuilder);
            Singleton<TileBuilderManager>.Instance.RemoveWallBuilder(wallBuilderB as WallBuilder);
        }
        else if (ConnectWithFence) {
            Singleton<TileBuilderManager>.Instance.RemoveFenceBuilder(wallBuilderA as FenceBuilder);
            Singleton<TileBuilderManager>.Instance.RemoveFenceBuilder(wallBuilderB as FenceBuilder);
        }
        base.Remove();
    }

    /// <summary>
    /// Use this to detect when player interactions with the door
    /// </summary>
    public void Interact() {
        // Unity's overloaded != also treats a destroyed door as null; the door opens only once it
        // is built.
        if (this != null && isBuilt) {
            doorController.RequestDoorOpening();
        }
    } 

    public void ForceOpenClose(bool status) {
        doorController.ForceOpenCloseDoor(status);
    }

    public override void ToggleSprite(bool value) {
        // The base toggle runs first, then each renderer in allSpriteRenderers gets the same
        // value.
        base.ToggleSprite(value);
        for(int i = 0; i < allSpriteRenderers.Length; i++) {
            allSpriteRenderers[i].enabled = value;
        }
    }

    public override bool ShouldShowOnFloor(int floor)
    {
        if (itemType == Enums.ItemType.FenceGate)
        {
            return floor >= 0; // Show item on the ground floor and all floors above it
        }
        return base.ShouldShowOnFloor(floor);
    }

    public override void SetObjectFromSerializer(PlaceableItemSerializable plis) {
        base.SetObjectFromSerializer(plis);

		// Remove all fence tiles if fence gate not on floor 0
		if (itemType == Enums.ItemType.FenceGate && Floor != 0) {
			Floor = 0; // Force it onto floor 0
			// Positions are gathered after Floor is reset to 0, and fence tiles there are removed
			// without setting W first, unlike the placement path.
			Vector3[] cutoutPositions = GetAllBorderPositions();
			for (int i = 0; i < cutoutPositions.Length; i++) {
				Singleton<TiledObjectsManager>.Instance.RemoveTileable(cutoutPositions[i], Enums.TileType.Fence, true);
			}
		}
	}
}
