/*
 * Specializes the desk panel for a security checkpoint. It adds switches for whether passengers
 * and employees are accepted, a status message built from isOperated and isActivated, a warning
 * when no secure-zone exit is connected, and connection lines to stands in the checkpoint's zone.
 * LoadPanel stores the checkpoint, runs the DeskUI loading, copies the accept flags into the
 * switches under the isSyncingSliders guard and shows the queue overlay; HidePanel hides the
 * overlay again. With several checkpoints selected, switch changes go to every selected station
 * and lines are drawn for each.
 */
using Michsky.UI.ModernUIPack;
using UnityEngine;

public class SecurityStationUI : DeskUI, IObjectPanel<SecurityStationController> {
    //Variables
    private SecurityStationController securityCheckPoint;
    private SwitchManager paxSlider;
    private SwitchManager empSlider;
    /// <summary>
    /// True only while LoadPanel copies the model's values into the switches; both toggle handlers
    /// return early while it is set.
    /// </summary>
    private bool isSyncingSliders;

    //Inherited methods
    public override void Initialize() {
        Transform interactionDisplay = transform.Find("InteractionDisplay");
        paxSlider = interactionDisplay.Find("PAXArea/StandardSwitch").GetComponent<SwitchManager>();
        // Switch changes reach the station only through these two handlers.
        paxSlider.toggleEvent = new System.Action<bool>(ChangePAXSliderValue);

        empSlider = interactionDisplay.Find("EMPArea/StandardSwitch").GetComponent<SwitchManager>();
        empSlider.toggleEvent = new System.Action<bool>(ChangeEMPSliderValue);
    }

    public void LoadPanel(SecurityStationController securityCheckPoint) {
        this.securityCheckPoint = securityCheckPoint;

        base.LoadPanel(securityCheckPoint);

        //Custom width
        ObjectPanelUI.Instance.Width = 0;

        //Update sliders
        isSyncingSliders = true;
        paxSlider.Toggle = securityCheckPoint.acceptPAX;
        // Setting the switch to the model's value passes through the toggle handler. The handler
        // ignores it while the switches sync.
        empSlider.Toggle = securityCheckPoint.acceptEMP;
        // Cleared only after both switches match the model, so later clicks by the player write
        // through to the station or the selection.
        isSyncingSliders = false;

        //Activate the overlay
        securityCheckPoint.ActivateDeactivateStaticQueueOverlay(true);

        Utils.AttemptEnableDisableGameObject(gameObject, true);
    }

    public override void LoadButtonsAndMessages() {
        ObjectPanelUI.Instance.DestroyAllObjectPanelUIPrefabChildren();
        ObjectPanelUI.Instance.defaultButtonsPanel.Reset();

        //Spawn open/close message
        if (securityCheckPoint.isOperated) {
            // Status priority: operated shows green, activated but not operated shows orange, and
            // anything else shows red.
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.security-checkpoint"), LocalizationManager.GetLocalizedValue("SecurityStationUI.cs.key.8"), SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen);
        }
        else if (securityCheckPoint.isActivated) {
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.security-checkpoint"), LocalizationManager.GetLocalizedValue("SecurityStationUI.cs.key.10"), SingletonNonDestroy<DataPlaceholderColors>.Instance.orange);
        }
        else {
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.security-checkpoint"), LocalizationManager.GetLocalizedValue("SecurityStationUI.cs.key.12"), SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed);
        }

        // This warning comes in addition to the status message, so an operated checkpoint without
        // an exit connection shows both.
        if (!securityCheckPoint.hasSecurityExitConnection) {
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("object-name.key.secure-zone-exit"), LocalizationManager.GetLocalizedValue("generic.key.not-connected"), SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed);
        }

        SpawnQueueButton();
        SpawnToggleButton(securityCheckPoint);

        // With several checkpoints selected, the multi-selection UI and its connection lines are
        // applied after the buttons are built.
        if (SelectionController.Instance.TryGetMultipleSelectedOfType<SecurityStationController>(out SecurityStationController[] stations)) {
            SetMultipleSelectionUI();
        }
    }

    //Overridden Methods
    protected override void LoadConnectionLines() {
        base.LoadConnectionLines();

        // The DeskUI lines are drawn first, then this checkpoint's stand lines are added.
        LoadSingleConnectionLines(securityCheckPoint);
    }

    private void LoadSingleConnectionLines(SecurityStationController securityCheckPoint) {
        foreach (PlaceableStructure structure in Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.AircraftStand)) {
            // Structures that are not a StandModel fail the pattern match and are skipped.
            if (structure as StandModel is StandModel stand) {
                //If its not a parking stand
                if (stand.BoardingDesks.Count > 0) {
                    // A stand counts as in the checkpoint's zone if either its own position or its
                    // GateDoorWallD position falls in the same ZoneArea as the checkpoint's floor
                    // position.
                    int sameZoneInt = AreaManager<ZoneArea>.GetAreaNumber(stand.Position);
                    int departureGateSameZoneInt = AreaManager<ZoneArea>.GetAreaNumber(stand.GateDoorWallD);
                    int installationZoneInt = AreaManager<ZoneArea>.GetAreaNumber(securityCheckPoint.FloorPosition);
                    
                    //Check for stands that are on the same floor, including NCA stands
                    if (sameZoneInt == installationZoneInt || departureGateSameZoneInt == installationZoneInt) {
                        Color color;
                        // Red whenever the checkpoint itself is inactive. Otherwise dark blue for
                        // an active stand and red for an inactive one. Example: an active
                        // checkpoint with an inactive stand gives red.
                        if (!securityCheckPoint.isActivated) {
                            color = SingletonNonDestroy<DataPlaceholderColors>.Instance.red;
                        }
                        else {
                            color = stand.isActivated ? SingletonNonDestroy<DataPlaceholderColors>.Instance.darkBlue : SingletonNonDestroy<DataPlaceholderColors>.Instance.red;
                        }

                        Singleton<ConnectionLineController>.Instance.SpawnStaticConnectionLine(securityCheckPoint.Position, stand.Position, color, 0.5f);
                    }
                }
            }
        }
    }

    //Slider methods
    private void ChangePAXSliderValue(bool value) {
        // Ignores the value that LoadPanel writes while syncing.
        if (isSyncingSliders) return;
        // With several stations selected, the value goes to each of them and the panel children
        // are not reloaded. A single station gets the value and then
        // ReloadObjectPanelPrefabChildren.
        if (SelectionController.Instance.TryGetMultipleSelectedOfType<SecurityStationController>(out SecurityStationController[] stations)) {
            for (int i = 0; i < stations.Length; i++) {
                stations[i].acceptPAX = value;
            }
        }
        else {
            securityCheckPoint.acceptPAX = value;
            ReloadObjectPanelPrefabChildren();
        }
    }

    private void ChangeEMPSliderValue(bool value) {
        // Same flow as the passenger switch, applied to acceptEMP.
        if (isSyncingSliders) return;
        if (SelectionController.Instance.TryGetMultipleSelectedOfType<SecurityStationController>(out SecurityStationController[] stations)) {
            for (int i = 0; i < stations.Length; i++) {
                stations[i].acceptEMP = value;
            }
        }
        else {
            securityCheckPoint.acceptEMP = value;
            ReloadObjectPanelPrefabChildren();
        }
    }

    //Destroy all static UI
    public override void HidePanel() {
        //Deactivate the overlay
        securityCheckPoint.ActivateDeactivateStaticQueueOverlay(false);

        base.HidePanel();
    }

    public override void SetMultipleSelectionUI() {
        base.SetMultipleSelectionUI();

        //Multi connetion lines
        if (SelectionController.Instance.TryGetMultipleSelectedOfType<SecurityStationController>(out SecurityStationController[] stations)) {
            // Calls the DeskUI version directly rather than the override, so the loaded
            // checkpoint's lines are not added on their own. The loop then draws stand lines for
            // every selected station.
            base.LoadConnectionLines();
            for (int i = 0; i < stations.Length; i++) {
                LoadSingleConnectionLines(stations[i]);
            }
        }
    }
}
