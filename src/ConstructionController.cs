using System;
using System.Linq;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class ConstructionController : Singleton<ConstructionController>
{
    #region data
    public ConstructionSimulationData constructionData;
    #endregion

    public bool simulateConstruction;
    public bool simulateConstructionMaterialUsage;

    [Header("Prefabs")]
    public GameObject constructionEffectPrefab;
    public GameObject constructionOverlayPrefab;

    private PoolHandler<ConstructionEffect> constructionEffectPool;
    private int nbrOfConstructionMaterialToOrder = 0;
    private DateTime lastTimeRescueVehicleWasSent;

    [Header("Variables")]
    public float constructionEnergyQuota = 10f;
    private readonly int nbrOfContractorsPerShuttle = 50;

    private List<ConstructionOrder> tempConstructionOrderList;

    public void Awake()
    {
        base.Awake();                                                   // initialize base class
        constructionData = new ConstructionSimulationData();            // initialize construction data
        tempConstructionOrderList = new List<ConstructionOrder>();      // reusable list for construction orders
        constructionEffectPool = new PoolHandler<ConstructionEffect>(constructionEffectPrefab, this.transform, 8, true, 32, DestroyObject);
    }                                                                   // END of Awake method

    public void StartConstructionSimulationCoroutines()
    {
        StartCoroutine(UpdateConstructionSimulation());                 // start the update loop after initialization
    }                                                                   // END of StartConstructionSimulationCoroutines method

    #region ---------- UPDATE CONSTRUCTION SIMULATION ----------

    // periodically update the construction simulation
    int constructionOrderValidationCounter = 20;
    int constructionMaterialValidationCounter = 10;
    int constructionMaterialValidationRatioCounter = 30;
    IEnumerator UpdateConstructionSimulation()
    {
        // The first pass must not run before the saved queue and objects exist, otherwise
        // validation would drop orders whose objects are not yet loaded.
        while (!SaveLoadGameDataController.loadComplete)
            yield return null;                                          // intentional delay, waits until loading is fully complete

        // Taken after loading so the first retrieval shuttle waits a full 15 minutes of game time
        // from this point.
        lastTimeRescueVehicleWasSent = TimeController.Instance.GetCurrentContinuousTime();

        while (true)
        {
            // With simulation off, every queued order is completed on each pass before the wait,
            // so no order ever waits for a contractor.
            if (!simulateConstruction && constructionData.Count > 0)
                ForceCompleteConstructionQueue();                                                                                                               // instantly complete construction if simulation is turned off

            // The loop waits one second here and again at the end, so each counter step spans
            // about two seconds. The "every 20 seconds" checks therefore run roughly every 40
            // seconds of real time.
            yield return Utils.oneSecondWait;                                                                                                                   

            // Counters start at their trigger values, so order validation and material cleanup
            // both run on the first pass.
            if (constructionOrderValidationCounter == 20)
            {
                ValidateConstructionOrders();                                                                                                                   // validate construction order claimants every 20 seconds
                constructionOrderValidationCounter = 0;
            }

            if (constructionMaterialValidationCounter == 10)
            {
                Singleton<AirportController>.Instance.ValidateExistingConstructionMaterial();                                                                   // clean up available construction material every 10 seconds
                constructionMaterialValidationCounter = 0;
            }

            // Orders material when a count is pending, or when there is queued work and either no
            // material exists at all or, on the 30-second tick, fewer than 1 piece per 100 orders.
            // Only the last two cases are also held back while a construction-material shipment
            // already exists.
            if (nbrOfConstructionMaterialToOrder > 0 || (constructionData.Count > 0 && (Singleton<AirportController>.Instance.allConstructionMaterial.Length == 0                             // if deliveries need to be ordered or if...
                || (constructionMaterialValidationRatioCounter == 30 && ConstructionOrderMaterialRatio < 0.01f)) && !Singleton<AirportDeliveryController>.Instance.DoesShipmentExistForContentType(Enums.DeliveryContentType.ConstructionMaterial)))
                AttemptOrderConstructionMaterial();                                                                                                             // .. here, simulate ordering new construction materials for more use, or if constructionMaterialValidationRatioCounter checks out and there is no material yet to use

            // The ratio counter is reset only after the order check, so the 30-second condition
            // above can fire on that same tick.
            if (constructionMaterialValidationRatioCounter == 30)
                constructionMaterialValidationRatioCounter = 0;

            // Yields into the cleanup coroutine, which pauses this loop until it finishes or until
            // demand returns.
            if (constructionData.Count == 0 && Singleton<AirportController>.Instance.allConstructionMaterial.Length > 0)
                yield return StartCoroutine(SimulateClearingOfUnusedConstructionMaterial());                                                                    // if there is no more demand, start simulating cleaning up on materials

            AnalyzeConstructionDemand();                                                                                                                        // analyze construction demand to adjust contractor behavior

            if (constructionData.Count > 0)                                                                                                                     // if there is demand, spot-check a random order in the queue
            {
                // Checks only one random order per pass, so stale physical orders are pruned
                // gradually rather than in one sweep.
                ConstructionOrder randomConstructionOrder = Utils.RandomItemInCollection(constructionData.orderQueue);
                if (randomConstructionOrder.IsPhysical && !randomConstructionOrder.isCompleted && !string.IsNullOrEmpty(randomConstructionOrder.constructionObjectReferenceID))
                {
                    PlaceableObject constructionObject = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(randomConstructionOrder.constructionObjectReferenceID);
                    // A missing object or one already built means the order has no work left, so
                    // it is removed without any completion handling.
                    if (constructionObject == null || constructionObject.isBuilt)                                                                               // validate construction orders and remove anything no longer needed in the queue
                        constructionData.RemoveOrder(randomConstructionOrder);
                }
            }

            constructionOrderValidationCounter++;
            constructionMaterialValidationCounter++;
            constructionMaterialValidationRatioCounter++;
            yield return Utils.oneSecondWait;
        }
    }                                                                   // END of UpdateConstructionSimulation methods

    #endregion ---------- END of UPDATE CONSTRUCTION SIMULATION ----------

    #region ---------- CONTRACTOR MANAGEMENT ----------

    // public methods to deploy and dismiss contractors

    public void DeployContractors(int nbrToCall)
    {
        Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.SummonContractos, false, 1f);
        SpawnContractors(nbrToCall);
    }                                                                   // END of DeployContractors method

    public void DismissContractors(int nbrToDismiss)
    {
        Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.DismissContractors, false, 1f);

        // Compares the statistics count rather than constructionData, so the message is shown
        // whenever no contractor is present even if the data still lists deployed ones.
        if(Singleton<StatisticsRepository>.Instance.NbrContractorsAtAirport == 0)
        {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("ConstructionController.cs.key.2"), false,  TMPro.TextAlignmentOptions.Center);
            return;
        }

        // reduce the amount by how much actually was ordered to dissapear
        //  (due to the simulation, it shouldn't go beyond 0)
        constructionData.nbrOfDeployedContractors -= Singleton<AirportController>.Instance.DismissContractors(nbrToDismiss);
        return;
    }                                                                   // END of DismissContractors method

    public void DismissAllContractors()
    {
        // Reads the property NbrOfDeployedContractors, which may differ from the field
        // nbrOfDeployedContractors used elsewhere.
        DismissContractors(constructionData.NbrOfDeployedContractors);   // just call the dismiss method with all deployed contractors
        return;
    }                                                                   // END of DismissAllContractors

    // private method ran periodically to determine the need for deployment of contractors
    int contractorsDeploymentValidityCounter = 0;

    private void AnalyzeConstructionDemand()                            // called by the Update Simulation method
    {
        // [1] figure out if there are contractors leaving but still in the world

        // if there are leaving workers found to be still existing in the world, call a bus to get them
        if (Singleton<AirportController>.Instance.LeavingConstructionWorkersExistInWorld() == true)
            AttemptSendContractorRetrievalVehicle();

        // [2] count all of the contractors, and if the number in the sim doesn't match the number in the world, and no contractor vehicles are active, then figure out the difference and add only the extra people

        if (++contractorsDeploymentValidityCounter >= 10)               // every 10 seconds, check if the numbers stil line up
        {
            // Only reconciles when no contractor shuttle is in the world or queued, because
            // contractors riding in shuttles are not yet counted as present.
            if (constructionData.nbrOfDeployedContractors > 0 && Singleton<TrafficController>.Instance.GetNbrOfVehiclesInWorldByType(Enums.VehicleType.ContractorShuttle) == 0
                                                              && Singleton<TrafficController>.Instance.GetNbrOfVehiclesInQueueByType(Enums.VehicleType.ContractorShuttle) == 0)
            {
                // With nobody present, all recorded contractors are spawned again without
                // being counted a second time.
                if (ContractorsExistInWorld() == false)                 // if nobody exists in the world, use the spawn method to create new contractors (or in any case, all contractors should now exist)
                    SpawnContractors(constructionData.nbrOfDeployedContractors, true);
                else if (constructionData.nbrOfDeployedContractors > constructionData.NbrOfDeployedContractors)     // if more exist in data, but there is more in the model than in the world, cheat in the ones that don't exist
                {
                    PersonController[] allPeople = Singleton<AirportController>.Instance.GetAllPersons();
                    int contractors = 0;
                    for (int i = allPeople.Length - 1; i >= 0; --i)                     // count all of the contractors that exist in the world
                        if (allPeople[i] is ContractorController)
                            ++contractors;

                    // ignoreAdd is true here so the respawned contractors are not counted a second
                    // time in nbrOfDeployedContractors.
                    if (contractors != constructionData.nbrOfDeployedContractors)      // if there are contractors missing from the world, add them in now
                        SpawnContractors(constructionData.nbrOfDeployedContractors - constructionData.NbrOfDeployedContractors, true); // spawn method to add new contractors in, but add anything after they've already been added into the data statistics
                }
            }

            contractorsDeploymentValidityCounter = 0;
        }

        return;
    }                                                                   // END of AnalyzeConstructionDemand methods


    // returns a boolean based on whether or not contractors exist
    public bool ContractorsExistInWorld()
    {
        return (Singleton<AirportController>.Instance.GetNumberOfContractorsInWorld() > 0);
    }                                                                   // END of ContractorsExistInWorld method


    // sends a private bus for contractors
    private void AttemptSendContractorRetrievalVehicle()
    {
        // At most one retrieval shuttle per 15 minutes of game time, and none while 3 or more
        // contractor shuttles are already in the world.
        if ((TimeController.Instance.GetCurrentContinuousTime() - lastTimeRescueVehicleWasSent).TotalMinutes >= 15 && Singleton<TrafficController>.Instance.GetNbrOfVehiclesInWorldByType(Enums.VehicleType.ContractorShuttle) < 3)
        {
            BusController con = MonoBehaviour.Instantiate(Singleton<TrafficController>.Instance.GetVehiclePrefab(Enums.VehicleType.ContractorShuttle)).GetComponent<BusController>();
            con.Initialize();
            // Type is set after Initialize so the instance is treated as a contractor shuttle
            // whatever the prefab's default is.
            con.vehicleModel.vehicleType = Enums.VehicleType.ContractorShuttle;                                             // manually assigning type
            Singleton<TrafficController>.Instance.AddVehicleToSpawnQueue(con, true, Enums.DeliveryContentType.Person, true);  // do not delay the vehicle
            lastTimeRescueVehicleWasSent = TimeController.Instance.GetCurrentContinuousTime();                              // mark last service timestamp
        }

        return;
    }                                                                   //  END of AttemptSendContractorRetrievalVehicle method


    // method for adding contractors to the airport and to the data
    private void SpawnContractors(int nbrOfContractors, bool ignoreAdd = false)
    {
        ContractorModel currentContractor = BusinessController.Instance.CurrentContractor;

        if (currentContractor != null)
        {
            for (int i = 0; i < nbrOfContractors; ++i)
            {
                // Stops as soon as the contractor has no deployable workers left, so fewer than
                // nbrOfContractors may be spawned.
                if (currentContractor.NbrOfDeployableContractors == 0)       // do not spawn more than can exist
                    break;

                if(ignoreAdd == false)
                    ++constructionData.nbrOfDeployedContractors;      // only count up if this wasn't a fix of data

                ContractorController newWorker = ObjectPoolController.Instance.GetContractor();
                newWorker.Initialize(Enums.EmployeeType.Contractor);
                // Marked away from the airport so the worker enters by shuttle rather than
                // appearing on site.
                newWorker.PersonModel.isAtAirport = false;             // set away from airport to spawn
                newWorker.EmployeeModel.isHired = true;
                Singleton<AirportController>.Instance.AddPersonToList(newWorker);
            }

            // Shuttles are sized from the requested number, not from how many were actually
            // spawned after the limit break.
            SpawnContractorShuttles(nbrOfContractors);
        }
        else
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("ConstructionController.cs.key.3"), false, TMPro.TextAlignmentOptions.Center);
        return;
    }                                                                       // END of SpawnContractors method

    private void SpawnContractorShuttles(int nbrOfDeployedContractors)
    {
        // Ceiling division: 1 to 50 contractors need one shuttle, 51 need two, and 0 needs none,
        // so a zero request spawns no shuttle.
        int nbrOfNeededShuttles = (int)System.Math.Ceiling(nbrOfDeployedContractors / (float)nbrOfContractorsPerShuttle);
        for (int i = 0; i < nbrOfNeededShuttles; ++i)
            Singleton<TrafficController>.Instance.SpawnVehicleInstantly(Enums.VehicleType.ContractorShuttle);                          // spawn a vehicle that can take at most 50 people
        return;
    }                                                                       // END of SpawnContractorShuttles method

    #endregion ------- END of CONTRACTOR MANAGEMENT --------


    #region ---------- OPERATION MANAGEMENT ----------

    public void AddObjectToOperationsQueue(PlaceableObject constructionObject, Enums.ConstructionOperation operationType)                                       // queue assigns ID to tiles and reference structures for easy access in the future
    {
        // [1] change sprites and layers upon having order added
        AdjustConstructionObjectLayers(constructionObject, operationType);

        // [2] flag it as not complete anymore
        constructionObject.isBuilt = false;

        switch (operationType)
        {
            case Enums.ConstructionOperation.Construct:
                constructionObject.constructionInProgress = true;
                constructionObject.deconstructionInProgress = false;
                if (constructionObject.shouldToggleSprite)
                    constructionObject.ToggleSprite(false);              // hide sprite to make room for construction effect   
                constructionObject.EnableDisableShadows(false);          // hide shadow for now to make room for the construction object to better be seen

                
                if (constructionObject.hasOverlaySprite)
                    constructionObject.overlay.ToggleConstructionOverlay(true);
                break;
            case Enums.ConstructionOperation.Deconstruct:
                constructionObject.deconstructionInProgress = true;
                constructionObject.constructionInProgress = false;
                if (constructionObject.hasOverlaySprite)
                    constructionObject.overlay.ToggleConstructionOverlay(true);
                break;
        }
        

        // [3] add the placeable directly to the construction simulation data and list, so that it can be found and changed when it is built
        if (constructionData.ContainsObject(constructionObject.ReferenceID) == false)
        {
            // A zero count would create no orders at all, so at least one order per object is
            // guaranteed.
            if (constructionObject.nbrOfContractorsPossible == 0)
                constructionObject.nbrOfContractorsPossible = 1;                    // this object doesn't have a number specified, set it at 1 now

            // One order per possible contractor, so several workers can work on the same object at
            // once, each at its own random spot.
            for (int i = 0; i < constructionObject.nbrOfContractorsPossible; i++)
            {
                bool shouldCreateConstructionMaterialToOrder = false;              // orders are made to use up resources for each possible worker
                switch (operationType)
                {
                    case Enums.ConstructionOperation.Construct:
                        shouldCreateConstructionMaterialToOrder = simulateConstructionMaterialUsage;        // only construct orders use resources to complete, so they should order something
                        break;
                    case Enums.ConstructionOperation.Deconstruct:                                           // all other operations do not create tangible materials to order, and can be ignored
                        shouldCreateConstructionMaterialToOrder = false;
                        break;
                }

                // create constructio order for object
                Vector3 workerTargetPositionInWorld = constructionObject.RandomConstructionPosition;
                Vector3 constructionObjectPosition = constructionObject.ConstructionPosition;
                // The worker target takes the object's z truncated to an int. The second argument
                // is true for floor transitions and for deconstruct orders, which the queue treats
                // as sorted entries.
                constructionData.AddOrder(new ConstructionOrder(constructionObject.ReferenceID, constructionObjectPosition, Utils.SetZ(workerTargetPositionInWorld, (int)constructionObjectPosition.z), operationType,0), constructionObject is IFloorTransition || operationType == Enums.ConstructionOperation.Deconstruct);
                

                // create an order for the construction material balance checker to figure out how much material to simulate
                if (operationType == Enums.ConstructionOperation.Construct && shouldCreateConstructionMaterialToOrder)
                    ++nbrOfConstructionMaterialToOrder;
            }
        }

        return;
    }                                       // END of AddObjectToOperationsQueue method

    public void RemoveObjectFromOperationsQueue(PlaceableObject constructionObject)                                                                   // allow for removal of objects from the construction queue
    {
        if (constructionObject == null) return;

        // Only the first order for the object decides the branch; the other orders for the same
        // object follow through the list calls below.
        ConstructionOrder objectConstructionOrder = constructionData.GetOrderByObjectReference(constructionObject.ReferenceID);       // get construction order for object
        if(objectConstructionOrder != null)
        {
            switch (objectConstructionOrder.operationType)
            {
                case Enums.ConstructionOperation.Construct:
                    // Once any work is done, cancelling a build turns every order for the object
                    // into demolition instead of deleting it, so partial work is taken down by
                    // contractors.
                    if (constructionObject.GetConstructionCompletionPercentage() > 0)
                    {
                        constructionObject.deconstructionInProgress = true;
                        constructionObject.constructionInProgress = false;
                        // switch construction order of objects to deconstruct - communicates to other objects that artwork should be changed if any work at all was done
                        tempConstructionOrderList = constructionData.GetOrdersByObjectReferenceID(constructionObject.ReferenceID);
                        for (int i = 0; i < tempConstructionOrderList.Count(); i++)
                            tempConstructionOrderList[i].operationType = Enums.ConstructionOperation.Deconstruct;

                        constructionObject.overlay.SetConstructionOverlayByConstructionOperation(Enums.ConstructionOperation.Deconstruct);
                        return;
                    }
                    else
                    {
                        // demolish the object directly, before any provable work has been done on it
                        Singleton<DemolitionController>.Instance.DemolishObject(constructionObject);

                        // remove all possible orders by this structure
                        tempConstructionOrderList = constructionData.GetOrdersByObjectReferenceID(constructionObject.ReferenceID);
                        for (int i = 0; i < tempConstructionOrderList.Count(); i++)
                            constructionData.RemoveOrder(tempConstructionOrderList[i]);
                    }
                    break;
                case Enums.ConstructionOperation.Deconstruct:
                    // Cancelling a demolition that is not yet finished turns it back into
                    // construction, so contractors rebuild it.
                    if (constructionObject.GetConstructionCompletionPercentage() < 1)
                    {
                        constructionObject.constructionInProgress = true;
                        constructionObject.deconstructionInProgress = false;
                        // switch construction order of objects to construct - communicates to other objects that artwork should be changed if any work at all was done
                        tempConstructionOrderList = constructionData.GetOrdersByObjectReferenceID(constructionObject.ReferenceID);
                        for (int i = 0; i < tempConstructionOrderList.Count(); i++)
                            tempConstructionOrderList[i].operationType = Enums.ConstructionOperation.Construct;

                        constructionObject.overlay.SetConstructionOverlayByConstructionOperation(Enums.ConstructionOperation.Construct);
                        return;
                    }
                    else
                    {
                        // With the object at full completion, the order is completed and removed,
                        // and the object is restored as built with no work needed.
                        objectConstructionOrder.operationType = Enums.ConstructionOperation.Construct;

                        // update order to sort it to the bottom of the list
                        objectConstructionOrder.isCompleted = true;
                        constructionData.RemoveOrder(objectConstructionOrder);

                        // no demolition work has been done yet, restore the object as built
                        constructionObject.constructionInProgress = false;
                        constructionObject.deconstructionInProgress = false;
                        constructionObject.isBuilt = true;
                        constructionObject.overlay.ToggleConstructionOverlay(false);
                        constructionObject.overlay.TogglePlacementOverlay(false, false);

                        // special case for gigantic objects: Create a list of all construction orders for this object and remove them from the queue
                        if (constructionObject.nbrOfContractorsPossible > 1)
                        {
                            tempConstructionOrderList = constructionData.GetOrdersByObjectReferenceID(constructionObject.ReferenceID);
                            for (int i = 0; i < tempConstructionOrderList.Count(); i++)
                                constructionData.RemoveOrder(tempConstructionOrderList[i]);
                        }
                    }
                    break;
            }
        }
        else
            Singleton<DemolitionController>.Instance.DemolishObject(constructionObject);

        return;
    }                                               // END of RemoveObjectFromOperationsQueue method


    // method that adds or removes tile at a position to the construction operations
    public void AddTileForConstruction(Enums.ConstructionOperation constructionOperation, Vector4 flooredPosition, float snapSize, bool addToConstructionOperationsQueue)
    {   
        // if is attempted to be added to operations queue...
        if(addToConstructionOperationsQueue)
        {
            // check if there is an exisiting construction order at that position and mark it as done and remove it-  this cancels out any attempt on constructing the same tile that exists at another floor
            ConstructionOrder nonPhysicalOrder = constructionData.GetNonPhysicalOrderByObjectPosition(flooredPosition);
            if(nonPhysicalOrder != null)
            {
                nonPhysicalOrder.isCompleted = true;
                constructionData.RemoveOrder(nonPhysicalOrder);
                RemoveTileFromConstruction(flooredPosition, nonPhysicalOrder.operationType == Enums.ConstructionOperation.Construct, true);
                return;     // done with operations queue removal
            }
        }
        
        // check if the structure can be built - if they are non floor tile structures, they cannot be built if there is no floor tile underneath - this does not apply for non-floor tile structures
        if ((int)flooredPosition.w == 1 && !Singleton<TiledObjectsManager>.Instance.ContainsTileable(Utils.SetW(flooredPosition, 0), Enums.TileType.Floor))
            return;

        // first of all - add to interaction event queue
        BuildableTile buildableTile = new BuildableTile(flooredPosition, constructionOperation == Enums.ConstructionOperation.Planned ? Enums.ConstructionType.Planned : (constructionOperation == Enums.ConstructionOperation.Construct ? Enums.ConstructionType.ToBuild : Enums.ConstructionType.ToDemolish), snapSize);
        Singleton<TiledObjectsManager>.Instance.AddBuildableTile(buildableTile);

        // add construction operations to the manager
        if (addToConstructionOperationsQueue)
            AddTileToOperationsQueue(constructionOperation, buildableTile); // if is any normal order to deconstruct or cosntruct, good to add swiftly in order - things can/should be added at same time

        return;
    }                                               // END of AddTileForConstruction

    public void ConvertPlannedTilesForConstruction(List<IBuildable> buildableTiles)
    {
        List<Enums.TileType> tileTypesToUpdate = new List<Enums.TileType>();
        List<Vector3> zoneTilePositions = new List<Vector3>();                  // positions for zone tiles that extend past their actual positions

        // iterate through and change statuses of tiles
        for (int i = 0; i < buildableTiles.Count; i++)
        {
            // update the status of the tiles that were built
            buildableTiles[i].BuildStatus = Enums.ConstructionType.ToBuild;

            // actually execute the construction order of the tiles
            AddTileToOperationsQueue(Enums.ConstructionOperation.Construct, buildableTiles[i] as BuildableTile);

            // get the tile to tell it to update
            ITileable tileable;
            if (Singleton<TiledObjectsManager>.Instance.TryGetTileable(buildableTiles[i].Position, out tileable))
            {
                tileable.IsPlanned = false;                              // update planned bool
                tileable.UpdateTile();                                              // update the tile
                if (tileable.AffectsArea == true)
                    zoneTilePositions.Add(buildableTiles[i].Position);
                tileTypesToUpdate.AddIfNotContains(tileable.TileType);
            }
            else
            {
                // When no tileable sits at the exact position, the other positions of a four-tall
                // grid cell are searched instead.
                Vector3[] fullGridpositions = TiledObjectsManager.GetFullGridPositions(buildableTiles[i].Position, (int)Enums.GridSize.Quad);                  // handle special case for 4 in the z axis: get all relevant blocks
                for (int j = 0; j < fullGridpositions.Length; j++)
                {
                    if (Singleton<TiledObjectsManager>.Instance.TryGetTileable(fullGridpositions[j], out tileable))
                    {
                        tileable.IsPlanned = false;                            // update planned bool
                        tileable.UpdateTile();                                   // update the tile, if the tile being updated is four tall and includes another tile, it'll update that too
                        if (tileable.AffectsArea == true)
                            zoneTilePositions.Add(buildableTiles[i].Position);
                        tileTypesToUpdate.AddIfNotContains(tileable.TileType);
                    }
                }
            }

            // remove the tile from the unplaced simulated tiles
            Singleton<TileRenderManager>.Instance.ConvertBuildableTile(buildableTiles[i].Position);
        }

        // Zones and merges are updated once after the loop rather than per tile, and each tile
        // type is merged only once.
        AreaManager<GenericArea>.UpdateZoneArea(zoneTilePositions.ToArray());       // update zone arrays for zones that have new grid occupants
        TileMerger.MergeTileables(tileTypesToUpdate.ToArray());                        // update all the tiles that were potentially changed then merge them
        return;
    }                                               // END of ConvertPlannedTilesForConstruction method
    
    public void AddTileToOperationsQueue(Enums.ConstructionOperation constructionOperation, BuildableTile tile)
    {
        bool shouldAddToConstructionMaterialToOrder = false;
        switch (constructionOperation)
        {
            case Enums.ConstructionOperation.Construct:
                shouldAddToConstructionMaterialToOrder = simulateConstructionMaterialUsage;     // only construct orders should order extra stuff
                break;
            case Enums.ConstructionOperation.Deconstruct:
                shouldAddToConstructionMaterialToOrder = false;     // other orders - do not require more resources, can therefore be ignored
                break;
        }

        Vector4 tilePosition = tile.Position;
        // Tile orders carry no reference ID, which marks them as non-physical. Only quad-sized
        // tiles are added as sorted.
        constructionData.AddOrder(new ConstructionOrder(null, tilePosition, Utils.SetZ(tilePosition, (int)tilePosition.z), constructionOperation, tile.SnapSize), tile.SnapSize == (int)Enums.GridSize.Quad);        // if is quad it is sorted

        if (constructionOperation == Enums.ConstructionOperation.Construct && shouldAddToConstructionMaterialToOrder)
            ++nbrOfConstructionMaterialToOrder;
    }                                               // END of AddTileToOperationsQueue method

    public void RemoveTileFromConstruction(Vector4 tilePosition, bool alsoRemoveTile = false, bool updateTile = true)                    // remove tile from tickets - remove tileable tiles if they don't exist at  a higher floor
    {
        // first, remove the napshot
        Singleton<TiledObjectsManager>.Instance.RemoveBuildableTile(tilePosition);

        if (alsoRemoveTile)
        {
            // if affected floor is not at a level where it can be seen, remove without updating tile status - If remove tileable isn't true, update that tile too
            Singleton<TiledObjectsManager>.Instance.RemoveTileable(tilePosition, true);
        }
        else
        {
            if (updateTile)
            {
                // just umpdate tile without deteleting it
                ITileable tileable;
                if (Singleton<TiledObjectsManager>.Instance.TryGetTileable(tilePosition, out tileable))
                {
                    tileable.UpdateTile();
                }
                else
                {
                    Vector3[] fullGridpositions = TiledObjectsManager.GetFullGridPositions(tilePosition, (int)Enums.GridSize.Quad);                  // handle special case for 4 in the z axis: get all relevant blocks
                    for (int j = 0; j < fullGridpositions.Length; j++)
                    {
                        if (Singleton<TiledObjectsManager>.Instance.TryGetTileable(fullGridpositions[j], out tileable))
                        {
                            tileable.UpdateTile();                                   // update the tile, if the tile being updated is four tall and includes another tile, it'll update that too
                        }
                    }
                }
            }
        }

        return;
    }                                               // END of RemoveTileFromConstruction method





    // validate state of any given construction orders - if they aren't claimed or completed, then they need to be removed
    public void ValidateConstructionOrderCompletion(ConstructionOrder constructionOrder, string constructionOrderBreakReason)
    {
        if (constructionOrder == null)
            return;

        if (constructionOrder.isCompleted)      // if it is already completed, we can just end it here
        {
            constructionData.RemoveOrder(constructionOrder);
            return;
        }

        // if it's an object that was destroyed, remove it from the queue
        PlaceableObject constructionObject = constructionOrder.IsPhysical ? Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(constructionOrder.constructionObjectReferenceID) : null;
        if (constructionOrder.IsPhysical && constructionObject == null)
        {
            constructionData.RemoveOrder(constructionOrder);
            return;
        }

        // if it's not done but just unclaimed, clear the claimant and bring it back. clamp it to position 0 to make sure the construction order goes back to appear on the bottom floor
        constructionOrder.isClaimed = false;
        constructionOrder.claimingContractorReferenceID = ""; // revert claiming
        // Underground locations are moved to z = 0 so the order displays on the ground floor.
        if (constructionOrder.constructionLocation.z < 0)                                                                                                   // if a construction order is underground, readjust to make sure it displays correctly
            constructionOrder.constructionLocation = Utils.SetZ(constructionOrder.constructionLocation, 0f);        // reset to ground level if buried underground


        // report on path issues if that was the case
        if (constructionOrderBreakReason.ToLower().Contains("path isssue"))
            Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.ObjectNotReachable, constructionOrder.constructionLocation, false, constructionOrder.IsPhysical ? constructionObject.ReferenceBytes : null, LocalizationManager.GetLocalizedValue("ConstructionController.cs.key.7"), constructionOrder.IsPhysical ? constructionObject : null, null, false, false, "");       // alert placement with notification

        return;
    }                                               // END of ValidateConstructionOrderCompletion method


    // reports that an operation has been completed successfully - changes object accordingly to their needs
    public void ReportOperationCompletion(ConstructionOrder constructionOrder)
    {
        // [1] did this order have a puysical entity attached? If so, let's mark it constructed/demolished
        bool orderSuccessfullyExecuted = false;
        PlaceableObject constructionObject = null;

        // For tile orders, orderSuccessfullyExecuted stays false, so only the tile cleanup runs
        // and the order is removed below.
        if (constructionOrder.IsPhysical)
        {
            constructionObject = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(constructionOrder.constructionObjectReferenceID);
            if(constructionOrder.operationType == Enums.ConstructionOperation.Construct)
            {
                if (constructionObject == null)
                    orderSuccessfullyExecuted = false;                      // the object has been removed already - just remove this construction order from the controller
                else if (constructionObject != null && !constructionObject.isBuilt)
                    orderSuccessfullyExecuted = true;                       // the order is valid: The construction object exists and hasn't been built yet
                else
                    orderSuccessfullyExecuted = false;                      // the order has been built already - meaning this order is just a duplicate and should be removed
            }
            else if (constructionOrder.operationType == Enums.ConstructionOperation.Deconstruct)
            {
                if (constructionObject != null)
                    orderSuccessfullyExecuted = true;                       // order is completed, object is there to be deconstructed
                else
                    orderSuccessfullyExecuted = false;                      // the object no longer exists, simply remove order
            }
            
        }
        else
            RemoveTileFromConstruction(constructionOrder.constructionObjectLocation, constructionOrder.operationType == Enums.ConstructionOperation.Deconstruct, true);       // remove tile and update it if it's a deconstruct order, otherwise just remove the tileable and don't update the tile

        if (orderSuccessfullyExecuted)
        {
            switch (constructionOrder.operationType)
            {
                case Enums.ConstructionOperation.Construct:
                    constructionObject.overlay.ToggleConstructionOverlay(false);
                    constructionObject.overlay.TogglePlacementOverlay(false, false);        // make sure that the overlay remains where it is and is only hidden
                    constructionObject.ChangeToBuilt(true);

                    // report to gamestats that something has been built
                    if (constructionObject is PlaceableStructure)
                    {
                        Singleton<StatisticsRepository>.Instance.ReportStatistic(Enums.StatisticType.StructuresBuilt);

                        // adjust environment around the building if that option is available
                        Singleton<EnvironmentController>.Instance.AttemptRemoveEarthPatches(constructionObject);
                    }
                    else if (constructionObject is PlaceableItem)
                        Singleton<StatisticsRepository>.Instance.ReportStatistic(Enums.StatisticType.ItemsBuilt);
                    break;
                case Enums.ConstructionOperation.Deconstruct:
                    Singleton<DemolitionController>.Instance.DemolishObject(constructionObject);
                    Singleton<StatisticsRepository>.Instance.ReportStatistic(Enums.StatisticType.ObjectsDemolished);
                    break;
            }

            // remove all possible orders by this structure - and mark them as completed
            tempConstructionOrderList = constructionData.GetOrdersByObjectReferenceID(constructionObject.ReferenceID);
            for (int i = 0; i < tempConstructionOrderList.Count; i++)
            {
                tempConstructionOrderList[i].isCompleted = true;                                        // for sanity, mark all other orderss for this object as done to avoid multi build requests
                constructionData.RemoveOrder(tempConstructionOrderList[i]);
            }
        }

        // Runs in every case, including duplicates and missing objects, so a reported order always
        // leaves the queue.
        constructionOrder.isCompleted = true;
        constructionData.RemoveOrder(constructionOrder);
        return;
    }                                               // END of ReportOperationCompletion method

    
    
    #endregion ------- END of OPERATION MANAGEMENT ---------

    #region ---------- CONSTRUCTION EFFECT MANAGEMENT ----------

    private void ResetToPool(ConstructionEffect constructionEffect)
    {
        constructionEffectPool.ReturnPoolObject(constructionEffect);
    }                                       // END of ResetToPool method

    private void DestroyObject(ConstructionEffect constructionEffect)
    {
        Destroy(constructionEffect.gameObject);
    }                                       // END of DestroyObject method

    public void TriggerConstructionEffect(PlaceableObject constructionObject, Enums.ConstructionOperation operation)
    {
        bool buildOrDeconstruct = operation == Enums.ConstructionOperation.Construct;
        ConstructionEffect effect;

        // No effect is played when the object is hidden on the current floor or when the pool
        // yields nothing.
        if (constructionObject.ShouldShowOnFloor(FloorManager.currentFloor) && constructionEffectPool.TryGetPoolObject(true, out effect))
            effect.SetParticleEffect(constructionObject.objectGridSize, constructionObject.Position, constructionObject.Rotation, constructionObject.isInside, ResetToPool,
                                     buildOrDeconstruct ? Color.white : Utils.RandomItemInCollection(SingletonNonDestroy<DataPlaceholderColors>.Instance.dustFilthTileColors),
                                     0.5f, buildOrDeconstruct ? 1f : 0.25f, buildOrDeconstruct ? 1f : 10f, 1);
    }                                       // END of TriggerConstructionEffect methods

    public void TriggerConstructionEffect(Vector4 position, int floor, bool isInside, Enums.ConstructionOperation operation)
    {
        bool buildOrDeconstruct = operation == Enums.ConstructionOperation.Construct;
        ConstructionEffect effect;

        // For inside or underground views the effect shows only on the matching floor. Outside
        // effects show on any floor at or above ground.
        if ((isInside || FloorManager.currentFloor < 0 ? FloorManager.currentFloor == floor : FloorManager.currentFloor >= 0) && constructionEffectPool.TryGetPoolObject(true, out effect))              // simulate the fact that things underground cannot be seen from above
            effect.SetParticleEffect(new Vector3(2f, 2f, 1f), new Vector3(position.x, position.y, 0), default(Quaternion), isInside, ResetToPool,  // position could have a blank w (tiled items), so don't use vector adjustment
                                     buildOrDeconstruct ? Color.white : Utils.RandomItemInCollection(SingletonNonDestroy<DataPlaceholderColors>.Instance.dustFilthTileColors),
                                     1f, buildOrDeconstruct ? 1f : 0.1f, buildOrDeconstruct ? 1f : 50f, buildOrDeconstruct ? 5f : 25f);
    }                                       // END of TriggerConstructionEffect methods

    public void TriggerPaintEffect(PlaceableObject paintObject, Color color, float alpha)
    {
        ConstructionEffect effect;

        if (paintObject.ShouldShowOnFloor(FloorManager.currentFloor) && constructionEffectPool.TryGetPoolObject(true, out effect))
            effect.SetParticleEffect(paintObject.objectGridSize, paintObject.Position, paintObject.Rotation, paintObject.isInside, ResetToPool, color, alpha, 1, 1, 1);
    }                                       // END of TriggerPaintEffect method 

    #endregion ------- END of CONSTRUCTION EFFECT MANAGEMENT -------

    #region ---------- UTILITIES ---------

    int hardClaimantVerificationCounter = 10;

    public ConstructionOrder RequestAvailableConstructionOrder(ContractorController contractor, bool getFirstConstructionOrder, Enums.ConstructionOperation preferredOperationDirection = Enums.ConstructionOperation.Planned)
    {
        ConstructionOrder result = null;                                    // the construction order to return in the end
        ConstructionOrder lastOrderSelected = null;                         // this is the last order selected when a worker is stuck and path blocked - per randomness we may end up with the worker getting deleted midway through... This is basically just a fallback

        // simply loop the construction orders, picking the first one to be returned in the end
        this.hardClaimantVerificationCounter--;
        bool checkForOtherClaimants = hardClaimantVerificationCounter <= 0;
        if (checkForOtherClaimants)
            hardClaimantVerificationCounter = 10;                               // reset every 10 times

        bool preferredOperationIsSet = preferredOperationDirection != Enums.ConstructionOperation.Planned;              // finding a match operation means that the type must not be planned
        // Two passes: the first accepts only deconstruct orders, the second accepts any type, so
        // demolition is always picked first.
        if (getFirstConstructionOrder)      // pick the first item - good if items are persistently sorted
        {
            // prioritize deconstruction, and THEN order by construction
            for(int k = 0; k < 2; ++k)
            {
                if (result != null)                                            // if the previous round already found something - don't bother with any other jobs since stuff has been found
                    break;

                bool orderRoundForDemolitionPriorities = (k == 0);                // first run is still to prioritize demolition - if result is still null after this, do the normal order search

                for (int i = 0; i < constructionData.Count; ++i)
                {
                    ConstructionOrder currentOrder = constructionData.orderQueue[i];
                    if (orderRoundForDemolitionPriorities == false || currentOrder.operationType == Enums.ConstructionOperation.Deconstruct)               // first make sure that demolition jobs are done, skip this if any other jobs are being looked at instead, then continue
                    {
                        // Planned works as "no preference" here, and this filter applies only to
                        // the first-order search, not the closest-order search.
                        if (!preferredOperationIsSet || preferredOperationDirection == currentOrder.operationType)              // if operation is set: Exclusively focus on that type. Else: don't filter
                        {
                            if (currentOrder.isCompleted == false)                                      // if the order is completed or done, ignore
                            {
                                if (!currentOrder.IsClaimed(checkForOtherClaimants, checkForOtherClaimants ? contractor.ReferenceID : ""))        // check for other claimants every 10 executions
                                {
                                    result = currentOrder;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        else                                // pick the closest one
        {        
            // prioritize demolition before anything else, then go through the regular points one more time if nothing was found
            float minDist = float.MaxValue;
            for(int k = 0; k < 2; ++k)
            {
                if (result != null)                                            // if the previous round already found something - don't bother with any other jobs since stuff has been found
                    break;

                bool orderRoundForDemolitionPriorities = (k == 0);                // first run is still to prioritize demolition - if result is still null after this, do the normal order search

                for (int i = 0; i < constructionData.Count; ++i)
                {
                    ConstructionOrder currentOrder = constructionData.orderQueue[i];
                    if (orderRoundForDemolitionPriorities == false || currentOrder.operationType == Enums.ConstructionOperation.Deconstruct)       // first make sure that demolition jobs are done, skip this if any other jobs are being looked at instead, then continue
                    {
                        if (currentOrder.isCompleted == false)                                      // if the order is completed or done, ignore
                        {
                            if (!currentOrder.IsClaimed(checkForOtherClaimants, checkForOtherClaimants ? contractor.ReferenceID : ""))        // check for other claimants every 10 executions
                            {
                                // Orders displaced more than 5 times are skipped but remembered,
                                // and the last one seen is used only when nothing else qualifies.
                                if (currentOrder.displacedCounter > 5)                                    // if the construction order gets stuck often, it is likely unreachable by path and the game needs to move on from it
                                {
                                    lastOrderSelected = currentOrder;                                     // keep the last order in the buffer in case there are no valid orders found at the end
                                }
                                else
                                {
                                    // only report if close enough or if none were already assigned
                                    float dist = Utils.GetDistance2D(currentOrder.constructionLocation, contractor.Position);
                                    // The first order within 30 units wins at once. Otherwise the
                                    // closest is kept, with later orders winning ties through <=.
                                    if (dist < 30f)
                                    {
                                        // results is the closes object to the creature AND it's close enough (30 tiles) - we can stop searching
                                        result = currentOrder;
                                        break;
                                    }
                                    else if(dist <= minDist)
                                    {
                                        // not close enough, but may be the closest order in general, calculate and report
                                        minDist = dist;
                                        result = currentOrder;
                                    }
                                }
                            }
                        }
                    }
                }
            }
                
        }

        if (result == null)
            result = lastOrderSelected;       // if no valid search results were found - return what was the last order selected - this happens when there are candidates to be returned but are stuck (the closes retuned order fully above indicates that there is no such candidate) and must be moved on from

        if (result != null)
        {
            // cool, we got the one, let's claim it and return it
            if(result.displacedCounter > 20)
            {
                ReportOperationCompletion(result);      // overuse, the path is likely just unreachable - mark it as completed and return null
                return null;
            }

            // The claim is set here, so two calls in the same frame cannot receive the same order.
            result.isClaimed = true;
            result.claimingContractorReferenceID = contractor.ReferenceID;
        }

        return result;
    }                                       // END of RequestAvailableConstructionOrder method

    private void ValidateConstructionOrders()
    {
        // release claims held by contractors that no longer exist or are leaving
        for (int i = 0; i < constructionData.Count; i++)
        {
            ConstructionOrder currentOrder = constructionData.orderQueue[i];
            if (currentOrder.isClaimed)
            {
                ContractorController validatedPerson = Singleton<AirportController>.Instance.GetPersonByReferenceID<ContractorController>(currentOrder.claimingContractorReferenceID);
                // Claims held by missing or leaving contractors are cleared so the orders can be
                // picked up again.
                if (validatedPerson == null || validatedPerson.EmployeeModel.isLeaving)
                {
                    // un-claim it
                    currentOrder.isClaimed = false;
                    currentOrder.claimingContractorReferenceID = "";
                }
            }
        }
    }                                       // END of ValidateConstructionOrders method


    public float ConstructionOrderMaterialRatio
    {
        // Material per queued order. With an empty queue this divides by zero; the callers only
        // read it while the count is above 0.
        get { return (float)Singleton<AirportController>.Instance.allConstructionMaterial.Length / (float)constructionData.Count; }
    }

    private void AttemptOrderConstructionMaterial()
    {
        // With an empty queue, any pending material count is discarded so no delivery is requested
        // for work that no longer exists.
        if (constructionData.Count == 0)
        {
            nbrOfConstructionMaterialToOrder = 0;
            return;
        }

        // find out how many are waiting to be constructed
        if (nbrOfConstructionMaterialToOrder == 0)
        {
            // data simulation got confused - nothing was explicitly signed up to order - we need to figure that out by forcing a count...
            for (int i = 0; i < constructionData.orderQueue.Count; ++i)
            {
                if (constructionData.orderQueue[i].operationType == Enums.ConstructionOperation.Construct && constructionData.orderQueue[i].isClaimed == false && constructionData.orderQueue[i].isCompleted == false)
                    nbrOfConstructionMaterialToOrder++;
            }
        }

        // Calculate delivery location - based on the knowledge of the current construction tasks in the world - find the delivery site closest to their avergae position
        float constructionLocationAverageX = 0;     // locate the average center point to derive where to send the delivery: This should make it so if you are far away from the middle of the plot and huge deliveries must arrive, the deliveries will come to your construction site instead of the airport
        float constructionLocationAverageY = 0;

        // start from the top of the queue, since the newest order otherwise may be a Deconst order which is at the list's bottom
        int orderIndex = constructionData.Count;
        // Walks backward from the end of the queue for as many entries as there is material to
        // order. If the count exceeds the queue length, the walk stops once the index reaches -1.
        for (int j = 0; j < nbrOfConstructionMaterialToOrder; ++j)
        {
            --orderIndex;

            // the order queue might be screwed up from cheat - just break if it is screwed in either direction
            if (orderIndex == -1)
                break;

            if (constructionData.orderQueue[orderIndex].operationType != Enums.ConstructionOperation.Deconstruct)            // don't consider deconstruct orders for the delivery
            {
                Vector3 constructionLocation = constructionData.orderQueue[orderIndex].constructionLocation;
                constructionLocationAverageX += constructionLocation.x;
                constructionLocationAverageY += constructionLocation.y;
            }
        }

        // Sums cover only non-deconstruct orders among the last nbrOfConstructionMaterialToOrder
        // entries, but the divisor is the full count, so skipped deconstruct orders pull the
        // average toward the origin. Example: two construct orders at x 10 and 20 plus one
        // deconstruct order, with a count of 3, give an x of 10 rather than 15.
        Vector3 deliveryLocation = new Vector3(constructionLocationAverageX / nbrOfConstructionMaterialToOrder, constructionLocationAverageY / nbrOfConstructionMaterialToOrder);
        PlaceableStructure nearestDeliverySite = Singleton<BuildingController>.Instance.GetNearestStructure(Enums.StructureType.DeliverySite, deliveryLocation);

        // order material using avaicalable method cheaty for only specified amounts and not entire containers - make sure that no single boxed delivery goes over the maximum delivered quantity for singular containers
        int nbrOfConstructionMaterialRemainingToOrder = nbrOfConstructionMaterialToOrder;
        int creatureCounter = 0;
        for(int k = 0; k < 10; ++k)
        {
            // Each shipment is capped at the truck capacity, and at most 10 shipments are
            // requested per call. Anything still left after 10 stays in
            // nbrOfConstructionMaterialToOrder for a later tick.
            int quantityToOrder = Utils.ClampMax(nbrOfConstructionMaterialRemainingToOrder, AirportDeliveryController.maxDeliveryTruckQuantityCapacity);
            if(quantityToOrder == 0)
                break;

            Singleton<AirportDeliveryController>.Instance.RequestShipment("constructionMaterial", deliveryLocation, Enums.DeliveryContainerType.DeliveryBox, Enums.DeliveryContentType.ConstructionMaterial, quantityToOrder, nearestDeliverySite != null ? nearestDeliverySite.ReferenceID : "", false, false);
            creatureCounter += quantityToOrder;
            nbrOfConstructionMaterialRemainingToOrder -= quantityToOrder;
            if (nbrOfConstructionMaterialRemainingToOrder <= 0)             // no point of looping again
                break;
        }

        // Subtracts only what was actually requested, so a remainder beyond 10 truckloads carries
        // over to the next call.
        nbrOfConstructionMaterialToOrder -= creatureCounter;
        return;
    }                                       // END of AttemptOrderConstructionMaterial method

    public bool ContractorsDeployed()
    {
        return constructionData.NbrOfDeployedContractors > 0;
    }                                       // END of ContractorsDeployed method

    public bool IsObjectInConstructionQueue(string objectReferenceID)
    {
        return constructionData.ContainsObject(objectReferenceID);
    }                                       // END of IsObjectInConstructionQueue method

    // setter and getter for construction simulation data - used for save game management
    public ConstructionSimulationData GetConstructionSimulationData()
    {
        return constructionData;
    }                                                           // END of GetConstructionSimulationData method

    public void SetConstructionSimulationData(ConstructionSimulationData constructionData)
    {
        this.constructionData = constructionData;        
    }                                                           // END of SetConstructionSimulationData method

    public void DeserializeConstructionData()
    {
        // validate all of the construction ordders - sometimes order Hashset get corrupted if objects are built/demolished before loading controllers are done...
        for (int i = constructionData.orderQueue.Count - 1; i >= 0; --i)
        {
            ConstructionOrder constrOrder = constructionData.orderQueue[i];
            if(constrOrder.isCompleted)
                constructionData.orderQueue.Remove(constrOrder);                                        // remove any construction orders that are already completed
            else if ((int)constrOrder.constructionObjectLocation.w == 1 && !Singleton<TiledObjectsManager>.Instance.ContainsTileable(Utils.SetW(constrOrder.constructionObjectLocation, 0), Enums.TileType.Floor))
                constructionData.orderQueue.Remove(constrOrder);                                        // remove any construction orders without a floor tile underneath them
            else
            {
                constrOrder.displacedCounter = 0;

                // make sure the Hashset dragged from older builds for physical objects is validated from existing objects...
                if (!constrOrder.IsPhysical && !Singleton<TiledObjectsManager>.Instance.ContainsTileable(constrOrder.constructionObjectLocation) && !Singleton<TiledObjectsManager>.Instance.ContainsTileable(Utils.RoundVectorToInt(constrOrder.constructionObjectLocation)))
                    constructionData.orderQueue.Remove(constrOrder);                                        // if there are any orders with tiles that don't exist, remove the order - stuff was corrupted
                else if (!constructionData.orderSet.ContainsKey(constrOrder.constructionOrderReferenceID))
                    constructionData.orderSet.Add(constrOrder.constructionOrderReferenceID, constrOrder);   // add the key if it wasn't there in the references in the first place

            }
        }

        // add any buildable tiles back into the queue
        for (int i = 0; i < constructionData.orderQueue.Count; ++i)
        {
            if (!constructionData.orderQueue[i].IsPhysical)
            {
                // non physical objects are tiles and need to be added to the simulation
                AddTileForConstruction(constructionData.orderQueue[i].operationType, constructionData.orderQueue[i].constructionObjectLocation, constructionData.orderQueue[i].objectSnapSize, false);
            }
        }
    }                                       // END of DeserializeConstructionData method

    #endregion ----- END of UTILITIES ------


    #region ---------- HELPER METHODS ----------

    private void AdjustConstructionObjectLayers(PlaceableObject constructionObject, Enums.ConstructionOperation operationType)
    {
        if (constructionObject.hasOverlaySprite)
        {
            switch (operationType)
            {
                case Enums.ConstructionOperation.Construct:
                    constructionObject.overlay.SetConstructionOverlayByConstructionOperation(Enums.ConstructionOperation.Construct);
                    break;
                case Enums.ConstructionOperation.Deconstruct:
                    constructionObject.overlay.SetConstructionOverlayByConstructionOperation(Enums.ConstructionOperation.Deconstruct);
                    break;
            }
        }
    }                                       // END of AdjustConstructionObjectLayers method

    public IEnumerator SimulateClearingOfUnusedConstructionMaterial()
    {
        int counter = 0;
        int actualLength = Singleton<AirportController>.Instance.allConstructionMaterial.Length;
        // The starting point is random, and is randomised again after each removal so materials
        // are not cleared in a fixed order.
        int index = Utils.RandomIndexInCollection(Singleton<AirportController>.Instance.allConstructionMaterial.array);
        while(counter < actualLength)
        {
            ++counter;

            // clear construction materials in all future sims - many of them will show up but should be cleaned up before being dangerous
            ++index;            // always increment, even if nulls are found
            if(index >= actualLength)
                index = 0;

            // Stops as soon as new construction orders arrive so needed material is kept.
            if (constructionData.Count > 0)
                yield break;   // the construction demand has picked up again - stop simulating clean-ups

            // remove one of the construction statgerials from the world
            GoodsController constructionMaterial = Singleton<AirportController>.Instance.allConstructionMaterial.array[index];
            // Material being carried or otherwise handled is skipped.
            if (constructionMaterial != null && !constructionMaterial.AssetModel.isBeingHandled)               // should not be handled to avoid removing material that is in use
            {
                // instead of a gradual removal, speed it up by removing active items
                constructionMaterial.RemoveSelf(false);
                yield return Utils.extremelyShortWait;                              // let the effect play for a bit

                // The length and index are refreshed because the removal shrinks the material
                // collection.
                actualLength = Singleton<AirportController>.Instance.allConstructionMaterial.Length;
                index = Utils.RandomIndexInCollection(Singleton<AirportController>.Instance.allConstructionMaterial.array);
            }
        }
    }                                       // END of SimulateClearingOfUnusedConstructionMaterial method

    public void ForceCompleteConstructionQueue()
    {
        // Works on a copy because ReportOperationCompletion removes orders from the queue while
        // looping.
        ConstructionOrder[] constructionTemp = constructionData.orderQueue.ToArray();
        for (int i = 0; i < constructionTemp.Length; i++)
        {
            // instantly complete the construction of every order
            if (constructionTemp[i] != null)
                ReportOperationCompletion(constructionTemp[i]);
        }

        // Clears whatever remains after the per-order completions, including orders removed as
        // siblings along the way.
        constructionData.ClearData();       // now that all construction orders are instantly completed, just reset everything 
    }                                           // END of ForceCompleteConstructionQueue method
    #endregion -- END of HELPER METHODS ---
}
