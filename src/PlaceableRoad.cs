/*
 * Defines a road piece that can be placed on the grid, and its save-data counterpart. The piece
 * checks whether a footprint is legal, marks the person zones around it as restricted while placed
 * or built, and restores them on removal. It edits which vehicle types and sub-types its road node
 * allows through a right-click menu, and it can become a one-way road. The arrow renderer shows
 * either the one-way arrow or an allowed-vehicles icon. Loading copies the save fields and then
 * applies one-way and foundation state, and ChangeToPlaced uses the loaded vehicle lists only when
 * spawnFromSerializable is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(RoadNodeAttacher))]
[RequireComponent(typeof(RoadBuilder))]
public class PlaceableRoad : PlaceableStructure, IFoundation, IPlaceableObjectBuilderUpdate, IRoad
{
    [Space]
    [Header("-- Placeable Road --")]
    public Enums.RoadType roadType;
    /// <summary>
    /// When true, the arrow renderer shows the one-way arrow unless custom vehicle rules replace it
    /// with their icon.
    /// </summary>
    public bool isOneWayRoad = false;
    /// <summary>
    /// Whole-degree direction passed to SetAsOneWay; the arrow sprite is drawn at this angle plus
    /// 90.
    /// </summary>
    public int oneWayDirection = 0;

    /// <summary>
    /// Gives access to the road node that holds the allowed-vehicle lists; Awake fetches it from
    /// the required component.
    /// </summary>
    public RoadNodeAttacher roadNodeAttacher;

    private SpriteRenderer mainSpriteRenderer;
    /// <summary>
    /// Renderer shared by the one-way arrow and the allowed-vehicles icon; SetVehicleAllowedSprite
    /// picks which sprite, or none, it shows.
    /// </summary>
    private SpriteRenderer oneWayArrowSprite;

    /// <summary>
    /// Stays true until a road loaded from save is placed, so HasOptions keeps offering the menu
    /// even on a one-way node.
    /// </summary>
    private bool initialRightClickAdd = true;

    /// <summary>
    /// Starts null; it is filled either by ResetAllowedVehicleTypes or from save data, and
    /// ChangeToPlaced reads its Count only on the load path.
    /// </summary>
    private List<Enums.VehicleType> allowedVehicleTypes;
    private List<Enums.VehicleSubType> allowedVehicleSubTypes;

    /// <summary>
    /// Foundation is not stored separately: it is mapped to and from objectQuality, so setting
    /// either one changes the other.
    /// </summary>
    public Enums.FoundationType Foundation
    {
        get
        {
            return Utils.GetFoundationByQuality(objectQuality);
        }
        set
        {
            objectQuality = Utils.GetQualityFromFoundation(value);
        }
    } 
    public Enums.RoadType RoadType
    {
        get
        {
            return roadType;
        }
        set
        {
            roadType = value;
        }
    }
    public bool IsInside
    {
        get
        {
            return isInside;
        }
    }

    /// <summary>
    /// Only enables or disables the arrow renderer; the sprite it shows is chosen elsewhere.
    /// </summary>
    private void SetToggleOneWaySprite(bool value)
    {
        oneWayArrowSprite.enabled = value;
    }

    // -- Unity functions --

    private void Awake()
    {
        // Base setup runs first so that fields it prepares, such as spriteTransform, are ready for
        // the lookups below.
        base.Awake();

        usesCustomSpriteToggle = true;
        objectFolder = FolderController.Instance.GetFolder(structureType);
        mainSpriteRenderer = spriteTransform.GetComponent<SpriteRenderer>();
        // Needs a child named "OneWayArrow" that has a SpriteRenderer.
        oneWayArrowSprite = transform.Find("OneWayArrow").GetComponent<SpriteRenderer>();
        // hide direction arrows
        SetToggleOneWaySprite(false);
        roadNodeAttacher = GetComponent<RoadNodeAttacher>();
    }

    // -- Overridden functions --

    public override bool CanInitiatePlacement()
    {
        // The base verdict is kept in shouldNotConstruct instead of blocking, so the player can
        // always leave preplacement mode.
        shouldNotConstruct = !base.CanInitiatePlacement();
        return true; // can always exit preplacement mode for roads
    }

    /// <summary>
    /// Checks three things in order: what already occupies each cell, whether the tilemap allows
    /// the tiles, and the world-position rules. An empty footprint passes the first check.
    /// </summary>
    public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText)
    {
        // Every object must match the allowed set; the loop stops at the first object that does
        // not.
        bool isLegalPosition = true;
        // get all objects in the positions
        List<PlaceableObject> objectsInPositionArray = GridController.Instance.GetListOfAllObjectsFromVectors<PlaceableObject>(positionArray);
        for (int i = 0; i < objectsInPositionArray.Count; i++)
        {
            PlaceableObject placeableObject = objectsInPositionArray[i];

            // Service roads accept a wider set of objects. For example, a service road drawn
            // across a PlaceableRoom passes this check, but a public road over the same room fails
            // and stops at the break.
            if (roadType == Enums.RoadType.ServiceRoad)
            {
                // service roads are allowed to be built running through doors and rooms as well,
                // and over roads of the same type and planning state
                if (placeableObject is PlaceableDoor || 
                    placeableObject is PlaceableRoom || 
                    placeableObject is EnvironmentTerrainObject ||
                    placeableObject is TaxiwayNodeModel ||
                    placeableObject is PlaceableOutside ||
                    placeableObject is PlaceableCrosswalk || 
                    ((placeableObject is PlaceableRoad placeableRoad) && (placeableRoad.roadType == roadType && placeableRoad.isPlanned == BuildingController.Instance.PlanningMode)))
                {
                    isLegalPosition = true;
                }
                else
                {
                    isLegalPosition = false;
                    break;
                }
            }
            else
            {
                // roads can only overlap roads of the same type and planning state
                if (placeableObject is EnvironmentTerrainObject ||
                    placeableObject is TaxiwayNodeModel ||
                    placeableObject is PlaceableOutside ||
                    placeableObject is PlaceableCrosswalk || 
                    ((placeableObject is PlaceableRoad placeableRoad) && (placeableRoad.roadType == roadType && placeableRoad.isPlanned == BuildingController.Instance.PlanningMode)))
                {
                    isLegalPosition = true;
                }
                else
                {
                    isLegalPosition = false;
                    break;
                }
            }
        }
        if (isLegalPosition)
        {
            int outID;
            isLegalPosition = IsLegalTiles(positionArray, out outID); // check if tilemap allowed
        }

        if (isLegalPosition)
        {
            // On success, IsLegalWorldPosition sets helperText itself.
            return IsLegalWorldPosition(positionArray, ref helperText);
        }
        else
        {
            // The generic road message is used both for a blocking object and for a rejected tile.
            helperText = LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.1");
            return isLegalPosition;
        }
    }

    public override void PrePlacement(TemplateObject t = null)
    {
        // The material is chosen from road type, foundation and the inside flag before the base
        // preview setup runs.
        mainSpriteRenderer.material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetRoadMaterial(roadType, Foundation, isInside);
        base.PrePlacement(t);
    }

    /// <summary>
    /// A road that is only planned does not restrict zones yet; ChangeToBuilt restricts them later.
    /// </summary>
    public override void ChangeToPlaced(bool setFolder = false)
    {
        base.ChangeToPlaced(setFolder);

        if (!IsPlanned)
        {
            SetRestrictedZone();
        }

        // On load, the saved vehicle rules are copied onto the node. This path needs
        // SetObjectFromSerializer to have filled both lists first. An empty list leaves the node
        // as it is.
        if (spawnFromSerializable)
        {
            if (allowedVehicleTypes.Count > 0)
            {
                // ResetAllowedVehicleTypes lists 22 types, so a saved list longer than that is
                // thrown away and the node is reset. A list of 22 or fewer is assigned as is, and
                // the node then shares this same list instance.
                if (allowedVehicleTypes.Count > 22)
                {
                    roadNodeAttacher.roadNode.ResetAllowedVehicleTypes();
                }
                else
                {
                    roadNodeAttacher.roadNode.allowedVehicleTypes = allowedVehicleTypes;
                }
            }
            if (allowedVehicleSubTypes.Count > 0)
            {
                roadNodeAttacher.roadNode.allowedVehicleSubTypes = allowedVehicleSubTypes;
            }

            // One-way roads get their sprite from SetAsOneWay during loading, so only two-way
            // roads refresh it here.
            if (!isOneWayRoad)
            {
                SetVehicleAllowedSprite();
            }

            // disable vehicle rule picker toggling
            initialRightClickAdd = false;
        }
        else
        {
            // A newly placed road starts with the node's default rules for both types and
            // sub-types.
            roadNodeAttacher.roadNode.ResetAllowedVehicleSubTypes();
            roadNodeAttacher.roadNode.ResetAllowedVehicleTypes();
        }
    }

    public override void ChangeToBuilt(bool activateOnBuild)
    {
        base.ChangeToBuilt(activateOnBuild);

        SetRestrictedZone();
    }

    /// <summary>
    /// Turns each GlobalZone person node on the border into a RestrictedZone. On load, cells that
    /// hold a floor tile are skipped.
    /// </summary>
    private void SetRestrictedZone()
    {
        // set the surrounding zones of persons as restricted zones
        Vector3[] zoneArray = GetAllBorderPositions();
        for (int i = 0; i < zoneArray.Length; i++)
        {
            // Nodes in any other zone type keep their zone.
            if (!spawnFromSerializable || (spawnFromSerializable && !TiledObjectsManager.Instance.ContainsTileable(zoneArray[i], Enums.TileType.Floor)))
                if (GridManager.TryGetPersonNodeFromPosition(zoneArray[i], out Nodes.PersonNode pn) && pn.GenericZoneType ==  Enums.GenericZoneType.GlobalZone)
                {
                    pn.GenericZoneType = Enums.GenericZoneType.RestrictedZone;
                }
        }
    }

    public override void Remove()
    {
        // Traffic nodes are always refreshed, but neighbouring builders only if the road had been
        // built or was being taken down.
        base.Remove();

        TrafficController.Instance.UpdateSurroundingNodes(FloorPosition, snapSize);

        if (isBuilt || deconstructionInProgress)
        {
            BuildingController.Instance.UpdateSurroundingBuilders(FloorPosition, this);
        }

        // set the surrounding restricted zones of persons back to global zones
        Vector3[] zoneArray = GetAllBorderPositions();
        for (int i = 0; i < zoneArray.Length; i++)
        {
            if (!TiledObjectsManager.Instance.ContainsTileable(zoneArray[i], Enums.TileType.Floor))
                if (GridManager.TryGetPersonNodeFromPosition(zoneArray[i], out Nodes.PersonNode pn) && pn.GenericZoneType == Enums.GenericZoneType.RestrictedZone)
                {
                    pn.GenericZoneType = Enums.GenericZoneType.GlobalZone;
                }
        }
    }

    // interface Road
    public void UpdateBuilders(Vector2 startPos, Vector2 endPos)
    {
        // traffic node updates
        TrafficController.Instance.UpdateRoadNodesBetween(startPos, endPos, Floor);

        // update all surrounding road builders between startPos and endPos
        BuildingController.Instance.UpdateBuildersByTypeAndPos<RoadBuilder, PlaceableRoad>(startPos, endPos, snapSize, Floor, GridManager.GetStructureByTypeFromPosition<PlaceableRoad>);
    }

    /// <summary>
    /// The arrow renderer is shown only when the main sprite is shown and there is something to
    /// draw: a one-way arrow, or custom rules once the road is placed.
    /// </summary>
    public override void ToggleSprite(bool value)
    {
        mainSpriteRenderer.enabled = value;
        SetToggleOneWaySprite(value && (isOneWayRoad || (isPlaced && roadNodeAttacher.roadNode.HasCustomRules)));
        base.ToggleSprite(value);
    }

    /// <summary>
    /// Roads outside on ground or upper floors follow the base visibility rule. Roads inside, or on
    /// a negative floor, show only on their own floor.
    /// </summary>
    public override bool ShouldShowOnFloor(int floor)
    {
        if (Floor >= 0 && !isInside)
        {
            return base.ShouldShowOnFloor(floor);
        }
        else
        {
            return Floor == floor;
        }
    }

    /// <summary>
    /// Resetting the vehicle rules first means a road always has the full default rules when it is
    /// made one-way or two-way again.
    /// </summary>
    public void SetAsOneWay(bool value, float rotation)
    {
        ResetAllowedVehicleTypes();
        ResetAllowedVehicleSubTypes();

        isOneWayRoad = value;
        // The float is cut to an int, so 90.7 is stored as 90 and the arrow is drawn at 180
        // degrees.
        oneWayDirection = (int)rotation;
        // The scale is reset so the arrow is drawn at its normal size.
        oneWayArrowSprite.transform.localScale = Vector3.one;
        oneWayArrowSprite.transform.eulerAngles = new Vector3(0, 0, (int)rotation + 90);
        SetToggleOneWaySprite(value);
        oneWayArrowSprite.sprite = SingletonNonDestroy<DataPlaceholderUI>.Instance.oneWayRoadArrow;
        oneWayArrowSprite.material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetLitNonLitMateral(!isInside, true, true);
        // The node attacher gets the same int direction as the sprite.
        roadNodeAttacher.SetAsOneWay(value, (int)rotation);
    }

    public void SetFoundationType(Enums.FoundationType foundation)
    {
        Foundation = foundation; // triggers a set for quality
        // Before placement, the builder preview shows the double-end piece for the new foundation.
        if (!isPlaced)
        {
            RoadBuilder rb = transform.GetComponent<RoadBuilder>();
            rb.spriteRenderer.sprite = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetRoadSprite(roadType, foundation, Enums.BuilderPieceType.DoubleEnd);
        }
    }

    /// <summary>
    /// Public roads offer asphalt (Medium) and concrete (High). Other road types also offer grass
    /// (Low), and their variation indices run in the opposite order.
    /// </summary>
    public override Variation[] GetVariations()
    {
        if (roadType == Enums.RoadType.PublicRoad)
        {
            List<Variation> variations = new List<Variation>()
           {
               new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.asphaltSprite, LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.2")),
               new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.High, 1, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.concreteSprite, LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.3")),
           };

            // The loop walks backwards so RemoveAt does not shift entries it has not checked yet.
            // Locked variations are dropped, so the array can be empty.
            for (int i = variations.Count - 1; i >= 0; i--)
            {
                if (!ProgressionManager.Instance.IsStructureUnlocked(structureType, variations[i]))
                {
                    variations.RemoveAt(i);
                }
            }

            return variations.ToArray();
        }
        else
        {
            List<Variation> variations = new List<Variation>()
           {
               new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 2, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.grassSprite, LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.6")),
               new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 1, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.asphaltSprite, LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.2")),
               new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.High, 0, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.concreteSprite, LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.3")),
           };

            for (int i = variations.Count - 1; i >= 0; i--)
            {
                if (!ProgressionManager.Instance.IsStructureUnlocked(structureType, variations[i]))
                {
                    variations.RemoveAt(i);
                }
            }

            return variations.ToArray();
        }
    }

    public override void SetVariation(Enums.ThreeStepScale sizeType, Enums.QualityType qualityType, int variationIndex, bool invokedAtPlacement)
    {
        // Setting the quality also changes Foundation, because Foundation is derived from
        // objectQuality.
        objectQuality = qualityType;

        // Only the grass variant gets the special description sprite and the smaller 1.35 size,
        // and only before placement.
        if (!isPlaced && qualityType == Enums.QualityType.Low)
        {
            descriptionSpriteOverrider = SingletonNonDestroy<DataPlaceholderStructures>.Instance.serviceRoadGrassPlaceable;
            descriptionSizeModifier = 1.35f;
        }
        else
        {
            descriptionSpriteOverrider = null;
            descriptionSizeModifier = 1.5f;
        }
        // Passes back the foundation just derived from the new quality, so the preview sprite is
        // refreshed.
        SetFoundationType(Foundation);
    }

    // string options for right-click context menu
    public override bool HasOptions()
    {
        // One-way nodes hide the menu. initialRightClickAdd keeps it open until a loaded road has
        // been placed.
        return !roadNodeAttacher.roadNode.isOneWay || initialRightClickAdd ;
    }

    /// <summary>
    /// Each toggle starts from the node's current rule. Road types other than public and service
    /// roads get an empty list.
    /// </summary>
    public override List<RightClickOption> GetObjectOptions()
    {
        List<RightClickOption> optionsList = new List<RightClickOption>();

        if (roadType == Enums.RoadType.PublicRoad)
        {

            optionsList.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.0"), ResetAllowedVehicleTypes) { colors = Enums.Colors.green });
            optionsList.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.4"), DisableAllVehicleTypes) { colors = Enums.Colors.red });

            // Public roads control the Unspecified and Taxi sub-types here, as well as a few whole
            // vehicle types.
            optionsList.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.5"), (bool value) => { SetAllowedVehicleSubType(Enums.VehicleSubType.Unspecified, value); }, VehicleSubAllowed(Enums.VehicleSubType.Unspecified)) { colors = Enums.Colors.orange });
            optionsList.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.7"), (bool value) => { SetAllowedVehicleSubType(Enums.VehicleSubType.Taxi, value); }, VehicleSubAllowed(Enums.VehicleSubType.Taxi)) { colors = Enums.Colors.orange });

            optionsList.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.8"), (bool value) => { SetAllowedVehicleType(Enums.VehicleType.Bus, value); }, VehicleAllowed(Enums.VehicleType.Bus)) { colors = Enums.Colors.orange });
            optionsList.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.9"), (bool value) => { SetAllowedVehicleType(Enums.VehicleType.DeliveryTruck, value); }, VehicleAllowed(Enums.VehicleType.DeliveryTruck)) { colors = Enums.Colors.orange });
            optionsList.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.10"), (bool value) => { SetAllowedVehicleType(Enums.VehicleType.ContractorShuttle, value); }, VehicleAllowed(Enums.VehicleType.ContractorShuttle)) { colors = Enums.Colors.orange });

        }
        else if (roadType == Enums.RoadType.ServiceRoad)
        {
            optionsList.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.0"), ResetAllowedVehicleTypes) { colors = Enums.Colors.green });
            optionsList.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.4"), DisableAllVehicleTypes) { colors = Enums.Colors.red });

            optionsList.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("generic.key.service-truck"), (bool value) => { SetAllowedVehicleType(Enums.VehicleType.ServiceTruck, value); }, VehicleAllowed(Enums.VehicleType.ServiceTruck)) { colors = Enums.Colors.airportCEOYellow });
            optionsList.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("generic.key.stair-truck"), (bool value) => { SetAllowedVehicleType(Enums.VehicleType.StairTruck, value); }, VehicleAllowed(Enums.VehicleType.StairTruck)) { colors = Enums.Colors.airportCEOYellow });
            optionsList.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.13"), (bool value) => { SetAllowedVehicleType(Enums.VehicleType.FuelTruckAvgas100LL, value); }, VehicleAllowed(Enums.VehicleType.FuelTruckAvgas100LL)) { colors = Enums.Colors.airportCEOYellow });
            optionsList.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.12"), (bool value) => { SetAllowedVehicleType(Enums.VehicleType.FuelTruckJetA1, value); }, VehicleAllowed(Enums.VehicleType.FuelTruckJetA1)) { colors = Enums.Colors.airportCEOYellow });
            optionsList.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.14"), (bool value) => { SetAllowedVehicleType(Enums.VehicleType.BeltLoaderTruck, value); }, VehicleAllowed(Enums.VehicleType.BeltLoaderTruck)) { colors = Enums.Colors.airportCEOYellow });
            optionsList.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.15"), (bool value) => { SetAllowedVehicleType(Enums.VehicleType.LargeBeltLoaderTruck, value); }, VehicleAllowed(Enums.VehicleType.LargeBeltLoaderTruck)) { colors = Enums.Colors.airportCEOYellow });
            optionsList.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.16"), (bool value) => { SetAllowedVehicleType(Enums.VehicleType.PushbackTruck, value); }, VehicleAllowed(Enums.VehicleType.PushbackTruck)) { colors = Enums.Colors.airportCEOYellow });
            optionsList.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.17"), (bool value) => { SetAllowedVehicleType(Enums.VehicleType.LargePushbackTruck, value); }, VehicleAllowed(Enums.VehicleType.LargePushbackTruck)) { colors = Enums.Colors.airportCEOYellow });
            optionsList.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("generic.key.catering-trucks"), (bool value) => { SetAllowedVehicleType(Enums.VehicleType.CateringTruck, value); }, VehicleAllowed(Enums.VehicleType.CateringTruck)) { colors = Enums.Colors.airportCEOYellow });
            optionsList.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("generic.key.aircraft-cabin-cleaning-trucks"), (bool value) => { SetAllowedVehicleType(Enums.VehicleType.AircraftCabinCleaningTruck, value); }, VehicleAllowed(Enums.VehicleType.AircraftCabinCleaningTruck)) { colors = Enums.Colors.airportCEOYellow });
            optionsList.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("generic.key.airside-shuttle-buses-remote-stand"), (bool value) => { SetAllowedVehicleType(Enums.VehicleType.AirsideShuttleBus, value); }, VehicleAllowed(Enums.VehicleType.AirsideShuttleBus)) { colors = Enums.Colors.airportCEOYellow });
            optionsList.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("generic.key.service-cars-remote-stand"), (bool value) => { SetAllowedVehicleType(Enums.VehicleType.ServiceCar, value); }, VehicleAllowed(Enums.VehicleType.ServiceCar)) { colors = Enums.Colors.airportCEOYellow });
            optionsList.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("generic.key.de-icing-trucks"), (bool value) => { SetAllowedVehicleType(Enums.VehicleType.DeicingTruck, value); }, VehicleAllowed(Enums.VehicleType.DeicingTruck)) { colors = Enums.Colors.magenta });
            optionsList.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.18"), (bool value) => { SetAllowedVehicleType(Enums.VehicleType.FireTruck, value); }, VehicleAllowed(Enums.VehicleType.FireTruck)) { colors = Enums.Colors.red });
            optionsList.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.19"), (bool value) => { SetAllowedVehicleType(Enums.VehicleType.Ambulance, value); }, VehicleAllowed(Enums.VehicleType.Ambulance)) { colors = Enums.Colors.orange });
            optionsList.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.20"), (bool value) => { SetAllowedVehicleType(Enums.VehicleType.AirportPoliceCar, value); }, VehicleAllowed(Enums.VehicleType.AirportPoliceCar)) { colors = Enums.Colors.blue });
            // The same key and type as the public road's delivery option; SetAllowedVehicleType
            // also toggles fluid supply trucks along with it.
            optionsList.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.9"), (bool value) => { SetAllowedVehicleType(Enums.VehicleType.DeliveryTruck, value); }, VehicleAllowed(Enums.VehicleType.DeliveryTruck)) { colors = Enums.Colors.orange });
        }
        return optionsList;
    }

    public bool VehicleAllowed(Enums.VehicleType vehicleType)
    {
        return roadNodeAttacher.roadNode.VehicleAllowed(vehicleType);
    }

    public bool VehicleSubAllowed(Enums.VehicleSubType vehicleSubType)
    {
        return roadNodeAttacher.roadNode.VehicleSubAllowed(vehicleSubType);
    }

    public void SetAllowedVehicleType(Enums.VehicleType vehicleType, bool status)
    {
        roadNodeAttacher.roadNode.SetAllowedVehicleType(vehicleType, status);

        // Delivery and fluid supply trucks are always switched together, so one menu entry
        // controls both.
        if (vehicleType == Enums.VehicleType.DeliveryTruck)
        {
            roadNodeAttacher.roadNode.SetAllowedVehicleType(Enums.VehicleType.FluidSupplyTruck, status);
        }

        SetVehicleAllowedSprite();
    }

    public void SetAllowedVehicleSubType(Enums.VehicleSubType vehicleSubType, bool status)
    {
        roadNodeAttacher.roadNode.SetAllowedVehicleSubType(vehicleSubType, status);

        // always make sure that persons and busses are allowed on taxi lanes
        if (!roadNodeAttacher.roadNode.VehicleAllowed(Enums.VehicleType.PersonCar))
        {
            roadNodeAttacher.roadNode.SetAllowedVehicleType(Enums.VehicleType.PersonCar, true);
            roadNodeAttacher.roadNode.SetAllowedVehicleType(Enums.VehicleType.MiniBus, true);
        }

        SetVehicleAllowedSprite();
    }

    /// <summary>
    /// Resets the node first and then rebuilds the local lists. These local lists are the defaults
    /// used later when SetAsOneWay runs during load.
    /// </summary>
    public void ResetAllowedVehicleTypes()
    {
        roadNodeAttacher.roadNode.ResetAllowedVehicleTypes();
        // This also refreshes the sprite, and it is refreshed again at the end of this method.
        ResetAllowedVehicleSubTypes();

        // The 22 entries here set the size limit that ChangeToPlaced checks against.
        allowedVehicleTypes = new List<Enums.VehicleType>()
        {
            Enums.VehicleType.PersonCar,
            Enums.VehicleType.Ambulance,
            Enums.VehicleType.Bus,
            Enums.VehicleType.ContractorShuttle,
            Enums.VehicleType.FuelTruckAvgas100LL,
            Enums.VehicleType.FuelTruckJetA1,
            Enums.VehicleType.FluidSupplyTruck,
            Enums.VehicleType.BeltLoaderTruck,
            Enums.VehicleType.AirportPoliceCar,
            Enums.VehicleType.DeliveryTruck,
            Enums.VehicleType.PushbackTruck,
            Enums.VehicleType.StairTruck,
            Enums.VehicleType.AirsideShuttleBus,
            Enums.VehicleType.ServiceCar,
            Enums.VehicleType.MiniBus,
            Enums.VehicleType.CateringTruck,
            Enums.VehicleType.FireTruck,
            Enums.VehicleType.DeicingTruck,
            Enums.VehicleType.AircraftCabinCleaningTruck,
            Enums.VehicleType.LargePushbackTruck,
            Enums.VehicleType.LargeBeltLoaderTruck,
            Enums.VehicleType.ServiceTruck
        };

        SetVehicleAllowedSprite();
    }

    public void ResetAllowedVehicleSubTypes()
    {
        roadNodeAttacher.roadNode.ResetAllowedVehicleSubTypes();

        allowedVehicleSubTypes = new List<Enums.VehicleSubType>()
        {
            Enums.VehicleSubType.Unspecified,
            Enums.VehicleSubType.Trailer,
            Enums.VehicleSubType.Taxi,
            Enums.VehicleSubType.HazardousHauler
        };

        SetVehicleAllowedSprite();
    }

    /// <summary>
    /// The node's lists are cleared in place, so any list that shares the same instance, such as
    /// one assigned in ChangeToPlaced, is emptied too.
    /// </summary>
    public void DisableAllVehicleTypes()
    {
        roadNodeAttacher.roadNode.allowedVehicleTypes.Clear();
        roadNodeAttacher.roadNode.allowedVehicleSubTypes.Clear();

        SetVehicleAllowedSprite();
    }

    // sprite
    public void SetVehicleAllowedSprite()
    {
        // The custom-rules icon wins over the one-way arrow, so a one-way road with custom rules
        // shows the rules icon.
        if (roadNodeAttacher.roadNode.HasCustomRules)
        {
            oneWayArrowSprite.sprite = SingletonNonDestroy<DataPlaceholderUI>.Instance.allowedVehiclesOnlyIcon;
        }
        else
        {
            if (isOneWayRoad)
            {
                oneWayArrowSprite.sprite = SingletonNonDestroy<DataPlaceholderUI>.Instance.oneWayRoadArrow;
            }
            else
            {
                oneWayArrowSprite.sprite = null;
            }
        }

        // Whenever a sprite was chosen, the renderer is turned on with the material for inside or
        // outside. With no sprite, it is hidden and its scale reset.
        if (oneWayArrowSprite.sprite != null)
        {
            SetToggleOneWaySprite(true);
            oneWayArrowSprite.material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetLitNonLitMateral(!isInside, true, true);
        }
        else
        {
            oneWayArrowSprite.transform.localScale = Vector3.one;
            SetToggleOneWaySprite(false);
        }
    }

    // save
    public void SetObjectFromSerializer(PlaceableRoadSerializable plrs)
    {
        // Order matters: the base state and foundation quality load first, then the road fields,
        // then one-way setup, which replaces the loaded vehicle lists with the defaults.
        base.SetObjectFromSerializer((PlaceableStructureSerializable)plrs);
        roadType = plrs.roadType;
        isOneWayRoad = plrs.isOneWayRoad;
        oneWayDirection = plrs.oneWayDirection;
        allowedVehicleTypes = plrs.allowedVehicleTypes;
        allowedVehicleSubTypes = plrs.allowedVehicleSubTypes;
        if (isOneWayRoad) SetAsOneWay(isOneWayRoad, oneWayDirection);
        // Reapplies the loaded foundation so an unplaced road's builder sprite matches it.
        SetFoundationType(Foundation);
    }
}

/// <summary>
/// Save data for a road, which SetObjectFromSerializer reads back.
/// </summary>
[Serializable]
public class PlaceableRoadSerializable : PlaceableStructureSerializable
{
    // store info about state of this object here
    public Enums.RoadType roadType;
    public bool isOneWayRoad;
    public int oneWayDirection;
    public List<Enums.VehicleType> allowedVehicleTypes;
    public List<Enums.VehicleSubType> allowedVehicleSubTypes;

    // store info from an object
    public void SetObjectForSerializer(PlaceableRoad plr)
    {
        base.SetObjectForSerializer((PlaceableStructure)plr);
        roadType = plr.roadType;
        isOneWayRoad = plr.isOneWayRoad;
        oneWayDirection = plr.oneWayDirection;
        // These hold the node's list instances by reference, not copies, so they show the node's
        // rules at the moment of saving.
        allowedVehicleTypes = plr.roadNodeAttacher.roadNode.allowedVehicleTypes;
        allowedVehicleSubTypes = plr.roadNodeAttacher.roadNode.allowedVehicleSubTypes;
    }
}
