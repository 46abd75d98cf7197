using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CateringDepotUI : MonoBehaviour, IObjectPanel<CateringDepotController>, IObserverOnActivate, IObserverOnDeactivate
{
    private Func<CateringDepotController> getCateringDepot;

    private TextMeshProUGUI statusValue;

    private TextMeshProUGUI storedFoodText;
    private TextMeshProUGUI storedMealsText;
    private TextMeshProUGUI storedFoodValue;
    private TextMeshProUGUI storedMealsValue;

    private TextMeshProUGUI averageMealPreparationTimeText;
    private TextMeshProUGUI currentOperationalCostText;
    private Slider productionTempoModifierSlider;
    private TextMeshProUGUI productionTempoModifierSliderText;
    private TextMeshProUGUI foodDeliveryStatusText;

    private TextMeshProUGUI cateringFoodSupplierText;

    private DualSlider resupplySliders;
    private TextMeshProUGUI refillAtValueText;
    private TextMeshProUGUI refillMaxValueText;

    private int unitIndex = 0;

    #region UI - PANEL METHODS - INITIALIZING / UPDATING / DISABLING / LOADING
    //  INITIALIZE THE UI TEXT FILEDS COMPONENTS
    public void Initialize()
    {
        // DATA DISPLAYS
        Transform dataDisplayStatus = transform.Find("DataPanel/DataDisplay");
        Transform dataMealsDisplay = transform.Find("MealPreparationDisplay");
        statusValue = dataDisplayStatus.Find("StatusRow/StatusValue").GetComponent<TextMeshProUGUI>();
        storedFoodText = dataMealsDisplay.Find("StoredFood/StoredFoodTextValue").GetComponent<TextMeshProUGUI>();
        storedMealsText = dataMealsDisplay.Find("StoredMeals/StoredMealsTextValue").GetComponent<TextMeshProUGUI>();
        storedFoodValue = dataMealsDisplay.Find("PreparationIcons/StoredFoodAmount").GetComponent<TextMeshProUGUI>();
        storedMealsValue = dataMealsDisplay.Find("PreparationIcons/StoredMealsAmount").GetComponent<TextMeshProUGUI>();


        // MEAL DISPLAYS
        averageMealPreparationTimeText = dataMealsDisplay.Find("AverageMealTime/AverageMealPreparationTimeTextValue").GetComponent<TextMeshProUGUI>();
        currentOperationalCostText = dataMealsDisplay.Find("CurrentCost/CurrentOperationalCostTextValue").GetComponent<TextMeshProUGUI>();
        productionTempoModifierSlider = dataMealsDisplay.Find("ProductionTempoModifierSlider").GetComponent<Slider>();
        productionTempoModifierSliderText = productionTempoModifierSlider.GetComponentInChildren<TextMeshProUGUI>();
        foodDeliveryStatusText = dataDisplayStatus.Find("DepotResupplyStatusText").GetComponent<TextMeshProUGUI>();
        cateringFoodSupplierText = dataDisplayStatus.Find("SupplierRow/SupplierValue").GetComponent<TextMeshProUGUI>();

        // ADD LISTENERS FOR THE UNIQUE FIELDS EDIT LOGIC (SLIDERS ECT...)
        productionTempoModifierSlider.onValueChanged.AddListener(delegate (float value) { SetProductionTempoModifier(value, getCateringDepot.Invoke()); });
        resupplySliders = dataDisplayStatus.GetComponentInChildren<DualSlider>(true);
        refillAtValueText = dataDisplayStatus.Find("RefillAtRow/RefillAtValueText").GetComponent<TextMeshProUGUI>();
        refillMaxValueText = dataDisplayStatus.Find("RefillMaxRow/RefillMaxValueText").GetComponent<TextMeshProUGUI>();
    }

    //  EVENT CALLBACK FOR THE LOAD BUTTONS AND MESSAGES METHOD
    public void NotifyOnActivate()
    {
        LoadButtonsAndMessages(getCateringDepot.Invoke());
    }

    //  EVENT CALLBACK FOR THE LOAD BUTTONS AND MESSAGES METHOD
    public void NotifyOnDeactivate()
    {
        LoadButtonsAndMessages(getCateringDepot.Invoke());
    }

    //  LOAD & EDIT THE UI COMPONENTS WITH THE INFORMATION FROM THE SELECTED CATERING DEPOT
    public void LoadPanel(CateringDepotController cateringDepot)
    {
        //  SET THE CATERING DEPOT IN THE FUNCTION
        getCateringDepot = () => cateringDepot;

        //  SUBSCRIBE THIS UI CLASS TO LISTEN FOR ACTIVATION/DEACTIVATION EVENTS
        cateringDepot.SubscribeToActivate(this);
        cateringDepot.SubscribeToDeactivate(this);

        //  SET THE BUTTONS AND MESSAGES OPTIONS
        LoadButtonsAndMessages(cateringDepot);

        //  DATA DISPLAY
        productionTempoModifierSlider.SetValueWithoutNotify(cateringDepot.ProductionTempo);
        productionTempoModifierSliderText.text = cateringDepot.ProductionTempo.ToString("F0") + "x";
        currentOperationalCostText.text = Utils.GetCurrencyFormat(cateringDepot.OperationsCost, "C0");
        // The values are set without callbacks first, so passing them again with the callbacks
        // changes nothing and no selected depot is written to.
        resupplySliders.SetSliderValues(cateringDepot.RefillAtPercentage, cateringDepot.RefillMaxPercentage, true);
        resupplySliders.SetSliders(cateringDepot.RefillAtPercentage, cateringDepot.RefillMaxPercentage, LeftSliderCallback, RightSliderCallback, 100, 10);
        SetSliderTexts(cateringDepot);

        //  SET THE BASE PANEL OBJECT ACTIVE
        Utils.AttemptEnableDisableGameObject(gameObject, true);
    }

    //  SET THE BUTTON OPTIONS AND MESSAGE DISPLAY FOR THE CURRENT CATERING DEPOT UI
    public void LoadButtonsAndMessages(CateringDepotController cateringDepot)
    {
        // Earlier buttons are cleared first so that repeated loads after activation changes do not
        // stack duplicate buttons.
        ObjectPanelUI.Instance.DestroyAllObjectPanelUIPrefabChildren();
        ObjectPanelUI.Instance.defaultButtonsPanel.Reset();

        // The extra-food button only exists while a supplier is contracted. The contract button
        // opens the review when a supplier exists and otherwise opens the offered contracts.
        bool cotractedSupplier = SingletonNonDestroy<BusinessController>.Instance.CurrentCateringFoodSupplier != null;
        if (cotractedSupplier)
        {
            ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(SingletonNonDestroy<DataPlaceholderColors>.Instance.orange, SingletonNonDestroy<DataPlaceholderUI>.Instance.cateringFoodSupplierIcon, "CateringUIDepot.cs.key.request-extra-food", () => RequestExtraFood(cateringDepot));
        }
        ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue, SingletonNonDestroy<DataPlaceholderUI>.Instance.UIContract, cotractedSupplier ? "FuelDepotUI.cs.key.1" : "FuelDepotUI.cs.key.2", cotractedSupplier ? ReviewContract : OpenContractPanel);
        // Button colour and label follow isActivated at the moment the buttons are built.
        // NotifyOnActivate and NotifyOnDeactivate rebuild them after each change.
        ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(cateringDepot.isActivated ? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed, SingletonNonDestroy<DataPlaceholderUI>.Instance.UIToggle, cateringDepot.isActivated ? "FuelDepotUI.cs.key.3" : "FuelDepotUI.cs.key.4", () => ToggleActivateDeactivate(cateringDepot));
    }

    //  UPDATE THE UI TEXT VALUES WITH THE UP TO DATE DATA FROM THE SELECTED CATERING DEPOT
    public void UpdatePanel()
    {
        //  CHECK IF THE OBJECT EXISTS IN THE WORLD, IF NOT, CALL THE HIDE PANEL METHOD
        if (!ObjectExistsInWorld())
        {
            HidePanel();
            return;
        }

        //  SET THE MULTIPLE CATERING DEPOTS UI IF THE USER HAS MULTIPLE SELECTED
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out CateringDepotController[] cateringDepots))
        {
            SetMultipleSelectionUI();
            return;
        }

        //  SET THE UI TEXTS
        CateringDepotController cateringDepot = getCateringDepot.Invoke();
        statusValue.text = cateringDepot.GetMealProductionStatusMessage();

        UpdateStorageTexts(cateringDepot);
        // The cast truncates toward zero, so 1.9 minutes shows as 1. Values under one minute are
        // prefixed with ">" and use the singular key, from 1 up to below 2 the singular key is
        // used, and 2 or more uses the plural key.
        int preparationInt = (int)cateringDepot.MealPreparationTime;
        if (preparationInt < 1)
        {
            averageMealPreparationTimeText.text = LocalizationManager.GetLocalizedValueVariables("generic.key.minute", new string[1] { ">" + preparationInt });
        }
        else if (preparationInt >= 1 && preparationInt < 2)
        {
            averageMealPreparationTimeText.text = LocalizationManager.GetLocalizedValueVariables("generic.key.minute", new string[1] { preparationInt.ToString() });
        }
        else
        {
            averageMealPreparationTimeText.text = LocalizationManager.GetLocalizedValueVariables("generic.key.minute-plural", new string[1] { preparationInt.ToString() });
        }
        currentOperationalCostText.text = Utils.GetCurrencyFormat(cateringDepot.OperationsCost, "C0");
        
        if(SingletonNonDestroy<BusinessController>.Instance.CurrentCateringFoodSupplier != null)
        {
            cateringFoodSupplierText.text = SingletonNonDestroy<BusinessController>.Instance.CurrentCateringFoodSupplier.businessName;
        }
        else
        {
            cateringFoodSupplierText.text = LocalizationManager.GetLocalizedValue("DeicingFluidDepotUI.cs.key.4");
        }

        if (Singleton<AirportDeliveryController>.Instance.DoesShipmentExistForDeliveryObject(cateringDepot.ReferenceID))
        {
            foodDeliveryStatusText.text = LocalizationManager.GetLocalizedValue("FuelDepotUI.cs.key.9");
        }
        else
        {
            foodDeliveryStatusText.text = LocalizationManager.GetLocalizedValue("FuelDepotUI.cs.key.10");
        }
    }

    private void UpdateStorageTexts(CateringDepotController cateringDepot)
    {
        storedFoodText.text = cateringDepot.StoredFood.ToString("N0") + "/" + cateringDepot.CustomMaxStoredFood;
        storedMealsText.text = cateringDepot.StoredMeals.ToString("N0") + "/" + cateringDepot.MaxStoredMeals.ToString("N0");

        storedFoodValue.text = cateringDepot.StoredFood.ToString("N0") + "/" + cateringDepot.CustomMaxStoredFood;
        storedMealsValue.text = cateringDepot.StoredMeals.ToString("N0") + "/" + cateringDepot.MaxStoredMeals.ToString("N0");
    }

    public void HidePanel()
    {
    }
    #endregion

    #region METHODS FOR ELEMENTS INTERACTION
    public void SetProductionTempoModifier(float value, CateringDepotController cateringDepot)
    {
        //  CHECK IF THE USER IS MULTIPLE SELECTING CATERING DEPOTS
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out CateringDepotController[] cateringDepots))
        {
            //  LOOP THROUGH ALL OF THE CATERING DEPOTS
            for (int i = 0; i < cateringDepots.Length; i++)
            {
                //  SET THE VALUE OF THE DEPOT
                SetSingleProductionTempoModifier(cateringDepots[i], value);
            }
        }
        else
        {
            //  SET THE VALUE OF THE DEPOT
            SetSingleProductionTempoModifier(cateringDepot, value);
        }

        //  FINALLY SET THE SLIDER TEXT AND THE OPERATIONAL COST
        productionTempoModifierSliderText.text = value.ToString("F0") + "x";
        // The cost shown comes from the passed depot even when several depots were changed.
        currentOperationalCostText.text = Utils.GetCurrencyFormat(cateringDepot.OperationsCost, "C0");
    }

    public void SetSingleProductionTempoModifier(CateringDepotController cateringDepot, float value)
    {
        cateringDepot.ProductionTempo = value;
    }

    //  ACTIVATE OR DEACTIVATE A CATERING DEPOT
    public void ToggleActivateDeactivate(CateringDepotController cateringDepot)
    {
        //  SET THE STATUS, IF CURRENTLY ACTIVE DEACTIVE OR VICE VERSA
        bool status = !cateringDepot.isActivated;

        //  CHECK IF MULTIPLE CATERING DEPOTS ARE SELECTED, IF SO UPDATE THE STATUS OF ALL OF THEM
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out CateringDepotController[] cateringDepots))
        {
            for (int i = 0; i < cateringDepots.Length; i++)
            {
                cateringDepots[i].ToggleActivation(status);
            }
            return;
        }
        cateringDepot.ToggleActivation(status);
    }

    //  REQUEST EXTRA FOOD BUTTON 
    private void RequestExtraFood(CateringDepotController cateringDepot)
    {
        SingletonNonDestroy<BusinessController>.Instance.GenerateCateringFoodShipment(cateringDepot, true);
    }

    //  SHOW INFORMATION ABOUT THE CURRENT CATERING FOOD SUPPLIER CONTRACT
    private void ReviewContract()
    {
        Singleton<SelectedContractUI>.Instance.SetContractPanelValues(SingletonNonDestroy<BusinessController>.Instance.CurrentCateringFoodSupplier, true, null);
    }

    //  OPEN THE MANAGMENT_UI OFFERED CONTRACTS TAB
    private void OpenContractPanel()
    {
        //  HIDE THE CURRENT OBJECT PANEL, NECESAARY TO OPEN THE MANAGEMENT PANEL
        ObjectPanelUI.Instance.HidePanel();

        //  FIRST CHECK IF THE MANAGEMENT PANEL HAS BEEN LOADED, IF NOT THEN LOAD IT
        if (!ManagementPanelController.Instance.initialLoadPerformed)
        {
            ManagementPanelController.Instance.LoadPanel(false);
        }

        //  SET THE PROPER PANEL TO DISPLAY
        if (ManagementPanelController.Instance.IsPanelTypeSelected(Enums.ManagementPanelType.Economy, Enums.ManagementSpecificPanelType.OfferedContracts))
        {
            //  IF THE OFFERED CONTRACTS TAB IS ALREADY SELECTED, THEN SIMPLE CLOSE IT
            Singleton<UIController>.Instance.ToggleManagementPanel();
        }
        else
        {
            //  - IF THE MANAGMENT PANEL IS DEFFERENT THEN DISPLAY THE OFFERED CONTRACTS PANEL
            ManagementPanelController.Instance.DisplayManagementPanel(Enums.ManagementPanelType.Economy, Enums.ManagementSpecificPanelType.OfferedContracts);
            Singleton<UIController>.Instance.ToggleManagementPanel(true);
        }
    }

    //  CHECK IF THE SELECTED OBJECT EXISTS IN THE WORLD / EDITOR
    public bool ObjectExistsInWorld()
    {
        // Null is checked first so that ReferenceID is never read from a missing depot. The getter
        // is invoked twice but returns the same captured depot.
        return getCateringDepot.Invoke() != null && Singleton<BuildingController>.Instance.DoesObjectExistByReferenceID(getCateringDepot.Invoke().ReferenceID);
    }

    #endregion

    //DUAL SLIDER METHODS
    #region Dual Slider Methods
    public void LeftSliderCallback(float value)
    {
        //  CHECK IF THE USER IS MULTIPLE SELECTING CATERING DEPOTS
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out CateringDepotController[] cateringDepots))
        {
            //  LOOP THROUGH ALL OF THE CATERING DEPOTS
            for (int i = 0; i < cateringDepots.Length; i++)
            {
                //  SET THE VALUE OF THE DEPOT
                cateringDepots[i].RefillAtPercentage = value;
            }
            SetMultipleSelectionUI();
        }
        else
        {
            getCateringDepot.Invoke().RefillAtPercentage = value;
            SetSliderTexts(getCateringDepot.Invoke());
        }
    }

    public void RightSliderCallback(float value)
    {
        //  CHECK IF THE USER IS MULTIPLE SELECTING CATERING DEPOTS
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out CateringDepotController[] cateringDepots))
        {
            //  LOOP THROUGH ALL OF THE CATERING DEPOTS
            for (int i = 0; i < cateringDepots.Length; i++)
            {
                //  SET THE VALUE OF THE DEPOT
                cateringDepots[i].RefillMaxPercentage = value;
            }
            SetMultipleSelectionUI();
        }
        else
        {
            getCateringDepot.Invoke().RefillMaxPercentage = value;
            SetSliderTexts(getCateringDepot.Invoke());
        }
    }

    private void SetSliderTexts(CateringDepotController cateringDepot)
    {
        // The refill texts have three modes chosen by unitIndex: 0 shows percentages, 1 shows food
        // quantities and 2 shows supplier cost. Any value outside 0 and 1 falls into the cost
        // branch.
        if (unitIndex == 0)
        {
            // "P0" multiplies by 100, so the refill values are read as fractions (0.25 shows as 25
            // %), not as whole percentages.
            refillAtValueText.text = cateringDepot.RefillAtPercentage.ToString("P0");
            refillMaxValueText.text = cateringDepot.RefillMaxPercentage.ToString("P0");
        }
        else if (unitIndex == 1)
        {
            // The lower threshold is scaled by MaxStoredFood, while the upper text shows
            // CustomMaxStoredFood as it stands, so the two rows can be based on different
            // capacities.
            refillAtValueText.text = (cateringDepot.RefillAtPercentage * cateringDepot.MaxStoredFood).ToString("N0");
            refillMaxValueText.text = cateringDepot.CustomMaxStoredFood;
        }
        else
        {
            CateringFoodSupplierModel supplierModel = SingletonNonDestroy<BusinessController>.Instance.CurrentCateringFoodSupplier;
            if (supplierModel != null)
            {
                float cost = supplierModel.CostPerFood;
                // Worked example: RefillMax 0.9, RefillAt 0.3, MaxStoredFood 1000, CostPerFood 2
                // gives 900*2 - 300*2 = 1200, the cost of one refill from the lower threshold up
                // to the upper one. The name holds a currency amount, not a unit count.
                float numOfUnits = (cateringDepot.RefillMaxPercentage * cateringDepot.MaxStoredFood * cost) - (cateringDepot.RefillAtPercentage * cateringDepot.MaxStoredFood * cost);
                refillAtValueText.text = "-";
                refillMaxValueText.text = Utils.GetCurrencyFormat(numOfUnits, "C0");
            }
            else
            {
                // With no contracted supplier there is no cost per food, so both rows show a dash
                // with only the currency symbol of the game's currency culture.
                refillAtValueText.text = "-" + GameSettingManager.CurrencyCulture.NumberFormat.CurrencySymbol;
                refillMaxValueText.text = "-" + GameSettingManager.CurrencyCulture.NumberFormat.CurrencySymbol;
            }
        }
        // Storage texts are refreshed here too because a moved refill slider can change the custom
        // food maximum they display.
        UpdateStorageTexts(cateringDepot);
    }

    public void CycleTextModes()
    {
        // Wraps through 0, 1, 2 and back to 0, keeping unitIndex inside the three modes
        // SetSliderTexts handles.
        unitIndex++;
        unitIndex %= 3;
        SetSliderTexts(getCateringDepot.Invoke());
    }
    #endregion

    #region Misc Helper Methods
    /// <summary>
    /// Only the capacities, taken from the loaded depot, remain visible. The current amounts are
    /// shown as "-" because they differ between depots.
    /// </summary>
    public void SetMultipleSelectionUI()
    {
        CateringDepotController cateringDepot = getCateringDepot.Invoke();
        statusValue.text = "N/A";
        storedFoodText.text = "-" + "/" + cateringDepot.CustomMaxStoredFood;
        storedMealsText.text = "-" + "/" + cateringDepot.MaxStoredMeals;
        storedFoodValue.text = "-" + "/" + cateringDepot.CustomMaxStoredFood;
        storedMealsValue.text = "-" + "/" + cateringDepot.MaxStoredMeals;
    }
    #endregion
}
