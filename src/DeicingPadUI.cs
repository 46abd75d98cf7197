/*
 * Drives the side panel for one selected deicing pad. Initialize finds the child widgets once;
 * then LoadPanel binds a pad through the getDeicingPad closure, subscribes to its activate and
 * deactivate notifications, and builds messages, buttons, connection lines and sliders.
 * UpdatePanel refreshes the status text and condition. Each user action (type slider,
 * medium-on-large switch, repair, toggle, demolish) writes to every pad of a reported
 * multi-selection of deicing pads, otherwise to the bound pad, and then rebuilds the panel.
 * HidePanel removes the subscriptions and resets the connection lines.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Michsky.UI.ModernUIPack;

public class DeicingPadUI : MonoBehaviour, IObjectPanel<DeicingPadController>, IObserverOnActivate, IObserverOnDeactivate
{
    /// <summary>
    /// Returns the pad bound by LoadPanel; the delegate itself is null until LoadPanel has run, so
    /// every method that invokes it needs LoadPanel first.
    /// </summary>
    private Func<DeicingPadController> getDeicingPad;
    /// <summary>
    /// True only while LoadSliders writes widget values, so the type-slider handler can tell a load
    /// from a user change and skip its on-screen message.
    /// </summary>
    private bool isLoading;

    private TextMeshProUGUI header;
    private TextMeshProUGUI settingsHeader;
    private TextMeshProUGUI statusText;

    private Image autoRepairIcon;
    private HoverToolTip autoRepairHover;
    private GenericConditionSlider conditionSlider;
    private GameObject acceptMediumOnLargeFlights;
    private GenericSliderToggleHandler deicingTypeSlider;
    private SwitchManager acceptMediumOnLargeFlightsSlider;

    /// <summary>
    /// Looks up each widget by its path under this transform and wires the slider and switch
    /// callbacks; it must run before LoadPanel, since later methods use these fields.
    /// Transform.Find returns null for a missing path, so a renamed prefab child shows up here as a
    /// NullReferenceException.
    /// </summary>
    public void Initialize()
    {
        Transform interactionDisplay = this.transform.Find("InteractionDisplay");
        Transform dataDispay = this.transform.Find("DataDisplay");

        // Moves of this slider call ChangeDeicingTyeSliderValue with the slider position as a
        // float.
        deicingTypeSlider = new GenericSliderToggleHandler(interactionDisplay.Find("Sliders/GASlider"), ChangeDeicingTyeSliderValue, false);
        acceptMediumOnLargeFlights = interactionDisplay.Find("Sliders/MediumFlightsSlider").gameObject;
        acceptMediumOnLargeFlightsSlider = acceptMediumOnLargeFlights.transform.Find("StandardSwitch").GetComponent<SwitchManager>();
        acceptMediumOnLargeFlightsSlider.toggleEvent = ChangeMediumOnLargeFlightsSliderValue;

        header = this.transform.Find("HeaderText").GetComponent<TextMeshProUGUI>();
        settingsHeader = interactionDisplay.Find("Header").GetComponent<TextMeshProUGUI>();
        statusText = dataDispay.Find("StatusRow/StatusValueText").GetComponent<TextMeshProUGUI>();
        autoRepairIcon = dataDispay.Find("AutoRepairIcon").GetComponent<Image>();
        autoRepairHover = autoRepairIcon.transform.GetComponent<HoverToolTip>();
        autoRepairHover.headerToDisplay = LocalizationManager.GetLocalizedValue("StandUI.cs.key.2");
        // The condition is shown on a 0 to 1 range, matching the fraction that
        // UpdateConditionSlider formats as a percentage.
        conditionSlider = new GenericConditionSlider(dataDispay.Find("DamagePercentage"), 0, 1, false);
    }
    /// <summary>
    /// Activation and deactivation both rebuild the whole panel for the bound pad and recompute
    /// runway connections, because the runway message, the toggle button and the lines depend on
    /// isActivated.
    /// </summary>
    public void NotifyOnActivate()
    {
        ReloadObjectPanelPrefabChildren(getDeicingPad());

        Singleton<TaxiwayController>.Instance.UpdateAllRunwayConnections();
    }
    public void NotifyOnDeactivate()
    {
        ReloadObjectPanelPrefabChildren(getDeicingPad());

        Singleton<TaxiwayController>.Instance.UpdateAllRunwayConnections();
    }
    public void LoadPanel(DeicingPadController deicingPad)
    {
        // Capturing the pad in a closure lets the callbacks and UpdatePanel reach it later.
        this.getDeicingPad = () => deicingPad;
        // HidePanel removes these subscriptions, so LoadPanel and HidePanel are expected to be
        // called in pairs.
        deicingPad.SubscribeToActivate(this);
        deicingPad.SubscribeToDeactivate(this);

        LoadButtonsAndMessages(deicingPad);
        LoadConnectionLines(deicingPad);
        LoadSliders(deicingPad);

        header.text = LocalizationManager.GetLocalizedValue(deicingPad.staticObjectNameKey);

        // The icon colour follows HasCOO: light green when it is true, very dark gray when false;
        // the second tooltip part below is built from the same HasCOO result.
        autoRepairIcon.color = Singleton<AirportController>.Instance.HasCOO() ? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen : SingletonNonDestroy<DataPlaceholderColors>.Instance.veryDarkGray;
        // RepairAt is formatted with P0, so a threshold of 0.5 appears as 50% in the localized
        // sentence; the two line breaks separate it from the part appended next.
        autoRepairHover.textToDisplay = LocalizationManager.GetLocalizedValueVariables("StandUI.cs.key.0", new string[] { deicingPad.RepairAt.ToString("P0") }) + "\n\n";
        autoRepairHover.textToDisplay += Utils.StringCondition(Singleton<AirportController>.Instance.HasCOO(), LocalizationManager.GetLocalizedValue("StandUI.cs.key.3"), SingletonNonDestroy<DataPlaceholderColors>.Instance.green, SingletonNonDestroy<DataPlaceholderColors>.Instance.red, LocalizationManager.GetLocalizedValue("StandUI.cs.key.1"));

        Utils.AttemptEnableDisableGameObject(this.gameObject, true);

        // UpdatePanel fills the status row and the condition slider, which the loading steps above
        // leave untouched.
        UpdatePanel();
    }
    /// <summary>
    /// Rebuilds the message rows and the three default buttons from scratch; existing children are
    /// cleared first, so calling it again after a change replaces rather than duplicates them.
    /// </summary>
    public void LoadButtonsAndMessages(DeicingPadController deicingPad)
    {
        ObjectPanelUI.Instance.DestroyAllObjectPanelUIPrefabChildren();

        // The runway row has three outcomes: inactive pad (orange), active and connected (light
        // green), active and not connected (light red).
        if (deicingPad.isActivated)
        {
            if (Singleton<AirTrafficController>.Instance.IsDeicingPadConnectedToARunway(deicingPad))
            {
                ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.runway"), LocalizationManager.GetLocalizedValue("generic.key.connected"), SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen);
            }
            else
            {
                // The pad's size key is inserted in lower case into the requirement sentence.
                string requirement = LocalizationManager.GetLocalizedValueVariables("StandUI.cs.key.25", new string[] { LocalizationManager.GetGenericKeyFromEnum(deicingPad.objectSize, true).ToLower() });
                ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.runway"), requirement, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed);
            }
        }
        else
        {
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.runway"), LocalizationManager.GetLocalizedValue("DeicingPadUI.cs.key.0"), SingletonNonDestroy<DataPlaceholderColors>.Instance.orange);
        }

        // This row mirrors the slider mapping: both flags give the any text, GA alone gives
        // general aviation, and every other combination, including neither flag set, falls to
        // commercial.
        if (deicingPad.AcceptGA && deicingPad.AcceptCommercial)
        {
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.deicing-pad-type"), LocalizationManager.GetLocalizedValue("generic.key.any"), SingletonNonDestroy<DataPlaceholderColors>.Instance.veryLightGray);
        }
        else if (deicingPad.AcceptGA)
        {
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.deicing-pad-type"), LocalizationManager.GetLocalizedValue("generic.key.toggle-genaral-aviation"), SingletonNonDestroy<DataPlaceholderColors>.Instance.veryLightGray);
        }
        else
        {
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.deicing-pad-type"), LocalizationManager.GetLocalizedValue("generic.key.commercial"), SingletonNonDestroy<DataPlaceholderColors>.Instance.veryLightGray);
        }

        ObjectPanelUI.Instance.defaultButtonsPanel.Reset();
        ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGray, SingletonNonDestroy<DataPlaceholderUI>.Instance.UIDemolition, "StandUI.cs.key.73", () => ShowDemolishUI(deicingPad), "", "");

        // A positive repair cost selects a different label key and shows the price in C0 currency
        // format; zero or less shows no price.
        float repairCost = deicingPad.RepairCost;
        // After repairing, the callback refreshes the condition slider and rebuilds these buttons,
        // so the label and price reflect the new cost.
        ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue, SingletonNonDestroy<DataPlaceholderUI>.Instance.serviceTechnicanIcon, "StandUI.cs.key.74", repairCost > 0 ? "RunwayUI.cs.key.23" : "StandUI.cs.key.76", () => { RepairHangar(deicingPad); UpdateConditionSlider(deicingPad.Condition); LoadButtonsAndMessages(deicingPad); }, "", repairCost > 0 ? Utils.GetCurrencyFormat(repairCost, "C0").ToString() : "");
        // Green with one key when active, red with another when inactive; either way the click
        // flips the state.
        ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(deicingPad.isActivated ? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed, SingletonNonDestroy<DataPlaceholderUI>.Instance.UIToggle, deicingPad.isActivated ? "StandUI.cs.key.78" : "StandUI.cs.key.79", () => ToggleHangarActivation(deicingPad), "", "");
    }
    private void LoadConnectionLines(DeicingPadController deicingPad)
    {
        // Existing lines are cleared first, so only the bound pad's lines remain.
        Singleton<ConnectionLineController>.Instance.DestroyAllConnectionLines();

        // Load The individually selected one
        LoadSingleConnectionLines(deicingPad);
    }
    /// <summary>
    /// Draws nothing unless AirTrafficController.debugPreferredEntry is set. It collects each
    /// activated runway whose connectedDeicingPads holds a pad with the same ReferenceID, then
    /// draws two lines per match: one to the nearest departure entry in light red and one to the
    /// nearest arrival point in magenta.
    /// </summary>
    public void LoadSingleConnectionLines(DeicingPadController hangar)
    {
        // Added for testing
        if (AirTrafficController.debugPreferredEntry)
        {
            DynamicSimpleArray<PlaceableStructure> runways = Singleton<BuildingController>.Instance.GetDynamicArrayOfSpecificStructureType(Enums.StructureType.Runway);

            List<RunwayModel> runwaysWithMatchingDeicingPads = new List<RunwayModel>();

            for (int i = 0; i < runways.Length; i++)
            {
                if (runways.array[i].isActivated)
                {
                    List<DeicingPadController> deicingPads = (runways.array[i] as RunwayModel).connectedDeicingPads;

                    for (int k = 0; k < deicingPads.Count; k++)
                    {
                        // Pads are matched by ReferenceID, not by object reference.
                        if (deicingPads[k].ReferenceID.Equals(hangar.ReferenceID))
                        {
                            runwaysWithMatchingDeicingPads.Add(runways.array[i] as RunwayModel);
                        }
                    }
                }
            }

            for (int i = 0; i < runwaysWithMatchingDeicingPads.Count; i++)
            {
                // Departure line: the search runs from the pad toward the runway's takeoff
                // position for this pad's size, and the line joins the pad to the point found.
                Singleton<ConnectionLineController>.Instance.SpawnStaticConnectionLine(hangar.transform.position, Singleton<AirTrafficController>.Instance.GetNearestRunwayEntryExit(Enums.RunwayOperationTypes.Departure, hangar.transform.position, runwaysWithMatchingDeicingPads[i].GetTakeoffPositon(hangar.objectSize), Enums.Direction.N, runwaysWithMatchingDeicingPads[i]).worldPosition, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed, 0.5f);
                // Arrival line: the search starts from the runway's own position and direction,
                // and the line again joins the pad to the point found.
                Singleton<ConnectionLineController>.Instance.SpawnStaticConnectionLine(hangar.transform.position, Singleton<AirTrafficController>.Instance.GetNearestRunwayEntryExit(Enums.RunwayOperationTypes.Arrival, runwaysWithMatchingDeicingPads[i].Transform.position, hangar.transform.position, runwaysWithMatchingDeicingPads[i].direction, runwaysWithMatchingDeicingPads[i]).worldPosition, Color.magenta, 0.5f);
            }
        }
    }
    /// <summary>
    /// Sets widget visibility by pad size: the type slider only for Small pads, the medium-on-large
    /// switch only for Large pads, and the settings header for every size but Medium. isLoading
    /// brackets the writes, so any handler they trigger skips the user message.
    /// </summary>
    private void LoadSliders(DeicingPadController deicingPad)
    {
        isLoading = true;

        deicingTypeSlider.ToggleGameObject(deicingPad.objectSize == Enums.ThreeStepScale.Small);
        SetSliderValues(deicingPad);

        Utils.AttemptEnableDisableGameObject(acceptMediumOnLargeFlights, deicingPad.objectSize == Enums.ThreeStepScale.Large);
        acceptMediumOnLargeFlightsSlider.Toggle = deicingPad.acceptMediumOnLarge;

        settingsHeader.enabled = !(deicingPad.objectSize == Enums.ThreeStepScale.Medium);

        isLoading = false;
    }
    /// <summary>
    /// Does nothing while a multi-selection of deicing pads is reported, since the status row
    /// describes a single pad. For one pad the status has three outcomes: active and handling an
    /// aircraft or active and idle (both light green), or inactive (light red).
    /// </summary>
    public void UpdatePanel()
    {
        DeicingPadController deicingPad = getDeicingPad();

        if (deicingPad == null)
            return;

        if (!Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out DeicingPadController[] _))
        {
            if (deicingPad.isActivated)
            {
                if (deicingPad.IsHandlingAircraft)
                {
                    statusText.text = LocalizationManager.GetLocalizedValue("IncidentController.cs.key.0");
                }
                else
                {
                    statusText.text = LocalizationManager.GetLocalizedValue("StandUI.cs.key.79");
                }

                statusText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
            }
            else
            {
                statusText.text = LocalizationManager.GetLocalizedValue("RunwayUI.cs.key.29");
                statusText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
            }

            UpdateConditionSlider(deicingPad.Condition);
            // Slider values are re-synced on every update, so changes made elsewhere show up.
            SetSliderValues(deicingPad);
        }
    }

    private void UpdateConditionSlider(float condition)
    {
        // condition is a 0 to 1 fraction that P0 rounds to a whole percent; for example, 0.837
        // shows as 84%.
        conditionSlider.SetSlider(condition, condition.ToString("P0"));
    }

    /// <summary>
    /// Undoes the LoadPanel subscriptions and resets the connection lines; it relies on
    /// getDeicingPad having been set.
    /// </summary>
    public void HidePanel()
    {
        DeicingPadController deicingPad = getDeicingPad();
        deicingPad.UnsubscribeFromActivate(this);
        deicingPad.UnsubscribeFromDeactivate(this);

        Singleton<ConnectionLineController>.Instance.ResetConnectionLine();
    }
    /// <summary>
    /// Full rebuild used after each change: messages and buttons, lines, slider values and
    /// visibility, then the multi-selection view. That view runs last so it can replace the
    /// single-pad content.
    /// </summary>
    public void ReloadObjectPanelPrefabChildren(DeicingPadController deicingPad)
    {
        LoadButtonsAndMessages(deicingPad);
        LoadConnectionLines(deicingPad);
        SetSliderValues(deicingPad);
        LoadSliders(deicingPad);

        SetMultipleSelectionUI();
    }
    private void ToggleHangarActivation(DeicingPadController deicingPad)
    {
        // The new state comes from the bound pad alone and is applied to every selected pad, so a
        // mixed selection ends uniform; for example, if the bound pad is active, all selected pads
        // are set inactive.
        bool value = !deicingPad.isActivated;

        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out DeicingPadController[] deicingPads))
        {
            for (int i = 0; i < deicingPads.Length; i++)
            {
                deicingPads[i].ToggleActivation(value);
            }
            // After all selected pads are toggled, the multi-selection view is redrawn.
            SetMultipleSelectionUI();
        }
        else
        {
            deicingPad.ToggleActivation(value);
        }
    }
    /// <summary>
    /// Encodes the two accept flags into three slider positions: 0 for both, 1 for GA only, 2
    /// otherwise (commercial only or neither). The handle image is then chosen from the resulting
    /// position.
    /// </summary>
    public void SetSliderValues(DeicingPadController deicingPad)
    {
        if (deicingPad.AcceptCommercial && deicingPad.AcceptGA)
        {
            deicingTypeSlider.Value = (0);
        }
        else if (deicingPad.AcceptGA)
        {
            deicingTypeSlider.Value = (1);
        }
        else
        {
            deicingTypeSlider.Value = (2);
        }
        deicingTypeSlider.SetHandleImage(SingletonNonDestroy<DataPlaceholderUI>.Instance.GetRunwayOperationSprite(deicingTypeSlider.Value));

        acceptMediumOnLargeFlightsSlider.ToggleNoInvoke = deicingPad.acceptMediumOnLarge;
    }
    /// <summary>
    /// Repairs every selected pad under a multi-selection, otherwise only the bound pad.
    /// </summary>
    private void RepairHangar(DeicingPadController deicingPad)
    {
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out DeicingPadController[] deicingPads))
        {
            for (int i = 0; i < deicingPads.Length; i++)
            {
                deicingPads[i].RepairDeicingPad();
            }
        }
        else
        {
            deicingPad.RepairDeicingPad();
        }
    }
    /// <summary>
    /// The checks run in order: a pad handling an aircraft is refused first, then an active pad.
    /// Only an inactive, idle pad gets the confirmation question, whose answer is passed to
    /// DemolishHangar.
    /// </summary>
    private void ShowDemolishUI(DeicingPadController deicingPad)
    {
        if (deicingPad.IsHandlingAircraft)
        {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("StandUI.cs.key.114"), false);
        }
        else if (deicingPad.isActivated)
        {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("StandUI.cs.key.115"), false);
        }
        else
        {
            DialogPanel.Instance.ShowQuestionPanel(DemolishHangar, LocalizationManager.GetLocalizedValue("StandUI.cs.key.116"));
        }
    }
    /// <summary>
    /// Receives the answer from the question panel; false leaves everything in place. Under a
    /// multi-selection every selected pad is demolished, not just the bound one.
    /// </summary>
    private void DemolishHangar(bool value)
    {
        if (!value)
            return;

        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out DeicingPadController[] deicingPads))
        {
            for (int i = 0; i < deicingPads.Length; i++)
            {
                Singleton<DemolitionController>.Instance.DemolishSinglePlaceableObject(deicingPads[i]);
                ObjectPanelUI.Instance.HidePanel();
            }
        }
        else
        {
            if (value)
            {
                Singleton<DemolitionController>.Instance.DemolishSinglePlaceableObject(getDeicingPad());
                ObjectPanelUI.Instance.HidePanel();
            }
        }
    }

    // Event handlers
    private void ChangeDeicingTyeSliderValue(float value)
    {
        // Decodes the slider position back into flags: 0 sets both, 1 GA only, 2 commercial only;
        // for example, 2 gives AcceptGA false and AcceptCommercial true. The cast truncates toward
        // zero, so a fractional position such as 1.7 acts as 1.
        DeicingPadController deicingPad = getDeicingPad();
        int intValue = (int)value;

        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out DeicingPadController[] deicingPads))
        {
            for (int i = 0; i < deicingPads.Length; i++)
            {
                deicingPads[i].AcceptGA = (intValue == 0 || intValue == 1);
                deicingPads[i].AcceptCommercial = (intValue == 0 || intValue == 2);
            }
        }
        else
        {
            deicingPad.AcceptGA = (intValue == 0 || intValue == 1);
            deicingPad.AcceptCommercial = (intValue == 0 || intValue == 2);
        }

        // The message is skipped while isLoading is set, so slider writes made during LoadSliders
        // stay silent.
        if (!isLoading)
        {
            string message;
            if (intValue == 0)
            {
                message = LocalizationManager.GetLocalizedValue("generic.key.any");
            }
            else if (intValue == 1)
            {
                message = LocalizationManager.GetLocalizedValue("generic.key.toggle-genaral-aviation");
            }
            else
            {
                message = LocalizationManager.GetLocalizedValue("generic.key.toggle-commercial-flights");
            }

            GameMessagePanelUI.Instance.ShowTextMiddle(message, Color.white, true);
        }

        // Rebuilding refreshes the type message row, which reads the flags just written.
        ReloadObjectPanelPrefabChildren(deicingPad);
    }
    private void ChangeMediumOnLargeFlightsSliderValue(bool value)
    {
        // Applies the switch to every selected pad or to the bound pad, then rebuilds so the panel
        // shows the new value.
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out DeicingPadController[] deicingPads))
        {
            for (int i = 0; i < deicingPads.Length; i++)
            {
                deicingPads[i].acceptMediumOnLarge = value;
            }
        }
        else
        {
            getDeicingPad().acceptMediumOnLarge = value;
        }

        ReloadObjectPanelPrefabChildren(getDeicingPad());
    }
    public bool ObjectExistsInWorld()
    {
        // The null check short-circuits, so the building lookup runs only when a pad is bound; a
        // pad no longer in the world fails the ReferenceID lookup.
        return getDeicingPad() != null && Singleton<BuildingController>.Instance.DoesObjectExistByReferenceID(getDeicingPad().ReferenceID);
    }
    public void SetMultipleSelectionUI()
    {
        // Applies only when a multi-selection of deicing pads is reported. It clears the
        // single-pad messages and buttons and draws lines for each selected pad, still subject to
        // the debug flag. The condition slider is set to 0 with N/A, since one condition cannot
        // stand for many pads.
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out DeicingPadController[] deicingPads))
        {
            ObjectPanelUI.Instance.DestroyAllObjectPanelUIPrefabChildren();

            Singleton<ConnectionLineController>.Instance.DestroyAllConnectionLines();
            for (int i = 0; i < deicingPads.Length; i++)
            {
                LoadSingleConnectionLines(deicingPads[i]);
            }

            conditionSlider.SetSlider(0, "N/A");
        }
    }
}
