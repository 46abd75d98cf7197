/*
 * Drives the object panel for a single fuel depot. LoadPanel stores a getter for the depot,
 * subscribes to its activate and deactivate notifications, creates one container row per main tank
 * and per attached tank ID, and sets the resupply dual slider from the depot's refill percentages.
 * UpdatePanel then refreshes the tank rows and delivery status, reading depot tanks by the same
 * index as the container lists, so those lists must stay in step with the depot. Button handlers
 * and slider callbacks act on every selected depot when several are selected, otherwise on the
 * loaded one. HidePanel turns the attached tank fuel lines back off and destroys the rows.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FuelDepotUI : MonoBehaviour, IObjectPanel<FuelDepotController>, IObserverOnActivate, IObserverOnDeactivate
{
    /// <summary>
    /// Set by LoadPanel to a closure over the loaded depot; it is null before that, so
    /// NotifyOnActivate, UpdatePanel, CycleTextModes or a slider callback invoked earlier throws a
    /// NullReferenceException.
    /// </summary>
    private Func<FuelDepotController> getFuelDepotController;

    public TextMeshProUGUI fuelTypeText;
    public TextMeshProUGUI totalCapacityLitersText;
    public TextMeshProUGUI currentFuelLevelPercentageText;
    public TextMeshProUGUI fuelDeliveryStatusText;
    public TextMeshProUGUI aviationFuelSupplierBusinessNameValue;

    public TextMeshProUGUI refillAtValueText;
    public TextMeshProUGUI refillMaxValueText;

    public DualSlider resupplySliders;

    /// <summary>
    /// Refill text mode: 0 shows percentages, 1 shows volumes, and any other value shows the refill
    /// cost; CycleTextModes steps it modulo 3 and SetMultipleSelectionUI resets it to 0.
    /// </summary>
    private int unitIndex = 0;

    public Transform mainDepotTanksTransform;
    public Transform attachableTanksTansform;

    public List<FuelTankContainerUI> mainFuelTankUIs;
    public List<FuelTankContainerUI> attachableFuelTankUIs;

    public GameObject mainFuelTankContainerPrefab;
    public GameObject attachableFuelTankContainerPrefab;

    /// <summary>
    /// Do initial setup
    /// </summary>
    public void Initialize()
    {
        // Initialize must run before LoadPanel, because LoadPanel and DestroyContainers use these
        // lists.
        mainFuelTankUIs = new List<FuelTankContainerUI>();
        attachableFuelTankUIs = new List<FuelTankContainerUI>();

        // The callbacks resolve the depot through the getter when the slider moves, not now, so
        // they always act on whichever depot LoadPanel loaded most recently.
        resupplySliders.SetSliders(0.1f,
            1.0f,
            (value) => { LeftSliderCallback(value, getFuelDepotController.Invoke()); },
            (value) => { RightSliderCallback(value, getFuelDepotController.Invoke()); },
            20.0f,
            3.0f);

        DestroyContainers();
    }

    /// <summary>
    /// Reload buttons and messages when the depot is activated
    /// </summary>
    public void NotifyOnActivate()
    {
        LoadButtonsAndMessages(getFuelDepotController.Invoke());
    }

    /// <summary>
    /// Reload buttons and messages when the depot is deactivated
    /// </summary>
    public void NotifyOnDeactivate()
    {
        LoadButtonsAndMessages(getFuelDepotController.Invoke());
    }

    /// <summary>
    /// Load the Fuel Depos panel with the information.
    /// </summary>
    /// <param name="fuelDepot"></param>
    public void LoadPanel(FuelDepotController fuelDepot)
    {
        // The lambda captures this call's depot, which replaces any depot loaded earlier for every
        // later getter call.
        getFuelDepotController = () => fuelDepot;

        ObjectPanelUI.Instance.Width = 500.0f;


        // These subscriptions make NotifyOnActivate and NotifyOnDeactivate rebuild the buttons, so
        // the activation button's color and label follow the depot's state.
        fuelDepot.SubscribeToActivate(this);
        fuelDepot.SubscribeToDeactivate(this);

        LoadButtonsAndMessages(fuelDepot);
        // Old rows are destroyed and the lists cleared before new rows are spawned, so repeated
        // loads don't pile up rows.
        DestroyContainers();

        // Exactly one row per main tank, in tank order; UpdatePanel relies on row i matching
        // mainFuelTanks[i].
        for (int i = 0; i < fuelDepot.mainFuelTanks.Count; i++)
        {
            GameObject index = Instantiate(mainFuelTankContainerPrefab, mainDepotTanksTransform);
            mainFuelTankUIs.Add(index.GetComponent<FuelTankContainerUI>());
            index.transform.localScale = Vector3.one;
        }

        // One row per attached reference ID, including tanks not yet built, which UpdatePanel
        // shows grayed out.
        for (int i = 0; i < fuelDepot.attachedFuelTanksReferenceIDs.Count; i++)
        {
            GameObject index = Instantiate(attachableFuelTankContainerPrefab, attachableTanksTansform);
            attachableFuelTankUIs.Add(index.GetComponent<FuelTankContainerUI>());
            index.transform.localScale = Vector3.one;
        }

        //Important to inform to which extent the fuel tanks can be refilled.
        fuelDepot.EnableDisableAttachedFuelTankFuelLines(true);

        // The slider handles start at the depot's stored refill fractions, and the value texts are
        // then written in the current unit mode.
        resupplySliders.SetSliderValues(fuelDepot.RefillAtPercentage, fuelDepot.RefillMaxPercentage, true);

        SetSliderTexts(fuelDepot);
        Utils.AttemptEnableDisableGameObject(gameObject, true);
    }

    /// <summary>
    /// Loads and instantiates all buttons and messages
    /// </summary>
    /// <param name="fuelDepot"></param>
    public void LoadButtonsAndMessages(FuelDepotController fuelDepot)
    {
        // Clearing the panel children and resetting the buttons panel first makes repeated calls
        // (activation notifications, reorder toggling) replace the buttons instead of adding more.
        ObjectPanelUI.Instance.DestroyAllObjectPanelUIPrefabChildren();
        ObjectPanelUI.Instance.defaultButtonsPanel.Reset();

        fuelTypeText.text = LocalizationManager.GetGenericKeyFromEnum(fuelDepot.GetDepotFuelType(), true);
        totalCapacityLitersText.text = fuelDepot.TotalFuelDepotCapacityString;

        //check if we have supplier
        bool supplierExists = SingletonNonDestroy<BusinessController>.Instance.CurrentAviationFuelSupplier != null;

        if (SingletonNonDestroy<BusinessController>.Instance.CurrentAviationFuelSupplier != null)
        {
            aviationFuelSupplierBusinessNameValue.text = SingletonNonDestroy<BusinessController>.Instance.CurrentAviationFuelSupplier.businessName;
        }
        else
        {
            aviationFuelSupplierBusinessNameValue.text = Utils.ColoredSingleText(LocalizationManager.GetLocalizedValue("DeicingFluidDepotUI.cs.key.4"),
                SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed);
        }

        if (supplierExists)
        {
            ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(SingletonNonDestroy<DataPlaceholderColors>.Instance.orange,
                        SingletonNonDestroy<DataPlaceholderUI>.Instance.UIFuel,
                        "FuelDepotUI.cs.key.0",
                        () => { RequestExtraFuel(fuelDepot); },
                        "",
                        "");
        }

        // The reorder button is light red with one label when reorders are disabled and light
        // green with another when they are enabled.
        ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(fuelDepot.DisableReorder ? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen,
                    SingletonNonDestroy<DataPlaceholderUI>.Instance.UILoadIcon,
                    fuelDepot.DisableReorder ? LocalizationManager.GetLocalizedValue("FuelDepotUI.cs.key.12") : LocalizationManager.GetLocalizedValue("FuelDepotUI.cs.key.15"),
                    () =>
                    {
                        EnableDisableReorders(fuelDepot);
                    },
                    "",
                    "");


        ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue,
                    SingletonNonDestroy<DataPlaceholderUI>.Instance.UIContract,
                    supplierExists ? "FuelDepotUI.cs.key.1" : "FuelDepotUI.cs.key.2",
                    supplierExists ? (Action)(() => { ReviewContract(); }) : (() => { OpenContractPanel(); }),
                    "",
                    "");

        // The activation button is light green while the depot is activated and light red
        // otherwise.
        ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(fuelDepot.isActivated ? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed,
                    SingletonNonDestroy<DataPlaceholderUI>.Instance.UIToggle,
                    fuelDepot.isActivated ? "FuelDepotUI.cs.key.3" : "FuelDepotUI.cs.key.4",
                    () =>
                    {
                        ToggleActivateDeactivate(fuelDepot);
                    },
                    "",
                    "");
    }

    /// <summary>
    /// Update the panel
    /// </summary>
    public void UpdatePanel()
    {
        FuelDepotController[] depots;
        // With several depots selected no per-tank rows are shown; the method returns before
        // reading the single depot.
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out depots))
        {
            SetMultipleSelectionUI();
            return;
        }


        FuelDepotController fuelDepot = getFuelDepotController.Invoke();

        SetDeliveryStatusState(fuelDepot);

        for (int i = 0; i < mainFuelTankUIs.Count; i++)
        {
            // Tank numbers start at 1, so row i = 0 is labelled with "1".
            mainFuelTankUIs[i].tankNameText.text = LocalizationManager.GetLocalizedValueVariables("FuelDepotUI.cs.key.14", (i + 1).ToString());
            mainFuelTankUIs[i].fuelLevelSlider.value = fuelDepot.mainFuelTanks[i].GetFuelPercentage();
            mainFuelTankUIs[i].fuelLevelSlider.fillRect.GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
            mainFuelTankUIs[i].fuelLevelSlider.transform.Find("Background").GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
            mainFuelTankUIs[i].totalCapacityLitersText.text = fuelDepot.mainFuelTanks[i].CurrentFuelLevelKString;
            // The "P0" format turns a fraction into a whole percentage, so 0.456 becomes about 46
            // percent.
            mainFuelTankUIs[i].currentFuelLevelPercentageText.text = fuelDepot.mainFuelTanks[i].GetFuelPercentage().ToString("P0");
        }

        currentFuelLevelPercentageText.text = fuelDepot.GetTotalFuelDepotLoadInPercent().ToString("P0");
        for (int i = 0; i < attachableFuelTankUIs.Count; i++)
        {
            // Attached tanks continue the numbering after the main tanks: with 2 main tanks, the
            // first attached tank is numbered 3.
            attachableFuelTankUIs[i].tankNameText.text = LocalizationManager.GetLocalizedValueVariables("FuelDepotUI.cs.key.20", (mainFuelTankUIs.Count + i + 1).ToString()).ToUpper();

            AttachableFuelTankController attachableFTController = Singleton<BuildingController>.Instance.GetObjectByReferenceID<AttachableFuelTankController>(fuelDepot.attachedFuelTanksReferenceIDs[i]);
            // When the reference ID no longer resolves to a controller, the row keeps whatever it
            // showed before.
            if (attachableFTController != null)
            {
                if (attachableFTController.isBuilt)
                {
                    attachableFuelTankUIs[i].fuelLevelSlider.value = attachableFTController.fuelTank.GetFuelPercentage();
                    attachableFuelTankUIs[i].fuelLevelSlider.fillRect.GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
                    attachableFuelTankUIs[i].fuelLevelSlider.transform.Find("Background").GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
                    attachableFuelTankUIs[i].totalCapacityLitersText.text = attachableFTController.fuelTank.CurrentFuelLevelKString;
                    attachableFuelTankUIs[i].currentFuelLevelPercentageText.text = attachableFTController.fuelTank.GetFuelPercentage().ToString("P0");
                }
                else
                {
                    // An unbuilt tank is drawn as an empty dark gray bar with a not-available
                    // capacity text and no percentage.
                    attachableFuelTankUIs[i].fuelLevelSlider.value = 0.0f;
                    attachableFuelTankUIs[i].fuelLevelSlider.fillRect.GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGray;
                    attachableFuelTankUIs[i].fuelLevelSlider.transform.Find("Background").GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGray;
                    attachableFuelTankUIs[i].totalCapacityLitersText.text = LocalizationManager.GetLocalizedValue("generic.key.na");
                    attachableFuelTankUIs[i].currentFuelLevelPercentageText.text = "";
                }
            }
        }
    }

    /// <summary>
    /// Hide the panel
    /// </summary>
    public void HidePanel()
    {
        // This reverses the fuel line display that LoadPanel switched on.
        getFuelDepotController.Invoke().EnableDisableAttachedFuelTankFuelLines(false);
        mainFuelTankUIs.Clear();
        attachableFuelTankUIs.Clear();
        DestroyContainers();
    }

    /// <summary>
    /// Activate or deactivate the depot
    /// </summary>
    /// <param name="fuelDepot"></param>
    public void ToggleActivateDeactivate(FuelDepotController fuelDepot)
    {
        // The target state comes from the clicked depot and is applied to every selected depot, so
        // a mixed selection ends in one state: if the clicked depot is active, all of them are
        // deactivated.
        bool state = !fuelDepot.isActivated;
        FuelDepotController[] depots;
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out depots))
        {
            for (int i = 0; i < depots.Length; i++)
            {
                depots[i].ToggleActivation(state, false, false);
            }
        }
        else
        {
            fuelDepot.ToggleActivation(state, false, false);
        }

    }

    /// <summary>
    /// Request extra fuel
    /// </summary>
    /// <param name="fuelDepot"></param>
    private void RequestExtraFuel(FuelDepotController fuelDepot)
    {
        FuelDepotController[] depots;
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out depots))
        {
            for (int i = 0; i < depots.Length; i++)
            {
                // One shipment is generated per selected depot, each with that depot's own fuel
                // type.
                SingletonNonDestroy<BusinessController>.Instance.GenerateAviationFuelShipment(depots[i], depots[i].GetDepotFuelType(), true);
            }
        }
        else
        {
            SingletonNonDestroy<BusinessController>.Instance.GenerateAviationFuelShipment(fuelDepot, fuelDepot.GetDepotFuelType(), true);
        }
    }

    /// <summary>
    /// Open the Aviation Fuel Supplier Contract
    /// </summary>
    private void ReviewContract()
    {
        Singleton<SelectedContractUI>.Instance.SetContractPanelValues(SingletonNonDestroy<BusinessController>.Instance.CurrentAviationFuelSupplier, true, null);
    }

    /// <summary>
    /// Open the Management Panel
    /// </summary>
    private void OpenContractPanel()
    {
        ObjectPanelUI.Instance.HidePanel();
        // The management panel is loaded once, on first use.
        if (!ManagementPanelController.Instance.initialLoadPerformed)
        {
            ManagementPanelController.Instance.LoadPanel(false);
        }

        // If the offered contracts view is already selected, the management panel toggle gets
        // false; otherwise that view is selected first and the toggle gets true.
        if (ManagementPanelController.Instance.IsPanelTypeSelected(Enums.ManagementPanelType.Economy, Enums.ManagementSpecificPanelType.OfferedContracts))
        {
            Singleton<UIController>.Instance.ToggleManagementPanel(false);
        }
        else
        {
            ManagementPanelController.Instance.DisplayManagementPanel(Enums.ManagementPanelType.Economy, Enums.ManagementSpecificPanelType.OfferedContracts);
            Singleton<UIController>.Instance.ToggleManagementPanel(true);
        }
    }

    /// <summary>
    /// De/Activate Reordering
    /// </summary>
    private void EnableDisableReorders(FuelDepotController depot)
    {
        // As with activation, the clicked depot's flag is inverted and that same value is written
        // to every selected depot.
        bool state = !depot.DisableReorder;

        FuelDepotController[] depots;
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out depots))
        {
            for (int i = 0; i < depots.Length; i++)
            {
                depots[i].DisableReorder = state;
            }
        }
        else
        {
            depot.DisableReorder = state;
        }

        // Refreshing the status locks or unlocks the sliders for the new flag, and rebuilding the
        // buttons updates the reorder button's color and label.
        SetDeliveryStatusState(depot);
        LoadButtonsAndMessages(depot);
    }


    /// <summary>
    /// Set the Delivery Status
    /// </summary>
    private void SetDeliveryStatusState(FuelDepotController fuelDepot)
    {
        // A pending shipment takes precedence over the reorder flag; the sliders stay editable
        // only when there is no pending shipment and reordering is enabled.
        if (Singleton<AirportDeliveryController>.Instance.DoesShipmentExistForDeliveryObject(fuelDepot.ReferenceID))
        {
            fuelDeliveryStatusText.text = LocalizationManager.GetLocalizedValue("FuelDepotUI.cs.key.9");
            resupplySliders.leftSlider.interactable = false;
            resupplySliders.rightSlider.interactable = false;
        }
        else
        {
            if(fuelDepot.DisableReorder)
            {
                fuelDeliveryStatusText.text = LocalizationManager.GetLocalizedValue("FuelDepotUI.cs.key.16");
                resupplySliders.leftSlider.interactable = false;
                resupplySliders.rightSlider.interactable = false;
            }
            else
            {
                fuelDeliveryStatusText.text = LocalizationManager.GetLocalizedValue("FuelDepotUI.cs.key.10");
                resupplySliders.leftSlider.interactable = true;
                resupplySliders.rightSlider.interactable = true;
            }
        }
    }

    /// <summary>
    /// Destroys Fuel Tank Containers
    /// </summary>
    public void DestroyContainers()
    {
        foreach (Transform child in mainDepotTanksTransform)
        {
            // Unity's Destroy takes effect at the end of the frame, so destroying children while
            // iterating the transform does not disturb the loop.
            Destroy(child.gameObject);
        }
        mainFuelTankUIs.Clear();


        foreach (Transform child in attachableTanksTansform)
        {
            Destroy(child.gameObject);
        }
        attachableFuelTankUIs.Clear();
    }

    /// <summary>
    /// Does this object still exist in the world?
    /// </summary>
    /// <returns></returns>
    public bool ObjectExistsInWorld()
    {
        // True only when the getter yields a depot and the building controller still knows its
        // reference ID.
        return getFuelDepotController.Invoke() != null && Singleton<BuildingController>.Instance.DoesObjectExistByReferenceID(getFuelDepotController.Invoke().ReferenceID, false, false);
    }

    /// <summary>
    /// To refill at percentage
    /// </summary>
    /// <param name="value"></param>
    /// <param name="fuelDepotController"></param>
    public void LeftSliderCallback(float value, FuelDepotController fuelDepotController)
    {
        FuelDepotController[] depots;
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out depots))
        {
            for (int i = 0; i < depots.Length; i++)
            {
                // The value goes to every selected depot, but the texts below are computed from
                // the loaded depot only.
                depots[i].RefillAtPercentage = value;
            }
        }
        else
        {
            fuelDepotController.RefillAtPercentage = value;
        }

        SetSliderTexts(fuelDepotController);
    }

    /// <summary>
    /// To refill max cap.
    /// </summary>
    /// <param name="value"></param>
    /// <param name="fuelDepotController"></param>
    public void RightSliderCallback(float value, FuelDepotController fuelDepotController)
    {
        FuelDepotController[] depots;
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out depots))
        {
            for (int i = 0; i < depots.Length; i++)
            {
                depots[i].RefillMaxPercentage = value;
            }
        }
        else
        {
            fuelDepotController.RefillMaxPercentage = value;
        }

        SetSliderTexts(fuelDepotController);
    }

    /// <summary>
    ///  Slider texts
    /// </summary>
    private void SetSliderTexts(FuelDepotController fuelDepot)
    {
        if (unitIndex == 0)
        {
            refillAtValueText.text = fuelDepot.RefillAtPercentage.ToString("P0");
            refillMaxValueText.text = fuelDepot.RefillMaxPercentage.ToString("P0");
        }
        else if (unitIndex == 1)
        {
            // Volume mode multiplies the fraction by total capacity: 0.2 × 50000 gives 10000 for
            // VolumeString.
            refillAtValueText.text = Utils.VolumeString(fuelDepot.RefillAtPercentage * fuelDepot.GetTotalFuelDepotCapacity());
            refillMaxValueText.text = Utils.VolumeString(fuelDepot.RefillMaxPercentage * fuelDepot.GetTotalFuelDepotCapacity());
        }
        else
        {
            AviationFuelSupplierModel fuelSupplier;
            if ((fuelSupplier = SingletonNonDestroy<BusinessController>.Instance.CurrentAviationFuelSupplier) != null)
            {
                // Avgas100LL depots use the supplier's Avgas price per liter; any other fuel type
                // uses the Jet A-1 price.
                float fuelPrice = (fuelDepot.GetDepotFuelType() == Enums.FuelType.Avgas100LL ? fuelSupplier.CostPerLiterAvgas100LL : fuelSupplier.CostPerLiterJetA1);

                // The cost covers filling from the refill-at level up to the refill-max level,
                // (max − at) × capacity × price: (1.0 − 0.2) × 10000 × 2 = 16000, shown in the max
                // text while the at text shows a dash.
                float calculatedCost = fuelDepot.RefillMaxPercentage * fuelDepot.GetTotalFuelDepotCapacity() * fuelPrice -
                    fuelDepot.RefillAtPercentage * fuelDepot.GetTotalFuelDepotCapacity() * fuelPrice;

                refillAtValueText.text = "-";
                refillMaxValueText.text = Utils.GetCurrencyFormat(calculatedCost, "C0");
            }
            else
            {
                // With no supplier there is no price, so both texts show a dash followed by the
                // currency symbol.
                refillAtValueText.text = "-" + GameSettingManager.CurrencyCulture.NumberFormat.CurrencySymbol;
                refillMaxValueText.text = "-" + GameSettingManager.CurrencyCulture.NumberFormat.CurrencySymbol;
            }
        }
    }

    /// <summary>
    /// To change the tank UI text field.
    /// </summary>
    public void CycleTextModes()
    {
        unitIndex++;
        // This cycles the mode 0 → 1 → 2 → 0.
        unitIndex %= 3;

        SetSliderTexts(getFuelDepotController.Invoke());
    }

    /// <summary>
    /// To set multiple selection UI
    /// </summary>
    public void SetMultipleSelectionUI()
    {
        // Under multiple selection the refill texts are forced to percentages for the loaded
        // depot, and the overall texts read N/A.
        unitIndex = 0;
        SetSliderTexts(getFuelDepotController.Invoke());

        fuelTypeText.text = "N/A";
        totalCapacityLitersText.text = "N/A";
        currentFuelLevelPercentageText.text = "N/A";
        DestroyContainers();
    }
}
