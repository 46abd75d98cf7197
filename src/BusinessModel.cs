/*
 * Holds the game-side records for businesses the airport deals with, with airlines and fuel
 * suppliers layered on a shared base that carries contract state, colours, lazily loaded logos, a
 * rating kept in the 0 to 1 range and a per-label tally of negotiation points. Each subclass
 * exposes its tradable terms as NegotiationValue entries, whose delegates read and write the
 * subclass's clamped modifiers and price the result. Before saving, SetForSerialization copies the
 * point tally into a list Unity can store, and after loading SetFromSerializer rebuilds it and
 * re-links colours, logos and flights. The airline subclass generates batches of commercial
 * flights sized to the airport's stands and counts their states to gate cancellation.
 */
using System.Collections.Generic;
using UnityEngine;
using static Enums;
using static Utils;

[System.Serializable]
public class BusinessModel : System.IComparable<BusinessModel>
{
    public BusinessType businessType;
    public BusinessClass businessClass;

    public ContractModel contract;
    public Color backgroundColor;
    public Color textColor;

    /// <summary>
    /// Totals of this dictionary form NegotiationPoints; Unity does not serialize dictionaries, so
    /// sNP mirrors it across save and load.
    /// </summary>
    public Dictionary<string, int> specificNegotiationPoints;//THIS IS STORED JUST FOR INFORMATIONAL PURPOSES IN THE UI
    [SerializeField] List<NegotiationPoint> sNP;

    public float rating;

    /// <summary>
    /// Base businesses have nothing to negotiate, so an empty array is returned; with no entries
    /// NegotiationsMaxed reports true, because zero maxed values equals zero entries.
    /// </summary>
    public virtual NegotiationValue[] GetNegotiationValues()
    {
        return new NegotiationValue[] { };
    }

    public int NegotiationPoints
    {
        get { return GetNegotiationPoints(); }
    }

    public float Rating
    {
        get => rating;
        // Writes through the setter are clamped to 0..1, so ReportRating's multipliers can never
        // push the rating out of range.
        set
        {
            rating = Mathf.Clamp(value, 0f, 1f);
        }
    }

    public string referenceID = "";
    public string businessName = "";
    public string businessDescription = "";
    public string businessContactName = "";

    public string logoPath = "";
    public string invlogoPath = "";

    Sprite businessLogoSprite;
    Sprite businessLogoInvSprite = null;

    public Sprite BusinessLogo
    {
        // Loads the sprite on first use and caches it; the recursive call just returns the cached
        // sprite. A failed load is not cached, so every later read retries loading before falling
        // back to the placeholder question mark.
        get
        {
            if (businessLogoSprite != null)
            {
                return businessLogoSprite;
            }
            else
            {
                Sprite sprite = LoadImage(logoPath);
                if (sprite != null)
                {
                    businessLogoSprite = sprite;
                    return BusinessLogo;
                }
                else
                {
                    return DataPlaceholderUI.Instance.UIQuestionMark;
                }
            }
        }
        set
        {
            businessLogoSprite = value;
        }
    }

    public Sprite BusinessLogoInv
    {
        // Same lazy caching as BusinessLogo, but a missing inverted logo falls back to the normal
        // logo rather than the placeholder.
        get
        {
            if (businessLogoInvSprite != null)
            {
                return businessLogoInvSprite;
            }
            else
            {
                Sprite sprite = LoadImage(invlogoPath);
                if (sprite != null)
                {
                    businessLogoInvSprite = sprite;
                    return BusinessLogoInv;
                }
                else
                {
                    return BusinessLogo;
                }
            }
        }
        set
        {
            businessLogoInvSprite = value;
        }
    }


    /// <summary>
    /// Checks only the inverted logo path; an empty normal logo path does not affect the result.
    /// </summary>
    public bool BusienssLogoExists => !string.IsNullOrEmpty(invlogoPath);

    /// <summary>
    /// Copies display data from the source business, stamps the offer date with the current world
    /// time, assigns a fresh GUID as referenceID and starts the rating at 0.25. Clear colours are
    /// replaced with white background and black text so the UI never draws invisible elements.
    /// </summary>
    public BusinessModel(Business business)
    {
        businessName = business.name;
        businessDescription = business.description;
        logoPath = business.logoPath;
        invlogoPath = business.invLogoPath;
        businessClass = business.businessClass;
        businessContactName = business.CEOName;
        contract = new ContractModel(Singleton<TimeController>.Instance.GetCurrentWorldTime());

        referenceID = System.Guid.NewGuid().ToString();
        backgroundColor = business.backgroundColor;
        textColor = business.textColor;
        Rating = 0.25f;

        if (backgroundColor == Color.clear) backgroundColor = Color.white;
        if (textColor == Color.clear) textColor = Color.black;

        specificNegotiationPoints = new Dictionary<string, int>();

        // Registration happens before subclass constructor bodies run, so the controller receives
        // the object while subclass fields are still unset.
        SingletonNonDestroy<BusinessController>.Instance.AddToBusinessList(this);
    }

    /// <summary>
    /// Re-points logo paths at the source business; the cached sprites are left untouched, so
    /// already loaded logos keep showing until replaced.
    /// </summary>
    public void CorrectLogoPath(Business business)
    {
        logoPath = business.logoPath;
        invlogoPath = business.invLogoPath;
    }

    /// <summary>
    /// Used after loading: only colours that came back clear are looked up by business name from
    /// the controller, so any saved colour wins.
    /// </summary>
    public void SetColors()
    {
        if (backgroundColor == Color.clear)
        {
            backgroundColor = SingletonNonDestroy<BusinessController>.Instance.GetBackgroundColor(businessName);
        }

        if (textColor == Color.clear)
        {
            textColor = SingletonNonDestroy<BusinessController>.Instance.GetTextColor(businessName);
        }
    }

    /// <summary>
    /// Marks the contract signed at the current world time and grants one negotiation point under a
    /// localized label, subject to the cap in AddSpecificNegotiationPoints.
    /// </summary>
    public virtual void AcceptContract()
    {
        this.contract.isAccepted = true;
        this.contract.signDate = Singleton<TimeController>.Instance.GetCurrentWorldTime();
        AddSpecificNegotiationPoints(LocalizationManager.GetLocalizedValue("BusinessModel.cs.key.0"));
    }

    /// <summary>
    /// Only flips the accepted flag and unregisters the business; subclasses override this to tear
    /// down flights or deliveries first or after.
    /// </summary>
    public virtual void CancelContract()
    {
        this.contract.isAccepted = false;
        SingletonNonDestroy<BusinessController>.Instance.RemoveFromBusinessList(this);
    }

    public virtual bool CanCancelContract() => true;

    /// <summary>
    /// The cap test uses the total across all labels before adding, so nothing is added once the
    /// total is 5 or more; an existing label accumulates, a new one starts at pointsToAdd.
    /// </summary>
    public void AddSpecificNegotiationPoints(string label, int pointsToAdd = 1)
    {
        if (NegotiationPoints >= 5)
        {
            return;
        }
        int curr;
        if (specificNegotiationPoints.TryGetValue(label, out curr))
        {
            curr += pointsToAdd;
            specificNegotiationPoints[label] = curr;
        }
        else
        {
            specificNegotiationPoints.Add(label, pointsToAdd);
        }
    }

    /// <summary>
    /// Sums every label's points; an empty dictionary gives 0.
    /// </summary>
    int GetNegotiationPoints()
    {
        int amount = 0;
        foreach (var kvp in specificNegotiationPoints)
        {
            amount += kvp.Value;
        }
        return amount;
    }

    /// <summary>
    /// Each pass takes one point from whichever entry the dictionary yields first, removing that
    /// entry when it reaches zero; it returns at once if no points exist.
    /// </summary>
    public void RemoveSpecificNegotiationPoints(int amount)
    {
        if (specificNegotiationPoints.Count == 0) return;

        for (int i = 0; i < amount; i++)
        {
            foreach (var kvp in specificNegotiationPoints)
            {
                specificNegotiationPoints[kvp.Key]--;
                if (specificNegotiationPoints[kvp.Key] == 0)
                {
                    specificNegotiationPoints.Remove(kvp.Key);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Counts a term as maxed when a positive term sits approximately at the fiveValueDiff value
    /// and a negative term at the 0.5 lower bound of the modifier clamps; every term must be maxed
    /// for true.
    /// </summary>
    public bool NegotiationsMaxed()
    {
        var negotiations = GetNegotiationValues();
        int maxValues = 0;
        float fiveValueDiff = 1.5f - 0.03846154f;
        for (int i = 0; i < negotiations.Length; i++)
        {
            var nv = negotiations[i];
            if (nv.positive && Approximately(nv.CurrentValue, fiveValueDiff))
            {
                maxValues++;
            }
            else if (!nv.positive && Approximately(nv.CurrentValue, 0.5f))
            {
                maxValues++;
            }
        }
        return maxValues == negotiations.Length;
    }

    /// <summary>
    /// Must run before Unity saves the object, because only the list, not the dictionary, is
    /// persisted.
    /// </summary>
    public virtual void SetForSerialization()
    {
        sNP = new List<NegotiationPoint>();
        foreach (var kvp in specificNegotiationPoints)
        {
            sNP.Add(new NegotiationPoint(kvp.Key, kvp.Value));
        }
    }

    /// <summary>
    /// Restores colours first, then rebuilds the dictionary from the saved list; a duplicate label
    /// in the list would make Dictionary.Add throw. Logo paths are corrected through the controller
    /// last.
    /// </summary>
    public virtual void SetFromSerializer()
    {
        SetColors();
        specificNegotiationPoints = new Dictionary<string, int>();
        for (int i = 0; i < sNP.Count; i++)
        {
            specificNegotiationPoints.Add(sNP[i].label, sNP[i].points);
        }

        SingletonNonDestroy<BusinessController>.Instance.CorrectLogoPath(this);
    }

    /// <summary>
    /// Equal reference IDs give 0 and any other pair gives 1, so this only tells whether two models
    /// are the same business.
    /// </summary>
    public int CompareTo(BusinessModel other)
    {
        if (!other.referenceID.Equals(this.referenceID))
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Returns one slot per negotiation term; slots whose value still approximately equals the base
    /// are left null, the rest get coloured difference text.
    /// </summary>
    public string[] GetNegotiatedDifferenceValues()
    {
        NegotiationValue[] values = GetNegotiationValues();
        string[] valueStrings = new string[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            NegotiationValue negotiationValue = values[i];
            if (!Mathf.Approximately(negotiationValue.CurrentValue, negotiationValue.baseValue))
            {
                float diff = negotiationValue.GetDifference();
                valueStrings[i] = negotiationValue.GetDifferenceText(diff);
            }
        }
        return valueStrings;
    }
}

[System.Serializable]
public class ContractModel
{
    public WorldTime offerDate;
    public WorldTime signDate;
    public bool isAccepted;
    public bool negotiationActive;

    public ContractModel(WorldTime offerDate)
    {
        this.offerDate = offerDate;
    }
}

/// <summary>
/// One negotiable term: SetValue writes the chosen multiplier back to its owner and GetValue turns
/// a multiplier into a money amount, so differences are priced in currency rather than in raw
/// multipliers.
/// </summary>
public class NegotiationValue
{
    public bool positive;
    public System.Action<float> SetValue;
    public System.Func<float, float> GetValue;

    public float CurrentValue
    {
        // A zero value is treated as unset and replaced by 1 on both read and write, so the field
        // never holds zero through this property.
        get
        {
            if (currentValue == 0f) CurrentValue = 1f;
            return currentValue;
        }
        set
        {
            if (value == 0f) value = 1f;
            currentValue = value;
        }
    }

    public string label = "";
    public string format = "C0";

    public float baseValue = 1;
    public float currentValue = 1;

    public float GetDifference()
    {
        return GetDifference(CurrentValue);
    }

    /// <summary>
    /// Prices the given multiplier and the base multiplier with the same delegate; for example,
    /// with GetValue as cost times value, a cost of 0.40, value 0.9 and base 1 gives 0.36 - 0.40 =
    /// -0.04.
    /// </summary>
    public float GetDifference(float value)
    {
        return GetValue(value) - GetValue(baseValue);
    }

    /// <summary>
    /// The colour is chosen from the sign of diff, with the sense inverted for terms where lower is
    /// better, such as fuel prices.
    /// </summary>
    public string GetDifferenceText(float diff)
    {
        return Utils.ColoredSingleText($" ({Utils.GetCurrencyFormat(diff, format)})", SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBasedOnValue(diff, !positive));
    }

}

[System.Serializable]
public class NegotiationPoint
{
    public string label;
    public int points;

    public NegotiationPoint(string label, int points)
    {
        this.label = label;
        this.points = points;
    }
}

[System.Serializable]
public class AirlineModel : BusinessModel
{
    public float payModifierPerSmallFlight = 1f;
    public float payModifierPerMediumFlight = 1f;
    public float payModifierPerLargeFlight = 1f;

    /// <summary>
    /// Integer class plus one, divided by 20, added to 1: a class value of 0 gives 1.05, a class
    /// value of 2 gives 1.15.
    /// </summary>
    private float ModifierBasedOnClass => 1 + ((1 + (int)businessClass) / 20f);

    public float PayModifierPerSmallFlight
    {
        get
        {
            return payModifierPerSmallFlight;
        }
        // Every pay modifier setter clamps to 0.5..1.5, which matches the range NegotiationsMaxed
        // checks against.
        set
        {
            payModifierPerSmallFlight = Utils.Clamp(value, 0.5f, 1.5f);
        }
    }

    public void SetSmallFlightFeeValue(float newValue)
    {
        PayModifierPerSmallFlight = newValue;
    }

    /// <summary>
    /// Prices a small-flight multiplier for negotiation display: controller base payment times the
    /// class modifier times the given value, leaving out the helicopter discount used in
    /// GetPaymentPerFlight.
    /// </summary>
    public float GetSmallFlightFeeValue(float value)
    {
        return SingletonNonDestroy<BusinessController>.Instance.GetPaymentPerFlight(ThreeStepScale.Small) * ModifierBasedOnClass * value;
    }

    public float PayModifierPerMediumFlight
    {
        get
        {
            return payModifierPerMediumFlight;
        }
        set
        {
            payModifierPerMediumFlight = Utils.Clamp(value, 0.5f, 1.5f);
        }
    }

    public void SetMediumFlightFeeValue(float newValue)
    {
        PayModifierPerMediumFlight = newValue;
    }

    public float GetMediumFlightFeeValue(float value)
    {
        return SingletonNonDestroy<BusinessController>.Instance.GetPaymentPerFlight(ThreeStepScale.Medium) * ModifierBasedOnClass * value;
    }

    public float PayModifierPerLargeFlight
    {
        get
        {
            return payModifierPerLargeFlight;
        }
        set
        {
            payModifierPerLargeFlight = Utils.Clamp(value, 0.5f, 1.5f);
        }
    }

    public void SetLargeFlightFeeValue(float newValue)
    {
        PayModifierPerLargeFlight = newValue;
    }

    public float GetLargeFlightFeeValue(float value)
    {
        return SingletonNonDestroy<BusinessController>.Instance.GetPaymentPerFlight(ThreeStepScale.Large) * ModifierBasedOnClass * value;
    }

    /// <summary>
    /// Cached counts that CountAllFlights rebuilds; GenerateFlight and HasActiveFlights read
    /// whatever was last counted.
    /// </summary>
    public int UnAllocatedCount { get; set; }
    public int AllocatedCount { get; set; }
    public int ActiveCount { get; set; }

    /// <summary>
    /// Flight reference IDs are the persisted link; flightListObjects is rebuilt from them in
    /// SetFromSerializer.
    /// </summary>
    public List<string> flightList;

    [System.NonSerialized]
    public List<CommercialFlightModel> flightListObjects;

    public string airlineFlightNbr;
    public string[] aircraftFleetModels;

    public int[] fleetCount;

    public bool isMasterContract;

    public bool isAmbulance;

    /// <summary>
    /// The base constructor has already registered the airline, so an airline with an empty fleet
    /// is removed from the business list again here.
    /// </summary>
    public AirlineModel(Airline airline) : base(airline)
    {
        businessType = BusinessType.Airline;
        isMasterContract = true;
        airlineFlightNbr = airline.flightPrefix.ToUpper();
        flightList = new List<string>();
        flightListObjects = new List<CommercialFlightModel>();
        aircraftFleetModels = airline.fleet;
        fleetCount = airline.fleetCount;

        if (aircraftFleetModels.Length == 0)
        {
            SingletonNonDestroy<BusinessController>.Instance.RemoveFromBusinessList(this);
        }

        isAmbulance = airline.isAmbulance;
    }

    /// <summary>
    /// Returns true only when a flight series was created. Non-emergency calls must pass the
    /// controller's generation chance and then a further 0.33 chance, and are refused once
    /// ActiveCount has reached the rating-based limit; emergencies skip all three gates.
    /// </summary>
    public bool GenerateFlight(bool isEmergency = false, bool isAmbulance = false)
    {
        bool areHelicoptersInBatch = false;

        if (!isEmergency && !ChanceOccured(Singleton<AirTrafficController>.Instance.flightGenerationProbability))
            return false;

        if (!isEmergency && !ChanceOccured(0.33f))
            return false;

        if (aircraftFleetModels.Length == 0)
            return false;

        int maxFlights = SingletonNonDestroy<BusinessController>.Instance.GetMaxActiveFlights(Rating);

        if (!isEmergency && ActiveCount >= maxFlights)
        {
            Debug.Log(businessName + " has reached max flights");
            return false;
        }

        List<AircraftType> smallList = new List<AircraftType>();
        List<AircraftType> mediumList = new List<AircraftType>();
        List<AircraftType> largeList = new List<AircraftType>();

        // Missing or mismatched fleet counts fall back to one aircraft per model, keeping
        // fleetCount indexable alongside aircraftFleetModels.
        if (fleetCount == null || fleetCount.Length != aircraftFleetModels.Length)
        {
            fleetCount = new int[aircraftFleetModels.Length];

            for (int i = 0; i < fleetCount.Length; i++)
            {
                fleetCount[i] = 1;
            }
        }

        // Each model is added to a size list once per aircraft it counts, so larger fleet counts
        // weight the random pick; unowned DLC models are skipped and supersonic models get through
        // only a quarter of the time.
        for (int i = 0; i < aircraftFleetModels.Length; i++)
        {
            string acftModel = aircraftFleetModels[i];
            int aircraftCount = fleetCount[i];

            if (!AirTrafficController.OwnsDLCAircraft(acftModel)) continue;

            if (AirTrafficController.IsSupersonic(acftModel) && !ChanceOccured(0.25f))
            {
                continue;
            }

            // Helicopters are added for matching helipads here, and the same model then also goes
            // through the stand checks below, so it can be listed twice.
            if (AirTrafficController.IsHelicopter(acftModel))
            {
                areHelicoptersInBatch = true;

                if (CustomEnums.TryGetAircraftType(acftModel, out AircraftType helicopterAircraft))
                {
                    for (int j = 0; j < aircraftCount; j++)
                    {
                        if (helicopterAircraft.Size == 0 && Singleton<AirportController>.Instance.hasSmallHelipad)
                        {
                            smallList.Add(helicopterAircraft);
                        }
                        else if (helicopterAircraft.Size == ThreeStepScale.Medium && Singleton<AirportController>.Instance.hasMediumHelipad)
                        {
                            mediumList.Add(helicopterAircraft);
                        }
                    }
                }
            }

            if (CustomEnums.TryGetAircraftType(acftModel, out AircraftType aircraftType))
            {
                for (int j = 0; j < aircraftCount; j++)
                {
                    //First we check size
                    if (aircraftType.Size == 0 && Singleton<AirportController>.Instance.hasSmallCommercialStand)
                    {
                        smallList.Add(aircraftType);
                        continue;
                    }
                    else if (aircraftType.Size == ThreeStepScale.Medium)
                    {
                        if (Singleton<AirportController>.Instance.hasMediumStand || Singleton<AirportController>.Instance.hasLargeStandThatAcceptsMedium)
                        {
                            mediumList.Add(aircraftType);
                            continue;
                        }
                    }

                    if (aircraftType.Size == ThreeStepScale.Large && Singleton<AirportController>.Instance.hasLargeStand)
                    {
                        largeList.Add(aircraftType);
                    }
                }
            }
        }

        //Check available options
        bool hasSmall = smallList.Count > 0;
        bool hasMedium = mediumList.Count > 0;
        bool hasLarge = largeList.Count > 0;
        float helicopterCount;
        float scaleCount;
        float smallCount;
        float mediumCount;
        float largeCount = 0;
        // The weights are shares of helipads or of stands. For example, with 2 small, 1 medium and
        // 1 large stand and an AllStandCount of 4, the shares are 0.5, 0.25 and 0.25; in the
        // helicopter case largeCount stays 0.
        if (areHelicoptersInBatch)
        {
            helicopterCount = Singleton<AirportController>.Instance.AllHelipadCount;
            smallCount = Singleton<AirportController>.Instance.smallHelipadCount / helicopterCount;
            mediumCount = Singleton<AirportController>.Instance.mediumHelipadCount / helicopterCount;
        }
        else
        {
            scaleCount = Singleton<AirportController>.Instance.AllStandCount;
            smallCount = Singleton<AirportController>.Instance.smallStandCount / scaleCount;
            mediumCount = Singleton<AirportController>.Instance.mediumStandCount / scaleCount;
            largeCount = Singleton<AirportController>.Instance.largeStandCount / scaleCount;
        }


        ThreeStepScale chosenScale = ThreeStepScale.Small;
        float worldValue = RandomRangeF(0f, 1f);

        // With all sizes available, a roll of 0.6 falls past the 0.5 small share but under 0.75,
        // so Medium is picked. When one size is missing, half its share is added to the lower
        // candidate's threshold and the rest falls to the other candidate.
        if (hasSmall && hasMedium && hasLarge)
        {
            if (worldValue < smallCount)
            {
                chosenScale = ThreeStepScale.Small;
            }
            else if (worldValue >= smallCount && worldValue < mediumCount + smallCount)
            {
                chosenScale = ThreeStepScale.Medium;
            }
            else
            {
                chosenScale = ThreeStepScale.Large;
            }
        }
        else if (hasSmall && hasMedium && !hasLarge)
        {
            if (worldValue < smallCount + (largeCount / 2))
            {
                chosenScale = ThreeStepScale.Small;
            }
            else
            {
                chosenScale = ThreeStepScale.Medium;
            }
        }
        else if (!hasSmall && hasMedium && hasLarge)
        {
            if (worldValue < mediumCount + (smallCount / 2))
            {
                chosenScale = ThreeStepScale.Medium;
            }
            else
            {
                chosenScale = ThreeStepScale.Large;
            }
        }
        else if (hasSmall && !hasMedium && hasLarge)
        {
            if (worldValue < smallCount + (mediumCount / 2))
            {
                chosenScale = ThreeStepScale.Small;
            }
            else
            {
                chosenScale = ThreeStepScale.Large;
            }
        }
        else if (hasSmall && !hasMedium && !hasLarge)
        {
            chosenScale = ThreeStepScale.Small;
        }
        else if (!hasSmall && hasMedium && !hasLarge)
        {
            chosenScale = ThreeStepScale.Medium;
        }
        else if (!hasSmall && !hasMedium && hasLarge)
        {
            chosenScale = ThreeStepScale.Large;
        }

        // An empty AircraftType is the no-choice marker: if the chosen list was empty its id stays
        // empty and the method returns false below.
        AircraftType b747Enum = new AircraftType();

        switch (chosenScale)
        {
            case ThreeStepScale.Small:
                if (smallList.Count > 0)
                {
                    b747Enum = Utils.RandomItemInCollection(smallList);
                }

                break;
            case ThreeStepScale.Medium:
                if (mediumList.Count > 0)
                {
                    b747Enum = Utils.RandomItemInCollection(mediumList);
                }

                break;
            case ThreeStepScale.Large:
                if (largeList.Count > 0)
                {
                    b747Enum = Utils.RandomItemInCollection(largeList);
                }

                break;
        }

        if (string.IsNullOrEmpty(b747Enum.id)) return false;

        AircraftModel aircraftModel = Singleton<AirTrafficController>.Instance.GetAircraftModel(b747Enum.id);

        if (aircraftModel == null)
        {
            Debug.Log("Aircraft model doesn't exist");
            return false;
        }
        // The return trip is a reversed copy of the outbound route, and both directions are stored
        // on every flight of the series.
        Route route = TravelController.GenerateRoute(aircraftModel.rangeKM, b747Enum.size, aircraftModel.weightClass);
        Route reverseRoute = new Route(route);
        if (route == null || reverseRoute == null)
        {
            Debug.Log("Could not generate route for " + businessName);
            return false;
        }
        reverseRoute.ReverseRoute();

        // Emergencies create one flight; otherwise a random count is capped by the headroom
        // maxFlights - ActiveCount.
        int serieNum = isEmergency ? 1 : RandomRangeI(2, 5);
        if (!isEmergency) serieNum = Utils.ClampMax(serieNum, maxFlights - ActiveCount);
        CommercialFlightModel[] serie = new CommercialFlightModel[serieNum];

        for (int i = 0; i < serieNum; i++)
        {
            CommercialFlightModel flightModel = new CommercialFlightModel(referenceID, true, b747Enum.id, route, reverseRoute);
            flightModel.isEmergency = isEmergency;
            flightModel.numberOfFlightsInSerie = serieNum;

            // Emergency flights clear their departing passengers and ambulance runs clear arriving
            // ones, so those legs carry none.
            if (isEmergency)
            {
                flightModel.ResetDeparingPassengers();
            }

            if (isAmbulance)
            {
                flightModel.ResetArrivingPassengers();
                flightModel.isAmbulance = true;
            }

            Singleton<AirTrafficController>.Instance.AddToFlightList(flightModel);
            flightList.Add(flightModel.referenceID);
            flightListObjects.Add(flightModel);
            serie[i] = flightModel;
        }

        // With the auto planner on, a new series is handed to it to be fitted onto a stand marked
        // for auto planning, one day after now at the earliest. Emergencies are placed by their
        // incident instead.
        if (!isEmergency && Singleton<AirportController>.Instance.AirportData.enableAutoPlanner)
        {
            // Every flight of the series is flagged before the request, and the planner gets the
            // first flight plus the whole series with an arrival window from one to two days
            // ahead.
            for (int i = 0; i < serieNum; i++) serie[i].BeingAutoPlanned = true;
            System.DateTime arrival = Singleton<TimeController>.Instance.GetCurrentContinuousTime().AddDays(1);
            Singleton<AutoPlannerSystem>.Instance.Request(new PlannerRequest { flightModel = serie[0], flightsInSerie = serie, aircraftSize = aircraftModel.weightClass,
                requestedArrivalTime = arrival, maxDateForAutoPlan = arrival.AddDays(1), turnaroundTime = AirTrafficController.GetTurnaroundTime(aircraftModel.weightClass, false, false),
                flightSeparator = 15, restrictedTimeStart = AirportController.restrictedOperationStartHour, restrictedTimeEnd = AirportController.restrictedOperationEndHour,
                hasNightFlightUpgrade = Singleton<AirportController>.Instance.AirportData.HasCompleted(SpecificProjectType.NightFlights) });
        }

        return true;
    }

    /// <summary>
    /// Collects first and removes afterwards so flightListObjects is not changed while it is being
    /// walked; each removed flight is dropped from the traffic controller and from both airline
    /// lists.
    /// </summary>
    public void RemoveUnAllocatedFlights()
    {
        List<CommercialFlightModel> flightsToRemove = new List<CommercialFlightModel>();

        for (int i = 0; i < flightListObjects.Count; i++)
        {
            CommercialFlightModel flight = flightListObjects[i];
            if (flight == null) continue;
            if (!flight.isAllocated) flightsToRemove.Add(flight);
        }

        for (int i = 0; i < flightsToRemove.Count; i++)
        {
            Singleton<AirTrafficController>.Instance.RemoveFromFlightList(flightsToRemove[i]);
            RemoveFlight(flightsToRemove[i]);
        }
    }

    /// <summary>
    /// Keeps flightList and flightListObjects in step; both must be updated together or the rebuild
    /// in SetFromSerializer would restore a removed flight.
    /// </summary>
    public void RemoveFlight(CommercialFlightModel flightModel)
    {
        flightListObjects.Remove(flightModel);
        flightList.Remove(flightModel.referenceID);
    }

    /// <summary>
    /// Despite the local name, nothing is removed: it returns the unallocated flights whose
    /// departure flight number matches.
    /// </summary>
    public List<CommercialFlightModel> GetAllFlightsInSerie(string departureFlightNumber)
    {
        List<CommercialFlightModel> flightsToRemove = new List<CommercialFlightModel>();

        for (int i = 0; i < flightListObjects.Count; i++)
        {
            CommercialFlightModel flight = flightListObjects[i];
            if (flight == null) continue;
            if (flight.isAllocated) continue;
            if (!flight.departureFlightNbr.Equals(departureFlightNumber)) continue;

            flightsToRemove.Add(flight);
        }

        return flightsToRemove;
    }

    /// <summary>
    /// After signing, two generation attempts run; each can still fail its chance gates, so
    /// accepting may yield zero, one or two series.
    /// </summary>
    public override void AcceptContract()
    {
        base.AcceptContract();
        GenerateFlight();
        GenerateFlight();
    }

    /// <summary>
    /// Every generated flight is cancelled before the base unregisters the airline.
    /// </summary>
    public override void CancelContract()
    {
        List<CommercialFlightModel> flights = flightListObjects;
        for (int i = 0; i < flights.Count; i++)
        {
            flights[i].CancelFlight(false);
        }

        base.CancelContract();
    }

    /// <summary>
    /// Recounts first because ActiveCount is only a cached value; cancelling is allowed only when
    /// no allocated, activated, unfinished flight remains.
    /// </summary>
    public override bool CanCancelContract()
    {
        CountAllFlights();
        return !HasActiveFlights();
    }

    /// <summary>
    /// Rating changes are multiplicative, so a rating of 0 can never rise again; 0.25 with a large
    /// increase becomes 0.3, and the setter caps growth at 1.
    /// </summary>
    public void ReportRating(bool increase, ThreeStepScale impact)
    {
        switch (impact)
        {
            case ThreeStepScale.Small:
                if (increase) { Rating *= 1.1f; } else { Rating *= 0.9f; }
                break;
            case ThreeStepScale.Medium:
                if (increase) { Rating *= 1.15f; } else { Rating *= 0.85f; }
                break;
            case ThreeStepScale.Large:
                if (increase) { Rating *= 1.2f; } else { Rating *= 0.8f; }
                break;

        }
    }

    /// <summary>
    /// Offers one fee term per aircraft size present in the fleet, each starting from the current
    /// modifier with a base of 1 so differences price against the unnegotiated fee.
    /// </summary>
    public override NegotiationValue[] GetNegotiationValues()
    {
        bool small = false;
        bool medium = false;
        bool large = false;
        for (int i = 0; i < aircraftFleetModels.Length; i++)
        {
            if (CustomEnums.TryGetAircraftType(aircraftFleetModels[i], out AircraftType b747Enum))
            {
                if (b747Enum.Size == 0 && !small) { small = true; continue; }
                if (b747Enum.Size == ThreeStepScale.Medium && !medium) { medium = true; continue; }
                if (b747Enum.Size == ThreeStepScale.Large && !large) { large = true; continue; }
            }
        }

        List<NegotiationValue> values = new List<NegotiationValue>();
        if (small)
        {
            values.Add(new NegotiationValue() { label = LocalizationManager.GetLocalizedValue("AirlineModel.cs.key.0"), baseValue = 1f, CurrentValue = PayModifierPerSmallFlight, positive = true, SetValue = SetSmallFlightFeeValue, GetValue = GetSmallFlightFeeValue });
        }
        if (medium)
        {
            values.Add(new NegotiationValue() { label = LocalizationManager.GetLocalizedValue("AirlineModel.cs.key.1"), baseValue = 1f, CurrentValue = PayModifierPerMediumFlight, positive = true, SetValue = SetMediumFlightFeeValue, GetValue = GetMediumFlightFeeValue });
        }
        if (large)
        {
            values.Add(new NegotiationValue() { label = LocalizationManager.GetLocalizedValue("AirlineModel.cs.key.2"), baseValue = 1f, CurrentValue = PayModifierPerLargeFlight, positive = true, SetValue = SetLargeFlightFeeValue, GetValue = GetLargeFlightFeeValue });
        }
        return values.ToArray();
    }

    public bool HasActiveFlights()
    {
        return ActiveCount > 0;
    }

    /// <summary>
    /// Flights are sorted by flags: unallocated and allocated exclude cancelled or completed
    /// flights, and active is the allocated subset that has also been activated.
    /// </summary>
    public void CountAllFlights()
    {
        UnAllocatedCount = 0;
        AllocatedCount = 0;
        ActiveCount = 0;

        for (int i = 0; i < flightListObjects.Count; i++)
        {
            CommercialFlightModel flight = flightListObjects[i];

            if (!flight.isAllocated && !flight.isCanceled && !flight.isCompleted)
            {
                UnAllocatedCount++;
            }

            if (flight.isAllocated && !flight.isCanceled && !flight.isCompleted)
            {
                AllocatedCount++;
            }

            if (flight.isAllocated && flight.isActivated && !flight.isCanceled && !flight.isCompleted)
            {
                ActiveCount++;
            }
        }
    }

    /// <summary>
    /// Keeps fleet models whose aircraft model weight class equals the size; models the traffic
    /// controller cannot find are skipped.
    /// </summary>
    public List<string> AircraftFleetBySize(ThreeStepScale size)
    {
        List<string> fleet = new List<string>();

        for (int i = 0; i < aircraftFleetModels.Length; i++)
        {
            AircraftModel am = Singleton<AirTrafficController>.Instance.GetAircraftModel(aircraftFleetModels[i]);
            if (am == null) continue;
            if (size == am.weightClass)
            {
                fleet.Add(aircraftFleetModels[i]);
            }
        }

        return fleet;
    }

    /// <summary>
    /// Actual pay per flight: base payment times class modifier times the negotiated modifier,
    /// reduced to 75% for small and medium flights when the fleet includes a helicopter; large
    /// flights never get that reduction.
    /// </summary>
    public float GetPaymentPerFlight(ThreeStepScale size)
    {
        bool hasHelicopter = AirTrafficController.AirlineFleetHasHelicopter(aircraftFleetModels);

        switch (size)
        {
            case ThreeStepScale.Small:
                return SingletonNonDestroy<BusinessController>.Instance.GetPaymentPerFlight(size) * ModifierBasedOnClass * PayModifierPerSmallFlight * (hasHelicopter ? 0.75f : 1f);
            case ThreeStepScale.Medium:
                return SingletonNonDestroy<BusinessController>.Instance.GetPaymentPerFlight(size) * ModifierBasedOnClass * PayModifierPerMediumFlight * (hasHelicopter ? 0.75f : 1f);
            case ThreeStepScale.Large:
                return SingletonNonDestroy<BusinessController>.Instance.GetPaymentPerFlight(size) * ModifierBasedOnClass * PayModifierPerLargeFlight;
            default:
                return 0f;
        }
    }

    /// <summary>
    /// Returns the first emergency flight not yet allocated, or null when there is none.
    /// </summary>
    public FlightModel GetUnallocatedEmergencyFlight()
    {
        for (int i = 0; i < flightListObjects.Count; i++)
        {
            if (flightListObjects[i].isEmergency && !flightListObjects[i].isAllocated)
            {
                return flightListObjects[i];
            }
        }

        return null;
    }
    /// <summary>
    /// Rebuilds flight objects from saved IDs, keeping only flights that still exist and are
    /// recurring. A zero small-flight modifier is reset to 1, and the fleet is refreshed from the
    /// current airline data when its length differs.
    /// </summary>
    public override void SetFromSerializer()
    {
        base.SetFromSerializer();

        flightListObjects = new List<CommercialFlightModel>();
        for (int i = 0; i < flightList.Count; i++)
        {
            CommercialFlightModel flight = Singleton<AirTrafficController>.Instance.GetFlightByReferenceID<CommercialFlightModel>(flightList[i]);
            if (flight == null) continue;
            if (!flight.isReoccuring) continue;

            flightListObjects.Add(flight);
        }

        if (PayModifierPerSmallFlight == 0f)
        {
            PayModifierPerSmallFlight = 1f;
        }

        var airline = SingletonNonDestroy<BusinessController>.Instance.GetAirline(businessName);
        if (airline != null && aircraftFleetModels.Length != airline.fleet.Length)
        {
            aircraftFleetModels = airline.fleet;
        }
    }
}

[System.Serializable]
public class AviationFuelSupplierModel : BusinessModel
{
    public float costPerLiterAvgas100LL;
    public float costPerLiterJetA1;

    public int fuelQuantityPerDelivery;

    public float fuelWeightKG;

    /// <summary>
    /// Effective price is base times negotiated modifier times the oil crisis factor times the
    /// progression discount; for example 1.50 x 0.9 x 1 x 0.95 gives about 1.28.
    /// </summary>
    public float CostPerLiterAvgas100LL => costPerLiterAvgas100LL * ModifierAvgas100LL * GetOilCrisisModifier() * Singleton<ProgressionManager>.Instance.GetStaticModifier(SpecificProjectType.SupplierDiscount);

    public string AdminDiscountPerLiterAvgas100LL
    {
        get
        {
            // The discount amount is the effective price minus the same price without the
            // progression modifier; no discount yields an empty string.
            float diff = CostPerLiterAvgas100LL - (costPerLiterAvgas100LL * ModifierAvgas100LL * GetOilCrisisModifier());
            if (diff == 0f) return "";
            return $"{TextSprite(11, Color.black, 20)}{Utils.GetCurrencyFormat(diff, "C2")}";
        }
    }

    public float CostPerLiterJetA1 => costPerLiterJetA1 * ModifierJetA1 * GetOilCrisisModifier() * Singleton<ProgressionManager>.Instance.GetStaticModifier(SpecificProjectType.SupplierDiscount);

    public float modifierAvgas100LL = 1f;
    public float modifierJetA1 = 1f;

    public float ModifierAvgas100LL
    {
        get
        {
            return modifierAvgas100LL;
        }
        set
        {
            modifierAvgas100LL = Utils.Clamp(value, 0.5f, 1.5f);
        }
    }

    public float ModifierJetA1
    {
        get
        {
            return modifierJetA1;
        }
        set
        {
            modifierJetA1 = Utils.Clamp(value, 0.5f, 1.5f);
        }
    }
    /// <summary>
    /// These delegate targets write the fields directly, so values set here skip the property clamp
    /// to 0.5..1.5.
    /// </summary>
    public void SetAvgas100LLValue(float newValue)
    {
        modifierAvgas100LL = newValue;
    }

    public void SetJetA1Value(float newValue)
    {
        modifierJetA1 = newValue;
    }

    /// <summary>
    /// Prices a multiplier against the raw base cost only, so negotiation differences exclude
    /// crisis and discount effects.
    /// </summary>
    public float GetAvgas100LLValue(float value)
    {
        return costPerLiterAvgas100LL * value;
    }

    public float GetJetA1Value(float value)
    {
        return costPerLiterJetA1 * value;
    }

    public float GetFuelCost(FuelType fueltype)
    {
        if (fueltype == FuelType.Avgas100LL) return CostPerLiterAvgas100LL;

        return CostPerLiterJetA1;
    }

    /// <summary>
    /// Prices and delivery size depend on class: larger classes get cheaper fuel ranges and larger
    /// deliveries, and each random price is rounded to the nearest 0.01, so 1.4567 becomes 1.46.
    /// </summary>
    public AviationFuelSupplierModel(Business bus) : base(bus)
    {
        businessType = BusinessType.AviationFuelSupplier;
        fuelWeightKG = 0.8f;
        switch (businessClass)
        {
            case BusinessClass.Cheap:
            case BusinessClass.Small:
                costPerLiterAvgas100LL = Utils.RoundToNearest(RandomRangeF(1.45f, 1.65f), 0.01f);
                costPerLiterJetA1 = Utils.RoundToNearest(RandomRangeF(0.35f, 0.45f), 0.01f);
                fuelQuantityPerDelivery = 200000;
                break;
            case BusinessClass.Medium:
                costPerLiterAvgas100LL = Utils.RoundToNearest(RandomRangeF(1.25f, 1.55f), 0.01f);
                costPerLiterJetA1 = Utils.RoundToNearest(RandomRangeF(0.25f, 0.35f), 0.01f);
                fuelQuantityPerDelivery = 400000;
                break;
            case BusinessClass.Large:
            case BusinessClass.Exclusive:
                costPerLiterAvgas100LL = Utils.RoundToNearest(RandomRangeF(0.75f, 1.25f), 0.01f);
                costPerLiterJetA1 = Utils.RoundToNearest(RandomRangeF(0.15f, 0.25f), 0.01f);
                fuelQuantityPerDelivery = 800000;
                break;
        }
    }

    /// <summary>
    /// After unregistering, pending shipments for this supplier are cancelled, the controller's
    /// current supplier ID is cleared and fuel trucks lose the company logo.
    /// </summary>
    public override void CancelContract()
    {
        base.CancelContract();
        Singleton<AirportDeliveryController>.Instance.CancelAllShipmentsForBusiness(referenceID);
        SingletonNonDestroy<BusinessController>.Instance.currentAviationFuelSupplierRefID = "";

        Singleton<TrafficController>.Instance.SetVehicleComapnyLogo(VehicleType.FuelTruck, null);
    }

    /// <summary>
    /// Both fuel prices are negative terms, so lower modifiers count as better and reach their
    /// maximum at 0.5.
    /// </summary>
    public override NegotiationValue[] GetNegotiationValues()
    {
        return new NegotiationValue[]
        {
            new NegotiationValue() { label = LocalizationManager.GetLocalizedValue("AviationFuelSupplierModel.cs.key.0"), format = "C2", baseValue = 1f, CurrentValue = ModifierAvgas100LL, positive = false, SetValue = SetAvgas100LLValue, GetValue = GetAvgas100LLValue },
            new NegotiationValue() { label = LocalizationManager.GetLocalizedValue("AviationFuelSupplierModel.cs.key.1"), format = "C2", baseValue = 1f, CurrentValue = ModifierJetA1, positive = false, SetValue = SetJetA1Value, GetValue = GetJetA1Value },
        };
    }

    /// <summary>
    /// Returns the active oil crisis incident's modifier, or 1 when no such incident exists or it
    /// is inactive.
    /// </summary>
    private float GetOilCrisisModifier()
    {
        Incident incident = Singleton<IncidentController>.Instance.GetIncident(IncidentType.OilCrisis);
        if (incident != null && incident.isActive)
        {
            return incident.modifierValue;
        }

        return 1f;
    }
}
