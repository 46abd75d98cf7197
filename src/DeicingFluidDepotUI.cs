/*
 * Shows and edits one deicing fluid depot in the object panel, or a group of selected depots at
 * once. LoadPanel stores the depot behind a delegate, subscribes to its activation events, builds
 * the buttons and sets up the resupply sliders. UpdatePanel then redraws the levels, the supplier
 * and the delivery state each time it is called. Each action (toggle, extra shipment, slider
 * change) first asks the selection controller whether several depots are selected; if so it
 * applies to all of them, otherwise to the stored one. The slider labels can cycle between
 * percentages, volumes and a cost estimate.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DeicingFluidDepotUI : MonoBehaviour, IObjectPanel<DeicingFluidDepotController>, IObserverOnActivate, IObserverOnDeactivate {
	/// <summary>
	/// Set only in LoadPanel, where it returns the depot passed there. Until then it is null, so
	/// UpdatePanel, the slider callbacks and CycleTextModes must not run before LoadPanel.
	/// </summary>
	private Func<DeicingFluidDepotController> getDeicingFluidDepot;

	public TextMeshProUGUI totalCapacityLitersText;
	public TextMeshProUGUI currentFuelLevelPercentageText;
	public TextMeshProUGUI deicingFluidSupplierBusinessName;

	public TextMeshProUGUI deicingFluidDeliveryStatusText;

	public TextMeshProUGUI refillAtValueText;
	public TextMeshProUGUI refillMaxValueText;

	public DualSlider resupplySliders;

	/// <summary>
	/// Found among the children in Initialize; UpdatePanel and SetMultipleSelectionUI write into
	/// it.
	/// </summary>
	private FuelTankContainerUI mainDeicingFluidTankUI;
	/// <summary>
	/// Label mode for the refill sliders: 0 shows percentages, 1 shows volumes from the depot
	/// capacity, and 2 shows the refill cost. CycleTextModes steps it and SetMultipleSelectionUI
	/// resets it to 0.
	/// </summary>
	private int unitIndex;

	public void Initialize() {
		mainDeicingFluidTankUI = transform.GetComponentInChildren<FuelTankContainerUI>();
		// The left handle feeds RefillAtPercentage and the right handle feeds RefillMaxPercentage,
		// through the two callbacks below.
		resupplySliders.SetSliders(0.1f, 1.0f, (value) => LeftSliderCallback(value), (value) => RightSliderCallback(value), 20.0f, 3.0f);
	}

	public void NotifyOnActivate() {
		LoadButtonsAndMessages(getDeicingFluidDepot());
	}

	public void NotifyOnDeactivate() {
		LoadButtonsAndMessages(getDeicingFluidDepot());
	}

	public void LoadPanel(DeicingFluidDepotController deicingFluidDepot) {
		// The lambda captures this depot, so later calls that take no argument reach the same one.
		this.getDeicingFluidDepot = () => deicingFluidDepot;

		ObjectPanelUI.Instance.Width = 500;

		// Subscribing makes NotifyOnActivate and NotifyOnDeactivate rebuild the buttons whenever
		// this depot is switched on or off, so the toggle button's colour and label follow its
		// state.
		deicingFluidDepot.SubscribeToActivate(this);
		deicingFluidDepot.SubscribeToDeactivate(this);

		LoadButtonsAndMessages(deicingFluidDepot);

		// The sliders are set from the depot's stored values before SetSliderTexts reads those
		// values back for the labels.
		resupplySliders.SetSliderValues(deicingFluidDepot.RefillAtPercentage, deicingFluidDepot.RefillMaxPercentage, true);

		SetSliderTexts(deicingFluidDepot);

		Utils.AttemptEnableDisableGameObject(gameObject, true);
	}

	public void LoadButtonsAndMessages(DeicingFluidDepotController deicingFluidDepot) {
		// Clearing the spawned children and resetting the button panel first keeps each rebuild
		// from stacking a second set of buttons.
		ObjectPanelUI.Instance.DestroyAllObjectPanelUIPrefabChildren();
		ObjectPanelUI.Instance.defaultButtonsPanel.Reset();

		// With a supplier under contract, an extra-fluid request button is added and the contract
		// button reviews that contract. Without one, the contract button opens the offered
		// contracts page instead.
		bool contractExists = SingletonNonDestroy<BusinessController>.Instance.CurrentDeicingFluidSupplier != null;

		if (contractExists) {
			ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(SingletonNonDestroy<DataPlaceholderColors>.Instance.orange, SingletonNonDestroy<DataPlaceholderUI>.Instance.UIFuel, LocalizationManager.GetLocalizedValue("DeicingFluidDepotUI.cs.key.0"), () => RequestExtraDeicingFluid(deicingFluidDepot));
		}

		ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue, SingletonNonDestroy<DataPlaceholderUI>.Instance.UIContract, contractExists ? "FuelDepotUI.cs.key.1" : "FuelDepotUI.cs.key.2", contractExists ? new Action(this.ReviewContract) : new Action(this.OpenContractPanel));
		// The button is green with one label when the depot is activated and red with the other
		// when it is not; clicking it flips the state.
		ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(deicingFluidDepot.isActivated ? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed, SingletonNonDestroy<DataPlaceholderUI>.Instance.UIToggle, deicingFluidDepot.isActivated ? "FuelDepotUI.cs.key.3" : "FuelDepotUI.cs.key.4", () => ToggleActivateDeactivate(deicingFluidDepot));
	}

	public void UpdatePanel() {
		// With several depots selected, the group view is drawn and none of the per-depot figures
		// below are written.
		if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<DeicingFluidDepotController>(out var deicingFluidDepots)) {
			SetMultipleSelectionUI();
			return;
		}

		DeicingFluidDepotController currentDeicingFluidDepot = getDeicingFluidDepot();
		// While a shipment exists for this depot, both sliders are made non-interactable; a later
		// update with no shipment enables them again.
		if (Singleton<AirportDeliveryController>.Instance.DoesShipmentExistForDeliveryObject(currentDeicingFluidDepot.ReferenceID)) {
			deicingFluidDeliveryStatusText.text = LocalizationManager.GetLocalizedValue("FuelDepotUI.cs.key.9");
			resupplySliders.leftSlider.interactable = false;
			resupplySliders.rightSlider.interactable = false;
		} else {
			deicingFluidDeliveryStatusText.text = LocalizationManager.GetLocalizedValue("FuelDepotUI.cs.key.10");
			resupplySliders.leftSlider.interactable = true;
			resupplySliders.rightSlider.interactable = true;
		}

		if (SingletonNonDestroy<BusinessController>.Instance.CurrentDeicingFluidSupplier != null) {
			deicingFluidSupplierBusinessName.text = SingletonNonDestroy<BusinessController>.Instance.CurrentDeicingFluidSupplier.businessName;
		} else {
			deicingFluidSupplierBusinessName.text = LocalizationManager.GetLocalizedValue("DeicingFluidDepotUI.cs.key.4");
		}

		mainDeicingFluidTankUI.tankNameText.text = LocalizationManager.GetLocalizedValue("DeicingFluidDepotUI.cs.key.3");
		// GetDepotLoadInPercent returns a fraction that is used both as the slider value and,
		// formatted with P0, as a whole-percent label, so 0.456 shows as 46 percent.
		mainDeicingFluidTankUI.fuelLevelSlider.value = currentDeicingFluidDepot.GetDepotLoadInPercent();
		mainDeicingFluidTankUI.fuelLevelSlider.fillRect.GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
		mainDeicingFluidTankUI.fuelLevelSlider.transform.Find("Background").GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
		mainDeicingFluidTankUI.totalCapacityLitersText.text = currentDeicingFluidDepot.TotalDepotCapacityString;
		mainDeicingFluidTankUI.currentFuelLevelPercentageText.text = currentDeicingFluidDepot.GetDepotLoadInPercent().ToString("P0");
		totalCapacityLitersText.text = currentDeicingFluidDepot.TotalDepotCapacityString;
		currentFuelLevelPercentageText.text = currentDeicingFluidDepot.CurrentDepotLevelLitersString;
	}

	public void HidePanel() {
	}

	public void ToggleActivateDeactivate(DeicingFluidDepotController deicingFluidDepot) {
		// The new state comes from the clicked depot alone and is applied to every selected depot,
		// so a mixed selection ends in one shared state. For example, if the clicked depot is on,
		// every selected depot is turned off.
		bool status = !deicingFluidDepot.isActivated;

		if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<DeicingFluidDepotController>(out DeicingFluidDepotController[] deicingFluidDepots)) {
			for (int i = 0; i < deicingFluidDepots.Length; i++) {
				deicingFluidDepots[i].ToggleActivation(status, false, false);
			}
		} else {
			deicingFluidDepot.ToggleActivation(status, false, false);
		}
	}

	private void RequestExtraDeicingFluid(DeicingFluidDepotController deicingFluidDepot) {
		// One extra shipment is requested per selected depot.
		if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<DeicingFluidDepotController>(out DeicingFluidDepotController[] deicingFluidDepots)) {
			for (int i = 0; i < deicingFluidDepots.Length; i++) {
				SingletonNonDestroy<BusinessController>.Instance.GenerateDeicingFluidShipment(deicingFluidDepots[i], true);
			}
		} else {
			SingletonNonDestroy<BusinessController>.Instance.GenerateDeicingFluidShipment(deicingFluidDepot, true);
		}
	}

	private void ReviewContract() {
		Singleton<SelectedContractUI>.Instance.SetContractPanelValues(SingletonNonDestroy<BusinessController>.Instance.CurrentDeicingFluidSupplier, true, null);
	}

	private void OpenContractPanel() {
		ObjectPanelUI.Instance.HidePanel();

		// The management panel is loaded on first use, before a page can be chosen in it.
		if (ManagementPanelController.Instance.initialLoadPerformed == false) {
			ManagementPanelController.Instance.LoadPanel(false);
		}

		// If the offered contracts page is already the selected one, the management panel is
		// toggled with false. Otherwise that page is displayed and the panel is toggled with true.
		if (ManagementPanelController.Instance.IsPanelTypeSelected(Enums.ManagementPanelType.Economy, Enums.ManagementSpecificPanelType.OfferedContracts)) {
			Singleton<UIController>.Instance.ToggleManagementPanel(false);
		} else {
			ManagementPanelController.Instance.DisplayManagementPanel(Enums.ManagementPanelType.Economy, Enums.ManagementSpecificPanelType.OfferedContracts);
			Singleton<UIController>.Instance.ToggleManagementPanel(true);
		}
	}

	public bool ObjectExistsInWorld() {
		// True only when a depot has been loaded and the building controller still finds it by its
		// reference ID.
		return getDeicingFluidDepot() != null && Singleton<BuildingController>.Instance.DoesObjectExistByReferenceID(getDeicingFluidDepot().ReferenceID, false, false);
	}

	public void LeftSliderCallback(float value) {
		// Writes the new refill-at fraction to every selected depot, or to the stored one. The
		// labels are then redrawn from the stored depot only.
		if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<DeicingFluidDepotController>(out DeicingFluidDepotController[] deicingFluidDepots)) {
			for (int i = 0; i < deicingFluidDepots.Length; i++) {
				deicingFluidDepots[i].RefillAtPercentage = value;
			}
		} else {
			getDeicingFluidDepot().RefillAtPercentage = value;
		}

		SetSliderTexts(getDeicingFluidDepot());
	}

	public void RightSliderCallback(float value) {
		// Same flow as LeftSliderCallback, but for the refill maximum.
		if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<DeicingFluidDepotController>(out DeicingFluidDepotController[] deicingFluidDepots)) {
			for (int i = 0; i < deicingFluidDepots.Length; i++) {
				deicingFluidDepots[i].RefillMaxPercentage = value;
			}
		} else {
			getDeicingFluidDepot().RefillMaxPercentage = value;
		}

		SetSliderTexts(getDeicingFluidDepot());
	}

	private void SetSliderTexts(DeicingFluidDepotController deicingFluidDepot) {
		if (unitIndex == 0) {
			refillAtValueText.text = deicingFluidDepot.RefillAtPercentage.ToString("P0");
			refillMaxValueText.text = deicingFluidDepot.RefillMaxPercentage.ToString("P0");
		} else if (unitIndex == 1) {
			// The volume is the fraction times depotCapacityLiters; for example, 0.25 of 8000
			// gives 2000 liters passed to VolumeString.
			refillAtValueText.text = Utils.VolumeString(deicingFluidDepot.RefillAtPercentage * deicingFluidDepot.depotCapacityLiters);
			refillMaxValueText.text = Utils.VolumeString(deicingFluidDepot.RefillMaxPercentage * deicingFluidDepot.depotCapacityLiters);
		} else {
			if (SingletonNonDestroy<BusinessController>.Instance.CurrentDeicingFluidSupplier != null) {
				float costPerLiter = SingletonNonDestroy<BusinessController>.Instance.CurrentDeicingFluidSupplier.CostPerLiter;
				// The cost covers the amount between the two thresholds. With a capacity of 10000,
				// refill at 0.1, max 1.0 and a price of 2 per liter, this is 20000 minus 2000,
				// giving 18000. The left label then shows only a dash.
				float totalCost = (deicingFluidDepot.RefillMaxPercentage * deicingFluidDepot.depotCapacityLiters * costPerLiter) - (deicingFluidDepot.RefillAtPercentage * deicingFluidDepot.depotCapacityLiters * costPerLiter);

				refillAtValueText.text = "-";
				refillMaxValueText.text = Utils.GetCurrencyFormat(totalCost, "C0");
			} else {
				// Without a supplier there is no price, so both labels show a dash with the
				// currency symbol.
				refillAtValueText.text = "-" + GameSettingManager.CurrencyCulture.NumberFormat.CurrencySymbol;
				refillMaxValueText.text = "-" + GameSettingManager.CurrencyCulture.NumberFormat.CurrencySymbol;
			}
		}
	}

	public void CycleTextModes() {
		unitIndex++;
		// Wraps after 2, so repeated calls go 0, 1, 2, 0.
		unitIndex %= 3;

		SetSliderTexts(getDeicingFluidDepot());
	}

	public void SetMultipleSelectionUI() {
		// Forces percentage mode, since volumes and cost depend on one depot's capacity. The
		// labels still read the stored depot's thresholds.
		unitIndex = 0;
		SetSliderTexts(getDeicingFluidDepot());

		totalCapacityLitersText.text = "N/A";
		currentFuelLevelPercentageText.text = "N/A";
		mainDeicingFluidTankUI.fuelLevelSlider.value = 0;
		mainDeicingFluidTankUI.currentFuelLevelPercentageText.text = "N/A";
	}
}
