/*
 * Drives the panel for transit structures such as airside shuttle bus stops, service car stops,
 * subway entrances, delivery sites and contractor transfer sites. LoadPanel stores the structure,
 * subscribes to its activation changes, builds the toggle button and draws connection lines. It
 * also fits the entry-point slider and the queue and usage rows to the structure type. Activation
 * notifications rebuild the button and the lines. UpdatePanel refreshes the queue count and hourly
 * usage and hides the panel once no structure is loaded. When several structures are selected,
 * entry-point and activation changes apply to every one of them.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TransitStructureUI : MonoBehaviour, IObjectPanel<TransitStructureController>, IObserverOnActivate, IObserverOnDeactivate {

    /// <summary>
    /// Set by LoadPanel. UpdatePanel, HidePanel and ObjectExistsInWorld check it for null.
    /// </summary>
    private TransitStructureController transitStructure;

    //Bindings
    private TextMeshProUGUI currentQueuersValueText;
    private TextMeshProUGUI currentQueuersText;
    private TextMeshProUGUI currentUsageValueText;
    private TextMeshProUGUI currentUsageText;
    private GenericSliderToggleHandler entryPointSlider;

    //Functions
    public void Initialize() {
        Transform containerList = transform.Find("ContainerList");
        Transform currentQueuers = containerList.Find("QueuersTextValue");
        Transform currentUsage = containerList.Find("CurrentUsage");

        //Bindings
        currentQueuersText = currentQueuers.Find("CurrentQueuersText").GetComponent<TextMeshProUGUI>();
        currentQueuersValueText = currentQueuers.Find("CurrentQueuersValueText").GetComponent<TextMeshProUGUI>();

        currentUsageText = currentUsage.Find("CurrentUsageText").GetComponent<TextMeshProUGUI>();
        currentUsageValueText = currentUsage.Find("CurrentUsageValueText").GetComponent<TextMeshProUGUI>();

        // The slider reports a float, which ChangeEntryPoint narrows to a byte.
        entryPointSlider = new GenericSliderToggleHandler(containerList.Find("EntryPointToggle"), new System.Action<float>(ChangeEntryPoint), false);
    }

    public void NotifyOnActivate() {
        // Both notifications rebuild the toggle button and the lines, since the button's color and
        // label and the line colors depend on activation.
        LoadButtonsAndMessages();
        LoadConnectionLines();
    }

    public void NotifyOnDeactivate() {
        LoadButtonsAndMessages();
        LoadConnectionLines();
    }

    public void LoadPanel(TransitStructureController obj) {
        transitStructure = obj;
        // HidePanel removes both subscriptions again.
        transitStructure.SubscribeToActivate(this);
        transitStructure.SubscribeToDeactivate(this);

        //Custom width
        ObjectPanelUI.Instance.Width = 0;

        //Update buttons
        LoadButtonsAndMessages();
        LoadConnectionLines();
        // Subway entrances get no entry-point slider. Every other type shows it set to the
        // structure's current entrySide.
        entryPointSlider.ToggleGameObject(!(obj.structureType == Enums.StructureType.SubwayEntrance));
        entryPointSlider.Value = transitStructure.entrySide;

        // Delivery sites hide both the queue row and the usage row.
        currentQueuersText.enabled = !(obj.structureType == Enums.StructureType.DeliverySite);
        currentQueuersValueText.enabled = !(obj.structureType == Enums.StructureType.DeliverySite);
        currentUsageText.enabled = !(obj.structureType == Enums.StructureType.DeliverySite);
        currentUsageValueText.enabled = !(obj.structureType == Enums.StructureType.DeliverySite);

        gameObject.SetActive(true);
    }

    public void LoadButtonsAndMessages() {
        ObjectPanelUI.Instance.DestroyAllObjectPanelUIPrefabChildren();
        ObjectPanelUI.Instance.defaultButtonsPanel.Reset();

        // Airside shuttle bus stops, service car stops, delivery sites and contractor transfer
        // sites get no toggle button. For the rest, the color and label follow isActivated and the
        // structure type name is shown in readable form.
        if (transitStructure.structureType != Enums.StructureType.AirsideShuttleBusStop && transitStructure.structureType != Enums.StructureType.ServiceCarStop && transitStructure.structureType != Enums.StructureType.DeliverySite && transitStructure.structureType != Enums.StructureType.ContractorTransferSite) {
            //Toggle active
            ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(transitStructure.isActivated ? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed, SingletonNonDestroy<DataPlaceholderUI>.Instance.UIToggle, transitStructure.isActivated ? "TransitStructureUI.cs.key.2" : "DeskUI.cs.key.3", ToggleActivateDeactivate, Utils.ConvertEnumStringToReadableString(transitStructure.structureType.ToString()), "");
        }
    }

    private void LoadConnectionLines() {
        // Lines from any earlier state are removed first, so each call redraws everything from
        // scratch.
        Singleton<ConnectionLineController>.Instance.DestroyAllConnectionLines();

        //Load the connections to stands if its a airside shuttle bus station
        if (transitStructure.structureType == Enums.StructureType.AirsideShuttleBusStop) {
            //Request departures
            for (int i = 0; i < transitStructure.connectedBoardingDeskReferenceIDs.Count; i++) {
                // IDs that no longer resolve to an object are skipped.
                PlaceableObject boardingDesk = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(transitStructure.connectedBoardingDeskReferenceIDs[i]);

                if (boardingDesk != null) {
                    //Line color
                    Color lineColor;
                    // Red for an inactive desk and green for an active one. The same variable is
                    // then reused for the stand's color.
                    if (!boardingDesk.isActivated) {
                        lineColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.red;
                    }
                    else {
                        lineColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.green;
                    }

                    // The desk line is drawn only when the desk has a non-null, non-empty assigned
                    // shuttle stop ID.
                    if (((boardingDesk as BoardingDeskController).assignedAirsideShuttleBusStopReferenceID != null) && !(boardingDesk as BoardingDeskController).assignedAirsideShuttleBusStopReferenceID.Equals("")) {
                        Singleton<ConnectionLineController>.Instance.SpawnStaticConnectionLine(transitStructure.transform.position, boardingDesk.transform.position, lineColor, 0.5f);
                    }

                    //Request connection to stands
                    PlaceableObject stand = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>((boardingDesk as BoardingDeskController).assignedStandReferenceID);
                    // The stand line needs the stand to resolve and the desk's
                    // assignedStandReferenceID to be non-empty; its color follows the stand's own
                    // activation.
                    if(stand != null) {
                        //Line color
                        if (!stand.isActivated) {
                            lineColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.red;
                        }
                        else {
                            lineColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.green;
                        }

                        if (((boardingDesk as BoardingDeskController).assignedStandReferenceID != null) && !(boardingDesk as BoardingDeskController).assignedStandReferenceID.Equals("")) {
                            Singleton<ConnectionLineController>.Instance.SpawnStaticConnectionLine(transitStructure.transform.position, stand.transform.position, lineColor, 0.5f);
                        }
                    }
                }
            }

            //Displays connections to arrival-only stands
            foreach (PlaceableStructure structure in Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.AircraftStand)) {
                // Stands that name this stop as their arrival-only shuttle stop get a line whether
                // or not any boarding desk links them: light green when active, light red
                // otherwise.
                StandModel stand = structure as StandModel;
                if(stand.ArrivalOnlyAirsideShuttleBusStop == transitStructure) {
                    Singleton<ConnectionLineController>.Instance.SpawnStaticConnectionLine(transitStructure.transform.position, stand.transform.position, stand.isActivated ? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed, 0.5f);
                }
            }
        }
        else if(transitStructure.structureType == Enums.StructureType.ServiceCarStop) {
            // Service car stops link to every stand whose ServiceCarStop is this structure, yellow
            // when the stand is active and light red otherwise.
            foreach (PlaceableStructure structure in Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.AircraftStand)) {
                StandModel stand = structure as StandModel;
                if (stand.ServiceCarStop == transitStructure) {
                    Singleton<ConnectionLineController>.Instance.SpawnStaticConnectionLine(transitStructure.transform.position, stand.transform.position, stand.isActivated ? SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed, 0.5f);
                }
            }
        }
    }

    public void UpdatePanel() {
        if(transitStructure == null) {
            // With no structure loaded, HidePanel returns at once and no fields are written.
            HidePanel();
            return;
        }

        //Current queuers
        if (transitStructure.structureType == Enums.StructureType.SubwayEntrance) {
            // Queue text depends on the type. Subway entrances show "N/A", contractor transfer
            // sites show only the count, and other types show the count over MaxObjectsToLoad, in
            // light red when CanLoadObjects is false. Example: 3 queuers with a maximum of 10
            // shows "3/10".
            currentQueuersValueText.text = "N/A";
        }
        else if(transitStructure.structureType != Enums.StructureType.ContractorTransferSite) {
            currentQueuersValueText.color = transitStructure.CanLoadObjects() ? Color.white : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
            currentQueuersValueText.text = transitStructure.currentlyQueueingPersonReferenceIDs.Count.ToString() + "/" + transitStructure.MaxObjectsToLoad;
        }
        else {
            currentQueuersValueText.text = transitStructure.currentlyQueueingPersonReferenceIDs.Count.ToString();
        }

        //Current average passenger usage
        currentUsageValueText.text = LocalizationManager.GetLocalizedValueVariables("InteractionPanelUI.cs.key.positive-balance", new string[] { transitStructure.averagePersonsPerHour.ToString() });
    }

    public void HidePanel() {
        if (transitStructure == null) {
            return;
        }
        // Removes the subscriptions made in LoadPanel.
        transitStructure.UnsubscribeFromActivate(this);
        transitStructure.UnsubscribeFromDeactivate(this);
    }

    public void ChangeEntryPoint(float value) {
        if (SelectionController.Instance.TryGetMultipleSelectedOfType<TransitStructureController>(out TransitStructureController[] structures)) {
            for (int i = 0; i < structures.Length; i++) {
                // The byte cast truncates, so both 1.0 and 1.9 become 1.
                structures[i].ToggleEntryPoints((byte)value);
            }
        }
        else {
            transitStructure.ToggleEntryPoints((byte)value);
        }
    }

    //Methods
    public bool ObjectExistsInWorld() {
        // True only while a structure is loaded and BuildingController still finds its
        // ReferenceID.
        return transitStructure != null && Singleton<BuildingController>.Instance.DoesObjectExistByReferenceID(transitStructure.ReferenceID);
    }

    public void ToggleActivateDeactivate() {
        // The new state is the inverse of the loaded structure's state and is applied to the whole
        // selection. Example: if the loaded stop is active, every eligible selected structure is
        // deactivated, including ones already inactive.
        bool activateDeactivate = !transitStructure.isActivated;

        if (SelectionController.Instance.TryGetMultipleSelectedOfType<TransitStructureController>(out TransitStructureController[] structures)) {
            for (int i = 0; i < structures.Length; i++) {
                // Delivery sites and contractor transfer sites in the selection are left
                // unchanged.
                if(structures[i] as DeliverySiteController == null && structures[i] as ContractorTransferSite == null) {
                    structures[i].ToggleActivation(activateDeactivate, false, false);
                }
            }
        }
        else {
            // This path has no type filter; LoadButtonsAndMessages spawns the button only for
            // types outside the four excluded ones.
            transitStructure.ToggleActivation(activateDeactivate, false, false);
        }
    }
}
