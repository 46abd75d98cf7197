/*
 * An entrance tunnel through which vehicles enter and leave the map. It may only be placed where
 * its outside point is off the valid grid. Placing it registers it with `TrafficController`, marks
 * its footprint as a restricted zone and adds it to the main grid. Placing also starts two endless
 * coroutines: one refreshes the road builders and the other probes, by vehicle path requests,
 * which destination structures are reachable. `TravelDirection` (Unspecified, Arrival or
 * Departure) drives the arrows, the one-way road nodes and which entry/exit point is used.
 * Changing or demolishing a tunnel is refused when the other built tunnels would no longer cover
 * both arrivals and departures. The serializable class stores the direction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldEntranceTunnel : PlaceableStructure, IRoad
{
    private Transform outsidePositionCheck;
    /// <summary>
    /// Filled and pruned by `UpdateReachableStructures`, then read by the `IsConnected` queries.
    /// </summary>
    public List<PlaceableStructure> reachableStructures = new List<PlaceableStructure>();
    public EntryExitPointPair EntryExitPointPair { get; private set; }

    private Transform EntryPoint => EntryExitPointPair.entryPoint;
    private Transform ExitPoint => EntryExitPointPair.exitPoint;

    public Enums.TravelDirection TravelDirection { get; set; }
    public Enums.FoundationType Foundation => Enums.FoundationType.Asphalt;
    public Enums.RoadType RoadType => Enums.RoadType.PublicRoad;

    public bool IsInside => false;
    private RoadBuilder[] roadBuilders;

    public SpriteRenderer[] entranceArrows, exitArrows;

    public RoadNodeAttacher[] roadNodesRight, roadNodesLeft;

    #region Mono

    protected override void Awake()
    {
        base.Awake();
        // These child objects are found by name, and a missing child leaves the field null.
        outsidePositionCheck = transform.Find("OutsideWorldPoint");

        EntryExitPointPair = new EntryExitPointPair { 
            entryPoint = transform.Find("RoadLocationPoints/VehicleSpawnPoint"),
            exitPoint = transform.Find("RoadLocationPoints/VehicleExitPoint")
        };

        entranceArrows = transform.Find("Sprite/EntranceArrows").GetComponentsInChildren<SpriteRenderer>(true);
        exitArrows = transform.Find("Sprite/ExitArrows").GetComponentsInChildren<SpriteRenderer>(true);

        roadBuilders = spriteTransform.Find("Roads").GetComponentsInChildren<RoadBuilder>();
    }

    #endregion

    #region Placement & Tile Management

    public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText)
    {
        // Placement is refused once the lookup already returns 10 tunnels.
        if (Singleton<BuildingController>.Instance.GetDynamicArrayOfSpecificStructureType(Enums.StructureType.WorldEntranceTunnel).Length >= 10)
        {
            helperText = LocalizationManager.GetLocalizedValue("WorldEntranceTunnel.cs.key.0");
            return false;
        }

        // The tunnel's `OutsideWorldPoint` must fall outside the grid, which keeps it at the map
        // edge.
        if (GridManager.IsValidGridPosition(outsidePositionCheck.position))
        {
            helperText = LocalizationManager.GetLocalizedValue("WorldEntranceTunnel.cs.key.placement");
            return false;
        }

        return base.IsLegalPosition(positionArray, ref helperText);
    }

    public override void ChangeToPlaced(bool setFolder)
    {
        base.ChangeToPlaced(setFolder);
        Singleton<TrafficController>.Instance.AddWorldEntranceTunnel(this);
        // `Remove` sets the same footprint back to `GlobalZone`.
        SetSpecificZoneAtPersonGrid(Enums.GenericZoneType.RestrictedZone);

        GridManager.AddObjectToMainGrid(GetFullPositions(), boundary.penalty, ReferenceBytes);

        // A freshly placed tunnel starts as Unspecified. A loaded one keeps the direction restored
        // by `SetObjectFromSerializer`.
        if (!spawnFromSerializable)
            TravelDirection = Enums.TravelDirection.Unspecified;

        StartCoroutine(UpdateBuilders());
        StartCoroutine(UpdateReachableStructures());
        SetDirectionArrows(TravelDirection);
        SetRoadNodeDirections(TravelDirection);

        if (Floor == 0)
        {//Demolish Vegetation that may lie in the front and back
            // Positions and vegetation are compared after rounding to ints. At most one plant is
            // demolished per position, because the inner loop breaks on the first match.
            var outsidePositions = Utils.GetAllPositionsBetweenPositions(transform.Find("OutsidePositions/PosA").position, transform.Find("OutsidePositions/PosB").position, Floor);
            var vegatationArray = Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.Vegetation);

            for (int i = 0; i < outsidePositions.Length; i++)
            {
                for (int k = 0; k < vegatationArray.Length; k++)
                {
                    if (Utils.RoundVectorToInt(vegatationArray[k].Position) == Utils.RoundVectorToInt(outsidePositions[i]))
                    {
                        Singleton<DemolitionController>.Instance.DemolishSinglePlaceableObject(vegatationArray[k]);
                        break;
                    }
                }
            }
        }
    }

    public override bool CanDemolish()
    {
        var allWorldEntranceTunnels = Singleton<BuildingController>.Instance.GetDynamicArrayOfSpecificStructureType(Enums.StructureType.WorldEntranceTunnel);

        // The last remaining tunnel can never be demolished.
        if (allWorldEntranceTunnels.Length <= 1)
        {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("WorldEntranceTunnel.cs.key.1"));
            return false;
        }

        if (!DemolishingAllowed(allWorldEntranceTunnels, TravelDirection))
        {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("WorldEntranceTunnel.cs.key.2"));
            return false;
        }

        return base.CanDemolish();
    }

    public override void Remove()
    {
        Singleton<TrafficController>.Instance.RemoveWorldEntranceTunnel(this);
        SingletonNonDestroy<GridController>.Instance.RemoveReferenceFromMainGrid(GetFullPositions(), ReferenceBytes);
        base.Remove();
        SetSpecificZoneAtPersonGrid(Enums.GenericZoneType.GlobalZone);
    }

    private Vector3[] GetFullPositions()
    {
        // Only the first person-grid boundary group is used, and it is expanded into every cell
        // between its start and end on the tunnel's floor.
        var groupBoundaryA = boundary.GetAllPersonGrid().array[0];
        return Utils.GetAllPositionsBetweenPositions(groupBoundaryA.startPos.position, groupBoundaryA.endPos.position, Floor);
    }

    private void SetSpecificZoneAtPersonGrid(Enums.GenericZoneType specificZoneType)
    {
        var positions = GetFullPositions();
        for (int i = 0; i < positions.Length; i++)
        {
            SingletonNonDestroy<GridController>.Instance.SetGenericZoneTypeAtPosition(positions[i], specificZoneType);
        }
    }

    public override bool CanInitiatePlacement()
    {
        return true;
    }

    public override bool ShouldShowOnFloor(int floor)
    {
        // Tunnels at ground level or above show on every non-negative floor. A basement tunnel
        // shows only on its own floor.
        if (Floor >= 0)
            return floor >= 0;
        else
            return floor == Floor;
    }

    public override bool CanBuildOnFloor(int floor)
    {
        // Tunnels can be built only on the ground floor or below.
        return floor <= 0;
    }

    #endregion

    #region IRoad

    public IEnumerator UpdateBuilders()
    {
        // A random real-time delay of 0 to 3 seconds staggers tunnels that start together.
        yield return new WaitForSecondsRealtime(Utils.RandomRangeF(0, 3));

        // `count` starts at 5, so the first pass raises it to 6 and updates node attachers at
        // once. Resetting it inside the loop means only the first non-null builder in that pass
        // gets `UpdateNodeAttacher`. The next attacher update comes six passes later.
        int count = 5;
        while (true)
        {
            count++;
            for (int i = 0; i < roadBuilders.Length; i++)
            {
                if (roadBuilders[i] != null)
                {
                    roadBuilders[i].UpdatePiece();

                    if (count > 5)
                    {
                        roadBuilders[i].UpdateNodeAttacher();
                        count = 0;
                    }
                }

                // One frame is yielded per array entry, null or not, which spreads the work across
                // frames.
                yield return null;
            }

            // Between passes the coroutine waits a random whole number of real-time seconds drawn
            // from the 10–15 range.
            yield return new WaitForSecondsRealtime(Utils.RandomRangeI(10, 15));
        }
    }

    public IEnumerator UpdateReachableStructures()
    {
        // Paths are requested only after loading completes.
        while (!SaveLoadGameDataController.loadComplete)
            yield return null;

        yield return new WaitForSecondsRealtime(Utils.RandomRangeF(0, 2));

        while (true)
        {
            var allStructures = Singleton<BuildingController>.Instance.allStructuresArray.ToArray();

            for (int i = 0; i < allStructures.Length; i++)
            {
                if (allStructures[i] is PlaceableStructure structure)
                {
                    // Only vehicle destination types are probed.
                    if (structure.structureType == Enums.StructureType.BusStop || 
                        structure.structureType == Enums.StructureType.TaxiStop || 
                        structure.structureType == Enums.StructureType.CarStop ||
                        structure.structureType == Enums.StructureType.PersonCarParkingLot ||
                        structure.structureType == Enums.StructureType.RoadCheckPoint ||
                        structure.structureType == Enums.StructureType.CateringDepot ||
                        structure.structureType == Enums.StructureType.ContractorTransferSite ||
                        structure.structureType == Enums.StructureType.DeliverySite)
                    {
                        // `pathSuccess` is reset before each request. `OnVehiclePathFound` sets
                        // both fields, and this loop polls `pathInProgress` each frame, so only
                        // one request is outstanding at a time.
                        pathSuccess = false;
                        var vehicleAccessable = structure as IVehicleAccessible;
                        // The path starts at the spawn point on the tunnel's floor.
                        // Vehicle-accessible structures are targeted at their arrival entry/exit
                        // point on their own floor; other structures at `FloorPosition`.
                        PathRequestManagerVehicle.Instance.RequestPath(
                            Utils.SetZ(EntryExitPointPair.entryPoint.position, Floor),
                            vehicleAccessable != null ? Utils.SetZ(vehicleAccessable.GetEntryExitPoint(Enums.VehicleType.All, Enums.TravelDirection.Arrival), vehicleAccessable.Floor) : structure.FloorPosition,
                            RoadType,
                            vehicleAccessable != null ? vehicleAccessable.RequestingVehicleType : Enums.VehicleType.Unspecified,
                            vehicleAccessable != null ? vehicleAccessable.RequestingVehicleSubType : Enums.VehicleSubType.Unspecified,
                            OnVehiclePathFound,
                            true);

                        pathInProgress = true;
                        while (pathInProgress)
                            yield return null;

                        // Structures that compare equal to null after the wait are left out of the
                        // list update.
                        if (structure != null)
                        {
                            if (pathSuccess)
                                reachableStructures.AddIfNotContains(structure);
                            else
                                reachableStructures.Remove(structure);
                        }
                    }
                }
            }

            yield return new WaitForSecondsRealtime(Utils.RandomRangeI(10, 15));
        }
    }

    private bool pathInProgress;
    private bool pathSuccess;

    private void OnVehiclePathFound(Nodes.RoadNode[] path, bool success)
    {
        pathSuccess = success;
        pathInProgress = false;
    }

    public bool IsConnectedToStructure(byte[] refernceBytes)
    {
        for (int i = 0; i < reachableStructures.Count; i++)
        {
            // `==` on byte arrays compares references, so only the very same array instance
            // matches, not arrays with equal contents.
            if (reachableStructures[i].ReferenceBytes == refernceBytes)
                return true;
        }

        return false;
    }

    public bool IsConnectedToVehicleCompatibleStructure(Enums.VehicleType vehicleType, Enums.VehicleSubType vehicleSubType, Enums.DeliveryContentType deliveryContentType, bool pickUpOnly)
    {
        for (int i = 0; i < reachableStructures.Count; i++)
        {
            if (Singleton<TrafficController>.Instance.IsStructureCompatibleWithVehicle(reachableStructures[i].structureType, vehicleType, vehicleSubType, deliveryContentType))
            {
                // In pick-up mode, a transit structure counts only if someone is queued there. A
                // compatible structure of any other type counts at once.
                if (pickUpOnly)
                {
                    if (reachableStructures[i] is TransitStructureController transitSite)
                    {
                        if (transitSite.GetCurrentNbrOfQueuers() <= 0)
                            continue;

                        return true;
                    }
                }

                return true;
            }
        }

        return false;
    }

    public bool IsConnectedToStructureAwaitingShipment(Enums.DeliveryContentType deliveryContentType)
    {
        for (int i = 0; i < reachableStructures.Count; i++)
        {
            if (Singleton<TrafficController>.Instance.IsStructureCompatibleWithDeliveryContent(reachableStructures[i].structureType, deliveryContentType))
            {
                // A `RoadCheckPoint` counts without a pending shipment. Other compatible
                // structures need a shipment for their `ReferenceID`.
                if (reachableStructures[i].structureType == Enums.StructureType.RoadCheckPoint || Singleton<AirportDeliveryController>.Instance.DoesShipmentExistForDeliveryObject(reachableStructures[i].ReferenceID))
                    return true;
            }
        }

        return false;
    }

    private bool AlterationAllowed(DynamicSimpleArray<PlaceableStructure> worldEntranceTunnels, Enums.TravelDirection requestedDirection)
    {
        // Unspecified is always allowed. Otherwise each direction counts as covered if it is the
        // one requested, or if another built tunnel is Unspecified or uses that direction. For
        // example, if the only other tunnel is Departure, asking for Arrival passes but asking for
        // Departure fails. With no other built tunnel the loop never runs and the result is false.
        if(requestedDirection == Enums.TravelDirection.Unspecified)
            return true;

        bool Arrival = false, Departure = false;

        for (int i = 0; i < worldEntranceTunnels.Length; i++)
        {
            if (worldEntranceTunnels.array[i] is WorldEntranceTunnel wet && wet != null && wet != this && wet.isBuilt)
            {
                var direction = wet.TravelDirection;

                if (!Arrival)
                    Arrival = requestedDirection == Enums.TravelDirection.Arrival ||
                        direction == Enums.TravelDirection.Unspecified ||
                        direction == Enums.TravelDirection.Arrival;

                if (!Departure)
                    Departure = requestedDirection == Enums.TravelDirection.Departure ||
                        direction == Enums.TravelDirection.Unspecified ||
                        direction == Enums.TravelDirection.Departure;
            }
        }

        return Arrival && Departure;
    }

    private bool DemolishingAllowed(DynamicSimpleArray<PlaceableStructure> worldEntranceTunnels, Enums.TravelDirection demolishedDirection)
    {
        bool Arrival = false, Departure = false;

        for (int i = 0; i < worldEntranceTunnels.Length; i++)
        {
            if (worldEntranceTunnels.array[i] is WorldEntranceTunnel wet && wet != null && wet != this && wet.isBuilt)
            {
                // Any other built tunnel with the same direction or Unspecified allows demolition
                // at once. Otherwise the others must hold both an Arrival and a Departure tunnel;
                // for example, an Unspecified tunnel can go when the others are one Arrival and
                // one Departure.
                if (wet.TravelDirection == demolishedDirection || wet.TravelDirection == Enums.TravelDirection.Unspecified)
                    return true;

                if (!Arrival)
                    Arrival = wet.TravelDirection == Enums.TravelDirection.Arrival;

                if (!Departure)
                    Departure = wet.TravelDirection == Enums.TravelDirection.Departure;
            }
        }

        return Arrival && Departure;
    }

    public bool CanUse(Enums.TravelDirection travelDirection)
    {
        // An Unspecified tunnel serves both directions.
        if (TravelDirection == Enums.TravelDirection.Unspecified)
            return true;

        return travelDirection == TravelDirection;
    }

    public Transform GetRandomEntryExitPoint(Enums.TravelDirection travelDirection)
    {
        // A two-way tunnel picks by the direction asked for: the entry point for Arrival, the exit
        // point otherwise. A one-way tunnel picks either point with a 50% chance.
        if(TravelDirection == Enums.TravelDirection.Unspecified)
            return travelDirection == Enums.TravelDirection.Arrival ? EntryPoint : ExitPoint;

        return Utils.ChanceOccured(0.5f) ? EntryPoint : ExitPoint;
    }

    #endregion

    #region Getters

    public override GameWorldClickData GetGameWorldClickData()
    {
        // At 90 or 270 degrees the click area is an 8×124 box offset 50 down. Otherwise it is a
        // 124×8 box offset 50 left.
        return (transform.eulerAngles.z == 90 || transform.eulerAngles.z == 270) ?
            new GameWorldClickData(new Vector2(transform.position.x, transform.position.y - 50), new Vector2[] { new Vector2(8, 124) }, Vector2.zero, 0) :
            new GameWorldClickData(new Vector2(transform.position.x - 50, transform.position.y), new Vector2[] { new Vector2(124, 8) }, Vector2.zero, 0);
    }

    #endregion

    public bool SetTravelDirection(Enums.TravelDirection direction)
    {
        // An unchanged direction returns false without validation or any update.
        if(TravelDirection == direction)
            return false;

        if (!AlterationAllowed(Singleton<BuildingController>.Instance.GetDynamicArrayOfSpecificStructureType(Enums.StructureType.WorldEntranceTunnel), direction))
        {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("WorldEntranceTunnel.cs.key.3"));
            return false;
        }

        TravelDirection = direction;
        SetDirectionArrows(TravelDirection);
        SetRoadNodeDirections(TravelDirection);
        // Arrows and road nodes are updated first, then a generic connection update is triggered.
        Singleton<ConnectionManager>.Instance.TriggerUpdate(Enums.ConnectionTriggerType.Generic);
        return true;
    }

    private void SetRoadNodeDirections(Enums.TravelDirection travelDirection)
    {
        void SetDirection(RoadNodeAttacher[] roadNodes, bool value, int rotation)
        {
            for (int i = 0; i < roadNodes.Length; i++)
            {
                roadNodes[i].SetAsOneWay(value, rotation);
            }
        }

        // Two-way: neither node set is one-way. The left nodes get the tunnel angle plus 90 and
        // the right nodes the angle minus 90, both passed through `CorrectNegativeAngleValueAlt`.
        if (travelDirection == Enums.TravelDirection.Unspecified)
        {
            SetDirection(roadNodesLeft, false, ((int)transform.eulerAngles.z + 90).CorrectNegativeAngleValueAlt());
            SetDirection(roadNodesRight, false, ((int)transform.eulerAngles.z - 90).CorrectNegativeAngleValueAlt());

            return;
        }

        if (travelDirection == Enums.TravelDirection.Arrival)
        {
            // Arrival makes both lanes one-way along the tunnel's own angle. Departure uses the
            // angle minus 180; for example, 90 gives -90 before correction.
            SetDirection(roadNodesRight, true, (int)transform.eulerAngles.z);
            SetDirection(roadNodesLeft, true, (int)transform.eulerAngles.z);
        }
        else
        {
            SetDirection(roadNodesRight, true, ((int)transform.eulerAngles.z - 180).CorrectNegativeAngleValueAlt());
            SetDirection(roadNodesLeft, true, ((int)transform.eulerAngles.z - 180).CorrectNegativeAngleValueAlt());
        }
    }

    private void SetDirectionArrows(Enums.TravelDirection travelDirection)
    {
        for (int i = 0; i < entranceArrows.Length; i++)
        {
            // Entrance arrows flip only for Departure, and exit arrows flip only for Arrival.
            entranceArrows[i].flipY = travelDirection == Enums.TravelDirection.Unspecified || travelDirection == Enums.TravelDirection.Arrival ? false : true;
        }

        for (int i = 0; i < exitArrows.Length; i++)
        {
            exitArrows[i].flipY = travelDirection == Enums.TravelDirection.Unspecified || travelDirection == Enums.TravelDirection.Departure ? false : true;
        }
    }

    public void SetObjectFromSerializer(WorldEntranceTunnelSerializable wets)
    {
        base.SetObjectFromSerializer(wets);
        // The direction is restored after the base state, and `ChangeToPlaced` keeps it because
        // `spawnFromSerializable` is set.
        TravelDirection = wets.travelDirection;
    }
}

[System.Serializable]
public class WorldEntranceTunnelSerializable : PlaceableStructureSerializable
{
    /// <summary>
    /// The only state this adds to the base serializable is the tunnel's direction.
    /// </summary>
    public Enums.TravelDirection travelDirection;

    public void SetObjectForSerializer(WorldEntranceTunnel wet)
    {
        base.SetObjectForSerializer(wet);
        travelDirection = wet.TravelDirection;
    }
}
