/*
 * Binds sixteen fee and cost sliders to fields of the economy data held by EconomyController.
 * InitializePanel finds each slider by its child path and attaches a listener that copies the
 * slider's value into the matching economy field, so moving a slider edits the live data.
 * LoadPanel sets each slider's maximum, its shown value and whether it can be moved, based on
 * whether a CFO is hired. Without a CFO, the info panel appears and each slider shows its default
 * value and is locked. InitializePanel must run before LoadPanel, because LoadPanel uses the
 * fields it assigns.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;

public class FeesPanelUI : MonoBehaviour
{
    /// <summary>
    /// Set in InitializePanel rather than Awake, so it is null until that method runs.
    /// </summary>
    public static FeesPanelUI Instance;

    /// <summary>
    /// Written by EconomyPanelUI's Display methods to record which tab is open; this class does not
    /// read it.
    /// </summary>
    public bool isDisplayed;
    /// <summary>
    /// Read through EconomyController.Instance on every access, so the listeners write into
    /// whatever economyData the controller holds when the slider moves, not the object that was
    /// present at initialization.
    /// </summary>
    private EconomyData EconomyData => EconomyController.Instance.economyData;

    private ValueSliderContainerUI smallAircraftRunwaySlider;
    private ValueSliderContainerUI mediumAircraftRunwaySlider;
    private ValueSliderContainerUI largeAircraftRunwaySlider;
    private ValueSliderContainerUI smallStandParkingSlider;
    private ValueSliderContainerUI hangarAircraftRepairSlider;
    private ValueSliderContainerUI aviationFuelAvgas100LLSlider;
    private ValueSliderContainerUI aviationFuelJetA1Slider;
    private ValueSliderContainerUI cateringMealSlider;
    private ValueSliderContainerUI aircraftCabinCleaningSlider;
    private ValueSliderContainerUI deicingFluidSlider;
    private ValueSliderContainerUI bathroomEntranceSlider;
    private ValueSliderContainerUI vendingMachineMarkupSlider;
    private ValueSliderContainerUI passengerHandlingSlider;
    private ValueSliderContainerUI baggageHandlingSlider;
    private ValueSliderContainerUI shortTermParkingSlider;
    private ValueSliderContainerUI longTermParkingSlider;

    private GameObject infoPanel;

    /// <summary>
    /// Calling this more than once adds a second copy of every listener. EconomyPanelUI's
    /// initialLoadPerformed guard keeps it to one call through that path.
    /// </summary>
    public void InitializePanel()
    {
        Instance = this;

        // Get child objects
        smallAircraftRunwaySlider = transform.Find("AircraftRunwayUsage/SmallAircraftRunwayUsageFee").GetComponent<ValueSliderContainerUI>();
        mediumAircraftRunwaySlider = transform.Find("AircraftRunwayUsage/MediumAircraftRunwayUsageFee").GetComponent<ValueSliderContainerUI>();
        largeAircraftRunwaySlider = transform.Find("AircraftRunwayUsage/LargeAircraftRunwayUsageFee").GetComponent<ValueSliderContainerUI>();
        smallStandParkingSlider = transform.Find("AircraftStandUsage/SmallStandParkingFee").GetComponent<ValueSliderContainerUI>();
        hangarAircraftRepairSlider = transform.Find("AircraftServiceUsage/HangarAircraftRepairFee").GetComponent<ValueSliderContainerUI>();
        aviationFuelAvgas100LLSlider = transform.Find("AircraftServiceUsage/AviationFuelAvgas100LLFee").GetComponent<ValueSliderContainerUI>();
        aviationFuelJetA1Slider = transform.Find("AircraftServiceUsage/AviationFuelJetA1Fee").GetComponent<ValueSliderContainerUI>();
        cateringMealSlider = transform.Find("AircraftServiceUsage/CateringMealFee").GetComponent<ValueSliderContainerUI>();
        aircraftCabinCleaningSlider = transform.Find("AircraftServiceUsage/AircraftCabinCleaningFee").GetComponent<ValueSliderContainerUI>();
        deicingFluidSlider = transform.Find("AircraftServiceUsage/DeicingFluidFee").GetComponent<ValueSliderContainerUI>();
        bathroomEntranceSlider = transform.Find("PassengerServiceUsage/BathroomEntranceFee").GetComponent<ValueSliderContainerUI>();
        vendingMachineMarkupSlider = transform.Find("PassengerServiceUsage/VendingMachineMarkup").GetComponent<ValueSliderContainerUI>();
        passengerHandlingSlider = transform.Find("PassengerServiceUsage/PassengerHandlingFee").GetComponent<ValueSliderContainerUI>();
        baggageHandlingSlider = transform.Find("PassengerServiceUsage/BaggageHandlingFee").GetComponent<ValueSliderContainerUI>();
        shortTermParkingSlider = transform.Find("ParkingUsage/ShortTermParkingFee").GetComponent<ValueSliderContainerUI>();
        longTermParkingSlider = transform.Find("ParkingUsage/LongTermParkingFee").GetComponent<ValueSliderContainerUI>();

        // Assign onValueChanged event listeners
        smallAircraftRunwaySlider.OnValueChanged.AddListener((value) =>
        {
            EconomyData.smallAircraftRunwayFee = smallAircraftRunwaySlider.Value;
        });

        mediumAircraftRunwaySlider.OnValueChanged.AddListener((value) =>
        {
            EconomyData.mediumAircraftRunwayFee = mediumAircraftRunwaySlider.Value;
        });

        largeAircraftRunwaySlider.OnValueChanged.AddListener((value) =>
        {
            EconomyData.largeAircraftRunwayFee = largeAircraftRunwaySlider.Value;
        });

        smallStandParkingSlider.OnValueChanged.AddListener((value) =>
        {
            EconomyData.smallStandParkingFee = smallStandParkingSlider.Value;
        });

        hangarAircraftRepairSlider.OnValueChanged.AddListener((value) =>
        {
            EconomyData.hangarAircraftRepairFee = hangarAircraftRepairSlider.Value;
        });

        aviationFuelAvgas100LLSlider.OnValueChanged.AddListener((value) =>
        {
            // The fuel, catering, cleaning, deicing and vending listeners write to fields named as
            // costs or markup rather than fees, but they follow the same pattern as the fee
            // listeners.
            EconomyData.avgas100LLFuelCost = aviationFuelAvgas100LLSlider.Value;
        });

        aviationFuelJetA1Slider.OnValueChanged.AddListener((value) =>
        {
            EconomyData.jetA1FuelCost = aviationFuelJetA1Slider.Value;
        });

        cateringMealSlider.OnValueChanged.AddListener((value) =>
        {
            EconomyData.cateringMealCost = cateringMealSlider.Value;
        });

        aircraftCabinCleaningSlider.OnValueChanged.AddListener((value) =>
        {
            EconomyData.aircraftCabinCleaningCost = aircraftCabinCleaningSlider.Value;
        });

        deicingFluidSlider.OnValueChanged.AddListener((value) =>
        {
            EconomyData.deicingFluidCost = deicingFluidSlider.Value;
        });

        bathroomEntranceSlider.OnValueChanged.AddListener((value) =>
        {
            EconomyData.bathroomEntranceFee = bathroomEntranceSlider.Value;
        });

        vendingMachineMarkupSlider.OnValueChanged.AddListener((value) =>
        {
            EconomyData.vendingMachineItemMarkup = vendingMachineMarkupSlider.Value;
        });

        passengerHandlingSlider.OnValueChanged.AddListener((value) =>
        {
            EconomyData.passengerHandlingFee = passengerHandlingSlider.Value;
        });

        baggageHandlingSlider.OnValueChanged.AddListener((value) =>
        {
            EconomyData.baggageHandlingFee = baggageHandlingSlider.Value;
        });

        shortTermParkingSlider.OnValueChanged.AddListener((value) =>
        {
            EconomyData.shortTermParkingFee = shortTermParkingSlider.Value;
        });

        longTermParkingSlider.OnValueChanged.AddListener((value) =>
        {
            EconomyData.longTermParkingFee = longTermParkingSlider.Value;
        });

        // Get info panel
        infoPanel = transform.Find("InfoPanel").gameObject;
    }

    public void LoadPanel()
    {
        // The controller's economyData is read once into a local, so every read below uses the
        // same object for the whole call.
        EconomyData economyData = EconomyController.Instance.economyData;

        // These four values are copied into locals before any slider is changed, so their sliders
        // receive what economyData held at the start of the call.
        float avgas100LLFuelCost = economyData.avgas100LLFuelCost;
        float jetA1FuelCost = economyData.jetA1FuelCost;
        float aircraftCabinCleaningCost = economyData.aircraftCabinCleaningCost;
        float vendingMachineItemMarkup = economyData.vendingMachineItemMarkup;

        // Maxima are assigned before any Value, so each slider already has its current range when
        // its value is set.
        smallAircraftRunwaySlider.MaxValue = economyData.SmallAircraftRunwayFeeMax;
        mediumAircraftRunwaySlider.MaxValue = economyData.MediumAircraftRunwayFeeMax;
        largeAircraftRunwaySlider.MaxValue = economyData.LargeAircraftRunwayFeeMax;
        smallStandParkingSlider.MaxValue = economyData.SmallStandParkingFeeMax;
        hangarAircraftRepairSlider.MaxValue = economyData.HangarAircraftRepairFeeMax;
        aviationFuelAvgas100LLSlider.MaxValue = economyData.Avgas100LLFuelCostMax;
        aviationFuelJetA1Slider.MaxValue = economyData.JetA1FuelCostMax;
        cateringMealSlider.MaxValue = economyData.CateringMealCostMax;
        aircraftCabinCleaningSlider.MaxValue = economyData.AircraftCabinCleaningCostMax;
        deicingFluidSlider.MaxValue = economyData.DeicingFluidCostMax;
        bathroomEntranceSlider.MaxValue = economyData.BathroomEntranceFeeMax;
        vendingMachineMarkupSlider.MaxValue = economyData.VendingMachineItemMarkupMax;
        passengerHandlingSlider.MaxValue = economyData.PassengerHandlingFeeMax;
        baggageHandlingSlider.MaxValue = economyData.BaggageHandlingFeeMax;
        shortTermParkingSlider.MaxValue = economyData.ShortTermParkingFeeMax;
        longTermParkingSlider.MaxValue = economyData.LongTermParkingFeeMax;

        // Check if there's a CFO hired
        bool isCFOAvailable = AirportController.Instance.HasHiredEmployeeType(Enums.EmployeeType.CFO);

        // If there's no CFO, make sure we show some informative text, and use the default values
        Utils.AttemptEnableDisableGameObject(infoPanel, !isCFOAvailable);

        // For example, with a CFO this slider shows economyData.smallAircraftRunwayFee as stored.
        // Without one it shows SmallAircraftRunwayFeeDefault, and this method does not assign the
        // stored field.
        smallAircraftRunwaySlider.Value = isCFOAvailable ? economyData.smallAircraftRunwayFee : economyData.SmallAircraftRunwayFeeDefault;
        mediumAircraftRunwaySlider.Value = isCFOAvailable ? economyData.mediumAircraftRunwayFee : economyData.MediumAircraftRunwayFeeDefault;
        largeAircraftRunwaySlider.Value = isCFOAvailable ? economyData.largeAircraftRunwayFee : economyData.LargeAircraftRunwayFeeDefault;
        smallStandParkingSlider.Value = isCFOAvailable ? economyData.smallStandParkingFee : economyData.SmallStandParkingFeeDefault;
        hangarAircraftRepairSlider.Value = isCFOAvailable ? economyData.hangarAircraftRepairFee : economyData.HangarAircraftRepairFeeDefault;
        aviationFuelAvgas100LLSlider.Value = isCFOAvailable ? avgas100LLFuelCost : economyData.Avgas100LLFuelCostDefault;
        aviationFuelJetA1Slider.Value = isCFOAvailable ? jetA1FuelCost : economyData.JetA1FuelCostDefault;
        cateringMealSlider.Value = isCFOAvailable ? economyData.cateringMealCost : economyData.CateringMealCostDefault;
        aircraftCabinCleaningSlider.Value = isCFOAvailable ? aircraftCabinCleaningCost : economyData.AircraftCabinCleaningCostDefault;
        deicingFluidSlider.Value = isCFOAvailable ? economyData.deicingFluidCost : economyData.DeicingFluidCostDefault;
        bathroomEntranceSlider.Value = isCFOAvailable ? economyData.bathroomEntranceFee : economyData.BathroomEntranceFeeDefault;
        vendingMachineMarkupSlider.Value = isCFOAvailable ? vendingMachineItemMarkup : economyData.VendingMachineItemMarkupDefault;
        passengerHandlingSlider.Value = isCFOAvailable ? economyData.passengerHandlingFee : economyData.PassengerHandlingFeeDefault;
        baggageHandlingSlider.Value = isCFOAvailable ? economyData.baggageHandlingFee : economyData.BaggageHandlingFeeDefault;
        shortTermParkingSlider.Value = isCFOAvailable ? economyData.shortTermParkingFee : economyData.ShortTermParkingFeeDefault;
        longTermParkingSlider.Value = isCFOAvailable ? economyData.longTermParkingFee : economyData.LongTermParkingFeeDefault;

        // Every slider is locked when no CFO is hired, matching the default values shown above.
        smallAircraftRunwaySlider.Interactable = isCFOAvailable;
        mediumAircraftRunwaySlider.Interactable = isCFOAvailable;
        largeAircraftRunwaySlider.Interactable = isCFOAvailable;
        smallStandParkingSlider.Interactable = isCFOAvailable;
        hangarAircraftRepairSlider.Interactable = isCFOAvailable;
        aviationFuelAvgas100LLSlider.Interactable = isCFOAvailable;
        aviationFuelJetA1Slider.Interactable = isCFOAvailable;
        cateringMealSlider.Interactable = isCFOAvailable;
        aircraftCabinCleaningSlider.Interactable = isCFOAvailable;
        deicingFluidSlider.Interactable = isCFOAvailable;
        bathroomEntranceSlider.Interactable = isCFOAvailable;
        vendingMachineMarkupSlider.Interactable = isCFOAvailable;
        passengerHandlingSlider.Interactable = isCFOAvailable;
        baggageHandlingSlider.Interactable = isCFOAvailable;
        shortTermParkingSlider.Interactable = isCFOAvailable;
        longTermParkingSlider.Interactable = isCFOAvailable;

        // UpdateContainer runs last, after the maximum, value and interactable state are all set,
        // so each container refreshes with its final state.
        smallAircraftRunwaySlider.UpdateContainer();
        mediumAircraftRunwaySlider.UpdateContainer();
        largeAircraftRunwaySlider.UpdateContainer();
        smallStandParkingSlider.UpdateContainer();
        hangarAircraftRepairSlider.UpdateContainer();
        aviationFuelAvgas100LLSlider.UpdateContainer();
        aviationFuelJetA1Slider.UpdateContainer();
        cateringMealSlider.UpdateContainer();
        aircraftCabinCleaningSlider.UpdateContainer();
        deicingFluidSlider.UpdateContainer();
        bathroomEntranceSlider.UpdateContainer();
        vendingMachineMarkupSlider.UpdateContainer();
        passengerHandlingSlider.UpdateContainer();
        baggageHandlingSlider.UpdateContainer();
        shortTermParkingSlider.UpdateContainer();
        longTermParkingSlider.UpdateContainer();
    }
}
