/*
 * Runs a fuel truck or fluid supply truck: it wires the sign sprites and fuel-line particles,
 * picks the hauled fuel, and places lights and exhaust for each body variant. It then chooses
 * activities and runs the coroutines that move fuel. Initialize must run first, because it finds
 * the child objects and builds CombinedVehicleSprite, which Launch, SetColor and SetMaterial use.
 * Launch starts the dispatcher with AnalyzeState as its decision step, and AnalyzeState writes
 * currentActivity. The wait coroutines and PerformWork switch the fuel line on while a transfer
 * runs. ResetServiceVehicleActivity clears per-activity state and, for supply trucks, reports how
 * the shipment ended.
 */
using UnityEngine;
using System.Collections;





public class FuelTruckController : ServiceVehicleController, IDeliveryVehicle, ICombineMaterialSprite
{
    /// <summary>
    /// Typed view of the shared vehicleModel, fetched through GetModel on every access.
    /// </summary>
    public FuelTruckModel FuelTruckModel
    {
        get
        {
            return GetModel<FuelTruckModel>();
        }
    }
    /// <summary>
    /// Found under the Sprite child in Initialize; SetFuelTypeSigns puts the large fuel icon on the
    /// first and the small icon on the second.
    /// </summary>
    SpriteRenderer fuelSignSprite, fuelTypeSignSprite;
    /// <summary>
    /// Particle stream drawn from the truck toward a depot or an aircraft; Initialize leaves its
    /// emission off until a transfer turns it on.
    /// </summary>
    [HideInInspector] public ParticleSystem fuelLine;

    public bool IsLeavingAirport
    {
        get { return ServiceVehicleModel.currentActivity == Enums.ServiceVehicleActivity.LeavingAirport; }
    }
    /// <summary>
    /// Cleared when PerformWork's transfer loop ends or is cancelled, and again in
    /// ResetServiceVehicleActivity.
    /// </summary>
    public bool isUnloadingFuelAtStand = false;

    /// <summary>
    /// Trailer subtype returns 130; every other subtype returns 60.
    /// </summary>
    public override float ImageSize
    {
        get
        {
            if(vehicleModel.vehicleSubType == Enums.VehicleSubType.Trailer)
            {
                return 130;
            }
            else
            {
                return 60;
            }
        }
    }

    /// <summary>
    /// Localized from hauledFuelType, so the label follows whatever SetVehicleVariation or
    /// InitiateFluidSupply assigned.
    /// </summary>
    public override string HauledGoodsTypeString
    {
        get
        {
            return LocalizationManager.GetGenericKeyFromEnum(FuelTruckModel.hauledFuelType);
        }
    }





    /// <summary>
    /// A new model is created only when none is set, so an existing model is kept. Each Find
    /// assumes the named child exists: if Find returns null, the following member access throws.
    /// </summary>
    public override void Initialize()
    {
        if (vehicleModel == null)
        {
            vehicleModel = new FuelTruckModel();
        }
        spriteTransform = transform.Find("Sprite").transform;
        var subtransform = spriteTransform.Find("FuelSign");
        fuelSignSprite = subtransform.GetComponent<SpriteRenderer>();
        subtransform = spriteTransform.Find("FuelTypeSign");
        fuelTypeSignSprite = subtransform.GetComponent<SpriteRenderer>();
        fuelLine = transform.Find("FuelLine").GetComponent<ParticleSystem>();
        // The stream starts prewarmed and light green with emission off, so nothing shows until a
        // coroutine enables it.
        fuelLine.SetStartColor(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen);
        fuelLine.TogglePrewarm(true);
        fuelLine.ToggleEmission(false);

        // Model defaults (Avgas100LL type and fuel, liquid-tank containers) are applied before
        // base initialization runs.
        FuelTruckModel.Initialize();
        base.Initialize();

        // Built last from the MainSprite child; any member that calls CombinedVehicleSprite before
        // this point would find it null.
        CombinedVehicleSprite = new CombinedVehicleSprite(spriteTransform.Find("MainSprite"));
    }

    public override void Launch()
    {
        base.Launch();

        // Chassis sprite looked up by vehicle type, subtype and variation index, then tinted with
        // the model colour.
        CombinedVehicleSprite.SetSprite(SingletonNonDestroy<DataPlaceholderVehicles>.Instance.GetVehicleSpriteByVariationIndex(vehicleModel.vehicleType, vehicleModel.vehicleSubType, Enums.VehicleSpriteType.Chassie, vehicleModel.variationIndex));
        CombinedVehicleSprite.SetColor(vehicleModel.vehicleColor);

        SetVehicleCombineData();

        // AnalyzeState is handed in as the callback that chooses the next activity each time the
        // dispatcher runs.
        StartCoroutine(ActivityDispatcher(AnalyzeState));
    }

    /// <summary>
    /// Fuel choice comes first, because SetFuelTypeSigns at the end depends on hauledFuelType.
    /// </summary>
    public override void SetVehicleVariation()
    {
        base.SetVehicleVariation();
        var smokeTransform = transform.Find("Exhaust");
        // Supply trucks take their cargo, colour and load from a delivery shipment rather than
        // from their vehicle type.
        if (ServiceVehicleModel.vehicleType == Enums.VehicleType.FluidSupplyTruck)
        {
            InitiateFluidSupply();
        }
        else
        {
            // The generic FuelTruck type is narrowed to the Avgas variant, because AnalyzeState
            // only handles FuelTruckAvgas100LL and FuelTruckJetA1.
            if(vehicleModel.vehicleType == Enums.VehicleType.FuelTruck)
            {
                vehicleModel.vehicleType = Enums.VehicleType.FuelTruckAvgas100LL;
            }

            // Any other type leaves the hauledFuelType already on the model unchanged.
            switch (vehicleModel.vehicleType)
            {
                case Enums.VehicleType.FuelTruckAvgas100LL:
                    FuelTruckModel.hauledFuelType = Enums.FuelType.Avgas100LL;
                    break;
                case Enums.VehicleType.FuelTruckJetA1:
                    FuelTruckModel.hauledFuelType = Enums.FuelType.JetA1;
                    break;
            }
            


        }
        // Layout is chosen by subtype and then by variation index; any other index leaves the
        // sign, lights and exhaust as they were.
        switch (vehicleModel.vehicleSubType)
        {
            case Enums.VehicleSubType.Unspecified:
                switch (vehicleModel.variationIndex)
                {
                    // Variant with two warning lights, one on each side of the centre line.
                    case 0:
                        fuelTypeSignSprite.transform.localPosition = new Vector2(0.62f, -0.8f);
                        lightManager.SetWarningLightPosition(0, new Vector2(2.35f, 0.663f));
                        lightManager.SetWarningLightPosition(1, new Vector2(2.35f, -0.663f));
                        lightManager.ActivateDeactivateWarningLights(0, true);
                        lightManager.ActivateDeactivateWarningLights(1, true);

                        // Four decoration lights: the first two share a positive x and the last
                        // two a negative x, mirrored in y.
                        lightManager.SetFrontAndRearDecorationLights(new Vector2[]
                        {
                        new Vector2(3.026f, 0.880f),
                        new Vector2(3.026f, -0.880f),
                        new Vector2(-3.350f, 0.655f),
                        new Vector2(-3.350f, -0.655f),
                        });

                        smokeTransform.transform.localPosition = new Vector2(-3.213f, -0.684f);
                        // The exhaust's sorting layer decides whether smoke renders under or over
                        // the body: below for this variant, above for variant 1.
                        smokeTransform.transform.eulerAngles = new Vector3(0f, -90, 0f);
                        smokeTransform.GetComponent<ParticleSystemRenderer>().sortingLayerName = "VehicleBelow";
                        break;
                    // Variant with one centred warning light; light 1 is switched off so a state
                    // left from another layout cannot stay lit.
                    case 1:
                        fuelTypeSignSprite.transform.localPosition = new Vector2(0.412f, -0.8f);
                        lightManager.SetWarningLightPosition(0, new Vector2(2.784f, 0));
                        lightManager.ActivateDeactivateWarningLights(0, true);
                        lightManager.ActivateDeactivateWarningLights(1, false);

                        lightManager.SetFrontAndRearDecorationLights(new Vector2[]
                        {
                        new Vector2(3.365f, 0.842f),
                        new Vector2(3.365f, -0.842f),
                        new Vector2(-3.600f, 0.665f),
                        new Vector2(-3.600f, -0.665f),
                        });

                        smokeTransform.transform.localPosition = new Vector2(1.189f, 0.882f);
                        smokeTransform.transform.eulerAngles = new Vector3(-52.76f, -90, 0f);
                        smokeTransform.GetComponent<ParticleSystemRenderer>().sortingLayerName = "VehicleAbove";
                        break;
                }
                break;
            case Enums.VehicleSubType.Trailer:
                // Set for both trailer variants before the per-variant layout.
                shouldAttachTrailer = true;
                switch (vehicleModel.variationIndex)
                {
                    case 0:
                        fuelTypeSignSprite.transform.localPosition = new Vector2(1.096f, 0);
                        lightManager.SetWarningLightPosition(0, new Vector2(0.982f, 0.663f));
                        lightManager.SetWarningLightPosition(1, new Vector2(0.982f, -0.648f));
                        lightManager.ActivateDeactivateWarningLights(0, true);
                        lightManager.ActivateDeactivateWarningLights(1, true);

                        // Only the first pair gets a real position; the last two entries are left
                        // at the origin.
                        lightManager.SetFrontAndRearDecorationLights(new Vector2[]
                        {
                        new Vector2(1.665f, 0.888f),
                        new Vector2(1.665f, -0.888f),
                        new Vector2(0f, 0),
                        new Vector2(0f, 0)
                        });

                        smokeTransform.transform.localPosition = new Vector2(0.344f, -0.91f);
                        smokeTransform.transform.eulerAngles = new Vector3(45f, -90f, 0f);
                        smokeTransform.GetComponent<ParticleSystemRenderer>().sortingLayerName = "VehicleBelow";
                        break;
                    case 1:
                        fuelTypeSignSprite.transform.localPosition = new Vector2(1.315f, 0);
                        lightManager.SetWarningLightPosition(0, new Vector2(1.452f, 0));
                        lightManager.ActivateDeactivateWarningLights(0, true);
                        lightManager.ActivateDeactivateWarningLights(1, false);

                        lightManager.SetFrontAndRearDecorationLights(new Vector2[]
                        {
                        new Vector2(2.136f, 0.816f),
                        new Vector2(2.136f, -0.816f),
                        new Vector2(0f, 0),
                        new Vector2(0f, 0)
                        });

                        smokeTransform.transform.localPosition = new Vector2(-0.048f, 0.882f);
                        smokeTransform.transform.eulerAngles = new Vector3(-52.76f, -90, 0f);
                        smokeTransform.GetComponent<ParticleSystemRenderer>().sortingLayerName = "VehicleAbove";
                        break;
                }
                break;
        }

        // Runs last so the signs match the final fuel type; Unspecified destroys objects (see
        // SetFuelTypeSigns).
        SetFuelTypeSigns(FuelTruckModel.hauledFuelType);
    }


    protected override void SetColor()
    {
        // The combined sprite is tinted before the base class applies its own colouring.
        CombinedVehicleSprite.SetColor(vehicleModel.vehicleColor);

        base.SetColor();
    }

    protected override void SetMaterial(Material material)
    {
        // Combine data is rebuilt first because it passes the current isInside flag to the
        // combined sprite.
        SetVehicleCombineData();
        base.SetMaterial(material);
    }



    /// <summary>
    /// UV offset of this variant's art inside the shared service texture chosen by
    /// SetVehicleCombineData; every boundary spans the full 0 to 1 range. Any unmatched subtype or
    /// index falls through to a default MaterialOffsetData.
    /// </summary>
    protected override MaterialOffsetData MaterialOffsetData
    {
        get
        {
            var variationIndex = vehicleModel.variationIndex;
            var subType = vehicleModel.vehicleSubType;
            switch (subType)
            {
                case Enums.VehicleSubType.Unspecified:
                    switch (variationIndex)
                    {
                        case 0: return new MaterialOffsetData()  //UNSPECIFIED 1
                        {
                            offset = new Vector2(0.0029f, 0.2115f),
                            boundary = new Vector4(0, 1, 0, 1)
                        };
                        case 1: return new MaterialOffsetData()  //UNSPECIFIED 2
                        {
                            offset = new Vector2(0.4133f, 0.2035f),
                            boundary = new Vector4(0, 1, 0, 1)
                        };
                    }break;
                case Enums.VehicleSubType.Trailer:
                    switch (variationIndex)
                    {
                        case 0: return new MaterialOffsetData()     //TRAILER 1
                        {
                            offset = new Vector2(0.3152f, -0.0005f),
                            boundary = new Vector4(0, 1, 0, 1)
                        };
                        case 1: return new MaterialOffsetData()     //TRAILER 2
                        {
                            offset = new Vector2(0.6460f, 0.2011f),
                            boundary = new Vector4(0, 1, 0, 1)
                        };
                    }
                    break;
            }
            return new MaterialOffsetData();
        }
    }

    public CombinedVehicleSprite CombinedVehicleSprite { get; set; }

    /// <summary>
    /// Only Unspecified variant 0 uses serviceTexture2; every other variant uses serviceTexture3.
    /// For example, Trailer variant 0 pairs serviceTexture3 with offset (0.3152, -0.0005).
    /// </summary>
    void SetVehicleCombineData()
    {
        if (vehicleModel.vehicleSubType == Enums.VehicleSubType.Unspecified && vehicleModel.variationIndex == 0)
        {
            CombinedVehicleSprite.SetComibinedSprite(MaterialOffsetData, SingletonNonDestroy<DataPlaceholderVehicles>.Instance.serviceTexture2, isInside);
        }
        else
        {
            CombinedVehicleSprite.SetComibinedSprite(MaterialOffsetData, SingletonNonDestroy<DataPlaceholderVehicles>.Instance.serviceTexture3, isInside);
        }
    }

    /// <summary>
    /// Skipped for vehicles spawned from the serializer. With no shipment returned, nothing is
    /// changed.
    /// </summary>
    void InitiateFluidSupply()
    {
        if (!vehicleModel.spawnFromSerializer)
        {
            var shipment = Singleton<AirportDeliveryController>.Instance.GetShipmentToDeliver(vehicleModel.allowedDeliveryContainers, vehicleModel.referenceID);

            if(shipment != null)
            {
                currentShipment = shipment;
                vehicleModel.currentShipmentReferenceID = currentShipment.referenceID;

                // Deicing cargo, or a content type with no matching fuel name, becomes Unspecified
                // fuel with a dark green body; a parsed fuel gives a yellow body.
                if(shipment.contentType != Enums.DeliveryContentType.DeicingFluid)
                {
                    Enums.FuelType fuelType;
                    // Case-insensitive name match: it succeeds only when the DeliveryContentType
                    // member has the same name as a FuelType member.
                    if (System.Enum.TryParse(currentShipment.contentType.ToString(), true, out fuelType))
                    {
                        FuelTruckModel.hauledFuelType = fuelType;
                        ColorObject(SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow);
                    }
                    else
                    {
                        FuelTruckModel.hauledFuelType = Enums.FuelType.Unspecified;
                        ColorObject(SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGreen);
                    }
                }
                else
                {
                    FuelTruckModel.hauledFuelType = Enums.FuelType.Unspecified;
                    ColorObject(SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGreen);
                }
                
                // Capacity and current load are both set to the shipment quantity, so the truck
                // starts full.
                ServiceVehicleModel.maxQuantityLoadedGoods = currentShipment.quantity;
                CurrentQuantityLoadedGoods = currentShipment.quantity;
                
            }
        }
    }

    /// <summary>
    /// Sets currentActivity from the first rule that applies. A preferred activity that recently
    /// failed is replaced by Roaming, and in one case by Idling. Fuel trucks refill when nearly
    /// empty and serve stands while holding fuel. Supply trucks leave once empty or dismissed.
    /// </summary>
    public void AnalyzeState()
    {
        var model = ServiceVehicleModel;
        // Any vehicle type outside these three leaves currentActivity unchanged.
        if (vehicleModel.vehicleType == Enums.VehicleType.FuelTruckAvgas100LL || vehicleModel.vehicleType == Enums.VehicleType.FuelTruckJetA1)
        {
            if (vehicleModel.isDismissed)
            {
                if(ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.LeavingAirport))
                {
                    model.currentActivity = Enums.ServiceVehicleActivity.LeavingAirport;
                }
                else
                {
                    model.currentActivity = Enums.ServiceVehicleActivity.Roaming;
                }
                
            }
            else
            {
                if (!vehicleModel.isAtAirport)
                {
                    if (ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.GoingToAirport))
                    {
                        model.currentActivity = Enums.ServiceVehicleActivity.GoingToAirport;
                    }
                    else
                    {
                        model.currentActivity = Enums.ServiceVehicleActivity.Roaming;
                    }

                }
                else
                {
                    // Checked before job tasks, so a load at or below 0.1 goes to the depot first
                    // unless that activity failed recently.
                    if (GetGoodsLoadPercentage() <= .1f && ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.InteractingWithGoodsDepot))
                    {
                        model.currentActivity = Enums.ServiceVehicleActivity.InteractingWithGoodsDepot;
                    }
                    else
                    if (JobTaskDemandExists() && GetGoodsLoadPercentage() > 0 && ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.PerformingJobTask))
                    {
                        model.currentActivity = Enums.ServiceVehicleActivity.PerformingJobTask;
                    }
                    else
                    if(!IsAtCurrentParkingObject() && ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.GoingToParkingObject))
                    {
                        model.currentActivity = Enums.ServiceVehicleActivity.GoingToParkingObject;
                    }
                    else if (IsAtCurrentParkingObject())
                    {
                        if (HasAssignedParkingObject())
                        {
                            // An assigned spot elsewhere is always headed for, with no
                            // recent-failure check.
                            if (!IsAtAssignedParkingObject())
                            {
                                model.currentActivity = Enums.ServiceVehicleActivity.GoingToParkingObject;
                            }
                            else
                            {
                                // Idling is chosen only while the spot is still available;
                                // otherwise the truck moves on, or roams if that recently failed.
                                if (!IsCurrentParkingObjectAvailable())
                                {
                                    if (ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.GoingToParkingObject))
                                    {
                                        model.currentActivity = Enums.ServiceVehicleActivity.GoingToParkingObject;
                                    }
                                    else
                                    {
                                        model.currentActivity = Enums.ServiceVehicleActivity.Roaming;
                                    }

                                }
                                else
                                {
                                    model.currentActivity = Enums.ServiceVehicleActivity.Idling;
                                }
                            }

                        }
                        else
                        {
                            if (!IsCurrentParkingObjectAvailable())
                            {
                                if (ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.GoingToParkingObject))
                                {
                                    model.currentActivity = Enums.ServiceVehicleActivity.GoingToParkingObject;
                                }
                                else
                                {
                                    model.currentActivity = Enums.ServiceVehicleActivity.Roaming;
                                }

                            }
                            else
                            {
                                model.currentActivity = Enums.ServiceVehicleActivity.Idling;
                            }
                        }
                    }
                    else
                    {
                        if (ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.Roaming))
                        {
                            model.currentActivity = Enums.ServiceVehicleActivity.Roaming;
                        }
                        else
                        {
                            model.currentActivity = Enums.ServiceVehicleActivity.Idling;
                        }

                        
                    }
                }             
            }                
        }
        else if (vehicleModel.vehicleType == Enums.VehicleType.FluidSupplyTruck)
        {
            // A supply truck with nothing left to deliver leaves, just as a dismissed one does.
            if (vehicleModel.isDismissed || GetGoodsLoadPercentage() <= 0)
            {
                if (ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.LeavingAirport))
                {
                    model.currentActivity = Enums.ServiceVehicleActivity.LeavingAirport;
                }
                else
                {
                    model.currentActivity = Enums.ServiceVehicleActivity.Roaming;
                }
            }
            else
            {
                if (!vehicleModel.isAtAirport)
                {
                    if (ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.GoingToAirport))
                    {
                        model.currentActivity = Enums.ServiceVehicleActivity.GoingToAirport;
                    }
                    else
                    {
                        model.currentActivity = Enums.ServiceVehicleActivity.Roaming;
                    }

                }
                else
                {
                    // At the airport with cargo, the truck heads to the depot to unload; otherwise
                    // it roams.
                    if (GetGoodsLoadPercentage() > 0 && ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.InteractingWithGoodsDepot))
                    {
                        model.currentActivity = Enums.ServiceVehicleActivity.InteractingWithGoodsDepot;
                    }
                    else
                    {
                        model.currentActivity = Enums.ServiceVehicleActivity.Roaming;
                    }
                }            
            }
        }       
    }

    /// <summary>
    /// Loading run: if CantProceedWithAction returns true the coroutine ends at once. Otherwise it
    /// starts the depot's loading process and polls goodsTransferInProgress every three seconds
    /// until the transfer clears it.
    /// </summary>
    public IEnumerator WaitForFuelTruckRefuelingCompletion()
    {
        if(CantProceedWithAction(SetCurrentFuelDepot, 40, "F5")) yield break;


        currentFuelDepot.StartFuelTransitProcess(Enums.TransitDirection.Loading, this, vehicleModel.parkingSpaceIndex);
        while (vehicleModel.goodsTransferInProgress)
        {
            yield return Utils.threeSecondWait;
        }
    }

    /// <summary>
    /// Unloading into a fuel depot. After the transfer the truck is dismissed, so AnalyzeState next
    /// picks LeavingAirport.
    /// </summary>
    public IEnumerator WaitForFuelDepotRefillingCompletion()
    {
        if (CantProceedWithAction(SetCurrentFuelDepot, 40, "F6")) yield break;

        currentFuelDepot.StartFuelTransitProcess(Enums.TransitDirection.Unloading, this, vehicleModel.parkingSpaceIndex);


        // Aims the stream at the depot with an 80 degree offset on the angle. Lifetime grows with
        // distance: a depot 30 units away gives a lifetime of 3.
        fuelLine.transform.eulerAngles = new Vector3(0f, 0f, Utils.GetAngleFromPositions(transform.position, currentFuelDepot.transform.position).z + 80);
        fuelLine.SetStartLifetime(Utils.GetDistance(currentFuelDepot.transform.position, transform.position) / 10);

        fuelLine.ToggleEmission(true);
        currentFuelDepot.EnableDisableFuelEmissionPoint(true);

        while (vehicleModel.goodsTransferInProgress)
        {
            yield return Utils.threeSecondWait;
        }
        // Dismissal is set before the stream stops, so the next AnalyzeState sends the truck away.
        vehicleModel.isDismissed = true;

        fuelLine.ToggleEmission(false);
        currentFuelDepot.EnableDisableFuelEmissionPoint(false);
        
    }

    /// <summary>
    /// Same flow as the fuel depot version, using the deicing fluid depot and with no fuel-line
    /// effect.
    /// </summary>
    public IEnumerator WaitForDeicingFluidDepotRefillingCompletion()
    {
        if (CantProceedWithAction(SetCurrentDeicingFluidDepot, 40, "F6.1")) yield break;


        currentDeicingFluidDepot.StartDeicingFluidTransitProcess(this, vehicleModel.parkingSpaceIndex);
        while (vehicleModel.goodsTransferInProgress)
        {
            yield return Utils.threeSecondWait;
        }
        vehicleModel.isDismissed = true;
    }

    /// <summary>
    /// Refuels the aircraft at a stand. Three checks can end the coroutine early; the truck then
    /// parks and confirms the stand still handles a flight with an assigned aircraft. A helper
    /// agent walks out, the stream is aimed at the aircraft, and the loop waits until the transfer
    /// ends. The agent then walks back to a front door and is removed after five seconds.
    /// </summary>
    public override IEnumerator PerformWork()
    {
        if (CantProceedWithAction(SetCurrentJobTaskObject, 40, "F9")) yield break;

        if (CantProceedWithActionJobTask("F10")) yield break;

        if (CantProceedWithActionFlight("F11", false)) yield break;


        ParkSelf();
        // A second check after parking, because the flight can stop being handled between the
        // earlier checks and this point.
        if (!(currentJobTaskObject as StandModel).IsHandlingFlight)
        {
            cancellationAction(true, "flight is no longer being handled (ID: F11)"); yield break;
        }
        if (CurrentFlight == null || !CurrentFlight.AircraftIsAssigned)
        {
            cancellationAction(true, "flight is no longer being handled (ID: F11)"); yield break;

        }

        SpawnDummyAgent(doorManager.GetRandomFrontDoorPos(), (currentJobTaskObject as StandModel).GetNearestRampAgentPosition(transform.position), Enums.PersonType.Employee);



        yield return Utils.threeSecondWait;

        // The agent is used only if spawning produced one; the index 0 access relies on this count
        // check.
        if (spawnedDummyAgents.Count > 0)
        {
            spawnedDummyAgents[0].Speak(Enums.PersonActivity.Work, true, true);
        }

        // Same aiming rule as the depot case: angle plus 80 degrees, lifetime equal to distance
        // divided by 10.
        fuelLine.transform.eulerAngles = new Vector3(0f, 0f, Utils.GetAngleFromPositions(transform.position, CurrentFlight.Aircraft.Transform.position).z + 80);
        fuelLine.SetStartLifetime(Utils.GetDistance(CurrentFlight.Aircraft.Transform.position, transform.position) / 10);

        fuelLine.ToggleEmission(true);

        yield return Utils.oneSecondWait;



        // Polls every veryShortWait. A failed proceed check removes the agents and ends the
        // coroutine straight away, skipping the walk-back below.
        while (true)
        {
            if (CantProceedWithAction(SetCurrentJobTaskObject, 0, "F12"))
            {
                isUnloadingFuelAtStand = false;
                RemoveSpawnedJobTaskAgents();
                yield break;
            }
            
            // Stops when the truck is empty, the stand lost its flight, or the flight's refuelling
            // is no longer running or has completed.
            if(vehicleModel.currentQuantityLoadedGoods <= 0 ||
                !(currentJobTaskObject as StandModel).IsHandlingFlight ||
                !(currentJobTaskObject as StandModel).CurrentFlight.refuelingInProgress ||
                (currentJobTaskObject as StandModel).CurrentFlight.refuelingCompleted)
            {
                isUnloadingFuelAtStand = false;
                break;
            }
            yield return Utils.veryShortWait;
        }

        fuelLine.ToggleEmission(false);

        if (spawnedDummyAgents.Count > 0)
        {
            spawnedDummyAgents[0].InvokeGoToPosition(doorManager.GetRandomFrontDoorPos().position);
        }
        yield return Utils.fiveSecondWait;

        RemoveSpawnedJobTaskAgents();

        yield return Utils.threeSecondWait;
    }

    public override void ShowHide(int floor)
    {
        // The fuel line follows the same per-floor visibility as the vehicle body.
        Utils.AttemptEnableDisableGameObject(fuelLine.gameObject, ShouldShowOnFloor(floor));
        base.ShowHide(floor);
    }

    /// <summary>
    /// Avgas100LL and JetA1 set both icons. Unspecified shows the winter icon and destroys the
    /// airport logo and the type sign, so later code must not use those objects for this vehicle.
    /// </summary>
    public void SetFuelTypeSigns(Enums.FuelType fuelType)
    {
        switch (fuelType)
        {
            case Enums.FuelType.Avgas100LL:
                {
                    fuelSignSprite.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.AVGAS100LLLargeIcon;
                    fuelTypeSignSprite.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.AVGAS100LLIcon;
                    break;
                }
            case Enums.FuelType.JetA1:
                {
                    fuelSignSprite.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.JetA1LargeIcon;
                    fuelTypeSignSprite.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.JetA1Icon;
                    break;
                }
            case Enums.FuelType.Unspecified:
                {
                    fuelSignSprite.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.winterSeasonIcon;
                    Destroy(airportLogo.gameObject);
                    Destroy(fuelTypeSignSprite.gameObject);
                    // Sprite lists are refreshed after the destroy calls.
                    UpdateSpritesInObject();
                    break;
                }
        }


    }

    /// <summary>
    /// Clears the depot link first. For supply trucks, success is reported only when a depot
    /// interaction finished well. Any failed activity reports failure and dismisses the truck, and
    /// having no shipment also dismisses it. A successful activity of another kind reports nothing.
    /// </summary>
    protected override void ResetServiceVehicleActivity(Enums.ServiceVehicleActivity serviceVehicleActivity, bool activityUnsuccessful, string evaluationMessage)
    {
        isUnloadingFuelAtStand = false;
        ServiceVehicleModel.currentFuelDepotReferenceID = "";
        currentFuelDepot = null;
        if (vehicleModel.vehicleType == Enums.VehicleType.FluidSupplyTruck)
        {
            SetCurrentShipment();
            if(currentShipment != null)
            {
                if (!activityUnsuccessful && serviceVehicleActivity == Enums.ServiceVehicleActivity.InteractingWithGoodsDepot)
                {

                    Singleton<AirportDeliveryController>.Instance.ReportShipmentDeliveryCompletion(currentShipment, true);
                }
                else if (activityUnsuccessful)
                {
                    Singleton<AirportDeliveryController>.Instance.ReportShipmentDeliveryCompletion(currentShipment, false);
                    vehicleModel.isDismissed = true;
                }
            }
            else
            {
                vehicleModel.isDismissed = true;
            }
            
        }
        base.ResetServiceVehicleActivity(serviceVehicleActivity, activityUnsuccessful, evaluationMessage);
        // Emission is switched off after the base reset, so a transfer cut short does not leave
        // the stream running.
        fuelLine.ToggleEmission(false);
    }
}
