/*
 * Runs a fuel depot structure that stores one aviation fuel type and moves fuel to and from fuel
 * trucks parked at its parking spaces. Main tanks are created in Awake according to the
 * structure's size, and extra capacity comes from attachable fuel tanks that are stored only as
 * reference IDs and looked up through BuildingController on each use. Truck transfers run as
 * coroutines started by StartFuelTransitProcess. They pick a tank, move fixed chunks per tick,
 * switch tanks when one fills or empties, and keep the isLoadingFuel/isOffloadingFuel flags, the
 * truck's transfer flag, the fuel-line particles and the attached tanks' line animations in step.
 * Vehicle paths are built from child transforms when the depot is placed, and one path list exists
 * per parking space. Saved state is restored through SetObjectFromSerializer.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Besides storing fuel, the depot acts as a parking target for fuel trucks, a road-connected
/// object, a shipment destination and a multi-selectable structure.
/// </summary>
public class FuelDepotController : PlaceableStructure, IVehicleAccessible, IFloor, IPosition, IRoadConnectableObject, IShipmentObject, IMultiSelectable, IGameWorldClickHandler, IConnectionObserver
{
    #region Fuel Depot Controller
    [Space]
    [Header("--- Fuel Depot Controller ---")]
    public Enums.FuelType housedFuelType;
    /// <summary>
    /// Fraction of capacity at which a refill is wanted. This file only stores and restores it.
    /// </summary>
    public float RefillAtPercentage { get; set; } = 0.1f;
    /// <summary>
    /// Fill ceiling used as a fraction of each tank's capacity. Loading stops at TankCapacity *
    /// RefillMaxPercentage, and IsIncomingShipmentStillDesired compares against it.
    /// </summary>
    public float RefillMaxPercentage { get; set; } = 1f;
    /// <summary>
    /// Transfer flags that are set while the matching coroutine runs.
    /// EnableDisableFuelEmissionPoint reads them so it does not hide the emission point while
    /// either transfer is still active.
    /// </summary>
    public bool isOffloadingFuel;
    public bool isLoadingFuel;
    /// <summary>
    /// Set per size in Awake and restored from save data. The tank list itself is what the fuel
    /// logic iterates over.
    /// </summary>
    public int nbrOfMainFuelTanks;
    public List<FuelTankModel> mainFuelTanks;

    public int maxAttachedFuelTanks;
    /// <summary>
    /// Attached tanks are kept only as reference IDs and resolved on every use. An ID whose object
    /// is gone or not yet built is skipped rather than removed, except by
    /// RemoveOrphanedAttachableFuelTanks.
    /// </summary>
    public List<string> attachedFuelTanksReferenceIDs;

    RoadConnectionValidator roadConnectionValidator;
    SpriteRenderer fuelSignSprite;
    SpriteRenderer fuelTypeSignSprite;

    Transform emissionPoint;

    public List<ParkingSpace> parkingSpaces;
    Transform vehicleEntryPoint;
    Transform vehicleExitPoint;
    /// <summary>
    /// One waypoint list per parking space, in the order of the VehiclePaths children. It is filled
    /// in ChangeToPlaced, so it is empty before placement.
    /// </summary>
    List<List<Transform>> vehicleEntryPaths;
    List<List<Transform>> vehicleExitPaths;

    /// <summary>
    /// fuelLine0 must exist on the prefab. fuelLine1 is optional and stays null when the FuelLine1
    /// child is missing.
    /// </summary>
    ParticleSystem fuelLine0, fuelLine1;
    /// <summary>
    /// These remember whether each line should emit, so ToggleSprite can restore line visibility
    /// when the sprite is shown again.
    /// </summary>
    bool fuelLine0Activated, fuelLine1Activated;
    #endregion

    #region Structure Management
    /// <summary>
    /// Only the variation index matters here: 0 selects Avgas100LL and 1 selects JetA1. Any other
    /// index changes nothing, and size and quality are not used.
    /// </summary>
    public override void SetVariation(Enums.ThreeStepScale sizeType, Enums.QualityType qualityType, int variationIndex, bool invokedAtPlacement)
    {
        switch (variationIndex)
        {
            case 0: SetDepotFuelType(Enums.FuelType.Avgas100LL); break;
            case 1: SetDepotFuelType(Enums.FuelType.JetA1); break;
        }
    }

    public override Variation[] GetVariations()
    {
        // Four offers in total: small and medium sizes, each in both fuel types. The index carried
        // by each one is the value SetVariation later switches on.
        List<Variation> tempVariations = new List<Variation>()
        {
                new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderUI>.Instance.avgasIcon, LocalizationManager.GetLocalizedValue("FuelDepotController.cs.key.2")),
                new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 1, SingletonNonDestroy<DataPlaceholderUI>.Instance.jetA1Icon, LocalizationManager.GetLocalizedValue("FuelDepotController.cs.key.4")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderUI>.Instance.avgasIcon, LocalizationManager.GetLocalizedValue("FuelDepotController.cs.key.3")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 1, SingletonNonDestroy<DataPlaceholderUI>.Instance.jetA1Icon, LocalizationManager.GetLocalizedValue("FuelDepotController.cs.key.5"))
        };

        // The loop runs backwards so that RemoveAt does not shift entries that have not been
        // checked yet. Only variations that ProgressionManager reports as unlocked are returned.
        for (int i = tempVariations.Count - 1; i >= 0; i--)
        {
            if (!ProgressionManager.Instance.IsStructureUnlocked(structureType, tempVariations[i]))
            {
                tempVariations.RemoveAt(i);
            }
        }

        return tempVariations.ToArray();
    }
    #endregion

    #region Core Functions
    void Awake()
    {
        // Calls into the base Awake first, so inherited fields such as objectSize and
        // spriteTransform are available for the setup below.
        base.Awake();

        #region Variable Initializations
        mainFuelTanks = new List<FuelTankModel>();
        attachedFuelTanksReferenceIDs = new List<string>();
        #endregion

        #region Model Initializations
        // The validator checks the service-road connection between the InputRoadConnector and
        // OutputRoadConnector children. IsConnected and IsAccessible both read its result.
        roadConnectionValidator = new RoadConnectionValidator(Enums.RoadType.ServiceRoad, GetFloor, transform.Find("InputRoadConnector").gameObject, transform.Find("OutputRoadConnector").gameObject);
        switch (objectSize)
        {
            // A small depot gets one 30,000-unit main tank and can attach no extra tanks. A medium
            // depot gets one 200,000-unit tank and up to 6 attached tanks.
            case Enums.ThreeStepScale.Small:
                nbrOfMainFuelTanks = 1;
                for (int i = 0; i < nbrOfMainFuelTanks; i++)
                {
                    mainFuelTanks.Add(new FuelTankModel
                    {
                        TankCapacity = 30000f,
                        CurrentFuelLevel = 0f
                    });
                }
                maxAttachedFuelTanks = 0;
                break;
            case Enums.ThreeStepScale.Medium:
                nbrOfMainFuelTanks = 1;
                for (int i = 0; i < nbrOfMainFuelTanks; i++)
                {
                    mainFuelTanks.Add(new FuelTankModel
                    {
                        TankCapacity = 200000f,
                        CurrentFuelLevel = 0f
                    });
                }
                maxAttachedFuelTanks = 6;
                break;
            // The Large size adds no main tank and leaves both counts unchanged.
            case Enums.ThreeStepScale.Large:
                break;
        }
        #endregion

        #region Model View Controller Initializations
        fuelSignSprite = spriteTransform.Find("Signs/FuelSign").GetComponent<SpriteRenderer>();
        fuelTypeSignSprite = spriteTransform.Find("Signs/FuelTypeSign").GetComponent<SpriteRenderer>();

        emissionPoint = spriteTransform.Find("EmissionPoint").transform;

        vehicleEntryPoint = transform.Find("VehicleEntryPoint");
        vehicleExitPoint = transform.Find("VehicleExitPoint");
        vehicleEntryPaths = new List<List<Transform>>();
        vehicleExitPaths = new List<List<Transform>>();
        // Each parking space records its list position, so that the index used by the parking
        // methods and the vehicle path lists refers to the same space.
        for (int i = 0; i < parkingSpaces.Count; i++)
        {
            parkingSpaces[i].index = i;
        }

        // Prewarm is switched on and emission is off at start, so that a later enable shows a
        // fully formed stream. The call also syncs the emission point and floor visibility.
        fuelLine0 = transform.Find("FuelLines").Find("FuelLine0").GetComponent<ParticleSystem>();
        fuelLine0.TogglePrewarm(true);
        EnableDisableFuelLine(0, false);
        if (transform.Find("FuelLines").Find("FuelLine1") != null)
        {
            fuelLine1 = transform.Find("FuelLines").Find("FuelLine1").GetComponent<ParticleSystem>();
            fuelLine1.TogglePrewarm(true);
            EnableDisableFuelLine(1, false);
        }
        #endregion
    }

    void Start()
    {
        base.Start();
        CheckConnections();
    }

    public override void ChangeToPlaced(bool setFolder)
    {
        base.ChangeToPlaced(setFolder);
        // Visibility of the road-connection indicators is tied to this structure's show/hide
        // handling once it has been placed.
        SubscribeToShowHide(roadConnectionValidator.SubscribeToObserver());

        // Attached tanks start with their fuel lines off until a transfer selects one of them.
        EnableDisableAttachedFuelTankFuelLines(false);

        // Each child of EntryPaths is one path, and its own children are the waypoints in sibling
        // order. Child i belongs to parking space i, and ExitPaths follows the same layout.
        Transform entryPathsTransform = transform.Find("VehiclePaths").Find("EntryPaths");
        for (int i = 0; i < entryPathsTransform.childCount; i++)
        {
            List<Transform> tempEntryPaths = new List<Transform>();
            for (int j = entryPathsTransform.GetChild(i).childCount, k = 0; k < j; k++)
            {
                tempEntryPaths.Add(entryPathsTransform.GetChild(i).GetChild(k));
            }
            vehicleEntryPaths.Add(tempEntryPaths);
        }

        Transform exitPathsTransform = transform.Find("VehiclePaths").Find("ExitPaths");
        for (int i = 0; i < exitPathsTransform.childCount; i++)
        {
            List<Transform> tempExitPaths = new List<Transform>();
            for (int j = exitPathsTransform.GetChild(i).childCount, k = 0; k < j; k++)
            {
                tempExitPaths.Add(exitPathsTransform.GetChild(i).GetChild(k));
            }
            vehicleExitPaths.Add(tempExitPaths);
        }

        // Built attached tanks are switched to the depot's current activation state. Tanks that
        // cannot be found or are not yet built are left alone.
        for(int i = 0; i < attachedFuelTanksReferenceIDs.Count; i++)
        {
            AttachableFuelTankController tempAttachableFuelTank = BuildingController.Instance.GetObjectByReferenceID<AttachableFuelTankController>(attachedFuelTanksReferenceIDs[i]);
            if (tempAttachableFuelTank != null && tempAttachableFuelTank.isBuilt)
            {
                tempAttachableFuelTank.ToggleActivation(isActivated);
            }
        }

        // Registers the depot with ConnectionManager. Remove unregisters it before the structure
        // is torn down.
        ConnectionManager.Instance.SubscribeGenericConnectableObject(this);
    }

    public override void ChangeToBuilt(bool activateOnBuild)
    {
        base.ChangeToBuilt(activateOnBuild);
        // A newly built depot may now be able to take fuel, so the aviation fuel shipment check
        // runs again.
        BusinessController.Instance.CheckIfAviationFuelShipmentShouldBeGenerated();
    }

    public void CheckConnections()
    {
        // Passes shouldBeVisible so the validator can decide whether to show connection feedback
        // while it checks.
        roadConnectionValidator.CheckIfConnected(shouldBeVisible);
    }

    public bool IsConnected()
    {
        return roadConnectionValidator.IsConnected;
    }

    public override void ToggleActivation(bool status, bool invokedFromBuild = false, bool allowDialog = false)
    {
        base.ToggleActivation(status, invokedFromBuild, allowDialog);

        // Activation is passed on to every built attached tank with the same arguments, so the
        // tanks follow the depot on and off.
        for (int i = 0; i < attachedFuelTanksReferenceIDs.Count; i++)
        {
            AttachableFuelTankController tempAttachableFuelTank = BuildingController.Instance.GetObjectByReferenceID<AttachableFuelTankController>(attachedFuelTanksReferenceIDs[i]);
            if (tempAttachableFuelTank != null && tempAttachableFuelTank.isBuilt)
            {
                tempAttachableFuelTank.ToggleActivation(status, invokedFromBuild, allowDialog);
            }
        }
    }

    public override void Remove()
    {
        ConnectionManager.Instance.Unsubscribe(this);

        // Only the fuel in the first main tank is refunded. Attached tanks and any other main
        // tanks are not counted.
        if(mainFuelTanks.Count > 0)
        {
            float refundAmount = mainFuelTanks[0].CurrentFuelLevel;

            float fuelRefundPrice;
            AviationFuelSupplierModel aviationFuelSupplier = BusinessController.Instance.CurrentAviationFuelSupplier;
            if (aviationFuelSupplier != null)
            {
                // The current supplier's price per liter is used when a supplier exists, otherwise
                // a fixed price for the fuel type. Either way the refund is 75% of that price. For
                // example, 10,000 units of Avgas with no supplier give 10,000 * 0.75 * 0.75 =
                // 5,625.
                fuelRefundPrice = (housedFuelType == Enums.FuelType.Avgas100LL) ? aviationFuelSupplier.costPerLiterAvgas100LL : aviationFuelSupplier.costPerLiterJetA1;
            }
            else
            {
                fuelRefundPrice = (housedFuelType == Enums.FuelType.Avgas100LL) ? 0.75f : 0.15f;
            }
            fuelRefundPrice *= 0.75f;

            EconomyController.Instance.CollectRefund<FuelDepotController>(refundAmount * fuelRefundPrice, this);
        }

        // Unsubscribing and the refund happen before base.Remove, while the tanks and the
        // reference to this object are still intact.
        base.Remove();
    }

    public void AttachFuelTank(AttachableFuelTankController fuelTank)
    {
        // The request is dropped without any signal when the depot is full, for example always on
        // a small depot whose maximum is 0. An ID that is already listed is not added a second
        // time.
        if (CanAttatchTank())
        {
            if (!attachedFuelTanksReferenceIDs.Contains(fuelTank.ReferenceID))
            {
                attachedFuelTanksReferenceIDs.Add(fuelTank.ReferenceID);
            }
        }
    }

    public void DetachFuelTank(AttachableFuelTankController fuelTank)
    {
        // Removing an ID that is not listed has no effect.
        attachedFuelTanksReferenceIDs.Remove(fuelTank.ReferenceID);
    }

    public bool CanAttatchTank()
    {
        return attachedFuelTanksReferenceIDs.Count < maxAttachedFuelTanks;
    }

    /// <summary>
    /// Direction is named from the truck's side. Loading means the truck takes fuel, so the depot
    /// runs UnloadFuel. Unloading means the truck delivers, so the depot runs LoadFuel. The
    /// transfer flag is set here, and each coroutine clears it on every exit path.
    /// </summary>
    public void StartFuelTransitProcess(Enums.TransitDirection requestedDirection, FuelTruckController fuelTruck, int parkingSpaceNbr)
    {
        fuelTruck.vehicleModel.goodsTransferInProgress = true;
        if (requestedDirection == Enums.TransitDirection.Loading) StartCoroutine(UnloadFuel(fuelTruck, parkingSpaceNbr));
        else if (requestedDirection == Enums.TransitDirection.Unloading) StartCoroutine(LoadFuel(fuelTruck));
    }

    /// <summary>
    /// Fills depot tanks from a delivering truck once per second, taking FuelFlowRate * 10 per
    /// tick. Main tanks are filled before attached tanks, and each delivered amount is paid for
    /// through BusinessController.
    /// </summary>
    public IEnumerator LoadFuel(FuelTruckController fuelTruck)
    {
        float offloadAmount = 0f;
        float fuelTransitChunkSize = fuelTruck.FuelTruckModel.FuelFlowRate * 10;
        FuelTankModel currentLoadingTank = GetAvailalbleLoadingFuelTank();
        isLoadingFuel = true;
        if (currentLoadingTank != null)
        {
            // The loop ends when the truck object is destroyed (Unity's null check), when the
            // truck is empty, or when no tank below its fill ceiling is left.
            while (fuelTruck != null)
            {
                if (fuelTruck.GetGoodsLoadPercentage() > 0)
                {    
                    // Near the ceiling the chunk shrinks to the truncated remaining room plus 5.
                    // Example: capacity 30,000 with ceiling 1.0, level 29,990 and flow rate 50
                    // give a chunk of 500, which is more than the room of 10, so the chunk becomes
                    // 15.
                    if (fuelTransitChunkSize > (int)((currentLoadingTank.TankCapacity * RefillMaxPercentage) - currentLoadingTank.CurrentFuelLevel))
                    {
                        fuelTransitChunkSize = ((int)((currentLoadingTank.TankCapacity * RefillMaxPercentage) - currentLoadingTank.CurrentFuelLevel)) + 5;
                    }

                    
                    // The truck reports how much it actually gave, which can be less than the
                    // chunk. Only that amount is added to the tank and paid for.
                    offloadAmount = fuelTruck.UnloadGoods(fuelTransitChunkSize);
                    currentLoadingTank.CurrentFuelLevel += offloadAmount;
                    BusinessController.Instance.PayForFuel(fuelTruck.FuelTruckModel.hauledFuelType, offloadAmount, this);

                    // Integer-truncated comparison: once the tank reaches its ceiling, its level
                    // is set to exactly the ceiling, which removes the +5 margin. The chunk size
                    // returns to normal and the next tank is chosen.
                    if ((int)((currentLoadingTank.GetFuelPercentage() * currentLoadingTank.TankCapacity)) >= (int)(RefillMaxPercentage * currentLoadingTank.TankCapacity))
                    {
                        ResetAttachableFuelTankLines(currentLoadingTank);

                        fuelTransitChunkSize = fuelTruck.FuelTruckModel.FuelFlowRate * 10;
                        currentLoadingTank.CurrentFuelLevel = (int)(currentLoadingTank.TankCapacity * RefillMaxPercentage);
                        currentLoadingTank = GetAvailalbleLoadingFuelTank();
                    }


                    // No tank below its ceiling remains, so the flags are cleared here and the
                    // loop is left.
                    if (currentLoadingTank == null)
                    {
                        fuelTruck.vehicleModel.goodsTransferInProgress = false;
                        isLoadingFuel = false;
                        break;
                    }

                    yield return Utils.oneSecondWait;
                }
                else
                {
                    break;
                }
            }

            // Clears the line animation of whichever attached tank was last being filled when the
            // loop stopped for a reason other than full tanks.
            if (currentLoadingTank != null)
            {
                ResetAttachableFuelTankLines(currentLoadingTank);
            }

            if (fuelTruck != null)
            {
                fuelTruck.vehicleModel.goodsTransferInProgress = false;
            }
            isLoadingFuel = false;
        }
        else
        {
            isLoadingFuel = false;
            if (fuelTruck != null)
            {
                fuelTruck.vehicleModel.goodsTransferInProgress = false;
            }
        }
    }

    /// <summary>
    /// Drains depot tanks into an airport-owned truck every 0.1 s, taking FuelFlowRate * 2 per
    /// tick, which is 20 times the flow rate per second. The fuel line at the truck's parking space
    /// is shown for the whole transfer.
    /// </summary>
    public IEnumerator UnloadFuel(FuelTruckController fuelTruck, int parkingSpaceNbr)
    {
        float transferAmount = 0f;
        float fuelTransitChunkSize = fuelTruck.FuelTruckModel.FuelFlowRate * 2;
        FuelTankModel currentUnloadingTank = GetAvailalbleUnloadingFuelTank();
        isOffloadingFuel = true;
        // The parking space number chooses the fuel line: 0 or 1. Any other number only affects
        // the emission point.
        EnableDisableFuelLine(parkingSpaceNbr, true);
        
        if (currentUnloadingTank != null)
        {
            while (fuelTruck != null)
            {
                // Only trucks owned by the airport are filled, and only until they are full. Any
                // other truck ends the loop on the first pass.
                if(fuelTruck.vehicleModel.isOwnedByAirport && fuelTruck.GetGoodsLoadPercentage() < 1f)
                {
                    transferAmount = currentUnloadingTank.UnloadFuel(fuelTransitChunkSize);
                    fuelTruck.CurrentQuantityLoadedGoods += transferAmount;

                    // A short transfer means the tank ran dry. Example: flow rate 50 gives a chunk
                    // of 100, and a tank holding 40 returns 40, so the next tank with fuel is
                    // chosen.
                    if(transferAmount < fuelTransitChunkSize)
                    {
                        ResetAttachableFuelTankLines(currentUnloadingTank);
                        currentUnloadingTank = GetAvailalbleUnloadingFuelTank();
                    }

                    if (currentUnloadingTank == null)
                    {
                        fuelTruck.vehicleModel.goodsTransferInProgress = false;
                        // The offloading flag is cleared before the line is disabled.
                        // EnableDisableFuelLine hides the emission point only when neither
                        // transfer flag is set.
                        isOffloadingFuel = false;
                        EnableDisableFuelLine(parkingSpaceNbr, false);
                        yield break;
                    }

                    yield return new WaitForSeconds(0.1f);
                }
                else
                {
                    break;
                }
            }

            if(currentUnloadingTank != null)
            {
                ResetAttachableFuelTankLines(currentUnloadingTank);
            }
            
            if(fuelTruck != null)
            {
                fuelTruck.vehicleModel.goodsTransferInProgress = false;
            }
            isOffloadingFuel = false;
            EnableDisableFuelLine(parkingSpaceNbr, false);
        }
        else
        {
            if (fuelTruck != null)
            {
                fuelTruck.vehicleModel.goodsTransferInProgress = false;
            }
            isOffloadingFuel = false;
            EnableDisableFuelLine(parkingSpaceNbr, false);
            yield break;
        }
    }

    public Enums.FuelType GetDepotFuelType()
    {
        return housedFuelType;
    }

    /// <summary>
    /// Attached tanks are drained before main tanks, and a tank qualifies with any fuel above zero.
    /// Choosing an attached tank also starts its unloading line animation as a side effect. Returns
    /// null when every tank is empty.
    /// </summary>
    public FuelTankModel GetAvailalbleUnloadingFuelTank()
    {
        for(int i = 0; i < attachedFuelTanksReferenceIDs.Count; i++)
        {
            AttachableFuelTankController tempAttachableFuelTank = BuildingController.Instance.GetObjectByReferenceID<AttachableFuelTankController>(attachedFuelTanksReferenceIDs[i]);
            if (tempAttachableFuelTank != null && tempAttachableFuelTank.isBuilt && tempAttachableFuelTank.fuelTank.CurrentFuelLevel > 0f)
            {
                tempAttachableFuelTank.SetFuelLineAnimation(Enums.TransitDirection.Unloading);
                return tempAttachableFuelTank.fuelTank;
            }
        }

        for(int i = 0; i < mainFuelTanks.Count; i++)
        {
            if (mainFuelTanks[i].CurrentFuelLevel > 0f)
            {
                return mainFuelTanks[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Main tanks are filled before attached tanks, which is the opposite of the unloading order.
    /// Both sides are truncated to int before comparing, so a tank at 29,999.6 of a 30,000 ceiling
    /// counts as full. Choosing an attached tank starts its loading animation.
    /// </summary>
    public FuelTankModel GetAvailalbleLoadingFuelTank()
    {
        for (int i = 0; i < mainFuelTanks.Count; i++)
        {
            if ((int)mainFuelTanks[i].CurrentFuelLevel < (int)(RefillMaxPercentage * mainFuelTanks[i].TankCapacity))
            {
                return mainFuelTanks[i];
            }
        }

        for (int i = 0; i < attachedFuelTanksReferenceIDs.Count; i++)
        {
            AttachableFuelTankController tempAttachableFuelTank = BuildingController.Instance.GetObjectByReferenceID<AttachableFuelTankController>(attachedFuelTanksReferenceIDs[i]);
            if (tempAttachableFuelTank != null && tempAttachableFuelTank.isBuilt && (int)tempAttachableFuelTank.fuelTank.CurrentFuelLevel < (int)(RefillMaxPercentage * tempAttachableFuelTank.fuelTank.TankCapacity))
            {
                tempAttachableFuelTank.SetFuelLineAnimation(Enums.TransitDirection.Loading);
                return tempAttachableFuelTank.fuelTank;
            }
        }

        return null;
    }

    public override bool IsAccessible()
    {
        return roadConnectionValidator.IsConnected;
    }

    public void SetDepotFuelType(Enums.FuelType fuelType)
    {
        // Main tanks are updated here, but a tank list assigned afterwards, as in
        // SetObjectFromSerializer, keeps the fuel types from its own saved data.
        housedFuelType = fuelType;

        for(int i = 0; i < mainFuelTanks.Count; i++)
        {
            mainFuelTanks[i].fuelType = fuelType;
        }

        SetObjectAppearance();
    }

    public override void SetObjectAppearance()
    {
        // Handles calls made before Awake has cached the sign renderers, finding the sprite root
        // and the signs on demand.
        if (fuelSignSprite == null)
        {
            if (spriteTransform == null)
            {
                spriteTransform = transform.Find("Sprite");
            }
            fuelSignSprite = spriteTransform.Find("Signs/FuelSign").GetComponent<SpriteRenderer>();
            fuelTypeSignSprite = spriteTransform.Find("Signs").Find("FuelTypeSign").GetComponent<SpriteRenderer>();
        }

        // Fuel types other than Avgas100LL and JetA1 leave the sign sprites unchanged.
        switch (housedFuelType)
        {
            case Enums.FuelType.Avgas100LL:
                fuelSignSprite.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.AVGAS100LLLargeIcon;
                fuelTypeSignSprite.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.AVGAS100LLIcon;
                break;
            case Enums.FuelType.JetA1:
                fuelSignSprite.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.JetA1LargeIcon;
                fuelTypeSignSprite.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.JetA1Icon;
                break;
        }

        base.SetObjectAppearance();
    }

    /// <summary>
    /// Adds up the fill fraction of each main tank, then passes the sum together with the tank
    /// count to Utils.CalculatePercentage. Attached tanks are not counted.
    /// </summary>
    public float GetMainTankFuelLoadInPercent()
    {
        float totalFuelLevel = 0f;
        for (int i = 0; i < mainFuelTanks.Count; i++)
        {
            totalFuelLevel += mainFuelTanks[i].GetFuelPercentage();
        }

        return Utils.CalculatePercentage(totalFuelLevel, mainFuelTanks.Count);
    }

    public float GetTotalFuelDepotLoadInPercent()
    {
        // Returns 0 for an empty depot without looking up the capacity. Otherwise both totals are
        // computed, and each one resolves every attached tank again.
        if (Mathf.Approximately(GetTotalFuelDepotLoad(), 0f))
        {
            return 0f;
        }

        return Utils.CalculatePercentage(GetTotalFuelDepotLoad(), GetTotalFuelDepotCapacity());
    }

    /// <summary>
    /// Adds the levels of all main tanks and of built attached tanks. Attached tanks that are
    /// missing or unbuilt add nothing, and GetTotalFuelDepotCapacity uses the same filter so the
    /// two totals match.
    /// </summary>
    public float GetTotalFuelDepotLoad()
    {
        float totalFuelLevel = 0f;
        for (int i = 0; i < mainFuelTanks.Count; i++)
        {
            totalFuelLevel += mainFuelTanks[i].CurrentFuelLevel;
        }

        for (int i = 0; i < attachedFuelTanksReferenceIDs.Count; i++)
        {
            AttachableFuelTankController tempAttachableFuelTank = BuildingController.Instance.GetObjectByReferenceID<AttachableFuelTankController>(attachedFuelTanksReferenceIDs[i]);
            if (tempAttachableFuelTank != null && tempAttachableFuelTank.isBuilt)
            {
                totalFuelLevel += tempAttachableFuelTank.fuelTank.CurrentFuelLevel;
            }
        }

        return totalFuelLevel;
    }

    public float GetTotalFuelDepotCapacity()
    {
        float totalFuelCapacity = 0f;
        for (int i = 0; i < mainFuelTanks.Count; i++)
        {
            totalFuelCapacity += mainFuelTanks[i].TankCapacity;
        }

        for (int i = 0; i < attachedFuelTanksReferenceIDs.Count; i++)
        {
            AttachableFuelTankController tempAttachableFuelTank = BuildingController.Instance.GetObjectByReferenceID<AttachableFuelTankController>(attachedFuelTanksReferenceIDs[i]);
            if (tempAttachableFuelTank != null && tempAttachableFuelTank.isBuilt)
            {
                totalFuelCapacity += tempAttachableFuelTank.fuelTank.TankCapacity;
            }
        }

        return totalFuelCapacity;
    }
    public string TotalFuelDepotCapacityString
    {
        get
        {
            return Utils.VolumeString(GetTotalFuelDepotCapacity());
        }
    }

    public bool IsIncomingShipmentStillDesired()
    {
        // New shipments are wanted until the depot, including attached tanks, is filled to the
        // refill maximum.
        return GetTotalFuelDepotLoadInPercent() < RefillMaxPercentage;
    }

    public bool IsMultiCompatible(IMultiSelectable other)
    {
        // A multi-selection can only group this depot with other fuel depots.
        return other is FuelDepotController;
    }

    public void HighlightSelected(bool status)
    {
        overlay.TogglePlacementOverlay(status);
    }
    #endregion

    #region Vehicle Accessible Implementation
    public List<ParkingSpace> ParkingSpaces
    {
        get
        {
            return parkingSpaces;
        }
    }

    public Enums.VehicleParkingObjectType ParkingObjectType
    {
        get
        {
            // Together with the properties below, this describes a staff-only parking target that
            // accepts service-class fuel trucks of any subtype.
            return Enums.VehicleParkingObjectType.AnyNonJobTask;
        }
    }

    public bool NonJobTaskParkingAllowed
    {
        get
        {
            return false;
        }
    }

    public Enums.VehicleClassType ParkeableVehicleClass
    {
        get
        {
            return Enums.VehicleClassType.ServiceVehicles;
        }
    }

    public Enums.VehicleType RequestingVehicleType
    {
        get
        {
            return Enums.VehicleType.FuelTruck;
        }
    }

    public Enums.VehicleSubType RequestingVehicleSubType
    {
        get
        {
            return Enums.VehicleSubType.Unspecified;
        }
    }

    public bool ExitPointOccupied { get; set; }
    public Transform ExitRestorePoint { get; set; }

    public Vector3 GetEntryExitPoint(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex)
    {
        // Unity's overloaded null check catches a destroyed depot and returns the zero vector.
        // Travel directions other than arrival and departure return the depot's own position.
        if (this == null) return new Vector3();
        switch (travelDirection)
        {
            case Enums.TravelDirection.Arrival: return vehicleEntryPoint.position;
            case Enums.TravelDirection.Departure: return vehicleExitPoint.position;
        }
        return transform.position;
    }

    public VehicleNonNodePath GetEntryPath(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex, Vector3 requestingVehiclePosition, bool getPathToWaitArea)
    {
        // An index past the last path falls back to path 0 without a parking space appended.
        // Otherwise a copy of the path has the parking space's transform added as its final
        // waypoint, so the stored list is left unchanged.
        if (parkingSpaceIndex >= vehicleEntryPaths.Count)
        {
            return new VehicleNonNodePath(vehicleEntryPaths[0]);
        }
        else
        {
            List<Transform> tempPath = new List<Transform>(vehicleEntryPaths[parkingSpaceIndex]);
            tempPath.Add(GetParkingSpaceByIndex(parkingSpaceIndex).transform);
            return new VehicleNonNodePath(tempPath);
        }
    }

    public Transform GetWaitAreaPosition(Enums.VehicleType vehicleType, int assignedParkingSpaceIndex = 0)
    {
        // Vehicles waiting for a space wait at the depot's own transform.
        return transform;
    }

    public int MaxCapacity
    {
        get
        {
            return parkingSpaces.Count;
        }
    }

    public int CurrentParkedVehicles
    {
        get
        {
            // Counts spaces with a stored occupier ID directly, instead of calling IsOccupied.
            int parkedCarCount = 0;
            for(int i = 0; i < parkingSpaces.Count; i++)
            {
                if(!parkingSpaces[i].OccupyingVehicleReferenceID.Equals(""))
                {
                    parkedCarCount++;
                }
            }

            return parkedCarCount;
        }
    }

    public float CapacityRatio
    {
        get
        {
            // Fraction of spaces in use. With no parking spaces the float division gives NaN.
            return (float)CurrentParkedVehicles / MaxCapacity;
        }
    }

    public int RemainingCapacity
    {
        get
        {
            return MaxCapacity - CurrentParkedVehicles;
        }
    }

    public bool YieldForVehicleInMotion { get { return false; } }
    public bool VehicleInMotion { get; set; }
    public bool StaffOnlyParking
    {
        get
        {
            return true;
        }
    }

    public bool DisableReorder { get; set; }

    /// <summary>
    /// Claims the first space in list order that IsOccupied reports as free and returns its index,
    /// or -1 when every space is taken.
    /// </summary>
    public int OccupyAvailableParkingSpaceIndex(string vehicleReferenceID, Enums.VehicleType vehicleType, bool overrideSelfCheck)
    {
        for (int i = 0; i < parkingSpaces.Count; i++)
        {
            if (!parkingSpaces[i].IsOccupied(vehicleReferenceID, vehicleType, overrideSelfCheck, 5f))
            {
                parkingSpaces[i].Occupy(vehicleReferenceID);
                return i;
            }
        }

        return -1;
    }

    public ParkingSpace OccupyAvailableParkingSpace(string vehicleReferenceID, Enums.VehicleType vehicleType, bool overrideSelfCheck)
    {
        int availableParkingSpaceIndex = OccupyAvailableParkingSpaceIndex(vehicleReferenceID, vehicleType, overrideSelfCheck);
        // Turns the claimed index into its ParkingSpace. Returns null when every space is taken.
        if (availableParkingSpaceIndex > -1)
        {
            return GetParkingSpaceByIndex(availableParkingSpaceIndex);
        }
        else
        {
            return null;
        }
    }

    public ParkingSpace GetParkingSpaceByIndex(int parkingSpaceIndex)
    {
        if (parkingSpaceIndex > -1 && parkingSpaceIndex < parkingSpaces.Count)
        {
            return parkingSpaces[parkingSpaceIndex];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Both parking callbacks do nothing. The space is already claimed in
    /// OccupyAvailableParkingSpaceIndex and freed in UnparkVehicle.
    /// </summary>
    public void PreParkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex)
    {
    }

    public void ParkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex, bool isPerformingJobTask)
    {
    }

    public void UnparkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex, bool isPerformingJobTask)
    {
        // Indexes outside the list are ignored.
        ParkingSpace tempParkingSpace = GetParkingSpaceByIndex(parkingSpaceIndex);
        if (tempParkingSpace != null)
        {
            tempParkingSpace.Unoccupy();
        }
    }

    public void UnparkAllVehicles()
    {
        for(int i = 0; i < parkingSpaces.Count; i++)
        {
            parkingSpaces[i].Unoccupy();
        }
    }

    public VehicleNonNodePath GetExitPath(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex, Vector3 requestingVehiclePosition)
    {
        // Negative or too-large indexes fall back to exit path 0. Unlike the entry path, no
        // parking space transform is added.
        if (parkingSpaceIndex < vehicleExitPaths.Count && parkingSpaceIndex > -1)
        {
            return new VehicleNonNodePath(vehicleExitPaths[parkingSpaceIndex]);
        }
        else
        {
            return new VehicleNonNodePath(vehicleExitPaths[0]);
        }
    }

    public void ValidateParkedVehicles()
    {
        for(int i = 0; i < parkingSpaces.Count; i++)
        {
            // Each space re-checks its own occupation, using the same 5f argument that is passed
            // to IsOccupied when claiming.
            parkingSpaces[i].VerifyOccupation(5f);
        }
    }
    #endregion

    #region Fuel Functions
    void EnableDisableFuelLine(int fuelLineIndex, bool status)
    {
        EnableDisableFuelEmissionPoint(status);

        fuelLine0.gameObject.SetActive(ShouldShowOnFloor(FloorManager.currentFloor));
        if(fuelLineIndex == 0)
        {
            fuelLine0.ToggleEmission(status);
            fuelLine0Activated = status;
        } else if (fuelLineIndex == 1)
        {
            fuelLine1.ToggleEmission(status);
            fuelLine1Activated = status;
        }
    }

    public void EnableDisableFuelEmissionPoint(bool status)
    {
        if (emissionPoint != null)
        {
            // Hides the point only when both transfer flags are clear, so that one transfer
            // finishing does not hide it during another. Showing it needs no check.
            if (!status && !isOffloadingFuel && !isLoadingFuel)
            {
                emissionPoint.gameObject.SetActive(false);
            }
            else if (status)
            {
                emissionPoint.gameObject.SetActive(true);
            }
        }
    }

    public void EnableDisableAttachedFuelTankFuelLines(bool status)
    {
        EnableDisableFuelEmissionPoint(status);

        for (int i = 0; i < attachedFuelTanksReferenceIDs.Count; i++)
        {
            AttachableFuelTankController tempAttachedFuelTank = BuildingController.Instance.GetObjectByReferenceID<AttachableFuelTankController>(attachedFuelTanksReferenceIDs[i]);
            if (tempAttachedFuelTank != null && tempAttachedFuelTank.isBuilt)
            {
                tempAttachedFuelTank.ToggleFuelLines(status);
            }
        }
    }

    /// <summary>
    /// Resets the line animation only on the built attached tank whose tank model is this same
    /// instance. For main tanks nothing matches, so nothing happens.
    /// </summary>
    public void ResetAttachableFuelTankLines(FuelTankModel fuelTank)
    {
        for (int i = 0; i < attachedFuelTanksReferenceIDs.Count; i++)
        {
            AttachableFuelTankController tempAttachedFuelTank = BuildingController.Instance.GetObjectByReferenceID<AttachableFuelTankController>(attachedFuelTanksReferenceIDs[i]);
            if (tempAttachedFuelTank != null && tempAttachedFuelTank.isBuilt && tempAttachedFuelTank.fuelTank == fuelTank)
            {
                tempAttachedFuelTank.ResetFuelLineAnimation();
            }
        }
    }

    public override void ToggleSprite(bool value)
    {
        // A fuel line is shown only when the sprite is visible and that line was emitting, so
        // hiding and showing the sprite keeps the transfer's line state.
        if(fuelLine0 != null)
            fuelLine0.gameObject.AttemptEnableDisableGameObject(fuelLine0Activated && value);
        if(fuelLine1 != null)
            fuelLine1.gameObject.AttemptEnableDisableGameObject(fuelLine1Activated && value);
        base.ToggleSprite(value);
    }
    #endregion

    #region Orphan Management
    public void RemoveOrphanedAttachableFuelTanks()
    {
        // Missing IDs are gathered first and removed in a second pass, so the list is never
        // changed while it is being iterated. Tanks that exist but are unbuilt are kept.
        List<string> orphanedAttachableFuelTanksReferenceIDs = new List<string>();
        for(int i = 0; i < attachedFuelTanksReferenceIDs.Count; i++)
        {
            if(BuildingController.Instance.GetObjectByReferenceID<AttachableFuelTankController>(attachedFuelTanksReferenceIDs[i]) == null)
            {
                orphanedAttachableFuelTanksReferenceIDs.Add(attachedFuelTanksReferenceIDs[i]);
            }
        }

        for(int i = 0; i < orphanedAttachableFuelTanksReferenceIDs.Count; i++)
        {
            attachedFuelTanksReferenceIDs.Remove(orphanedAttachableFuelTanksReferenceIDs[i]);
        }
    }
    #endregion

    #region Data Management
    public void SetObjectFromSerializer(FuelDepotSerializable fuelDepotSerializable)
    {
        // Fields are applied after the base restore. The saved tank list and attachment IDs
        // replace the ones created in Awake.
        base.SetObjectFromSerializer(fuelDepotSerializable);
        this.SetDepotFuelType(fuelDepotSerializable.housedFuelType);
        this.isOffloadingFuel = fuelDepotSerializable.isOffloadingFuel;
        this.isLoadingFuel = fuelDepotSerializable.isLoadingFuel;
        this.nbrOfMainFuelTanks = fuelDepotSerializable.nbrOfMainFuelTanks;
        this.mainFuelTanks = fuelDepotSerializable.mainFuelTanks;
        this.RefillAtPercentage = fuelDepotSerializable.refillAtPercentage;
        this.RefillMaxPercentage = fuelDepotSerializable.refillMaxPercentage;
        this.maxAttachedFuelTanks = fuelDepotSerializable.maxAttachedFuelTanks;
        this.attachedFuelTanksReferenceIDs = fuelDepotSerializable.attachedFuelTanksReferenceIDs;
        this.DisableReorder = fuelDepotSerializable.disableReorder;

        // Saved occupier IDs are applied by position, so the saved list must not be longer than
        // parkingSpaces.
        for (int i = 0; i < fuelDepotSerializable.parkingSpaceOccupierReferenceIDs.Count; i++)
        {
            parkingSpaces[i].Occupy(fuelDepotSerializable.parkingSpaceOccupierReferenceIDs[i]);
        }
    }
    #endregion
}
