/*
 * Shows a detail panel for whichever placed object or vehicle is selected, and keeps it refreshed
 * until the object is gone. Initialize finds one display component for each object kind under
 * DataDisplay and initializes them all. A load resets the panel, then picks a display from the
 * object's runtime type (and, for rooms, its roomType). That display's update, existence and hide
 * callbacks are stored, and AttemptLoadPanel shows the panel only when all three are set.
 * UpdatePanel then hides the panel once the object no longer exists, and otherwise refreshes it.
 * The name field, the spawned message and employee-selector entries, and the connection-line
 * requests all work on the currently loaded object.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;

public class ObjectPanelUI : GenericObjectPanelUI
{
    /// <summary>
    /// Assigned in Initialize, so it is null until that has run.
    /// </summary>
    public static ObjectPanelUI Instance;

    /// <summary>
    /// One display per object kind, each found as a child component of DataDisplay in Initialize.
    /// </summary>
    private IObjectPanel<CheckInDeskController> checkInDeskDisplay;
    private IObjectPanel<SecurityStationController> securityStationDisplay;
    private IObjectPanel<PassportDeskController> passportDeskDisplay;
    private IObjectPanel<CargoBayController> cargoBayDisplay;
    private IObjectPanel<BoardingDeskController> boardingDeskDisplay;
    /// <summary>
    /// Shared by vehicle depots, parking lots, police stations and emergency response stations, all
    /// of which are passed in as IVehicleAccessible.
    /// </summary>
    private IObjectPanel<IVehicleAccessible> parkingObjectDisplay;
    private IObjectPanel<FuelDepotController> fuelDepotDisplay;
    private IObjectPanel<CateringDepotController> cateringDepotDisplay;
    private IObjectPanel<DeicingFluidDepotController> deicingFluidDepotDisplay;
    private IObjectPanel<WasteDepotController> wasteDepotDisplay;
    private IObjectPanel<StandModel> standDisplay;
    private IObjectPanel<HangarController> hangarDisplay;
    private IObjectPanel<DeicingPadController> deicingPadDisplay;
    private IObjectPanel<RunwayModel> runwayDisplay;
    private IObjectPanel<RunwayEntrance> runwayEntranceDisplay;
    /// <summary>
    /// These four rooms share the PlaceableRoom type; LoadPanel chooses among them by roomType.
    /// </summary>
    private IObjectPanel<PlaceableRoom> bathroomDisplay;
    private IObjectPanel<PlaceableRoom> staffRoomDisplay;
    private IObjectPanel<PlaceableRoom> businessRoomDisplay;
    private IObjectPanel<PlaceableRoom> baggageClaimAreaDisplay;
    private IObjectPanel<VehicleController> vehicleDisplay;
    private IObjectPanel<TransitStructureController> transitStructureDisplay;
    private IObjectPanel<Elevator> elevatorDisplay;
    private IObjectPanel<BirdStrikePreventionController> birdStrikePreventionDisplay;
    private IObjectPanel<WorldEntranceTunnel> worldEntranceTunnelDisplay;

    /// <summary>
    /// Every child GameObject of DataDisplay; HideDisplays disables each one before a new object is
    /// loaded.
    /// </summary>
    private GameObject[] displays;

    /// <summary>
    /// Parent of the spawned message displays and employee selectors; its background Image is
    /// enabled only while it has children.
    /// </summary>
    private Transform objectUIList;
    private Image objectUIListImage;
    private TMP_InputField objectNameInputField;

    public GameObject objectPanelMessageDisplayPrefab;
    public GameObject objectPanelNbrOfStationedEmployeesSelectorPrefab;

    public ObjectPanelDefaultButtonsUI defaultButtonsPanel;

    /// <summary>
    /// The currently loaded object; ResetPanel sets it to null, and VerifyObjectNameValidity does
    /// nothing while it is null.
    /// </summary>
    public INameableObject panelObject;

    /// <summary>
    /// The name at load time, or the last accepted rename; a typed name equal to it (ignoring case)
    /// is not validated again.
    /// </summary>
    private string initialObjectName;
    /// <summary>
    /// Set per load; when true, AttemptLoadPanel shifts the panel with offsetX -300.
    /// </summary>
    private bool shouldCenter;

    /// <summary>
    /// These three delegates are bound from the chosen display, and ResetPanel clears them before
    /// every load. If no display matched, they stay null and AttemptLoadPanel hides the panel
    /// instead of showing it.
    /// </summary>
    private System.Action updateAction;
    private System.Action hideAction;
    private System.Func<bool> objectExists;

    public override void Initialize()    //unity's awake function is changing sibling order, which will mess up the ui order. do not use systems that depend on the ui order inside awake
    {
        // Initialize calls base.Awake itself, so the lookups below run only when Initialize is
        // called.
        base.Awake();
        Instance = this;

        Transform dataDisplay = transform.Find("DataDisplay");
        // Passing true includes inactive children, since displays are disabled while not in use.
        // Each display must exist under DataDisplay, because every one is initialized
        // unconditionally below.
        this.checkInDeskDisplay = dataDisplay.GetComponentInChildren<CheckInDeskUI>(true);
        this.securityStationDisplay = dataDisplay.GetComponentInChildren<SecurityStationUI>(true);
        this.passportDeskDisplay = dataDisplay.GetComponentInChildren<PassportDeskUI>(true);
        this.boardingDeskDisplay = dataDisplay.GetComponentInChildren<BoardingDeskUI>(true);
        this.cargoBayDisplay = dataDisplay.GetComponentInChildren<CargoBayUI>(true);
        this.parkingObjectDisplay = dataDisplay.GetComponentInChildren<VehicleDepotUI>(true);
        this.fuelDepotDisplay = dataDisplay.GetComponentInChildren<FuelDepotUI>(true);
        this.cateringDepotDisplay = dataDisplay.GetComponentInChildren<CateringDepotUI>(true);
        this.deicingFluidDepotDisplay = dataDisplay.GetComponentInChildren<DeicingFluidDepotUI>(true);
        this.wasteDepotDisplay = dataDisplay.GetComponentInChildren<WasteDepotUI>(true);
        this.standDisplay = dataDisplay.GetComponentInChildren<StandUI>(true);
        this.hangarDisplay = dataDisplay.GetComponentInChildren<HangarUI>(true);
        this.deicingPadDisplay = dataDisplay.GetComponentInChildren<DeicingPadUI>(true);
        this.runwayDisplay = dataDisplay.GetComponentInChildren<RunwayUI>(true);
        this.runwayEntranceDisplay = dataDisplay.GetComponentInChildren<RunwayEntranceUI>(true);
        this.bathroomDisplay = dataDisplay.GetComponentInChildren<BathroomUI>(true);
        this.staffRoomDisplay = dataDisplay.GetComponentInChildren<StaffRoomUI>(true);
        this.businessRoomDisplay = dataDisplay.GetComponentInChildren<BusinessRoomUI>(true);
        this.baggageClaimAreaDisplay = dataDisplay.GetComponentInChildren<BaggageClaimAreaUI>(true);
        this.vehicleDisplay = dataDisplay.GetComponentInChildren<VehicleUI>(true);
        this.transitStructureDisplay = dataDisplay.GetComponentInChildren<TransitStructureUI>(true);
        this.elevatorDisplay = dataDisplay.GetComponentInChildren<ElevatorUI>(true);
        this.birdStrikePreventionDisplay = dataDisplay.GetComponentInChildren<BirdStrikePreventionUI>(true);
        this.worldEntranceTunnelDisplay = dataDisplay.GetComponentInChildren<WorldEntranceUI>(true);

        // Used only by HideDisplays.
        this.displays = Utils.GetGameObjectsFromParent(dataDisplay);

        this.checkInDeskDisplay.Initialize();
        this.securityStationDisplay.Initialize();
        this.passportDeskDisplay.Initialize();
        this.boardingDeskDisplay.Initialize();
        this.cargoBayDisplay.Initialize();
        this.parkingObjectDisplay.Initialize();
        this.fuelDepotDisplay.Initialize();
        this.cateringDepotDisplay.Initialize();
        this.deicingFluidDepotDisplay.Initialize();
        this.wasteDepotDisplay.Initialize();
        this.standDisplay.Initialize();
        this.hangarDisplay.Initialize();
        this.deicingPadDisplay.Initialize();
        this.runwayDisplay.Initialize();
        this.runwayEntranceDisplay.Initialize();
        this.bathroomDisplay.Initialize();
        this.staffRoomDisplay.Initialize();
        this.businessRoomDisplay.Initialize();
        this.baggageClaimAreaDisplay.Initialize();
        this.vehicleDisplay.Initialize();
        this.transitStructureDisplay.Initialize();
        this.elevatorDisplay.Initialize();
        this.birdStrikePreventionDisplay.Initialize();
        this.worldEntranceTunnelDisplay.Initialize();

        // Found by child name, so renaming these hierarchy objects breaks the lookups.
        Transform sidePanel = transform.Find("SidePanel");
        this.objectUIList = sidePanel.Find("ObjectUI").Find("ObjectUIList");
        this.objectUIListImage = objectUIList.GetComponent<Image>();

        this.objectNameInputField = transform.Find("ObjectNameInputField").GetComponent<TMP_InputField>();
        this.defaultButtonsPanel = sidePanel.Find("ObjectPanelDefaultButtons").GetComponent<ObjectPanelDefaultButtonsUI>();
    }

    /// <summary>
    /// Loads the object into its display, then records that display's callbacks, the centering
    /// choice and the refresh interval (in the inherited updateTextFrequency). UpdatePanel,
    /// HidePanel and AttemptLoadPanel use these later.
    /// </summary>
    private void LoadPanel<T>(IObjectPanel<T> panel, T objectToLoad, float updateFrequency, bool shouldCenter = false)
    {
        panel.LoadPanel(objectToLoad);
        this.updateAction = panel.UpdatePanel;
        this.objectExists = panel.ObjectExistsInWorld;
        this.hideAction = panel.HidePanel;
        this.shouldCenter = shouldCenter;
        this.updateTextFrequency = updateFrequency;
    }

    public void LoadPanel(PlaceableObject placeableObject)
    {
        // Clears the previous object's callbacks first. If none of the branches below matches, the
        // callbacks stay null and the final AttemptLoadPanel hides the panel.
        this.ResetPanel();

        if (placeableObject is CheckInDeskController checkInDeskController)
        {
            // The last argument is the refresh interval, which differs by kind: 1 here, 3 for
            // security and passport desks, and 0.5 for depots, stands, hangars and deicing pads.
            this.LoadPanel<CheckInDeskController>(checkInDeskDisplay, checkInDeskController, 1f);
        }
        else if (placeableObject is SecurityStationController securityStationController)
        {
            this.LoadPanel<SecurityStationController>(securityStationDisplay, securityStationController, 3f);
        }
        else if (placeableObject is PassportDeskController passportDesk)
        {
            this.LoadPanel<PassportDeskController>(passportDeskDisplay, passportDesk, 3f);
        }
        else if (placeableObject is BoardingDeskController boardingDeskController)
        {
            this.LoadPanel<BoardingDeskController>(boardingDeskDisplay, boardingDeskController, 1f);
        }
        else if (placeableObject is CargoBayController cargoBayController)
        {
            this.LoadPanel<CargoBayController>(cargoBayDisplay, cargoBayController, 2f);
        }
        else if (placeableObject is VehicleDepotController || placeableObject is ParkingLotController || placeableObject is AirportPoliceStationController || placeableObject is EmergencyResponseStationController)
        {
            this.LoadPanel<IVehicleAccessible>(parkingObjectDisplay, placeableObject as IVehicleAccessible, 3f);
        }
        else if (placeableObject is FuelDepotController fuelDepotController)
        {
            // All four supply depots pass shouldCenter true, so they open with offsetX -300.
            this.LoadPanel<FuelDepotController>(fuelDepotDisplay, fuelDepotController, 0.5f, true);
        }
        else if (placeableObject is CateringDepotController cateringDepotController)
        {
            this.LoadPanel<CateringDepotController>(cateringDepotDisplay, cateringDepotController, 0.5f, true);
        }
        else if (placeableObject is DeicingFluidDepotController deicingFluidDepotController)
        {
            this.LoadPanel<DeicingFluidDepotController>(deicingFluidDepotDisplay, deicingFluidDepotController, 0.5f, true);
        }
        else if (placeableObject is WasteDepotController wasteDepotController)
        {
            this.LoadPanel<WasteDepotController>(wasteDepotDisplay, wasteDepotController, 0.5f, true);
        }
        else if (placeableObject is TransitStructureController transitDepotController)
        {
            this.LoadPanel<TransitStructureController>(transitStructureDisplay, transitDepotController, 2f);
        }
        else if (placeableObject is StandModel standModel)
        {
            // A stand is centered only if a turnaround is in progress at the moment it is loaded.
            this.LoadPanel<StandModel>(standDisplay, standModel, 0.5f, standModel.turnaroundInProgress);
        }
        else if (placeableObject is HangarController hangarController)
        {
            this.LoadPanel<HangarController>(hangarDisplay, hangarController, 0.5f);
        }
        else if (placeableObject is DeicingPadController deicingPadController)
        {
            this.LoadPanel<DeicingPadController>(deicingPadDisplay, deicingPadController, 0.5f);
        }
        else if (placeableObject is RunwayModel runwayModel)
        {
            this.LoadPanel<RunwayModel>(runwayDisplay, runwayModel, 1f);
        }
        else if (placeableObject is RunwayEntrance runwayEntrance)
        {
            this.LoadPanel<RunwayEntrance>(runwayEntranceDisplay, runwayEntrance, 1f);
        }
        else if (placeableObject is PlaceableRoom placeableRoom) {
            // A room whose type matches none of these branches loads no display, so the panel
            // hides.
            if (placeableRoom.roomType == Enums.RoomType.Bathroom)
            {
                this.LoadPanel<PlaceableRoom>(bathroomDisplay, placeableRoom, 1f);
            }
            else if (placeableRoom.roomType == Enums.RoomType.StaffRoom)
            {
                this.LoadPanel<PlaceableRoom>(staffRoomDisplay, placeableRoom, 3f);
            }
            else if(placeableRoom.roomType == Enums.RoomType.FoodRoom || placeableRoom.roomType == Enums.RoomType.ShopRoom || placeableRoom.roomType == Enums.RoomType.AirlineLounge)
            {
                this.LoadPanel<PlaceableRoom>(businessRoomDisplay, placeableRoom, 1f);
            }
            else if(placeableRoom.roomType == Enums.RoomType.BaggageClaimArea)
            {
                this.LoadPanel<PlaceableRoom>(baggageClaimAreaDisplay, placeableRoom, 1f);
            }
        }
        else if (placeableObject is Elevator elevator)
        {
            this.LoadPanel<Elevator>(elevatorDisplay, elevator, 1f);
        }
        else if (placeableObject is BirdStrikePreventionController birdStrikePreventionController)
        {
            this.LoadPanel<BirdStrikePreventionController>(birdStrikePreventionDisplay, birdStrikePreventionController, 1f);
        }
        else if (placeableObject is WorldEntranceTunnel worldEntranceTunnel)
        {
            this.LoadPanel<WorldEntranceTunnel>(worldEntranceTunnelDisplay, worldEntranceTunnel, 3f);
        }

        // Reached for every object, matched or not; it decides between showing and hiding.
        this.AttemptLoadPanel<PlaceableObject>(placeableObject);
    }

    /// <summary>
    /// Prepares the panel for a group selection. It clears the spawned entries, locks the name
    /// field showing "-", and switches the matching display to its multi-selection layout. A
    /// selected type with no branch here gets only the cleared list and the locked field.
    /// </summary>
    public void UpdateMultiSelectionElements(IMultiSelectable selected)
    {
        this.DestroyAllObjectPanelUIPrefabChildren();
        this.SetNameInputField("-", false);

        if (selected is CheckInDeskController)
        {
            (this.checkInDeskDisplay as CheckInDeskUI).SetMultipleSelectionUI();
        }
        else if (selected is SecurityStationController)
        {
            (this.securityStationDisplay as SecurityStationUI).SetMultipleSelectionUI();
        }
        else if (selected is BoardingDeskController)
        {
            (this.boardingDeskDisplay as BoardingDeskUI).SetMultipleSelectionUI();
        }
        else if (selected is StandModel)
        {
            (this.standDisplay as StandUI).SetMultipleSelectionUI();
        }
        else if (selected is HangarController)
        {
            (this.hangarDisplay as HangarUI).SetMultipleSelectionUI();
        }
        else if (selected is RunwayModel)
        {
            (this.runwayDisplay as RunwayUI).SetMultipleSelectionUI(true);
        }
        else if (selected is PassportDeskController)
        {
            (this.passportDeskDisplay as PassportDeskUI).SetMultipleSelectionUI();
        }
        else if (selected is PlaceableRoom placeableRoom)
        {
            // Rooms are split by roomType, in the same way as in LoadPanel.
            Enums.RoomType roomType = placeableRoom.roomType;

            if (roomType == Enums.RoomType.Bathroom)
            {
                (this.bathroomDisplay as BathroomUI).SetMultipleSelectionUI();
            }
            else if (roomType == Enums.RoomType.StaffRoom)
            {
                (this.staffRoomDisplay as StaffRoomUI).SetMultipleSelectionUI();
            }
            else if(roomType == Enums.RoomType.FoodRoom || roomType == Enums.RoomType.ShopRoom || roomType == Enums.RoomType.AirlineLounge)
            {
                (this.businessRoomDisplay as BusinessRoomUI).SetMultipleSelectionUI();
            }
            else if(roomType == Enums.RoomType.BaggageClaimArea)
            {
                (this.baggageClaimAreaDisplay as BaggageClaimAreaUI).SetMultipleSelectionUI();
            }
        }
        else if (selected is FuelDepotController)
        {
            (this.fuelDepotDisplay as FuelDepotUI).SetMultipleSelectionUI();
        }
        else if (selected is CateringDepotController)
        {
            (this.cateringDepotDisplay as CateringDepotUI).SetMultipleSelectionUI();
        }
        else if (selected is WasteDepotController)
        {
            (this.wasteDepotDisplay as WasteDepotUI).SetMultipleSelectionUI();
        }
        else if (selected is DeicingFluidDepotController)
        {
            (this.deicingFluidDepotDisplay as DeicingFluidDepotUI).SetMultipleSelectionUI();
        }
        else if (selected is BirdStrikePreventionController)
        {
            (this.birdStrikePreventionDisplay as BirdStrikePreventionUI).SetMultipleSelectionUI();
        }
        else if (selected is VehicleDepotController)
        {
            (this.parkingObjectDisplay as VehicleDepotUI).SetMultipleSelectionUI();
        }
    }

    /// <summary>
    /// status controls whether the player can edit the field.
    /// </summary>
    public void SetNameInputField(string text, bool status)
    {
        objectNameInputField.interactable = status;
        objectNameInputField.text = text;
    }

    /// <summary>
    /// Reloads only the elevator display; the stored callbacks, the name field and the panel state
    /// are left as they are.
    /// </summary>
    public void ReloadPanel(Elevator elevator)
    {
        elevatorDisplay.LoadPanel(elevator);
    }

    /// <summary>
    /// The vehicle counterpart of the PlaceableObject load. It resets, binds the vehicle display's
    /// callbacks with a refresh interval of 1, and then attempts the load.
    /// </summary>
    public void LoadPanel(VehicleController vehicle)
    {
        ResetPanel();

        updateTextFrequency = 1f;

        this.vehicleDisplay.LoadPanel(vehicle);
        this.objectExists = this.vehicleDisplay.ObjectExistsInWorld;
        this.updateAction = this.vehicleDisplay.UpdatePanel;
        this.hideAction = this.vehicleDisplay.HidePanel;

        this.AttemptLoadPanel<VehicleController>(vehicle);
    }

    /// <summary>
    /// panelObject must be both nameable and positioned (ITransform), because both parts are used
    /// below.
    /// </summary>
    private void AttemptLoadPanel<T>(T panelObject) where T : INameableObject, ITransform
    {
        this.panelObject = panelObject;

        // All three callbacks are set only if a display was chosen during this load.
        if (this.updateAction != null && this.objectExists != null && this.hideAction != null)
        {
            objectNameInputField.text = panelObject.ObjectName;

            if (panelObject.IsNameable)
            {
                this.initialObjectName = panelObject.ObjectName;

                this.objectNameInputField.interactable = true;
                // Removing listeners before adding stops handlers from earlier loads piling up and
                // renaming the wrong object.
                this.objectNameInputField.onValueChanged.RemoveAllListeners();
                this.objectNameInputField.onEndEdit.RemoveAllListeners();
                // Placeable objects are renamed only when editing ends, and only after validation.
                // Any other nameable object takes every keystroke directly as its ObjectName, with
                // no check.
                if (panelObject is PlaceableObject)
                {
                    this.objectNameInputField.onEndEdit.AddListener((string input) => { VerifyObjectNameValidity(input); });
                }
                else
                {
                    this.objectNameInputField.onValueChanged.AddListener((string input) => { panelObject.ObjectName = input; });
                }
            }
            else
            {
                this.objectNameInputField.interactable = false;
            }
            // positionUpdated and highlighter are inherited fields; highlighter is null when the
            // object is not an IMultipleHighlightInvoker.
            this.positionUpdated = panelObject;
            this.highlighter = panelObject as IMultipleHighlightInvoker;

            if (shouldCenter)
            {
                this.offsetX = -300f;
                this.offsetY = 0f;
            }
            else
            {
                this.offsetX = 0f;
                this.offsetY = 0f;
            }

            this.ShowPanel(true);

            // A coroutine cannot be started on an inactive GameObject, so the list background is
            // toggled only when the panel is active in the hierarchy.
            if (this.gameObject.activeInHierarchy)
            {
                StartCoroutine(this.SetObjectUITransform());
            }
        } else
        {
            this.HidePanel();
        }
    }

    /// <summary>
    /// Clears everything from the previous load. It enables this GameObject, resets the default
    /// buttons, drops the name field listeners, hides every display and the dialog, and clears the
    /// callbacks and centering.
    /// </summary>
    private void ResetPanel()
    {
        this.panelObject = null;

        Utils.AttemptEnableDisableGameObject(this.gameObject, true);
        this.defaultButtonsPanel.Reset();
        this.objectNameInputField.onValueChanged.RemoveAllListeners();
        this.objectNameInputField.onEndEdit.RemoveAllListeners();
        this.HideDisplays();
        DialogPanel.Instance.HidePanel();
        
        this.updateAction = null;
        this.objectExists = null;
        this.hideAction = null;
        this.shouldCenter = false;
    }

    private IEnumerator SetObjectUITransform()
    {
        // Objects passed to Destroy are removed only after the current update. Waiting until the
        // end of the frame means childCount excludes entries destroyed this frame and includes the
        // ones spawned during the load.
        yield return new WaitForEndOfFrame();

        this.objectUIListImage.enabled = this.objectUIList.childCount > 0;
    }

    /// <summary>
    /// Runs each frame while the panel is shown. It blocks player keyboard input while the name
    /// field has focus, and submits a non-empty name while Return is held.
    /// </summary>
    private void Update()
    {
        if (this.isDisplayed)
        {
            if (this.gameObject.activeInHierarchy && this.objectNameInputField != null)
            {
                PlayerInputController.allowPlayerKeyboardInput = !this.objectNameInputField.isFocused;
            }

            if (this.objectNameInputField.isFocused && this.objectNameInputField.text != "" && Input.GetKey(KeyCode.Return))
            {
                // GetKey stays true every frame Return is held, so this runs repeatedly. After the
                // first accepted rename, initialObjectName matches the text and later calls return
                // early.
                VerifyObjectNameValidity(this.objectNameInputField.text);
            }
        }
    }

    /// <summary>
    /// Adds a message entry under objectUIList. The header and message text colors are derived from
    /// the background color so they stay readable on it.
    /// </summary>
    public void SpawnMessageDisplay(string headerText, string messageText, Color displayBackgroundColor)
    {
        GameObject dialogueDisplay = Instantiate(this.objectPanelMessageDisplayPrefab, objectUIList);

        TextMeshProUGUI headerTextUI = dialogueDisplay.transform.Find("HeaderText").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI messageTextUI = dialogueDisplay.transform.Find("MessageText").GetComponent<TextMeshProUGUI>();
        headerTextUI.text = headerText;
        messageTextUI.text = messageText;
        headerTextUI.color = Utils.GetReadableTextColorByComponentBackgroundColor(displayBackgroundColor);
        messageTextUI.color = Utils.GetReadableTextColorByComponentBackgroundColor(displayBackgroundColor);
        dialogueDisplay.transform.GetComponent<Image>().color = displayBackgroundColor;
    }

    /// <summary>
    /// Adds an entry under objectUIList and hands it the job object and the employee title to
    /// manage.
    /// </summary>
    public void SpawnNbrOfStationedEmployeesSelector(IJobTaskObject jobTaskObject, string employeeTitle)
    {
        GameObject multipleStationedEmployeesSelector = Instantiate(this.objectPanelNbrOfStationedEmployeesSelectorPrefab, objectUIList);
        multipleStationedEmployeesSelector.GetComponent<ObjectPanelNbrOfStationedEmployeesSelectorHandler>().LoadHandler(jobTaskObject, employeeTitle);
    }

    public override void UpdatePanel()
    {
        // Hides the panel when nothing is loaded or the object has left the world. The base update
        // and the display's own update run only for an existing object.
        if (this.objectExists == null || !this.objectExists())
        {
            this.HidePanel();
            return;
        }

        base.UpdatePanel();
        this.updateAction?.Invoke();
    }

    /// <summary>
    /// Draws a connection line from a fixed world position, then starts a connection that calls
    /// connectionSuccessCallback on success.
    /// </summary>
    public void ConnectToConnectableObject(Enums.ConnectableObjectType connectableObjectType, Vector3 connectableObjectOriginPosition, IObjectConnectable connectableObject, System.Action connectionSuccessCallback)
    {
        ConnectionLineController.Instance.EnableConnectionLine(connectableObjectOriginPosition);
        ConnectionLineController.Instance.StartConnection(connectableObjectType, connectableObject, connectionSuccessCallback);
    }

    /// <summary>
    /// Same as ConnectToConnectableObject, except the line is anchored to a moving ITransform.
    /// </summary>
    public void ConnectFromMovingObject(Enums.ConnectableObjectType connectableObjectType, ITransform anchor, IObjectConnectable connectableObject, System.Action connectionSuccessCallback)
    {
        ConnectionLineController.Instance.SpawnMouseMovingConnectionLine(anchor, DataPlaceholderColors.Instance.lightGreen);
        ConnectionLineController.Instance.StartConnection(connectableObjectType, connectableObject, connectionSuccessCallback);
    }

    /// <summary>
    /// index defaults to -1 and is passed unchanged to both the line and the multiple connection.
    /// </summary>
    public void ConnectMultipleToConnectableObject(Enums.ConnectableObjectType connectableObjectType, Vector3 connectableObjectOriginPosition, IObjectConnectable connectableObject, System.Action connectionSuccessCallback, int index = -1)
    {
        ConnectionLineController.Instance.SpawnMovingConnectionLineWithStaticAnchorPoint(connectableObjectOriginPosition, ConnectionLineController.Instance.mouseAsITransform.GetComponent<ObjectAsITransform>(), DataPlaceholderColors.Instance.lightGreen, index);
        ConnectionLineController.Instance.StartMultipleConnection(connectableObjectType, connectableObject, connectionSuccessCallback, index);
    }

    /// <summary>
    /// Removes the connection with the given reference ID, then runs the optional callback.
    /// </summary>
    public void RemoveConnectableObjectConnection(string connectedObjectReferenceIDToRemove, IObjectConnectable connectedObject, System.Action callback = null)
    {
        connectedObject.ClearConnectedObjectConnection(connectedObjectReferenceIDToRemove);
        callback?.Invoke();
    }

    /// <summary>
    /// Renames the loaded object after checking the new name with BuildingController. A name
    /// differing only in case from initialObjectName is ignored: with initial "Gate A", typing
    /// "gate a" returns early and keeps "Gate A".
    /// </summary>
    public void VerifyObjectNameValidity(string attemptedObjectName)
    {
        if (this.panelObject == null || attemptedObjectName.ToLower().Equals(this.initialObjectName.ToLower()))
        {
            return;
        }

        // On a rejected name, the field reverts to the previous name and a localized message
        // containing the attempted name is shown.
        if (BuildingController.Instance.IsObjectNameValid((this.panelObject as PlaceableObject), attemptedObjectName) == false)
        {
            objectNameInputField.text = this.initialObjectName;
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValueVariables("ObjectPanelUI.cs.key.13", new string[] { attemptedObjectName }));
            return;
        }
        // The object, the field and initialObjectName are all updated, so repeating the same
        // submission is a no-op.
        this.panelObject.ObjectName = attemptedObjectName;
        objectNameInputField.text = attemptedObjectName;
        initialObjectName = attemptedObjectName;
    }

    /// <summary>
    /// Destroy is deferred until after the current update, so childCount does not shrink during the
    /// loop and every index stays valid.
    /// </summary>
    public void DestroyAllObjectPanelUIPrefabChildren()
    {
        for(int i = 0; i < objectUIList.childCount; i++)
        {
            Destroy(objectUIList.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Disables every DataDisplay child, including ones not bound to any display field.
    /// </summary>
    private void HideDisplays()
    {
        for(int i = 0; i < this.displays.Length; i++)
        {
            Utils.AttemptEnableDisableGameObject(this.displays[i].gameObject, false);
        }
    }

    /// <summary>
    /// Closes the related contract, employee and game message panels and runs the current display's
    /// hide callback. It also clears the name text, its value-changed listeners and the spawned
    /// entries before the base hide.
    /// </summary>
    public override void HidePanel()
    {
        SelectedContractUI.Instance.ToggleSelectedContract(false);
        SelectedEmployeeUI.Instance.ClosePanel();

        this.hideAction?.Invoke();
        this.objectNameInputField.onValueChanged.RemoveAllListeners();
        this.objectNameInputField.text = "";
        this.DestroyAllObjectPanelUIPrefabChildren();

        // Investigation graphics are kept while the player is interacting with patrols.
        if (!UIController.Instance.isInteractingWithPatrols)
        {
            InvestigationPanelUI.Instance.FlushRelatedUIGraphics();
        }

        GameMessagePanelUI.Instance.HidePanel();
        base.HidePanel();
    }
}
