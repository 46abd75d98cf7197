/*
 * Object panel for a waste depot that shows its status, stored waste and pickup state, offers a
 * pickup threshold slider, and spawns buttons for requesting a waste pickup and for toggling
 * activation. Initialize must run before LoadPanel because it finds the text fields and wires the
 * slider. LoadPanel stores the depot, subscribes to its activation changes so the buttons are
 * rebuilt, and shows the panel. UpdatePanel refreshes the values on each call and switches to a
 * placeholder view when several depots are selected. Threshold and activation changes apply to
 * every selected depot.
 */
using TMPro;
using UnityEngine;

public class WasteDepotUI : MonoBehaviour, IObjectPanel<WasteDepotController>, IObserverOnActivate, IObserverOnDeactivate
{
    /// <summary>
    /// Returns the depot captured by the last LoadPanel call; the field is null until then, so
    /// invoking it earlier throws.
    /// </summary>
    private System.Func<WasteDepotController> getWasteDepot;
    //Elements
    private TextMeshProUGUI statusValue;
    private TextMeshProUGUI storedWasteValue;
    private TextMeshProUGUI wastePickupStatusText;
    private GenericSlider pickupSliders;
    private TextMeshProUGUI pickupAtValueText;

    #region Initialization
    public void Initialize()
    {
        Transform dataDisplay = transform.Find("DataDisplay");
        statusValue = dataDisplay.Find("StatusRow/StatusValue").GetComponent<TextMeshProUGUI>();
        storedWasteValue = dataDisplay.Find("StorageRow/StorageValueText").GetComponent<TextMeshProUGUI>();
        wastePickupStatusText = dataDisplay.Find("WastePickupStatusText").GetComponent<TextMeshProUGUI>();
        pickupAtValueText = dataDisplay.Find("PickupAtRow/PickupAtValueText").GetComponent<TextMeshProUGUI>();
        pickupSliders = dataDisplay.Find("GenericSlider").GetComponent<GenericSlider>();
        // The callback resolves the depot through getWasteDepot when the slider moves, so it
        // targets whichever depot was loaded most recently rather than the one present at
        // initialization.
        pickupSliders.SetSlider(0.5f, (value) => SetPickupAt(value, getWasteDepot()));
    }

    /// <summary>
    /// Activation and deactivation both rebuild the buttons, so the toggle button's color and label
    /// follow the depot's new state.
    /// </summary>
    public void NotifyOnActivate()
    {
        LoadButtonsAndMessages(getWasteDepot());
    }
    public void NotifyOnDeactivate()
    {
        LoadButtonsAndMessages(getWasteDepot());
    }

    public void LoadPanel(WasteDepotController wasteDepot)
    {
        //Assign function
        getWasteDepot = () => wasteDepot;

        //Subscribe
        wasteDepot.SubscribeToActivate(this);
        wasteDepot.SubscribeToDeactivate(this);

        // Builds the buttons and syncs the slider before the panel object is enabled.
        LoadButtonsAndMessages(wasteDepot);
        Utils.AttemptEnableDisableGameObject(gameObject, true);
    }

    public void LoadButtonsAndMessages(WasteDepotController wasteDepot)
    {
        // Existing child prefabs and default buttons are cleared first, so repeated rebuilds do
        // not stack duplicate buttons.
        ObjectPanelUI.Instance.DestroyAllObjectPanelUIPrefabChildren();
        ObjectPanelUI.Instance.defaultButtonsPanel.Reset();

        //Order waste pickup
        Color orange = SingletonNonDestroy<DataPlaceholderColors>.Instance.orange,
            green = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen,
            red = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;

        DataPlaceholderUI fpu = SingletonNonDestroy<DataPlaceholderUI>.Instance;
        ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(orange, fpu.UITrashIcon, "WasteDepotUI.cs.key.request-waste-pickup", () => RequestWastePickup(wasteDepot));

        //Activation and deactivation
        ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(
            wasteDepot.isActivated ? green : red,
            fpu.UIToggle,
            wasteDepot.isActivated ? "FuelDepotUI.cs.key.3" : "FuelDepotUI.cs.key.4",
            () => ToggleActivateDeactivate(wasteDepot));

        // Syncs the slider to the depot's stored threshold and refreshes its label.
        pickupSliders.SetSliderValue(wasteDepot.PickupAtPercentage);
        SetSliderTexts(wasteDepot);
    }
    #endregion

    #region Update
    public void UpdatePanel()
    {
        if (!ObjectExistsInWorld())
        {
            HidePanel();
        }
        // When several depots are selected, the per-depot values are replaced by the placeholder
        // texts from SetMultipleSelectionUI.
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out WasteDepotController[] _))
        {
            SetMultipleSelectionUI();
        }
        else
        {
            WasteDepotController wasteDepot = getWasteDepot();
            // Storage fill counts as full above 0.9: a value of 0.95 gives the storage-full status
            // on an activated depot and paints the stored amount red.
            float pc = wasteDepot.WasteStoragePercent;
            //Status
            if (wasteDepot.isActivated)
            {
                if (pc > 0.9f)
                {
                    statusValue.text = LocalizationManager.GetLocalizedValue("generic.key.storage-full");
                }
                else
                {
                    statusValue.text = LocalizationManager.GetLocalizedValue("FuelDepotUI.cs.key.5");
                }
            }
            else
            {
                statusValue.text = LocalizationManager.GetLocalizedValue("FuelDepotUI.cs.key.6");
            }
            //Stored Waste
            storedWasteValue.text = wasteDepot.storedWaste.ToString("N0") + "/" + wasteDepot.MaxStoredWaste.ToString("N0");
            // The red color uses the same 0.9 threshold as the status, and it applies even when
            // the depot is deactivated.
            storedWasteValue.color = pc > 0.9f ? SingletonNonDestroy<DataPlaceholderColors>.Instance.red : Color.white;

            //Waste pickup
            bool isPickupShipmentSubmitted = Singleton<AirportDeliveryController>.Instance.DoesShipmentExistForDeliveryObject(wasteDepot.ReferenceID);
            // The pickup text depends only on whether the delivery controller holds a shipment for
            // this depot's ReferenceID.
            wastePickupStatusText.text = isPickupShipmentSubmitted ?
                                         LocalizationManager.GetLocalizedValue("WasteDepotUI.cs.key.3") :
                                         LocalizationManager.GetLocalizedValue("WasteDepotUI.cs.key.4");
        }
    }
    #endregion

    public void HidePanel() { }
    public void ToggleActivateDeactivate(WasteDepotController wasteDepot)
    {
        // The target state comes from the depot passed in and is applied to all selected depots,
        // so a mixed selection ends up in one shared state instead of each depot being flipped.
        bool activateToggle = !wasteDepot.isActivated;
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out WasteDepotController[] multipleSelected))
        {
            for (int i = 0; i < multipleSelected.Length; i++)
            {
                multipleSelected[i].ToggleActivation(activateToggle);
            }
        }
        else
        {
            wasteDepot.ToggleActivation(activateToggle);
        }
    }
    private void RequestWastePickup(WasteDepotController wasteDepot)
    {
        SingletonNonDestroy<BusinessController>.Instance.GenerateWastePickupShipment(wasteDepot, true);
    }

    #region Utils
    public bool ObjectExistsInWorld()
    {
        // Returns false when no depot is loaded; otherwise the building controller decides by
        // ReferenceID.
        if (getWasteDepot() == null) return false;

        return Singleton<BuildingController>.Instance.DoesObjectExistByReferenceID(getWasteDepot().ReferenceID, false);
    }
    public void SetPickupAt(float value, WasteDepotController wasteDepot)
    {
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out WasteDepotController[] multipleSelected))
        {
            for (int i = 0; i < multipleSelected.Length; i++)
            {
                // In a multiple selection, every selected depot receives the same threshold.
                multipleSelected[i].PickupAtPercentage = value;
            }
        }
        else
        {
            wasteDepot.PickupAtPercentage = value;
        }
        // The label reflects the passed depot, which in a multiple selection holds the same value
        // just written.
        SetSliderTexts(wasteDepot);
    }
    private void SetSliderTexts(WasteDepotController wasteDepot)
    {
        // The threshold is rounded by Utils to a 0.05 step and formatted with "P0" as a whole
        // percentage, so 0.65 is shown as about "65%".
        pickupAtValueText.text = Utils.RoundToNearestGivenNumber(wasteDepot.PickupAtPercentage, 0.05f).ToString("P0");
    }
    public void SetMultipleSelectionUI()
    {
        statusValue.text = "N/A";
        // Stored waste is unknown across several depots, so only the loaded depot's capacity is
        // shown.
        storedWasteValue.text = "-/" + getWasteDepot().MaxStoredWaste.ToString("N0");
        wastePickupStatusText.text = LocalizationManager.GetLocalizedValue("WasteDepotUI.cs.key.0");
    }
    #endregion
}
