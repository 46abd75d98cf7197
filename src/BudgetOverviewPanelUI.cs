/*
 * Drives the budget overview panel, which shows the income and expense rows in three columns
 * (current, previous, average) for either an hourly or a daily period, using figures from the
 * economy controller. InitializePanel must run first: it stores the static Instance, finds the
 * time buttons and column headers by child name, wires the buttons to SetPanelData and applies the
 * colour scheme. SetPanelData records the chosen unit, relabels the headers, highlights the active
 * button and calls SetBudgetData once per column. LoadPanel and UpdatePanel repeat that with the
 * stored unit. Each row is an EstimateRowHandler that routes a formatted string to the column
 * named by its DataType.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BudgetOverviewPanelUI : MonoBehaviour
{
    /// <summary>
    /// Static handle to the panel, assigned only in InitializePanel, so it stays null until that
    /// call has run.
    /// </summary>
    public static BudgetOverviewPanelUI Instance;
    public bool isDisplayed;

    /// <summary>
    /// Period toggles found under Settings/TimeSetting; clicking either one calls SetPanelData with
    /// its fixed unit.
    /// </summary>
    Button hourlyButton;
    Button dailyButton;

    /// <summary>
    /// Background images of the two toggles: SetPanelData tints the active unit's toggle blue and
    /// the other one light gray.
    /// </summary>
    Image hourlyButtomImage;
    Image dailyButtomImage;

    /// <summary>
    /// Column captions whose localized text switches between the hourly and the daily wording in
    /// SetPanelData.
    /// </summary>
    TextMeshProUGUI currentHeader;
    TextMeshProUGUI previousHeader;
    TextMeshProUGUI averageHeader;

    /// <summary>
    /// Last chosen period. It starts at Hour, so a LoadPanel before any click shows hourly figures,
    /// and later refreshes keep whatever unit was last picked.
    /// </summary>
    Enums.TimeUnit currenTimeState = Enums.TimeUnit.Hour;

    /// <summary>
    /// Row handlers assigned in the Inspector. Each one shows a single economy figure in the
    /// current, previous and average columns, and each group's total row sits alongside its
    /// breakdown rows.
    /// </summary>
    [Space]
    [Header("--- INCOME DISPLAY ---")]
    public EstimateRowHandler totalIncome;

    [Header("--- Airline ---")]
    public EstimateRowHandler totalAircraftIncome;
    public EstimateRowHandler runwayUsageFees;
    public EstimateRowHandler aircraftParkingFees;
    public EstimateRowHandler aircraftHangarRepairFees;
    public EstimateRowHandler aviationFuelSales;
    public EstimateRowHandler cateringMealSales;
    public EstimateRowHandler aircraftCabinCleaningSales;
    public EstimateRowHandler deicingService;

    [Header("--- Passenger ---")]
    public EstimateRowHandler totalPassengerIncome;
    public EstimateRowHandler bathroomFees;
    public EstimateRowHandler vendingMachineMarkup;
    public EstimateRowHandler passengerHandlingFees;
    public EstimateRowHandler baggageHandlingFees;

    [Header("--- Parking ---")]
    public EstimateRowHandler totalParkingIncome;
    public EstimateRowHandler shortTermParking;
    public EstimateRowHandler longTermParking;

    [Header("--- Franchise ---")]
    public EstimateRowHandler totalFranchiseIncome;
    public EstimateRowHandler franchiseRent;
    public EstimateRowHandler foodFranchiseSalesCut;
    public EstimateRowHandler shopFranchiseSalesCut;

    [Header("--- Other Income ---")]
    public EstimateRowHandler totalOtherIncome;
    public EstimateRowHandler constructionRefunds;
    public EstimateRowHandler loansTaken;
    public EstimateRowHandler bonuses;

    [Space]
    [Header("--- EXPENSES DISPLAY ---")]
    public EstimateRowHandler totalExpenses;

    [Header("--- Operation ---")]
    public EstimateRowHandler totalOperationsExpenses;
    public EstimateRowHandler operations;
    public EstimateRowHandler repairs;
    public EstimateRowHandler wastePickupCosts;
    public EstimateRowHandler contractorCosts;

    [Header("--- Wages ---")]
    public EstimateRowHandler totalWagesExpenses;
    public EstimateRowHandler airportStaff;
    public EstimateRowHandler securityStaff;
    public EstimateRowHandler rampAgents;
    public EstimateRowHandler janitors;
    public EstimateRowHandler serviceTechnicians;
    public EstimateRowHandler admin;
    public EstimateRowHandler executives;

    [Header("--- Vehicles ---")]
    public EstimateRowHandler totalVehiclesOperationExpenses;
    public EstimateRowHandler fuelTrucks;
    public EstimateRowHandler serviceTrucks;
    public EstimateRowHandler beltLoader;
    public EstimateRowHandler pushbackTrucks;
    public EstimateRowHandler stairTrucks;
    public EstimateRowHandler airsideShuttleBuses;
    public EstimateRowHandler serviceCars;
    public EstimateRowHandler cateringTrucks;
    public EstimateRowHandler aircraftCabinCleaningTrucks;
    public EstimateRowHandler deicingTrucks;
    public EstimateRowHandler emergencyVehicles;

    [Header("--- Administrative ---")]
    public EstimateRowHandler totalAdministrativeExpenses;
    public EstimateRowHandler finesValuesText;
    public EstimateRowHandler loans;
    public EstimateRowHandler taxes;

    [Header("--- Other Expenses ---")]
    public EstimateRowHandler totalOtherExpenses;
    public EstimateRowHandler supplierCost;
    public EstimateRowHandler procurements;
    public EstimateRowHandler loanPayback;
    public EstimateRowHandler construction;
    public EstimateRowHandler staffTraining;

    /// <summary>
    /// These two are the only rows that SetBudgetData also recolours, using a colour looked up from
    /// the row's own value.
    /// </summary>
    [Header("--- Balance ---")]
    public EstimateRowHandler balance;
    public EstimateRowHandler cashFlow;

    /// <summary>
    /// Palette choices, resolved to actual colours through
    /// DataPlaceholderColors.GetColorBasedOnEnum in SetColors.
    /// </summary>
    [Space(5f)]
    public Enums.Colors incomeHeader;
    public Enums.Colors incomeBackground;
    public Enums.Colors incomeListHeader;
    public Enums.Colors incomeListA;
    /// <summary>
    /// Alpha values passed to Utils.Opacity: opacity for headers, backgroundOpacity for panel
    /// backgrounds and opacityInList for list rows. colorAddition goes to each colorizer's
    /// SetListColor together with the list colour.
    /// </summary>
    [Space(5f)]
    public float opacity = 0.75f;
    public float backgroundOpacity = 0.2f;
    public float opacityInList = 0.75f;
    public float colorAddition = 0.5f;

    [Space(5f)]
    public Enums.Colors expensesHeader;
    public Enums.Colors expensesBackground;
    public Enums.Colors expensesListHeader;

    [Space(5f)]
    public Image incomeBackgroundImage;
    public Image incomeHeaderBackgroundImage;
    /// <summary>
    /// Colorizers for the income list groups; SetColors gives each of them the same header colour
    /// and list colour.
    /// </summary>
    public EconomyPostColorizer[] incomeListColorizers;

    [Space(5f)]
    public Image expensesBackgroundImage;
    public Image expensesHeaderBackgroundImage;
    public EconomyPostColorizer[] expensesListColorizers;

    /// <summary>
    /// The backgrounds of the "other" sections reuse the income and expense background colours and
    /// the background opacity.
    /// </summary>
    [Space(5f)]
    public Image otherIncomeBackgroundImage;
    public Image otherExpensesBackgroundImage;

    /// <summary>
    /// Must be called before any other method, because SetPanelData and SetColors use the
    /// references gathered here. If Settings/TimeSetting, Settings/CollapseAll or Header/Estimates
    /// is missing, Transform.Find returns null and the chained call throws a
    /// NullReferenceException.
    /// </summary>
    public void InitializePanel()
    {
        Instance = this;

        Transform settingsObjects = transform.Find("Settings").Find("TimeSetting");
        Image image = transform.Find("Settings").Find("CollapseAll").GetComponent<Image>();
        // The CollapseAll button is only recoloured here; this class attaches no click handler to
        // it.
        image.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.blue;
        hourlyButton = settingsObjects.Find("HourlyTime").GetComponent<Button>();
        // Listeners are added, not replaced, so calling InitializePanel a second time makes each
        // click run SetPanelData twice.
        hourlyButton.onClick.AddListener(() => { SetPanelData(Enums.TimeUnit.Hour); });
        dailyButton = settingsObjects.Find("DailyTime").GetComponent<Button>();
        dailyButton.onClick.AddListener(() => { SetPanelData(Enums.TimeUnit.Day); });

        hourlyButtomImage = hourlyButton.GetComponent<Image>();
        dailyButtomImage = dailyButton.GetComponent<Image>();
        // Both toggles start light gray, and neither is highlighted until SetPanelData runs.
        hourlyButtomImage.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGray;
        dailyButtomImage.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGray;

        Transform estimateObjects = transform.Find("Header").Find("Estimates");
        currentHeader = estimateObjects.Find("TextCurrent").GetComponent<TextMeshProUGUI>();
        previousHeader = estimateObjects.Find("TextPrevious").GetComponent<TextMeshProUGUI>();
        averageHeader = estimateObjects.Find("TextAverage").GetComponent<TextMeshProUGUI>();

        // Colours are applied once here, so later changes to the palette or opacity fields take
        // effect only when SetColors is called again.
        SetColors();
    }

    /// <summary>
    /// LoadPanel and UpdatePanel both redraw all three columns for the stored period, so the chosen
    /// unit survives reopening and refreshing the panel.
    /// </summary>
    public void LoadPanel()
    {
        SetPanelData(currenTimeState);
    }

    public void UpdatePanel()
    {
        SetPanelData(currenTimeState);
    }

    /// <summary>
    /// Switches the panel to a period and redraws it. The unit is stored first so that later
    /// refreshes reuse it. Any value other than Hour is treated as daily, both for the captions and
    /// for the data source.
    /// </summary>
    public void SetPanelData(Enums.TimeUnit time)
    {
        currenTimeState = time;
        currentHeader.text = time == Enums.TimeUnit.Hour ?
            LocalizationManager.GetLocalizedValue("BudgetOverviewPanelUI.cs.key.25")
            : LocalizationManager.GetLocalizedValue("BudgetOverviewPanelUI.cs.key.30");
        previousHeader.text = time == Enums.TimeUnit.Hour ?
            LocalizationManager.GetLocalizedValue("BudgetOverviewPanelUI.cs.key.26")
            : LocalizationManager.GetLocalizedValue("BudgetOverviewPanelUI.cs.key.31");
        averageHeader.text = time == Enums.TimeUnit.Hour ?
            LocalizationManager.GetLocalizedValue("BudgetOverviewPanelUI.cs.key.28")
            : LocalizationManager.GetLocalizedValue("BudgetOverviewPanelUI.cs.key.32");

        // Current figures come from the live Hourly or Daily economy object, while previous and
        // average come from that period's economy state. Each SetBudgetData call fills one column
        // across all rows, so the three calls fill the whole table.
        if (time == Enums.TimeUnit.Hour)
        {
            hourlyButtomImage.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.blue;
            dailyButtomImage.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGray;
            SetBudgetData(Singleton<EconomyController>.Instance.HourlyEconomy, EstimateRowHandler.DataType.current);
            SetBudgetData(Singleton<EconomyController>.Instance.HourlyEconomyState.PreviousEconomy, EstimateRowHandler.DataType.previous);
            SetBudgetData(Singleton<EconomyController>.Instance.HourlyEconomyState.AverageEconomy, EstimateRowHandler.DataType.average);
        }
        else
        {
            hourlyButtomImage.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGray;
            dailyButtomImage.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.blue;
            SetBudgetData(Singleton<EconomyController>.Instance.DailyEconomy, EstimateRowHandler.DataType.current);
            SetBudgetData(Singleton<EconomyController>.Instance.DailyEconomyState.PreviousEconomy, EstimateRowHandler.DataType.previous);
            SetBudgetData(Singleton<EconomyController>.Instance.DailyEconomyState.AverageEconomy, EstimateRowHandler.DataType.average);
        }
    }

    /// <summary>
    /// Resolves each palette enum to a colour, applies the alpha with Utils.Opacity, and pushes the
    /// result to the background images and to each list colorizer. The loops do nothing for empty
    /// arrays, but an unassigned image or a null array throws.
    /// </summary>
    public void SetColors()
    {
        DataPlaceholderColors colors = SingletonNonDestroy<DataPlaceholderColors>.Instance;

        // INCOME
        incomeBackgroundImage.color = Utils.Opacity(colors.GetColorBasedOnEnum((Enums.Colors)incomeBackground), backgroundOpacity);
        incomeHeaderBackgroundImage.color = Utils.Opacity(colors.GetColorBasedOnEnum((Enums.Colors)incomeHeader), opacity);
        for (int i = 0; i < incomeListColorizers.Length; i++)
        {
            incomeListColorizers[i].SetHeaderColor(Utils.Opacity(colors.GetColorBasedOnEnum(incomeListHeader), opacity));
            incomeListColorizers[i].SetListColor(Utils.Opacity(colors.GetColorBasedOnEnum(incomeListA), opacityInList), colorAddition);
        }

        // EXPENSES
        expensesBackgroundImage.color = Utils.Opacity(colors.GetColorBasedOnEnum((Enums.Colors)expensesBackground), backgroundOpacity);
        expensesHeaderBackgroundImage.color = Utils.Opacity(colors.GetColorBasedOnEnum((Enums.Colors)expensesHeader), opacity);
        for (int i = 0; i < expensesListColorizers.Length; i++)
        {
            expensesListColorizers[i].SetHeaderColor(Utils.Opacity(colors.GetColorBasedOnEnum(expensesListHeader), opacity));
            expensesListColorizers[i].SetListColor(Utils.Opacity(colors.GetColorBasedOnEnum(incomeListA), opacityInList), colorAddition);
        }

        // OTHER
        otherIncomeBackgroundImage.color = Utils.Opacity(colors.GetColorBasedOnEnum((Enums.Colors)incomeBackground), backgroundOpacity);
        otherExpensesBackgroundImage.color = Utils.Opacity(colors.GetColorBasedOnEnum((Enums.Colors)expensesBackground), backgroundOpacity);
    }

    /// <summary>
    /// Writes one column of the table from a single Economy snapshot. Each row gets its figure
    /// formatted with the "C0" format string and is placed in the column that dataType selects.
    /// Income values pass through unchanged, expense values are negated, and balance and cash flow
    /// keep their sign.
    /// </summary>
    void SetBudgetData(Economy data, EstimateRowHandler.DataType dataType)
    {
        totalIncome.SetText(Utils.GetCurrencyFormat(data.HourlyIncome, "C0"), dataType);
        totalAircraftIncome.SetText(Utils.GetCurrencyFormat(data.TotalAircraftIncome, "C0"), dataType);
        runwayUsageFees.SetText(Utils.GetCurrencyFormat(data.runwayFees, "C0"), dataType);
        aircraftParkingFees.SetText(Utils.GetCurrencyFormat(data.aircraftParkingFees, "C0"), dataType);
        aircraftHangarRepairFees.SetText(Utils.GetCurrencyFormat(data.aircraftRepairFees, "C0"), dataType);
        aviationFuelSales.SetText(Utils.GetCurrencyFormat(data.aviationFuelSales, "C0"), dataType);
        cateringMealSales.SetText(Utils.GetCurrencyFormat(data.cateringMealSales, "C0"), dataType);
        aircraftCabinCleaningSales.SetText(Utils.GetCurrencyFormat(data.aircraftCabinCleaningSales, "C0"), dataType);
        deicingService.SetText(Utils.GetCurrencyFormat(data.deicingServiceSales, "C0"), dataType);

        totalPassengerIncome.SetText(Utils.GetCurrencyFormat(data.TotalPassengerIncome, "C0"), dataType);
        bathroomFees.SetText(Utils.GetCurrencyFormat(data.bathroomUsage, "C0"), dataType);
        vendingMachineMarkup.SetText(Utils.GetCurrencyFormat(data.vendingMachineSales, "C0"), dataType);
        passengerHandlingFees.SetText(Utils.GetCurrencyFormat(data.passengerHandlingFees, "C0"), dataType);
        baggageHandlingFees.SetText(Utils.GetCurrencyFormat(data.baggageHandlingFees, "C0"), dataType);

        totalParkingIncome.SetText(Utils.GetCurrencyFormat(data.TotalParkingIncome, "C0"), dataType);
        shortTermParking.SetText(Utils.GetCurrencyFormat(data.shortTermParkingFees, "C0"), dataType);
        longTermParking.SetText(Utils.GetCurrencyFormat(data.longTermParkingFees, "C0"), dataType);

        totalFranchiseIncome.SetText(Utils.GetCurrencyFormat(data.TotalFranchiseIncome, "C0"), dataType);
        franchiseRent.SetText(Utils.GetCurrencyFormat(data.franchiseRent, "C0"), dataType);
        foodFranchiseSalesCut.SetText(Utils.GetCurrencyFormat(data.foodFranchiseSales, "C0"), dataType);
        shopFranchiseSalesCut.SetText(Utils.GetCurrencyFormat(data.shopFranchiseSales, "C0"), dataType);

        totalOtherIncome.SetText(Utils.GetCurrencyFormat(data.TotalOtherIncome, "C0"), dataType);
        constructionRefunds.SetText(Utils.GetCurrencyFormat(data.refunds, "C0"), dataType);
        loansTaken.SetText(Utils.GetCurrencyFormat(data.incomeLoan, "C0"), dataType);
        bonuses.SetText(Utils.GetCurrencyFormat(data.bonuses, "C0"), dataType);

        // Negating the cost turns it into a negative display value: for example, an expense of
        // 1200 is formatted from -1200.
        totalExpenses.SetText(Utils.GetCurrencyFormat(-data.HourlyExpenses, "C0"), dataType);

        totalOperationsExpenses.SetText(Utils.GetCurrencyFormat(-data.TotalOperationsExpenses, "C0"), dataType);

        operations.SetText(Utils.GetCurrencyFormat(-data.objectOperations, "C0"), dataType);
        repairs.SetText(Utils.GetCurrencyFormat(-data.objectRepairs, "C0"), dataType);
        wastePickupCosts.SetText(Utils.GetCurrencyFormat(-data.wastePickup, "C0"), dataType);
        contractorCosts.SetText(Utils.GetCurrencyFormat(-data.contractorsCost, "C0"), dataType);

        totalWagesExpenses.SetText(Utils.GetCurrencyFormat(-data.TotalEmployeeExpenses, "C0"), dataType);
        airportStaff.SetText(Utils.GetCurrencyFormat(-data.airportStaffSalaries, "C0"), dataType);
        securityStaff.SetText(Utils.GetCurrencyFormat(-data.securityStaffSalaries, "C0"), dataType);
        rampAgents.SetText(Utils.GetCurrencyFormat(-data.rampAgentSalaries, "C0"), dataType);
        janitors.SetText(Utils.GetCurrencyFormat(-data.janitorSalaries, "C0"), dataType);
        serviceTechnicians.SetText(Utils.GetCurrencyFormat(-data.serviceTechnicianSalaries, "C0"), dataType);
        admin.SetText(Utils.GetCurrencyFormat(-data.adminSalaries, "C0"), dataType);
        executives.SetText(Utils.GetCurrencyFormat(-data.executiveSalaries, "C0"), dataType);

        totalVehiclesOperationExpenses.SetText(Utils.GetCurrencyFormat(-data.TotalServiceVehicleExpenses, "C0"), dataType);
        fuelTrucks.SetText(Utils.GetCurrencyFormat(-data.fuelTrucks, "C0"), dataType);
        serviceTrucks.SetText(Utils.GetCurrencyFormat(-data.serviceTrucks, "C0"), dataType);
        beltLoader.SetText(Utils.GetCurrencyFormat(-data.beltLoaderTrucks, "C0"), dataType);
        pushbackTrucks.SetText(Utils.GetCurrencyFormat(-data.pushbackTrucks, "C0"), dataType);
        stairTrucks.SetText(Utils.GetCurrencyFormat(-data.stairTrucks, "C0"), dataType);
        airsideShuttleBuses.SetText(Utils.GetCurrencyFormat(-data.airsideShuttleBuses, "C0"), dataType);
        serviceCars.SetText(Utils.GetCurrencyFormat(-data.serviceCars, "C0"), dataType);
        cateringTrucks.SetText(Utils.GetCurrencyFormat(-data.cateringTrucks, "C0"), dataType);
        aircraftCabinCleaningTrucks.SetText(Utils.GetCurrencyFormat(-data.aircraftCabinCleaningTrucks, "C0"), dataType);
        deicingTrucks.SetText(Utils.GetCurrencyFormat(-data.deicingTrucks, "C0"), dataType);
        emergencyVehicles.SetText(Utils.GetCurrencyFormat(-data.emergencyVehicles, "C0"), dataType);

        totalAdministrativeExpenses.SetText(Utils.GetCurrencyFormat(-data.TotalAdministrativeCost, "C0"), dataType);
        finesValuesText.SetText(Utils.GetCurrencyFormat(-data.fines, "C0"), dataType);
        loans.SetText(Utils.GetCurrencyFormat(-data.loanInterest, "C0"), dataType);
        taxes.SetText(Utils.GetCurrencyFormat(-data.taxes, "C0"), dataType);

        totalOtherExpenses.SetText(Utils.GetCurrencyFormat(-data.TotalOtherCost, "C0"), dataType);
        construction.SetText(Utils.GetCurrencyFormat(-data.construction, "C0"), dataType);
        procurements.SetText(Utils.GetCurrencyFormat(-data.procurements, "C0"), dataType);
        supplierCost.SetText(Utils.GetCurrencyFormat(-data.TotalSuppliersCost, "C0"), dataType);
        loanPayback.SetText(Utils.GetCurrencyFormat(-data.loanPayback, "C0"), dataType);
        staffTraining.SetText(Utils.GetCurrencyFormat(-data.staffTraining, "C0"), dataType);

        balance.SetText(Utils.GetCurrencyFormat(data.HourlyBalance, "C0"), dataType);
        // The text colour is looked up from the same value and set on the same column as the text,
        // so each of the three balance cells is coloured independently.
        balance.SetColor(SingletonNonDestroy<DataPlaceholderColors>.Instance.GetDarkColorBasedOnValue(data.HourlyBalance), dataType);
        cashFlow.SetText(Utils.GetCurrencyFormat(data.HourlyCashFlow, "C0"), dataType);
        cashFlow.SetColor(SingletonNonDestroy<DataPlaceholderColors>.Instance.GetDarkColorBasedOnValue(data.HourlyCashFlow), dataType);
    }
}
