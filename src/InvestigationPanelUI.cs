/*
 * Drives a single UI panel that shows either a failed-pathfinding report or a live incident
 * report, and hosts two mouse-driven tools: a pathfinding analysis and patrol route creation,
 * editing and removal. InitializePanel must run once before anything else, because it caches the
 * arrow images, the incident containers, the colors and the animation handler, and it subscribes
 * to TimeController so NotifyMinuteHasPassedInstant fires every game minute. The tools run as
 * coroutines that poll the mouse every frame. Shared fields (originPosition, targetPosition,
 * pathValidated, pathFound and their multi-step counterparts) link those coroutines to the
 * path-request callbacks, which set a flag that releases the waiting loop. All drawing goes
 * through ConnectionLineController and MultipleSelectionHighlightContoller, and
 * FlushRelatedUIGraphics wipes both before each redraw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Nodes;

/// <summary>
/// Singleton panel that also receives per-minute ticks through IObserverMinutesTimeInstant.
/// ShowHidePanel is the only member that changes isDisplayed, and every hide also calls ResetPanel,
/// which drops the loaded report.
/// </summary>
public class InvestigationPanelUI : Singleton<InvestigationPanelUI>, IObserverMinutesTimeInstant
{
    /////////////////////////////////////////////////////////////////////////////////v/////////////////////
    IInvestigationData investigationData;
    /// <summary>
    /// Logical visibility, set before the show or hide animation runs, so repeated show or hide
    /// requests are ignored. The investigationData field above it holds the loaded report and is
    /// null while the panel is used by a tool without a report.
    /// </summary>
    public bool isDisplayed;
    public Canvas canvas;
    public Image headerDisplay;
    public Image headerIcon;
    public TextMeshProUGUI headerText;
    public Button closeButton;

    /// <summary>
    /// Shows the incidentCamera view while an incident is active. EnableDisableIncidentCamera swaps
    /// it with displayIcon when the incident is not active.
    /// </summary>
    public RawImage displayCameraImage;
    public Image displayIcon;
    public Transform incidentButtonArea;
    /// <summary>
    /// Turned off by ResetPanel and turned back on by every call to CenterIncidentCameraOnIncident,
    /// which Update makes each frame while a report is displayed.
    /// </summary>
    public Camera incidentCamera;

    [Space(10)]
    public Canvas pathfindingDisplay;
    public Canvas positionSelectionDisplay;
    public Image reportIcon;
    public TextMeshProUGUI invokerValueText;
    public TextMeshProUGUI actionValueText;
    public Transform directionArrowsTransform;
    /// <summary>
    /// Filled by InitializePanel from the children of directionArrowsTransform. Their hierarchy
    /// order is the order in which AnimateDirectionArrows lights them.
    /// </summary>
    Image[] directionArrows;
    public Image resultIcon;
    public TextMeshProUGUI originPositionValueText;
    public TextMeshProUGUI originZoneValueText;
    public TextMeshProUGUI originFloorValueText;
    public TextMeshProUGUI originSecureAreaValueText;
    public TextMeshProUGUI originInternationalAreaValueText;
    public TextMeshProUGUI originTerminalValueText;
    /// <summary>
    /// Set to displayFailColor by ResetPathfindingDisplayStatus and to the pass or fail color when
    /// a result arrives.
    /// </summary>
    public Image targetDisplayImage;
    public TextMeshProUGUI targetPositionValueText;
    public TextMeshProUGUI targetZoneValueText;
    public TextMeshProUGUI targetFloorValueText;
    public TextMeshProUGUI targetSecureAreaValueText;
    public TextMeshProUGUI targetInternationalAreaValueText;
    public TextMeshProUGUI targetTerminalValueText;

    [Space(10)]
    public Transform incidentContainerDisplayTransform;
    public Canvas incidentDisplay;
    public TextMeshProUGUI headerValueText;
    public TextMeshProUGUI descriptionValueText;
    public TextMeshProUGUI startTimeValueText;
    public TextMeshProUGUI durationValueText;
    public TextMeshProUGUI endTimeValueText;
    public TextMeshProUGUI statusValueText;
    public Button locateIncidentButton;
    public Button locateResponseUnitButton;
    /// <summary>
    /// Fixed pool of containers, inactive ones included. SpawnIncidentContainer fills the first
    /// free one, so when all are in use a new incident gets no container.
    /// </summary>
    IncidentContainerUI[] allIncidentContainers;

    [Space(10)]    
    PanelAnimationHandler panelAnimationHandler;
    /// <summary>
    /// Captured from the header's inspector color in InitializePanel, so
    /// ResetPathfindingDisplayStatus can restore it after a pass or fail tint.
    /// </summary>
    Color originalHeaderColor;
    Color passColor;
    Color displayFailColor;
    /// <summary>
    /// lineFailColor marks invalid mouse positions and failed path lines in the world;
    /// displayFailColor tints the panel's own images.
    /// </summary>
    Color lineFailColor;

    //Utitlity variables pathfinding
    bool isAnalyzingPath;
    /// <summary>
    /// isAnalyzingPath (above) blocks ShowHidePanel from hiding while AnalyzePath runs.
    /// pathValidated is cleared on each origin click and set by OnPathFound or OnVehiclePathFound;
    /// AnalyzePath waits for it and AnimateDirectionArrows loops until it is set.
    /// </summary>
    bool pathValidated;
    /// <summary>
    /// True only when the request reported success and the returned path starts at the origin and
    /// ends at the target within the callback's tolerance.
    /// </summary>
    bool pathFound;
    /// <summary>
    /// Vector3.zero is the "not yet chosen" marker in AnalyzePath; both positions go back to zero
    /// after each result so the next click starts a new origin.
    /// </summary>
    Vector3 originPosition;
    Vector3 targetPosition;
    /// <summary>
    /// Kept in a field because the callbacks and PlotPath choose tolerances, line widths and
    /// cursor-free behaviour from it after the request was sent.
    /// </summary>
    Enums.AgentType agentType;

    //Multi-step -Utitlity variables pathfinding
    bool multiStepPathValidated;
    /// <summary>
    /// multiStepPathValidated (above) and multiStepPathFound are written only by
    /// OnMultiplePathFound. RequestMultiStepPath clears both before each leg request and waits for
    /// the validated flag.
    /// </summary>
    bool multiStepPathFound;
    /// <summary>
    /// One concatenated node list for every waypoint combination whose legs all succeeded. It is
    /// rebuilt on each multi-step analysis.
    /// </summary>
    List<List<Node>> compiledMultiStepPaths;
    /// <summary>
    /// Nodes of the last successful leg, or null after a failed one.
    /// </summary>
    Node[] foundMultiStepPath;

    //Utility variables patrol
    Patrol currentPatrol;
    /// <summary>
    /// Copy of an existing patrol's route taken when editing starts, so TrySaveCurrentPatrol can
    /// restore it if the player declines. currentPatrol (above) is the patrol being built or
    /// edited.
    /// </summary>
    List<Vector3> originalRoute;
    /////////////////////////////////////////////////////////////////////////////////^/////////////////////


    
    //#INITIALIZE
    private void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Must run before any other member is used: fields filled here are dereferenced by ResetPanel,
    /// ShowHidePanel and the tools.
    /// </summary>
    public void InitializePanel()
    {
        //General
        directionArrows = directionArrowsTransform.GetComponentsInChildren<Image>();
        // The close button force-disables both analysis tools in UIController before hiding, which
        // the other hide paths do not do.
        closeButton.onClick.AddListener(delegate { ShowHidePanel(false, true); });
        // Passing true includes inactive children, so containers that start hidden still join the
        // pool.
        allIncidentContainers = incidentContainerDisplayTransform.GetComponentsInChildren<IncidentContainerUI>(true);
        for (int i = 0; i < allIncidentContainers.Length; i++)
        {
            allIncidentContainers[i].Initialize();
        }
        locateIncidentButton.onClick.AddListener(delegate { LocateIncident(); });
        locateResponseUnitButton.onClick.AddListener(delegate { LocateIncidentResponseUnit(); });
        panelAnimationHandler = this.transform.GetComponent<PanelAnimationHandler>();
        originalHeaderColor = headerDisplay.color;
        passColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
        displayFailColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
        lineFailColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.darkRed;
        // After this call TimeController drives NotifyMinuteHasPassedInstant, which also keeps the
        // incident containers updated.
        Singleton<TimeController>.Instance.Subscribe(this);
        // ResetPanel loops over directionArrows and reads headerDisplay colors, so it has to come
        // after the caching above.
        ResetPanel();

        //Set active and hide
        SetCanvas(false);
        // Only the Canvas is switched off; the GameObject stays active so Update keeps running and
        // StartCoroutine can be called on this component.
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows only when hidden and hides only when shown. A hide request is also ignored while
    /// isAnalyzingPath is true, so AnalyzePath clears that flag before asking to hide.
    /// </summary>
    public void ShowHidePanel(bool status, bool forceDisableTools = false)
    {
        // Uses the agentType field, which holds the agent type of the last analysis.
        if (forceDisableTools)
        {
            Singleton<UIController>.Instance.EnableDisablePathfindingAnalysis(agentType, false);
            Singleton<UIController>.Instance.EnableDisableZoneAnalysis(false);
        }

        if (status && !isDisplayed)
        {
            isDisplayed = true;
            SetCanvas(true);
            panelAnimationHandler.EnableDisableAnimation(true);
        }
        else if (!status && isDisplayed && !isAnalyzingPath)
        {
            isDisplayed = false;
            // SetCanvas is passed to the animation handler as a callback instead of disabling the
            // canvas here.
            panelAnimationHandler.EnableDisableAnimation(false, SetCanvas);
            // Clears investigationData and disables the incident camera, so hiding always discards
            // the loaded report.
            ResetPanel();
            Singleton<UIController>.Instance.SetNormalCursor();
        }
    }

    /// <summary>
    /// Touches only the Canvas component, never the GameObject.
    /// </summary>
    public void SetCanvas(bool status)
    {
        canvas.enabled = status;
    }

    //Try hide panel
    public void TryHidePanel(IInvestigationData removedInvestigationData)
    {
        // Compares references. A removal of a different report leaves the panel alone. When no
        // report is loaded and null is passed, the panel hides as well.
        if (investigationData == removedInvestigationData)
        {
            ShowHidePanel(false);
        }
    }

    //#LOAD
    public bool TryLoadPanel(IInvestigationData investigationData)
    {
        // A true return does not mean the panel stays open: LoadPanel can still hide it when a
        // pathfinding report lacks valid positions.
        if (investigationData == null || investigationData.InvestigationType == Enums.InvestigationType.None)
        {
            return false;
        }

        LoadPanel(investigationData);
        return true;
    }

    /// <summary>
    /// Order matters: the hide call runs ResetPanel, which nulls investigationData, so the new
    /// report is stored only afterwards. The hide only takes effect if the panel is showing and no
    /// analysis is running.
    /// </summary>
    private void LoadPanel(IInvestigationData investigationData)
    {
        //If already showing display another panel, remove it first
        if (investigationData != null)
        {
            ShowHidePanel(false);
        }

        this.investigationData = investigationData;
        // Index 2 hides the waiting overlay and switches to the pathfinding layout. The Incident
        // branch below swaps the layout back.
        SetPositionSelectionDisplay(2);

        Enums.InvestigationType investigationType = investigationData.InvestigationType;
        if (investigationType == Enums.InvestigationType.Pathfinding)
        {
            FailedActivityData failedActivityData = investigationData.FailedActivityData;
            if (failedActivityData != null && failedActivityData.IsPositionsValid)
            {
                Vector3 originPosition = failedActivityData.OriginPosition;
                Vector3 targetPosition = failedActivityData.TargetPosition;
                headerText.text = LocalizationManager.GetLocalizedValue("InvestigationPanelUI.cs.key.0").ToUpper();
                // Passes false as the result, so a loaded failed-activity report always shows the
                // fail colors and cross icon.
                SetPathfindingTexts(false, originPosition, targetPosition, failedActivityData.AgentType, failedActivityData.ActivityText);
            }
            else //If investigation data is corrupted, exit straight away (can happen for failed activities that are from unspecified agent types (e.g. Path Person) and do not include origin and destination AND create no indiviual reports)
            {
                ShowHidePanel(false);
                return;
            }
        }
        else if (investigationType == Enums.InvestigationType.Incident)
        {
            // Swaps the two sub-canvases. UpdateInvestigationPanel then fills the fields and
            // chooses between the live camera view and the incident icon.
            pathfindingDisplay.enabled = false;
            incidentDisplay.enabled = true;
            headerText.text = LocalizationManager.GetLocalizedValue("InvestigationPanelUI.cs.key.4").ToUpper();
            UpdateInvestigationPanel();
        }

        // Reached for a valid pathfinding report and for any incident report.
        ShowHidePanel(true);
    }

    //#CAMERA
    private void Update()
    {
        // The check does not look at the report type, so the camera follows the investigated
        // object for pathfinding reports too.
        if (isDisplayed && investigationData != null)
        {
            CenterIncidentCameraOnIncident();
        }
    }

    //#UPDATE
    public void NotifyMinuteHasPassedInstant()
    {
        // Incident reports are refreshed every game minute while shown. A displayed panel with no
        // report and no running analysis is closed on the next tick.
        if (isDisplayed)
        {
            if (investigationData != null)
            {
                if (investigationData.InvestigationType == Enums.InvestigationType.Incident)
                {
                    UpdateInvestigationPanel();
                }
            }
            else if (!isAnalyzingPath)
            {
                ShowHidePanel(false);
            }
        }

        // Runs whether or not the panel is shown, so the on-screen containers keep counting while
        // it is closed.
        UpdateIncidentContainers();
    }

    //PATHFINDING ANALYSIS
    public void StartPathfindingAnalysis(Enums.AgentType agentType)
    {
        // Opens the panel and sets a cursor matching the agent kind; other agent types keep the
        // current cursor. UIController.pathfindingAnalysisActive must already be true, or
        // AnalyzePath ends on its first frame.
        ShowHidePanel(true);
        switch (agentType)
        {
            case Enums.AgentType.Passenger:
            case Enums.AgentType.Employee:
            case Enums.AgentType.SecurityEmployee:
            case Enums.AgentType.Contractor:
                Singleton<UIController>.Instance.SetPersonCursor();
                break;
            case Enums.AgentType.Aircraft:
                Singleton<UIController>.Instance.SetAircraftCursor();
                break;
            case Enums.AgentType.Asset:
                Singleton<UIController>.Instance.SetAssetCursor();
                break;
            case Enums.AgentType.Vehicle:
                Singleton<UIController>.Instance.SetVehicleCursor();
                break;
        }

        StartCoroutine(AnalyzePath(agentType));
    }

    /// <summary>
    /// Frame-by-frame state machine driven by originPosition and targetPosition. When both are zero
    /// it waits for an origin click. With an origin set it waits for a target click. With both set
    /// it sends one path request, waits for the callback, shows the result and returns both to
    /// zero. It loops until the tool is switched off, Escape is pressed or the right mouse button
    /// is held.
    /// </summary>
    IEnumerator AnalyzePath(Enums.AgentType agentType)
    {
        isAnalyzingPath = true;
        originPosition = Vector3.zero;
        targetPosition = Vector3.zero;
        SetPositionSelectionDisplay(0);
        this.agentType = agentType;

        Vector3 currentMousePosition = Vector3.zero;
        PersonNode tempPersonNode = null;
        ConveyorBeltNode tempConveyorBeltNode = null;
        RoadNode tempRoadNode = null;
        TaxiwayNode tempTaxiwayNode = null;
        // Road and taxiway agents snap to 2-unit cells offset by half a unit; people and assets
        // snap to 1-unit cells without offset.
        float mouseSnapValue = agentType == Enums.AgentType.Vehicle || agentType == Enums.AgentType.Aircraft ? 2f : 1f;
        Vector2 mouseOffsetValue = agentType == Enums.AgentType.Vehicle || agentType == Enums.AgentType.Aircraft ? new Vector2(0.5f, 0.5f) : Vector2.zero;
        bool selectionPossible = false;

        while (true)
        {
            //Check termination
            if (!Singleton<UIController>.Instance.pathfindingAnalysisActive || Input.GetKeyDown(KeyCode.Escape) || Input.GetMouseButton(1))
            {
                // The flag is cleared first because ShowHidePanel ignores hide requests while an
                // analysis is running.
                isAnalyzingPath = false;
                Singleton<UIController>.Instance.EnableDisablePathfindingAnalysis(agentType, false);
                ShowHidePanel(false);

                yield break;
            }

            //Create highlight at mouse position & validate it's valid
            Vector3 mousePosition = Utils.SetZ(Singleton<CameraController>.Instance.GetMousePostionSnapped(mouseSnapValue, mouseOffsetValue), FloorManager.currentFloor);
            // Node lookups run only when the snapped cell changes. selectionPossible and the temp
            // nodes keep their last values while the mouse stays in one cell.
            if (mousePosition != currentMousePosition)
            {
                currentMousePosition = mousePosition;
                selectionPossible = false;
                switch (agentType)
                {
                    case Enums.AgentType.Passenger:
                    case Enums.AgentType.Employee:
                    case Enums.AgentType.SecurityEmployee:
                    case Enums.AgentType.Contractor:
                        tempPersonNode = GridManager.GetPersonNodeFromPosition(mousePosition);
                        selectionPossible = tempPersonNode != null && tempPersonNode.isWalkable;
                        break;
                    case Enums.AgentType.Asset:
                        tempConveyorBeltNode = Singleton<ConveyorBeltSystemController>.Instance.GetConveyorBeltNodeAtPosition(mousePosition);
                        selectionPossible = tempConveyorBeltNode != null && tempConveyorBeltNode.activated;
                        break;
                    case Enums.AgentType.Vehicle:
                        tempRoadNode = Singleton<TrafficController>.Instance.GetNearestNode(mousePosition, Enums.RoadType.Both);
                        // A vehicle cell is valid only when the nearest node of either road type
                        // is activated, drivable and within 3 units. For example, a nearest node 4
                        // units away rejects the cell even though a road exists.
                        selectionPossible = tempRoadNode != null && tempRoadNode.activated && !tempRoadNode.nodeNonDrivable && Utils.GetDistance(tempRoadNode.worldPosition, mousePosition) <= 3;
                        break;
                    case Enums.AgentType.Aircraft:
                        tempTaxiwayNode = Singleton<TaxiwayController>.Instance.GetNearestNode(mousePosition);
                        // Aircraft cells follow the same 3-unit rule against the nearest active
                        // taxiway node, with no drivability check.
                        selectionPossible = tempTaxiwayNode != null && tempTaxiwayNode.activated && Utils.GetDistance(tempTaxiwayNode.worldPosition, mousePosition) <= 3;
                        break;
                }

                // Green when the cell can be picked, red otherwise. Asset highlights get a -0.03 z
                // offset.
                SelectionHighlightController.Instance.SetSelectionHighlighter(mousePosition, new Vector2(mouseSnapValue, mouseSnapValue), Vector2.zero, "Weather", 0, selectionPossible ? passColor : lineFailColor, Enums.SelectionImage.Square, agentType == Enums.AgentType.Asset ? -0.03f : 0f);
            }

            //Check if origin position has been set
            if (originPosition == Vector3.zero) 
            {
                // Clicking an origin starts a new run: the result flags are cleared, the panel
                // shows the calculation overlay and the arrow animation starts. The animation
                // keeps looping through the target selection until a result arrives.
                if (Input.GetMouseButtonDown(0) && selectionPossible) //Toggle origin position
                {
                    pathValidated = false;
                    pathFound = false;
                    ResetPathfindingDisplayStatus();
                    StartCoroutine(AnimateDirectionArrows());

                    // Removes the previous result's lines before the mouse-following line is drawn
                    // from the new origin.
                    FlushRelatedUIGraphics();
                    originPosition = mousePosition;
                    Singleton<ConnectionLineController>.Instance.SpawnMouseMovingConnectionDirectionLineWithStaticAnchorPoint(originPosition, SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow, agentType == Enums.AgentType.Aircraft || agentType == Enums.AgentType.Vehicle ? 1f : 0.75f);
                    // The activity text is the localized label for this key plus the agent type
                    // key in parentheses. SetOriginPathfindingTexts then localizes that combined
                    // string again.
                    SetOriginPathfindingTexts(originPosition, agentType, LocalizationManager.GetLocalizedValue("InvestigationPanelUI.cs.key.3") + " (" + LocalizationManager.GetGenericKeyFromEnum(agentType) + ")");
                }
            }
            else 
            { 
                // A non-zero origin means the origin is fixed, so left clicks now pick the target.
                if (targetPosition == Vector3.zero) //Origin has already been set, check if target is set
                {

                    if (Input.GetMouseButtonDown(0) && selectionPossible) //Toggle target position
                    {
                        // The selection does not run until the next frame, because the both-set
                        // branch is only reached on a later loop pass.
                        targetPosition = mousePosition;
                        // Removes the mouse-following line so only the static origin-to-target
                        // line below remains while the result is pending.
                        FlushRelatedUIGraphics();
                    }
                }
                else //Both origin and target are set, validate path and visually display result
                {
                    // This branch runs once per origin and target pair and then blocks inside the
                    // wait loop below, so the cursor highlight stops updating until the result
                    // arrives.
                    SelectionHighlightController.Instance.HideSelectionHighlight();
                    Singleton<ConnectionLineController>.Instance.SpawnStaticConnectionLine(originPosition, targetPosition, SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow, 0.5f);

                    switch (agentType)
                    {
                        case Enums.AgentType.Passenger:
                        case Enums.AgentType.Employee:
                        case Enums.AgentType.SecurityEmployee:

                            // Permissions are built from the origin node's zones.
                            PersonPermissions permissions = new PersonPermissions();
                            PersonNode originNode = SingletonNonDestroy<GridController>.Instance.GetPersonNodeFromPosition(originPosition);
                            // Staff may cross the None, StaffZone and InternationalZone specific
                            // zones. Passengers get only the specific zone they start in.
                            if (agentType != Enums.AgentType.Passenger)
                            {
                                permissions.AddToAllowedSpecificZoneType(Enums.SpecificZoneType.None);
                                permissions.AddToAllowedSpecificZoneType(Enums.SpecificZoneType.StaffZone);
                                permissions.AddToAllowedSpecificZoneType(Enums.SpecificZoneType.InternationalZone);
                                permissions.internationalAccess = true;
                            }
                            else
                            {
                                if (originNode.SpecificZoneType == Enums.SpecificZoneType.InternationalZone)
                                {
                                    permissions.AddToAllowedSpecificZoneType(Enums.SpecificZoneType.InternationalZone);
                                    permissions.internationalAccess = true;
                                }
                                else
                                {
                                    permissions.AddToAllowedSpecificZoneType(Enums.SpecificZoneType.None);
                                }
                            }

                            // Security employees get both generic zones and unrestricted access.
                            // Other people get only the origin's generic zone, and none at all if
                            // the origin is in neither an open nor a secure zone.
                            if (agentType == Enums.AgentType.SecurityEmployee)
                            {
                                permissions.AddToAllowedGenericZoneType(Enums.GenericZoneType.OpenZone);
                                permissions.AddToAllowedGenericZoneType(Enums.GenericZoneType.SecureZone);
                                permissions.unrestrictedAccess = true;
                            }
                            else
                            {
                                if (originNode.GenericZoneType == Enums.GenericZoneType.OpenZone)
                                {
                                    permissions.AddToAllowedGenericZoneType(Enums.GenericZoneType.OpenZone);
                                }
                                else if (originNode.GenericZoneType == Enums.GenericZoneType.SecureZone)
                                {
                                    permissions.AddToAllowedGenericZoneType(Enums.GenericZoneType.SecureZone);
                                }
                            }

                            bool isMultiStep = false;
                            PersonNode targetNode = null;
                            // Multi-step applies to passengers and employees who start in an open
                            // or secure zone whose specific zone is None or International, or to
                            // employees starting in specific zone None. The target must also lie
                            // in an open or secure zone with specific zone None or International
                            // and differ from the origin in at least one of the two zone kinds.
                            // Employee routes between the secure zone and the international zone
                            // are excluded. For example, a passenger going from an open/None cell
                            // to a secure/None cell becomes multi-step through a security
                            // checkpoint, while open/None to open/None stays a single request.
                            if (((agentType == Enums.AgentType.Passenger || agentType == Enums.AgentType.Employee) && (originNode.GenericZoneType == Enums.GenericZoneType.OpenZone || originNode.GenericZoneType == Enums.GenericZoneType.SecureZone) && (originNode.SpecificZoneType == Enums.SpecificZoneType.None || originNode.SpecificZoneType == Enums.SpecificZoneType.InternationalZone)) || (agentType == Enums.AgentType.Employee && originNode.SpecificZoneType == Enums.SpecificZoneType.None))
                            {
                                targetNode = SingletonNonDestroy<GridController>.Instance.GetPersonNodeFromPosition(targetPosition);
                                if (targetNode != null && (targetNode.GenericZoneType == Enums.GenericZoneType.OpenZone || targetNode.GenericZoneType == Enums.GenericZoneType.SecureZone) &&
                                    (targetNode.SpecificZoneType == Enums.SpecificZoneType.None || targetNode.SpecificZoneType == Enums.SpecificZoneType.InternationalZone || (agentType == Enums.AgentType.Employee && targetNode.SpecificZoneType == Enums.SpecificZoneType.None)) &&
                                    (originNode.GenericZoneType != targetNode.GenericZoneType || originNode.SpecificZoneType != targetNode.SpecificZoneType) && !((agentType == Enums.AgentType.Employee) && (originNode.GenericZoneType == Enums.GenericZoneType.SecureZone && targetNode.SpecificZoneType == Enums.SpecificZoneType.InternationalZone || (originNode.SpecificZoneType == Enums.SpecificZoneType.InternationalZone && targetNode.GenericZoneType == Enums.GenericZoneType.SecureZone))))
                                {
                                    isMultiStep = true;
                                }
                            }

                            // The multi-step coroutine reports through OnPathFound, so the wait
                            // loop below releases the same way as for a single request.
                            if (isMultiStep) //Is currently performing a multi-step path (which again might contain more than one possible path option, but the selction must work for all options)
                            {
                                StartCoroutine(RequestMultiStepPath(agentType, originNode, targetNode, permissions));
                            }
                            else //is performing a simple path (independent or the limited to a single step path option due to general and specific zone limitations)
                            {
                                // Single request with origin-derived permissions; OnPathFound sets
                                // pathValidated when the manager answers.
                                Singleton<PathRequestManagerPerson>.Instance.RequestPath(originPosition, targetPosition, OnPathFound, permissions, LogPathfinding);
                            }                            
                            break; 
                        case Enums.AgentType.Contractor:
                            PersonPermissions permissionsContractor = new PersonPermissions();
                            // Contractors get global access, so their request ignores zone rules.
                            permissionsContractor.globalAccess = true;
                            Singleton<PathRequestManagerPerson>.Instance.RequestContractorPath(originPosition, targetPosition, OnPathFound, permissionsContractor, LogPathfinding);
                            break;
                        case Enums.AgentType.Asset:
                            Singleton<PathRequestManagerConveyorBelt>.Instance.RequestPath(originPosition, targetPosition, OnPathFound);
                            break;
                        case Enums.AgentType.Vehicle:                            
                            // Uses the road type of the node last evaluated under the mouse. The
                            // vehicle type and subtype are left unrestricted.
                            Singleton<PathRequestManagerVehicle>.Instance.RequestPath(originPosition, targetPosition, tempRoadNode.roadType, Enums.VehicleType.All, Enums.VehicleSubType.Unspecified, OnVehiclePathFound);
                            break;
                        case Enums.AgentType.Aircraft:
                            // Aircraft only validate that a route exists. Both vehicle kinds
                            // answer through OnVehiclePathFound and its looser end-point
                            // tolerance.
                            Singleton<PathRequestManagerAircraft>.Instance.ValidateThatPathExists(originPosition, targetPosition, true, OnVehiclePathFound);
                            break;
                    }

                    // Polls once per frame. AnimateDirectionArrows uses the same flag, so both
                    // stop on the same callback.
                    while (!pathValidated)
                    {
                        yield return null;
                    }

                    // The result overwrites the waiting overlay and colors. The plotted lines stay
                    // until the next origin click flushes them.
                    SetTargetPathfindingTexts(pathFound, targetPosition);
                    originPosition = Vector3.zero;
                    targetPosition = Vector3.zero;
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Builds the ordered list of mandatory crossings between origin and target. It collects the
    /// candidate entry and exit points for each crossing and enumerates every combination of one
    /// candidate per crossing. For each combination it requests the connecting legs one at a time
    /// and joins their nodes. The combination with the fewest nodes is then reported to
    /// OnPathFound. The legs run strictly in sequence because they share the multi-step fields.
    /// </summary>
    IEnumerator RequestMultiStepPath(Enums.AgentType agentType, PersonNode originNode, PersonNode targetNode, PersonPermissions permissions)
    {
        Enums.GenericZoneType originGenericZoneType = originNode.GenericZoneType;
        Enums.SpecificZoneType originSpecificZoneType = originNode.SpecificZoneType;
        Enums.GenericZoneType targetGenericZoneType = targetNode.GenericZoneType;
        Enums.SpecificZoneType targetSpecificZoneType = targetNode.SpecificZoneType;

        //Segments: 0 = security checkpoint, 1 = departure passport desk, 2 = arrival passport desk, 3 = secure zone exit
        List<int> necessarySegments = new List<int>();
        // Checks run in this order, so open-to-international is matched before open-to-secure. For
        // example, a passenger going from open to international needs a checkpoint and then a
        // departure passport desk, while an employee needs only the checkpoint. International to
        // open needs an arrival desk for passengers, then a secure zone exit. When no pair
        // matches, the list stays empty and only origin and target are used.
        if (originGenericZoneType == Enums.GenericZoneType.OpenZone && targetSpecificZoneType == Enums.SpecificZoneType.InternationalZone)
        {
            necessarySegments.Add(0);
            if (agentType == Enums.AgentType.Passenger)
            {
                necessarySegments.Add(1);
            }
        }
        else if (originGenericZoneType == Enums.GenericZoneType.OpenZone && targetGenericZoneType == Enums.GenericZoneType.SecureZone)
        {
            necessarySegments.Add(0);
        }
        else if (originGenericZoneType == Enums.GenericZoneType.SecureZone && targetSpecificZoneType == Enums.SpecificZoneType.InternationalZone)
        {
            necessarySegments.Add(1);
        }
        else if (originSpecificZoneType == Enums.SpecificZoneType.InternationalZone && targetGenericZoneType == Enums.GenericZoneType.OpenZone)
        {
            if (agentType == Enums.AgentType.Passenger)
            {
                necessarySegments.Add(2);
            }
            necessarySegments.Add(3);
        }
        else if (originSpecificZoneType == Enums.SpecificZoneType.InternationalZone && targetGenericZoneType == Enums.GenericZoneType.SecureZone)
        {
            necessarySegments.Add(2);
        }
        else if (originGenericZoneType == Enums.GenericZoneType.SecureZone && targetGenericZoneType == Enums.GenericZoneType.OpenZone)
        {
            necessarySegments.Add(3);
        }

        // Row 0 is the origin, then one row per necessary segment, and the last row is the target.
        // Each tuple holds an entry point and an exit point; a zero exit marks a single-point row.
        List<List<Tuple<Vector3, Vector3>>> segmentPossibleEntryAndExitPoints = new List<List<Tuple<Vector3, Vector3>>>();//in the form of 'totalPossiblePaths[necessarySegments.Count][entryExisPointsForSecuritySpecificSegment.tempList[clients*lanes]]'
        segmentPossibleEntryAndExitPoints.Add(new List<Tuple<Vector3, Vector3>>() { new Tuple<Vector3, Vector3>(originNode.worldPosition, new Vector3()) });

        //Determine segment possible paths
        for (int i = 0; i < necessarySegments.Count; i++)
        {
            List<Tuple<Vector3, Vector3>> segmentPaths = new List<Tuple<Vector3, Vector3>>();
            if (necessarySegments[i] == 0)
            {
                // Checkpoints are searched in the target's area and filtered by whether they
                // accept passengers or employees. Other agent types pass both filters.
                List<SecurityStationController> securityStations = ZoneAreaManager.GetItemsInSameArea<SecurityStationController>(Enums.ItemType.SecurityCheckpoint, targetNode.worldPosition, false, false);
                for (int h = 0; h < securityStations.Count; h++)  
                {
                    if (securityStations[h] != null && (agentType != Enums.AgentType.Passenger || securityStations[h].acceptPAX) && (agentType != Enums.AgentType.Employee || securityStations[h].acceptEMP))
                    {
                        float floor = securityStations[h].Floor;
                        // The entry is the queue entry point and the exit is the secure-side X-ray
                        // exit, both moved to the station's floor.
                        segmentPaths.Add(new Tuple<Vector3, Vector3>(Utils.SetZ(securityStations[h].GetStaticQueueEntryPoint(), floor), Utils.SetZ(securityStations[h].XRaySystemSecureExitPoint.position, floor)));
                    }
                }
            }
            else if (necessarySegments[i] == 1 || necessarySegments[i] == 2)
            {
                Enums.TravelDirection travelDirection = necessarySegments[i] == 1 ? Enums.TravelDirection.Departure : Enums.TravelDirection.Arrival;
                // Departure desks are searched around the target and arrival desks around the
                // origin; only desks whose pass-through direction matches are kept.
                List<PassportDeskController> passportDesks = ZoneAreaManager.GetItemsInSameArea<PassportDeskController>(Enums.ItemType.PassportDesk, travelDirection == Enums.TravelDirection.Departure ? targetNode.worldPosition : originNode.worldPosition, travelDirection == Enums.TravelDirection.Departure ? false : true, false);
                for (int p = 0; p < passportDesks.Count; p++)  
                {
                    if (passportDesks[p] != null && passportDesks[p].passthroughDirection == travelDirection)
                    {
                        float floor = passportDesks[p].Floor;
                        segmentPaths.Add(new Tuple<Vector3, Vector3>(Utils.SetZ(passportDesks[p].GetStaticQueueEntryPoint(), floor), Utils.SetZ(passportDesks[p].GetPassengerExitPoint().position, floor)));
                    }
                }
            }
            else if (necessarySegments[i] == 3)
            {
                // At most one candidate: the exit found from the origin, using its first entry and
                // exit points. If none is found, this segment's list is empty.
                SecurityAreaExitController securityAreaExit = ItemsManager.GetSecureZoneExit(Enums.PersonType.Any, originNode.worldPosition, new HashSet<byte[]>());
                if (securityAreaExit != null)
                {
                    segmentPaths.Add(new Tuple<Vector3, Vector3>(Utils.SetZ(securityAreaExit.GetEntryPointByIndex(0).position, securityAreaExit.Floor), Utils.SetZ(securityAreaExit.GetExitPointByIndex(0).position, securityAreaExit.Floor)));
                }
            }

            segmentPossibleEntryAndExitPoints.Add(segmentPaths);
        }
        segmentPossibleEntryAndExitPoints.Add(new List<Tuple<Vector3, Vector3>>() { new Tuple<Vector3, Vector3>(targetNode.worldPosition, new Vector3()) });

        //Determine required total amount of paths
        int possibleSegments = segmentPossibleEntryAndExitPoints.Count;
        // Product of the candidate counts. For example, 1 origin × 3 checkpoints × 2 desks × 1
        // target gives 6 rows. If any segment found no candidates, the product is 0, nothing is
        // requested and the result is an empty, failed path.
        int totalPossibilities = 1;
        for (int i = 0; i < segmentPossibleEntryAndExitPoints.Count; i++)  
        {
             totalPossibilities = totalPossibilities * segmentPossibleEntryAndExitPoints[i].Count;
        }
        List<Vector3>[] pathsToPlot = new List<Vector3>[totalPossibilities];
        for (int i = 0; i < pathsToPlot.Length; i++)
        {
            pathsToPlot[i] = new List<Vector3>();
        }

        //Plot paths in 'pathsToPlot' that must be validated
        int segmentStride = 1;
        for (int i = 0; i < possibleSegments; i++)  
        {
            int possiblePathsI = 0;
            for (int j = 0; j < pathsToPlot.Length; j++)
            {
                // Picks this segment's option from the row number divided by the product of the
                // earlier segments' option counts, so every combination appears once. Example:
                // with a 1-option origin, 2 checkpoints and a 1-option target there are 2 rows.
                // Row 0 uses checkpoint 0 and row 1 uses checkpoint 1.
                possiblePathsI = (j / segmentStride) % segmentPossibleEntryAndExitPoints[i].Count;
                pathsToPlot[j].Add(segmentPossibleEntryAndExitPoints[i][possiblePathsI].Item1);
                // Origin and target add one point each and every segment adds its entry and exit,
                // so a full row reads origin, entry, exit, …, target.
                if (segmentPossibleEntryAndExitPoints[i][possiblePathsI].Item2 != new Vector3())
                {
                    pathsToPlot[j].Add(segmentPossibleEntryAndExitPoints[i][possiblePathsI].Item2);
                }
                possiblePathsI++;
            }
            segmentStride *= segmentPossibleEntryAndExitPoints[i].Count;
        }

        //Determine and plot shortest possible path
        compiledMultiStepPaths = new List<List<Node>>();
        // Legs pair up as point 0 to 1, 2 to 3 and so on: origin to the first entry, each exit to
        // the next entry, and the last exit to the target. The stretch from a segment's entry to
        // its exit is never requested.
        for (int i = 0; i < pathsToPlot.Length; i++)  
        {
            List<Node> currentMultiStepPathCompilation = new List<Node>();
            // Permissions are reset to the origin's zones at the start of each row, because the
            // previous row left them set for its last leg.
            SetPermissions(permissions, SingletonNonDestroy<GridController>.Instance.GetPersonNodeFromPosition(pathsToPlot[i][0]), agentType);
            for (int j = 0; j < pathsToPlot[i].Count; j++)  
            {
                // Both flags are cleared before each request so the wait below cannot be released
                // by the previous leg's answer.
                multiStepPathFound = false;
                multiStepPathValidated = false;
                Singleton<PathRequestManagerPerson>.Instance.RequestPath(pathsToPlot[i][j], pathsToPlot[i][j + 1], OnMultiplePathFound, permissions, LogPathfinding);
                PersonNode personNodeInPath = null;

                while (!multiStepPathValidated)
                {
                    yield return null;
                }

                if (!multiStepPathFound)
                {
                    // A failed leg ends the row with multiStepPathFound false, so the row is left
                    // out of compiledMultiStepPaths.
                    break; //Skip compling the following subpaths that failed the validation (invalid as a whole) for the multi-path
                }
                else
                {
                    currentMultiStepPathCompilation.AddRange(foundMultiStepPath.ToList());
                    // Skips the second point of the pair that was just requested, so the loop's
                    // own increment lands on the next leg's start.
                    j++;
                    if (j + 1 >= pathsToPlot[i].Count)
                    {
                        break;  //Skip compling the following subpaths since there are no more targets left (NOT marked as a failed path within the mutli-step path, since the mutli-step path result is individually dependant on the individual path validation)
                    }
                    else
                    {
                        // The next leg starts past a crossing, so permissions switch to that
                        // point's zones before the next request.
                        personNodeInPath = SingletonNonDestroy<GridController>.Instance.GetPersonNodeFromPosition(pathsToPlot[i][j + 1]);
                        if (personNodeInPath != null)
                        {
                            SetPermissions(permissions, personNodeInPath, agentType);
                        }
                    }
                }
            }

            if (multiStepPathFound)
            {
                compiledMultiStepPaths.Add(currentMultiStepPathCompilation);
            }
        }
        // Overwrites the last leg's flag with the overall result: success if any row compiled
        // completely.
        multiStepPathFound = compiledMultiStepPaths.Count > 0;

        List<Node> shortestPath = null;
        for (int i = 0; i < compiledMultiStepPaths.Count; i++)
        {
            // Shortest means fewest nodes, not shortest distance. A tie keeps the earlier row.
            if (shortestPath == null || compiledMultiStepPaths[i].Count < shortestPath.Count)
            {
                shortestPath = new List<Node>(compiledMultiStepPaths[i]);
            }
        }

        // OnPathFound applies its origin and target coverage checks to the joined nodes. An empty
        // array fails its checks and makes PlotPath draw a single straight fail line.
        OnPathFound(shortestPath != null ? shortestPath.ToArray() : new Node[] { }, multiStepPathFound);
    }

    /// <summary>
    /// Makes the open and secure generic zones mutually exclusive, following the given node. For
    /// passengers it does the same with the None and International specific zones. Nodes in other
    /// zones leave those permissions unchanged, and non-passengers keep their specific zones.
    /// </summary>
    private void SetPermissions(PersonPermissions permissions, PersonNode node, Enums.AgentType agentType)
    {
        if (node.GenericZoneType == Enums.GenericZoneType.OpenZone)
        {
            permissions.AddToAllowedGenericZoneType(Enums.GenericZoneType.OpenZone);
            permissions.RemoveAllowedGenericZoneType(Enums.GenericZoneType.SecureZone);
        }
        else if (node.GenericZoneType == Enums.GenericZoneType.SecureZone)
        {
            permissions.RemoveAllowedGenericZoneType(Enums.GenericZoneType.OpenZone);
            permissions.AddToAllowedGenericZoneType(Enums.GenericZoneType.SecureZone);
        }

        if (agentType == Enums.AgentType.Passenger)
        {
            if (node.SpecificZoneType == Enums.SpecificZoneType.None)
            {
                permissions.AddToAllowedSpecificZoneType(Enums.SpecificZoneType.None);
                permissions.RemoveAllowedSpecificZoneType(Enums.SpecificZoneType.InternationalZone);

            }
            else if (node.SpecificZoneType == Enums.SpecificZoneType.InternationalZone)
            {
                permissions.AddToAllowedSpecificZoneType(Enums.SpecificZoneType.InternationalZone);
                permissions.RemoveAllowedSpecificZoneType(Enums.SpecificZoneType.None);
            }
        }
    }

    /// <summary>
    /// The path must start exactly on the origin node, or within 1 unit for assets, and end exactly
    /// on the target. Drawing is allowed if either end matches, but success needs both ends plus
    /// the manager's own success flag. For example, an asset path starting 0.8 units from the
    /// origin covers it. pathValidated is set before plotting, which releases AnalyzePath and the
    /// arrow animation on their next frames.
    /// </summary>
    public void OnPathFound(Node[] foundPath, bool pathFound)
    {
        bool canPlotPath = foundPath != null && foundPath.Length != 0 && foundPath[0] != null;
        bool pathCoversOrigin = canPlotPath && (agentType == Enums.AgentType.Asset ? Utils.GetDistance(foundPath[0].worldPosition, originPosition) <= 1f : foundPath[0].worldPosition == originPosition);
        bool pathCoversTarget = canPlotPath && foundPath[foundPath.Length - 1].worldPosition == targetPosition;
        canPlotPath = pathCoversOrigin || pathCoversTarget;
        this.pathFound = pathFound && pathCoversOrigin && pathCoversTarget;
        pathValidated = true;

        PlotPath(foundPath, canPlotPath, this.pathFound, pathCoversOrigin, pathCoversTarget, agentType == Enums.AgentType.Aircraft || agentType == Enums.AgentType.Vehicle ? 1f : 0.75f);
    }

    /// <summary>
    /// Keeps the node array only on success, so RequestMultiStepPath never joins a failed leg's
    /// nodes.
    /// </summary>
    public void OnMultiplePathFound(Node[] multiStepFoundPath, bool multiStepPathFound)
    {
        this.multiStepPathFound = multiStepPathFound;
        if (multiStepPathFound)
        {
            foundMultiStepPath = multiStepFoundPath;
        }
        else
        {
            foundMultiStepPath = null;
        }
        multiStepPathValidated = true;
    }

    /// <summary>
    /// Vehicle and aircraft paths use a 2D distance under 7 units at each end instead of exact
    /// matches. For example, an end 6.5 units from the target covers it, while one exactly 7 units
    /// away does not. Coverage, pathFound and pathValidated then work as in OnPathFound.
    /// </summary>
    public void OnVehiclePathFound(Node[] foundPath, bool pathFound)
    {
        bool canPlotPath = foundPath != null && foundPath.Length != 0;
        bool pathCoversOrigin = canPlotPath && Utils.GetDistance2D(foundPath[0].worldPosition, originPosition) < 7f;
        bool pathCoversTarget = canPlotPath && (Utils.GetDistance2D(foundPath[foundPath.Length - 1].worldPosition, targetPosition) < 7f);
        canPlotPath = pathCoversOrigin || pathCoversTarget;
        this.pathFound = pathFound && pathCoversOrigin && pathCoversTarget;
        pathValidated = true;

        PlotPath(foundPath, canPlotPath, this.pathFound, pathCoversOrigin, pathCoversTarget, agentType == Enums.AgentType.Aircraft || agentType == Enums.AgentType.Vehicle ? 1f : 0.75f);
    }

    /// <summary>
    /// Passed to the person path managers as their log callback; print forwards to the Unity
    /// console.
    /// </summary>
    private void LogPathfinding(string log)
    {
        print("[PATH ANALYSIS]: " + log);
    }

    /// <summary>
    /// Flushes, then draws the returned nodes in the pass or fail color. When the path failed,
    /// yellow connector lines join the requested origin to the first node and the last node to the
    /// target for each end that was not reached. When nothing can be drawn, a single fail-colored
    /// line runs straight from origin to target. The connector lines sit at z -0.03.
    /// </summary>
    private void PlotPath(Node[] foundPath, bool canPlotPath, bool pathFound, bool pathCoversOrigin, bool pathCoversTarget, float lineThickness)
    {
        FlushRelatedUIGraphics();
        if (canPlotPath)
        {
            Vector3[] nodePositions = new Vector3[foundPath.Length];
            for (int i = 0; i < foundPath.Length; i++)
            {
                nodePositions[i] = foundPath[i].worldPosition;
            }
            //Plot path
            PlotPositionChain(nodePositions, pathFound ? passColor : lineFailColor, (agentType == Enums.AgentType.Aircraft || agentType == Enums.AgentType.Vehicle) ? 1f : 0.75f, true, false, (agentType != Enums.AgentType.Aircraft && agentType != Enums.AgentType.Vehicle) ? nodePositions.Length > 2 ? false : true : true);

            //Plot failed path and/or a connection between requested nodes and connected nodes if they are not the same
            if (!pathFound)
            {
                if (!pathCoversOrigin)
                {
                    Singleton<ConnectionLineController>.Instance.SpawnStaticConnectionLine(Utils.SetZ(originPosition, -0.03f), Utils.SetZ(nodePositions[0], -0.03f), SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow, lineThickness);
                }
                if (!pathCoversTarget)
                {
                    Singleton<ConnectionLineController>.Instance.SpawnStaticConnectionLine(Utils.SetZ(nodePositions[nodePositions.Length - 1], -0.03f), Utils.SetZ(targetPosition, -0.03f), SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow, lineThickness);
                }
            }
        }
        else
        {
            Singleton<ConnectionLineController>.Instance.SpawnStaticConnectionLine(Utils.SetZ(originPosition, -0.03f), Utils.SetZ(targetPosition, -0.03f), lineFailColor, lineThickness);
        }
    }

    /// <summary>
    /// Fills both halves of the pathfinding layout for a loaded report.
    /// </summary>
    private void SetPathfindingTexts(bool pathFound, Vector3 originPosition, Vector3 targetPosition, Enums.AgentType agentType, string activityText)
    {
        SetOriginPathfindingTexts(originPosition, agentType, activityText);
        SetTargetPathfindingTexts(pathFound, targetPosition);
    }

    /// <summary>
    /// Also switches to the pathfinding layout. The person grid is used for every agent type, so a
    /// position with no person node shows N/A in each field. Area and terminal numbers of 0 or less
    /// also show N/A; for example, zoneAreaNbr 3 shows "3" and 0 shows N/A.
    /// </summary>
    private void SetOriginPathfindingTexts(Vector3 originPosition, Enums.AgentType agentType, string activityText)
    {
        pathfindingDisplay.enabled = true;
        incidentDisplay.enabled = false;
        PersonNode node = SingletonNonDestroy<GridController>.Instance.GetPersonNodeFromPosition(originPosition);

        reportIcon.sprite = GetUIPathfindingIcon(agentType);
        invokerValueText.text = LocalizationManager.GetLocalizedValue(LocalizationManager.GetGenericKeyFromEnum(agentType));
        actionValueText.text = LocalizationManager.GetLocalizedValue(activityText);
        originPositionValueText.text = node != null ? ((Vector2)node.worldPosition).ToString() : "N/A";
        // Generic zone name, with the specific zone in parentheses unless it is None.
        originZoneValueText.text = node != null ? LocalizationManager.GetLocalizedValue(LocalizationManager.GetGenericKeyFromEnum(node.GenericZoneType)) + (node.SpecificZoneType != Enums.SpecificZoneType.None ? " (" + LocalizationManager.GetLocalizedValue(LocalizationManager.GetGenericKeyFromEnum(node.SpecificZoneType)) + ")" : "") : "N/A";
        originFloorValueText.text = node != null ? node.Floor.ToString() : "N/A";
        originSecureAreaValueText.text = node != null ? (node.zoneAreaNbr > 0 ? node.zoneAreaNbr.ToString() : "N/A") : "N/A";
        originInternationalAreaValueText.text = node != null ? (node.internationalZoneAreaNbr > 0 ? node.internationalZoneAreaNbr.ToString() : "N/A") : "N/A";
        originTerminalValueText.text = node != null ? (node.TerminalNbr > 0 ? node.TerminalNbr.ToString() : "N/A") : "N/A";
    }

    /// <summary>
    /// Sets the pass or fail status first, which also hides the waiting overlay, then fills the
    /// target fields with the same N/A rules as the origin fields.
    /// </summary>
    private void SetTargetPathfindingTexts(bool pathFound, Vector3 targetPosition)
    {
        SetPathfindingDisplayStatus(pathFound);
        PersonNode node = SingletonNonDestroy<GridController>.Instance.GetPersonNodeFromPosition(targetPosition);

        targetPositionValueText.text = node != null ? ((Vector2)node.worldPosition).ToString() : "N/A";
        targetZoneValueText.text = node != null ? LocalizationManager.GetLocalizedValue(LocalizationManager.GetGenericKeyFromEnum(node.GenericZoneType)) + (node.SpecificZoneType != Enums.SpecificZoneType.None ? " (" + LocalizationManager.GetLocalizedValue(LocalizationManager.GetGenericKeyFromEnum(node.SpecificZoneType)) + ")" : "") : "N/A";
        targetFloorValueText.text = node != null ? node.Floor.ToString() : "N/A";
        targetSecureAreaValueText.text = node != null ? (node.zoneAreaNbr > 0 ? node.zoneAreaNbr.ToString() : "N/A") : "N/A";
        targetInternationalAreaValueText.text = node != null ? (node.internationalZoneAreaNbr > 0 ? node.internationalZoneAreaNbr.ToString() : "N/A") : "N/A";
        targetTerminalValueText.text = node != null ? (node.TerminalNbr > 0 ? node.TerminalNbr.ToString() : "N/A") : "N/A";
    }

    /// <summary>
    /// 0 shows the waiting overlay over the whole layout, 1 shows it inset by 10, 275, 10 and 60 on
    /// the bottom, left, right and top, and 2 hides it. Each index also forces the pathfinding
    /// layout on and the incident layout off. The overlay needs a child named "Text".
    /// </summary>
    private void SetPositionSelectionDisplay(int positionIndex)
    {
        pathfindingDisplay.enabled = true;
        incidentDisplay.enabled = false;

        RectTransform positionSelectionDisplayTransform = positionSelectionDisplay.GetComponent<RectTransform>();
        TextMeshProUGUI positionSelectionDisplayText = positionSelectionDisplay.transform.Find("Text").GetComponent<TextMeshProUGUI>();
        if (positionIndex == 0)
        {
            positionSelectionDisplay.enabled = true;
            positionSelectionDisplayText.text = LocalizationManager.GetLocalizedValue("generic.key.awaiting-pos") + "...";

            positionSelectionDisplayTransform.SetBottom(0);
            positionSelectionDisplayTransform.SetLeft(0);
            positionSelectionDisplayTransform.SetRight(0);
            positionSelectionDisplayTransform.SetTop(0);
        }
        else if (positionIndex == 1)
        {
            positionSelectionDisplay.enabled = true;
            positionSelectionDisplayText.text = LocalizationManager.GetLocalizedValue("generic.key.calc-path") + "...";

            positionSelectionDisplayTransform.SetBottom(10);
            positionSelectionDisplayTransform.SetLeft(275);
            positionSelectionDisplayTransform.SetRight(10);
            positionSelectionDisplayTransform.SetTop(60);
        }
        else if (positionIndex == 2)
        {
            positionSelectionDisplay.enabled = false;
            positionSelectionDisplayText.text = "";
        }
    }

    /// <summary>
    /// Returns arrows to gray, the target image to the fail color and the header to its plain text
    /// and original color, and hides the result icon. It ends with overlay index 1, so after any
    /// ResetPanel the inset overlay is enabled while the canvas is hidden.
    /// </summary>
    private void ResetPathfindingDisplayStatus()
    {
        headerDisplay.color = originalHeaderColor;
        targetDisplayImage.color = displayFailColor;
        headerText.text = LocalizationManager.GetLocalizedValue("InvestigationPanelUI.cs.key.0").ToUpper();
        resultIcon.enabled = false;
        for (int i = 0; i < directionArrows.Length; i++)
        {
            directionArrows[i].color = Color.gray;
        }
        SetPositionSelectionDisplay(1);
    }
    /// <summary>
    /// Tints with the pass or fail color: the result icon at 0.5 and the arrows at 1.25 of that
    /// color's brightness. It shows the check or cross sprite and hides the overlay.
    /// </summary>
    private void SetPathfindingDisplayStatus(bool status)
    {
        Color normalColor = status ? passColor : displayFailColor;
        Color darkerColor = Utils.GetBrigthnessAdjustedColorByPercentage(normalColor, 0.5f);
        Color brighterColor = Utils.GetBrigthnessAdjustedColorByPercentage(normalColor, 1.25f);

        headerDisplay.color = normalColor;
        targetDisplayImage.color = normalColor;
        headerText.text = (LocalizationManager.GetLocalizedValue("InvestigationPanelUI.cs.key.0") + " (" + (status ? LocalizationManager.GetLocalizedValue("InvestigationPanelUI.cs.key.1") : LocalizationManager.GetLocalizedValue("InvestigationPanelUI.cs.key.2") + ")")).ToUpper();
        resultIcon.sprite = status ? SingletonNonDestroy<DataPlaceholderUI>.Instance.UICheckMark : SingletonNonDestroy<DataPlaceholderUI>.Instance.UICross;
        resultIcon.color = darkerColor;
        resultIcon.enabled = true;
        for (int i = 0; i < directionArrows.Length; i++)
        {
            directionArrows[i].color = brighterColor;
        }
        SetPositionSelectionDisplay(2);
    }

    /// <summary>
    /// Lights one arrow every 0.1 s and grays the previous one. The extra step past the end grays
    /// the last arrow, then a 0.5 s pause follows. For example, with 3 arrows the steps are: light
    /// 0; light 1 and gray 0; light 2 and gray 1; gray 2; pause. The check before each step keeps
    /// the animation from overwriting the colors set by SetPathfindingDisplayStatus once the result
    /// is in.
    /// </summary>
    IEnumerator AnimateDirectionArrows()
    {
        Color colorToSet = Utils.GetBrigthnessAdjustedColorByPercentage(passColor, 1.25f);
        while (!pathValidated)
        {
            for (int i = 0; i < directionArrows.Length + 1; i++)
            {
                if (pathValidated)
                {
                    break;
                }

                if (i < directionArrows.Length)
                {
                    directionArrows[i].color = colorToSet;
                }
                if (i > 0)
                {
                    directionArrows[i - 1].color = Color.gray;
                }

                yield return new WaitForSeconds(0.1f);
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    //PATROL INTERACTION
    public void StartPatrolInteraction(Enums.JobTaskType agentType, Enums.OperatorType operation)
    {
        // OperatorType.None starts a new patrol. Any other value goes to EditOrRemovePatrol, which
        // removes patrols when the value is Subtract.
        if (operation == Enums.OperatorType.None)
        {
            StartCoroutine(CreatePatrol(agentType));
        }
        else
        {
            StartCoroutine(EditOrRemovePatrol(operation));
        }
    }

    /// <summary>
    /// With no patrol passed, a new one is built. With an existing patrol, its route is copied for
    /// a possible restore, drawn, and extended from its end. The frame loop validates the cell
    /// under the cursor; a left click adds it and a right click removes the last point. Clicking
    /// the start again once the route has more than one point closes the loop and asks to save.
    /// Undoing the last point removes the patrol and ends the interaction.
    /// </summary>
    public IEnumerator CreatePatrol(Enums.JobTaskType agentType, Patrol existingPatrol = null)
    {
        // Employee patrols use the security staff color; every other task type uses the vehicle
        // color.
        Color routeColor = agentType == Enums.JobTaskType.Employee ? SingletonNonDestroy<DataPlaceholderColors>.Instance.securtyStaffColor : SingletonNonDestroy<DataPlaceholderColors>.Instance.VehiclesColor;
        if (existingPatrol == null)
        {
            currentPatrol = new Patrol(agentType);
        }
        else
        {
            currentPatrol = existingPatrol;
            originalRoute = new List<Vector3>(currentPatrol.GetFullRoute());
            PlotPositionChain(currentPatrol.GetFullRouteArray(), routeColor , 1f);
            Singleton<ConnectionLineController>.Instance.SpawnMouseMovingConnectionDirectionLineWithStaticAnchorPoint(currentPatrol.RouteEnd, SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow, agentType == Enums.JobTaskType.Employee ? 0.75f : 1f, -1, false);
            // Waits one frame after drawing the existing route.
            yield return null;
        }
        Singleton<UIController>.Instance.SetAddPatrolCursor();
        Vector3 currentMousePosition = Vector3.zero;
        PersonNode tempPersonNode = null;
        RoadNode tempRoadNode = null;
        Vector3 nodePosition = Vector3.zero;
        float mouseSnapValue = agentType == Enums.JobTaskType.Vehicle ? 2f : 1f;
        Vector2 mouseOffsetValue = agentType == Enums.JobTaskType.Vehicle ? new Vector2(0.5f, 0.5f) : Vector2.zero;
        bool routePointPositionValid = false;
        string errorMessage = "";
        // Blocks the game menu for the whole interaction. Each exit path clears it, either
        // directly or through TrySaveCurrentPatrol.
        Singleton<UIController>.Instance.blockGameMenuPanel = true;
        while (true)
        {
            // The panel reopen flag is true only when the route is empty. A route with more than
            // one point gets a save question; with zero or one point the menu is unblocked and no
            // question is shown.
            if (ShouldTerminatePatrolInteraction(false, currentPatrol.RouteLength == 0))
            {
                if (currentPatrol.RouteLength > 1)
                {
                    PlotPositionChain(currentPatrol.GetFullRouteArray(), routeColor, 2f, true, false, true, false);
                    DialogPanel.Instance.ShowQuestionPanel(TrySaveCurrentPatrol, LocalizationManager.GetLocalizedValue("InvestigationPanelUI.cs.key.7"), false, false, false);
                }
                else
                {
                    Singleton<UIController>.Instance.blockGameMenuPanel = false;
                }
                yield break;
            }

            Vector3 mousePosition = Utils.SetZ(Singleton<CameraController>.Instance.GetMousePostionSnapped(mouseSnapValue, mouseOffsetValue), FloorManager.currentFloor);
            if (mousePosition != currentMousePosition)
            {
                currentMousePosition = mousePosition;
                routePointPositionValid = false;
                switch (agentType)
                {
                    case Enums.JobTaskType.Employee:
                        tempPersonNode = GridManager.GetPersonNodeFromPosition(mousePosition);
                        // Employee points must be walkable and outside the global and restricted
                        // generic zones.
                        routePointPositionValid = tempPersonNode != null && tempPersonNode.isWalkable && tempPersonNode.GenericZoneType != Enums.GenericZoneType.GlobalZone && tempPersonNode.GenericZoneType != Enums.GenericZoneType.RestrictedZone;
                        nodePosition = routePointPositionValid ? tempPersonNode.worldPosition : Vector3.zero;
                        break;
                    case Enums.JobTaskType.Vehicle:
                        tempRoadNode = Singleton<TrafficController>.Instance.GetNearestNode(mousePosition, Enums.RoadType.ServiceRoad);
                        // Vehicle points must snap to an activated, drivable service-road node
                        // within 3 units of the cursor.
                        routePointPositionValid = tempRoadNode != null && tempRoadNode.activated && !tempRoadNode.nodeNonDrivable && Utils.GetDistance(tempRoadNode.worldPosition, mousePosition) <= 3;
                        nodePosition = routePointPositionValid ? tempRoadNode.worldPosition : Vector3.zero;
                        break;
                }

                if (!routePointPositionValid)
                {
                    errorMessage = LocalizationManager.GetLocalizedValue("InvestigationPanelUI.cs.key.8");
                }
                // The start point is exempt from the duplicate check so the loop can be closed on
                // it. Any other point already in the route is rejected.
                if (routePointPositionValid && nodePosition != currentPatrol.RouteStart)//skip for start point
                {
                    if (currentPatrol.DoesRouteContainPosition(nodePosition))
                    {
                        routePointPositionValid = false;
                        errorMessage = LocalizationManager.GetLocalizedValue("InvestigationPanelUI.cs.key.9");
                    }
                }
                // CanAddToRoute caps the route size; the check runs after the others, so its
                // message wins when it also applies.
                if (routePointPositionValid && !currentPatrol.CanAddToRoute)
                {
                    routePointPositionValid = false;
                    errorMessage = LocalizationManager.GetLocalizedValue("InvestigationPanelUI.cs.key.10");
                }

                SelectionHighlightController.Instance.SetSelectionHighlighter(mousePosition, new Vector2(mouseSnapValue, mouseSnapValue), Vector2.zero, "Weather", 0, routePointPositionValid ? passColor : lineFailColor, Enums.SelectionImage.Square);
                if (!routePointPositionValid)
                {
                    // Shows the error text set above, for whichever check failed last.
                    HoverPanel.Instance.DisplayPanelInWorld(LocalizationManager.GetLocalizedValue("InvestigationPanelUI.cs.key.11"), errorMessage, Color.white, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed);
                }
                else
                {
                    HoverPanel.Instance.HidePanel();
                }
            }

            // Undo does not depend on the hovered cell, so a right click works anywhere.
            bool validPointClicked = routePointPositionValid && Input.GetMouseButtonDown(0);
            bool undoPointClicked = Input.GetMouseButtonDown(1);

            if (validPointClicked || undoPointClicked)
            {
                if (validPointClicked)//add patrol position
                {
                    currentPatrol.AddPositionToRoute(nodePosition);
                }
                else if (undoPointClicked && currentPatrol.RouteLength > 0)//remove patrol position
                {
                    currentPatrol.RemoveLastPositionFromRoute();
                }
                // Undoing the last remaining point deletes the patrol. The forced termination
                // always returns true, so the coroutine ends here.
                if (undoPointClicked && currentPatrol.RouteLength == 0)//terminate if no points left
                {
                    //Remove patrol
                    Singleton<JobTaskController>.Instance.RemovePatrol(currentPatrol, false);
                    if(ShouldTerminatePatrolInteraction(true, true))
                    {
                        yield break;
                    }
                }
                else
                {
                    // nodePosition is the point just added. The count must exceed 1 so the very
                    // first click, which sets the start, does not close the route.
                    if (currentPatrol.RouteLength > 1 && currentPatrol.RouteStart == nodePosition)//terminate on last route point on start point
                    {
                        PlotPositionChain(currentPatrol.GetFullRouteArray(), routeColor, 2f, true, false, true, false);
                        DialogPanel.Instance.ShowQuestionPanel(TrySaveCurrentPatrol, LocalizationManager.GetLocalizedValue("InvestigationPanelUI.cs.key.7"), false, false, false);
                        yield break;
                    }
                    else
                    {
                        Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.PlaceObject, false, 1f, validPointClicked ? 1.5f : 0.5f);
                    }
                }

                if (currentPatrol.RouteLength > 0)
                {
                    // Redraws the route and restarts the mouse-following line and marker from the
                    // new last point, or from the route end after an undo.
                    PlotPositionChain(currentPatrol.GetFullRouteArray(), routeColor, 1f, true, false, true, false);
                }
                Singleton<ConnectionLineController>.Instance.SpawnMouseMovingConnectionDirectionLineWithStaticAnchorPoint(validPointClicked ? nodePosition : currentPatrol.RouteEnd, SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow, agentType == Enums.JobTaskType.Employee? 0.75f: 1f, -1, false);
                Singleton<MultipleSelectionHighlightContoller>.Instance.SpawnMultipleSelectionHighlighterAtPosition(validPointClicked ? Utils.SetZ(nodePosition, -0.25f) : Utils.SetZ(currentPatrol.RouteEnd, -0.2f), Vector2.one, Enums.InteractableObjectType.Person, SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow, Singleton<MultipleSelectionHighlightContoller>.Instance.GetPathFailedSprite((int)(validPointClicked ? nodePosition.z : currentPatrol.RouteEnd.z)));
                // Clears the per-click state. Since the cursor cell is unchanged, validation does
                // not rerun, so a second click on the same cell does nothing until the mouse
                // moves.
                tempPersonNode = null;
                tempRoadNode = null;
                nodePosition = Vector3.zero;
                routePointPositionValid = false;
                errorMessage = "";
            }
            yield return null;
        }
    }

    /// <summary>
    /// Draws every patrol and highlights the one nearest the cursor. A left click either hands the
    /// selected patrol to CreatePatrol for editing (operation None) or removes it (Subtract).
    /// Removal keeps going while patrols remain and ends once none are left. Holding the right
    /// button or the normal termination checks also end it.
    /// </summary>
    public IEnumerator EditOrRemovePatrol(Enums.OperatorType operation)
    {
        Vector3 currentMousePosition = Vector3.zero;
        Patrol selectedPatrol = null;
        Singleton<JobTaskController>.Instance.PlotAllPatrols(null);
        if (operation == Enums.OperatorType.Subtract)
        {
            Singleton<UIController>.Instance.SetRemovePatrolCursor();
        }
        else
        {
            Singleton<UIController>.Instance.SetEditPatrolCursor();
        }
        while (true)
        {
            if (ShouldTerminatePatrolInteraction())
            {
                yield break;
            }
            if (Input.GetMouseButton(1))
            {
                // Forcing termination unblocks the game menu and reopens the panel through
                // UIController.
                ShouldTerminatePatrolInteraction(true);
                yield break;
            }
            Vector3 mousePosition = Utils.SetZ(Singleton<CameraController>.Instance.GetMousePostionSnapped(1f, Vector2.zero), FloorManager.currentFloor);
            if (mousePosition != currentMousePosition)
            {
                currentMousePosition = mousePosition;
                Patrol nearestPatrol = Singleton<JobTaskController>.Instance.GetNearestPatrolFromPosition(mousePosition);
                // Redraws only when the nearest patrol changes, not on every cursor move.
                if (nearestPatrol != selectedPatrol)
                {
                    selectedPatrol = nearestPatrol;
                    FlushRelatedUIGraphics();
                    Singleton<JobTaskController>.Instance.PlotAllPatrols(selectedPatrol);
                }
            }
            if (selectedPatrol != null && Input.GetMouseButtonDown(0))
            {
                FlushRelatedUIGraphics();
                if (operation == Enums.OperatorType.None)
                {
                    // Editing reuses CreatePatrol with the selected patrol, which copies its route
                    // before any change.
                    StartCoroutine(CreatePatrol(selectedPatrol.agentType, selectedPatrol));
                    yield break;
                }
                else if (operation == Enums.OperatorType.Subtract)
                {
                    Singleton<JobTaskController>.Instance.RemovePatrol(selectedPatrol, true);
                    selectedPatrol = null;
                    FlushRelatedUIGraphics();
                    // While patrols remain, all are redrawn with no selection; once none remain,
                    // the interaction ends.
                    if (Singleton<JobTaskController>.Instance.GetNbrPatrols() > 0)
                    {
                        Singleton<JobTaskController>.Instance.PlotAllPatrols(null);
                    }
                    else if (ShouldTerminatePatrolInteraction(true))
                    {
                        yield break;
                    }
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Callback for the save question, where true means the player accepted. A new patrol is
    /// registered only on acceptance. An existing patrol keeps its already-applied edits on
    /// acceptance and gets the copied route back on refusal. Either way the interaction state is
    /// cleared and the game menu is unblocked.
    /// </summary>
    void TrySaveCurrentPatrol(bool status)
    {
        SelectionHighlightController.Instance.HideSelectionHighlight();
        if (!Singleton<JobTaskController>.Instance.PatrolExists(currentPatrol))
        {
            if (status)
            {
                Singleton<JobTaskController>.Instance.CreateNewPatrol(currentPatrol);
            }
        }
        else
        {
            if (!status)
            {
                currentPatrol.OverrideRoute(originalRoute);
            }
        }
        currentPatrol = null;
        originalRoute = null;
        DialogPanel.Instance.HidePanel();
        Singleton<UIController>.Instance.EnableDisablePatrolInteraction(false, Enums.OperatorType.None, Enums.JobTaskType.Unspecified, true);
        Singleton<UIController>.Instance.blockGameMenuPanel = false;
    }

    /// <summary>
    /// Ends the patrol interaction when UIController has left patrol mode, Escape was pressed this
    /// frame, or termination is forced. Only the forced case unblocks the game menu here. openPanel
    /// is passed on to UIController, and the panel is hidden as well.
    /// </summary>
    public bool ShouldTerminatePatrolInteraction(bool forceOverride = false, bool openPanel = true)
    {
        if (!Singleton<UIController>.Instance.isInteractingWithPatrols || Input.GetKeyDown(KeyCode.Escape) || forceOverride)
        {
            if (forceOverride)
            {
                Singleton<UIController>.Instance.blockGameMenuPanel = false;
            }
            Singleton<UIController>.Instance.EnableDisablePatrolInteraction(false, Enums.OperatorType.None, Enums.JobTaskType.Unspecified, openPanel);
            ShowHidePanel(false);
            return true;
        }
        return false;
    }

    //GENERIC INTERACTION
    public void PlotPositionChain(Vector3[] positions, Color pathColor, float lineThickness = 1f, bool flushGraphics = true, bool forceSetColorByFloor = false, bool tileMaterial = true, bool includeSelectionPoints = false)
    {
        // Draws one line per consecutive pair at z -0.2. Positions on more than one floor, or a
        // forced flag, switch to per-floor shading with a brightness factor of (2 + floor) / 4,
        // taken from each segment's starting floor; for example, floor 0 gives 0.5 and floor 2
        // gives 1.0. A null or empty array only flushes, and a single position draws nothing.
        if (flushGraphics)
        {
            FlushRelatedUIGraphics();
        }
        if (positions == null || positions.Length == 0)
        {
            return;
        }

        float floor = positions[0].z;
        bool changeColorByFloor = forceSetColorByFloor;
        if (!changeColorByFloor)
        {
            for (int i = 1; i < positions.Length; i++)
            {
                if (floor != positions[i].z)
                {
                    changeColorByFloor = true;
                    break;
                }
            }
        }
        for (int i = 0; i < positions.Length - 1; i++)
        {
          floor = positions[i].z;
          Singleton<ConnectionLineController>.Instance.SpawnStaticConnectionLine(Utils.SetZ(positions[i], -0.2f), Utils.SetZ(positions[i + 1], -0.2f), changeColorByFloor ? Utils.GetBrigthnessAdjustedColorByPercentage(pathColor, (2f + floor) / 4f) : pathColor, lineThickness, true, tileMaterial);
          
          // Optional markers at every point. The last point gets its marker together with the
          // final segment.
          if (includeSelectionPoints)
          {
              Singleton<MultipleSelectionHighlightContoller>.Instance.SpawnMultipleSelectionHighlighterAtPosition(Utils.SetZ(positions[i], -0.2f), Vector3.one, Enums.InteractableObjectType.Person, pathColor, Singleton<MultipleSelectionHighlightContoller>.Instance.GetPathFailedSprite((int)positions[i].z));
              if (i == positions.Length - 2)
              {
                   Singleton<MultipleSelectionHighlightContoller>.Instance.SpawnMultipleSelectionHighlighterAtPosition(Utils.SetZ(positions[i + 1], -0.2f), Vector3.one, Enums.InteractableObjectType.Person, pathColor, Singleton<MultipleSelectionHighlightContoller>.Instance.GetPathFailedSprite((int)positions[i].z));
              }
          }
        }
    }

    /// <summary>
    /// Clears every connection line and multi-selection highlighter held by those two controllers,
    /// whoever drew them.
    /// </summary>
    public void FlushRelatedUIGraphics()
    {
        Singleton<ConnectionLineController>.Instance.DestroyAllConnectionLines();
        Singleton<MultipleSelectionHighlightContoller>.Instance.RemoveAllDisplayedSelectionHighlighters();
    }

    //#INCICENT DISPLAY
    private void UpdateInvestigationPanel()
    {
        // Treats the loaded report as an Incident. Only the first line of its text is shown.
        if (investigationData == null)
        {
            ShowHidePanel(false);
        }

        Incident incident = investigationData as Incident;
        // Live camera view while the incident is active; icon otherwise.
        EnableDisableIncidentCamera(incident.stateType == Enums.IncidentStateType.Active, incident.type);
        headerValueText.text = investigationData.Header;
        descriptionValueText.text = investigationData.Text.Split('\n')[0];
        startTimeValueText.text = investigationData.StartTime.ToLongDateTimeString(true).ToLower();
        // An explicit Duration is shown with a localized suffix. Otherwise a resolved incident
        // shows end minus start, and an unresolved one shows now minus start. For example, an
        // unresolved incident that started at 10:00, read at 10:45, shows a 45-minute span.
        durationValueText.text = Singleton<TimeController>.Instance.GetTimeSpanAsWorldTimeSpanLongString(investigationData.Duration != default ? investigationData.Duration : (investigationData.IsResolved && investigationData.EndTime != null && investigationData.StartTime != null ? (investigationData.EndTime.Time - investigationData.StartTime.Time) : (Singleton<TimeController>.Instance.GetCurrentContinuousTime() - investigationData.StartTime.Time))) + (investigationData.Duration != default ? " " + LocalizationManager.GetLocalizedValue("InvestigationPanelUI.cs.key.6") : "");
        endTimeValueText.text = investigationData.IsResolved && investigationData.EndTime != null ? investigationData.EndTime.ToLongDateTimeString(true).ToLower() : LocalizationManager.GetLocalizedValue("InvestigationPanelUI.cs.key.5");
        // The completion fraction is shown with one decimal, so 0.456 becomes "45.6%". Unresolved
        // incidents also show completed over total steps when IncidentController allows it for
        // this type.
        statusValueText.text = investigationData.IsResolved ? LocalizationManager.GetLocalizedValue("IncidentInvestigationPanelUI.cs.key.18") + " (" + (investigationData.CompletionPercentage * 100).ToString("F1") + "%) " : (investigationData.CompletionPercentage * 100).ToString("F1") + "% " + (Singleton<IncidentController>.Instance.DisplayEmergencySteps(incident.type) ? "(" + incident.CompletedSteps + "/" + incident.TotalCompletionSteps + " " + LocalizationManager.GetLocalizedValue("generic.key.steps") + ") " : "") + LocalizationManager.GetLocalizedValue("IncidentInvestigationPanelUI.cs.key.18").ToLower();
    } 

    /// <summary>
    /// Reads the current time once and passes it to every displayed container.
    /// </summary>
    private void UpdateIncidentContainers()
    {
        DateTime currentTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
        for (int i = 0; i < allIncidentContainers.Length; i++)
        {
            if (allIncidentContainers[i].isDisplayed)
            {
                allIncidentContainers[i].UpdateContainerValues(currentTime);
            }
        }
    }

    /// <summary>
    /// Fills the first free container; with none free, the incident is silently skipped.
    /// </summary>
    public void SpawnIncidentContainer(Incident incident)
    {
        for (int i = 0; i < allIncidentContainers.Length; i++)
        {
            if (allIncidentContainers[i].IsAvailable())
            {
                allIncidentContainers[i].SetContainerValues(incident);
                return;
            }
        }
        
    }

    /// <summary>
    /// Resets only the first displayed container that matches this incident.
    /// </summary>
    public void RemoveIncidentContainer(Incident incident)
    {
        for (int i = 0; i < allIncidentContainers.Length; i++)
        {
            if (allIncidentContainers[i].isDisplayed && allIncidentContainers[i].IncidentsMatch(incident))
            {
                allIncidentContainers[i].ResetContainerValues();
                return;
            }
        }
    }

    //COMMAND BUTTONS
    private void LocateIncident()
    {
        // Switches floors before centering the camera. Any exception is logged rather than thrown
        // out of the button handler.
        if (investigationData == null || investigationData.InvestigatableObject == null)
        {
            return;
        }

        try
        {
            FloorManager.SetFloor(investigationData.InvestigatableObject.Floor);
            Singleton<CameraController>.Instance.CenterCameraOnObject(investigationData.InvestigatableObject.Position, 0);
        }
        catch (Exception ex)
        {
            Debug.Log("[INVESTIGATION PANEL]: Couldn't find position to center camera on " + ex.Message + ", stack: " + ex.StackTrace);
        }
    }

    /// <summary>
    /// Centers the camera on each emergency vehicle linked to the incident's reference ID, in list
    /// order.
    /// </summary>
    private void LocateIncidentResponseUnit()
    {
        if (investigationData == null)
        {
            return;
        }

        List<ServiceVehicleController> responseUnits = Singleton<JobTaskController>.Instance.GetVehiclesWorkingWithBusinessObjectReferenceID((investigationData as Incident).businessObjectReferenceID);
        for (int i = 0; i < responseUnits.Count; i++)
        {
            if (responseUnits[i].IsEmergencyVehicle)
            {
                Singleton<CameraController>.Instance.CenterCameraOnObject(responseUnits[i].Position, 0);
            }
        }
    }

    /// <summary>
    /// Active incidents show the camera view and the command buttons. Other states show the
    /// incident type's icon and color and hide the buttons.
    /// </summary>
    private void EnableDisableIncidentCamera(bool status, Enums.IncidentType type)
    {
        if (status)
        {
            CenterIncidentCameraOnIncident();
            displayCameraImage.enabled = true;
            displayIcon.enabled = false;
            Utils.AttemptEnableDisableGameObject(incidentButtonArea.gameObject, true);
        }
        else
        {
            displayIcon.sprite = Singleton<IncidentController>.Instance.GetIncidentIcon(type);
            displayIcon.color = Singleton<IncidentController>.Instance.GetIncidentColor(type);
            displayCameraImage.enabled = false;
            displayIcon.enabled = true;
            Utils.AttemptEnableDisableGameObject(incidentButtonArea.gameObject, false);
        }
    }

    /// <summary>
    /// Places the camera at the object's floor position with z -50. If reading that position
    /// throws, it falls back to the world center at z -200.
    /// </summary>
    private void CenterIncidentCameraOnIncident()
    {
        if (!incidentCamera.enabled)
        {
            incidentCamera.enabled = true;
        }
        IInvestigatable investigatable = investigationData.InvestigatableObject;
        Vector3 posToCenterCameraOn = GridManager.WorldCenter;
        try
        {
            posToCenterCameraOn = Utils.SetZ(investigatable.FloorPosition, -50f);
        }
        catch
        {
            posToCenterCameraOn = Utils.SetZ(posToCenterCameraOn, -200f);
        }
        incidentCamera.transform.position = posToCenterCameraOn;
    }

    //UTILITY
    private Sprite GetUIPathfindingIcon(Enums.AgentType agentType)
    {
        // Types not listed return null, which leaves the report icon without a sprite.
        switch (agentType)
        {
            case Enums.AgentType.Person:
            case Enums.AgentType.Passenger:
            case Enums.AgentType.Employee:
            case Enums.AgentType.SecurityEmployee:
            case Enums.AgentType.Contractor:
                return SingletonNonDestroy<DataPlaceholderUI>.Instance.UIPath;
            case Enums.AgentType.Asset:
                return SingletonNonDestroy<DataPlaceholderUI>.Instance.UIPathBag;
            case Enums.AgentType.Vehicle:
            case Enums.AgentType.ServiceVehicle:
                return SingletonNonDestroy<DataPlaceholderUI>.Instance.UIPathVehicle;
            case Enums.AgentType.Aircraft:
                return SingletonNonDestroy<DataPlaceholderUI>.Instance.UIPathAircraft;
        }
        return null;
    }

    //RESET
    public void ResetPanel()
    {
        // The overlay is removed before investigationData is cleared, because the call needs the
        // old object's reference.
        if (investigationData != null && investigationData.InvestigatableObject != null)
        {
            Singleton<NotificationController>.Instance.DisableInvestigationOverlay(investigationData.InvestigatableObject.Reference);
        }
        ResetPathfindingDisplayStatus();
        incidentCamera.enabled = false;
        investigationData = null;
    }
}
