/*
 * Keeps the business definitions read from data folders and the business models of the running
 * game, and runs their hourly upkeep. PreInitializeBusinesses creates a BusinessLoader and queues
 * folders, then LoadQueuedObjects fills loadedBusinesses through the AddLoadedBusiness callback.
 * GenerateBusiness turns those definitions into offers held both in allBusinesses and in the
 * reference-ID dictionary. Accepting an offer records the signed contractor or supplier by
 * reference ID, and the Current properties return it only while its contract stays accepted. Once
 * Initialize subscribes to the TimeController, each game hour updates the opening-hour flags, asks
 * signed airlines for flights and orders refills for low depots from the signed suppliers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using static Enums;

/// <summary>
/// Loads the business definitions through BusinessLoader and keeps every business model of the
/// running game: offers, signed contracts, current suppliers, loans and the global negotiation
/// points.
/// </summary>
public class BusinessController : SingletonNonDestroy<BusinessController>, IObserverHoursTime
{
    /// <summary>
    /// Hours on the 24-hour clock; a business is open from the open hour up to, but not including,
    /// the close hour.
    /// </summary>
    [Header("Opening hours")]
    public int BusinessOpenHour = 6;
    public int BusinessCloseHour = 22;
    /// <summary>
    /// Replaces BusinessCloseHour once the night flights project is complete; at 24 every hour of
    /// the day passes the before-close test, so businesses stay open until midnight.
    /// </summary>
    public int FranchiseCloseHourNightFlight = 24;

    /// <summary>
    /// Each array holds one value per business class and is read through ClassIndex, so a class
    /// past the array's end takes the last entry instead of throwing.
    /// </summary>
    [Header("Contract values, by business class (Cheap, Small, Medium, Large, Exclusive)")]
    public float[] franchiseCutPercentage = new float[] { 20f, 15f, 12f, 10f, 8f };
    public float[] completionBonus = new float[] { 500f, 1000f, 2500f, 5000f, 10000f };
    public float[] offeredRentPerSqrMeter = new float[] { 2f, 3f, 5f, 8f, 12f };
    public float[] requiredSquareMeter = new float[] { 9f, 16f, 25f, 36f, 49f };
    public float[] expectedHourlySale = new float[] { 5f, 8f, 12f, 18f, 25f };
    public int[] requiredCookingStations = new int[] { 1, 1, 2, 3, 4 };
    public float[] requiredFranchiseItems = new float[] { 2f, 3f, 4f, 6f, 8f };

    [Header("Airlines")]
    /// <summary>Base payment per flight, by aircraft size (small, medium, large).</summary>
    public float[] paymentPerFlight = new float[] { 1000f, 3000f, 6000f };
    /// <summary>
    /// Bounds for GetMaxActiveFlights, which interpolates between them by airport rating and
    /// rounds; for example a rating of 0.3 gives RoundToInt(2 + 10 × 0.3) = 5 flights.
    /// </summary>
    public int minActiveFlights = 2;
    public int maxActiveFlights = 12;

    public List<Requirement> requirements = new List<Requirement>();

    /// <summary>
    /// Set at the end of PreInitializeBusinesses, once the loader exists and the default folders
    /// are queued.
    /// </summary>
    [HideInInspector] public bool businessControllerPreInitialized;
    /// <summary>
    /// Reference IDs of the signed contractor and suppliers, written by AcceptBusiness and emptied
    /// by ResetForMainMenu; an empty string means none has been signed.
    /// </summary>
    [HideInInspector] public string currentContractorRefID = "";
    [HideInInspector] public string currentAviationFuelSupplierRefID = "";
    [HideInInspector] public string currentCateringFoodSupplierRefID = "";
    [HideInInspector] public string currentDeicingFluidSupplierRefID = "";

    /// <summary>
    /// Negotiation points that can be spent on any business, by the reason they were earned.
    /// </summary>
    public Dictionary<string, int> globalNegotiationPoints = new Dictionary<string, int>();

    /// <summary>
    /// Created in PreInitializeBusinesses; the queue methods call into it, so they must run after
    /// that method.
    /// </summary>
    private BusinessLoader businessLoader;
    /// <summary>
    /// Business definitions read from data files; offers in the game are built from these and
    /// matched back to them by name.
    /// </summary>
    private readonly List<Business> loadedBusinesses = new List<Business>();
    /// <summary>
    /// Business models of the current game. The list keeps insertion order for iteration and the
    /// dictionary gives lookups by reference ID; AddToBusinessList, RemoveFromBusinessList and
    /// ClearBusinessList change both together so they hold the same models.
    /// </summary>
    private readonly List<BusinessModel> allBusinesses = new List<BusinessModel>();
    private readonly Dictionary<string, BusinessModel> businessesByReference = new Dictionary<string, BusinessModel>();

    /// <summary>
    /// Compared with the lowercased logo path to tell food franchises from shop franchises.
    /// </summary>
    private const string foodFranchises = "foodfranchises";

    #region Loading
    /// <summary>
    /// Zero before PreInitializeBusinesses has created the loader.
    /// </summary>
    public int QueuedBusinesses => businessLoader != null ? businessLoader.QueuedBusinesses : 0;

    /// <summary>
    /// Creates the loader and queues the default companies and products under the data folder;
    /// mods add their own folders afterwards through QueueBusiness and QueueProducts.
    /// </summary>
    public void PreInitializeBusinesses(Action<string, int> setLoadingSlider, Action<string> throwError)
    {
        // Definitions from an earlier load are dropped so a second pre-initialization does not
        // hold each business twice.
        loadedBusinesses.Clear();
        // The loader hands each finished business to AddLoadedBusiness and each product to
        // ProductListManager, and reports progress and errors through the two given callbacks.
        businessLoader = new BusinessLoader(AddLoadedBusiness, ProductListManager.AddToProductList, setLoadingSlider, throwError);

        // Only these default folders are queued with isDefault set to true here; later calls pass
        // their own flag.
        QueueBusiness(true, Application.dataPath + "/DataFiles/Companies");
        QueueProducts(Application.dataPath + "/DataFiles/Products");

        businessControllerPreInitialized = true;
    }

    /// <summary>
    /// Each root is a companies folder whose subfolders are the category folders (airlines,
    /// banks, foodfranchises...) that BusinessLoader expects.
    /// </summary>
    public void QueueBusiness(bool isDefault, params string[] rootFolders)
    {
        for (int i = 0; i < rootFolders.Length; i++)
        {
            // A missing root is skipped without an error, so callers can pass optional folders
            // without checking them first.
            if (!Directory.Exists(rootFolders[i]))
                continue;

            // Only the immediate subfolders of the root are handed over, one per category; files
            // lying directly in the root are not passed on.
            businessLoader.QueueBusiness(Directory.GetDirectories(rootFolders[i]), isDefault);
        }
    }

    public void QueueProducts(params string[] productFolders)
    {
        // Folders that do not exist are filtered out before queuing, so an empty array reaches the
        // loader when none exist.
        businessLoader.QueueProducts(productFolders.Where(Directory.Exists).ToArray());
    }

    public IEnumerator LoadQueuedObjects()
    {
        // Without pre-initialization nothing has been queued, so the coroutine ends at once.
        if (businessLoader == null)
            yield break;

        // The business coroutine runs to completion before products are processed, so products are
        // handled only after every queued business.
        yield return StartCoroutine(businessLoader.ProcessBusinesses());
        businessLoader.ProcessProducts();
    }

    private void AddLoadedBusiness(Business business)
    {
        // Null results from the loader are dropped so the lookups below can read name without a
        // null check.
        if (business != null)
            loadedBusinesses.Add(business);
    }

    /// <summary>
    /// Exact, case-sensitive name match against the loaded definitions; returns the first airline
    /// with that name, or null.
    /// </summary>
    public Airline GetAirline(string name)
    {
        for (int i = 0; i < loadedBusinesses.Count; i++)
        {
            if (loadedBusinesses[i] is Airline airline && airline.name.Equals(name))
                return airline;
        }
        return null;
    }

    /// <summary>
    /// Finds the loaded definition whose name equals the model's businessName and lets the model
    /// take its logo path from it; nothing happens when no definition has that name.
    /// </summary>
    public void CorrectLogoPath(BusinessModel businessModel)
    {
        for (int i = 0; i < loadedBusinesses.Count; i++)
        {
            if (loadedBusinesses[i].name.Equals(businessModel.businessName))
            {
                businessModel.CorrectLogoPath(loadedBusinesses[i]);
                return;
            }
        }
    }

    private Business GetLoadedBusiness(string name)
    {
        for (int i = 0; i < loadedBusinesses.Count; i++)
        {
            if (loadedBusinesses[i].name.Equals(name))
                return loadedBusinesses[i];
        }
        return null;
    }

    /// <summary>
    /// A clear colour counts as no colour: the background falls back to white both then and when no
    /// definition has that name.
    /// </summary>
    public Color GetBackgroundColor(string businessName)
    {
        Business business = GetLoadedBusiness(businessName);
        return business != null && (Color)business.backgroundColor != Color.clear ? (Color)business.backgroundColor : Color.white;
    }

    /// <summary>
    /// Same rule as the background colour, falling back to black text.
    /// </summary>
    public Color GetTextColor(string businessName)
    {
        Business business = GetLoadedBusiness(businessName);
        return business != null && (Color)business.textColor != Color.clear ? (Color)business.textColor : Color.black;
    }
    #endregion

    #region Game start and reset
    /// <summary>
    /// A new game gets one offer of every business type the loaded data provides; a loaded game
    /// already has its businesses from the save.
    /// </summary>
    public void Initialize()
    {
        // An empty list marks a new game; a loaded save has already filled it, so no extra offers
        // are added.
        if (allBusinesses.Count == 0)
        {
            // One offer per type, of any class, skipping definitions already in the game; a type
            // with no unused loaded definition yields null and adds no offer.
            BusinessType[] types = new BusinessType[] { BusinessType.Contractor, BusinessType.AviationFuelSupplier, BusinessType.Bank, BusinessType.Airline, BusinessType.Franchise, BusinessType.CateringFoodSupplier, BusinessType.DeicingFluidSupplier };
            for (int i = 0; i < types.Length; i++)
                GenerateBusiness(types[i], BusinessClass.Unspecified, false);
        }

        // The flags are set right away so they are correct before the first hourly notification
        // arrives.
        SetBusinessOpenHoursState();
        // From here on NotifyHourHasPassed runs every game hour until ResetForMainMenu
        // unsubscribes.
        Singleton<TimeController>.Instance.Subscribe(this);
    }

    /// <summary>
    /// Every hour the opening state is refreshed, signed airlines may add flights and depots that
    /// ran low order a refill.
    /// </summary>
    public void NotifyHourHasPassed()
    {
        SetBusinessOpenHoursState();
        GenerateNewFlights();
        CheckIfAviationFuelShipmentShouldBeGenerated();
        CheckIfCateringFoodShipmentShouldBeGenerated();
        CheckIfDeicingFluidShipmentShouldBeGenerated();
    }

    public void ResetForMainMenu()
    {
        // Unsubscribing is only attempted while a TimeController instance exists.
        if (Singleton<TimeController>.Instance != null)
            Singleton<TimeController>.Instance.Unsubscribe(this);
        // Models, points and signed IDs are cleared, but loaded definitions are kept, so a later
        // Initialize can generate offers without reloading files.
        ClearBusinessList();
        globalNegotiationPoints.Clear();
        currentContractorRefID = "";
        currentAviationFuelSupplierRefID = "";
        currentCateringFoodSupplierRefID = "";
        currentDeicingFluidSupplierRefID = "";
    }
    #endregion

    #region Business list
    public void AddToBusinessList(BusinessModel business)
    {
        // Null models and any model whose reference ID is already present are ignored, so the
        // first model registered under an ID stays.
        if (business == null || businessesByReference.ContainsKey(business.referenceID))
            return;

        businessesByReference.Add(business.referenceID, business);
        allBusinesses.Add(business);
    }

    public void RemoveFromBusinessList(BusinessModel business)
    {
        if (business == null)
            return;

        // The list entry is removed only when the dictionary held that reference ID, which keeps
        // the two collections matched.
        if (businessesByReference.Remove(business.referenceID))
            allBusinesses.Remove(business);
    }

    public void ClearBusinessList()
    {
        allBusinesses.Clear();
        businessesByReference.Clear();
    }

    /// <summary>
    /// Returns a new array, so callers may add or remove businesses while walking it.
    /// </summary>
    public BusinessModel[] GetArrayOfAllBusinesses() => allBusinesses.ToArray();

    /// <summary>
    /// The accepted and unaccepted lists split all businesses by contract.isAccepted; each call
    /// builds a new list.
    /// </summary>
    public List<BusinessModel> GetArrayOfAcceptedBusinesses() => allBusinesses.Where(b => b.contract.isAccepted).ToList();

    public List<BusinessModel> GetArrayOfUnAcceptedBusinesses() => allBusinesses.Where(b => !b.contract.isAccepted).ToList();

    public List<BusinessModel> GetArrayOfBusinessesForContractList(bool accepted) => accepted ? GetArrayOfAcceptedBusinesses() : GetArrayOfUnAcceptedBusinesses();

    /// <summary>
    /// Filters by model type and accepted contract into a new list, so the caller can change the
    /// business list while walking the result.
    /// </summary>
    public List<T> GetArrayOfActiveBusinessesByType<T>() where T : BusinessModel => allBusinesses.OfType<T>().Where(b => b.contract.isAccepted).ToList();

    public List<T> GetListOfActiveBusinessesByType<T>() where T : BusinessModel => GetArrayOfActiveBusinessesByType<T>();

    public List<T> GetListOfAllBusinessesByType<T>() where T : BusinessModel => allBusinesses.OfType<T>().ToList();

    public T GetBusinessModelByReferenceID<T>(string referenceID) where T : BusinessModel
    {
        // Guards the dictionary lookup, which throws on a null key; an empty ID is treated as no
        // business as well.
        if (string.IsNullOrEmpty(referenceID))
            return null;

        businessesByReference.TryGetValue(referenceID, out BusinessModel business);
        // An ID that belongs to a model of another type gives null instead of an invalid cast.
        return business as T;
    }

    public bool TryGetBusinessModelByReferenceID<T>(string referenceID, out T business) where T : BusinessModel
    {
        business = GetBusinessModelByReferenceID<T>(referenceID);
        return business != null;
    }

    /// <summary>
    /// Scans in insertion order and returns the first model of type T with exactly that name; on
    /// failure the out value is an empty string.
    /// </summary>
    public bool TryGetBusinessReferenceFromName<T>(string businessName, out string referenceID) where T : BusinessModel
    {
        for (int i = 0; i < allBusinesses.Count; i++)
        {
            if (allBusinesses[i] is T && allBusinesses[i].businessName.Equals(businessName))
            {
                referenceID = allBusinesses[i].referenceID;
                return true;
            }
        }

        referenceID = "";
        return false;
    }

    public AirlineModel GetRandomAirline(Func<AirlineModel, bool> predicate)
    {
        // The predicate is applied to every airline model, signed or not; null is returned when
        // none pass.
        List<AirlineModel> airlines = allBusinesses.OfType<AirlineModel>().Where(predicate).ToList();
        return airlines.Count > 0 ? Utils.RandomItemInCollection(airlines) : null;
    }

    public bool HasBusinessType(BusinessType businessType, BusinessClass businessClass, bool mustBeAccepted)
    {
        for (int i = 0; i < allBusinesses.Count; i++)
        {
            BusinessModel business = allBusinesses[i];
            // Unspecified matches any class and mustBeAccepted limits the check to signed
            // businesses; for example Bank, Unspecified, true is true as soon as any bank contract
            // is accepted.
            if (business.businessType == businessType && (businessClass == BusinessClass.Unspecified || business.businessClass == businessClass) && (!mustBeAccepted || business.contract.isAccepted))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Creates an offer from a random loaded definition of the type (and class, unless
    /// Unspecified) that is not already a business in this game. Returns null when none is left.
    /// </summary>
    public BusinessModel GenerateBusiness(BusinessType businessType, BusinessClass businessClass, bool ignoreExisting)
    {
        // A candidate must match the type, the class unless it is Unspecified, and, unless
        // ignoreExisting is set, must not share a name with a business already in the game.
        List<Business> candidates = new List<Business>();
        for (int i = 0; i < loadedBusinesses.Count; i++)
        {
            Business business = loadedBusinesses[i];
            if (GetLoadedBusinessType(business) != businessType)
                continue;
            if (businessClass != BusinessClass.Unspecified && business.businessClass != businessClass)
                continue;
            if (!ignoreExisting && allBusinesses.Any(b => b.businessName.Equals(business.name)))
                continue;

            candidates.Add(business);
        }

        // Null when every matching definition is already in use or none was loaded.
        if (candidates.Count == 0)
            return null;

        // Even with a candidate the result is null when CreateBusinessModel has no model for that
        // type.
        return CreateBusinessModel(Utils.RandomItemInCollection(candidates));
    }

    private static BusinessType GetLoadedBusinessType(Business business)
    {
        // The Airline and Franchise subclasses decide the type ahead of the stored businessType
        // field; other definitions use the field.
        if (business is Airline)
            return BusinessType.Airline;
        if (business is Franchise)
            return BusinessType.Franchise;
        return business.businessType;
    }

    private BusinessModel CreateBusinessModel(Business business)
    {
        // Each type gets its own model class; a type without a case here gives null.
        switch (GetLoadedBusinessType(business))
        {
            case BusinessType.Airline:
                return new AirlineModel(business as Airline);
            // For example a logo path inside a FoodFranchises folder lowercases to contain
            // foodfranchises and gives a food room, while a null path or any other folder gives a
            // shop room.
            case BusinessType.Franchise:
                // Food franchises come from the foodfranchises folder, which the logo path keeps.
                RoomType roomType = business.logoPath != null && business.logoPath.ToLower().Contains(foodFranchises) ? RoomType.FoodRoom : RoomType.ShopRoom;
                return new FranchiseModel(business as Franchise, roomType);
            case BusinessType.Contractor:
                return new ContractorModel(business);
            case BusinessType.AviationFuelSupplier:
                return new AviationFuelSupplierModel(business);
            case BusinessType.Bank:
                return new BankModel(business);
            case BusinessType.CateringFoodSupplier:
                return new CateringFoodSupplierModel(business);
            case BusinessType.DeicingFluidSupplier:
                return new DeicingFluidSupplierModel(business);
            default:
                return null;
        }
    }
    #endregion

    #region Contracts
    /// <summary>
    /// A recorded reference ID alone is not enough: these return null once that contract is no
    /// longer accepted, although the ID itself stays set until another business of the same kind is
    /// accepted or the game resets.
    /// </summary>
    public ContractorModel CurrentContractor => GetAcceptedByReference<ContractorModel>(currentContractorRefID);
    public AviationFuelSupplierModel CurrentAviationFuelSupplier => GetAcceptedByReference<AviationFuelSupplierModel>(currentAviationFuelSupplierRefID);
    public CateringFoodSupplierModel CurrentCateringFoodSupplier => GetAcceptedByReference<CateringFoodSupplierModel>(currentCateringFoodSupplierRefID);
    public DeicingFluidSupplierModel CurrentDeicingFluidSupplier => GetAcceptedByReference<DeicingFluidSupplierModel>(currentDeicingFluidSupplierRefID);

    private T GetAcceptedByReference<T>(string referenceID) where T : BusinessModel
    {
        T business = GetBusinessModelByReferenceID<T>(referenceID);
        return business != null && business.contract.isAccepted ? business : null;
    }

    /// <summary>
    /// Only one contractor and one supplier of each kind can be signed at a time.
    /// </summary>
    public bool CanAcceptBusiness(string businessReferenceID)
    {
        BusinessModel business = GetBusinessModelByReferenceID<BusinessModel>(businessReferenceID);
        // An unknown ID or an already signed business cannot be accepted.
        if (business == null || business.contract.isAccepted)
            return false;

        // Contractors and the three supplier kinds can be signed only while no accepted business
        // of that kind is current; banks, airlines and franchises have no such limit. For example,
        // with a signed fuel supplier a second fuel offer returns false until the first contract
        // ends.
        switch (business.businessType)
        {
            case BusinessType.Contractor:
                return CurrentContractor == null;
            case BusinessType.AviationFuelSupplier:
                return CurrentAviationFuelSupplier == null;
            case BusinessType.CateringFoodSupplier:
                return CurrentCateringFoodSupplier == null;
            case BusinessType.DeicingFluidSupplier:
                return CurrentDeicingFluidSupplier == null;
            default:
                return true;
        }
    }

    public void AcceptContract(string businessReferenceID)
    {
        AcceptBusiness(GetBusinessModelByReferenceID<BusinessModel>(businessReferenceID));
    }

    public void AcceptBusiness(BusinessModel business)
    {
        if (business == null)
            return;

        // Accepting also opens negotiation on the new contract.
        business.AcceptContract();
        business.contract.negotiationActive = true;

        // The signed reference ID replaces any earlier one of that kind; this method does not
        // check CanAcceptBusiness itself.
        switch (business.businessType)
        {
            case BusinessType.Contractor:
                currentContractorRefID = business.referenceID;
                break;
            case BusinessType.AviationFuelSupplier:
                currentAviationFuelSupplierRefID = business.referenceID;
                // Refill orders are checked at once, so low depots get a shipment from the new
                // supplier without waiting for the next hour.
                CheckIfAviationFuelShipmentShouldBeGenerated();
                break;
            case BusinessType.CateringFoodSupplier:
                currentCateringFoodSupplierRefID = business.referenceID;
                CheckIfCateringFoodShipmentShouldBeGenerated();
                break;
            case BusinessType.DeicingFluidSupplier:
                currentDeicingFluidSupplierRefID = business.referenceID;
                CheckIfDeicingFluidShipmentShouldBeGenerated();
                break;
            case BusinessType.Franchise:
                // A franchise is signed from the contract list of the room shown in the room panel;
                // the room is linked and opened as the lounge dropdown does for an airline.
                if (BusinessRoomUI.Instance != null && BusinessRoomUI.Instance.contractPanelOpen)
                {
                    // Both sides keep a link: the room holds the model and the franchise model
                    // holds the room's reference ID.
                    PlaceableRoom room = BusinessRoomUI.Instance.getRoom();
                    room.CurrentBusiness = business;
                    (business as FranchiseModel).assignedRoomReferenceID = room.ReferenceID;
                    room.ToggleDeskDependentActivation(true);
                    room.RebrandRoom();
                }
                break;
        }
    }

    /// <summary>
    /// Cancels the contract of the business in the room, when it allows cancelling.
    /// </summary>
    public void AttemptCancelRoomContract(string roomReferenceID)
    {
        // Nothing happens when the room is not found, the room's business reference is unknown, or
        // the business does not allow cancelling.
        PlaceableRoom room = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableRoom>(roomReferenceID);
        if (room == null)
            return;

        BusinessModel business = GetBusinessModelByReferenceID<BusinessModel>(room.businessReferenceID);
        if (business != null && business.CanCancelContract())
            business.CancelContract();
    }

    /// <summary>
    /// A contract can be renegotiated once; the offer's outcome was already applied by the panel.
    /// </summary>
    public void NegotiateBusiness(ContractModel contract, bool success)
    {
        // Negotiation reopens only through AllNegotiationsActive or a new AcceptBusiness call.
        if (contract != null)
            contract.negotiationActive = false;
    }

    /// <summary>
    /// Reopens negotiation on every signed contract; offers that are not accepted are left as they
    /// are.
    /// </summary>
    public void AllNegotiationsActive()
    {
        for (int i = 0; i < allBusinesses.Count; i++)
        {
            if (allBusinesses[i].contract.isAccepted)
                allBusinesses[i].contract.negotiationActive = true;
        }
    }

    /// <summary>
    /// Development command: moves every negotiable value of every signed contract to its best
    /// value for the airport and closes the negotiation.
    /// </summary>
    public void AutoNegotiateAll()
    {
        for (int i = 0; i < allBusinesses.Count; i++)
        {
            BusinessModel business = allBusinesses[i];
            if (!business.contract.isAccepted)
                continue;

            NegotiationValue[] values = business.GetNegotiationValues();
            for (int j = 0; j < values.Length; j++)
                values[j].SetValue(values[j].positive ? 1.5f : 0.5f);

            // Negotiation is closed afterwards, so these contracts cannot be renegotiated until it
            // is reopened.
            business.contract.negotiationActive = false;
        }
    }

    /// <summary>
    /// Chance that an offer is declined: the combined weight of the asked values, lowered by 10%
    /// for each negotiation point spent, kept between 0 and 1.
    /// </summary>
    public float CalculateNegotiationFailRate(float combinedWeight, int points)
    {
        // A combined weight of 1 or less gives 0, and 10 or more points reduce any weight to 0.
        // Example: weight 1.5 with 2 points gives (0.5) × (0.8) = 0.4.
        return Mathf.Clamp01((combinedWeight - 1f) * (1f - 0.1f * points));
    }

    public string GetOfferLabel(float failChance)
    {
        // Below 0.25 reads as likely, from 0.25 up to below 0.6 as uncertain, and 0.6 or more as
        // unlikely; the 0.4 example above reads as uncertain.
        if (failChance < 0.25f)
            return LocalizationManager.GetLocalizedValue("BusinessController.cs.key.offer-likely");
        if (failChance < 0.6f)
            return LocalizationManager.GetLocalizedValue("BusinessController.cs.key.offer-uncertain");
        return LocalizationManager.GetLocalizedValue("BusinessController.cs.key.offer-unlikely");
    }

    public BusinessClass GetHighestBusinessClassByAirportRating()
    {
        // Each fifth of the average rating unlocks the next class; for example 0.45 gives Medium
        // and 0.8 or more gives Exclusive.
        float rating = Singleton<AirportRatingManager>.Instance.AverageAirportRating;
        if (rating < 0.2f)
            return BusinessClass.Cheap;
        if (rating < 0.4f)
            return BusinessClass.Small;
        if (rating < 0.6f)
            return BusinessClass.Medium;
        if (rating < 0.8f)
            return BusinessClass.Large;
        return BusinessClass.Exclusive;
    }
    #endregion

    #region Negotiation points
    /// <summary>
    /// Total across all labels; an empty dictionary gives 0.
    /// </summary>
    public int NegotiationPoints => globalNegotiationPoints.Values.Sum();

    public void AddNegotiationPoints(string label, int points)
    {
        // Points under an existing label accumulate: adding 3 to a label holding 2 leaves one
        // entry with 5.
        if (globalNegotiationPoints.TryGetValue(label, out int current))
            globalNegotiationPoints[label] = current + points;
        else
            globalNegotiationPoints.Add(label, points);
    }

    public void AddGlobalNegotiationPoints(int points)
    {
        // The label is the localized text, so it is also the text GetNegotiationPointsString shows
        // after the number.
        AddNegotiationPoints(LocalizationManager.GetLocalizedValue("BusinessController.cs.key.development-points"), points);
    }

    /// <summary>
    /// Adds points to the signed business with the given name, or to every signed business when
    /// no name is given.
    /// </summary>
    public void AddSpecificNegotiationPoints(int points, string businessName)
    {
        for (int i = 0; i < allBusinesses.Count; i++)
        {
            BusinessModel business = allBusinesses[i];
            // A null or empty name matches every signed business; these points go to each
            // business's own pool, not to globalNegotiationPoints.
            if (business.contract.isAccepted && (string.IsNullOrEmpty(businessName) || business.businessName.Equals(businessName)))
                business.AddSpecificNegotiationPoints(LocalizationManager.GetLocalizedValue("BusinessController.cs.key.development-points"), points);
        }
    }

    /// <summary>
    /// Removes points one at a time, from the first label that still has some.
    /// </summary>
    public void RemoveNegotiationPoints(int points)
    {
        // The loop stops when no labels remain, so asking for more than the total just empties the
        // dictionary. Example: with A holding 2 and B holding 1, and A enumerated first, removing
        // 3 takes A to 0 and drops it, then drops B.
        for (int i = 0; i < points && globalNegotiationPoints.Count > 0; i++)
        {
            string label = globalNegotiationPoints.Keys.First();
            globalNegotiationPoints[label]--;
            if (globalNegotiationPoints[label] <= 0)
                globalNegotiationPoints.Remove(label);
        }
    }

    public string GetNegotiationPointsString(Dictionary<string, int> negotiationPoints, Color color)
    {
        StringBuilder sb = new StringBuilder();
        // One line per label, with the coloured plus sign and count before the label text.
        foreach (var kvp in negotiationPoints)
            sb.AppendLine(Utils.ColoredSingleText("+" + kvp.Value + " ", color) + kvp.Key);
        return sb.ToString();
    }

    public string GetGlobalNegotiationPointsString()
    {
        return GetNegotiationPointsString(globalNegotiationPoints, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue);
    }
    #endregion

    #region Airlines and flights
    /// <summary>
    /// The size's integer value is clamped into the array bounds, so a size past the end pays the
    /// last entry's rate.
    /// </summary>
    public float GetPaymentPerFlight(ThreeStepScale size) => paymentPerFlight[Mathf.Clamp((int)size, 0, paymentPerFlight.Length - 1)];

    /// <summary>
    /// Rating 0 allows minActiveFlights, rating 1 allows maxActiveFlights.
    /// </summary>
    public int GetMaxActiveFlights(float rating) => Mathf.RoundToInt(Mathf.Lerp(minActiveFlights, maxActiveFlights, Mathf.Clamp01(rating)));

    /// <summary>
    /// Asks every signed airline for new flights.
    /// </summary>
    public void GenerateNewFlights()
    {
        // Only signed airlines get flights here; ambulance airlines are left out because their
        // flights come through TryGetAmbulanceFlight.
        List<AirlineModel> airlines = GetArrayOfActiveBusinessesByType<AirlineModel>();
        for (int i = 0; i < airlines.Count; i++)
        {
            if (!airlines[i].isAmbulance)
                airlines[i].GenerateFlight();
        }
    }

    public void ClearUnallocatedFlights()
    {
        // Unlike flight generation, this walks every airline model, signed or not.
        List<AirlineModel> airlines = GetListOfAllBusinessesByType<AirlineModel>();
        for (int i = 0; i < airlines.Count; i++)
            airlines[i].RemoveUnAllocatedFlights();
    }

    public bool TryGetAmbulanceFlight(out FlightModel flight)
    {
        flight = null;
        // Any ambulance airline qualifies, signed or not; the result is false when none exists or
        // it could not generate a flight, otherwise the flight is its unallocated emergency
        // flight.
        AirlineModel airline = GetRandomAirline(a => a.isAmbulance);
        if (airline == null || !airline.GenerateFlight(true, true))
            return false;

        flight = airline.GetUnallocatedEmergencyFlight();
        return flight != null;
    }
    #endregion

    #region Franchises
    /// <summary>
    /// The enum's integer value is clamped into the array bounds, so an array shortened in the
    /// inspector returns its last entry for higher classes instead of throwing.
    /// </summary>
    private static int ClassIndex(BusinessClass businessClass, int length) => Mathf.Clamp((int)businessClass, 0, length - 1);

    public float GetFranchiseCut(BusinessClass businessClass) => franchiseCutPercentage[ClassIndex(businessClass, franchiseCutPercentage.Length)];
    public float GetCompletionBonus(BusinessClass businessClass) => completionBonus[ClassIndex(businessClass, completionBonus.Length)];
    public float GetOfferedRentPerSqrMeter(BusinessClass businessClass) => offeredRentPerSqrMeter[ClassIndex(businessClass, offeredRentPerSqrMeter.Length)];
    public float GetRequiredSquareMeter(BusinessClass businessClass) => requiredSquareMeter[ClassIndex(businessClass, requiredSquareMeter.Length)];
    public float GetExpectedHourlySale(BusinessClass businessClass) => expectedHourlySale[ClassIndex(businessClass, expectedHourlySale.Length)];
    public int GetRequiredCookingStations(BusinessClass businessClass) => requiredCookingStations[ClassIndex(businessClass, requiredCookingStations.Length)];
    public float GetRequiredFranchiseItems(BusinessClass businessClass) => requiredFranchiseItems[ClassIndex(businessClass, requiredFranchiseItems.Length)];

    /// <summary>
    /// One staffing task per desk of the franchise room that does not have one yet.
    /// </summary>
    public void SpawnFranchiseStaff(PlaceableRoom room)
    {
        CreateRoomDeskJobTasks(room, EmployeeType.FranchiseStaff, EmployeeJobTaskType.FranchiseStaffing);
    }

    /// <summary>
    /// One security task per desk of the airline lounge that does not have one yet.
    /// </summary>
    public void CreateAirlineLoungeJobTasks(PlaceableRoom room)
    {
        CreateRoomDeskJobTasks(room, EmployeeType.SecurityOfficer, EmployeeJobTaskType.AirlineLoungeInformationDesk);
    }

    private void CreateRoomDeskJobTasks(PlaceableRoom room, EmployeeType employeeType, EmployeeJobTaskType jobTaskType)
    {
        // Rooms without a desk list return here and keep their job-task flag unchanged.
        if (room == null || room.attachedDesksReferenceIDs == null)
            return;

        for (int i = 0; i < room.attachedDesksReferenceIDs.Count; i++)
        {
            string deskReferenceID = room.attachedDesksReferenceIDs[i];
            // A desk that already has a task of this type is skipped, so calling again after
            // adding desks creates tasks only for the new ones.
            if (Singleton<JobTaskController>.Instance.DoesJobTasksByJobTaskObjectAndJobTaskTypeExist(deskReferenceID, jobTaskType))
                continue;

            // Desk IDs that no longer resolve to a desk are skipped.
            DeskController desk = Singleton<BuildingController>.Instance.GetObjectByReferenceID<DeskController>(deskReferenceID);
            if (desk == null)
                continue;

            // Each task runs once from the current game time for the room's business, holds the
            // desk ID, and uses the desk's position and rotation.
            Singleton<JobTaskController>.Instance.CreateGenericJobTask(Singleton<TimeController>.Instance.GetCurrentContinuousTimeAsTimeSpan(), JobTaskOccuranceType.Once, room.businessReferenceID, employeeType, jobTaskType, new string[] { deskReferenceID }, false, desk.Position, desk.transform.eulerAngles, room.genericZoneType);
        }

        // Set even when no new task was created, for example when every desk already had one.
        room.HasCreatedJobTasks = true;
    }

    public void RemoveStaffFromFranchise(string businessReferenceID, string employeeReferenceID)
    {
        // Does nothing when the ID does not belong to a franchise model.
        if (GetBusinessModelByReferenceID<FranchiseModel>(businessReferenceID) is FranchiseModel franchise)
            franchise.assignedEmployeeReferenceIDs.Remove(employeeReferenceID);
    }
    #endregion

    #region Opening hours
    /// <summary>
    /// Read from ProgressionManager on every access, so finishing the project changes the closing
    /// hour without any extra call.
    /// </summary>
    public bool hasResearchedNightFlights => Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(SpecificProjectType.NightFlights);

    public int CurrentBusinessOpenHour => BusinessOpenHour;
    public int CurrentBusinessCloseHour => hasResearchedNightFlights ? FranchiseCloseHourNightFlight : BusinessCloseHour;

    /// <summary>
    /// Both are today's date plus the hour count; a close hour of 24 lands on midnight at the start
    /// of the next day.
    /// </summary>
    public DateTime CurrentFranchiseOpenHourDateTime => Singleton<TimeController>.Instance.GetCurrentContinuousTime().Date.AddHours(CurrentBusinessOpenHour);
    public DateTime CurrentFranchiseCloseHourDateTime => Singleton<TimeController>.Instance.GetCurrentContinuousTime().Date.AddHours(CurrentBusinessCloseHour);

    public bool IsBusinessOpenHours
    {
        get
        {
            int hour = Singleton<TimeController>.Instance.GetCurrentContinuousTime().Hour;
            // With 6 and 22, hour 21 is open and hour 22 is closed; with night flights researched,
            // hour 23 is still open.
            return hour >= CurrentBusinessOpenHour && hour < CurrentBusinessCloseHour;
        }
    }

    /// <summary>
    /// Staff arrive one hour before opening, so pre-business working hours start an hour early.
    /// </summary>
    public void SetBusinessOpenHoursState()
    {
        int hour = Singleton<TimeController>.Instance.GetCurrentContinuousTime().Hour;
        AirportController.isBusinessOpenHours = IsBusinessOpenHours;
        // With opening at 6 and closing at 22, pre-business working hours run from 5 up to 22,
        // while business hours start at 6.
        AirportController.isPreBusinessWorkingHours = hour >= CurrentBusinessOpenHour - 1 && hour < CurrentBusinessCloseHour;
    }
    #endregion

    #region Loans
    public float GetInterest()
    {
        float interest = 0f;
        // Only signed banks with isActive set contribute; the result is the plain sum of their
        // Interest values.
        List<BankModel> banks = GetArrayOfActiveBusinessesByType<BankModel>();
        for (int i = 0; i < banks.Count; i++)
        {
            if (banks[i].isActive)
                interest += banks[i].Interest;
        }
        return interest;
    }

    public float GetAndPayPaybackCost()
    {
        float payback = 0f;
        // Amortization can cancel a finished loan, which removes it from the list, so a copy is
        // walked.
        List<BankModel> banks = GetArrayOfActiveBusinessesByType<BankModel>();
        for (int i = 0; i < banks.Count; i++)
        {
            if (banks[i].isActive)
                payback += banks[i].Amortization();
        }
        return payback;
    }
    #endregion

    #region Supplies
    private static PlaceableStructure[] GetStructures(StructureType structureType) => Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(structureType);

    private static bool NeedsShipment(PlaceableObject depot, float loadPercentage, float refillAtPercentage)
    {
        // A depot qualifies only when built, at or below its refill percentage and without a
        // shipment already on the way. Example: 20% load with refill at 25% orders once; the next
        // hour the existing shipment blocks a second order.
        return depot != null && depot.isBuilt && loadPercentage <= refillAtPercentage && !Singleton<AirportDeliveryController>.Instance.DoesShipmentExistForDeliveryObject(depot.ReferenceID);
    }

    public void CheckIfAviationFuelShipmentShouldBeGenerated()
    {
        // Without a signed supplier no depot of this kind is checked.
        if (CurrentAviationFuelSupplier == null)
            return;

        PlaceableStructure[] depots = GetStructures(StructureType.FuelDepot);
        for (int i = 0; i < depots.Length; i++)
        {
            // Structures of this type that are not fuel depots fail the cast and are skipped.
            FuelDepotController depot = depots[i] as FuelDepotController;
            if (depot != null && NeedsShipment(depot, depot.GetTotalFuelDepotLoadInPercent(), depot.RefillAtPercentage))
                GenerateAviationFuelShipment(depot, depot.GetDepotFuelType(), false);
        }
    }

    public void CheckIfCateringFoodShipmentShouldBeGenerated()
    {
        if (CurrentCateringFoodSupplier == null)
            return;

        PlaceableStructure[] depots = GetStructures(StructureType.CateringDepot);
        for (int i = 0; i < depots.Length; i++)
        {
            CateringDepotController depot = depots[i] as CateringDepotController;
            if (depot != null && NeedsShipment(depot, depot.GetTotalFoodStorageLoadInPercent(), depot.RefillAtPercentage))
                GenerateCateringFoodShipment(depot, false);
        }
    }

    public void CheckIfDeicingFluidShipmentShouldBeGenerated()
    {
        if (CurrentDeicingFluidSupplier == null)
            return;

        PlaceableStructure[] depots = GetStructures(StructureType.DeicingFluidDepot);
        for (int i = 0; i < depots.Length; i++)
        {
            DeicingFluidDepotController depot = depots[i] as DeicingFluidDepotController;
            if (depot != null && NeedsShipment(depot, depot.GetDepotLoadInPercent(), depot.RefillAtPercentage))
                GenerateDeicingFluidShipment(depot, false);
        }
    }

    public void GenerateAviationFuelShipment(FuelDepotController depot, FuelType fuelType, bool requestInvokedFromUI)
    {
        AviationFuelSupplierModel supplier = CurrentAviationFuelSupplier;
        if (supplier == null || depot == null)
            return;

        // Avgas100LL is delivered as Avgas100LL content; every other fuel type is delivered as
        // JetA1.
        DeliveryContentType content = fuelType == FuelType.Avgas100LL ? DeliveryContentType.Avgas100LL : DeliveryContentType.JetA1;
        // The shipment goes to the depot's position in the supplier's per-delivery quantity,
        // tagged with the depot's reference ID, which is what NeedsShipment looks up later.
        Singleton<AirportDeliveryController>.Instance.RequestShipment(supplier.referenceID, depot.Position, DeliveryContainerType.LiquidStorageTank, content, supplier.fuelQuantityPerDelivery, depot.ReferenceID, false, requestInvokedFromUI);
    }

    public void GenerateCateringFoodShipment(CateringDepotController depot, bool requestInvokedFromUI)
    {
        CateringFoodSupplierModel supplier = CurrentCateringFoodSupplier;
        if (supplier == null || depot == null)
            return;

        Singleton<AirportDeliveryController>.Instance.RequestShipment(supplier.referenceID, depot.Position, DeliveryContainerType.RollContainer, DeliveryContentType.Food, supplier.foodQuantityPerDelivery, depot.ReferenceID, false, requestInvokedFromUI);
    }

    public void GenerateDeicingFluidShipment(DeicingFluidDepotController depot, bool requestInvokedFromUI)
    {
        DeicingFluidSupplierModel supplier = CurrentDeicingFluidSupplier;
        if (supplier == null || depot == null)
            return;

        Singleton<AirportDeliveryController>.Instance.RequestShipment(supplier.referenceID, depot.Position, DeliveryContainerType.LiquidStorageTank, DeliveryContentType.DeicingFluid, supplier.deicingFluidQuantityPerDelivery, depot.ReferenceID, false, requestInvokedFromUI);
    }

    /// <summary>
    /// Waste needs no supplier: a pickup of the stored waste is requested.
    /// </summary>
    public void GenerateWastePickupShipment(WasteDepotController depot, bool requestInvokedFromUI)
    {
        // No pickup is requested when the depot holds no waste.
        if (depot == null || depot.storedWaste <= 0)
            return;

        // The depot's own reference ID is used as the sender as well as the target, and the whole
        // stored amount is picked up at once.
        Singleton<AirportDeliveryController>.Instance.RequestShipment(depot.ReferenceID, depot.Position, DeliveryContainerType.TrashBag, DeliveryContentType.Waste, depot.storedWaste, depot.ReferenceID, true, requestInvokedFromUI);
    }

    public void PayForFuel(FuelType fuelType, float liters, FuelDepotController depot)
    {
        AviationFuelSupplierModel supplier = CurrentAviationFuelSupplier;
        // Nothing is charged without a signed supplier; the price is liters times the supplier's
        // cost for that fuel type, so 1000 liters at 2 per liter charges 2000.
        if (supplier != null)
            Singleton<EconomyController>.Instance.PayForFuel(liters * supplier.GetFuelCost(fuelType), depot);
    }

    public void PayForCateringFood(int quantity, CateringDepotController depot)
    {
        CateringFoodSupplierModel supplier = CurrentCateringFoodSupplier;
        // Charged per unit of food at the signed supplier's CostPerFood.
        if (supplier != null)
            Singleton<EconomyController>.Instance.PayForFood(quantity * supplier.CostPerFood, depot);
    }

    public void PayForDeicingFluid<T>(float liters, T depot) where T : ITransform, IMultipleFloorObject
    {
        DeicingFluidSupplierModel supplier = CurrentDeicingFluidSupplier;
        // Charged per liter at the signed supplier's CostPerLiter; the depot only needs to be a
        // transform on a floor.
        if (supplier != null)
            Singleton<EconomyController>.Instance.PayForDeicingFluid(liters * supplier.CostPerLiter, depot);
    }
    #endregion
}
