/*
 * A pooled UI label placed over a map area, showing its name, counters of structures in it and,
 * for terminal areas, buttons that open panels for assigning employee or vehicle types. Initialize
 * must run once first: it finds child objects by name, wraps each counter in AreaData, prepares
 * the assignment containers, subscribes to minute ticks and resets. SetArea centres the label on
 * the area's nodes and picks which counters show by area kind. Update scales and fades the label
 * with camera zoom, and minute ticks refresh an open terminal's assignment values.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ZoneText : MonoBehaviour, IPoolableObject, IObserverMinutesTimeInstant
{
    private TextMeshProUGUI areaNameText;

    /// <summary>
    /// Evaluated at 1 - zoom / zoomFadeThreshold, so input 0 at the threshold rising toward 1 as
    /// zoom nears 0.
    /// </summary>
    public AnimationCurve textFadeCurve;

    private AreaData transitStructureData;
    private AreaData serviceVehicleParkingData;
    private AreaData aircraftStandData;
    private AreaData checkInDeskData;
    private AreaData staffRoomData;
    private AreaData baggageBayData;
    private AreaData securityCheckpointData;
    private AreaData secureAreaExitData;
    private AreaData passportCheckpointEntryData;
    private AreaData passportCheckpointExitData;

    private Transform optionsButtons;
    private Button assignEmployeesButton;
    private Button assignServiceVehiclesButton;

    private Transform optionsDisplay;
    private TextMeshProUGUI optionsDisplayHeaderText;
    private List<JobTaskAgentAssignmentContainerUI> jobTaskAgentAssignmentContainers;

    /// <summary>
    /// Divisor in SetSize: zoom 40 with modifier 2 gives a uniform scale of 20.
    /// </summary>
    public float sizeModifier = 1f;
    public float zoomFadeThreshold = 40f;
    /// <summary>
    /// World z given to the label whenever SetArea positions it.
    /// </summary>
    public float z;

    private GameObject employeeNeedIcon;
    private GameObject vehicleNeedIcon;

    private CanvasGroup canvasGroup;
    private Canvas canvas;
    private Canvas areaDataCanvas;
    private LayoutElement areaDataLayoutElement;

    Area currentArea;

    /// <summary>
    /// Mirrors the last EnableDisableRaycasting call so Update only touches raycasters when alpha
    /// crosses 0.95.
    /// </summary>
    private bool raycastEnabled = true;

    /// <summary>
    /// Type whose panel was last opened; minute ticks reload values for it.
    /// </summary>
    private Enums.JobTaskType selectedJobTaskAgentType;
    private bool isDisplayed;
    private bool optionsOpened;

    public Enums.ObjectPoolType ObjectPoolType => Enums.ObjectPoolType.UI;

    /// <summary>
    /// Each Find assumes the named child exists; a missing one leaves a null whose member access
    /// throws. Reset runs last because it needs the canvas, options display, area data and
    /// containers set up here.
    /// </summary>
    public void Initialize()
    {
        // Fetch main components
        areaNameText = transform.Find("AreaNameText").GetComponent<TextMeshProUGUI>();
        canvasGroup = GetComponent<CanvasGroup>();
        canvas = GetComponent<Canvas>();

        // Options buttons setup
        optionsButtons = transform.Find("OptionsButtons");
        assignEmployeesButton = optionsButtons.Find("AssignEmployeesButton").GetComponent<Button>();
        assignEmployeesButton.onClick.AddListener(() =>
        {
            OpenOptionsDisplay(Enums.JobTaskType.Employee);
        });
        assignServiceVehiclesButton = optionsButtons.Find("AssignServiceVehiclesButton").GetComponent<Button>();
        assignServiceVehiclesButton.onClick.AddListener(() =>
        {
            OpenOptionsDisplay(Enums.JobTaskType.Vehicle);
        });

        // Options display setup
        optionsDisplay = transform.Find("OptionsDisplay");
        Utils.AttemptEnableDisableGameObject(optionsDisplay.gameObject, false);
        optionsDisplayHeaderText = optionsDisplay.Find("HeaderText/Text (TMP)").GetComponent<TextMeshProUGUI>();

        employeeNeedIcon = optionsButtons.Find("EmployeeNeedIcon").gameObject;
        vehicleNeedIcon = optionsButtons.Find("VehicleNeedIcon").gameObject;

        // AreaData setup
        Transform areaData = transform.Find("AreaData");
        areaDataCanvas = areaData.GetComponent<Canvas>();
        areaDataLayoutElement = areaData.GetComponent<LayoutElement>();

        transitStructureData = new AreaData(areaData.Find("TransitStructureData"));
        serviceVehicleParkingData = new AreaData(areaData.Find("ServiceVehicleParkingData"));
        aircraftStandData = new AreaData(areaData.Find("AircraftStandData"));
        checkInDeskData = new AreaData(areaData.Find("CheckInDeskData"));
        staffRoomData = new AreaData(areaData.Find("StaffRoomData"));
        baggageBayData = new AreaData(areaData.Find("BaggageBayData"));
        securityCheckpointData = new AreaData(areaData.Find("SecurityCheckpointData"));
        secureAreaExitData = new AreaData(areaData.Find("SecureAreaExitData"));
        passportCheckpointEntryData = new AreaData(areaData.Find("PassportCheckpointEntryData"));
        passportCheckpointExitData = new AreaData(areaData.Find("PassportCheckpointExitData"));

        // Load AssignmentContainers
        jobTaskAgentAssignmentContainers = new List<JobTaskAgentAssignmentContainerUI>();

        // Children 0 and 1 are skipped; every later child is expected to carry a
        // JobTaskAgentAssignmentContainerUI and is kept in order, container i later serving type
        // i.
        for (int i = 2; i < optionsDisplay.childCount; i++)
        {
            JobTaskAgentAssignmentContainerUI jtaac = optionsDisplay.GetChild(i).GetComponent<JobTaskAgentAssignmentContainerUI>();
            jtaac.InitializeContainer();
            jobTaskAgentAssignmentContainers.Add(jtaac);
        }

        // Registers this label for NotifyMinuteHasPassedInstant callbacks.
        Singleton<TimeController>.Instance.Subscribe(this);
        Reset();
    }

    /// <summary>
    /// Only makes the label visible; its content comes from SetArea.
    /// </summary>
    public void Launch()
    {
        isDisplayed = true;
        canvas.enabled = true;
    }

    /// <summary>
    /// Returns the label to its hidden, pooled state; also used by SetArea when no node lies on the
    /// current floor.
    /// </summary>
    public void Reset()
    {
        currentArea = null;
        ToggleAreaData(false);
        Utils.AttemptEnableDisableGameObject(optionsDisplay.gameObject, false);
        optionsOpened = false;
        DisableJobTaskAgentAssignmentContainers();
        canvas.enabled = false;
        isDisplayed = false;
    }

    private void Update()
    {
        if (currentArea != null)
        {
            // The camera sits at negative z, so negating gives a positive zoom distance.
            float zoom = -Singleton<CameraController>.Instance.transform.position.z;
            SetSize(zoom);

            // Example with threshold 40: camera z -20 gives zoom 20 and alpha curve(0.5); camera z
            // -50 gives alpha 1.
            float alpha = zoom > zoomFadeThreshold ? 1f : textFadeCurve.Evaluate(1f - (zoom / zoomFadeThreshold));

            canvasGroup.alpha = alpha;

            // Clicks stop while the label is mostly faded; at exactly 0.95 neither branch runs and
            // the state stays.
            if (alpha < 0.95f && raycastEnabled)
            {
                EnableDisableRaycasting(false);
            }
            else if (alpha > 0.95f && !raycastEnabled)
            {
                EnableDisableRaycasting(true);
            }
        }
    }

    public void EnableDisableRaycasting(bool status)
    {
        // Looked up on each call; raycasters on inactive children are not found and keep their
        // state.
        UnityEngine.UI.GraphicRaycaster[] raycasters = transform.GetComponentsInChildren<UnityEngine.UI.GraphicRaycaster>();
        for (int i = 0; i < raycasters.Length; i++)
        {
            raycasters[i].enabled = status;
        }
        raycastEnabled = status;
    }

    /// <summary>
    /// area must not be null, since its ToString is read before the null check below.
    /// </summary>
    public void SetArea(Area area)
    {
        this.currentArea = area;

        areaNameText.text = area.ToString();

        if (this.currentArea != null)
        {
            float maxX = 0;
            float maxY = 0;

            float minX = float.MaxValue;
            float minY = float.MaxValue;

            // Turns true once any node passes the floor filter.
            bool firstPass = false;

            // Only zone and international areas filter nodes by the current floor; a terminal area
            // counts all its nodes.
            bool hasFloors = (area is ZoneArea || area is InternationalArea);

            for (int i = 0; i < this.currentArea.nodes.Length; i++)
            {
                if (hasFloors && this.currentArea.nodes.array[i].Floor != FloorManager.currentFloor)
                    continue;

                firstPass = true;

                Vector2 pos = this.currentArea.nodes.array[i].worldPosition;

                if (pos.x > maxX) maxX = pos.x;
                if (pos.y > maxY) maxY = pos.y;
                if (pos.x < minX) minX = pos.x;
                if (pos.y < minY) minY = pos.y;
            }

            // With no node on the current floor the label is reset and hidden, and the final
            // SetSize is skipped.
            if (!firstPass)
            {
                Reset();
                return;
            }

            // International labels are shifted 10 units on both axes: a box x 0..20 gives centre
            // 10, then 20.
            float extraDistance = area is InternationalArea ? 10 : 0;

            // Lerp at 0.5 is the midpoint of each bounding-box axis.
            Vector2 average = new Vector2(Mathf.Lerp(minX, maxX, 0.5f) + extraDistance, Mathf.Lerp(minY, maxY, 0.5f) + extraDistance);

            if (area is TerminalArea terminalArea)
            {
                // Placed at the grid person node found at the centre; no null check is made on
                // this path.
                transform.position = GridManager.GetPersonNodeFromPosition(average).worldPosition.SetZ(z);
                ToggleAreaData(true);

                SetOptionsDisplay(true, terminalArea.nbr);

                // Only the six terminal counters are shown, each through SetCounter below.
                securityCheckpointData.Toggle(false);
                secureAreaExitData.Toggle(false);
                passportCheckpointEntryData.Toggle(false);
                passportCheckpointExitData.Toggle(false);

                transitStructureData.SetCounter(terminalArea.GetCount<TransitStructureController>());
                // Service vehicle parking counts parking lots plus depots: 2 lots and 1 depot show
                // 3.
                serviceVehicleParkingData.SetCounter(terminalArea.GetCount<ParkingLotController>() 
                    + terminalArea.GetCount<VehicleDepotController>());
                aircraftStandData.SetCounter(terminalArea.GetCount<StandModel>());
                checkInDeskData.SetCounter(terminalArea.GetCount<CheckInDeskController>());
                staffRoomData.SetCounter(terminalArea.GetCount<PlaceableRoom>());
                baggageBayData.SetCounter(terminalArea.GetCount<CargoBayController>());
            }
            else if (area is ZoneArea zoneArea)
            {
                Nodes.PersonNode node = GridManager.GetPersonNodeFromPosition(average);

                // The exact centre is used only if its node belongs to this zone; otherwise, for
                // example when the centre falls outside the zone, the label goes to the zone's
                // nearest node on the current floor, and stays put if there is none.
                if (node != null && node.zoneAreaNbr == currentArea.nbr)
                {
                    transform.position = average.SetZ(z);
                }
                else
                {
                    node = this.currentArea.GetNearestNode(average, FloorManager.currentFloor);
                    if (node != null)
                    {
                        transform.position = node.worldPosition.SetZ(z);
                    }
                }

                int securityCheckpoints = zoneArea.SecurityCheckpointCount;
                int securityExits = zoneArea.SecurityExitCount;

                // A zone with neither security checkpoints nor exits shows no data block at all.
                if (securityCheckpoints == 0 && securityExits == 0)
                {
                    ToggleAreaData(false);
                }
                else
                {
                    ToggleAreaData(true);

                    securityCheckpointData.SetCounter(zoneArea.SecurityCheckpointCount);
                    secureAreaExitData.SetCounter(zoneArea.SecurityExitCount);

                    transitStructureData.Toggle(false);
                    serviceVehicleParkingData.Toggle(false);
                    aircraftStandData.Toggle(false);
                    checkInDeskData.Toggle(false);
                    staffRoomData.Toggle(false);
                    baggageBayData.Toggle(false);
                    passportCheckpointEntryData.Toggle(false);
                    passportCheckpointExitData.Toggle(false);
                }

                // Zones get no assignment buttons or need icons.
                SetOptionsDisplay(false, area.nbr);
            }
            else if (area is InternationalArea internationalArea)
            {
                Nodes.PersonNode node = GridManager.GetPersonNodeFromPosition(average);

                // Same placement rule as for zones, checked against the node's international zone
                // number.
                if (node != null && node.internationalZoneAreaNbr == currentArea.nbr)
                {
                    transform.position = average.SetZ(z);
                }
                else
                {
                    node = this.currentArea.GetNearestNode(average, FloorManager.currentFloor);
                    if (node != null)
                    {
                        transform.position = node.worldPosition.SetZ(z);
                    }
                }

                // Shown even when both counts are 0, which then display red with the bubble
                // effect.
                ToggleAreaData(true);

                passportCheckpointEntryData.SetCounter(internationalArea.PassportCheckpointEntrancesCount);
                passportCheckpointExitData.SetCounter(internationalArea.PassportCheckpointExitsCount);

                transitStructureData.Toggle(false);
                serviceVehicleParkingData.Toggle(false);
                aircraftStandData.Toggle(false);
                checkInDeskData.Toggle(false);
                staffRoomData.Toggle(false);
                baggageBayData.Toggle(false);
                securityCheckpointData.Toggle(false);
                secureAreaExitData.Toggle(false);

                SetOptionsDisplay(false, area.nbr);
            }
        }

        // Sets the scale right away rather than waiting for the next Update.
        SetSize(-Singleton<CameraController>.Instance.transform.position.z);
    }

    private void SetSize(float z)
    {
        // The parameter z shadows the field; this is the zoom distance, not the label depth.
        transform.localScale = Vector3.one * z / sizeModifier;
    }

    /// <summary>
    /// For terminals, each need icon shows when JobTaskController reports unclaimed tasks for
    /// unassigned agent types of that kind in this terminal.
    /// </summary>
    private void SetOptionsDisplay(bool isTerminalArea, int areaNbr)
    {
        Utils.AttemptEnableDisableGameObject(optionsButtons.gameObject, isTerminalArea);
        Utils.AttemptEnableDisableGameObject(assignEmployeesButton.gameObject, isTerminalArea);
        Utils.AttemptEnableDisableGameObject(assignServiceVehiclesButton.gameObject, isTerminalArea);

        if (!isTerminalArea)
        {
            Utils.AttemptEnableDisableGameObject(employeeNeedIcon, false);
            Utils.AttemptEnableDisableGameObject(vehicleNeedIcon, false);
        }
        else
        {
            Utils.AttemptEnableDisableGameObject(employeeNeedIcon,
                Singleton<JobTaskController>.Instance.UnclaimedJobTasksForUnassignedJobTaskAgentTypesInTerminalExist(areaNbr,
                Enums.JobTaskType.Employee));

            Utils.AttemptEnableDisableGameObject(vehicleNeedIcon,
                Singleton<JobTaskController>.Instance.UnclaimedJobTasksForUnassignedJobTaskAgentTypesInTerminalExist(areaNbr,
                Enums.JobTaskType.Vehicle));
        }
    }

    /// <summary>
    /// ignoreLayout keeps a hidden block from taking layout space. Hiding also switches off all ten
    /// counters; showing leaves each counter to the caller.
    /// </summary>
    private void ToggleAreaData(bool status)
    {
        areaDataCanvas.enabled = status;
        areaDataLayoutElement.ignoreLayout = !status;

        if (status == false)
        {
            transitStructureData.Toggle(false);
            serviceVehicleParkingData.Toggle(false);
            aircraftStandData.Toggle(false);
            checkInDeskData.Toggle(false);
            staffRoomData.Toggle(false);
            baggageBayData.Toggle(false);
            securityCheckpointData.Toggle(false);
            secureAreaExitData.Toggle(false);
            passportCheckpointEntryData.Toggle(false);
            passportCheckpointExitData.Toggle(false);
        }
    }

    /// <summary>
    /// Called on each game minute through the TimeController subscription.
    /// </summary>
    public void NotifyMinuteHasPassedInstant()
    {
        // Fail safe.
        if (isDisplayed && currentArea == null)
        {
            isDisplayed = false;
        }

        // Only change the data displayed if it is already open
        if (isDisplayed && currentArea is TerminalArea)
        {
            LoadJobTaskAgentAssignmentContainers(selectedJobTaskAgentType, true);
        }
    }

    /// <summary>
    /// Presence is checked through AreaManager&lt;TerminalArea&gt; for every area kind; if found,
    /// SetArea recomputes position and counters. Otherwise a displayed label makes GridController
    /// switch zone area texts off and back on.
    /// </summary>
    public void UpdateArea()
    {
        // If our displayed area is still present, update:
        if (currentArea != null && AreaManager<TerminalArea>.GetArea(currentArea.nbr) != null)
        {
            SetArea(this.currentArea);
        }
        else if (isDisplayed)
        {
            // The currently displayed area is gone...
            // Update the system.
            SingletonNonDestroy<GridController>.Instance.ToggleAreaTexts(false, Area.AreaType.Zone);
            SingletonNonDestroy<GridController>.Instance.ToggleAreaTexts(true, Area.AreaType.Zone);
        }
    }

    /// <summary>
    /// Clicking the open type's button again closes the panel; clicking the other type, or any
    /// button while closed, reloads the panel for that type from scratch.
    /// </summary>
    public void OpenOptionsDisplay(Enums.JobTaskType jobTaskType)
    {
        // If we are trying to open the options display for the same type or the display is open, close it
        if (optionsOpened && jobTaskType == selectedJobTaskAgentType)
        {
            Utils.AttemptEnableDisableGameObject(optionsDisplay.gameObject, false);
            optionsOpened = false;
        }
        else
        {
            optionsOpened = true;
            selectedJobTaskAgentType = jobTaskType;
            LoadJobTaskAgentAssignmentContainers(jobTaskType, false);
        }
    }

    private void LoadJobTaskAgentAssignmentContainers(Enums.JobTaskType jobTaskType, bool updateOnly)
    {
        // A full load clears every container, sets the localized header for the type and shows the
        // panel; update-only just rewrites values.
        if (!updateOnly)
        {
            DisableJobTaskAgentAssignmentContainers();
            optionsDisplayHeaderText.text = jobTaskType == Enums.JobTaskType.Employee ?
                LocalizationManager.GetLocalizedValue("ZoneText.cs.key.0") : LocalizationManager.GetLocalizedValue("ZoneText.cs.key.1");
            Utils.AttemptEnableDisableGameObject(optionsDisplay.gameObject, true);
        }

        // Indexed [terminal number, type as int]; for each type both the current terminal's row
        // and row 0 are passed to the container.
        int[,] assignmentStats = jobTaskType == Enums.JobTaskType.Employee ?
            Singleton<JobTaskController>.Instance.GetEmployeeTerminalAssignmentStats() :
            Singleton<JobTaskController>.Instance.GetServiceVehicleTerminalAssignmentStats();

        // There is an individual container for each employee type
        if (jobTaskType == Enums.JobTaskType.Employee)
        {
            List<Enums.EmployeeType> employeeTypes = Singleton<AirportController>.Instance.GetTerminalAssignableStaff();
            List<Enums.EmployeeType> employeeTypesWithUnclaimedJobTasks = Singleton<JobTaskController>
                .Instance.GetEmployeeTypesWithUnclaimedJobTasksInTerminal(currentArea.nbr);

            // Container i serves type i, so there must be at least as many containers as types;
            // extra containers stay reset after a full load.
            for (int i = 0; i < employeeTypes.Count; i++)
            {
                Enums.EmployeeType eType = employeeTypes[i];
                jobTaskAgentAssignmentContainers[i].SetContainerValues(currentArea.nbr, eType,
                    assignmentStats[currentArea.nbr, (int)eType], assignmentStats[0, (int)eType],
                    employeeTypesWithUnclaimedJobTasks.Contains(eType));
            }
        }
        else
        {
            // Different containers get different values.
            Enums.VehicleType[] serviceVehicleTypes = Singleton<TrafficController>.Instance.GetArrayOfServiceVehicleTypes(false);
            List<Enums.VehicleType> serviceVehicleTypesWithUnclaimedJobTasks = Singleton<JobTaskController>
                .Instance.GetVehicleTypesWithUnclaimedJobTasksInTerminal(currentArea.nbr);

            for (int i = 0; i < serviceVehicleTypes.Length; i++)
            {
                Enums.VehicleType vType = serviceVehicleTypes[i];
                jobTaskAgentAssignmentContainers[i].SetContainerValues(currentArea.nbr, vType,
                    assignmentStats[currentArea.nbr, (int)vType], assignmentStats[0, (int)vType],
                    serviceVehicleTypesWithUnclaimedJobTasks.Contains(vType));
            }
        }
    }

    private void DisableJobTaskAgentAssignmentContainers()
    {
        for (int i = 0; i < jobTaskAgentAssignmentContainers.Count; i++)
        {
            jobTaskAgentAssignmentContainers[i].ResetContainerValues();
        }
    }
}

/// <summary>
/// Wraps one counter element: its text, background image, bubble effect and a toggle bound to the
/// element's game object.
/// </summary>
public class AreaData
{
    private readonly System.Action<bool> toggleObject;
    private readonly TextMeshProUGUI text;
    private readonly Image backgroundImage;
    private BubbleEffectHandler bubbleEffectHandler;

    public AreaData(Transform areaDataTransform)
    {
        toggleObject = (value) => Utils.AttemptEnableDisableGameObject(areaDataTransform.gameObject, value);
        // Passing true includes inactive children, so lookups work while the element is hidden at
        // setup.
        text = areaDataTransform.GetComponentInChildren<TextMeshProUGUI>(true);
        backgroundImage = areaDataTransform.GetComponent<Image>();
        bubbleEffectHandler = areaDataTransform.GetComponentInChildren<BubbleEffectHandler>(true);
    }

    /// <summary>
    /// A zero count shows light red and starts the bubble effect with (0.1f, 2); any other count
    /// shows light green with the effect stopped. The effect is started after Toggle(true) because
    /// Toggle always stops it first.
    /// </summary>
    public void SetCounter(int counter)
    {
        text.text = counter.ToString();
        backgroundImage.color = (counter == 0) ? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
        Toggle(true);

        if (counter == 0)
        {
            bubbleEffectHandler.EnableBubbleEffect(0.1f, 2);
        }
        else
        {
            bubbleEffectHandler.DisableBubbleEffect();
        }
    }

    /// <summary>
    /// Stopping the bubble effect first means any shown or hidden counter starts without it until
    /// SetCounter sees a zero.
    /// </summary>
    public void Toggle(bool value)
    {
        bubbleEffectHandler.DisableBubbleEffect();
        toggleObject(value);
    }
}
