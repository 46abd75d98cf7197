/*
 * Drives the side panel for a selected hangar. LoadPanel binds the panel to one hangar through the
 * getHangar closure, subscribes to its activation events, and builds message rows, buttons, debug
 * route lines, the type slider, the medium-on-large switch and the airline dropdown. UpdatePanel
 * refreshes the status and rebuilds the rows on later calls. Each control handler writes to every
 * hangar in a multiple selection, or otherwise to the bound hangar, then rebuilds what changed.
 * Initialize must run before LoadPanel, and HidePanel undoes the roof change and the subscriptions
 * that LoadPanel made.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Michsky.UI.ModernUIPack;

public class HangarUI : MonoBehaviour, IObjectPanel<HangarController>, IObserverOnActivate, IObserverOnDeactivate
{
    /// <summary>
    /// Set by LoadPanel to return the hangar it was given. Methods that invoke it before any
    /// LoadPanel call hit a null delegate.
    /// </summary>
    Func<HangarController> getHangar;
    /// <summary>
    /// True only while LoadSliders sets the controls. If the type slider's callback fires during
    /// that setup, ChangeHangarTypeSliderValue skips its on-screen message.
    /// </summary>
    bool isLoading = false;

    TextMeshProUGUI header;
    TextMeshProUGUI statusText;

    GameObject settingsText;

    /// <summary>
    /// Resolves child objects by path under this panel. Transform.Find returns null for a path that
    /// is missing from the hierarchy, so the chained GetComponent or Find call then throws.
    /// </summary>
    public void Initialize()
    {
        //Settings Panel
        Transform interactionDisplay = transform.Find("InteractionDisplay");
        Transform dataDisplay = transform.Find("DataDisplay");

        // Moving the type slider calls ChangeHangarTypeSliderValue, and flipping the switch calls
        // ChangeMediumOnLargeFlightsSliderValue.
        hangarTypeSlider = new GenericSliderToggleHandler(interactionDisplay.Find("Sliders/GASlider"), ChangeHangarTypeSliderValue, false);
        acceptMediumOnLargeFlightsSlider = interactionDisplay.Find("Sliders/MediumFlightsSlider/StandardSwitch").GetComponent<SwitchManager>();
        acceptMediumOnLargeFlightsSlider.toggleEvent = ChangeMediumOnLargeFlightsSliderValue;

        airlineDropdown = interactionDisplay.Find("AirlineDropdown").GetComponent<TMP_Dropdown>();

        //Data Panels
        header = transform.Find("HeaderText").GetComponent<TextMeshProUGUI>();
        statusText = dataDisplay.Find("StatusRow/StatusValueText").GetComponent<TextMeshProUGUI>();
        settingsText = interactionDisplay.Find("Header").gameObject;

        autoRepairIcon = dataDisplay.Find("AutoRepairIcon").GetComponent<Image>();
        autoRepairHover = autoRepairIcon.transform.GetComponent<HoverToolTip>();
        // Only the tooltip header is fixed here; LoadPanel fills in the body for each hangar.
        autoRepairHover.headerToDisplay = LocalizationManager.GetLocalizedValue("StandUI.cs.key.2");

        // The range is 0 to 1, matching hangar.Condition, which UpdateConditionSlider labels with
        // P0 (0.85 shows as 85 percent).
        conditionSlider = new GenericConditionSlider(dataDisplay.Find("DamagePercentage"), 0, 1, false);
    }

    Image autoRepairIcon;
    HoverToolTip autoRepairHover;
    GenericConditionSlider conditionSlider;

    GenericSliderToggleHandler hangarTypeSlider;
    SwitchManager acceptMediumOnLargeFlightsSlider;
    TMP_Dropdown airlineDropdown;

    /// <summary>
    /// Activation state feeds the runway message, the toggle button colour and the status, so the
    /// panel is rebuilt and runway connections are recomputed.
    /// </summary>
    public void NotifyOnActivate()
    {
        ReloadObjectPanelPrefabChildren(getHangar());

        Singleton<TaxiwayController>.Instance.UpdateAllRunwayConnections();
    }

    /// <summary>
    /// Mirrors NotifyOnActivate for the opposite transition.
    /// </summary>
    public void NotifyOnDeactivate()
    {
        ReloadObjectPanelPrefabChildren(getHangar());

        Singleton<TaxiwayController>.Instance.UpdateAllRunwayConnections();
    }

    public void LoadPanel(HangarController hangar)
    {
        // Every later handler reads the hangar through this closure, not through a parameter.
        getHangar = () => hangar;

        hangar.ToggleRoof(false);
        // The subscriptions stay in place until HidePanel removes them, so notifications reach
        // this panel only while it is bound.
        hangar.SubscribeToActivate(this);
        hangar.SubscribeToDeactivate(this);

        LoadButtonsAndMessages(hangar);
        LoadConnectionLines(hangar);
        LoadSliders(hangar);
        LoadAirlineDropdown(hangar);

        // The settings header is shown only for small hangars, which are also the only ones with
        // the type slider.
        Utils.AttemptEnableDisableGameObject(settingsText, hangar.objectSize == Enums.ThreeStepScale.Small);
        header.text = LocalizationManager.GetLocalizedValue(hangar.staticObjectNameKey);

        // Green means the auto-repair condition from HasCOO is met; dark gray means it is not.
        autoRepairIcon.color = Singleton<AirportController>.Instance.HasCOO() ? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen : SingletonNonDestroy<DataPlaceholderColors>.Instance.veryDarkGray;
        // RepairAt is formatted as a whole percent, so 0.5 becomes 50 percent. Two newlines then
        // separate it from the coloured status line that follows.
        autoRepairHover.textToDisplay = LocalizationManager.GetLocalizedValueVariables("StandUI.cs.key.0", new string[1] { hangar.RepairAt.ToString("P0") }) + "\n\n";
        autoRepairHover.textToDisplay += Utils.StringCondition(Singleton<AirportController>.Instance.HasCOO(), LocalizationManager.GetLocalizedValue("StandUI.cs.key.3"), SingletonNonDestroy<DataPlaceholderColors>.Instance.green, SingletonNonDestroy<DataPlaceholderColors>.Instance.red, LocalizationManager.GetLocalizedValue("StandUI.cs.key.1"));

        Utils.AttemptEnableDisableGameObject(gameObject, true);

        UpdatePanel();
    }

    /// <summary>
    /// Destroys every spawned row and respawns them in a fixed order: runway, hangar type, current
    /// operation, terminal, then buttons. UpdatePanel calls this on every refresh, so the rows
    /// always reflect the current state.
    /// </summary>
    public void LoadButtonsAndMessages(HangarController hangar) 
    {
        ObjectPanelUI.Instance.DestroyAllObjectPanelUIPrefabChildren();

        // Messages

        if (hangar.isActivated)
        {
            // Connectivity is checked only for activated hangars; an inactive hangar always gets
            // the orange message.
            if (Singleton<AirTrafficController>.Instance.IsHangarConnectedToARunway(hangar))
            {
                ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.runway"),
                    LocalizationManager.GetLocalizedValue("generic.key.connected"), SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen);
            }
            else
            {
                string use_runway = LocalizationManager.GetLocalizedValueVariables("StandUI.cs.key.25", new string[] { LocalizationManager.GetGenericKeyFromEnum(hangar.objectSize).ToLower() });
                ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.runway"), use_runway, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed);
            }
        }
        else
        {
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.runway"),
                LocalizationManager.GetLocalizedValue("HangarUI.cs.key.0"), SingletonNonDestroy<DataPlaceholderColors>.Instance.orange);
        }

        // Both flags set shows "any" and GA alone shows general aviation. Every other case,
        // including neither flag set, shows commercial.
        if (hangar.AcceptGA && hangar.AcceptCommercial)
        {
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.hangar-type"),
                LocalizationManager.GetLocalizedValue("generic.key.any"), SingletonNonDestroy<DataPlaceholderColors>.Instance.veryLightGray);
        }
        else if (hangar.AcceptGA)
        {
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.hangar-type"),
                 LocalizationManager.GetLocalizedValue("generic.key.toggle-genaral-aviation"), SingletonNonDestroy<DataPlaceholderColors>.Instance.veryLightGray);
        }
        else
        {
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.hangar-type"),
                LocalizationManager.GetLocalizedValue("generic.key.commercial"), SingletonNonDestroy<DataPlaceholderColors>.Instance.veryLightGray);
        }

        // Repairing takes precedence over dismantling. The argument passed to
        // GetTimeUntilOperationCompletionString differs between the two cases.
        if (hangar.IsRepairingAircraft)
        {
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("HangarUI.cs.key.5"),
                LocalizationManager.GetLocalizedValueVariables("HangarUI.cs.key.6", new string[] { hangar.GetTimeUntilOperationCompletionString(false) }), SingletonNonDestroy<DataPlaceholderColors>.Instance.veryLightGray);
        }
        else if (hangar.IsDismantlingAircraft)
        {
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("HangarUI.cs.key.8"),
                LocalizationManager.GetLocalizedValueVariables("HangarUI.cs.key.9", new string[] { hangar.GetTimeUntilOperationCompletionString(true) }), SingletonNonDestroy<DataPlaceholderColors>.Instance.orange);
        }

        // Terminal Number
        if (AreaManager<TerminalArea>.AreaCount > 0)
        {
            int hangarTerminalNumber = hangar.TerminalNumber;
            // A terminal number of 0 gets its own message, gray for small hangars and orange
            // otherwise. Any other number is appended to the label text, so 3 gives the label
            // followed by 3.
            if (hangarTerminalNumber == 0)
            {
                ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("buildbuttons-panel.key.terminal-header"),
               LocalizationManager.GetLocalizedValue("StandUI.cs.key.11"), hangar.objectSize == Enums.ThreeStepScale.Small ? SingletonNonDestroy<DataPlaceholderColors>.Instance.veryLightGray : SingletonNonDestroy<DataPlaceholderColors>.Instance.orange);
            }
            else
            {
                ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("buildbuttons-panel.key.terminal-header"),
                   LocalizationManager.GetLocalizedValue("StandUI.cs.key.12") + hangarTerminalNumber, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen);
            }
        }

        // Buttons
        ObjectPanelUI.Instance.defaultButtonsPanel.Reset();

        // The dismiss button appears only while an aircraft is being handled.
        if (hangar.IsHandlingAircraft)
        {
            ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen,
                SingletonNonDestroy<DataPlaceholderUI>.Instance.UIDismissAircraft, "StandUI.cs.key.70", "StandUI.cs.key.71", () => DismissAircraft(hangar));
        }

        ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGray, SingletonNonDestroy<DataPlaceholderUI>.Instance.UIDemolition, "StandUI.cs.key.73", () => ShowDemolishUI(hangar));

        float repairCost = hangar.RepairCost;
        // With a positive cost, the button shows the currency-formatted cost. The callback
        // repairs, updates the condition bar and rebuilds this row set so the cost label
        // refreshes.
        ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue, SingletonNonDestroy<DataPlaceholderUI>.Instance.serviceTechnicanIcon,
            "StandUI.cs.key.74", repairCost > 0 ? "RunwayUI.cs.key.23" : "StandUI.cs.key.76", () => {
                RepairHangar(hangar);
                UpdateConditionSlider(hangar.Condition);
                LoadButtonsAndMessages(hangar); }, "", repairCost > 0 ? Utils.GetCurrencyFormat( repairCost, "C0").ToString() : "");

        // The colour and label follow the current activation state: green when active and red when
        // inactive.
        ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(hangar.isActivated ? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed,
              SingletonNonDestroy<DataPlaceholderUI>.Instance.UIToggle, hangar.isActivated ? "StandUI.cs.key.78" : "StandUI.cs.key.79", () => ToggleHangarActivation(hangar));
    }

    private void LoadConnectionLines(HangarController hangar)
    {
        // Clears the existing lines first so lines from a previously shown hangar do not remain.
        Singleton<ConnectionLineController>.Instance.DestroyAllConnectionLines();

        LoadSingleConnectionLines(hangar);
    }

    /// <summary>
    /// Draws nothing unless the debug flag is on. Otherwise it finds every activated runway whose
    /// connectedHangars contains this hangar's ReferenceID, then draws a red departure line and a
    /// magenta arrival line to each of those runways.
    /// </summary>
    public void LoadSingleConnectionLines(HangarController hangar)
    {
        // Show preferred entry routes
        if (AirTrafficController.debugPreferredEntry)
        {
            // Find all connected runways
            DynamicSimpleArray<PlaceableStructure> runways = Singleton<BuildingController>.Instance.GetDynamicArrayOfSpecificStructureType(Enums.StructureType.Runway);
            List<RunwayModel> connectedRunways = new List<RunwayModel>();

            for (int i = 0; i < runways.Length; i++)
            {
                if (runways.array[i].isActivated)
                {
                    List<HangarController> connected = (runways.array[i] as RunwayModel).connectedHangars;
                    for (int j = 0; j < connected.Count; j++)
                    {
                        if (connected[j].ReferenceID.Equals(hangar.ReferenceID))
                            connectedRunways.Add(runways.array[i] as RunwayModel);
                    }
                }
            }

            for (int i = 0; i < connectedRunways.Count; i++)
            {
                // The departure target is the entry or exit nearest the runway's takeoff position
                // for this hangar size, searched from the hangar's position.
                Singleton<ConnectionLineController>.Instance.SpawnStaticConnectionLine(
                    hangar.transform.position,
                    Singleton<AirTrafficController>.Instance.GetNearestRunwayEntryExit(Enums.RunwayOperationTypes.Departure, hangar.transform.position, connectedRunways[i].GetTakeoffPositon(hangar.objectSize, true), Enums.Direction.N, connectedRunways[i]).worldPosition,
                    SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed,
                    0.5f);

                // The arrival target is searched from the runway's own position and direction
                // toward the hangar.
                Singleton<ConnectionLineController>.Instance.SpawnStaticConnectionLine(
                    hangar.transform.position,
                    Singleton<AirTrafficController>.Instance.GetNearestRunwayEntryExit(Enums.RunwayOperationTypes.Arrival, connectedRunways[i].Transform.position, hangar.transform.position, connectedRunways[i].direction, connectedRunways[i]).worldPosition,
                    Color.magenta,
                    0.5f);
            }
        }
    }

    /// <summary>
    /// The type slider is shown only for small hangars and the medium-on-large switch only for
    /// large ones; a medium hangar shows neither.
    /// </summary>
    private void LoadSliders(HangarController hangar)
    {
        isLoading = true;

        hangarTypeSlider.ToggleGameObject(hangar.objectSize == Enums.ThreeStepScale.Small);
        SetSliderValues(hangar);
        Utils.AttemptEnableDisableGameObject(acceptMediumOnLargeFlightsSlider.transform.parent.gameObject, hangar.objectSize == Enums.ThreeStepScale.Large);
        acceptMediumOnLargeFlightsSlider.Toggle = hangar.acceptMediumOnLarge;

        isLoading = false;
    }

    private void LoadAirlineDropdown(HangarController hangar)
    {
        // Hangars that accept general aviation hide the dropdown, including those that accept both
        // kinds.
        if (hangar.acceptGA)
        {
            Utils.AttemptEnableDisableGameObject(airlineDropdown.gameObject, false);
            return;
        }

        Utils.AttemptEnableDisableGameObject(airlineDropdown.gameObject, true);

        airlineDropdown.ClearOptions();
        // Old listeners are removed before a new one is added, so repeated loads do not stack
        // SetAirlineHangar calls.
        airlineDropdown.onValueChanged.RemoveAllListeners();

        // Option 0 is the localized "any airline" entry. Each later option starts out holding an
        // airline reference ID, which the loop below swaps for the display name.
        List<string> options = new List<string>() { LocalizationManager.GetLocalizedValue("StandUI.cs.key.4") };

        List<AirlineModel> airlines = SingletonNonDestroy<BusinessController>.Instance.GetArrayOfActiveBusinessesByType<AirlineModel>();
        for (int i = 0; i < airlines.Count; i++) 
        {
            options.Add(airlines[i].referenceID);
        }

        airlineDropdown.AddOptions(options);
        airlineDropdown.onValueChanged.AddListener((int value) => SetAirlineHangar(value));

        bool isFound = false;
        for (int i = 1; i < airlineDropdown.options.Count; i++)
        {
            // Options are changed in place. SetAirlineHangar later maps the displayed name back to
            // a reference ID, so the text must end up as the business name.
            int index = i; // Store the index locally
            var option = airlineDropdown.options[index];
            AirlineModel airline = SingletonNonDestroy<BusinessController>.Instance.GetBusinessModelByReferenceID<AirlineModel>(option.text);
            option.text = airline.businessName;
            option.image = airline.BusinessLogo;

            // An empty acceptOnlyAirline never matches, so the selection falls back to option 0.
            if (!string.IsNullOrEmpty(hangar.acceptOnlyAirline) && hangar.acceptOnlyAirline.Equals(airline.referenceID))
            {
                airlineDropdown.value = index;
                airlineDropdown.captionText.text = option.text;
                airlineDropdown.captionImage.sprite = option.image;
                airlineDropdown.itemImage.preserveAspect = true;
                airlineDropdown.captionImage.preserveAspect = true;

                isFound = true;
            }

            // On the last option, if no airline matched, the caption resets to the "any" entry.
            // With no active airlines the loop never runs.
            if (i == airlineDropdown.options.Count - 1 && !isFound)
            {
                airlineDropdown.value = 0;
                airlineDropdown.captionText.text = options[0];
            }
        }
        
    }

    public void UpdatePanel()
    {
        HangarController hangar = getHangar();
        // Nothing is refreshed before a hangar is bound or after it is gone.
        if (hangar == null) { return; }

        // With several hangars selected, the single-hangar refresh is skipped and
        // SetMultipleSelectionUI's N/A view stays.
        if (!Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<HangarController>(out HangarController[] hangars))
        {
            if (hangar.isActivated)
            {
                // While repairing, the status shows the aircraft's operation condition as a
                // percent. Otherwise it shows a dismantling or handling label, or an idle label
                // when no aircraft is present.
                if (hangar.IsRepairingAircraft && hangar.currentAircraftReferenceID != null)
                {
                    statusText.text = LocalizationManager.GetLocalizedValueVariables("HangarUI.cs.key.1", new string[1] { hangar.CurrentAircraft.OperationCondition.ToString("P0") });
                }
                else if (hangar.IsHandlingAircraft)
                {
                    statusText.text = hangar.IsDismantlingAircraft ? LocalizationManager.GetLocalizedValue("HangarUI.cs.key.8") : LocalizationManager.GetLocalizedValue("HangarUI.cs.key.7");
                }
                else
                {
                    statusText.text = LocalizationManager.GetLocalizedValue("StandUI.cs.key.79");
                }
                statusText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
            }
            else
            {
                // Any inactive hangar shows the red inactive status, whatever its aircraft state.
                statusText.text = LocalizationManager.GetLocalizedValue("RunwayUI.cs.key.29");
                statusText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
            }

            UpdateConditionSlider(hangar.Condition);
            SetSliderValues(hangar);

            LoadButtonsAndMessages(hangar);
        }
    }

    private void UpdateConditionSlider(float condition)
    {
        // The same value sets the bar and its percent label, for example 0.4 with the label 40
        // percent.
        conditionSlider.SetSlider(condition, condition.ToString("P0"));
    }

    /// <summary>
    /// Reverses LoadPanel: it restores the roof and unsubscribes so this panel no longer reacts to
    /// the hangar's activation events.
    /// </summary>
    public void HidePanel()
    {
        HangarController hangar = getHangar();
        hangar.ToggleRoof(true);
        hangar.UnsubscribeFromActivate(this);
        hangar.UnsubscribeFromDeactivate(this);

        Singleton<ConnectionLineController>.Instance.ResetConnectionLine();
    }

    /// <summary>
    /// Rebuilds rows, lines and controls for the bound hangar. SetMultipleSelectionUI runs last so
    /// that, with a multiple selection, it can replace those rows and lines with the combined view.
    /// </summary>
    public void ReloadObjectPanelPrefabChildren(HangarController hangar)
    {
        LoadButtonsAndMessages(hangar);
        LoadConnectionLines(hangar);

        SetSliderValues(hangar);
        LoadSliders(hangar);

        SetMultipleSelectionUI();
    }

    private void ToggleHangarActivation(HangarController hangar)
    {
        // The new state comes from the bound hangar and is applied to every selected hangar, so a
        // mixed selection ends up uniform.
        bool newValue = !hangar.isActivated;

        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out HangarController[] hangars))
        {
            for (int i = 0; i < hangars.Length; i++)
            {
                hangars[i].ToggleActivation(newValue);
            }
            SetMultipleSelectionUI();
        }
        else
            hangar.ToggleActivation(newValue);
    }

    #region Sliders

    /// <summary>
    /// Maps the flags to slider positions: both gives 0, GA only gives 1, and anything else gives
    /// 2. This is the inverse of the mapping in ChangeHangarTypeSliderValue. The handle sprite is
    /// chosen from that position.
    /// </summary>
    public void SetSliderValues(HangarController hangar)
    {
        if (hangar.AcceptCommercial && hangar.AcceptGA)
            hangarTypeSlider.Value = 0;
        else if (hangar.AcceptGA)
            hangarTypeSlider.Value = 1; 
        else
            hangarTypeSlider.Value = 2;

        hangarTypeSlider.SetHandleImage(SingletonNonDestroy<DataPlaceholderUI>.Instance.GetRunwayOperationSprite(hangarTypeSlider.Value), 0);
        acceptMediumOnLargeFlightsSlider.ToggleNoInvoke = hangar.acceptMediumOnLarge;
    }

    /// <summary>
    /// Repairs every selected hangar, or only the bound one when there is no multiple selection.
    /// </summary>
    private void RepairHangar(HangarController hangar)
    {
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out HangarController[] hangars))
        {
            for (int i = 0; i < hangars.Length; i++)
            {
                hangars[i].RepairHangar();
            }
        }
        else
            hangar.RepairHangar();
    }

    /// <summary>
    /// Demolition is refused while an aircraft is handled, then refused while the hangar is
    /// activated. Only an idle, deactivated hangar reaches the confirmation, whose answer goes to
    /// DemolishHangar.
    /// </summary>
    private void ShowDemolishUI(HangarController hangar)
    {
        if (hangar.IsHandlingAircraft)
        {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("HangarUI.cs.key.2"), false);
            return;
        }

        if (hangar.isActivated)
        {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("HangarUI.cs.key.3"), false);
            return;
        }

        DialogPanel.Instance.ShowQuestionPanel(DemolishHangar, LocalizationManager.GetLocalizedValue("HangarUI.cs.key.4"), true);
    }

    private void DemolishHangar(bool value)
    {
        // A "no" answer does nothing. The checks in ShowDemolishUI were made only on the bound
        // hangar, not on the other selected ones.
        if (value && Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out HangarController[] hangars))
        {
            for (int i = 0; i < hangars.Length; i++)
            {
                Singleton<DemolitionController>.Instance.DemolishSinglePlaceableObject(hangars[i]);
                ObjectPanelUI.Instance.HidePanel();
            }
        }
        else if (value)
        {
            Singleton<DemolitionController>.Instance.DemolishSinglePlaceableObject(getHangar());
            ObjectPanelUI.Instance.HidePanel();
        }
    }

    private void ChangeHangarTypeSliderValue(float value)
    {
        HangarController hangar = getHangar();

        // The float is truncated before matching, so 2.0 becomes 2.
        int intValue = (int)value;
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out HangarController[] hangars))
        {
            for (int i = 0; i < hangars.Length; i++)
            {
                // 0 = ga + comm;  1 = ga; 2 = comm
                hangars[i].AcceptGA = (intValue == 0 || intValue == 1) ? true : false;
                hangars[i].AcceptCommercial = (intValue == 0 || intValue == 2) ? true : false;
            }
        }
        else
        {
            // 0 = ga + comm;  1 = ga; 2 = comm
            hangar.AcceptGA = (intValue == 0 || intValue == 1) ? true : false;
            hangar.AcceptCommercial = (intValue == 0 || intValue == 2) ? true : false;
        }

        // The message is suppressed while LoadSliders is setting the slider itself.
        if (!isLoading)
        {
            string message;
            if (intValue == 0)
                message = LocalizationManager.GetLocalizedValue("generic.key.any");
            else if (intValue == 1)
                message = LocalizationManager.GetLocalizedValue("generic.key.toggle-genaral-aviation");
            else
                message = LocalizationManager.GetLocalizedValue("generic.key.toggle-commercial-flights");

            GameMessagePanelUI.Instance.ShowTextMiddle(message, Color.white, true);
        }

        // The dropdown is refreshed because the GA flag decides whether it is shown. The panel is
        // rebuilt so the hangar-type row matches.
        LoadAirlineDropdown(hangar);
        hangar.UpdateAirlineLogos();
        ReloadObjectPanelPrefabChildren(hangar);
    }

    private void ChangeMediumOnLargeFlightsSliderValue(bool value)
    {
        HangarController hangar = getHangar();
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out HangarController[] hangars))
        {
            for (int i = 0; i < hangars.Length; i++)
            {
                hangars[i].acceptMediumOnLarge = value;
            }
        }
        else
            hangar.acceptMediumOnLarge = value;

        ReloadObjectPanelPrefabChildren(hangar);
    }

    /// <summary>
    /// Option 0 stores "", which means any airline. Other options map their displayed business name
    /// back to a reference ID, and a failed lookup leaves the previous value in place.
    /// </summary>
    private void SetAirlineHangar(int dropdownValue)
    {
        HangarController hangar = getHangar();
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out HangarController[] hangars))
        {
            for (int i = 0; i < hangars.Length; i++)
            {
                if (dropdownValue == 0)
                    hangars[i].acceptOnlyAirline = "";
                else
                {
                    if (SingletonNonDestroy<BusinessController>.Instance.TryGetBusinessReferenceFromName<AirlineModel>(airlineDropdown.options[dropdownValue].text, out string referenceID))
                        hangars[i].acceptOnlyAirline = referenceID;
                }
            }
        }
        else
        {
            if (dropdownValue == 0)
                hangar.acceptOnlyAirline = "";
            else
            {
                if (SingletonNonDestroy<BusinessController>.Instance.TryGetBusinessReferenceFromName<AirlineModel>(airlineDropdown.options[dropdownValue].text, out string referenceID))
                    hangar.acceptOnlyAirline = referenceID;
            }
        }

        // Logos are refreshed only on the bound hangar, even when several are selected.
        hangar.UpdateAirlineLogos();
    }
    #endregion

    #region Misc
    public bool ObjectExistsInWorld()
    {
        // False when no hangar is bound or its reference ID is no longer registered with the
        // building controller.
        return getHangar() != null && Singleton<BuildingController>.Instance.DoesObjectExistByReferenceID(getHangar().ReferenceID, false);
    }

    /// <summary>
    /// A flight is dismissed only on hangars that are handling an aircraft whose flight has an
    /// assigned aircraft; others are skipped.
    /// </summary>
    public void DismissAircraft(HangarController hangar)
    {
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out HangarController[] hangars))
        {
            for (int i = 0; i < hangars.Length; i++)
            {
                if (hangars[i].IsHandlingAircraft && hangars[i].CurrentFlight.AircraftIsAssigned)
                    hangars[i].CurrentFlight.DismissFlight();
            }
        }
        else
        {
            if (hangar.IsHandlingAircraft && hangar.CurrentFlight.AircraftIsAssigned)
                hangar.CurrentFlight.DismissFlight();
        }
    }

    public void SetMultipleSelectionUI()
    {
        // Does nothing unless several hangars are selected. It then clears the single-hangar rows,
        // draws route lines for every selected hangar, and shows N/A for condition and status in
        // yellow.
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<HangarController>(out HangarController[] hangars))
        {
            ObjectPanelUI.Instance.DestroyAllObjectPanelUIPrefabChildren();
            Singleton<ConnectionLineController>.Instance.DestroyAllConnectionLines();

            for (int i = 0; i < hangars.Length; i++)
            {
                LoadSingleConnectionLines(hangars[i]);
            }
            conditionSlider.SetSlider(0, "N/A");

            statusText.text = "N/A";
            statusText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow;
        }
    }
    #endregion
}
