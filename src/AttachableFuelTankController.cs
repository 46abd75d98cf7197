/*
 * Runs a fuel tank structure that must sit near, and belong to, a fuel depot of the same fuel
 * type. While the tank is still being positioned, a coroutine looks up the nearest qualifying
 * depot each frame and records its reference ID. Placement legality uses the same lookup, and once
 * placed the tank attaches itself to the depot named by that ID. Activation, the fuel-line
 * particle effects and removal all find the depot through that stored ID. Removing the tank
 * detaches it and refunds part of the fuel still inside, and the two serializer methods carry the
 * tank model and depot ID through save and load.
 */
using System.Collections;
using UnityEngine;

public class AttachableFuelTankController : PlaceableStructure
{
    /// <summary>
    /// Reference ID of the owning depot. It is written during placement, read by every depot lookup
    /// and saved with the tank; while it is empty the tank is kept inactive.
    /// </summary>
    public string parentFuelDepotReferenceID;
    [Header("--- Attachable Fuel Tank Controller ---")]
    public FuelTankModel fuelTank = new FuelTankModel();

    private Transform emissionPoint;
    private ParticleSystem outFlowLine;
    private ParticleSystem inFlowLine;
    private Color outFlowColor;
    private Color inFlowColor;
    /// <summary>
    /// Start color for whichever line is not carrying fuel in the current animation.
    /// </summary>
    public Color idleColor;
    private readonly float flowLifetime = 2f;
    /// <summary>
    /// Replaced in Awake by the out-flow line's own start lifetime, so the idle values come from
    /// the particle setup while the flow values beside it stay fixed.
    /// </summary>
    private float idleLifetime = 10f;
    private readonly float flowEmissionRate = 1f;
    /// <summary>
    /// Read in Awake from the out-flow line's rate over time.
    /// </summary>
    private float idleEmissionRate;

    public override void SetVariation(Enums.ThreeStepScale sizeType, Enums.QualityType qualityType, int variationIndex, bool invokedAtPlacement)
    {
        // Index 0 selects Avgas 100LL and index 1 selects Jet A1; any other index leaves the fuel
        // type unchanged.
        switch (variationIndex)
        {
            case 0:
                SetTankFuelType(Enums.FuelType.Avgas100LL);
                break;
            case 1:
                SetTankFuelType(Enums.FuelType.JetA1);
                break;
        }
    }

    public override Variation[] GetVariations()
    {
        // Offers at most the two fuel-type variations, each only if progression has unlocked it,
        // so the array is empty when neither is unlocked.
        System.Collections.Generic.List<Variation> variations = new System.Collections.Generic.List<Variation>();
        Variation var = new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderUI>.Instance.avgasIcon, LocalizationManager.GetLocalizedValue("AttachableFuelTankController.cs.key.1"));
        if (Singleton<ProgressionManager>.Instance.IsStructureUnlocked(structureType, var))
        {
            variations.Add(var);
        }

        // The same local is reused for the second variation; its index 1 matches the Jet A1 case
        // in SetVariation.
        var = new Variation(
           Enums.ThreeStepScale.Small,
           Enums.QualityType.Medium,
           1,
           SingletonNonDestroy<DataPlaceholderUI>.Instance.jetA1Icon,
          LocalizationManager.GetLocalizedValue("generic.key.jet-a1"));

        if (Singleton<ProgressionManager>.Instance.IsStructureUnlocked(structureType, var))
        {
            variations.Add(var);
        }

        return variations.ToArray();
    }

    private void Awake()
    {
        base.Awake();

        // Children are found by name; emissionPoint is not used until ToggleFuelLines, so a
        // missing EmissionPoint child only fails there.
        emissionPoint = spriteTransform.Find("EmissionPoint");
        // The chained Find calls throw here if the prefab lacks Particles or either line under it.
        outFlowLine = transform.Find("Particles").Find("OutFlowLine").GetComponent<ParticleSystem>();
        inFlowLine = transform.Find("Particles").Find("InFlowLine").GetComponent<ParticleSystem>();
        outFlowLine.SetStartColor(SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow);
        inFlowLine.SetStartColor(SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow);
        // Both lines start silent but prewarmed, so when emission is switched on they already
        // appear populated instead of growing out from the source.
        outFlowLine.ToggleEmission(false);
        inFlowLine.ToggleEmission(false);
        outFlowLine.TogglePrewarm(true);
        inFlowLine.TogglePrewarm(true);
        outFlowColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow;
        inFlowColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow;
        // The idle lifetime and rate are captured from the out-flow line before any code changes
        // them; ResetFuelLineAnimation later restores both lines to these values.
        idleLifetime = outFlowLine.GetStartConstant();
        idleEmissionRate = outFlowLine.emission.rateOverTime.constantMax;
    }

    public new void Start()
    {
        base.Start();

        // Lines start hidden because turning them on needs a parent depot to aim at, and none is
        // recorded yet.
        StartCoroutine(WaitForAttachableFuelTankPlacement());

        ToggleFuelLines(false);
    }

    public override void ChangeToPlaced(bool setFolder)
    {
        base.ChangeToPlaced(setFolder);

        // Attach to the fuel depot automatically
        FuelDepotController parentDepot = GetParentFuelDepot();
        // Relies on the ID recorded by the placement coroutine; if no depot resolves from it, the
        // tank stays unattached.
        if (parentDepot != null)
        {
            parentDepot.AttachFuelTank(this);
        }
    }

    public override void ChangeToBuilt(bool activateOnBuild)
    {
        base.ChangeToBuilt(activateOnBuild);
    }

    public override void ToggleActivation(bool status, bool invokedFromBuild = false, bool allowDialog = false)
    {
        // Only activate if its attached to a parent depot, cant toggle activation state if its not
        if (HasParentFuelDepot())
        {
            base.ToggleActivation(status, invokedFromBuild, allowDialog);
        }
        else
        {
            // Without a parent ID the tank is forced inactive, whatever status was requested.
            base.ToggleActivation(false, invokedFromBuild, allowDialog);
        }
    }

    /// <summary>
    /// Returns the closest depot of the same fuel type within 20 units that can still take a tank.
    /// It sets helperText to a localized reason when none qualifies, or to empty on success.
    /// </summary>
    private FuelDepotController GetNearestFuelDepot(Vector2 refPosition, out string helperText)
    {
        // Collect all the fuel depots in the game
        DynamicArray<PlaceableStructure> fuelDepots = new DynamicArray<PlaceableStructure>(4, true);
        fuelDepots.AddRange(Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.FuelDepot));

        // Select the closest fuel depot
        float shortestDistance = 10000f;
        float currentDistance = 0;
        FuelDepotController nearestFuelDepot = null;
        for (int i = 0; i < fuelDepots.Length; i++)
        {
            FuelDepotController component = (fuelDepots.array[i] as FuelDepotController);
            if (component == null)
            {
                continue;
            }

            // Only check fuel type matching fuel depots
            if (component.GetDepotFuelType() == GetTankFuelType())
            {
                currentDistance = Utils.GetDistance(component.transform.position, refPosition);
                // The <= comparison lets a later depot at exactly the same distance win the tie.
                if (currentDistance <= shortestDistance)
                {
                    shortestDistance = currentDistance;
                    nearestFuelDepot = component;
                }
            }
        }

        // If the distance is too far, ignore
        if (shortestDistance > 20f)
        {
            // Example: matching depots 12 and 25 units away choose the 12-unit one, but with only
            // the 25-unit depot this branch returns null; a depot at exactly 20 units is still
            // accepted.
            helperText = LocalizationManager.GetLocalizedValue("AttachableFuelTankController.cs.key.12");
            return null;
        }

        // If we found a matching fuel depot, check if its able to accept this fuel tank
        if (nearestFuelDepot != null)
        {
            // A depot whose limit is zero never takes tanks and gets its own message, separate
            // from the CanAttatchTank refusal below.
            if (nearestFuelDepot.maxAttachedFuelTanks == 0)
            {
                helperText = LocalizationManager.GetLocalizedValue("AttachableFuelTankController.cs.key.13");
                return null;
            }
            else
            {
                if (!nearestFuelDepot.CanAttatchTank())
                {
                    helperText = LocalizationManager.GetLocalizedValue("AttachableFuelTankController.cs.key.14");
                    return null;
                }
            }
        }

        // Success clears any earlier message.
        helperText = "";
        return nearestFuelDepot;
    }

    public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText)
    {
        // Unity's overloaded == makes this true for a destroyed object, so a call that arrives
        // after destruction reports the position as illegal.
        if (this == null)
        {
            return false;
        }

        // The depot check runs first and writes helperText; only when a depot qualifies does the
        // base check run, and it may replace that text.
        if (GetNearestFuelDepot(transform.position, out helperText) == null)
        {
            return false;
        }

        return base.IsLegalPosition(positionArray, ref helperText);
    }

    private IEnumerator WaitForAttachableFuelTankPlacement()
    {
        // Skips one frame, then polls once per frame until isPlaced turns true.
        yield return null;
        string helperText = "";
        FuelDepotController nearestFuelDepotController = GetNearestFuelDepot(transform.position, out helperText);
        while (!isPlaced)
        {
            nearestFuelDepotController = GetNearestFuelDepot(transform.position, out helperText);
            // Whenever a depot qualifies, its ID is stored below. The ID is only overwritten and
            // never cleared, so at placement it names the last depot that qualified, which
            // ChangeToPlaced then attaches to.
            if (nearestFuelDepotController != null)
            {
                Vector3[] borderPositions = GetAllBorderPositions();

                IsLegalPosition(borderPositions, ref helperText);

                // Set the identifier for the nearestFuelDepot
                parentFuelDepotReferenceID = nearestFuelDepotController.ReferenceID;
            }

            yield return null;
        }
    }

    public override void Remove()
    {

        // We need to unattach this fuel tank from its parent fuelDepot
        FuelDepotController parentFuelDepot = GetParentFuelDepot();
        if (parentFuelDepot != null)
        {
            parentFuelDepot.DetachFuelTank(this);
        }

        // Calculate and give amount back
        AviationFuelSupplierModel currentFuelSupplier;
        float costPerLiter;
        // The per-liter price comes from the current supplier when there is one, otherwise from
        // fixed fallbacks; any fuel type other than Avgas 100LL is priced as Jet A1.
        if ((currentFuelSupplier = SingletonNonDestroy<BusinessController>.Instance.CurrentAviationFuelSupplier) != null)
        {
            costPerLiter = fuelTank.fuelType == Enums.FuelType.Avgas100LL ? currentFuelSupplier.costPerLiterAvgas100LL : currentFuelSupplier.costPerLiterJetA1;
        }
        else
        {
            costPerLiter = fuelTank.fuelType == Enums.FuelType.Avgas100LL ? 0.75f : 0.15f;
        }

        // The refund is 75% of that price per liter. Example: 1,000 liters of Jet A1 with no
        // supplier gives 0.15 × 0.75 = 0.1125 per liter, or 112.5 back; an empty tank refunds 0.
        costPerLiter *= 0.75f;

        // Give the refund
        Singleton<EconomyController>.Instance.CollectRefund<AttachableFuelTankController>(fuelTank.currentFuelLevelLiters * costPerLiter, this);

        base.Remove();
    }

    public Enums.FuelType GetTankFuelType()
    {
        return fuelTank.fuelType;
    }

    public FuelDepotController GetParentFuelDepot()
    {
        // Looks the depot up on every call instead of caching it. ToggleFuelLines dereferences the
        // result directly, so it needs a parent that resolves.
        return Singleton<BuildingController>.Instance.GetObjectByReferenceID<FuelDepotController>(parentFuelDepotReferenceID);
    }

    public bool HasParentFuelDepot()
    {
        // Only checks that an ID is stored, not that the depot still exists.
        return !string.IsNullOrEmpty(parentFuelDepotReferenceID);
    }

    public void ToggleFuelLines(bool status)
    {
        // Enabling the lines aims them between tank and depot and resets them to idle; disabling
        // only hides the objects and stops emission.
        emissionPoint.gameObject.AttemptEnableDisableGameObject(status);
        outFlowLine.gameObject.AttemptEnableDisableGameObject(status);
        inFlowLine.gameObject.AttemptEnableDisableGameObject(status);

        if (status)
        {
            // The out line is turned toward the depot, and the in line is moved onto the depot and
            // turned back toward the tank, so the two run in opposite directions along the same
            // span; each angle is the helper's value plus 90.
            outFlowLine.transform.eulerAngles = new Vector3(0, 0, Utils.GetAngleFromPositions(outFlowLine.transform.position, GetParentFuelDepot().transform.position).z + 90f);
            inFlowLine.transform.position = GetParentFuelDepot().transform.position;
            inFlowLine.transform.eulerAngles = new Vector3(0, 0, Utils.GetAngleFromPositions(inFlowLine.transform.position, transform.position).z + 90f);
            outFlowLine.SetStartLifetime(Utils.GetDistance(outFlowLine.transform.position, inFlowLine.transform.position) / 3.25f);
            inFlowLine.SetStartLifetime(Utils.GetDistance(inFlowLine.transform.position, transform.position) / 3.25f);
            // The reset runs after positioning because its speeds are computed from the new line
            // positions; it also sets both start lifetimes to the idle value.
            ResetFuelLineAnimation();
            outFlowLine.ToggleEmission(true);
            inFlowLine.ToggleEmission(true);
        }
        else
        {
            outFlowLine.ToggleEmission(false);
            inFlowLine.ToggleEmission(false);
        }
    }

    public void SetFuelLineAnimation(Enums.TransitDirection transitDirection)
    {
        // Loading shows flow on the in line and hides the out line, and Unloading does the
        // reverse; any other direction changes nothing. Speeds are distance / 1.5, so a 6-unit
        // span gives 4. The flowing line gets the fixed 2-second lifetime and rate 1, and the
        // other keeps the idle values.
        switch (transitDirection)
        {
            case Enums.TransitDirection.Loading:
                {
                    outFlowLine.SetStartColor(idleColor);
                    inFlowLine.SetStartColor(inFlowColor);
                    outFlowLine.SetStartSpeed(Utils.GetDistance(outFlowLine.transform.position, inFlowLine.transform.position) / 1.5f);
                    inFlowLine.SetStartSpeed(Utils.GetDistance(inFlowLine.transform.position, transform.position) / 1.5f);
                    outFlowLine.SetStartLifetime(idleLifetime);
                    inFlowLine.SetStartLifetime(flowLifetime);
                    outFlowLine.SetEmissionRate(idleEmissionRate);
                    inFlowLine.SetEmissionRate(flowEmissionRate);
                    // The hidden line stays off until ResetFuelLineAnimation sets it active again.
                    outFlowLine.gameObject.SetActive(false);
                    break;
                }
            case Enums.TransitDirection.Unloading:
                {
                    outFlowLine.SetStartColor(outFlowColor);
                    inFlowLine.SetStartColor(idleColor);
                    outFlowLine.SetStartSpeed(Utils.GetDistance(outFlowLine.transform.position, inFlowLine.transform.position) / 1.5f);
                    inFlowLine.SetStartSpeed(Utils.GetDistance(inFlowLine.transform.position, transform.position) / 1.5f);
                    outFlowLine.SetStartLifetime(flowLifetime);
                    inFlowLine.SetStartLifetime(idleLifetime);
                    outFlowLine.SetEmissionRate(flowEmissionRate);
                    inFlowLine.SetEmissionRate(idleEmissionRate);
                    inFlowLine.gameObject.SetActive(false);
                    break;
                }
        }
    }

    public void ResetFuelLineAnimation()
    {
        // Undoes SetFuelLineAnimation by giving both lines the idle color, lifetime and rate from
        // Awake and activating both objects.
        outFlowLine.SetStartColor(idleColor);
        inFlowLine.SetStartColor(idleColor);
        outFlowLine.SetStartSpeed(Utils.GetDistance(outFlowLine.transform.position, inFlowLine.transform.position) / 1.5f);
        inFlowLine.SetStartSpeed(Utils.GetDistance(inFlowLine.transform.position, transform.position) / 1.5f);
        outFlowLine.SetStartLifetime(idleLifetime);
        inFlowLine.SetStartLifetime(idleLifetime);
        outFlowLine.SetEmissionRate(idleEmissionRate);
        inFlowLine.SetEmissionRate(idleEmissionRate);
        outFlowLine.gameObject.SetActive(true);
        inFlowLine.gameObject.SetActive(true);
    }

    public void SetTankFuelType(Enums.FuelType fuelType)
    {
        fuelTank.fuelType = fuelType;
        // Any fuel type other than Avgas 100LL shows the Jet A1 sign; the
        // Sprite/Signs/FuelTypeSign1 child must exist.
        transform.Find("Sprite/Signs/FuelTypeSign1").GetComponent<SpriteRenderer>().sprite = fuelType == Enums.FuelType.Avgas100LL ? SingletonNonDestroy<DataPlaceholder>.Instance.AVGAS100LLIcon : SingletonNonDestroy<DataPlaceholder>.Instance.JetA1Icon;
    }


    public void SetObjectFromSerializer(AttachableFuelTankSerializable attachableFuelTank)
    {
        base.SetObjectFromSerializer(attachableFuelTank);

        // Replaces the whole tank model, so both fuel type and fuel level come from the save.
        fuelTank = attachableFuelTank.fuelTank;
        parentFuelDepotReferenceID = attachableFuelTank.parentFuelDepotReferenceID;

        // Refreshes the sign for the loaded type; the activation that follows only takes effect if
        // a parent ID was saved.
        SetTankFuelType(fuelTank.fuelType);

        ToggleActivation(true, false, false);
    }
}
